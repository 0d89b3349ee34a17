/*
 * A modal dialog for editing smartphone configuration settings. On load it fetches the full
 * configuration from the facade on a thread-pool thread, keeps the loaded smartphone section as a
 * baseline and edits a clone of it. Controls are filled on the UI thread. Each numeric box is
 * checked as it loses focus, and accepted values are written straight into the clone. On OK the
 * clone is compared field by field with the baseline, and only a changed clone makes the closing
 * handler queue a save of the whole configuration.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Cylerio.ASE.Controls;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public partial class SmartphoneSettingsForm : Form
    {
        /// <summary>
        /// Source of the configuration on load and target of the save; every call to it runs on a
        /// thread-pool thread.
        /// </summary>
        private readonly IFacade _facade;

        /// <summary>
        /// Full configuration as loaded; the edited smartphone section is put back into it, and it
        /// is sent as a whole on save.
        /// </summary>
        private ConfigurationSettings _configurationSettings;
        /// <summary>
        /// Section as loaded, left unedited so ButtonOk_Click can tell whether anything changed;
        /// null when the configuration had none.
        /// </summary>
        private SmartphoneConfigSettings _oldSmartphoneConfigSettings;
        /// <summary>
        /// Working copy that validation and OK write into; it stays null until LoadSettings
        /// finishes, and several handlers check for that.
        /// </summary>
        private SmartphoneConfigSettings _smartphoneConfigSettings;

        /// <summary>
        /// Cached once so PopulateControls can re-invoke itself on the UI thread without building a
        /// new delegate on each call.
        /// </summary>
        private readonly SimpleDelegate _populateControlsDelegate;

        public SmartphoneSettingsForm(IFacade facade)
        {
            _facade = facade;

            _populateControlsDelegate = PopulateControls;

            InitializeComponent();
        }

        /// <summary>
        /// Only the queueing is guarded here. Errors raised while loading happen later on the pool
        /// thread and are handled in LoadSettings.
        /// </summary>
        private void SmartphoneSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(LoadSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    "Error retrieving smartphone configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );

                Close();
            }
        }

        private void LoadSettings(Object state)
        {
            try
            {
                // Runs on a pool thread, so a slow facade call does not freeze the dialog.
                _configurationSettings = _facade.GetConfigurationSettings(ConfigurationType.All);

                if (_configurationSettings == null)
                {
                    // A null result is turned into an exception so that the same catch below logs
                    // it, reports it and closes the form.
                    throw new Exception("The Application was unable to retrieve configuration settings");
                }

                _oldSmartphoneConfigSettings = _configurationSettings.SmartphoneConfigSettings;
                // Edits go to a clone so the baseline stays as loaded. When the section is
                // missing, defaults are used and the baseline stays null, which later makes any OK
                // count as a change.
                _smartphoneConfigSettings = _oldSmartphoneConfigSettings != null ? _oldSmartphoneConfigSettings.Clone() : new SmartphoneConfigSettings();

                PopulateControls();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    "Error retrieving smartphone configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );

                // This is the form's own Close, which moves the call onto the UI thread, because
                // this catch runs on the pool thread.
                Close();
            }
        }

        private void PopulateControls()
        {
            // Called from LoadSettings on a pool thread, so it marshals itself onto the UI thread
            // with a blocking Invoke before touching any control.
            if (InvokeRequired)
            {
                Invoke(_populateControlsDelegate);
                return;
            }
            
            numericTextBoxInitialSleepTime.Text = _smartphoneConfigSettings.InitialSleepTime.ToString();
            numericTextBoxMaxSleepTime.Text = _smartphoneConfigSettings.MaxSleepTime.ToString();
            numericTextBoxMaxNTries.Text = _smartphoneConfigSettings.MaxNumOfTries.ToString();
            numericTextBoxMaxNumLocationHistory.Text = _smartphoneConfigSettings.MaxNumberOfLocationHistory.ToString();
            numericTextBoxMaxNumberOfFails.Text = _smartphoneConfigSettings.MaxNumberOfFails.ToString();
            numericTextBoxExpirationTime.Text = _smartphoneConfigSettings.ExpirationTime.ToString();
            numericTextBoxActiveOutputQueueSizeIphone.Text = _smartphoneConfigSettings.ActiveOutputQueueSizeIphone.ToString();
            numericTextBoxSilentPushInterval.Text = _smartphoneConfigSettings.SilentPushInterval.ToString();

            checkBoxDefaultBadgeEnabled.Checked = _smartphoneConfigSettings.DefaultBadgeEnabled;
            checkBoxDefaultSoundEnabled.Checked = _smartphoneConfigSettings.DefaultSoundEnabled;
            checkBoxHttp2Enabled.Checked = _smartphoneConfigSettings.Http2Enabled;
            
        }

        private void NumericTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Only the numeric boxes are wired to this handler. While loading is unfinished it
            // returns without setting e.Cancel, so focus can move freely.
            NumericTextBox control = sender as NumericTextBox;

            if (control == null || _smartphoneConfigSettings == null)
            {
                return;
            }

            int intValue = 0;
            // isEmpty is true when the box has text. isNumber needs text that parses as an int,
            // and the default rule demands a value above 0. For example, "0" parses but fails and
            // gets the "greater then 0" message, while "abc" gets "Field must contain a valid
            // number".
            bool isEmpty = !string.IsNullOrEmpty(control.Text);
            bool isNumber = isEmpty && int.TryParse(control.Text, out intValue);
            bool isValid = isEmpty && isNumber && (intValue > 0);

            // This message applies the strict rule used by the first three boxes; later cases
            // recompute isValid and can replace the message.
            string errorMessage = isEmpty ? (isNumber ? (isValid ? "" : "Input value must be greater then 0") : "Field must contain a valid number") : "Field must contain a value";

            switch (control.Name)
            {
                case "numericTextBoxInitialSleepTime":
                    errorProvider1.SetError(numericTextBoxInitialSleepTime, errorMessage);

                    if (isValid)
                    {
                        _smartphoneConfigSettings.InitialSleepTime = intValue;
                    }

                    break;
                case "numericTextBoxMaxSleepTime":
                    errorProvider1.SetError(numericTextBoxMaxSleepTime, errorMessage);

                    if (isValid)
                    {
                        _smartphoneConfigSettings.MaxSleepTime = intValue;
                    }

                    break;
                case "numericTextBoxMaxNTries":
                    errorProvider1.SetError(numericTextBoxMaxNTries, errorMessage);

                    if (isValid)
                    {
                        _smartphoneConfigSettings.MaxNumOfTries = intValue;
                    }

                    break;
                case "numericTextBoxMaxNumLocationHistory":
                    // This box and the three after it accept 0, so for "0" isValid becomes true
                    // and the error is cleared; a negative number gets the "must not be negative"
                    // message instead.
                    isValid = isEmpty && isNumber && (intValue >= 0);

                    errorProvider1.SetError(numericTextBoxMaxNumLocationHistory, isValid ? "" : (isNumber ? "Input value must not be negative" : errorMessage));

                    if (isValid)
                    {
                        _smartphoneConfigSettings.MaxNumberOfLocationHistory = intValue;
                    }

                    break;

                case "numericTextBoxMaxNumberOfFails":
                    isValid = isEmpty && isNumber && (intValue >= 0);

                    errorProvider1.SetError(numericTextBoxMaxNumberOfFails, isValid ? "" : (isNumber ? "Input value must not be negative" : errorMessage));

                    if (isValid)
                    {
                        _smartphoneConfigSettings.MaxNumberOfFails = intValue;
                    }

                    break;

                case "numericTextBoxExpirationTime":
                    isValid = isEmpty && isNumber && (intValue >= 0);

                    errorProvider1.SetError(numericTextBoxExpirationTime, isValid ? "" : (isNumber ? "Input value must not be negative" : errorMessage));

                    if (isValid)
                    {
                        _smartphoneConfigSettings.ExpirationTime = intValue;
                    }

                    break;
                case "numericTextBoxActiveOutputQueueSizeIphone":
                    isValid = isEmpty && isNumber && (intValue >= 0);

                    errorProvider1.SetError(numericTextBoxActiveOutputQueueSizeIphone, isValid ? "" : (isNumber ? "Input value must not be negative" : errorMessage));

                    if (isValid)
                    {
                        _smartphoneConfigSettings.ActiveOutputQueueSizeIphone = intValue;
                    }

                    break;
                case "numericTextBoxSilentPushInterval":
                    // The range is inclusive: 1 and 72 pass, while 0 or 73 get the range message
                    // and leave the stored value unchanged.
                    isValid = isEmpty && isNumber && (intValue >= 1 && intValue <= 72);

                    errorProvider1.SetError(numericTextBoxSilentPushInterval, isValid ? "" : (isNumber ? "Input value must be between 1 and 72" : errorMessage));

                    if (isValid)
                    {
                        _smartphoneConfigSettings.SilentPushInterval = intValue;
                    }

                    break;
            }

            // Cancelling keeps focus in the offending box. Only valid input reaches the clone, so
            // it never holds a rejected value.
            e.Cancel = !isValid;
        }

        /// <summary>
        /// Raised only after Validating did not cancel, so any leftover error icon for the box is
        /// cleared.
        /// </summary>
        private void NumericTextBox_Validated(object sender, EventArgs e)
        {
            NumericTextBox control = sender as NumericTextBox;

            if (control == null)
            {
                return;
            }

            errorProvider1.SetError(control, "");
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // ValidateChildren runs Validating on every numeric box, which also copies their
            // current values into the clone. Cancel skips this step because the Cancel button and
            // its panel have CausesValidation off.
            if (_smartphoneConfigSettings == null || !ValidateChildren())
            {
                return;
            }

            // Check boxes have no validation handler, so their state is copied into the clone only
            // here.
            _smartphoneConfigSettings.DefaultBadgeEnabled = checkBoxDefaultBadgeEnabled.Checked;
            _smartphoneConfigSettings.DefaultSoundEnabled = checkBoxDefaultSoundEnabled.Checked;

            _smartphoneConfigSettings.Http2Enabled = checkBoxHttp2Enabled.Checked;

            // A null baseline means nothing was stored before, so the result counts as changed.
            // Otherwise any one field that differs is enough.
            bool settingsChanged = _oldSmartphoneConfigSettings == null ||
                                   (_oldSmartphoneConfigSettings.InitialSleepTime != _smartphoneConfigSettings.InitialSleepTime ||
                                    _oldSmartphoneConfigSettings.MaxSleepTime != _smartphoneConfigSettings.MaxSleepTime ||
                                    _oldSmartphoneConfigSettings.MaxNumOfTries != _smartphoneConfigSettings.MaxNumOfTries ||
                                    _oldSmartphoneConfigSettings.ExpirationTime != _smartphoneConfigSettings.ExpirationTime ||
                                    _oldSmartphoneConfigSettings.MaxNumberOfFails != _smartphoneConfigSettings.MaxNumberOfFails ||
                                    _oldSmartphoneConfigSettings.MaxNumberOfLocationHistory != _smartphoneConfigSettings.MaxNumberOfLocationHistory ||
                                    _oldSmartphoneConfigSettings.DefaultBadgeEnabled != _smartphoneConfigSettings.DefaultBadgeEnabled ||
                                    _oldSmartphoneConfigSettings.DefaultSoundEnabled != _smartphoneConfigSettings.DefaultSoundEnabled ||
                                    _oldSmartphoneConfigSettings.ActiveOutputQueueSizeIphone != _smartphoneConfigSettings.ActiveOutputQueueSizeIphone ||
                                    _oldSmartphoneConfigSettings.Http2Enabled != _smartphoneConfigSettings.Http2Enabled ||
                                    _oldSmartphoneConfigSettings.SilentPushInterval != _smartphoneConfigSettings.SilentPushInterval);

            // An unchanged dialog reports Cancel, so the closing handler skips the save and the
            // caller sees no update.
            DialogResult = settingsChanged ? DialogResult.OK : DialogResult.Cancel;

            Close();
        }

        private void SmartphoneSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, the close button and an unchanged OK all return here, and nothing is saved.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The edited section is put into the full configuration object, because the facade
                // update takes the whole configuration.
                _configurationSettings.SmartphoneConfigSettings = _smartphoneConfigSettings;

                // The save is queued and the form closes without waiting for it. Failures are
                // reported by SaveChanges after the dialog is gone.
                ThreadPool.QueueUserWorkItem(SaveChanges);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    "Error saving changes",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
            }
        }

        /// <summary>
        /// Runs on a pool thread, so its message box appears without an owner once the form has
        /// closed.
        /// </summary>
        void SaveChanges(Object state)
        {
            try
            {
                _facade.UpdateConfigurationSettings(_configurationSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(
                    message,
                    "Error updating configuration settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
            }
        }

        /// <summary>
        /// Hides Form.Close so callers on pool threads, such as LoadSettings, can close the form;
        /// the call is re-invoked through CloseDelegate on the UI thread.
        /// </summary>
        private void Close()
        {
            if (InvokeRequired)
            {
                Invoke(new CloseDelegate(Close));
                return;
            }

            base.Close();
        }
    }
}
