/*
 * Lets the user view and change two durations in the global configuration settings, a maintenance
 * span and an expiration span, in a small fixed-size dialog. When the form loads, LoadSettings is
 * queued on the thread pool; it fetches the settings through the facade, keeps the two loaded
 * spans and hands off to PopulateControls on the UI thread. Each masked box is checked as a time
 * span when it loses focus, and both are checked again when OK is pressed. OK closes with
 * DialogResult.OK only if a value differs from what was loaded. Closing with OK writes both parsed
 * spans into the shared settings object and queues SaveChanges on the thread pool.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    /// <summary>
    /// Reads and writes settings only through the facade. One ConfigurationSettings object is
    /// loaded in LoadSettings, edited in FormClosing and sent back in SaveChanges.
    /// </summary>
    public class MaintenanceSettingsForm : Form
    {
        private readonly IFacade facade;
        /// <summary>
        /// Assigned on a pool thread by LoadSettings, then changed in place by FormClosing before
        /// SaveChanges passes the same instance back to the facade.
        /// </summary>
        private ConfigurationSettings configurationSettings;
        /// <summary>
        /// Created once so PopulateControls can hand itself to Invoke when it is called off the UI
        /// thread.
        /// </summary>
        private readonly SimpleDelegate populateControlsDelegate;
        /// <summary>
        /// Holds the spans as loaded, so ButtonOk_Click can tell whether the user changed either
        /// value.
        /// </summary>
        private TimeSpan maintenanceTimeSpan;
        private TimeSpan expirationTimeSpan;

        private IContainer components;
        private Panel panelButtons;
        private Button buttonCancel;
        private Button buttonOK;
        private TableLayoutPanel tableLayoutPanelSettings;
        private Label labelMaintenanceTimespan;
        private Label labelExpirationTimespan;
        private MaskedTextBox maskedTextBoxExpirationTimespan;
        private MaskedTextBox maskedTextBoxMaintenanceTimespan;
        private ErrorProvider errorProvider1;

        public MaintenanceSettingsForm(IFacade facade)
        {
            this.facade = facade;

            this.populateControlsDelegate = new SimpleDelegate(this.PopulateControls);

            this.InitializeComponent();
        }

        private void MaintenanceSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Only a failure to queue the work item reaches this catch. Exceptions thrown
                // inside LoadSettings are handled there, on the pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadSettings));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error retrieving maintenance settings.", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Controls are touched only through PopulateControls, and a
        /// failure ends in Close; both marshal to the UI thread.
        /// </summary>
        private void LoadSettings(object state)
        {
            try
            {
                this.configurationSettings = this.facade.GetConfigurationSettings(ConfigurationType.All);

                // A null result becomes an exception, so the catch below reports it and closes the
                // dialog.
                if (this.configurationSettings == null)
                {
                    throw new Exception("The Application was unable to retrieve configuration settings");
                }

                // Missing global settings are replaced by a default instance, so the reads below
                // and the writes in FormClosing have an object to use.
                if (this.configurationSettings.GlobalSettings == null)
                {
                    this.configurationSettings.GlobalSettings = new GlobalSettings();
                }

                this.maintenanceTimeSpan = this.configurationSettings.GlobalSettings.MaintenanceTimeSpan;
                this.expirationTimeSpan = this.configurationSettings.GlobalSettings.ExpirationTimeSpan;

                this.PopulateControls();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error retrieving maintenance settings", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                this.Close();
            }
        }

        /// <summary>
        /// LoadSettings calls this on a thread-pool thread, so it re-enters itself through Invoke
        /// and only sets the text boxes on the UI thread. Each value is written as d.hh:mm:ss, so 1
        /// day 2 h 3 min 4 s becomes "1.02:03:04". Each mask gets one day digit per digit of the
        /// loaded day count, so a span of ten days or more fits.
        /// </summary>
        private void PopulateControls()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.populateControlsDelegate);
                return;
            }

            this.maskedTextBoxMaintenanceTimespan.Mask = new string('9', this.maintenanceTimeSpan.Days.ToString().Length) + "\\.00:00:00";
            this.maskedTextBoxExpirationTimespan.Mask = new string('0', this.expirationTimeSpan.Days.ToString().Length) + "\\.00:00:00";
            // Mono's Mask setter turns ResetOnPrompt on again, which would clear the zeros, the
            // prompt character, from the text below.
            this.maskedTextBoxMaintenanceTimespan.ResetOnPrompt = this.maskedTextBoxExpirationTimespan.ResetOnPrompt = false;
            this.maskedTextBoxMaintenanceTimespan.Text = this.maintenanceTimeSpan.ToString("d\\.hh\\:mm\\:ss");
            this.maskedTextBoxExpirationTimespan.Text = this.expirationTimeSpan.ToString("d\\.hh\\:mm\\:ss");
        }

        private void MaskedTimeSpanTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(sender is MaskedTextBox textBox))
            {
                return;
            }

            var isText = !string.IsNullOrEmpty(textBox.Text);
            // TryParse accepts the d.hh:mm:ss text the mask produces, such as "1.02:03:04", but
            // rejects out-of-range parts. For example, "0.25:00:00" fails on 25 hours, and
            // e.Cancel then keeps focus in the box.
            var isValid = isText && (TimeSpan.TryParse(textBox.Text, out var _));

            var errorMessage = isText
                ? (isValid
                    ? ""
                    : "Field must contain a value that represents a time span (Format: d.HH:mm:ss)")
                : "Field must contain a must contain a value";

            // The error icon is attached by control name. A sender with any other name gets no
            // icon, but an invalid value still cancels validation.
            switch (textBox.Name)
            {
                case "maskedTextBoxMaintenanceTimespan":
                    this.errorProvider1.SetError(this.maskedTextBoxMaintenanceTimespan, errorMessage);
                    break;
                case "maskedTextBoxExpirationTimespan":
                    this.errorProvider1.SetError(this.maskedTextBoxExpirationTimespan, errorMessage);
                    break;

            }

            e.Cancel = !isValid;
        }

        private void TextBox_Validated(object sender, EventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            this.errorProvider1.SetError(textBox, "");
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // ValidateChildren raises Validating on every child, so an invalid span in either box
            // keeps the dialog open.
            if (!this.ValidateChildren())
            {
                return;
            }

            // If the loaded value was 1.00:00:00 and the text still reads "1.00:00:00", both sides
            // match, so hasChanges is false. The result is DialogResult.Cancel, and FormClosing
            // then saves nothing.
            var hasChanges = this.maintenanceTimeSpan != TimeSpan.Parse(this.maskedTextBoxMaintenanceTimespan.Text)
                             || this.expirationTimeSpan != TimeSpan.Parse(this.maskedTextBoxExpirationTimespan.Text);

            this.DialogResult = hasChanges ? DialogResult.OK : DialogResult.Cancel;

            this.Close();
        }

        private void MaintenanceSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This handler runs on every close, including Cancel. Only DialogResult.OK leads to
            // writing the values back.
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                this.configurationSettings.GlobalSettings.MaintenanceTimeSpan =
                    TimeSpan.Parse(this.maskedTextBoxMaintenanceTimespan.Text);
                this.configurationSettings.GlobalSettings.ExpirationTimeSpan =
                    TimeSpan.Parse(this.maskedTextBoxExpirationTimespan.Text);

                // The save runs on the pool, and the form finishes closing without waiting for it.
                // Failures are reported by SaveChanges itself.
                ThreadPool.QueueUserWorkItem(this.SaveChanges);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread after the dialog has started closing, so any error box is
        /// shown from that thread.
        /// </summary>
        private void SaveChanges(object state)
        {
            try
            {
                this.facade.UpdateConfigurationSettings(this.configurationSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error updating configuration settings", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hides Form.Close so LoadSettings can close the dialog from a pool thread; Invoke runs
        /// base.Close on the UI thread.
        /// </summary>
        private new void Close()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CloseDelegate(base.Close));
                return;
            }

            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container owns errorProvider1, so disposing it also releases the error
            // provider.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The Cancel button and its panel have CausesValidation set to false, so Cancel closes the
        /// dialog even while a box holds an invalid span. PromptChar is '0' and TextMaskFormat
        /// includes prompts and literals, so unfilled positions read as zeros in Text, which gives
        /// parseable text such as "0.00:00:00". OK and Cancel are also the form's accept and cancel
        /// buttons, so Enter runs ButtonOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelButtons = new Panel();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.tableLayoutPanelSettings = new TableLayoutPanel();
            this.maskedTextBoxExpirationTimespan = new MaskedTextBox();
            this.labelExpirationTimespan = new Label();
            this.maskedTextBoxMaintenanceTimespan = new MaskedTextBox();
            this.labelMaintenanceTimespan = new Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.panelButtons.SuspendLayout();
            this.tableLayoutPanelSettings.SuspendLayout();
            ((ISupportInitialize)this.errorProvider1).BeginInit();
            this.SuspendLayout();
            //
            // panelButtons
            //
            this.panelButtons.CausesValidation = false;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Location = new Point(0, 60);
            this.panelButtons.Margin = new Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size(344, 44);
            this.panelButtons.TabIndex = 4;
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(259, 10);
            this.buttonCancel.Margin = new Padding(3, 10, 10, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 24);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // buttonOK
            //
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(178, 10);
            this.buttonOK.Margin = new Padding(3, 10, 3, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.ButtonOk_Click);
            //
            // tableLayoutPanelSettings
            //
            this.tableLayoutPanelSettings.ColumnCount = 2;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.Controls.Add(this.maskedTextBoxExpirationTimespan, 1, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelExpirationTimespan, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.maskedTextBoxMaintenanceTimespan, 1, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaintenanceTimespan, 0, 0);
            this.tableLayoutPanelSettings.Dock = DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 2;
            this.tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.Size = new Size(344, 60);
            this.tableLayoutPanelSettings.TabIndex = 0;
            //
            // maskedTextBoxExpirationTimespan
            //
            this.maskedTextBoxExpirationTimespan.Dock = DockStyle.Fill;
            this.maskedTextBoxExpirationTimespan.Location = new Point(175, 35);
            this.maskedTextBoxExpirationTimespan.Margin = new Padding(3, 5, 3, 5);
            this.maskedTextBoxExpirationTimespan.Mask = "0\\.00:00:00";
            this.maskedTextBoxExpirationTimespan.Name = "maskedTextBoxExpirationTimespan";
            this.maskedTextBoxExpirationTimespan.PromptChar = '0';
            this.maskedTextBoxExpirationTimespan.Size = new Size(166, 20);
            this.maskedTextBoxExpirationTimespan.TabIndex = 2;
            this.maskedTextBoxExpirationTimespan.TextAlign = HorizontalAlignment.Right;
            this.maskedTextBoxExpirationTimespan.TextMaskFormat = MaskFormat.IncludePromptAndLiterals;
            this.maskedTextBoxExpirationTimespan.Validating += new CancelEventHandler(this.MaskedTimeSpanTextBox_Validating);
            this.maskedTextBoxExpirationTimespan.Validated += new EventHandler(this.TextBox_Validated);
            //
            // labelExpirationTimespan
            //
            this.labelExpirationTimespan.Dock = DockStyle.Fill;
            this.labelExpirationTimespan.Location = new Point(3, 30);
            this.labelExpirationTimespan.Name = "labelExpirationTimespan";
            this.labelExpirationTimespan.Size = new Size(166, 30);
            this.labelExpirationTimespan.TabIndex = 0;
            this.labelExpirationTimespan.Text = "Expiration Timespan";
            this.labelExpirationTimespan.TextAlign = ContentAlignment.MiddleLeft;
            //
            // maskedTextBoxMaintenanceTimespan
            //
            this.maskedTextBoxMaintenanceTimespan.Dock = DockStyle.Fill;
            this.maskedTextBoxMaintenanceTimespan.Location = new Point(175, 5);
            this.maskedTextBoxMaintenanceTimespan.Margin = new Padding(3, 5, 3, 5);
            this.maskedTextBoxMaintenanceTimespan.Mask = "9\\.00:00:00";
            this.maskedTextBoxMaintenanceTimespan.Name = "maskedTextBoxMaintenanceTimespan";
            this.maskedTextBoxMaintenanceTimespan.PromptChar = '0';
            this.maskedTextBoxMaintenanceTimespan.Size = new Size(166, 20);
            this.maskedTextBoxMaintenanceTimespan.TabIndex = 1;
            this.maskedTextBoxMaintenanceTimespan.TextAlign = HorizontalAlignment.Right;
            this.maskedTextBoxMaintenanceTimespan.TextMaskFormat = MaskFormat.IncludePromptAndLiterals;
            this.maskedTextBoxMaintenanceTimespan.Validating += new CancelEventHandler(this.MaskedTimeSpanTextBox_Validating);
            this.maskedTextBoxMaintenanceTimespan.Validated += new EventHandler(this.TextBox_Validated);
            //
            // labelMaintenanceTimespan
            //
            this.labelMaintenanceTimespan.Dock = DockStyle.Fill;
            this.labelMaintenanceTimespan.Location = new Point(3, 0);
            this.labelMaintenanceTimespan.Name = "labelMaintenanceTimespan";
            this.labelMaintenanceTimespan.Size = new Size(166, 30);
            this.labelMaintenanceTimespan.TabIndex = 0;
            this.labelMaintenanceTimespan.Text = "Maintenance Timespan";
            this.labelMaintenanceTimespan.TextAlign = ContentAlignment.MiddleLeft;
            //
            // errorProvider1
            //
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.RightToLeft = true;
            //
            // MaintenanceSettingsForm
            //
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(344, 104);
            this.Controls.Add(this.tableLayoutPanelSettings);
            this.Controls.Add(this.panelButtons);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(360, 142);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(360, 142);
            this.Name = "MaintenanceSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Maintenance Settings";
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.MaintenanceSettingsForm_FormClosing);
            this.Load += new EventHandler(this.MaintenanceSettingsForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            ((ISupportInitialize)this.errorProvider1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
