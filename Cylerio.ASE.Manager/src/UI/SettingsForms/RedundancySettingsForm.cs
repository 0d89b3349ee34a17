/*
 * Edits the redundancy section of the application configuration in a dialog. On load, a
 * thread-pool thread fetches the full configuration through the facade, and a clone of its
 * redundancy section is bound to the text boxes on the UI thread. Two more worker threads then
 * fetch SMS accounts and SMTP servers in parallel and fill the combo boxes. Worker threads reach
 * the controls only through Invoke, using the stored delegates. When the dialog closes with OK,
 * the combo choices are copied into the clone, the clone replaces the configuration's redundancy
 * section, and the whole configuration is saved on another worker thread; any other close leaves
 * the fetched configuration untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public partial class RedundancySettingsForm : Form
    {
        #region Private Constants

        /// <summary>
        /// Data-binding member names, resolved by reflection at run time against properties of
        /// RedundancySettings, so a renamed property must be renamed here too or Add fails when the
        /// binding is created.
        /// </summary>
        private const string EMAIL_ADDRESS = "EmailAddress";
        private const string PHONE_NUMBER = "PhoneNumber";
        private const string MAX_N_TRIES_CHECK_MAIN_RESPONCE = "MaxNumberOfTriesCheckMainResponse";
        private const string MAX_N_TRIES_CHECK_BACKUP_RESPONCE = "MaxNumberOfTriesCheckBackupResponse";
        private const string MAX_N_TRIES_CHECK_ROWS = "MaxNumberOfTriesCheckRows";
        private const string MAX_N_TRIES_CHECK_TASK_STATUS = "MaxNumberOfTriesCheckTaskStatus";
        private const string TIME_INTERVAL_CHECK_MAIN_RESPONCE = "TimeIntervalCheckMainResponse";
        private const string TIME_INTERVAL_CHECK_BACKUP_RESPONCE = "TimeIntervalCheckBackupResponse";
        private const string TIME_INTERVAL_CHECK_TASK_STATUS = "TimeIntervalCheckTaskStatus";
        private const string TIME_INTERVAL_CHECK_ROWS = "TimeIntervalCheckRows";
        private const string TIME_INTERVAL_CHECK_BACKUP_SERVERS = "TimeIntervalCheckBackupServers";
        private const string ANSWER_TIME_OUT = "AnswerTimeOut";
        private const string ACTIVE_OUTPUT_QUEUE_SIZE = "ActiveOutputQueueSize";
        private const string DELAY_STARTING_ALERT = "DelayStartingAlert";

        #endregion

        #region Private Fields

        /// <summary>
        /// Source of the configuration, the SMS accounts and the SMTP servers; it is called only
        /// from thread-pool threads.
        /// </summary>
        private readonly IFacade facade;
        /// <summary>
        /// The complete configuration fetched with ConfigurationType.All, kept so the whole object,
        /// carrying the edited redundancy section, is what SaveChanges sends back.
        /// </summary>
        private ConfigurationSettings configurationSettings;
        /// <summary>
        /// Working copy that the controls edit; changes stay here until FormClosing assigns it into
        /// configurationSettings on OK.
        /// </summary>
        private RedundancySettings redundancySettings;
        /// <summary>
        /// Filled on a worker thread; the Set methods insert a blank placeholder entry at index 0
        /// of this same list.
        /// </summary>
        private List<SmsAccount> smsAccounts;
        private List<SmtpServer> smtpServers;
        /// <summary>
        /// Created once in the constructor so each Invoke from a worker thread reuses the same
        /// delegate instance.
        /// </summary>
        private readonly MyMethodDelegate populateControlsDelegate;
        private readonly MyMethodDelegate setSmsAccountsDelegate;
        private readonly MyMethodDelegate setSmtpServersDelegate;

        #endregion

        #region Private Delegates

        private delegate void MyMethodDelegate();

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RedundancySettingsForm"/> class.
        /// </summary>
        public RedundancySettingsForm(IFacade facade)
        {
            InitializeComponent();

            this.facade = facade;
            this.populateControlsDelegate = this.PopulateControls;
            this.setSmsAccountsDelegate = this.SetSmsAccounts;
            this.setSmtpServersDelegate = this.SetSmtpServers;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Loading is pushed to the thread pool so the form can show while the facade call runs;
        /// this catch only sees failures to queue the work, since LoadSettings catches its own
        /// exceptions.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                ThreadPool.QueueUserWorkItem(this.LoadSettings);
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A null configuration is turned into an exception so it
        /// takes the same log, message box and close path as a facade failure; Close marshals
        /// itself to the UI thread.
        /// </summary>
        private void LoadSettings(Object state)
        {
            try
            {
                this.configurationSettings = facade.GetConfigurationSettings(ConfigurationType.All);
                if (this.configurationSettings == null)
                {
                    throw (new Exception("The Application was unable to retrieve configuration settings"));
                }

                // The clone keeps edits away from configurationSettings until OK; a missing
                // section starts from a default RedundancySettings.
                this.redundancySettings = this.configurationSettings.RedundancySettings == null
                    ? new RedundancySettings()
                    : this.configurationSettings.RedundancySettings
                          .Clone();

                // Blocks this worker until the bindings exist, because PopulateControls uses the
                // synchronous Invoke.
                this.PopulateControls();

                // Queued only after PopulateControls returns, so redundancySettings is already the
                // bound instance when the Set methods read its aliases. The two fetches run in
                // parallel and either may finish first.
                ThreadPool.QueueUserWorkItem(this.GetSmsAccounts);
                ThreadPool.QueueUserWorkItem(this.GetSmtpServers);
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

                MessageBox.Show(message, "Error loading configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Must run only once per form instance: a second call would add another "Text" binding to
        /// each control, which ControlBindingsCollection rejects with an exception.
        /// </summary>
        private void PopulateControls()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.populateControlsDelegate);
                return;
            }

            // Replaces the clone made in LoadSettings with a new one, so the object bound below is
            // the one that the combo code and FormClosing later use.
            this.redundancySettings = this.configurationSettings.RedundancySettings == null
                   ? new RedundancySettings()
                   : this.configurationSettings.RedundancySettings.Clone();

            // formattingEnabled converts between the text and the property type, and
            // OnPropertyChanged writes each edit straight into redundancySettings; the last
            // argument is what the control shows when the property is null.
            textBoxEmailAddress.DataBindings.Add("Text", this.redundancySettings, EMAIL_ADDRESS, true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
            textBoxPhoneNumber.DataBindings.Add("Text", this.redundancySettings, PHONE_NUMBER, true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
            numTextBoxMaxNTriesCheckMainServer.DataBindings.Add("Text", this.redundancySettings, MAX_N_TRIES_CHECK_MAIN_RESPONCE, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxMaxNTriesCheckBackupServer.DataBindings.Add("Text", this.redundancySettings, MAX_N_TRIES_CHECK_BACKUP_RESPONCE, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxMaxNTriesCheckRows.DataBindings.Add("Text", this.redundancySettings, MAX_N_TRIES_CHECK_ROWS, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxMaxNTriesCheckTaskStatus.DataBindings.Add("Text", this.redundancySettings, MAX_N_TRIES_CHECK_TASK_STATUS, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxTimeIntervalCheckMainServer.DataBindings.Add("Text", this.redundancySettings, TIME_INTERVAL_CHECK_MAIN_RESPONCE, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxTimeIntervalCheckBackupServer.DataBindings.Add("Text", this.redundancySettings, TIME_INTERVAL_CHECK_BACKUP_RESPONCE, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxTimeIntervalCheckTaskStatus.DataBindings.Add("Text", this.redundancySettings, TIME_INTERVAL_CHECK_TASK_STATUS, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxTimeIntervalCheckRows.DataBindings.Add("Text", this.redundancySettings, TIME_INTERVAL_CHECK_ROWS, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxTimeIntervalCheckBackupServers.DataBindings.Add("Text", this.redundancySettings, TIME_INTERVAL_CHECK_BACKUP_SERVERS, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxAnswerTimeout.DataBindings.Add("Text", this.redundancySettings, ANSWER_TIME_OUT, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxActiveOutputQueueSize.DataBindings.Add("Text", this.redundancySettings, ACTIVE_OUTPUT_QUEUE_SIZE, true, DataSourceUpdateMode.OnPropertyChanged, 0);
            numTextBoxDealyStartingAlert.DataBindings.Add("Text", this.redundancySettings, DELAY_STARTING_ALERT, true, DataSourceUpdateMode.OnPropertyChanged, 0);
           
        }

        /// <summary>
        /// Worker-thread fetch; on failure the combo is disabled on the UI thread, which also makes
        /// FormClosing leave the stored SMS alias unchanged.
        /// </summary>
        private void GetSmsAccounts(object state)
        {
            try
            {
                this.smsAccounts = facade.GetSmsAccounts(null);

                this.SetSmsAccounts();
            }
            catch (Exception ex)
            {
                this.Invoke((MethodInvoker)(() => this.comboBoxSmsAccounts.Enabled = false));

                Logger.LogException(ex);

                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error retrieving available sms accounts", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void GetSmtpServers(object state)
        {
            try
            {
                this.smtpServers = facade.GetSmtpServers(null);

                this.SetSmtpServers();
            }
            catch (Exception ex)
            {
                this.Invoke((MethodInvoker)(() => this.comboBoxSmtpServers.Enabled = false));

                Logger.LogException(ex);

                var message = ex.Message;

                if (ex.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += ex.InnerException.Message;
                }

                MessageBox.Show(message, "Error retrieving available smtp servers", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marshals to the UI thread, then rebinds the combo from the fetched list.
        /// </summary>
        private void SetSmsAccounts()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.setSmsAccountsDelegate);
                return;
            }

            try
            {
                this.comboBoxSmsAccounts.DataBindings.Clear();
                // Starts disabled so that a null or empty list leaves the combo off; FormClosing
                // then skips it and keeps the alias as loaded.
                this.comboBoxSmsAccounts.Enabled = false;

                if (this.smsAccounts != null && this.smsAccounts.Count > 0)
                {
                    // Placeholder with alias -1 lets the user choose no account; it is added to
                    // the shared list itself.
                    this.smsAccounts.Insert(0, new SmsAccount(-1, string.Empty, null));
                    this.comboBoxSmsAccounts.DataSource = this.smsAccounts;
                    this.comboBoxSmsAccounts.DisplayMember = "Name";
                    this.comboBoxSmsAccounts.ValueMember = "Alias";

                    if (this.comboBoxSmsAccounts.Items.Count > 0)
                    {
                        // A null alias maps to -1 and selects the placeholder; for example, an
                        // alias of 5 selects the entry whose Alias is 5.
                        this.comboBoxSmsAccounts.SelectedValue = this.redundancySettings.SmsAccountAlias ?? -1;
                    }

                    this.comboBoxSmsAccounts.Enabled = true;
                }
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
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same flow as SetSmsAccounts, for SMTP servers and SmtpServerAlias.
        /// </summary>
        private void SetSmtpServers()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.setSmtpServersDelegate);
                return;
            }

            try
            {
                this.comboBoxSmtpServers.DataBindings.Clear();
                this.comboBoxSmtpServers.Enabled = false;

                if (this.smtpServers != null && this.smtpServers.Count > 0)
                {
                    // Placeholder server whose alias is -1 and whose name is empty, giving a blank
                    // "no server" choice.
                    this.smtpServers.Insert(0, new SmtpServer(null, 0, false, null, null, null, false, -1, null, string.Empty, false));
                    this.comboBoxSmtpServers.DataSource = this.smtpServers;
                    this.comboBoxSmtpServers.DisplayMember = "Name";
                    this.comboBoxSmtpServers.ValueMember = "Alias";

                    if (this.comboBoxSmtpServers.Items.Count > 0)
                    {
                        this.comboBoxSmtpServers.SelectedValue = this.redundancySettings.SmtpServerAlias ?? -1;
                    }

                    this.comboBoxSmtpServers.Enabled = true;
                }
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
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only a close with DialogResult.OK saves; Cancel, Escape or the close box return here and
        /// leave configurationSettings as fetched.
        /// </summary>
        private void RedundancySettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                if (this.comboBoxSmsAccounts.Enabled)
                {
                    // SelectedValue is the selected item's Alias. The placeholder's -1, or no
                    // selection, both store null, so for example choosing the blank row clears the
                    // alias.
                    var id = (int?)this.comboBoxSmsAccounts.SelectedValue;
                    if (!id.HasValue || id < 0)
                    {
                        this.redundancySettings.SmsAccountAlias = null;
                    }
                    else
                    {
                        this.redundancySettings.SmsAccountAlias = id;
                    }
                }

                if (this.comboBoxSmtpServers.Enabled)
                {
                    var id = (int?)this.comboBoxSmtpServers.SelectedValue;
                    if (!id.HasValue || id < 0)
                    {
                        this.redundancySettings.SmtpServerAlias = null;
                    }
                    else
                    {
                        this.redundancySettings.SmtpServerAlias = id;
                    }
                }

                // The configuration is updated before the save is queued, so SaveChanges always
                // sends this edited instance.
                this.configurationSettings.RedundancySettings = this.redundancySettings;
                

                // The save runs after the form has begun closing, so a save failure reaches the
                // user only later, through the message box in SaveChanges.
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
        /// Sends the whole configuration, not only the redundancy section, back through the facade
        /// on a worker thread.
        /// </summary>
        private void SaveChanges(object state)
        {
            try
            {
                this.facade.UpdateConfigurationSettings(this.configurationSettings);

                Logger.LogInformation("Redundancy settings successfully updated.");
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
                MessageBox.Show(message, "Error updating configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lets LoadSettings close the form from a worker thread by sending base.Close to the UI
        /// thread through Invoke.
        /// </summary>
        private void Close()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CloseDelegate(base.Close));
                return;
            }

            base.Close();
        }




        #endregion

        /// <summary>
        /// Only the delay box has a validator; it accepts whole numbers from 0 to 3600 inclusive,
        /// so 3600 passes and 3601 is rejected. Setting Cancel keeps focus in the box, and a valid
        /// value clears the error icon.
        /// </summary>
        private void numTextBoxDealyStartingAlert_Validating(object sender, CancelEventArgs e)
        {

            // Blank text is rejected first, before IntValue is compared.
            if (string.IsNullOrWhiteSpace(numTextBoxDealyStartingAlert.Text ))
            {
                e.Cancel = true;
                this.numTextBoxDealyStartingAlert.Focus();
                this.errorProvider1.SetError(numTextBoxDealyStartingAlert, "Value should not be left blank!");

            }

            else if (numTextBoxDealyStartingAlert.IntValue > 3600)
            {
                e.Cancel = true;
                this.numTextBoxDealyStartingAlert.Focus();
                this.errorProvider1.SetError(numTextBoxDealyStartingAlert, "Value should not be greater than 3600!");
            
            }

            else if (numTextBoxDealyStartingAlert.IntValue < 0)
            {
                e.Cancel = true;
                this.numTextBoxDealyStartingAlert.Focus();
                this.errorProvider1.SetError(numTextBoxDealyStartingAlert, "Value should not be smaller than 0!");

            }

            else
            {
                e.Cancel = false;
                this.errorProvider1.SetError(numTextBoxDealyStartingAlert, "");
            }


        }

        /// <summary>
        /// The OK button carries DialogResult.OK, which would close the form. If validation fails,
        /// resetting it to None keeps the dialog open, so FormClosing never reaches the save with
        /// invalid input.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!this.Validate())
            {
                this.DialogResult = DialogResult.None;
            }
        }
    }
}
