namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    partial class RedundancySettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.numTextBoxDealyStartingAlert = new Cylerio.Controls.NumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numTextBoxActiveOutputQueueSize = new Cylerio.Controls.NumericTextBox();
            this.labelActiveOutputQueueSize = new System.Windows.Forms.Label();
            this.numTextBoxAnswerTimeout = new Cylerio.Controls.NumericTextBox();
            this.labelAnswerTimeout = new System.Windows.Forms.Label();
            this.numTextBoxTimeIntervalCheckBackupServers = new Cylerio.Controls.NumericTextBox();
            this.labelTimeIntervalCheckBackupServers = new System.Windows.Forms.Label();
            this.numTextBoxTimeIntervalCheckRows = new Cylerio.Controls.NumericTextBox();
            this.labelTimeIntervalCheckRows = new System.Windows.Forms.Label();
            this.numTextBoxTimeIntervalCheckTaskStatus = new Cylerio.Controls.NumericTextBox();
            this.labelTimeIntervalCheckTaskStatus = new System.Windows.Forms.Label();
            this.numTextBoxTimeIntervalCheckBackupServer = new Cylerio.Controls.NumericTextBox();
            this.labelTimeIntervalCheckBackupServer = new System.Windows.Forms.Label();
            this.numTextBoxTimeIntervalCheckMainServer = new Cylerio.Controls.NumericTextBox();
            this.labelTimeIntervalCheckMainServer = new System.Windows.Forms.Label();
            this.numTextBoxMaxNTriesCheckTaskStatus = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTriesCheckTaskStatus = new System.Windows.Forms.Label();
            this.numTextBoxMaxNTriesCheckRows = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTriesCheckRows = new System.Windows.Forms.Label();
            this.numTextBoxMaxNTriesCheckBackupServer = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTriesCheckBackupServer = new System.Windows.Forms.Label();
            this.numTextBoxMaxNTriesCheckMainServer = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTriesCheckMainServer = new System.Windows.Forms.Label();
            this.comboBoxSmtpServers = new System.Windows.Forms.ComboBox();
            this.labelSmtpServer = new System.Windows.Forms.Label();
            this.comboBoxSmsAccounts = new System.Windows.Forms.ComboBox();
            this.labelSmsAccount = new System.Windows.Forms.Label();
            this.textBoxPhoneNumber = new System.Windows.Forms.TextBox();
            this.labelPhoneNumber = new System.Windows.Forms.Label();
            this.textBoxEmailAddress = new System.Windows.Forms.TextBox();
            this.labelEmailAddress = new System.Windows.Forms.Label();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanelSettings.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSettings
            // 
            this.tableLayoutPanelSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelSettings.ColumnCount = 3;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 230F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxDealyStartingAlert, 1, 15);
            this.tableLayoutPanelSettings.Controls.Add(this.label1, 0, 15);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxActiveOutputQueueSize, 1, 14);
            this.tableLayoutPanelSettings.Controls.Add(this.labelActiveOutputQueueSize, 0, 14);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxAnswerTimeout, 1, 13);
            this.tableLayoutPanelSettings.Controls.Add(this.labelAnswerTimeout, 0, 13);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxTimeIntervalCheckBackupServers, 1, 12);
            this.tableLayoutPanelSettings.Controls.Add(this.labelTimeIntervalCheckBackupServers, 0, 12);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxTimeIntervalCheckRows, 1, 11);
            this.tableLayoutPanelSettings.Controls.Add(this.labelTimeIntervalCheckRows, 0, 11);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxTimeIntervalCheckTaskStatus, 1, 10);
            this.tableLayoutPanelSettings.Controls.Add(this.labelTimeIntervalCheckTaskStatus, 0, 10);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxTimeIntervalCheckBackupServer, 1, 9);
            this.tableLayoutPanelSettings.Controls.Add(this.labelTimeIntervalCheckBackupServer, 0, 9);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxTimeIntervalCheckMainServer, 1, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.labelTimeIntervalCheckMainServer, 0, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxMaxNTriesCheckTaskStatus, 1, 7);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTriesCheckTaskStatus, 0, 7);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxMaxNTriesCheckRows, 1, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTriesCheckRows, 0, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxMaxNTriesCheckBackupServer, 1, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTriesCheckBackupServer, 0, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.numTextBoxMaxNTriesCheckMainServer, 1, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTriesCheckMainServer, 0, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.comboBoxSmtpServers, 1, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.labelSmtpServer, 0, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.comboBoxSmsAccounts, 1, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.labelSmsAccount, 0, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxPhoneNumber, 1, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelPhoneNumber, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxEmailAddress, 1, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.labelEmailAddress, 0, 0);
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 16;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(424, 480);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // numTextBoxDealyStartingAlert
            // 
            this.numTextBoxDealyStartingAlert.AllowDecimalSeparator = false;
            this.numTextBoxDealyStartingAlert.AllowGroupSeparator = false;
            this.numTextBoxDealyStartingAlert.AllowNegativeSign = false;
            this.numTextBoxDealyStartingAlert.AllowSpace = false;
            this.numTextBoxDealyStartingAlert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxDealyStartingAlert.IntValue = 0;
            this.numTextBoxDealyStartingAlert.Location = new System.Drawing.Point(233, 455);
            this.numTextBoxDealyStartingAlert.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxDealyStartingAlert.Name = "numTextBoxDealyStartingAlert";
            this.numTextBoxDealyStartingAlert.NullableIntValue = null;
            this.numTextBoxDealyStartingAlert.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxDealyStartingAlert.TabIndex = 59;
            this.numTextBoxDealyStartingAlert.UseNullableValues = false;
            this.numTextBoxDealyStartingAlert.Validating += new System.ComponentModel.CancelEventHandler(this.numTextBoxDealyStartingAlert_Validating);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 450);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 30);
            this.label1.TabIndex = 58;
            this.label1.Text = "Delay before starting an alert (Seconds)";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxActiveOutputQueueSize
            // 
            this.numTextBoxActiveOutputQueueSize.AllowDecimalSeparator = false;
            this.numTextBoxActiveOutputQueueSize.AllowGroupSeparator = false;
            this.numTextBoxActiveOutputQueueSize.AllowNegativeSign = false;
            this.numTextBoxActiveOutputQueueSize.AllowSpace = false;
            this.numTextBoxActiveOutputQueueSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxActiveOutputQueueSize.IntValue = 0;
            this.numTextBoxActiveOutputQueueSize.Location = new System.Drawing.Point(233, 425);
            this.numTextBoxActiveOutputQueueSize.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxActiveOutputQueueSize.Name = "numTextBoxActiveOutputQueueSize";
            this.numTextBoxActiveOutputQueueSize.NullableIntValue = null;
            this.numTextBoxActiveOutputQueueSize.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxActiveOutputQueueSize.TabIndex = 57;
            this.numTextBoxActiveOutputQueueSize.UseNullableValues = false;
            // 
            // labelActiveOutputQueueSize
            // 
            this.labelActiveOutputQueueSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelActiveOutputQueueSize.Location = new System.Drawing.Point(3, 420);
            this.labelActiveOutputQueueSize.Name = "labelActiveOutputQueueSize";
            this.labelActiveOutputQueueSize.Size = new System.Drawing.Size(224, 30);
            this.labelActiveOutputQueueSize.TabIndex = 46;
            this.labelActiveOutputQueueSize.Text = "Active Output Queue Size";
            this.labelActiveOutputQueueSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxAnswerTimeout
            // 
            this.numTextBoxAnswerTimeout.AllowDecimalSeparator = false;
            this.numTextBoxAnswerTimeout.AllowGroupSeparator = false;
            this.numTextBoxAnswerTimeout.AllowNegativeSign = false;
            this.numTextBoxAnswerTimeout.AllowSpace = false;
            this.numTextBoxAnswerTimeout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxAnswerTimeout.IntValue = 0;
            this.numTextBoxAnswerTimeout.Location = new System.Drawing.Point(233, 395);
            this.numTextBoxAnswerTimeout.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxAnswerTimeout.Name = "numTextBoxAnswerTimeout";
            this.numTextBoxAnswerTimeout.NullableIntValue = null;
            this.numTextBoxAnswerTimeout.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxAnswerTimeout.TabIndex = 56;
            this.numTextBoxAnswerTimeout.UseNullableValues = false;
            // 
            // labelAnswerTimeout
            // 
            this.labelAnswerTimeout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelAnswerTimeout.Location = new System.Drawing.Point(3, 390);
            this.labelAnswerTimeout.Name = "labelAnswerTimeout";
            this.labelAnswerTimeout.Size = new System.Drawing.Size(224, 30);
            this.labelAnswerTimeout.TabIndex = 45;
            this.labelAnswerTimeout.Text = "Answer Timeout";
            this.labelAnswerTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxTimeIntervalCheckBackupServers
            // 
            this.numTextBoxTimeIntervalCheckBackupServers.AllowDecimalSeparator = false;
            this.numTextBoxTimeIntervalCheckBackupServers.AllowGroupSeparator = false;
            this.numTextBoxTimeIntervalCheckBackupServers.AllowNegativeSign = false;
            this.numTextBoxTimeIntervalCheckBackupServers.AllowSpace = false;
            this.numTextBoxTimeIntervalCheckBackupServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxTimeIntervalCheckBackupServers.IntValue = 0;
            this.numTextBoxTimeIntervalCheckBackupServers.Location = new System.Drawing.Point(233, 365);
            this.numTextBoxTimeIntervalCheckBackupServers.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxTimeIntervalCheckBackupServers.Name = "numTextBoxTimeIntervalCheckBackupServers";
            this.numTextBoxTimeIntervalCheckBackupServers.NullableIntValue = null;
            this.numTextBoxTimeIntervalCheckBackupServers.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxTimeIntervalCheckBackupServers.TabIndex = 55;
            this.numTextBoxTimeIntervalCheckBackupServers.UseNullableValues = false;
            // 
            // labelTimeIntervalCheckBackupServers
            // 
            this.labelTimeIntervalCheckBackupServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeIntervalCheckBackupServers.Location = new System.Drawing.Point(3, 360);
            this.labelTimeIntervalCheckBackupServers.Name = "labelTimeIntervalCheckBackupServers";
            this.labelTimeIntervalCheckBackupServers.Size = new System.Drawing.Size(224, 30);
            this.labelTimeIntervalCheckBackupServers.TabIndex = 44;
            this.labelTimeIntervalCheckBackupServers.Text = "Time Interval Check Backup Servers";
            this.labelTimeIntervalCheckBackupServers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxTimeIntervalCheckRows
            // 
            this.numTextBoxTimeIntervalCheckRows.AllowDecimalSeparator = false;
            this.numTextBoxTimeIntervalCheckRows.AllowGroupSeparator = false;
            this.numTextBoxTimeIntervalCheckRows.AllowNegativeSign = false;
            this.numTextBoxTimeIntervalCheckRows.AllowSpace = false;
            this.numTextBoxTimeIntervalCheckRows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxTimeIntervalCheckRows.IntValue = 0;
            this.numTextBoxTimeIntervalCheckRows.Location = new System.Drawing.Point(233, 335);
            this.numTextBoxTimeIntervalCheckRows.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxTimeIntervalCheckRows.Name = "numTextBoxTimeIntervalCheckRows";
            this.numTextBoxTimeIntervalCheckRows.NullableIntValue = null;
            this.numTextBoxTimeIntervalCheckRows.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxTimeIntervalCheckRows.TabIndex = 54;
            this.numTextBoxTimeIntervalCheckRows.UseNullableValues = false;
            // 
            // labelTimeIntervalCheckRows
            // 
            this.labelTimeIntervalCheckRows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeIntervalCheckRows.Location = new System.Drawing.Point(3, 330);
            this.labelTimeIntervalCheckRows.Name = "labelTimeIntervalCheckRows";
            this.labelTimeIntervalCheckRows.Size = new System.Drawing.Size(224, 30);
            this.labelTimeIntervalCheckRows.TabIndex = 43;
            this.labelTimeIntervalCheckRows.Text = "Time Interval Check Rows";
            this.labelTimeIntervalCheckRows.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxTimeIntervalCheckTaskStatus
            // 
            this.numTextBoxTimeIntervalCheckTaskStatus.AllowDecimalSeparator = false;
            this.numTextBoxTimeIntervalCheckTaskStatus.AllowGroupSeparator = false;
            this.numTextBoxTimeIntervalCheckTaskStatus.AllowNegativeSign = false;
            this.numTextBoxTimeIntervalCheckTaskStatus.AllowSpace = false;
            this.numTextBoxTimeIntervalCheckTaskStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxTimeIntervalCheckTaskStatus.IntValue = 0;
            this.numTextBoxTimeIntervalCheckTaskStatus.Location = new System.Drawing.Point(233, 305);
            this.numTextBoxTimeIntervalCheckTaskStatus.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxTimeIntervalCheckTaskStatus.Name = "numTextBoxTimeIntervalCheckTaskStatus";
            this.numTextBoxTimeIntervalCheckTaskStatus.NullableIntValue = null;
            this.numTextBoxTimeIntervalCheckTaskStatus.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxTimeIntervalCheckTaskStatus.TabIndex = 53;
            this.numTextBoxTimeIntervalCheckTaskStatus.UseNullableValues = false;
            // 
            // labelTimeIntervalCheckTaskStatus
            // 
            this.labelTimeIntervalCheckTaskStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeIntervalCheckTaskStatus.Location = new System.Drawing.Point(3, 300);
            this.labelTimeIntervalCheckTaskStatus.Name = "labelTimeIntervalCheckTaskStatus";
            this.labelTimeIntervalCheckTaskStatus.Size = new System.Drawing.Size(224, 30);
            this.labelTimeIntervalCheckTaskStatus.TabIndex = 42;
            this.labelTimeIntervalCheckTaskStatus.Text = "Time Interval Check Task Status";
            this.labelTimeIntervalCheckTaskStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxTimeIntervalCheckBackupServer
            // 
            this.numTextBoxTimeIntervalCheckBackupServer.AllowDecimalSeparator = false;
            this.numTextBoxTimeIntervalCheckBackupServer.AllowGroupSeparator = false;
            this.numTextBoxTimeIntervalCheckBackupServer.AllowNegativeSign = false;
            this.numTextBoxTimeIntervalCheckBackupServer.AllowSpace = false;
            this.numTextBoxTimeIntervalCheckBackupServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxTimeIntervalCheckBackupServer.IntValue = 0;
            this.numTextBoxTimeIntervalCheckBackupServer.Location = new System.Drawing.Point(233, 275);
            this.numTextBoxTimeIntervalCheckBackupServer.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxTimeIntervalCheckBackupServer.Name = "numTextBoxTimeIntervalCheckBackupServer";
            this.numTextBoxTimeIntervalCheckBackupServer.NullableIntValue = null;
            this.numTextBoxTimeIntervalCheckBackupServer.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxTimeIntervalCheckBackupServer.TabIndex = 52;
            this.numTextBoxTimeIntervalCheckBackupServer.UseNullableValues = false;
            // 
            // labelTimeIntervalCheckBackupServer
            // 
            this.labelTimeIntervalCheckBackupServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeIntervalCheckBackupServer.Location = new System.Drawing.Point(3, 270);
            this.labelTimeIntervalCheckBackupServer.Name = "labelTimeIntervalCheckBackupServer";
            this.labelTimeIntervalCheckBackupServer.Size = new System.Drawing.Size(224, 30);
            this.labelTimeIntervalCheckBackupServer.TabIndex = 41;
            this.labelTimeIntervalCheckBackupServer.Text = "Time Interval Check Backup Server";
            this.labelTimeIntervalCheckBackupServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxTimeIntervalCheckMainServer
            // 
            this.numTextBoxTimeIntervalCheckMainServer.AllowDecimalSeparator = false;
            this.numTextBoxTimeIntervalCheckMainServer.AllowGroupSeparator = false;
            this.numTextBoxTimeIntervalCheckMainServer.AllowNegativeSign = false;
            this.numTextBoxTimeIntervalCheckMainServer.AllowSpace = false;
            this.numTextBoxTimeIntervalCheckMainServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxTimeIntervalCheckMainServer.IntValue = 0;
            this.numTextBoxTimeIntervalCheckMainServer.Location = new System.Drawing.Point(233, 245);
            this.numTextBoxTimeIntervalCheckMainServer.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxTimeIntervalCheckMainServer.Name = "numTextBoxTimeIntervalCheckMainServer";
            this.numTextBoxTimeIntervalCheckMainServer.NullableIntValue = null;
            this.numTextBoxTimeIntervalCheckMainServer.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxTimeIntervalCheckMainServer.TabIndex = 51;
            this.numTextBoxTimeIntervalCheckMainServer.UseNullableValues = false;
            // 
            // labelTimeIntervalCheckMainServer
            // 
            this.labelTimeIntervalCheckMainServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeIntervalCheckMainServer.Location = new System.Drawing.Point(3, 240);
            this.labelTimeIntervalCheckMainServer.Name = "labelTimeIntervalCheckMainServer";
            this.labelTimeIntervalCheckMainServer.Size = new System.Drawing.Size(224, 30);
            this.labelTimeIntervalCheckMainServer.TabIndex = 40;
            this.labelTimeIntervalCheckMainServer.Text = "Time Interval Check Main Server";
            this.labelTimeIntervalCheckMainServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxMaxNTriesCheckTaskStatus
            // 
            this.numTextBoxMaxNTriesCheckTaskStatus.AllowDecimalSeparator = false;
            this.numTextBoxMaxNTriesCheckTaskStatus.AllowGroupSeparator = false;
            this.numTextBoxMaxNTriesCheckTaskStatus.AllowNegativeSign = false;
            this.numTextBoxMaxNTriesCheckTaskStatus.AllowSpace = false;
            this.numTextBoxMaxNTriesCheckTaskStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxMaxNTriesCheckTaskStatus.IntValue = 0;
            this.numTextBoxMaxNTriesCheckTaskStatus.Location = new System.Drawing.Point(233, 215);
            this.numTextBoxMaxNTriesCheckTaskStatus.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxMaxNTriesCheckTaskStatus.Name = "numTextBoxMaxNTriesCheckTaskStatus";
            this.numTextBoxMaxNTriesCheckTaskStatus.NullableIntValue = null;
            this.numTextBoxMaxNTriesCheckTaskStatus.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxMaxNTriesCheckTaskStatus.TabIndex = 50;
            this.numTextBoxMaxNTriesCheckTaskStatus.UseNullableValues = false;
            // 
            // labelMaxNTriesCheckTaskStatus
            // 
            this.labelMaxNTriesCheckTaskStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTriesCheckTaskStatus.Location = new System.Drawing.Point(3, 210);
            this.labelMaxNTriesCheckTaskStatus.Name = "labelMaxNTriesCheckTaskStatus";
            this.labelMaxNTriesCheckTaskStatus.Size = new System.Drawing.Size(224, 30);
            this.labelMaxNTriesCheckTaskStatus.TabIndex = 39;
            this.labelMaxNTriesCheckTaskStatus.Text = "Max Number of Tries Check Task Status";
            this.labelMaxNTriesCheckTaskStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxMaxNTriesCheckRows
            // 
            this.numTextBoxMaxNTriesCheckRows.AllowDecimalSeparator = false;
            this.numTextBoxMaxNTriesCheckRows.AllowGroupSeparator = false;
            this.numTextBoxMaxNTriesCheckRows.AllowNegativeSign = false;
            this.numTextBoxMaxNTriesCheckRows.AllowSpace = false;
            this.numTextBoxMaxNTriesCheckRows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxMaxNTriesCheckRows.IntValue = 0;
            this.numTextBoxMaxNTriesCheckRows.Location = new System.Drawing.Point(233, 185);
            this.numTextBoxMaxNTriesCheckRows.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxMaxNTriesCheckRows.Name = "numTextBoxMaxNTriesCheckRows";
            this.numTextBoxMaxNTriesCheckRows.NullableIntValue = null;
            this.numTextBoxMaxNTriesCheckRows.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxMaxNTriesCheckRows.TabIndex = 49;
            this.numTextBoxMaxNTriesCheckRows.UseNullableValues = false;
            // 
            // labelMaxNTriesCheckRows
            // 
            this.labelMaxNTriesCheckRows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTriesCheckRows.Location = new System.Drawing.Point(3, 180);
            this.labelMaxNTriesCheckRows.Name = "labelMaxNTriesCheckRows";
            this.labelMaxNTriesCheckRows.Size = new System.Drawing.Size(224, 30);
            this.labelMaxNTriesCheckRows.TabIndex = 38;
            this.labelMaxNTriesCheckRows.Text = "Max Number of Tries Check Rows";
            this.labelMaxNTriesCheckRows.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxMaxNTriesCheckBackupServer
            // 
            this.numTextBoxMaxNTriesCheckBackupServer.AllowDecimalSeparator = false;
            this.numTextBoxMaxNTriesCheckBackupServer.AllowGroupSeparator = false;
            this.numTextBoxMaxNTriesCheckBackupServer.AllowNegativeSign = false;
            this.numTextBoxMaxNTriesCheckBackupServer.AllowSpace = false;
            this.numTextBoxMaxNTriesCheckBackupServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxMaxNTriesCheckBackupServer.IntValue = 0;
            this.numTextBoxMaxNTriesCheckBackupServer.Location = new System.Drawing.Point(233, 155);
            this.numTextBoxMaxNTriesCheckBackupServer.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxMaxNTriesCheckBackupServer.Name = "numTextBoxMaxNTriesCheckBackupServer";
            this.numTextBoxMaxNTriesCheckBackupServer.NullableIntValue = null;
            this.numTextBoxMaxNTriesCheckBackupServer.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxMaxNTriesCheckBackupServer.TabIndex = 48;
            this.numTextBoxMaxNTriesCheckBackupServer.UseNullableValues = false;
            // 
            // labelMaxNTriesCheckBackupServer
            // 
            this.labelMaxNTriesCheckBackupServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTriesCheckBackupServer.Location = new System.Drawing.Point(3, 150);
            this.labelMaxNTriesCheckBackupServer.Name = "labelMaxNTriesCheckBackupServer";
            this.labelMaxNTriesCheckBackupServer.Size = new System.Drawing.Size(224, 30);
            this.labelMaxNTriesCheckBackupServer.TabIndex = 37;
            this.labelMaxNTriesCheckBackupServer.Text = "Max Number of Tries Check Backup Server";
            this.labelMaxNTriesCheckBackupServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTextBoxMaxNTriesCheckMainServer
            // 
            this.numTextBoxMaxNTriesCheckMainServer.AllowDecimalSeparator = false;
            this.numTextBoxMaxNTriesCheckMainServer.AllowGroupSeparator = false;
            this.numTextBoxMaxNTriesCheckMainServer.AllowNegativeSign = false;
            this.numTextBoxMaxNTriesCheckMainServer.AllowSpace = false;
            this.numTextBoxMaxNTriesCheckMainServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numTextBoxMaxNTriesCheckMainServer.IntValue = 0;
            this.numTextBoxMaxNTriesCheckMainServer.Location = new System.Drawing.Point(233, 125);
            this.numTextBoxMaxNTriesCheckMainServer.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numTextBoxMaxNTriesCheckMainServer.Name = "numTextBoxMaxNTriesCheckMainServer";
            this.numTextBoxMaxNTriesCheckMainServer.NullableIntValue = null;
            this.numTextBoxMaxNTriesCheckMainServer.Size = new System.Drawing.Size(168, 20);
            this.numTextBoxMaxNTriesCheckMainServer.TabIndex = 47;
            this.numTextBoxMaxNTriesCheckMainServer.UseNullableValues = false;
            // 
            // labelMaxNTriesCheckMainServer
            // 
            this.labelMaxNTriesCheckMainServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTriesCheckMainServer.Location = new System.Drawing.Point(3, 120);
            this.labelMaxNTriesCheckMainServer.Name = "labelMaxNTriesCheckMainServer";
            this.labelMaxNTriesCheckMainServer.Size = new System.Drawing.Size(224, 30);
            this.labelMaxNTriesCheckMainServer.TabIndex = 36;
            this.labelMaxNTriesCheckMainServer.Text = "Max Number of Tries Check Main Server";
            this.labelMaxNTriesCheckMainServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxSmtpServers
            // 
            this.comboBoxSmtpServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxSmtpServers.Enabled = false;
            this.comboBoxSmtpServers.FormattingEnabled = true;
            this.comboBoxSmtpServers.Location = new System.Drawing.Point(233, 95);
            this.comboBoxSmtpServers.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.comboBoxSmtpServers.Name = "comboBoxSmtpServers";
            this.comboBoxSmtpServers.Size = new System.Drawing.Size(168, 21);
            this.comboBoxSmtpServers.TabIndex = 19;
            // 
            // labelSmtpServer
            // 
            this.labelSmtpServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSmtpServer.Location = new System.Drawing.Point(3, 90);
            this.labelSmtpServer.Name = "labelSmtpServer";
            this.labelSmtpServer.Size = new System.Drawing.Size(224, 30);
            this.labelSmtpServer.TabIndex = 35;
            this.labelSmtpServer.Text = "Smtp Server";
            this.labelSmtpServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxSmsAccounts
            // 
            this.comboBoxSmsAccounts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxSmsAccounts.Enabled = false;
            this.comboBoxSmsAccounts.FormattingEnabled = true;
            this.comboBoxSmsAccounts.Location = new System.Drawing.Point(233, 65);
            this.comboBoxSmsAccounts.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.comboBoxSmsAccounts.Name = "comboBoxSmsAccounts";
            this.comboBoxSmsAccounts.Size = new System.Drawing.Size(168, 21);
            this.comboBoxSmsAccounts.TabIndex = 18;
            // 
            // labelSmsAccount
            // 
            this.labelSmsAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSmsAccount.Location = new System.Drawing.Point(3, 60);
            this.labelSmsAccount.Name = "labelSmsAccount";
            this.labelSmsAccount.Size = new System.Drawing.Size(224, 30);
            this.labelSmsAccount.TabIndex = 34;
            this.labelSmsAccount.Text = "Sms Account";
            this.labelSmsAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxPhoneNumber
            // 
            this.textBoxPhoneNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxPhoneNumber.Location = new System.Drawing.Point(233, 35);
            this.textBoxPhoneNumber.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.textBoxPhoneNumber.Name = "textBoxPhoneNumber";
            this.textBoxPhoneNumber.Size = new System.Drawing.Size(168, 20);
            this.textBoxPhoneNumber.TabIndex = 17;
            // 
            // labelPhoneNumber
            // 
            this.labelPhoneNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPhoneNumber.Location = new System.Drawing.Point(3, 30);
            this.labelPhoneNumber.Name = "labelPhoneNumber";
            this.labelPhoneNumber.Size = new System.Drawing.Size(224, 30);
            this.labelPhoneNumber.TabIndex = 33;
            this.labelPhoneNumber.Text = "Phone Number";
            this.labelPhoneNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxEmailAddress
            // 
            this.textBoxEmailAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxEmailAddress.Location = new System.Drawing.Point(233, 5);
            this.textBoxEmailAddress.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.textBoxEmailAddress.Name = "textBoxEmailAddress";
            this.textBoxEmailAddress.Size = new System.Drawing.Size(168, 20);
            this.textBoxEmailAddress.TabIndex = 16;
            // 
            // labelEmailAddress
            // 
            this.labelEmailAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelEmailAddress.Location = new System.Drawing.Point(3, 0);
            this.labelEmailAddress.Name = "labelEmailAddress";
            this.labelEmailAddress.Size = new System.Drawing.Size(224, 30);
            this.labelEmailAddress.TabIndex = 32;
            this.labelEmailAddress.Text = "Email Address";
            this.labelEmailAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelButtons
            // 
            this.panelButtons.CausesValidation = false;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 481);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(424, 44);
            this.panelButtons.TabIndex = 16;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(339, 10);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 10, 10, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 24);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(258, 10);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panelSettings
            // 
            this.panelSettings.AutoScroll = true;
            this.panelSettings.Controls.Add(this.tableLayoutPanelSettings);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSettings.Location = new System.Drawing.Point(0, 0);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(424, 481);
            this.panelSettings.TabIndex = 2;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // RedundancySettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(424, 525);
            this.Controls.Add(this.panelSettings);
            this.Controls.Add(this.panelButtons);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(500, 564);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(430, 142);
            this.Name = "RedundancySettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Redundancy Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RedundancySettingsForm_FormClosing);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panelSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
        private System.Windows.Forms.TextBox textBoxPhoneNumber;
        private System.Windows.Forms.TextBox textBoxEmailAddress;
        private System.Windows.Forms.ComboBox comboBoxSmsAccounts;
        private System.Windows.Forms.ComboBox comboBoxSmtpServers;
        private System.Windows.Forms.Label labelActiveOutputQueueSize;
        private System.Windows.Forms.Label labelAnswerTimeout;
        private System.Windows.Forms.Label labelTimeIntervalCheckBackupServers;
        private System.Windows.Forms.Label labelTimeIntervalCheckRows;
        private System.Windows.Forms.Label labelTimeIntervalCheckTaskStatus;
        private System.Windows.Forms.Label labelTimeIntervalCheckBackupServer;
        private System.Windows.Forms.Label labelTimeIntervalCheckMainServer;
        private System.Windows.Forms.Label labelMaxNTriesCheckTaskStatus;
        private System.Windows.Forms.Label labelMaxNTriesCheckRows;
        private System.Windows.Forms.Label labelMaxNTriesCheckBackupServer;
        private System.Windows.Forms.Label labelMaxNTriesCheckMainServer;
        private System.Windows.Forms.Label labelSmtpServer;
        private System.Windows.Forms.Label labelSmsAccount;
        private System.Windows.Forms.Label labelPhoneNumber;
        private System.Windows.Forms.Label labelEmailAddress;
        private Cylerio.Controls.NumericTextBox numTextBoxActiveOutputQueueSize;
        private Cylerio.Controls.NumericTextBox numTextBoxAnswerTimeout;
        private Cylerio.Controls.NumericTextBox numTextBoxTimeIntervalCheckBackupServers;
        private Cylerio.Controls.NumericTextBox numTextBoxTimeIntervalCheckRows;
        private Cylerio.Controls.NumericTextBox numTextBoxTimeIntervalCheckTaskStatus;
        private Cylerio.Controls.NumericTextBox numTextBoxTimeIntervalCheckBackupServer;
        private Cylerio.Controls.NumericTextBox numTextBoxTimeIntervalCheckMainServer;
        private Cylerio.Controls.NumericTextBox numTextBoxMaxNTriesCheckTaskStatus;
        private Cylerio.Controls.NumericTextBox numTextBoxMaxNTriesCheckRows;
        private Cylerio.Controls.NumericTextBox numTextBoxMaxNTriesCheckBackupServer;
        private Cylerio.Controls.NumericTextBox numTextBoxMaxNTriesCheckMainServer;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel panelSettings;
        private Cylerio.Controls.NumericTextBox numTextBoxDealyStartingAlert;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
