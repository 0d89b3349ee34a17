/*
 * Edits the SMS section of the application configuration. On load, a thread-pool worker fetches
 * all configuration settings through the facade and clones the SMS section into a working copy,
 * then hands control population back to the UI thread. Each numeric box is checked when it loses
 * focus and writes accepted positive integers into the working copy. OK compares the copy with the
 * fetched original. Closing with OK stores the copy into the shared configuration object and
 * queues a background save of it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public partial class SmsSettingsForm : Form
    {
        private readonly IFacade facade;
        /// <summary>
        /// Written by the load worker and read again on close; the whole object is what gets saved,
        /// not just the SMS section.
        /// </summary>
        private ConfigurationSettings configurationSettings;

        /// <summary>
        /// The section as fetched, left untouched for the change comparison on OK; null when the
        /// configuration had no SMS section.
        /// </summary>
        private SmsConfigSettings oldSmsConfigSettings;
        /// <summary>
        /// Working copy edited by validation; null until loading succeeds, which the Validating
        /// handler and the OK handler both check.
        /// </summary>
        private SmsConfigSettings smsConfigSettings;
        /// <summary>
        /// Cached so PopulateControls can re-enter itself through Invoke when called from the
        /// worker thread.
        /// </summary>
        private readonly SimpleDelegate populateControlsDelegate;

        public SmsSettingsForm(IFacade facade)
        {
            this.facade = facade;
            populateControlsDelegate = PopulateControls;
            InitializeComponent();
        }

        private void SmsSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Load returns at once, so the boxes show their designer defaults until the worker
                // finishes; this catch only covers a failure to queue the work.
                ThreadPool.QueueUserWorkItem(LoadSettings);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                var message = exception.Message;
                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    @"Error retrieving sms configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Close();
            }
        }

        private void LoadSettings(object state)
        {
            try
            {
                // Runs on a pool thread, so the blocking facade call does not freeze the UI.
                configurationSettings = facade.GetConfigurationSettings(ConfigurationType.All);

                if (configurationSettings == null)
                {
                    throw new Exception("The Application was unable to retrieve configuration settings");
                }

                oldSmsConfigSettings = configurationSettings.SmsConfigSettings;

                // Cloning keeps edits away from the original until OK; with no existing section a
                // default instance is used, and OK then always counts as a change.
                smsConfigSettings = oldSmsConfigSettings == null
                                        ? new SmsConfigSettings()
                                        : oldSmsConfigSettings.Clone();

                PopulateControls();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                var message = exception.Message;
                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    @"Error retrieving sms configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Resolves to the private Close below, which marshals to the UI thread.
                Close();
            }
        }

        private void PopulateControls()
        {
            // Invoke blocks the worker until the UI thread has run this method again.
            if (InvokeRequired)
            {
                Invoke(populateControlsDelegate);
                return;
            }

            // Setting Text does not raise validation; values reach smsConfigSettings only through
            // NumericTextBox_Validating.
            numericTextBoxInitialSleepTime.Text = smsConfigSettings.InitialSleepTime.ToString();

            numericTextBoxMaxSleepTime.Text = smsConfigSettings.MaxSleepTime.ToString();

            numericTextBoxMaxNTries.Text = smsConfigSettings.MaxNumOfTries.ToString();

            numericTextBoxMaxNCharsInSmsMessage.Text = smsConfigSettings.MaxCharsOfSmsMessage.ToString();

            checkBoxSendConfirmationSms.Checked = smsConfigSettings.SendConfirmationSms;
        }

        /// <summary>
        /// Shared by all four numeric boxes, which are told apart by their Name, so renaming one in
        /// the designer silently stops its value being stored. For example, "0" parses but fails
        /// value &gt; 0 and is rejected, while "abc" fails the parse.
        /// </summary>
        private void NumericTextBox_Validating(object sender, CancelEventArgs e)
        {
            var textBoxSender = sender as Cylerio.Controls.NumericTextBox;
            // Before loading completes there is nothing to write to, so focus may leave freely.
            if (textBoxSender == null || smsConfigSettings == null)
            {
                return;
            }

            int value = 0;

            var hasValue = !string.IsNullOrEmpty(textBoxSender.Text);
            var isValidNumber = hasValue && int.TryParse(textBoxSender.Text, out value);
            var isValidValue = hasValue && isValidNumber && value > 0;

            string errorMessage = hasValue
                                      ? isValidNumber
                                            ? isValidValue ? "" : "Input value must be greater then 0"
                                            : "Field must contain a valid number"
                                      : "Field must contain a must contain a value";

            switch (textBoxSender.Name)
            {
                case "numericTextBoxInitialSleepTime":

                    errorProvider1.SetError(numericTextBoxInitialSleepTime, errorMessage);
                    if (isValidValue)
                    {
                        smsConfigSettings.InitialSleepTime = value;
                    }
                    break;

                case "numericTextBoxMaxSleepTime":

                    errorProvider1.SetError(numericTextBoxMaxSleepTime, errorMessage);
                    if (isValidValue)
                    {
                        smsConfigSettings.MaxSleepTime = value;
                    }
                    break;

                case "numericTextBoxMaxNTries":

                    errorProvider1.SetError(numericTextBoxMaxNTries, errorMessage);
                    if (isValidValue)
                    {
                        smsConfigSettings.MaxNumOfTries = value;
                    }
                    break;

                case "numericTextBoxMaxNCharsInSmsMessage":

                    errorProvider1.SetError(numericTextBoxMaxNCharsInSmsMessage, errorMessage);
                    if (isValidValue)
                    {
                        smsConfigSettings.MaxCharsOfSmsMessage = value;
                    }

                    break;
            }

            // A cancelled Validating keeps focus in the box; Cancel, the checkbox and the button
            // panel have CausesValidation off so they still work while a box is invalid.
            e.Cancel = !isValidValue;
        }

        private void NumericTextBox_Validated(object sender, EventArgs e)
        {
            var textBoxSender = sender as Cylerio.Controls.NumericTextBox;
            if (textBoxSender == null)
            {
                return;
            }

            // Runs only after a Validating that was not cancelled, so this clears the error icon
            // once the input is accepted.
            errorProvider1.SetError(textBoxSender, "");
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // ValidateChildren reruns Validating on every box, which also commits any edit still
            // in a focused box. DialogResult None overrides the button's designer value of OK so
            // the form stays open.
            if (smsConfigSettings == null || !ValidateChildren())
            {
                DialogResult = DialogResult.None;
                return;
            }

            // The checkbox is never validated, so its state is copied only here.
            smsConfigSettings.SendConfirmationSms = checkBoxSendConfirmationSms.Checked;

            var valuesHaveChanged = oldSmsConfigSettings == null ||
                                    (oldSmsConfigSettings.InitialSleepTime != smsConfigSettings.InitialSleepTime ||
                                     oldSmsConfigSettings.MaxSleepTime != smsConfigSettings.MaxSleepTime ||
                                     oldSmsConfigSettings.MaxNumOfTries != smsConfigSettings.MaxNumOfTries ||
                                     oldSmsConfigSettings.MaxCharsOfSmsMessage !=
                                     smsConfigSettings.MaxCharsOfSmsMessage ||
                                     oldSmsConfigSettings.SendConfirmationSms !=
                                     smsConfigSettings.SendConfirmationSms);

            // If every field matches, for example tries 3 before and after, Cancel is returned so
            // FormClosing skips the save.
            DialogResult = valuesHaveChanged ? DialogResult.OK : DialogResult.Cancel;

            Close();
        }

        private void SmsSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Escape and the title-bar close all leave DialogResult other than OK, so
            // nothing is saved.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Replaces only the SMS section of the object fetched on load; the other sections
                // are sent back as they were.
                configurationSettings.SmsConfigSettings = smsConfigSettings;
                // The form closes without waiting for the save; any failure is reported from the
                // pool thread.
                ThreadPool.QueueUserWorkItem(SaveChanges);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                var message = exception.Message;
                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    @"Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SaveChanges(object state)
        {
            try
            {
                facade.UpdateConfigurationSettings(configurationSettings);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                var message = exception.Message;
                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    @"Error updating configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hides Form.Close for calls inside this class so that worker threads can close the form;
        /// code holding a Form reference still calls the base method.
        /// </summary>
        private new void Close()
        {
            if (InvokeRequired)
            {
                Invoke(new CloseDelegate(base.Close));
                return;
            }

            base.Close();
        }
    }
}
