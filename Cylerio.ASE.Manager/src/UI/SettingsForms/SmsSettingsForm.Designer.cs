namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    partial class SmsSettingsForm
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
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.numericTextBoxMaxNCharsInSmsMessage = new Cylerio.Controls.NumericTextBox();
            this.labelMaxCharactersInSmsMessage = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNTries = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTries = new System.Windows.Forms.Label();
            this.numericTextBoxMaxSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelMaxSleepTime = new System.Windows.Forms.Label();
            this.numericTextBoxInitialSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelInitialSleepTime = new System.Windows.Forms.Label();
            this.checkBoxSendConfirmationSms = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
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
            this.panelButtons.Location = new System.Drawing.Point(0, 148);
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
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNCharsInSmsMessage, 1, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxCharactersInSmsMessage, 0, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNTries, 1, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTries, 0, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxSleepTime, 1, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxSleepTime, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxInitialSleepTime, 1, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.labelInitialSleepTime, 0, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.checkBoxSendConfirmationSms, 0, 4);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 5;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(374, 148);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // numericTextBoxMaxNCharsInSmsMessage
            // 
            this.numericTextBoxMaxNCharsInSmsMessage.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNCharsInSmsMessage.AllowGroupSeparator = false;
            this.numericTextBoxMaxNCharsInSmsMessage.AllowNegativeSign = false;
            this.numericTextBoxMaxNCharsInSmsMessage.AllowSpace = false;
            this.numericTextBoxMaxNCharsInSmsMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNCharsInSmsMessage.IntValue = 0;
            this.numericTextBoxMaxNCharsInSmsMessage.Location = new System.Drawing.Point(190, 95);
            this.numericTextBoxMaxNCharsInSmsMessage.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNCharsInSmsMessage.Name = "numericTextBoxMaxNCharsInSmsMessage";
            this.numericTextBoxMaxNCharsInSmsMessage.NullableIntValue = null;
            this.numericTextBoxMaxNCharsInSmsMessage.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNCharsInSmsMessage.TabIndex = 4;
            this.numericTextBoxMaxNCharsInSmsMessage.UseNullableValues = false;
            this.numericTextBoxMaxNCharsInSmsMessage.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNCharsInSmsMessage.Validated += new System.EventHandler(this.NumericTextBox_Validated);
            // 
            // labelMaxCharactersInSmsMessage
            // 
            this.labelMaxCharactersInSmsMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxCharactersInSmsMessage.Location = new System.Drawing.Point(3, 90);
            this.labelMaxCharactersInSmsMessage.Name = "labelMaxCharactersInSmsMessage";
            this.labelMaxCharactersInSmsMessage.Size = new System.Drawing.Size(181, 30);
            this.labelMaxCharactersInSmsMessage.TabIndex = 0;
            this.labelMaxCharactersInSmsMessage.Text = "Max Characters In Sms Message";
            this.labelMaxCharactersInSmsMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.labelMaxNTries.Text = "Max Number of Tries";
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
            // checkBoxSendConfirmationSms
            // 
            this.checkBoxSendConfirmationSms.AutoSize = true;
            this.checkBoxSendConfirmationSms.CausesValidation = false;
            this.tableLayoutPanelSettings.SetColumnSpan(this.checkBoxSendConfirmationSms, 2);
            this.checkBoxSendConfirmationSms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxSendConfirmationSms.Location = new System.Drawing.Point(5, 123);
            this.checkBoxSendConfirmationSms.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
            this.checkBoxSendConfirmationSms.Name = "checkBoxSendConfirmationSms";
            this.checkBoxSendConfirmationSms.Size = new System.Drawing.Size(366, 24);
            this.checkBoxSendConfirmationSms.TabIndex = 5;
            this.checkBoxSendConfirmationSms.Text = "Send Confirmation Sms";
            this.checkBoxSendConfirmationSms.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.RightToLeft = true;
            // 
            // SmsSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(374, 192);
            this.Controls.Add(this.tableLayoutPanelSettings);
            this.Controls.Add(this.panelButtons);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(390, 230);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(390, 230);
            this.Name = "SmsSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sms Settings";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmsSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.SmsSettingsForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNCharsInSmsMessage;
        private System.Windows.Forms.Label labelMaxCharactersInSmsMessage;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNTries;
        private System.Windows.Forms.Label labelMaxNTries;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxSleepTime;
        private System.Windows.Forms.Label labelMaxSleepTime;
        private Cylerio.Controls.NumericTextBox numericTextBoxInitialSleepTime;
        private System.Windows.Forms.Label labelInitialSleepTime;
        private System.Windows.Forms.CheckBox checkBoxSendConfirmationSms;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
