/*
 * Shows the connected service's global settings (server name, version, and an IP/port pair for
 * four endpoints) and lets the user edit them and send them back. On load, LoadSettings runs on a
 * thread-pool thread: it reads the local manager settings and fetches the configuration through
 * the facade, then EnableControls and PopulateControls hop onto the UI thread through the stored
 * delegates. The Validating handlers check each address and port field and mark errors with the
 * ErrorProvider. OK copies the edited values into the shared _globalSettings and queues
 * SaveChanges only when something differs. SaveChanges updates the service, rewrites the matching
 * local server entry, and closes the dialog with OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.ComponentModel;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.Manager.Settings;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public partial class CurrentServiceSettingsForm : Form
    {
        /// <summary>
        /// Client used both to fetch and to update the configuration. The constructor rejects null
        /// for it.
        /// </summary>
        private readonly CommunicationLibrary.Clients.GuiInterfaceClient _facade;
        /// <summary>
        /// Set on the worker thread in LoadSettings. SaveChanges reads it to update the local
        /// server list and counts null as a failed save.
        /// </summary>
        private ManagerSettings _managerSettings = null;
        /// <summary>
        /// Whole configuration returned by the service. ButtonOk_Click puts the edited global
        /// settings back into it before it is sent.
        /// </summary>
        private DataModel.Configuration.ConfigurationSettings _configurationSettings = null;
        /// <summary>
        /// Shared between worker and UI threads. It is null when the service returned no
        /// configuration, and then PopulateControls blanks every field.
        /// </summary>
        private DataModel.Configuration.GlobalSettings _globalSettings;
        /// <summary>
        /// Bound once in the constructor so PopulateControls can re-run itself on the UI thread
        /// when called from the thread pool.
        /// </summary>
        private readonly SimpleDelegate _populateControlsDelegate;
        /// <summary>
        /// Same role for EnableControls, which takes the enable flag as its argument.
        /// </summary>
        private readonly BooleanDelegate _enableControlsDelegate;
        /// <summary>
        /// Mirrors the last EnableControls argument. ButtonOk_Click uses it to close without
        /// validating or saving when the fields are disabled.
        /// </summary>
        private bool _controlsEnabled;
        /// <summary>
        /// Chooses the status label text. It is replaced only when HandleConnectedToClient sees a
        /// different value.
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Reads through _globalSettings, so it only has meaning once LoadSettings has stored a
        /// non-null value.
        /// </summary>
        public IPEndPoint CurrentIpEndPoint { get { return _globalSettings.GuiIpEndPoint; } }

        public CurrentServiceSettingsForm(Cylerio.ASE.CommunicationLibrary.Clients.GuiInterfaceClient facade, bool isConnected)
        {
            _isConnected = isConnected;

            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            this._facade = facade;

            InitializeComponent();

            // Invoke uses these when InvokeRequired is true. They must exist before any background
            // load calls EnableControls or PopulateControls.
            this._populateControlsDelegate = new SimpleDelegate(PopulateControls);
            this._enableControlsDelegate = new BooleanDelegate(EnableControls);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        #region PRIVATE EVENT HANDLERS

        /// <summary>
        /// Reloads only when the connection state actually flips, so repeated events with the same
        /// value trigger no extra fetch. The reload reuses the Load handler, which queues
        /// LoadSettings again.
        /// </summary>
        private void HandleConnectedToClient(object sender, Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<bool> e)
        {
            if (_isConnected != e.Item)
            {
                _isConnected = e.Item;
                CurrentServiceSettingsForm_Load(this, EventArgs.Empty);
            }
        }
        private void CurrentServiceSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The fetch runs off the UI thread so the dialog can appear without waiting for
                // the service. This catch only covers a failure to queue; errors inside
                // LoadSettings are handled there.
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
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Control access goes through the marshalling methods, and
        /// Close here is the class's own overload that switches threads.
        /// </summary>
        private void LoadSettings(object state)
        {
            try
            {
                _managerSettings = SettingsManager.LoadManagerSettings();
                // Requests every configuration type. A null result is the signal that no settings
                // are available to edit.
                _configurationSettings = _facade.GetConfigurationSettings(DataModel.Configuration.ConfigurationType.All);
                
                if (_configurationSettings == null)
                {
                    // With no configuration the fields stay disabled, so OK later closes as Cancel
                    // instead of writing into a null _globalSettings.
                    EnableControls(false);
                    _globalSettings = null;
                }
                else
                {
                    EnableControls(true);
                  
                    // If the configuration lacks global settings, a default object stands in so
                    // the fields still populate and OK has something to write into.
                    _globalSettings = _configurationSettings.GlobalSettings ?? new DataModel.Configuration.GlobalSettings();
                }

                // Runs after EnableControls. Both use the synchronous Invoke, so the enable state
                // is applied before the values are shown.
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
                // The message box is shown from the worker thread. Closing is then marshalled by
                // the class's Close.
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Toggles all eight editable fields together and records the state. The designer starts
        /// them disabled until a load succeeds.
        /// </summary>
        private void EnableControls(bool b)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(_enableControlsDelegate, b);
                return;
            }

            textBoxASEServerIpAddress.Enabled = b;
            numericTextBoxASEServerPort.Enabled = b;

            textBoxMSServerIpAddress.Enabled = b;
            numericTextBoxMSServerPort.Enabled = b;

            textBoxASEManagerIpAddress.Enabled = b;
            numericTextBoxASEManagerPort.Enabled = b;

            textBoxASPClientIpAddress.Enabled = b;
            numericTextBoxASPClientPort.Enabled = b;

            _controlsEnabled = b;
        }

        private void PopulateControls()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(_populateControlsDelegate);
                return;
            }

            // The status label and its caption start hidden in the designer layout, so this text
            // is shown only if something makes them visible.
            this.labelServiceStatus.Text = this._isConnected ? "Connected" : "Not Connected";

            // Clearing everything keeps stale values from a previous load from showing after a
            // reload that returned nothing.
            if (this._globalSettings == null)
            {
                this.labelServerName.Text = "";
                this.labelASEServiceVersion.Text = "";
                this.textBoxASEServerIpAddress.Text = "";
                this.numericTextBoxASEServerPort.Text = "";
                this.textBoxMSServerIpAddress.Text = "";
                this.numericTextBoxMSServerPort.Text = "";
                this.textBoxASEManagerIpAddress.Text = "";
                this.numericTextBoxASEManagerPort.Text = "";
                this.textBoxASPClientIpAddress.Text = "";
                this.numericTextBoxASPClientPort.Text = "";
            }
            else
            {

                string serverName = this._globalSettings.ServerName;
                string serviceVersion = this._globalSettings.VersionString;
                this.labelServerName.Text = serverName;
                this.labelASEServiceVersion.Text = serviceVersion;

                this.textBoxASEServerIpAddress.Text = this._globalSettings.IpAddressString;
                // Ports are shown as plain decimal text. The designer configures each
                // NumericTextBox to reject separators, signs and spaces.
                this.numericTextBoxASEServerPort.Text = this._globalSettings.Port.ToString();

                this.textBoxMSServerIpAddress.Text = this._globalSettings.AsIpAddressString;
                this.numericTextBoxMSServerPort.Text = this._globalSettings.AsPort.ToString();

                this.textBoxASEManagerIpAddress.Text = this._globalSettings.GuiIpAddressString;
                this.numericTextBoxASEManagerPort.Text = this._globalSettings.GuiPort.ToString();

                this.textBoxASPClientIpAddress.Text = this._globalSettings.AspClientIpAddressString;
                this.numericTextBoxASPClientPort.Text = this._globalSettings.AspClientPort.ToString();
            }
        }

        #endregion

        #region UI EVENT HANDLERS

        #region Validation

        /// <summary>
        /// Traced cases: "" gives the empty-value message; "abc" or "99999999999" (TryParse fails
        /// on overflow) gives the not-a-number message; "-5" parses but fails i &gt;= 0; "0" and
        /// "8080" are valid with an empty message.
        /// </summary>
        private void NumericTextBox_Validating(object sender, CancelEventArgs e)
        {
            Cylerio.Controls.NumericTextBox numericTextBox = sender as Cylerio.Controls.NumericTextBox;
            if (numericTextBox == null)
            {
                return;
            }

            int i = 0;
            bool hasText = !string.IsNullOrEmpty(numericTextBox.Text);
            bool isInt = hasText && int.TryParse(numericTextBox.Text, out i);
            bool isValid = hasText && isInt && i >= 0;

            string errorMessage = hasText
                                  ? isInt
                                    ? isValid
                                      ? ""
                                      : "Input value must be greater then 0"
                                    : "Field must contain a valid number"
                                  : "Field must contain a must contain a value";

            // Maps the sender to its own field by Name. A name outside these four sets no error
            // icon, but the cancel below still applies.
            switch (numericTextBox.Name)
            {
                case "numericTextBoxASEServerPort":
                    errorProvider1.SetError(numericTextBoxASEServerPort, errorMessage);
                    break;
                case "numericTextBoxASEManagerPort":
                    errorProvider1.SetError(numericTextBoxASEManagerPort, errorMessage);
                    break;
                case "numericTextBoxMSServerPort":
                    errorProvider1.SetError(numericTextBoxMSServerPort, errorMessage);
                    break;
                case "numericTextBoxASPClientPort":
                    errorProvider1.SetError(numericTextBoxASPClientPort, errorMessage);
                    break;
            }

            // Cancelling keeps focus in the field and makes ValidateChildren return false, which
            // blocks the save.
            e.Cancel = !isValid;
        }
        private void TextBox_Validating(object sender, CancelEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            string errorMessage = ValidateTextBoxIpAddress(textBox.Text);

            switch (textBox.Name)
            {
                case "textBoxASEServerIpAddress":
                    errorProvider1.SetError(textBoxASEServerIpAddress, errorMessage);
                    break;
                case "textBoxASEManagerIpAddress":
                    errorProvider1.SetError(textBoxASEManagerIpAddress, errorMessage);
                    break;
                case "textBoxMSServerIpAddress":
                    errorProvider1.SetError(textBoxMSServerIpAddress, errorMessage);
                    break;
                case "textBoxASPClientIpAddress":
                    errorProvider1.SetError(textBoxASPClientIpAddress, errorMessage);
                    break;
            }

            // An empty message means valid, so only a non-empty message cancels.
            e.Cancel = !string.IsNullOrEmpty(errorMessage);
        }
        /// <summary>
        /// Validated fires only after Validating did not cancel, so any earlier error icon is
        /// cleared here. A sender that is not a TextBox is left untouched.
        /// </summary>
        private void TextBox_Validated(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            errorProvider1.SetError(textBox, "");
        }
        /// <summary>
        /// Empty text is checked before parsing, so it gets its own message. IPAddress.TryParse
        /// accepts IPv6 as well as IPv4 text.
        /// </summary>
        private static string ValidateTextBoxIpAddress(string textBoxText)
        {
            bool hasText = !string.IsNullOrEmpty(textBoxText);
            IPAddress ip;
            bool isIp = hasText && IPAddress.TryParse(textBoxText, out ip);

            if (!hasText)
            {
                return "Field must contain a must contain a value";
            }

            if (!isIp)
            {
                return "Field must contain a must contain a valid IP address";
            }

            return "";
        }

        #endregion
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // Disabled fields mean no configuration was loaded, so the dialog closes as Cancel
            // without validation.
            if (_controlsEnabled == false)
            {
                Close();
                DialogResult = DialogResult.Cancel;
                return;
            }

                // Runs every child Validating handler. If any cancels, the method returns with
                // both buttons still enabled so the user can correct the input.
                if (ValidateChildren() == false)
                {
                    return;
                }

            // Both buttons stay disabled so a second save cannot be queued while SaveChanges runs.
            // The dialog closes from there.
            buttonOK.Enabled = false;
            buttonCancel.Enabled = false;

            try
            {
                bool settingsChanged = false;

                // ASE Server Ip
                string ipaddressstring = this.textBoxASEServerIpAddress.Text;
                // Each field is compared with the current value, then written back regardless.
                // settingsChanged ends true if any of the eight differs.
                if (ipaddressstring != this._globalSettings.IpAddressString)
                {
                    settingsChanged = true;
                }
                _globalSettings.IpAddressString = ipaddressstring;
                // The server address and port are also copied into the nested AseServer object, so
                // both stay in step.
                _globalSettings.AseServer.IpAddress = ipaddressstring;

                // ASE Server port
                int aseServerPort = int.Parse(this.numericTextBoxASEServerPort.Text);
                if (aseServerPort != this._globalSettings.Port)
                {
                    settingsChanged = true;
                }
                _globalSettings.Port = aseServerPort;
                _globalSettings.AseServer.ServerPort = aseServerPort; 

                // GUI Server IP
                ipaddressstring = this.textBoxASEManagerIpAddress.Text;
                if (ipaddressstring != this._globalSettings.GuiIpAddressString)
                {
                    settingsChanged = true;
                }
                _globalSettings.GuiIpAddressString = ipaddressstring;

                // GUI Server port
                int aseManagerPort = int.Parse(this.numericTextBoxASEManagerPort.Text);
                if (aseManagerPort != this._globalSettings.GuiPort)
                {
                    settingsChanged = true;
                }
                _globalSettings.GuiPort = aseManagerPort;

                // Media server IP
                ipaddressstring = this.textBoxMSServerIpAddress.Text;
                if (ipaddressstring != this._globalSettings.AsIpAddressString)
                {
                    settingsChanged = true;
                }
                _globalSettings.AsIpAddressString = ipaddressstring;

                // Media server port
                int mediaServerPort = int.Parse(this.numericTextBoxMSServerPort.Text);
                if (mediaServerPort != this._globalSettings.AsPort)
                {
                    settingsChanged = true;
                }
                _globalSettings.AsPort = mediaServerPort;

                // ASP Client IP
                ipaddressstring = this.textBoxASPClientIpAddress.Text;
                if (ipaddressstring != this._globalSettings.AspClientIpAddressString)
                {
                    settingsChanged = true;
                }
                _globalSettings.AspClientIpAddressString = ipaddressstring;

                // ASP client port
                int aspClientPort = int.Parse(this.numericTextBoxASPClientPort.Text);
                if (aspClientPort != this._globalSettings.AspClientPort)
                {
                    settingsChanged = true;
                }
                _globalSettings.AspClientPort = aspClientPort;

                // The edited object is reattached so the whole configuration sent by SaveChanges
                // carries it.
                this._configurationSettings.GlobalSettings = _globalSettings;

                if (settingsChanged)
                {
                    // The save runs on the thread pool. The dialog stays open, with buttons
                    // disabled, until SaveChanges closes it.
                    ThreadPool.QueueUserWorkItem(SaveChanges);
                }
                else
                {
                    // With nothing changed there is nothing to send, and the caller sees Cancel.
                    Close();
                    DialogResult = DialogResult.Cancel;
                }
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
                MessageBox.Show(message, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                DialogResult = DialogResult.Cancel;
            }
        }

        private void CurrentServiceSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// isSaved starts as the service's update result and is ANDed with the local save. Missing
        /// manager settings, an empty list, or no entry whose Index equals CurrentAseServer forces
        /// false even when the service update succeeded. For example, service true and local save
        /// false gives false.
        /// </summary>
        private void SaveChanges(object state)
        {
            bool isSaved = false;
            try
            {
                isSaved = _facade.UpdateConfigurationSettings(_configurationSettings);

                if (_managerSettings != null)
                {
                    // CurrentAseServer is compared with each item's Index property, not with its
                    // position in the list.
                    int currentAse = _managerSettings.CurrentAseServer;

                    if (!_managerSettings.IsAseServerListNullOrEmpty) {
                        List<AseServerItem> aseServerItemList = _managerSettings.AseServerList;

                        if (aseServerItemList.Any((ase => ase.Index == currentAse)))
                        {
                            AseServerItem aseServerItem = aseServerItemList.First((ase) => ase.Index == currentAse);
                            // The list position is needed to write the updated item back into the
                            // same slot.
                            int currentAseIndex = aseServerItemList.IndexOf(aseServerItem);
                            // The local entry takes the manager (GUI) endpoint just sent to the
                            // service, so the next connection uses the new address and port.
                            aseServerItem.IPAddress = _globalSettings.GuiIpAddress;
                            aseServerItem.Port = _globalSettings.GuiPort;
                            aseServerItemList[currentAseIndex] = aseServerItem;

                            // The list is assigned back before saving, so the update reaches the
                            // settings object that is persisted.
                            _managerSettings.AseServerList = aseServerItemList;
                            isSaved &= SettingsManager.SaveManagerSettings(_managerSettings);
                        }
                        else
                        {
                            isSaved = false;
                        }
                    }
                    else
                    {
                        isSaved = false;
                    }
                    
                }
                else
                {
                    isSaved = false;
                }

                if (isSaved == true)
                {
                    Logger.LogInformation("Service settings successfully updated.");
                }
                else
                {
                    Logger.LogError("Failed to update service settings.");
                }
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
                MessageBox.Show(message, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The dialog closes after any save attempt, with OK only when the save succeeded.
            this.Invoke((MethodInvoker)delegate
            {
                DialogResult = isSaved ? DialogResult.OK : DialogResult.Cancel;
                Close();
            });
        }

        /// <summary>
        /// Hides the base Close for calls made inside this class. When called from a worker thread,
        /// it runs base.Close on the UI thread through Invoke.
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
    }
}
