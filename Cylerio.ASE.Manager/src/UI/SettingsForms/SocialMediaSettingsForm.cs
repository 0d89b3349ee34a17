/*
 * Shows a fixed-size dialog for editing three positive integer settings of the social media
 * configuration section. When the form loads, a thread-pool thread fetches the full configuration
 * through the facade, clones that section into a working copy, and marshals back to the UI thread
 * to fill the text boxes. Each text box's Validating handler writes only positive integers into
 * the working copy and shows errors beside the box. OK compares the working copy with the loaded
 * section, and only when they differ does closing put the copy back into the full configuration
 * and queue an update on another worker thread. Failures at each stage are logged and reported in
 * a message box.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public class SocialMediaSettingsForm : Form
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Full configuration from the facade; it is written back whole on save, so it must be
        /// loaded before closing with OK.
        /// </summary>
        private ConfigurationSettings _configurationSettings;
        /// <summary>
        /// Section as loaded, kept unchanged for the comparison in ButtonOk_Click; may be null if
        /// the configuration has no such section.
        /// </summary>
        private SocialMediaConfigSettings _oldSocialMediaConfigSettings;
        /// <summary>
        /// Working copy edited by validation; stays null until LoadSettings finishes, which the
        /// handlers check for.
        /// </summary>
        private SocialMediaConfigSettings _socialMediaConfigSettings;
        /// <summary>
        /// Cached so PopulateControls can re-invoke itself on the UI thread.
        /// </summary>
        private readonly SimpleDelegate _populateControlsDelegate;

        private IContainer components;
        private Panel panelButtons;
        private Button buttonCancel;
        private Button buttonOK;
        private TableLayoutPanel tableLayoutPanelSettings;
        private NumericTextBox numericTextBoxMaxNTries;
        private Label labelMaxNTries;
        private NumericTextBox numericTextBoxMaxSleepTime;
        private Label labelMaxSleepTime;
        private NumericTextBox numericTextBoxInitialSleepTime;
        private Label labelInitialSleepTime;
        private ErrorProvider errorProvider1;

        /// <summary>
        /// Only stores the facade; settings are fetched later, when the Load event fires.
        /// </summary>
        public SocialMediaSettingsForm(IFacade facade)
        {
            _facade = facade;
            _populateControlsDelegate = PopulateControls;
            InitializeComponent();
        }

        private void SocialMediaSettingsForm_Load(Object sender, EventArgs e)
        {
            try
            {
                // Loading runs off the UI thread so the facade call does not block the dialog; the
                // catch here covers only failure to queue the work item.
                ThreadPool.QueueUserWorkItem(LoadSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                System.Windows.Forms.MessageBox.Show(
                    errorMessage,
                    "Error retrieving social media configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Cloning gives the dialog its own copy, so the loaded
        /// section stays intact for change detection; a missing section starts from a new default
        /// instance.
        /// </summary>
        private void LoadSettings(Object state)
        {
            try
            {
                _configurationSettings = _facade.GetConfigurationSettings(ConfigurationType.All);
                if (_configurationSettings == null)
                {
                    throw new Exception("The Application was unable to retrieve configuration settings");
                }
                _oldSocialMediaConfigSettings = _configurationSettings.SocialMediaConfigSettings;
                _socialMediaConfigSettings = _oldSocialMediaConfigSettings == null
                    ? new SocialMediaConfigSettings()
                    : _oldSocialMediaConfigSettings.Clone();
                // Called from the worker thread, so PopulateControls must marshal itself to the UI
                // thread.
                PopulateControls();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                System.Windows.Forms.MessageBox.Show(
                    errorMessage,
                    "Error retrieving social media configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // This is the form's own Close, which marshals to the UI thread.
                Close();
            }
        }

        /// <summary>
        /// Invoke blocks the worker until the UI thread has run this same method again, where
        /// InvokeRequired is false.
        /// </summary>
        private void PopulateControls()
        {
            if (InvokeRequired)
            {
                Invoke(_populateControlsDelegate);
                return;
            }

            numericTextBoxInitialSleepTime.Text = _socialMediaConfigSettings.InitialSleepTime.ToString();
            numericTextBoxMaxSleepTime.Text = _socialMediaConfigSettings.MaxSleepTime.ToString();
            numericTextBoxMaxNTries.Text = _socialMediaConfigSettings.MaxNumOfTries.ToString();
        }

        /// <summary>
        /// Before loading completes the working copy is null, so the handler returns without
        /// cancelling and any input passes.
        /// </summary>
        private void NumericTextBox_Validating(Object sender, CancelEventArgs e)
        {
            var textBox = sender as NumericTextBox;
            if (textBox == null || _socialMediaConfigSettings == null)
            {
                return;
            }
            var value = 0;
            // True when the box holds text.
            var emptyField = !string.IsNullOrEmpty(textBox.Text);
            var isValid = emptyField && int.TryParse(textBox.Text, out value);
            var isValidPositiveNumber = emptyField && isValid && value > 0;
            // Worked cases: "5" gives an empty message and stores 5; "0" parses but is not
            // positive; text that int.TryParse rejects, such as a value beyond int range, gets the
            // valid-number message.
            var errorMessage = emptyField
                ? isValid
                    ? isValidPositiveNumber
                        ? ""
                        : "Input value must be greater then 0"
                    : "Field must contain a valid number"
                : "Field must contain a must contain a value";
            // The sender's Name picks which setting to update; all three boxes share this handler.
            switch (textBox.Name)
            {
                case nameof(numericTextBoxInitialSleepTime):
                    errorProvider1.SetError(numericTextBoxInitialSleepTime, errorMessage);
                    if (isValidPositiveNumber)
                    {
                        _socialMediaConfigSettings.InitialSleepTime = value;
                    }
                    break;

                case nameof(numericTextBoxMaxSleepTime):
                    errorProvider1.SetError(numericTextBoxMaxSleepTime, errorMessage);
                    if (isValidPositiveNumber)
                    {
                        _socialMediaConfigSettings.MaxSleepTime = value;
                    }
                    break;

                case nameof(numericTextBoxMaxNTries):
                    errorProvider1.SetError(numericTextBoxMaxNTries, errorMessage);
                    if (isValidPositiveNumber)
                    {
                        _socialMediaConfigSettings.MaxNumOfTries = value;
                    }
                    break;
            }

            // Cancelling keeps focus in the box until the value is a positive integer.
            e.Cancel = !isValidPositiveNumber;
        }

        /// <summary>
        /// Runs only after Validating did not cancel, so the shown error is cleared.
        /// </summary>
        private void NumericTextBox_Validated(Object sender, EventArgs e)
        {
            var textBox = sender as NumericTextBox;
            if (textBox == null)
            {
                return;
            }
            errorProvider1.SetError(textBox, "");
        }

        private void ButtonOk_Click(Object sender, EventArgs e)
        {
            // ValidateChildren runs every box's Validating; setting DialogResult to None stops the
            // OK button's preset result from closing the form.
            if (_socialMediaConfigSettings == null || !ValidateChildren())
            {
                DialogResult = DialogResult.None;
                return;
            }
            // With no loaded section, any result counts as a change so the new section gets saved.
            var hasChanges = _oldSocialMediaConfigSettings == null || (
                _oldSocialMediaConfigSettings.InitialSleepTime != _socialMediaConfigSettings.InitialSleepTime ||
                _oldSocialMediaConfigSettings.MaxSleepTime != _socialMediaConfigSettings.MaxSleepTime ||
                _oldSocialMediaConfigSettings.MaxNumOfTries != _socialMediaConfigSettings.MaxNumOfTries);

            // Returning Cancel when nothing changed makes the closing handler skip the save.
            DialogResult = hasChanges ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void SocialMediaSettingsForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // Cancel, the close box and unchanged OK all close without saving.
            if (DialogResult != DialogResult.OK) return;

            try
            {
                _configurationSettings.SocialMediaConfigSettings = _socialMediaConfigSettings;
                // The update is queued and the form closes without waiting; errors surface later
                // from the worker.
                ThreadPool.QueueUserWorkItem(SaveChanges);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                System.Windows.Forms.MessageBox.Show(
                    errorMessage,
                    "Error saving changes",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread after the dialog has closed.
        /// </summary>
        private void SaveChanges(Object state)
        {
            try
            {
                _facade.UpdateConfigurationSettings(_configurationSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                System.Windows.Forms.MessageBox.Show(
                    errorMessage,
                    "Error updating configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hides Form.Close so callers on worker threads, such as LoadSettings, close the form on
        /// the UI thread.
        /// </summary>
        private void Close()
        {
            if (InvokeRequired)
            {
                Invoke(new CloseDelegate(base.Close));
                return;
            }
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three label and text box rows. The button panel and Cancel button do not cause
        /// validation, so Cancel or Esc closes even when the focused box holds an invalid value;
        /// Enter triggers OK. Equal minimum and maximum sizes keep the dialog from being resized.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            panelButtons = new Panel();
            buttonCancel = new Button();
            buttonOK = new Button();
            tableLayoutPanelSettings = new TableLayoutPanel();
            numericTextBoxMaxNTries = new NumericTextBox();
            labelMaxNTries = new Label();
            numericTextBoxMaxSleepTime = new NumericTextBox();
            labelMaxSleepTime = new Label();
            numericTextBoxInitialSleepTime = new NumericTextBox();
            labelInitialSleepTime = new Label();
            errorProvider1 = new ErrorProvider(components);
            panelButtons.SuspendLayout();
            tableLayoutPanelSettings.SuspendLayout();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();

            // panelButtons
            panelButtons.CausesValidation = false;
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Controls.Add(buttonOK);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 93);
            panelButtons.Margin = new Padding(0);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(374, 44);
            panelButtons.TabIndex = 6;

            // buttonCancel
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.CausesValidation = false;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(289, 10);
            buttonCancel.Margin = new Padding(3, 10, 10, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 24);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;

            // buttonOK
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(208, 10);
            buttonOK.Margin = new Padding(3, 10, 3, 10);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 24);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += ButtonOk_Click;

            // tableLayoutPanelSettings
            tableLayoutPanelSettings.ColumnCount = 2;
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelSettings.Controls.Add(numericTextBoxMaxNTries, 1, 2);
            tableLayoutPanelSettings.Controls.Add(labelMaxNTries, 0, 2);
            tableLayoutPanelSettings.Controls.Add(numericTextBoxMaxSleepTime, 1, 1);
            tableLayoutPanelSettings.Controls.Add(labelMaxSleepTime, 0, 1);
            tableLayoutPanelSettings.Controls.Add(numericTextBoxInitialSleepTime, 1, 0);
            tableLayoutPanelSettings.Controls.Add(labelInitialSleepTime, 0, 0);
            tableLayoutPanelSettings.Dock = DockStyle.Fill;
            tableLayoutPanelSettings.Location = new Point(0, 0);
            tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            tableLayoutPanelSettings.RowCount = 4;
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.Size = new Size(374, 93);
            tableLayoutPanelSettings.TabIndex = 0;

            // numericTextBoxMaxNTries
            numericTextBoxMaxNTries.AllowDecimalSeparator = false;
            numericTextBoxMaxNTries.AllowGroupSeparator = false;
            numericTextBoxMaxNTries.AllowNegativeSign = false;
            numericTextBoxMaxNTries.AllowSpace = false;
            numericTextBoxMaxNTries.Dock = DockStyle.Fill;
            numericTextBoxMaxNTries.IntValue = 0;
            numericTextBoxMaxNTries.Location = new Point(190, 65);
            numericTextBoxMaxNTries.Margin = new Padding(3, 5, 3, 5);
            numericTextBoxMaxNTries.Name = "numericTextBoxMaxNTries";
            numericTextBoxMaxNTries.NullableIntValue = null;
            numericTextBoxMaxNTries.Size = new Size(181, 20);
            numericTextBoxMaxNTries.TabIndex = 3;
            numericTextBoxMaxNTries.UseNullableValues = false;
            numericTextBoxMaxNTries.Validating += NumericTextBox_Validating;
            numericTextBoxMaxNTries.Validated += NumericTextBox_Validated;

            // labelMaxNTries
            labelMaxNTries.Dock = DockStyle.Fill;
            labelMaxNTries.Location = new Point(3, 60);
            labelMaxNTries.Name = "labelMaxNTries";
            labelMaxNTries.Size = new Size(181, 30);
            labelMaxNTries.TabIndex = 0;
            labelMaxNTries.Text = "Max Number of Tries";
            labelMaxNTries.TextAlign = ContentAlignment.MiddleLeft;

            // numericTextBoxMaxSleepTime
            numericTextBoxMaxSleepTime.AllowDecimalSeparator = false;
            numericTextBoxMaxSleepTime.AllowGroupSeparator = false;
            numericTextBoxMaxSleepTime.AllowNegativeSign = false;
            numericTextBoxMaxSleepTime.AllowSpace = false;
            numericTextBoxMaxSleepTime.Dock = DockStyle.Fill;
            numericTextBoxMaxSleepTime.IntValue = 0;
            numericTextBoxMaxSleepTime.Location = new Point(190, 35);
            numericTextBoxMaxSleepTime.Margin = new Padding(3, 5, 3, 5);
            numericTextBoxMaxSleepTime.Name = "numericTextBoxMaxSleepTime";
            numericTextBoxMaxSleepTime.NullableIntValue = null;
            numericTextBoxMaxSleepTime.Size = new Size(181, 20);
            numericTextBoxMaxSleepTime.TabIndex = 2;
            numericTextBoxMaxSleepTime.UseNullableValues = false;
            numericTextBoxMaxSleepTime.Validating += NumericTextBox_Validating;
            numericTextBoxMaxSleepTime.Validated += NumericTextBox_Validated;

            // labelMaxSleepTime
            labelMaxSleepTime.Dock = DockStyle.Fill;
            labelMaxSleepTime.Location = new Point(3, 30);
            labelMaxSleepTime.Name = "labelMaxSleepTime";
            labelMaxSleepTime.Size = new Size(181, 30);
            labelMaxSleepTime.TabIndex = 0;
            labelMaxSleepTime.Text = "Max Sleep Time";
            labelMaxSleepTime.TextAlign = ContentAlignment.MiddleLeft;

            // numericTextBoxInitialSleepTime
            numericTextBoxInitialSleepTime.AllowDecimalSeparator = false;
            numericTextBoxInitialSleepTime.AllowGroupSeparator = false;
            numericTextBoxInitialSleepTime.AllowNegativeSign = false;
            numericTextBoxInitialSleepTime.AllowSpace = false;
            numericTextBoxInitialSleepTime.Dock = DockStyle.Fill;
            numericTextBoxInitialSleepTime.IntValue = 0;
            numericTextBoxInitialSleepTime.Location = new Point(190, 5);
            numericTextBoxInitialSleepTime.Margin = new Padding(3, 5, 3, 5);
            numericTextBoxInitialSleepTime.Name = "numericTextBoxInitialSleepTime";
            numericTextBoxInitialSleepTime.NullableIntValue = null;
            numericTextBoxInitialSleepTime.Size = new Size(181, 20);
            numericTextBoxInitialSleepTime.TabIndex = 1;
            numericTextBoxInitialSleepTime.UseNullableValues = false;
            numericTextBoxInitialSleepTime.Validating += NumericTextBox_Validating;
            numericTextBoxInitialSleepTime.Validated += NumericTextBox_Validated;

            // labelInitialSleepTime
            labelInitialSleepTime.Dock = DockStyle.Fill;
            labelInitialSleepTime.Location = new Point(3, 0);
            labelInitialSleepTime.Name = "labelInitialSleepTime";
            labelInitialSleepTime.Size = new Size(181, 30);
            labelInitialSleepTime.TabIndex = 0;
            labelInitialSleepTime.Text = "Initial Sleep Time";
            labelInitialSleepTime.TextAlign = ContentAlignment.MiddleLeft;

            // errorProvider1
            errorProvider1.ContainerControl = this;
            errorProvider1.RightToLeft = true;

            // SocialMediaSettingsForm
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(374, 137);
            Controls.Add(tableLayoutPanelSettings);
            Controls.Add(panelButtons);
            MaximizeBox = false;
            MaximumSize = new Size(390, 175);
            MinimizeBox = false;
            MinimumSize = new Size(390, 175);
            Name = "SocialMediaSettingsForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "SocialMedia Settings";
            ShowInTaskbar = false;
            FormClosing += SocialMediaSettingsForm_FormClosing;
            Load += SocialMediaSettingsForm_Load;
            panelButtons.ResumeLayout(false);
            tableLayoutPanelSettings.ResumeLayout(false);
            tableLayoutPanelSettings.PerformLayout();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
        }
    }
}
