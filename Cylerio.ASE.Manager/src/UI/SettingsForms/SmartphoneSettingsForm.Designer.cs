namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    partial class SmartphoneSettingsForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxHttp2Enabled = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericTextBoxActiveOutputQueueSizeIphone = new Cylerio.Controls.NumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.labelDefaultBadgeEnabled = new System.Windows.Forms.Label();
            this.labelDefaultSoundEnabled = new System.Windows.Forms.Label();
            this.numericTextBoxExpirationTime = new Cylerio.Controls.NumericTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNumLocationHistory = new Cylerio.Controls.NumericTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNumberOfFails = new Cylerio.Controls.NumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNTries = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTries = new System.Windows.Forms.Label();
            this.numericTextBoxMaxSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelMaxSleepTime = new System.Windows.Forms.Label();
            this.numericTextBoxInitialSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelInitialSleepTime = new System.Windows.Forms.Label();
            this.checkBoxDefaultSoundEnabled = new System.Windows.Forms.CheckBox();
            this.checkBoxDefaultBadgeEnabled = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.numericTextBoxSilentPushInterval = new Cylerio.Controls.NumericTextBox();
            this.panelButtons.SuspendLayout();
            this.tableLayoutPanelSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.CausesValidation = false;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 337);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(374, 44);
            this.panelButtons.TabIndex = 6;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(289, 10);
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
            this.buttonOK.Location = new System.Drawing.Point(208, 10);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // tableLayoutPanelSettings
            // 
            this.tableLayoutPanelSettings.ColumnCount = 2;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxSilentPushInterval, 1, 10);
            this.tableLayoutPanelSettings.Controls.Add(this.label6, 0, 10);
            this.tableLayoutPanelSettings.Controls.Add(this.checkBoxHttp2Enabled, 1, 9);
            this.tableLayoutPanelSettings.Controls.Add(this.label5, 0, 9);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxActiveOutputQueueSizeIphone, 1, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.label4, 0, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.labelDefaultBadgeEnabled, 0, 7);
            this.tableLayoutPanelSettings.Controls.Add(this.labelDefaultSoundEnabled, 0, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxExpirationTime, 1, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.label3, 0, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNumLocationHistory, 1, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.label2, 0, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNumberOfFails, 1, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNTries, 1, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTries, 0, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxSleepTime, 1, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxSleepTime, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxInitialSleepTime, 1, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.labelInitialSleepTime, 0, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.checkBoxDefaultSoundEnabled, 1, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.checkBoxDefaultBadgeEnabled, 1, 7);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 12;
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
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(374, 337);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // checkBoxHttp2Enabled
            // 
            this.checkBoxHttp2Enabled.AutoSize = true;
            this.checkBoxHttp2Enabled.Location = new System.Drawing.Point(190, 273);
            this.checkBoxHttp2Enabled.Name = "checkBoxHttp2Enabled";
            this.checkBoxHttp2Enabled.Size = new System.Drawing.Size(15, 14);
            this.checkBoxHttp2Enabled.TabIndex = 18;
            this.checkBoxHttp2Enabled.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(3, 270);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(181, 30);
            this.label5.TabIndex = 17;
            this.label5.Text = "Use Http2For iOs";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxActiveOutputQueueSizeIphone
            // 
            this.numericTextBoxActiveOutputQueueSizeIphone.AllowDecimalSeparator = false;
            this.numericTextBoxActiveOutputQueueSizeIphone.AllowGroupSeparator = false;
            this.numericTextBoxActiveOutputQueueSizeIphone.AllowNegativeSign = false;
            this.numericTextBoxActiveOutputQueueSizeIphone.AllowSpace = false;
            this.numericTextBoxActiveOutputQueueSizeIphone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxActiveOutputQueueSizeIphone.IntValue = 1;
            this.numericTextBoxActiveOutputQueueSizeIphone.Location = new System.Drawing.Point(190, 245);
            this.numericTextBoxActiveOutputQueueSizeIphone.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxActiveOutputQueueSizeIphone.Name = "numericTextBoxActiveOutputQueueSizeIphone";
            this.numericTextBoxActiveOutputQueueSizeIphone.NullableIntValue = 1;
            this.numericTextBoxActiveOutputQueueSizeIphone.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxActiveOutputQueueSizeIphone.TabIndex = 16;
            this.numericTextBoxActiveOutputQueueSizeIphone.Text = "1";
            this.numericTextBoxActiveOutputQueueSizeIphone.UseNullableValues = false;
            this.numericTextBoxActiveOutputQueueSizeIphone.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxActiveOutputQueueSizeIphone.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 240);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(181, 30);
            this.label4.TabIndex = 15;
            this.label4.Text = "Active Output Queue Size iPhone";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDefaultBadgeEnabled
            // 
            this.labelDefaultBadgeEnabled.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDefaultBadgeEnabled.Location = new System.Drawing.Point(3, 210);
            this.labelDefaultBadgeEnabled.Name = "labelDefaultBadgeEnabled";
            this.labelDefaultBadgeEnabled.Size = new System.Drawing.Size(181, 30);
            this.labelDefaultBadgeEnabled.TabIndex = 12;
            this.labelDefaultBadgeEnabled.Text = "Default Badge Enabled";
            this.labelDefaultBadgeEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDefaultSoundEnabled
            // 
            this.labelDefaultSoundEnabled.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDefaultSoundEnabled.Location = new System.Drawing.Point(3, 180);
            this.labelDefaultSoundEnabled.Name = "labelDefaultSoundEnabled";
            this.labelDefaultSoundEnabled.Size = new System.Drawing.Size(181, 30);
            this.labelDefaultSoundEnabled.TabIndex = 11;
            this.labelDefaultSoundEnabled.Text = "Default Sound Enabled";
            this.labelDefaultSoundEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxExpirationTime
            // 
            this.numericTextBoxExpirationTime.AllowDecimalSeparator = false;
            this.numericTextBoxExpirationTime.AllowGroupSeparator = false;
            this.numericTextBoxExpirationTime.AllowNegativeSign = false;
            this.numericTextBoxExpirationTime.AllowSpace = false;
            this.numericTextBoxExpirationTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxExpirationTime.IntValue = 0;
            this.numericTextBoxExpirationTime.Location = new System.Drawing.Point(190, 155);
            this.numericTextBoxExpirationTime.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxExpirationTime.Name = "numericTextBoxExpirationTime";
            this.numericTextBoxExpirationTime.NullableIntValue = null;
            this.numericTextBoxExpirationTime.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxExpirationTime.TabIndex = 10;
            this.numericTextBoxExpirationTime.UseNullableValues = false;
            this.numericTextBoxExpirationTime.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxExpirationTime.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 150);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(181, 30);
            this.label3.TabIndex = 9;
            this.label3.Text = "Expiration Time (Days)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNumLocationHistory
            // 
            this.numericTextBoxMaxNumLocationHistory.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNumLocationHistory.AllowGroupSeparator = false;
            this.numericTextBoxMaxNumLocationHistory.AllowNegativeSign = false;
            this.numericTextBoxMaxNumLocationHistory.AllowSpace = false;
            this.numericTextBoxMaxNumLocationHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNumLocationHistory.IntValue = 0;
            this.numericTextBoxMaxNumLocationHistory.Location = new System.Drawing.Point(190, 95);
            this.numericTextBoxMaxNumLocationHistory.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNumLocationHistory.Name = "numericTextBoxMaxNumLocationHistory";
            this.numericTextBoxMaxNumLocationHistory.NullableIntValue = null;
            this.numericTextBoxMaxNumLocationHistory.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNumLocationHistory.TabIndex = 8;
            this.numericTextBoxMaxNumLocationHistory.UseNullableValues = false;
            this.numericTextBoxMaxNumLocationHistory.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNumLocationHistory.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(181, 30);
            this.label2.TabIndex = 7;
            this.label2.Text = "Max Number Of Fails";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNumberOfFails
            // 
            this.numericTextBoxMaxNumberOfFails.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNumberOfFails.AllowGroupSeparator = false;
            this.numericTextBoxMaxNumberOfFails.AllowNegativeSign = false;
            this.numericTextBoxMaxNumberOfFails.AllowSpace = false;
            this.numericTextBoxMaxNumberOfFails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNumberOfFails.IntValue = 0;
            this.numericTextBoxMaxNumberOfFails.Location = new System.Drawing.Point(190, 125);
            this.numericTextBoxMaxNumberOfFails.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNumberOfFails.Name = "numericTextBoxMaxNumberOfFails";
            this.numericTextBoxMaxNumberOfFails.NullableIntValue = null;
            this.numericTextBoxMaxNumberOfFails.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNumberOfFails.TabIndex = 6;
            this.numericTextBoxMaxNumberOfFails.UseNullableValues = false;
            this.numericTextBoxMaxNumberOfFails.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNumberOfFails.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(181, 30);
            this.label1.TabIndex = 5;
            this.label1.Text = "Max Number Of Location History";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNTries
            // 
            this.numericTextBoxMaxNTries.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNTries.AllowGroupSeparator = false;
            this.numericTextBoxMaxNTries.AllowNegativeSign = false;
            this.numericTextBoxMaxNTries.AllowSpace = false;
            this.numericTextBoxMaxNTries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNTries.IntValue = 0;
            this.numericTextBoxMaxNTries.Location = new System.Drawing.Point(190, 65);
            this.numericTextBoxMaxNTries.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNTries.Name = "numericTextBoxMaxNTries";
            this.numericTextBoxMaxNTries.NullableIntValue = null;
            this.numericTextBoxMaxNTries.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNTries.TabIndex = 3;
            this.numericTextBoxMaxNTries.UseNullableValues = false;
            this.numericTextBoxMaxNTries.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNTries.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // labelMaxNTries
            // 
            this.labelMaxNTries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTries.Location = new System.Drawing.Point(3, 60);
            this.labelMaxNTries.Name = "labelMaxNTries";
            this.labelMaxNTries.Size = new System.Drawing.Size(181, 30);
            this.labelMaxNTries.TabIndex = 0;
            this.labelMaxNTries.Text = "Max Number Of Tries";
            this.labelMaxNTries.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxSleepTime
            // 
            this.numericTextBoxMaxSleepTime.AllowDecimalSeparator = false;
            this.numericTextBoxMaxSleepTime.AllowGroupSeparator = false;
            this.numericTextBoxMaxSleepTime.AllowNegativeSign = false;
            this.numericTextBoxMaxSleepTime.AllowSpace = false;
            this.numericTextBoxMaxSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxSleepTime.IntValue = 0;
            this.numericTextBoxMaxSleepTime.Location = new System.Drawing.Point(190, 35);
            this.numericTextBoxMaxSleepTime.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxSleepTime.Name = "numericTextBoxMaxSleepTime";
            this.numericTextBoxMaxSleepTime.NullableIntValue = null;
            this.numericTextBoxMaxSleepTime.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxSleepTime.TabIndex = 2;
            this.numericTextBoxMaxSleepTime.UseNullableValues = false;
            this.numericTextBoxMaxSleepTime.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxSleepTime.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // labelMaxSleepTime
            // 
            this.labelMaxSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxSleepTime.Location = new System.Drawing.Point(3, 30);
            this.labelMaxSleepTime.Name = "labelMaxSleepTime";
            this.labelMaxSleepTime.Size = new System.Drawing.Size(181, 30);
            this.labelMaxSleepTime.TabIndex = 0;
            this.labelMaxSleepTime.Text = "Max Sleep Time";
            this.labelMaxSleepTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxInitialSleepTime
            // 
            this.numericTextBoxInitialSleepTime.AllowDecimalSeparator = false;
            this.numericTextBoxInitialSleepTime.AllowGroupSeparator = false;
            this.numericTextBoxInitialSleepTime.AllowNegativeSign = false;
            this.numericTextBoxInitialSleepTime.AllowSpace = false;
            this.numericTextBoxInitialSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxInitialSleepTime.IntValue = 0;
            this.numericTextBoxInitialSleepTime.Location = new System.Drawing.Point(190, 5);
            this.numericTextBoxInitialSleepTime.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxInitialSleepTime.Name = "numericTextBoxInitialSleepTime";
            this.numericTextBoxInitialSleepTime.NullableIntValue = null;
            this.numericTextBoxInitialSleepTime.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxInitialSleepTime.TabIndex = 1;
            this.numericTextBoxInitialSleepTime.UseNullableValues = false;
            this.numericTextBoxInitialSleepTime.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxInitialSleepTime.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // labelInitialSleepTime
            // 
            this.labelInitialSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInitialSleepTime.Location = new System.Drawing.Point(3, 0);
            this.labelInitialSleepTime.Name = "labelInitialSleepTime";
            this.labelInitialSleepTime.Size = new System.Drawing.Size(181, 30);
            this.labelInitialSleepTime.TabIndex = 0;
            this.labelInitialSleepTime.Text = "Initial Sleep Time";
            this.labelInitialSleepTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxDefaultSoundEnabled
            // 
            this.checkBoxDefaultSoundEnabled.AutoSize = true;
            this.checkBoxDefaultSoundEnabled.Location = new System.Drawing.Point(190, 183);
            this.checkBoxDefaultSoundEnabled.Name = "checkBoxDefaultSoundEnabled";
            this.checkBoxDefaultSoundEnabled.Size = new System.Drawing.Size(15, 14);
            this.checkBoxDefaultSoundEnabled.TabIndex = 13;
            this.checkBoxDefaultSoundEnabled.UseVisualStyleBackColor = true;
            // 
            // checkBoxDefaultBadgeEnabled
            // 
            this.checkBoxDefaultBadgeEnabled.AutoSize = true;
            this.checkBoxDefaultBadgeEnabled.Location = new System.Drawing.Point(190, 213);
            this.checkBoxDefaultBadgeEnabled.Name = "checkBoxDefaultBadgeEnabled";
            this.checkBoxDefaultBadgeEnabled.Size = new System.Drawing.Size(15, 14);
            this.checkBoxDefaultBadgeEnabled.TabIndex = 14;
            this.checkBoxDefaultBadgeEnabled.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.RightToLeft = true;
            // 
            // label6
            // 
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Location = new System.Drawing.Point(3, 300);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(181, 30);
            this.label6.TabIndex = 19;
            this.label6.Text = "Silent Push Notification Interval";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxSilentPushInterval
            // 
            this.numericTextBoxSilentPushInterval.AllowDecimalSeparator = false;
            this.numericTextBoxSilentPushInterval.AllowGroupSeparator = false;
            this.numericTextBoxSilentPushInterval.AllowNegativeSign = false;
            this.numericTextBoxSilentPushInterval.AllowSpace = false;
            this.numericTextBoxSilentPushInterval.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxSilentPushInterval.IntValue = 0;
            this.numericTextBoxSilentPushInterval.Location = new System.Drawing.Point(190, 305);
            this.numericTextBoxSilentPushInterval.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxSilentPushInterval.Name = "numericTextBoxSilentPushInterval";
            this.numericTextBoxSilentPushInterval.NullableIntValue = null;
            this.numericTextBoxSilentPushInterval.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxSilentPushInterval.TabIndex = 20;
            this.numericTextBoxSilentPushInterval.UseNullableValues = false;
            this.numericTextBoxSilentPushInterval.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxSilentPushInterval.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // SmartphoneSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(374, 381);
            this.Controls.Add(this.tableLayoutPanelSettings);
            this.Controls.Add(this.panelButtons);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(390, 420);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(390, 420);
            this.Name = "SmartphoneSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Smartphone Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmartphoneSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.SmartphoneSettingsForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNTries;
        private System.Windows.Forms.Label labelMaxNTries;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxSleepTime;
        private System.Windows.Forms.Label labelMaxSleepTime;
        private Cylerio.Controls.NumericTextBox numericTextBoxInitialSleepTime;
        private System.Windows.Forms.Label labelInitialSleepTime;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private Cylerio.Controls.NumericTextBox numericTextBoxExpirationTime;
        private System.Windows.Forms.Label label3;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNumLocationHistory;
        private System.Windows.Forms.Label label2;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNumberOfFails;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelDefaultBadgeEnabled;
        private System.Windows.Forms.Label labelDefaultSoundEnabled;
        private System.Windows.Forms.CheckBox checkBoxDefaultSoundEnabled;
        private System.Windows.Forms.CheckBox checkBoxDefaultBadgeEnabled;
        private Cylerio.Controls.NumericTextBox numericTextBoxActiveOutputQueueSizeIphone;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBoxHttp2Enabled;
        private System.Windows.Forms.Label label5;
        private Cylerio.Controls.NumericTextBox numericTextBoxSilentPushInterval;
        private System.Windows.Forms.Label label6;
    }
}
