/*
 * Shows one smartphone app's name and lets the user edit and save it, or replace the app's
 * settings from an encrypted configuration file. A caller passes the app to SetSmartphoneApp,
 * which stores it and refreshes the fields through LoadCurrentSmartphoneApp. The Edit/OK button
 * flips _isViewMode: the first click enables editing, and the second queues UpdateSmartphoneApp on
 * a thread pool thread, which sends a copy carrying the typed name to the facade. Loading a
 * configuration file also runs on a pool thread: it decrypts and deserializes the file, keeps the
 * stored Id and Alias and the shown name, and sends the result to the facade. Failures are shown
 * in a message box, and most are logged as well.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using System.Threading;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// Delegate to show exception.
    /// </summary>
    /// <param name="exc"></param>
    public delegate void ExceptionDelegate(Exception exc);

    /// <summary>
    /// SmartphoneApp Information Control
    /// </summary>
    public partial class SmartphoneAppInfoControl : UserControl, IEditable
    {

        /// <summary>
        /// The current smartphone app
        /// </summary>
        private SmartphoneApp _currentSmartphoneApp;

        /// <summary>
        /// Called if need to load SmartphoneApp.
        /// </summary>
        private readonly SimpleDelegate _loadCurrentSmartphoneAppDelegate;

        /// <summary>
        /// Gets the current smartphone app
        /// </summary>
        public SmartphoneApp CurrentSmartphoneApp
        {
            get
            {
                return _currentSmartphoneApp;
            }
        }

        /// <summary>
        /// Receives every update from both the name save and the configuration load; it is assigned
        /// in the constructor.
        /// </summary>
        private readonly IFacade _facade;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartphoneAppInfoControl"/> class.
        /// </summary>
        public SmartphoneAppInfoControl(IFacade facade)
        {
            try
            {
                // The cached delegate lets LoadCurrentSmartphoneApp re-run itself on the UI thread
                // when it is called from another thread.
                _loadCurrentSmartphoneAppDelegate = LoadCurrentSmartphoneApp;
                this.InitializeComponent();

                _facade = facade;
                // Starts in view mode to match _isViewMode's initial true: the name box is
                // disabled, Cancel is hidden and the button text is replaced with "Edit..".
                EnableControls(false);

            }
            catch (Exception exp)
            {
                // If construction throws, the error is logged and shown, and the constructor still
                // returns normally.
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                MessageBox.Show(s, "Error retrieving SMS account info", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// If in edit mode. Reverts to old values and closes edit mode.
        /// </summary>
        public void StopEdit()
        {
            // Reloading after disabling throws away any typed name and puts back the stored app's
            // values.
            EnableControls(false);
            LoadCurrentSmartphoneApp();
            _isViewMode = true;
        }

        /// <summary>
        /// Sets the smartphone app.
        /// </summary>
        /// <param name="smartphoneApp">SmartphoneApp.</param>
        public void SetSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            // The reference is stored as given; a null app only clears the name box.
            _currentSmartphoneApp = smartphoneApp;
            LoadCurrentSmartphoneApp();
        }

        private void EnableControls(bool bEnabled)
        {
            textBoxName.Enabled = bEnabled;
            buttonCancel.Visible = bEnabled;

            // The same button is labelled OK while editing and Edit.. otherwise. The click handler
            // relies on _isViewMode, not on this text.
            buttonEditSave.Text = bEnabled ? "OK" : "Edit..";
        }

        private void LoadCurrentSmartphoneApp()
        {
            // Invoke blocks until the UI thread has run the reload, then this call returns without
            // doing the work twice.
            if (InvokeRequired)
            {
                Invoke(_loadCurrentSmartphoneAppDelegate);
                return;
            }

            try
            {
                if (_currentSmartphoneApp != null)
                {
                    textBoxName.Text = _currentSmartphoneApp.Name;

                    // For example, a UniqueAppName of null or "" makes noConfiguration true, which
                    // hides the Edit button, the label and the box and shows the notice instead.
                    var noConfiguration = string.IsNullOrEmpty(_currentSmartphoneApp.UniqueAppName);

                    buttonEditSave.Visible = !noConfiguration;

                    labelName.Visible = !noConfiguration;
                    textBoxName.Visible = !noConfiguration;
                    labelNoConfiguration.Visible = noConfiguration;
                }
                else
                {
                    // With no app, only the text is cleared; control visibility stays as it was
                    // last set.
                    textBoxName.Text = "";
                }

            }
            catch (Exception exp)
            {
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                MessageBox.Show(s, "Error loading Smartphone App", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// True means the panel is not editing, so the next click on the Edit/OK button enters edit
        /// mode. False means the next click saves.
        /// </summary>
        private bool _isViewMode = true;

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // In edit mode the click saves: the save is queued and the panel returns to view
                // mode at once, without waiting for the save to finish.
                if (!_isViewMode)
                {
                    ThreadPool.QueueUserWorkItem(UpdateSmartphoneApp);

                    EnableControls(false);
                    _isViewMode = true;
                }
                else
                {
                    // In view mode the click enables the name box, shows Cancel and relabels the
                    // button OK.
                    EnableControls(true);
                    _isViewMode = false;
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                MessageBox.Show(s, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This overload matches WaitCallback for ThreadPool.QueueUserWorkItem; the state argument
        /// is ignored.
        /// </summary>
        private void UpdateSmartphoneApp(object state)
        {
            UpdateSmartphoneApp();
        }

        private void UpdateSmartphoneApp()
        {
            try
            {
                // The save runs on a pool thread, so the name is read on the UI thread.
                string name = (string)this.Invoke(new Func<string>(() => textBoxName.Text));

                // A new SmartphoneApp is filled by Sync from the stored one and given the typed
                // name, and that object, not _currentSmartphoneApp, goes to the facade.
                SmartphoneApp smartphoneApp = new SmartphoneApp();
                smartphoneApp.Sync(_currentSmartphoneApp);
                smartphoneApp.Name = name;

                // _currentSmartphoneApp is not replaced here, so a later Cancel or StopEdit shows
                // the name the stored app holds.
                _facade.UpdateSmartphoneApp(smartphoneApp);
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                // This message box is raised on the pool thread that ran the save.
                MessageBox.Show(s, "Error updating smartphone app", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel reloads the stored values over any typed name, then returns to view mode.
                LoadCurrentSmartphoneApp();
                EnableControls(false);
                _isViewMode = true;
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ButtonLoadSmartphoneAppConfiguration_Click(object sender, EventArgs e)
        {
            try
            {
                // Only .txt files are offered; if the dialog is cancelled, nothing happens.
                OpenFileDialog ofdSettingsFile = new OpenFileDialog() { Filter = "config files (*.txt)|*.txt" };
                if (ofdSettingsFile.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path is passed as the work item's state, and the click handler
                    // returns without waiting for the load.
                    var wait = new WaitCallback(DoSomeWork);
                    try
                    {
                        ThreadPool.QueueUserWorkItem(wait,ofdSettingsFile.FileName);
                    }
                    catch (Exception exp)
                    {
                        Logger.LogException(exp);

                        string s = exp.Message;

                        if (exp.InnerException != null)
                        {
                            s += Environment.NewLine;
                            s += exp.InnerException.Message;
                        }

                        MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LogException(exp);

                string s = exp.Message;

                if (exp.InnerException != null)
                {
                    s += Environment.NewLine;
                    s += exp.InnerException.Message;
                }

                MessageBox.Show(s, "Error loading Smartphone App configurations", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void DoSomeWork(object o)
        {
            try
            {
                // A state that is not a string gives null; File.Exists returns false for null, so
                // the load is skipped.
                string s = o as string;

                if (File.Exists(s))
                {
                    EncryptionClass ec = new EncryptionClass();
                    var fileContent = File.ReadAllText(s);
                    // The whole file text is decrypted, and the plain text is read back as a
                    // SmartphoneApp; if the result is another type, `as` yields null and it is
                    // dropped.
                    StringReader reader = new StringReader(ec.DecryptString(fileContent));
                    SmartphoneAppSerializer ser = new SmartphoneAppSerializer();
                    SmartphoneApp page = ser.Deserialize(reader) as SmartphoneApp;

                    if (page != null)
                    {
                        //Set the old Id to the new app
                        page.Id = _currentSmartphoneApp.Id;
                        //Set the old alias to the new app
                        page.Alias = _currentSmartphoneApp.Alias;
                        //Assign the existing name to the new app instead of using the name from the configuration file.
                        page.Name = textBoxName.Text;

                        // The deserialized app is sent with the stored identity and the shown
                        // name; _currentSmartphoneApp itself is left unchanged.
                        _facade.UpdateSmartphoneApp(page);
                    }
                }
            }
            catch (Exception exp)
            {
                // Any read, decrypt, deserialize or update failure is shown on the UI thread, and
                // unlike the other handlers it is not logged.
                ShowMessageBox(exp);
            }
        }

        private void ShowMessageBox(Exception exc)
        {
            // Called from a pool thread, the method re-enters itself on the UI thread through
            // ExceptionDelegate, and the box is owned by this control and shows only the outer
            // message.
            if (InvokeRequired)
            {
                ExceptionDelegate call = ShowMessageBox;
                Invoke(call, new object[] { exc });
                return;
            }
            //Show error message
            MessageBox.Show(this, exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
