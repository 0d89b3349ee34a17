namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    partial class CurrentServiceSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelCurrentServiceSettings = new System.Windows.Forms.TableLayoutPanel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxASPClient = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelASPClient = new System.Windows.Forms.TableLayoutPanel();
            this.numericTextBoxASPClientPort = new Cylerio.Controls.NumericTextBox();
            this.labelASPClientPort = new System.Windows.Forms.Label();
            this.textBoxASPClientIpAddress = new System.Windows.Forms.TextBox();
            this.labelASPClientIpAddress = new System.Windows.Forms.Label();
            this.groupBoxMSServer = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelMSServer = new System.Windows.Forms.TableLayoutPanel();
            this.numericTextBoxMSServerPort = new Cylerio.Controls.NumericTextBox();
            this.labelMSServerPort = new System.Windows.Forms.Label();
            this.textBoxMSServerIpAddress = new System.Windows.Forms.TextBox();
            this.labelMSServerIpAddress = new System.Windows.Forms.Label();
            this.groupBoxASEManager = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelASEManager = new System.Windows.Forms.TableLayoutPanel();
            this.numericTextBoxASEManagerPort = new Cylerio.Controls.NumericTextBox();
            this.label1ASEManagerPort = new System.Windows.Forms.Label();
            this.textBoxASEManagerIpAddress = new System.Windows.Forms.TextBox();
            this.labelASEManagerIpAddress = new System.Windows.Forms.Label();
            this.groupBoxASEServer = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelASEServer = new System.Windows.Forms.TableLayoutPanel();
            this.numericTextBoxASEServerPort = new Cylerio.Controls.NumericTextBox();
            this.labelASEServerPort = new System.Windows.Forms.Label();
            this.textBoxASEServerIpAddress = new System.Windows.Forms.TextBox();
            this.labelASEServerIpAddress = new System.Windows.Forms.Label();
            this.labelASEServiceVersion = new System.Windows.Forms.Label();
            this.labelASEServiceVersion1 = new System.Windows.Forms.Label();
            this.labelServiceStatus = new System.Windows.Forms.Label();
            this.labelServiceStatus1 = new System.Windows.Forms.Label();
            this.labelServerName = new System.Windows.Forms.Label();
            this.labelServerName1 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanelCurrentServiceSettings.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.groupBoxASPClient.SuspendLayout();
            this.tableLayoutPanelASPClient.SuspendLayout();
            this.groupBoxMSServer.SuspendLayout();
            this.tableLayoutPanelMSServer.SuspendLayout();
            this.groupBoxASEManager.SuspendLayout();
            this.tableLayoutPanelASEManager.SuspendLayout();
            this.groupBoxASEServer.SuspendLayout();
            this.tableLayoutPanelASEServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelCurrentServiceSettings
            // 
            this.tableLayoutPanelCurrentServiceSettings.CausesValidation = false;
            this.tableLayoutPanelCurrentServiceSettings.ColumnCount = 3;
            this.tableLayoutPanelCurrentServiceSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanelCurrentServiceSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanelCurrentServiceSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.panelButtons, 0, 7);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.groupBoxASPClient, 0, 6);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.groupBoxMSServer, 0, 5);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.groupBoxASEManager, 0, 4);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.groupBoxASEServer, 0, 3);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelASEServiceVersion, 1, 2);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelASEServiceVersion1, 0, 2);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelServiceStatus, 1, 1);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelServiceStatus1, 0, 1);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelServerName, 1, 0);
            this.tableLayoutPanelCurrentServiceSettings.Controls.Add(this.labelServerName1, 0, 0);
            this.tableLayoutPanelCurrentServiceSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCurrentServiceSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelCurrentServiceSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelCurrentServiceSettings.Name = "tableLayoutPanelCurrentServiceSettings";
            this.tableLayoutPanelCurrentServiceSettings.RowCount = 8;
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tableLayoutPanelCurrentServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelCurrentServiceSettings.Size = new System.Drawing.Size(549, 388);
            this.tableLayoutPanelCurrentServiceSettings.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.CausesValidation = false;
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.panelButtons, 3);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelButtons.Location = new System.Drawing.Point(0, 347);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(549, 49);
            this.panelButtons.TabIndex = 6;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(436, 7);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 12, 13, 12);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(328, 7);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4, 12, 4, 12);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 30);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // groupBoxASPClient
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.groupBoxASPClient, 3);
            this.groupBoxASPClient.Controls.Add(this.tableLayoutPanelASPClient);
            this.groupBoxASPClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxASPClient.Location = new System.Drawing.Point(4, 283);
            this.groupBoxASPClient.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASPClient.Name = "groupBoxASPClient";
            this.groupBoxASPClient.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASPClient.Size = new System.Drawing.Size(541, 60);
            this.groupBoxASPClient.TabIndex = 5;
            this.groupBoxASPClient.TabStop = false;
            this.groupBoxASPClient.Text = "ASP Client";
            // 
            // tableLayoutPanelASPClient
            // 
            this.tableLayoutPanelASPClient.ColumnCount = 4;
            this.tableLayoutPanelASPClient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 107F));
            this.tableLayoutPanelASPClient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanelASPClient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 67F));
            this.tableLayoutPanelASPClient.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelASPClient.Controls.Add(this.numericTextBoxASPClientPort, 3, 0);
            this.tableLayoutPanelASPClient.Controls.Add(this.labelASPClientPort, 2, 0);
            this.tableLayoutPanelASPClient.Controls.Add(this.textBoxASPClientIpAddress, 1, 0);
            this.tableLayoutPanelASPClient.Controls.Add(this.labelASPClientIpAddress, 0, 0);
            this.tableLayoutPanelASPClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelASPClient.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanelASPClient.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelASPClient.Name = "tableLayoutPanelASPClient";
            this.tableLayoutPanelASPClient.RowCount = 1;
            this.tableLayoutPanelASPClient.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelASPClient.Size = new System.Drawing.Size(533, 37);
            this.tableLayoutPanelASPClient.TabIndex = 0;
            // 
            // numericTextBoxASPClientPort
            // 
            this.numericTextBoxASPClientPort.AllowDecimalSeparator = false;
            this.numericTextBoxASPClientPort.AllowGroupSeparator = false;
            this.numericTextBoxASPClientPort.AllowNegativeSign = false;
            this.numericTextBoxASPClientPort.AllowSpace = false;
            this.numericTextBoxASPClientPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericTextBoxASPClientPort.Enabled = false;
            this.numericTextBoxASPClientPort.IntValue = 0;
            this.numericTextBoxASPClientPort.Location = new System.Drawing.Point(417, 6);
            this.numericTextBoxASPClientPort.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.numericTextBoxASPClientPort.Name = "numericTextBoxASPClientPort";
            this.numericTextBoxASPClientPort.NullableIntValue = null;
            this.numericTextBoxASPClientPort.Size = new System.Drawing.Size(112, 22);
            this.numericTextBoxASPClientPort.TabIndex = 4;
            this.numericTextBoxASPClientPort.UseNullableValues = false;
            this.numericTextBoxASPClientPort.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxASPClientPort.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelASPClientPort
            // 
            this.labelASPClientPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASPClientPort.Location = new System.Drawing.Point(350, 0);
            this.labelASPClientPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASPClientPort.Name = "labelASPClientPort";
            this.labelASPClientPort.Size = new System.Drawing.Size(59, 37);
            this.labelASPClientPort.TabIndex = 0;
            this.labelASPClientPort.Text = "Port";
            this.labelASPClientPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxASPClientIpAddress
            // 
            this.textBoxASPClientIpAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxASPClientIpAddress.Enabled = false;
            this.textBoxASPClientIpAddress.Location = new System.Drawing.Point(111, 6);
            this.textBoxASPClientIpAddress.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxASPClientIpAddress.Name = "textBoxASPClientIpAddress";
            this.textBoxASPClientIpAddress.Size = new System.Drawing.Size(231, 22);
            this.textBoxASPClientIpAddress.TabIndex = 3;
            this.textBoxASPClientIpAddress.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxASPClientIpAddress.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelASPClientIpAddress
            // 
            this.labelASPClientIpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASPClientIpAddress.Location = new System.Drawing.Point(4, 0);
            this.labelASPClientIpAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASPClientIpAddress.Name = "labelASPClientIpAddress";
            this.labelASPClientIpAddress.Size = new System.Drawing.Size(99, 37);
            this.labelASPClientIpAddress.TabIndex = 0;
            this.labelASPClientIpAddress.Text = "Ip Address";
            this.labelASPClientIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBoxMSServer
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.groupBoxMSServer, 3);
            this.groupBoxMSServer.Controls.Add(this.tableLayoutPanelMSServer);
            this.groupBoxMSServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxMSServer.Location = new System.Drawing.Point(4, 215);
            this.groupBoxMSServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMSServer.Name = "groupBoxMSServer";
            this.groupBoxMSServer.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMSServer.Size = new System.Drawing.Size(541, 60);
            this.groupBoxMSServer.TabIndex = 4;
            this.groupBoxMSServer.TabStop = false;
            this.groupBoxMSServer.Text = "MS Server";
            // 
            // tableLayoutPanelMSServer
            // 
            this.tableLayoutPanelMSServer.ColumnCount = 4;
            this.tableLayoutPanelMSServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 107F));
            this.tableLayoutPanelMSServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanelMSServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 67F));
            this.tableLayoutPanelMSServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelMSServer.Controls.Add(this.numericTextBoxMSServerPort, 3, 0);
            this.tableLayoutPanelMSServer.Controls.Add(this.labelMSServerPort, 2, 0);
            this.tableLayoutPanelMSServer.Controls.Add(this.textBoxMSServerIpAddress, 1, 0);
            this.tableLayoutPanelMSServer.Controls.Add(this.labelMSServerIpAddress, 0, 0);
            this.tableLayoutPanelMSServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMSServer.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanelMSServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelMSServer.Name = "tableLayoutPanelMSServer";
            this.tableLayoutPanelMSServer.RowCount = 1;
            this.tableLayoutPanelMSServer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMSServer.Size = new System.Drawing.Size(533, 37);
            this.tableLayoutPanelMSServer.TabIndex = 0;
            // 
            // numericTextBoxMSServerPort
            // 
            this.numericTextBoxMSServerPort.AllowDecimalSeparator = false;
            this.numericTextBoxMSServerPort.AllowGroupSeparator = false;
            this.numericTextBoxMSServerPort.AllowNegativeSign = false;
            this.numericTextBoxMSServerPort.AllowSpace = false;
            this.numericTextBoxMSServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericTextBoxMSServerPort.Enabled = false;
            this.numericTextBoxMSServerPort.IntValue = 0;
            this.numericTextBoxMSServerPort.Location = new System.Drawing.Point(417, 6);
            this.numericTextBoxMSServerPort.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.numericTextBoxMSServerPort.Name = "numericTextBoxMSServerPort";
            this.numericTextBoxMSServerPort.NullableIntValue = null;
            this.numericTextBoxMSServerPort.Size = new System.Drawing.Size(112, 22);
            this.numericTextBoxMSServerPort.TabIndex = 4;
            this.numericTextBoxMSServerPort.UseNullableValues = false;
            this.numericTextBoxMSServerPort.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMSServerPort.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMSServerPort
            // 
            this.labelMSServerPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMSServerPort.Location = new System.Drawing.Point(350, 0);
            this.labelMSServerPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMSServerPort.Name = "labelMSServerPort";
            this.labelMSServerPort.Size = new System.Drawing.Size(59, 37);
            this.labelMSServerPort.TabIndex = 0;
            this.labelMSServerPort.Text = "Port";
            this.labelMSServerPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxMSServerIpAddress
            // 
            this.textBoxMSServerIpAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMSServerIpAddress.Enabled = false;
            this.textBoxMSServerIpAddress.Location = new System.Drawing.Point(111, 6);
            this.textBoxMSServerIpAddress.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxMSServerIpAddress.Name = "textBoxMSServerIpAddress";
            this.textBoxMSServerIpAddress.Size = new System.Drawing.Size(231, 22);
            this.textBoxMSServerIpAddress.TabIndex = 3;
            this.textBoxMSServerIpAddress.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxMSServerIpAddress.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMSServerIpAddress
            // 
            this.labelMSServerIpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMSServerIpAddress.Location = new System.Drawing.Point(4, 0);
            this.labelMSServerIpAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMSServerIpAddress.Name = "labelMSServerIpAddress";
            this.labelMSServerIpAddress.Size = new System.Drawing.Size(99, 37);
            this.labelMSServerIpAddress.TabIndex = 0;
            this.labelMSServerIpAddress.Text = "Ip Address";
            this.labelMSServerIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBoxASEManager
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.groupBoxASEManager, 3);
            this.groupBoxASEManager.Controls.Add(this.tableLayoutPanelASEManager);
            this.groupBoxASEManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxASEManager.Location = new System.Drawing.Point(4, 147);
            this.groupBoxASEManager.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASEManager.Name = "groupBoxASEManager";
            this.groupBoxASEManager.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASEManager.Size = new System.Drawing.Size(541, 60);
            this.groupBoxASEManager.TabIndex = 3;
            this.groupBoxASEManager.TabStop = false;
            this.groupBoxASEManager.Text = "Manager";
            // 
            // tableLayoutPanelASEManager
            // 
            this.tableLayoutPanelASEManager.ColumnCount = 4;
            this.tableLayoutPanelASEManager.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 107F));
            this.tableLayoutPanelASEManager.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanelASEManager.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 67F));
            this.tableLayoutPanelASEManager.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelASEManager.Controls.Add(this.numericTextBoxASEManagerPort, 3, 0);
            this.tableLayoutPanelASEManager.Controls.Add(this.label1ASEManagerPort, 2, 0);
            this.tableLayoutPanelASEManager.Controls.Add(this.textBoxASEManagerIpAddress, 1, 0);
            this.tableLayoutPanelASEManager.Controls.Add(this.labelASEManagerIpAddress, 0, 0);
            this.tableLayoutPanelASEManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelASEManager.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanelASEManager.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelASEManager.Name = "tableLayoutPanelASEManager";
            this.tableLayoutPanelASEManager.RowCount = 1;
            this.tableLayoutPanelASEManager.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelASEManager.Size = new System.Drawing.Size(533, 37);
            this.tableLayoutPanelASEManager.TabIndex = 0;
            // 
            // numericTextBoxASEManagerPort
            // 
            this.numericTextBoxASEManagerPort.AllowDecimalSeparator = false;
            this.numericTextBoxASEManagerPort.AllowGroupSeparator = false;
            this.numericTextBoxASEManagerPort.AllowNegativeSign = false;
            this.numericTextBoxASEManagerPort.AllowSpace = false;
            this.numericTextBoxASEManagerPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericTextBoxASEManagerPort.Enabled = false;
            this.numericTextBoxASEManagerPort.IntValue = 0;
            this.numericTextBoxASEManagerPort.Location = new System.Drawing.Point(417, 6);
            this.numericTextBoxASEManagerPort.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.numericTextBoxASEManagerPort.Name = "numericTextBoxASEManagerPort";
            this.numericTextBoxASEManagerPort.NullableIntValue = null;
            this.numericTextBoxASEManagerPort.Size = new System.Drawing.Size(112, 22);
            this.numericTextBoxASEManagerPort.TabIndex = 4;
            this.numericTextBoxASEManagerPort.UseNullableValues = false;
            this.numericTextBoxASEManagerPort.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxASEManagerPort.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // label1ASEManagerPort
            // 
            this.label1ASEManagerPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1ASEManagerPort.Location = new System.Drawing.Point(350, 0);
            this.label1ASEManagerPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1ASEManagerPort.Name = "label1ASEManagerPort";
            this.label1ASEManagerPort.Size = new System.Drawing.Size(59, 37);
            this.label1ASEManagerPort.TabIndex = 0;
            this.label1ASEManagerPort.Text = "Port";
            this.label1ASEManagerPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxASEManagerIpAddress
            // 
            this.textBoxASEManagerIpAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxASEManagerIpAddress.Enabled = false;
            this.textBoxASEManagerIpAddress.Location = new System.Drawing.Point(111, 6);
            this.textBoxASEManagerIpAddress.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxASEManagerIpAddress.Name = "textBoxASEManagerIpAddress";
            this.textBoxASEManagerIpAddress.Size = new System.Drawing.Size(231, 22);
            this.textBoxASEManagerIpAddress.TabIndex = 3;
            this.textBoxASEManagerIpAddress.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxASEManagerIpAddress.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelASEManagerIpAddress
            // 
            this.labelASEManagerIpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASEManagerIpAddress.Location = new System.Drawing.Point(4, 0);
            this.labelASEManagerIpAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASEManagerIpAddress.Name = "labelASEManagerIpAddress";
            this.labelASEManagerIpAddress.Size = new System.Drawing.Size(99, 37);
            this.labelASEManagerIpAddress.TabIndex = 0;
            this.labelASEManagerIpAddress.Text = "Ip Address";
            this.labelASEManagerIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBoxASEServer
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.groupBoxASEServer, 3);
            this.groupBoxASEServer.Controls.Add(this.tableLayoutPanelASEServer);
            this.groupBoxASEServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxASEServer.Location = new System.Drawing.Point(4, 79);
            this.groupBoxASEServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASEServer.Name = "groupBoxASEServer";
            this.groupBoxASEServer.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxASEServer.Size = new System.Drawing.Size(541, 60);
            this.groupBoxASEServer.TabIndex = 2;
            this.groupBoxASEServer.TabStop = false;
            this.groupBoxASEServer.Text = "Server";
            // 
            // tableLayoutPanelASEServer
            // 
            this.tableLayoutPanelASEServer.ColumnCount = 4;
            this.tableLayoutPanelASEServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 107F));
            this.tableLayoutPanelASEServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanelASEServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 67F));
            this.tableLayoutPanelASEServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelASEServer.Controls.Add(this.numericTextBoxASEServerPort, 3, 0);
            this.tableLayoutPanelASEServer.Controls.Add(this.labelASEServerPort, 2, 0);
            this.tableLayoutPanelASEServer.Controls.Add(this.textBoxASEServerIpAddress, 1, 0);
            this.tableLayoutPanelASEServer.Controls.Add(this.labelASEServerIpAddress, 0, 0);
            this.tableLayoutPanelASEServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelASEServer.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanelASEServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelASEServer.Name = "tableLayoutPanelASEServer";
            this.tableLayoutPanelASEServer.RowCount = 1;
            this.tableLayoutPanelASEServer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelASEServer.Size = new System.Drawing.Size(533, 37);
            this.tableLayoutPanelASEServer.TabIndex = 0;
            // 
            // numericTextBoxASEServerPort
            // 
            this.numericTextBoxASEServerPort.AllowDecimalSeparator = false;
            this.numericTextBoxASEServerPort.AllowGroupSeparator = false;
            this.numericTextBoxASEServerPort.AllowNegativeSign = false;
            this.numericTextBoxASEServerPort.AllowSpace = false;
            this.numericTextBoxASEServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.numericTextBoxASEServerPort.Enabled = false;
            this.numericTextBoxASEServerPort.IntValue = 0;
            this.numericTextBoxASEServerPort.Location = new System.Drawing.Point(417, 6);
            this.numericTextBoxASEServerPort.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.numericTextBoxASEServerPort.Name = "numericTextBoxASEServerPort";
            this.numericTextBoxASEServerPort.NullableIntValue = null;
            this.numericTextBoxASEServerPort.Size = new System.Drawing.Size(112, 22);
            this.numericTextBoxASEServerPort.TabIndex = 4;
            this.numericTextBoxASEServerPort.UseNullableValues = false;
            this.numericTextBoxASEServerPort.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxASEServerPort.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelASEServerPort
            // 
            this.labelASEServerPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASEServerPort.Location = new System.Drawing.Point(350, 0);
            this.labelASEServerPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASEServerPort.Name = "labelASEServerPort";
            this.labelASEServerPort.Size = new System.Drawing.Size(59, 37);
            this.labelASEServerPort.TabIndex = 0;
            this.labelASEServerPort.Text = "Port";
            this.labelASEServerPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxASEServerIpAddress
            // 
            this.textBoxASEServerIpAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxASEServerIpAddress.Enabled = false;
            this.textBoxASEServerIpAddress.Location = new System.Drawing.Point(111, 6);
            this.textBoxASEServerIpAddress.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxASEServerIpAddress.Name = "textBoxASEServerIpAddress";
            this.textBoxASEServerIpAddress.Size = new System.Drawing.Size(231, 22);
            this.textBoxASEServerIpAddress.TabIndex = 3;
            this.textBoxASEServerIpAddress.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxASEServerIpAddress.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelASEServerIpAddress
            // 
            this.labelASEServerIpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASEServerIpAddress.Location = new System.Drawing.Point(4, 0);
            this.labelASEServerIpAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASEServerIpAddress.Name = "labelASEServerIpAddress";
            this.labelASEServerIpAddress.Size = new System.Drawing.Size(99, 37);
            this.labelASEServerIpAddress.TabIndex = 0;
            this.labelASEServerIpAddress.Text = "Ip Address";
            this.labelASEServerIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelASEServiceVersion
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.labelASEServiceVersion, 2);
            this.labelASEServiceVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASEServiceVersion.Location = new System.Drawing.Point(168, 50);
            this.labelASEServiceVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASEServiceVersion.Name = "labelASEServiceVersion";
            this.labelASEServiceVersion.Size = new System.Drawing.Size(377, 25);
            this.labelASEServiceVersion.TabIndex = 0;
            this.labelASEServiceVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelASEServiceVersion1
            // 
            this.labelASEServiceVersion1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelASEServiceVersion1.Location = new System.Drawing.Point(4, 50);
            this.labelASEServiceVersion1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelASEServiceVersion1.Name = "labelASEServiceVersion1";
            this.labelASEServiceVersion1.Size = new System.Drawing.Size(156, 25);
            this.labelASEServiceVersion1.TabIndex = 0;
            this.labelASEServiceVersion1.Text = "Service Version: ";
            this.labelASEServiceVersion1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelServiceStatus
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.labelServiceStatus, 2);
            this.labelServiceStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServiceStatus.Location = new System.Drawing.Point(168, 25);
            this.labelServiceStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServiceStatus.Name = "labelServiceStatus";
            this.labelServiceStatus.Size = new System.Drawing.Size(377, 25);
            this.labelServiceStatus.TabIndex = 0;
            this.labelServiceStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelServiceStatus.Visible = false;
            // 
            // labelServiceStatus1
            // 
            this.labelServiceStatus1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServiceStatus1.Location = new System.Drawing.Point(4, 25);
            this.labelServiceStatus1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServiceStatus1.Name = "labelServiceStatus1";
            this.labelServiceStatus1.Size = new System.Drawing.Size(156, 25);
            this.labelServiceStatus1.TabIndex = 0;
            this.labelServiceStatus1.Text = "Service Status: ";
            this.labelServiceStatus1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelServiceStatus1.Visible = false;
            // 
            // labelServerName
            // 
            this.tableLayoutPanelCurrentServiceSettings.SetColumnSpan(this.labelServerName, 2);
            this.labelServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServerName.Location = new System.Drawing.Point(168, 0);
            this.labelServerName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(377, 25);
            this.labelServerName.TabIndex = 0;
            this.labelServerName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelServerName1
            // 
            this.labelServerName1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServerName1.Location = new System.Drawing.Point(4, 0);
            this.labelServerName1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServerName1.Name = "labelServerName1";
            this.labelServerName1.Size = new System.Drawing.Size(156, 25);
            this.labelServerName1.TabIndex = 0;
            this.labelServerName1.Text = "Server: ";
            this.labelServerName1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.RightToLeft = true;
            // 
            // CurrentServiceSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(549, 388);
            this.Controls.Add(this.tableLayoutPanelCurrentServiceSettings);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(567, 435);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(567, 435);
            this.Name = "CurrentServiceSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Current Service Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CurrentServiceSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.CurrentServiceSettingsForm_Load);
            this.tableLayoutPanelCurrentServiceSettings.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.groupBoxASPClient.ResumeLayout(false);
            this.tableLayoutPanelASPClient.ResumeLayout(false);
            this.tableLayoutPanelASPClient.PerformLayout();
            this.groupBoxMSServer.ResumeLayout(false);
            this.tableLayoutPanelMSServer.ResumeLayout(false);
            this.tableLayoutPanelMSServer.PerformLayout();
            this.groupBoxASEManager.ResumeLayout(false);
            this.tableLayoutPanelASEManager.ResumeLayout(false);
            this.tableLayoutPanelASEManager.PerformLayout();
            this.groupBoxASEServer.ResumeLayout(false);
            this.tableLayoutPanelASEServer.ResumeLayout(false);
            this.tableLayoutPanelASEServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCurrentServiceSettings;
        private System.Windows.Forms.Label labelASEServiceVersion;
        private System.Windows.Forms.Label labelASEServiceVersion1;
        private System.Windows.Forms.Label labelServiceStatus;
        private System.Windows.Forms.Label labelServiceStatus1;
        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.Label labelServerName1;
        private System.Windows.Forms.GroupBox groupBoxASEServer;
        private System.Windows.Forms.GroupBox groupBoxASPClient;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelASPClient;
        private System.Windows.Forms.Label labelASPClientPort;
        private System.Windows.Forms.Label labelASPClientIpAddress;
        private System.Windows.Forms.TextBox textBoxASPClientIpAddress;
        private Cylerio.Controls.NumericTextBox numericTextBoxASPClientPort;
        private System.Windows.Forms.GroupBox groupBoxMSServer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMSServer;
        private System.Windows.Forms.Label labelMSServerPort;
        private System.Windows.Forms.Label labelMSServerIpAddress;
        private System.Windows.Forms.TextBox textBoxMSServerIpAddress;
        private Cylerio.Controls.NumericTextBox numericTextBoxMSServerPort;
        private System.Windows.Forms.GroupBox groupBoxASEManager;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelASEManager;
        private Cylerio.Controls.NumericTextBox numericTextBoxASEManagerPort;
        private System.Windows.Forms.Label label1ASEManagerPort;
        private System.Windows.Forms.TextBox textBoxASEManagerIpAddress;
        private System.Windows.Forms.Label labelASEManagerIpAddress;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelASEServer;
        private Cylerio.Controls.NumericTextBox numericTextBoxASEServerPort;
        private System.Windows.Forms.Label labelASEServerPort;
        private System.Windows.Forms.TextBox textBoxASEServerIpAddress;
        private System.Windows.Forms.Label labelASEServerIpAddress;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
