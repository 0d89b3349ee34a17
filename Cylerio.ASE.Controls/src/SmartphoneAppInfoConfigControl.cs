/*
 * Edits one smartphone push-notification app setting and moves it to and from an encrypted text
 * file. Import decrypts a chosen file, deserializes it into a SmartphoneApp and calls
 * LoadCurrentSmartphoneApp to copy its values into the controls. Export rebuilds a SmartphoneApp
 * from the controls and from three fields (CertificateBytes, IPhonePassword, FirebaseConfig), then
 * serializes, encrypts and writes it. Those fields are filled either by the load step or by the
 * certificate and Firebase-config pickers, and they hold the encrypted password and config text,
 * so both pickers must encrypt before storing. The checkbox handlers switch which credential
 * panels are visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;

namespace Cylerio.ASE.Controls
{
    /// <summary>
    /// UserControl whose two bottom buttons perform import and export rather than edit and cancel.
    /// </summary>
    public class SmartphoneAppInfoConfigControl : UserControl
    {
        /// <summary>
        /// Parameterless delegate type, used so LoadCurrentSmartphoneApp can re-invoke itself on
        /// the UI thread.
        /// </summary>
        public delegate void SimpleDelegate();

        /// <summary>
        /// The app last imported; only ButtonEdit_Click assigns it here, and export reads nothing
        /// from it but Alias.
        /// </summary>
        protected SmartphoneApp _currentSmartphoneApp;
        /// <summary>
        /// Cached once in the constructor so Invoke can marshal LoadCurrentSmartphoneApp without
        /// allocating a new delegate each call.
        /// </summary>
        private readonly SimpleDelegate _loadCurrentSmartphoneAppDelegate;
        /// <summary>
        /// Raw bytes of the selected certificate file, or null when none is set; written unchanged
        /// into the exported app.
        /// </summary>
        protected byte[] CertificateBytes;
        /// <summary>
        /// Certificate password in encrypted form; GetExpirationDateString decrypts it before
        /// opening the certificate.
        /// </summary>
        protected string IPhonePassword;
        /// <summary>
        /// Full Firebase config file text in encrypted form; the text box shows only the project id
        /// taken from it.
        /// </summary>
        protected string FirebaseConfig;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanelGeneral;
        protected TextBox textBoxIPhoneCertificate;
        private Label labelIphoneCertificate;
        private Label labelUniqueAppName;
        protected TextBox textBoxUniqueAppName;
        private Label labelName;
        protected TextBox textBoxName;
        private Label labelAndroidApiKey;
        protected TextBox textBoxAndroidApiKey;
        private ErrorProvider errorProvider1;
        protected Button buttonUploadCertificate;
        private TableLayoutPanel tableLayoutPanelIphoneCertificate;
        protected Button buttonDeleteCertificate;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelButtons;
        protected Button btnCancel;
        protected Button btnEditSave;
        private Label labelGisEnabledIos;
        private Label labelGisEnabledAndroid;
        protected CheckBox checkBoxGisEnabledIos;
        protected CheckBox checkBoxGisEnabledAndroid;
        protected TextBox textBoxExpirationDate;
        private Label labelExpirationDate;
        protected CheckBox checkBoxIPhoneIsProduction;
        protected TextBox textBoxIPhoneTopic;
        private Label labelIPhoneIsProduction;
        private Label labelIPhoneTopic;
        protected CheckBox checkBoxUseFCM;
        private Label labelUseFCM;
        private Label labelUseFCMIOS;
        protected CheckBox checkBoxUseFCMIOS;
        private TableLayoutPanel tableLayoutPanelIOS;
        protected TextBox textBoxIosPayload;
        private Label labelAndroidPayload;
        private Label labelIosPayload;
        protected TextBox textBoxAndroidPayload;
        protected Button buttonSelectFirebaseConfig;
        protected TextBox textBoxFirebaseConfig;
        protected Button buttonDeleteFirebaseConfig;
        private Label labelFirebaseConfig;
        private TableLayoutPanel tableLayoutPanelFCMLegacy;
        private TableLayoutPanel tableLayoutPanelFCMConfig;
        private TableLayoutPanel tableLayoutPanelName;
        private TableLayoutPanel tableLayoutPanelUseFcm;

        /// <summary>
        /// Read-only view of the imported app; it does not reflect edits made in the controls until
        /// another import.
        /// </summary>
        public SmartphoneApp CurrentSmartphoneApp => _currentSmartphoneApp;

        public SmartphoneAppInfoConfigControl()
        {
            try
            {
                // Must be assigned before anything can call LoadCurrentSmartphoneApp from another
                // thread.
                _loadCurrentSmartphoneAppDelegate = LoadCurrentSmartphoneApp;
               
                InitializeComponent();

                // Replaces the designer captions "Edit" and "Cancel", matching what the two click
                // handlers actually do.
                btnEditSave.Text = "Import";
                btnCancel.Text = "Export";

                // Starts with the Firebase-config panel shown and the API-key panel hidden, which
                // matches checkBoxUseFCM being unchecked; the CheckedChanged handler keeps them in
                // step afterwards.
                tableLayoutPanelFCMLegacy.Visible = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // The message box shows the exception message followed, on a new line, by the
                // inner exception message when there is one.
                string errormsg = ex.Message;
                if (ex.InnerException != null)
                {
                    errormsg += Environment.NewLine;
                    errormsg += ex.InnerException.Message;
                }

                MessageBox.Show(errormsg, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Copies _currentSmartphoneApp into every control and into the three credential fields, or
        /// clears them all when it is null.
        /// </summary>
        protected void LoadCurrentSmartphoneApp()
        {
            // Controls may only be touched on their owning thread, so a call from another thread
            // re-enters this method through Invoke and returns.
            if (InvokeRequired)
            {
                Invoke(_loadCurrentSmartphoneAppDelegate);
            }
            else
            {
                try
                {
                    if (_currentSmartphoneApp != null)
                    {
                        textBoxName.Text = _currentSmartphoneApp.Name;
                        textBoxUniqueAppName.Text = _currentSmartphoneApp.UniqueAppName;
                        textBoxIPhoneCertificate.Text = _currentSmartphoneApp.IPhoneCertificateName;
                        // Opens the stored certificate with the stored (encrypted) password only
                        // to read its expiry; a null result leaves the box empty.
                        textBoxExpirationDate.Text = GetExpirationDateString(_currentSmartphoneApp.IPhoneCertificate, _currentSmartphoneApp.IPhonePassword);
                        // Sets or clears the "expired" error icon according to the date just
                        // written.
                        ValidateExpirationDate(textBoxExpirationDate.Text);
                        textBoxIPhoneTopic.Text = _currentSmartphoneApp.IPhoneTopic;
                        checkBoxIPhoneIsProduction.Checked = _currentSmartphoneApp.IPhoneIsProduction;
                        textBoxAndroidApiKey.Text = _currentSmartphoneApp.AndroidApiKey;

                        // Setting Checked raises CheckedChanged only when the value changes, and
                        // that handler swaps the legacy and Firebase-config panels.
                        checkBoxUseFCM.Checked = _currentSmartphoneApp.UseFCMLegacy;

                        // Keeps the model's bytes and encrypted password so a later export without
                        // re-selecting a certificate writes them back as they were.
                        CertificateBytes = _currentSmartphoneApp.IPhoneCertificate;
                        IPhonePassword = _currentSmartphoneApp.IPhonePassword;

                        checkBoxGisEnabledAndroid.Checked = _currentSmartphoneApp.GisEnabledAndroid;
                        checkBoxGisEnabledIos.Checked = _currentSmartphoneApp.GisEnabledIos;

                        checkBoxUseFCMIOS.Checked = _currentSmartphoneApp.UseFcmIos;

                        #region payload

                        // SmartphonePayLoads is a JSON object keyed by SmartphoneKind names, e.g.
                        // {"Android":"a","Iphone":"b"} fills both boxes, and a missing key yields
                        // null, which leaves that box empty.
                        if (!string.IsNullOrWhiteSpace(_currentSmartphoneApp.SmartphonePayLoads))
                        {
                            var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(_currentSmartphoneApp.SmartphonePayLoads);

                            dict.TryGetValue(SmartphoneKind.Android.ToString(), out string value1);
                            textBoxAndroidPayload.Text = value1;

                            dict.TryGetValue(SmartphoneKind.Iphone.ToString(), out string value2);
                            textBoxIosPayload.Text = value2;
                        }
                        else
                        {
                            textBoxAndroidPayload.Text = "";
                            textBoxIosPayload.Text = "";
                        }

                        #endregion

                        #region FirebaseConfig

                        // The field keeps the encrypted text; only the decrypted copy is parsed
                        // for display.
                        FirebaseConfig = _currentSmartphoneApp.FirebaseConfig;
                        if (!string.IsNullOrWhiteSpace(FirebaseConfig))
                        {
                            var encryptionClass = new EncryptionClass();
                            string plainText = encryptionClass.DecryptString(FirebaseConfig);
                            // Shows just the project_id value, not the config itself.
                            textBoxFirebaseConfig.Text = GetProjectId(plainText);
                        }
                        else
                        {
                            textBoxFirebaseConfig.Text = null;
                        }

                        #endregion

                    }
                    else
                    {
                        textBoxName.Text = "";
                        textBoxUniqueAppName.Text = "";
                        textBoxIPhoneCertificate.Text = "";
                        textBoxExpirationDate.Text = "";
                        textBoxIPhoneTopic.Text = "";
                        textBoxAndroidApiKey.Text = "";

                        CertificateBytes = null;
                        IPhonePassword = null;

                        checkBoxGisEnabledAndroid.Checked = false;
                        checkBoxGisEnabledIos.Checked = false;
                        checkBoxIPhoneIsProduction.Checked = false;
                        checkBoxUseFCM.Checked = false;
                        checkBoxUseFCMIOS.Checked = false;


                        textBoxAndroidPayload.Text = "";
                        textBoxIosPayload.Text = "";

                        textBoxFirebaseConfig.Text = "";
                        FirebaseConfig = null;

                        // Removes any leftover "Certificate is expired" icon, since the date box
                        // was just emptied.
                        errorProvider1.SetError(textBoxExpirationDate, "");

                    }


                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    string errormsg = ex.Message;
                    if (ex.InnerException != null)
                    {
                        errormsg += Environment.NewLine;
                        errormsg += ex.InnerException.Message;
                    }

                    MessageBox.Show(errormsg, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Import: reads a whole .txt file, decrypts it, deserializes a SmartphoneApp and loads it
        /// into the controls.
        /// </summary>
        protected virtual void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog
                    { Filter = @"config files (*.txt)|*.txt" };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string filename = dialog.FileName;
                    // A name that no longer exists is ignored silently, with no message.
                    if (File.Exists(filename))
                    {
                        EncryptionClass encryptionClass = new EncryptionClass();
                        string encryptedString = File.ReadAllText(filename);
                        StringReader reader = new StringReader(encryptionClass.DecryptString(encryptedString));
                        SmartphoneAppSerializer serializer = new SmartphoneAppSerializer();
                        // The "as" cast gives null for any other deserialized type, in which case
                        // the load step clears all fields.
                        _currentSmartphoneApp = serializer.Deserialize(reader) as SmartphoneApp;
                        LoadCurrentSmartphoneApp();
                    }

                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                string errormsg = ex.Message;
                if (ex.InnerException != null)
                {
                    errormsg += Environment.NewLine;
                    errormsg += ex.InnerException.Message;
                }

                MessageBox.Show(errormsg, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Export: builds a new SmartphoneApp from the current control values and writes it
        /// serialized and encrypted to the chosen file.
        /// </summary>
        protected virtual void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveDlg = new SaveFileDialog { Filter = @"config files (*.txt)|*.txt" };
                if (saveDlg.ShowDialog() == DialogResult.OK)
                {
                    string path = saveDlg.FileName;
                    // Alias is the only value taken from the imported app; with nothing imported
                    // it is null.
                    int? alias = _currentSmartphoneApp?.Alias;

                    #region Payloads serializing logic

                    // Only non-blank payloads are added, so with both boxes blank the stored
                    // string is "{}", and with only Android filled it is {"Android":"..."}.
                    var smartphonePayloads = new System.Collections.Generic.Dictionary<string, string>() ;

                    if (!string.IsNullOrWhiteSpace(textBoxAndroidPayload.Text))
                    {
                        smartphonePayloads[SmartphoneKind.Android.ToString()] = textBoxAndroidPayload.Text;
                    }

                    if (!string.IsNullOrWhiteSpace(textBoxIosPayload.Text))
                    {
                        smartphonePayloads[SmartphoneKind.Iphone.ToString()] = textBoxIosPayload.Text;
                    }

                    string smartphonesPayloadStringConverted =
                        JsonConvert.SerializeObject(smartphonePayloads);

                    #endregion
                    
                    // Id is always 0 here; the certificate bytes, encrypted password and encrypted
                    // Firebase config come from the fields, not from the text boxes.
                    SmartphoneApp sa = new SmartphoneApp(
                        0,
                        alias,
                        textBoxName.Text,
                        checkBoxUseFCMIOS.Checked,
                        CertificateBytes,
                        textBoxIPhoneCertificate.Text,
                        IPhonePassword,
                        textBoxIPhoneTopic.Text,
                        checkBoxIPhoneIsProduction.Checked,
                        textBoxAndroidApiKey.Text,
                        checkBoxUseFCM.Checked,
                        textBoxUniqueAppName.Text,
                        
                        checkBoxGisEnabledAndroid.Checked,
                        checkBoxGisEnabledIos.Checked,

                        smartphonesPayloadStringConverted,
                        FirebaseConfig);

                    using (StringWriter sw = new StringWriter())
                    {
                        // The XML text is encrypted with the same EncryptionClass that
                        // ButtonEdit_Click uses to decrypt, so an exported file can be imported
                        // again.
                        SmartphoneAppSerializer serializer = new SmartphoneAppSerializer();
                        serializer.Serialize(sw, sa);
                        string plainString = sw.ToString();
                        string encryptedString = new EncryptionClass().EncryptString(plainString);
                        File.WriteAllText(path, encryptedString);
                    }

                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                string errormsg = ex.Message;
                if (ex.InnerException != null)
                {
                    errormsg += Environment.NewLine;
                    errormsg += ex.InnerException.Message;
                }

                MessageBox.Show(errormsg, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks for a certificate file, then repeatedly asks for its password until the certificate
        /// opens, the password dialog is cancelled, or Cancel is chosen on the error box.
        /// </summary>
        private void ButtonUploadCertificateClick(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string filename = dialog.FileName;
                    if (!File.Exists(filename))
                    {
                        throw new Exception("File not found!");
                    }
                    // Parse and password errors are caught inside the loop so the user can retry;
                    // only the missing-file error reaches the outer catch.
                    bool repeat = true;
                    while (repeat)
                    {
                        InputDialog passwordDialog = new InputDialog();
                        if (passwordDialog.ShowDialog() == DialogResult.OK)
                        {
                            string password = passwordDialog.InputText;
                            try
                            {
                                byte[] certificateBytes = File.ReadAllBytes(filename);
                                // An empty password uses the constructor without a password; the
                                // same rule is applied when GetExpirationDateString reopens it.
                                X509Certificate2 certificate = string.IsNullOrEmpty(password)
                                    ? new X509Certificate2(certificateBytes)
                                    : new X509Certificate2(certificateBytes, password);
                                textBoxIPhoneCertificate.Text = certificate.FriendlyName;
                                textBoxExpirationDate.Text = certificate.GetExpirationDateString();
                                ValidateExpirationDate(textBoxExpirationDate.Text);
                                string friendlyName = certificate.FriendlyName;
                                // Derives the topic by removing the "Apple Push Services: "
                                // prefix, e.g. "Apple Push Services: com.example.app" becomes
                                // "com.example.app"; a name without the prefix is used whole.
                                textBoxIPhoneTopic.Text = friendlyName.Replace("Apple Push Services: ", "");
                                EncryptionClass encryptionClass = new EncryptionClass();
                                // Fields are updated only after the certificate opened, so a
                                // failed attempt leaves the previous certificate and password in
                                // place.
                                IPhonePassword = encryptionClass.EncryptString(password);
                                CertificateBytes = certificateBytes;

                                repeat = false;
                            }
                            catch (Exception ex)
                            {
                                repeat = MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.RetryCancel,
                                    MessageBoxIcon.Error) == DialogResult.Retry;
                            }
                        }
                        else
                        {
                            repeat = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the certificate, its password and expiry together so an export cannot pair old
        /// bytes with a new password.
        /// </summary>
        private void ButtonDeleteCertificateClick(object sender, EventArgs e)
        {
            CertificateBytes = null;
            textBoxIPhoneCertificate.Text = "";
            textBoxExpirationDate.Text = "";
            errorProvider1.SetError(textBoxExpirationDate, "");
            IPhonePassword = null;
        }

        /// <summary>
        /// Returns the certificate's expiry as text, or null when there are no bytes or anything
        /// fails, showing an error box in the latter case.
        /// </summary>
        private string GetExpirationDateString(byte[] certificateBytes, string password)
        {
            try
            {
                if (certificateBytes != null)
                {
                    var encryptionClass = new EncryptionClass();
                    // The stored password is encrypted, so it is decrypted here before use.
                    string plainText = encryptionClass.DecryptString(password);
                    X509Certificate2 certificate = string.IsNullOrEmpty(plainText)
                        ? new X509Certificate2(certificateBytes)
                        : new X509Certificate2(certificateBytes, plainText);
                    return certificate.GetExpirationDateString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Could not get the expiration date: " + ex.Message, @"Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            return null;
        }

        /// <summary>
        /// Shows the "Certificate is expired" icon only when the text parses as a date earlier than
        /// now; empty or unparseable text clears it.
        /// </summary>
        private void ValidateExpirationDate(string expirationDate)
        {
            bool expired = false;
            if (!string.IsNullOrWhiteSpace(expirationDate))
            {
                if (DateTime.TryParse(expirationDate, out DateTime expirationDateTime))
                {
                    // Compares against local time, e.g. an expiry of "1/1/2020 12:00:00 AM" shows
                    // the icon on any later date.
                    if (DateTime.Now > expirationDateTime)
                    {
                        expired = true;
                    }
                }
            }

            if (expired)
            {
                errorProvider1.SetError(textBoxExpirationDate, @"Certificate is expired");
            }
            else
            {
                errorProvider1.SetError(textBoxExpirationDate, "");
            }
        }

        /// <summary>
        /// Hides the iOS certificate panel while FCM is used for iOS, and shows it otherwise.
        /// </summary>
        private void checkBoxUseFCMIOS_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUseFCMIOS.Checked)
            {
                tableLayoutPanelIOS.Visible = false;
            }
            else
            {
                tableLayoutPanelIOS.Visible = true;
            }
        }

        /// <summary>
        /// Checked shows the legacy Android API-key panel and hides the Firebase-config panel;
        /// unchecked does the reverse, so exactly one is visible.
        /// </summary>
        private void checkBoxUseFCM_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUseFCM.Checked)
            {
                tableLayoutPanelFCMConfig.Visible = false;
                tableLayoutPanelFCMLegacy.Visible = true;
            }
            else
            {
                tableLayoutPanelFCMConfig.Visible = true;
                tableLayoutPanelFCMLegacy.Visible = false;
            }
        }

        /// <summary>
        /// Reads a Firebase config file, shows its project id and stores the whole text encrypted
        /// in FirebaseConfig.
        /// </summary>
        private void buttonSelectFirebaseConfig_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string filename = dialog.FileName;
                    if (!File.Exists(filename))
                    {
                        throw new Exception("File not found!");
                    }
                    try
                    {
                        string token = File.ReadAllText(filename);

                        // Parsed before encrypting so that a file that is not a flat JSON object,
                        // or lacks project_id, throws before FirebaseConfig is overwritten; the
                        // previous config is then kept while the box is cleared.
                        textBoxFirebaseConfig.Text = GetProjectId(token);

                        EncryptionClass encryptionClass = new EncryptionClass();

                        FirebaseConfig = encryptionClass.EncryptString(token);
                    }
                    catch (Exception ex)
                    {
                        textBoxFirebaseConfig.Text = null;

                        MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears both the stored encrypted config and its displayed project id.
        /// </summary>
        private void buttonDeleteFirebaseConfig_Click(object sender, EventArgs e)
        {
            FirebaseConfig = null;
            textBoxFirebaseConfig.Text = "";
        }

        /// <summary>
        /// Parses text as a flat JSON object of strings and returns its "project_id", e.g.
        /// {"project_id":"demo-1","type":"x"} gives "demo-1".
        /// </summary>
        private string GetProjectId(string text)
        {
            var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(text);

            // A JSON null gives a null dictionary and so a null result, while a missing key makes
            // the indexer throw; nested object values already fail during deserialization.
            return dict?["project_id"];
        }

        /// <summary>
        /// Frees the components container, which owns the ErrorProvider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the main table stacks name and FCM-for-iOS, the iOS certificate
        /// panel, the legacy toggle, the API-key panel, the Firebase-config panel, the general
        /// fields and the buttons, in that order, and it wires every click and CheckedChanged
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SmartphoneAppInfoConfigControl));
            tableLayoutPanelGeneral = new TableLayoutPanel();
            textBoxIosPayload = new TextBox();
            checkBoxGisEnabledIos = new CheckBox();
            labelGisEnabledIos = new Label();
            labelGisEnabledAndroid = new Label();
            labelUniqueAppName = new Label();
            textBoxUniqueAppName = new TextBox();
            checkBoxGisEnabledAndroid = new CheckBox();
            labelAndroidPayload = new Label();
            labelIosPayload = new Label();
            textBoxAndroidPayload = new TextBox();
            checkBoxUseFCM = new CheckBox();
            labelUseFCM = new Label();
            labelUseFCMIOS = new Label();
            checkBoxUseFCMIOS = new CheckBox();
            tableLayoutPanelIOS = new TableLayoutPanel();
            labelIphoneCertificate = new Label();
            tableLayoutPanelIphoneCertificate = new TableLayoutPanel();
            buttonUploadCertificate = new Button();
            textBoxIPhoneCertificate = new TextBox();
            buttonDeleteCertificate = new Button();
            checkBoxIPhoneIsProduction = new CheckBox();
            labelExpirationDate = new Label();
            textBoxIPhoneTopic = new TextBox();
            labelIPhoneTopic = new Label();
            textBoxExpirationDate = new TextBox();
            labelIPhoneIsProduction = new Label();
            buttonSelectFirebaseConfig = new Button();
            textBoxFirebaseConfig = new TextBox();
            buttonDeleteFirebaseConfig = new Button();
            labelFirebaseConfig = new Label();
            textBoxAndroidApiKey = new TextBox();
            labelAndroidApiKey = new Label();
            labelName = new Label();
            textBoxName = new TextBox();
            errorProvider1 = new ErrorProvider(components);
            tableLayoutPanelMain = new TableLayoutPanel();
            tableLayoutPanelFCMConfig = new TableLayoutPanel();
            tableLayoutPanelFCMLegacy = new TableLayoutPanel();
            tableLayoutPanelButtons = new TableLayoutPanel();
            btnCancel = new Button();
            btnEditSave = new Button();
            tableLayoutPanelName = new TableLayoutPanel();
            tableLayoutPanelUseFcm = new TableLayoutPanel();
            tableLayoutPanelGeneral.SuspendLayout();
            tableLayoutPanelIOS.SuspendLayout();
            tableLayoutPanelIphoneCertificate.SuspendLayout();
            ((ISupportInitialize)errorProvider1).BeginInit();
            tableLayoutPanelMain.SuspendLayout();
            tableLayoutPanelFCMConfig.SuspendLayout();
            tableLayoutPanelFCMLegacy.SuspendLayout();
            tableLayoutPanelButtons.SuspendLayout();
            tableLayoutPanelName.SuspendLayout();
            tableLayoutPanelUseFcm.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelGeneral
            // 
            tableLayoutPanelGeneral.AutoSize = true;
            tableLayoutPanelGeneral.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelGeneral.ColumnCount = 2;
            tableLayoutPanelGeneral.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelGeneral.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelGeneral.Controls.Add(textBoxIosPayload, 1, 4);
            tableLayoutPanelGeneral.Controls.Add(checkBoxGisEnabledIos, 1, 2);
            tableLayoutPanelGeneral.Controls.Add(labelGisEnabledIos, 0, 2);
            tableLayoutPanelGeneral.Controls.Add(labelGisEnabledAndroid, 0, 1);
            tableLayoutPanelGeneral.Controls.Add(labelUniqueAppName, 0, 0);
            tableLayoutPanelGeneral.Controls.Add(textBoxUniqueAppName, 1, 0);
            tableLayoutPanelGeneral.Controls.Add(checkBoxGisEnabledAndroid, 1, 1);
            tableLayoutPanelGeneral.Controls.Add(labelAndroidPayload, 0, 3);
            tableLayoutPanelGeneral.Controls.Add(labelIosPayload, 0, 4);
            tableLayoutPanelGeneral.Controls.Add(textBoxAndroidPayload, 1, 3);
            tableLayoutPanelGeneral.Dock = DockStyle.Fill;
            tableLayoutPanelGeneral.Location = new Point(0, 289);
            tableLayoutPanelGeneral.Margin = new Padding(0);
            tableLayoutPanelGeneral.Name = "tableLayoutPanelGeneral";
            tableLayoutPanelGeneral.RowCount = 5;
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelGeneral.Size = new Size(528, 378);
            tableLayoutPanelGeneral.TabIndex = 8;
            // 
            // textBoxIosPayload
            // 
            textBoxIosPayload.Dock = DockStyle.Fill;
            textBoxIosPayload.Location = new Point(157, 241);
            textBoxIosPayload.Margin = new Padding(4, 4, 4, 4);
            textBoxIosPayload.Multiline = true;
            textBoxIosPayload.Name = "textBoxIosPayload";
            textBoxIosPayload.Size = new Size(367, 133);
            textBoxIosPayload.TabIndex = 47;
            // 
            // checkBoxGisEnabledIos
            // 
            checkBoxGisEnabledIos.AutoSize = true;
            checkBoxGisEnabledIos.Dock = DockStyle.Fill;
            checkBoxGisEnabledIos.Location = new Point(157, 68);
            checkBoxGisEnabledIos.Margin = new Padding(4, 4, 4, 4);
            checkBoxGisEnabledIos.Name = "checkBoxGisEnabledIos";
            checkBoxGisEnabledIos.Size = new Size(367, 24);
            checkBoxGisEnabledIos.TabIndex = 29;
            checkBoxGisEnabledIos.UseVisualStyleBackColor = true;
            // 
            // labelGisEnabledIos
            // 
            labelGisEnabledIos.AutoSize = true;
            labelGisEnabledIos.Dock = DockStyle.Fill;
            labelGisEnabledIos.Location = new Point(4, 64);
            labelGisEnabledIos.Margin = new Padding(4, 0, 4, 0);
            labelGisEnabledIos.Name = "labelGisEnabledIos";
            labelGisEnabledIos.Size = new Size(145, 32);
            labelGisEnabledIos.TabIndex = 26;
            labelGisEnabledIos.Text = "Gis Enabled Ios";
            labelGisEnabledIos.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelGisEnabledAndroid
            // 
            labelGisEnabledAndroid.AutoSize = true;
            labelGisEnabledAndroid.Dock = DockStyle.Fill;
            labelGisEnabledAndroid.Location = new Point(4, 32);
            labelGisEnabledAndroid.Margin = new Padding(4, 0, 4, 0);
            labelGisEnabledAndroid.Name = "labelGisEnabledAndroid";
            labelGisEnabledAndroid.Size = new Size(145, 32);
            labelGisEnabledAndroid.TabIndex = 25;
            labelGisEnabledAndroid.Text = "Gis Enabled Android";
            labelGisEnabledAndroid.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelUniqueAppName
            // 
            labelUniqueAppName.AutoSize = true;
            labelUniqueAppName.Dock = DockStyle.Fill;
            labelUniqueAppName.Location = new Point(4, 0);
            labelUniqueAppName.Margin = new Padding(4, 0, 4, 0);
            labelUniqueAppName.Name = "labelUniqueAppName";
            labelUniqueAppName.Size = new Size(145, 32);
            labelUniqueAppName.TabIndex = 18;
            labelUniqueAppName.Text = "Unique App Name";
            labelUniqueAppName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxUniqueAppName
            // 
            textBoxUniqueAppName.Dock = DockStyle.Fill;
            textBoxUniqueAppName.Location = new Point(157, 4);
            textBoxUniqueAppName.Margin = new Padding(4, 4, 4, 4);
            textBoxUniqueAppName.Name = "textBoxUniqueAppName";
            textBoxUniqueAppName.Size = new Size(367, 22);
            textBoxUniqueAppName.TabIndex = 19;
            // 
            // checkBoxGisEnabledAndroid
            // 
            checkBoxGisEnabledAndroid.AutoSize = true;
            checkBoxGisEnabledAndroid.Dock = DockStyle.Fill;
            checkBoxGisEnabledAndroid.Location = new Point(157, 36);
            checkBoxGisEnabledAndroid.Margin = new Padding(4, 4, 4, 4);
            checkBoxGisEnabledAndroid.Name = "checkBoxGisEnabledAndroid";
            checkBoxGisEnabledAndroid.Size = new Size(367, 24);
            checkBoxGisEnabledAndroid.TabIndex = 28;
            checkBoxGisEnabledAndroid.UseVisualStyleBackColor = true;
            // 
            // labelAndroidPayload
            // 
            labelAndroidPayload.AutoSize = true;
            labelAndroidPayload.Dock = DockStyle.Fill;
            labelAndroidPayload.Location = new Point(4, 96);
            labelAndroidPayload.Margin = new Padding(4, 0, 4, 0);
            labelAndroidPayload.Name = "labelAndroidPayload";
            labelAndroidPayload.Size = new Size(145, 141);
            labelAndroidPayload.TabIndex = 42;
            labelAndroidPayload.Text = "Android Payload";
            labelAndroidPayload.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelIosPayload
            // 
            labelIosPayload.AutoSize = true;
            labelIosPayload.Dock = DockStyle.Fill;
            labelIosPayload.Location = new Point(4, 237);
            labelIosPayload.Margin = new Padding(4, 0, 4, 0);
            labelIosPayload.Name = "labelIosPayload";
            labelIosPayload.Size = new Size(145, 141);
            labelIosPayload.TabIndex = 43;
            labelIosPayload.Text = "IOS Payload";
            labelIosPayload.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxAndroidPayload
            // 
            textBoxAndroidPayload.Dock = DockStyle.Fill;
            textBoxAndroidPayload.Location = new Point(157, 100);
            textBoxAndroidPayload.Margin = new Padding(4, 4, 4, 4);
            textBoxAndroidPayload.Multiline = true;
            textBoxAndroidPayload.Name = "textBoxAndroidPayload";
            textBoxAndroidPayload.Size = new Size(367, 133);
            textBoxAndroidPayload.TabIndex = 46;
            // 
            // checkBoxUseFCM
            // 
            checkBoxUseFCM.AutoSize = true;
            checkBoxUseFCM.Dock = DockStyle.Fill;
            checkBoxUseFCM.Location = new Point(157, 4);
            checkBoxUseFCM.Margin = new Padding(4, 4, 4, 4);
            checkBoxUseFCM.Name = "checkBoxUseFCM";
            checkBoxUseFCM.Size = new Size(367, 24);
            checkBoxUseFCM.TabIndex = 38;
            checkBoxUseFCM.UseVisualStyleBackColor = true;
            checkBoxUseFCM.CheckedChanged += checkBoxUseFCM_CheckedChanged;
            // 
            // labelUseFCM
            // 
            labelUseFCM.AutoSize = true;
            labelUseFCM.Dock = DockStyle.Fill;
            labelUseFCM.Location = new Point(4, 0);
            labelUseFCM.Margin = new Padding(4, 0, 4, 0);
            labelUseFCM.Name = "labelUseFCM";
            labelUseFCM.Size = new Size(145, 32);
            labelUseFCM.TabIndex = 37;
            labelUseFCM.Text = "Use FCM Legacy";
            labelUseFCM.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelUseFCMIOS
            // 
            labelUseFCMIOS.AutoSize = true;
            labelUseFCMIOS.Dock = DockStyle.Fill;
            labelUseFCMIOS.Location = new Point(4, 33);
            labelUseFCMIOS.Margin = new Padding(4, 0, 4, 0);
            labelUseFCMIOS.Name = "labelUseFCMIOS";
            labelUseFCMIOS.Size = new Size(145, 33);
            labelUseFCMIOS.TabIndex = 39;
            labelUseFCMIOS.Text = "Use FCM for iOS";
            labelUseFCMIOS.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // checkBoxUseFCMIOS
            // 
            checkBoxUseFCMIOS.AutoSize = true;
            checkBoxUseFCMIOS.Dock = DockStyle.Fill;
            checkBoxUseFCMIOS.Location = new Point(157, 37);
            checkBoxUseFCMIOS.Margin = new Padding(4, 4, 4, 4);
            checkBoxUseFCMIOS.Name = "checkBoxUseFCMIOS";
            checkBoxUseFCMIOS.Size = new Size(367, 25);
            checkBoxUseFCMIOS.TabIndex = 40;
            checkBoxUseFCMIOS.UseVisualStyleBackColor = true;
            checkBoxUseFCMIOS.CheckedChanged += checkBoxUseFCMIOS_CheckedChanged;
            // 
            // tableLayoutPanelIOS
            // 
            tableLayoutPanelIOS.ColumnCount = 2;
            tableLayoutPanelIOS.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelIOS.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelIOS.Controls.Add(labelIphoneCertificate, 0, 0);
            tableLayoutPanelIOS.Controls.Add(tableLayoutPanelIphoneCertificate, 1, 0);
            tableLayoutPanelIOS.Controls.Add(checkBoxIPhoneIsProduction, 1, 3);
            tableLayoutPanelIOS.Controls.Add(labelExpirationDate, 0, 1);
            tableLayoutPanelIOS.Controls.Add(textBoxIPhoneTopic, 1, 2);
            tableLayoutPanelIOS.Controls.Add(labelIPhoneTopic, 0, 2);
            tableLayoutPanelIOS.Controls.Add(textBoxExpirationDate, 1, 1);
            tableLayoutPanelIOS.Controls.Add(labelIPhoneIsProduction, 0, 3);
            tableLayoutPanelIOS.Dock = DockStyle.Fill;
            tableLayoutPanelIOS.Location = new Point(0, 66);
            tableLayoutPanelIOS.Margin = new Padding(0);
            tableLayoutPanelIOS.Name = "tableLayoutPanelIOS";
            tableLayoutPanelIOS.RowCount = 4;
            tableLayoutPanelIOS.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanelIOS.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanelIOS.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanelIOS.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanelIOS.Size = new Size(528, 128);
            tableLayoutPanelIOS.TabIndex = 0;
            // 
            // labelIphoneCertificate
            // 
            labelIphoneCertificate.AutoSize = true;
            labelIphoneCertificate.Dock = DockStyle.Fill;
            labelIphoneCertificate.Location = new Point(4, 0);
            labelIphoneCertificate.Margin = new Padding(4, 0, 4, 0);
            labelIphoneCertificate.Name = "labelIphoneCertificate";
            labelIphoneCertificate.Size = new Size(145, 32);
            labelIphoneCertificate.TabIndex = 10;
            labelIphoneCertificate.Text = "iOS Certificate";
            labelIphoneCertificate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanelIphoneCertificate
            // 
            tableLayoutPanelIphoneCertificate.ColumnCount = 3;
            tableLayoutPanelIphoneCertificate.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelIphoneCertificate.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 73F));
            tableLayoutPanelIphoneCertificate.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 73F));
            tableLayoutPanelIphoneCertificate.Controls.Add(buttonUploadCertificate, 1, 0);
            tableLayoutPanelIphoneCertificate.Controls.Add(textBoxIPhoneCertificate, 0, 0);
            tableLayoutPanelIphoneCertificate.Controls.Add(buttonDeleteCertificate, 2, 0);
            tableLayoutPanelIphoneCertificate.Dock = DockStyle.Fill;
            tableLayoutPanelIphoneCertificate.Location = new Point(153, 0);
            tableLayoutPanelIphoneCertificate.Margin = new Padding(0);
            tableLayoutPanelIphoneCertificate.Name = "tableLayoutPanelIphoneCertificate";
            tableLayoutPanelIphoneCertificate.RowCount = 1;
            tableLayoutPanelIphoneCertificate.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelIphoneCertificate.Size = new Size(375, 32);
            tableLayoutPanelIphoneCertificate.TabIndex = 24;
            // 
            // buttonUploadCertificate
            // 
            buttonUploadCertificate.Dock = DockStyle.Fill;
            buttonUploadCertificate.Location = new Point(233, 4);
            buttonUploadCertificate.Margin = new Padding(4, 4, 4, 4);
            buttonUploadCertificate.Name = "buttonUploadCertificate";
            buttonUploadCertificate.Size = new Size(65, 24);
            buttonUploadCertificate.TabIndex = 23;
            buttonUploadCertificate.Text = "Select certificate";
            buttonUploadCertificate.UseVisualStyleBackColor = true;
            buttonUploadCertificate.Click += ButtonUploadCertificateClick;
            // 
            // textBoxIPhoneCertificate
            // 
            textBoxIPhoneCertificate.Dock = DockStyle.Fill;
            textBoxIPhoneCertificate.Location = new Point(4, 4);
            textBoxIPhoneCertificate.Margin = new Padding(4, 4, 4, 4);
            textBoxIPhoneCertificate.Name = "textBoxIPhoneCertificate";
            textBoxIPhoneCertificate.ReadOnly = true;
            textBoxIPhoneCertificate.Size = new Size(221, 22);
            textBoxIPhoneCertificate.TabIndex = 11;
            // 
            // buttonDeleteCertificate
            // 
            buttonDeleteCertificate.Dock = DockStyle.Fill;
            buttonDeleteCertificate.Location = new Point(306, 4);
            buttonDeleteCertificate.Margin = new Padding(4, 4, 4, 4);
            buttonDeleteCertificate.Name = "buttonDeleteCertificate";
            buttonDeleteCertificate.Size = new Size(65, 24);
            buttonDeleteCertificate.TabIndex = 24;
            buttonDeleteCertificate.Text = "Delete Certificate";
            buttonDeleteCertificate.UseVisualStyleBackColor = true;
            buttonDeleteCertificate.Click += ButtonDeleteCertificateClick;
            // 
            // checkBoxIPhoneIsProduction
            // 
            checkBoxIPhoneIsProduction.AutoSize = true;
            checkBoxIPhoneIsProduction.Dock = DockStyle.Fill;
            checkBoxIPhoneIsProduction.Location = new Point(157, 100);
            checkBoxIPhoneIsProduction.Margin = new Padding(4, 4, 4, 4);
            checkBoxIPhoneIsProduction.Name = "checkBoxIPhoneIsProduction";
            checkBoxIPhoneIsProduction.Size = new Size(367, 24);
            checkBoxIPhoneIsProduction.TabIndex = 36;
            checkBoxIPhoneIsProduction.UseVisualStyleBackColor = true;
            // 
            // labelExpirationDate
            // 
            labelExpirationDate.AutoSize = true;
            labelExpirationDate.Dock = DockStyle.Fill;
            labelExpirationDate.Location = new Point(4, 32);
            labelExpirationDate.Margin = new Padding(4, 0, 4, 0);
            labelExpirationDate.Name = "labelExpirationDate";
            labelExpirationDate.Size = new Size(145, 32);
            labelExpirationDate.TabIndex = 31;
            labelExpirationDate.Text = "Expiration Date";
            labelExpirationDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxIPhoneTopic
            // 
            textBoxIPhoneTopic.Dock = DockStyle.Fill;
            textBoxIPhoneTopic.Location = new Point(157, 68);
            textBoxIPhoneTopic.Margin = new Padding(4, 4, 4, 4);
            textBoxIPhoneTopic.Name = "textBoxIPhoneTopic";
            textBoxIPhoneTopic.Size = new Size(367, 22);
            textBoxIPhoneTopic.TabIndex = 35;
            // 
            // labelIPhoneTopic
            // 
            labelIPhoneTopic.AutoSize = true;
            labelIPhoneTopic.Dock = DockStyle.Fill;
            labelIPhoneTopic.Location = new Point(4, 64);
            labelIPhoneTopic.Margin = new Padding(4, 0, 4, 0);
            labelIPhoneTopic.Name = "labelIPhoneTopic";
            labelIPhoneTopic.Size = new Size(145, 32);
            labelIPhoneTopic.TabIndex = 33;
            labelIPhoneTopic.Text = "iOS Topic";
            labelIPhoneTopic.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxExpirationDate
            // 
            textBoxExpirationDate.Dock = DockStyle.Fill;
            textBoxExpirationDate.Location = new Point(157, 36);
            textBoxExpirationDate.Margin = new Padding(4, 4, 4, 4);
            textBoxExpirationDate.Name = "textBoxExpirationDate";
            textBoxExpirationDate.ReadOnly = true;
            textBoxExpirationDate.Size = new Size(367, 22);
            textBoxExpirationDate.TabIndex = 32;
            // 
            // labelIPhoneIsProduction
            // 
            labelIPhoneIsProduction.AutoSize = true;
            labelIPhoneIsProduction.Dock = DockStyle.Fill;
            labelIPhoneIsProduction.Location = new Point(4, 96);
            labelIPhoneIsProduction.Margin = new Padding(4, 0, 4, 0);
            labelIPhoneIsProduction.Name = "labelIPhoneIsProduction";
            labelIPhoneIsProduction.Size = new Size(145, 32);
            labelIPhoneIsProduction.TabIndex = 34;
            labelIPhoneIsProduction.Text = "iOS For Production";
            labelIPhoneIsProduction.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonSelectFirebaseConfig
            // 
            buttonSelectFirebaseConfig.Dock = DockStyle.Fill;
            buttonSelectFirebaseConfig.Location = new Point(386, 4);
            buttonSelectFirebaseConfig.Margin = new Padding(4, 4, 4, 4);
            buttonSelectFirebaseConfig.Name = "buttonSelectFirebaseConfig";
            buttonSelectFirebaseConfig.Size = new Size(65, 24);
            buttonSelectFirebaseConfig.TabIndex = 23;
            buttonSelectFirebaseConfig.Text = "Select certificate";
            buttonSelectFirebaseConfig.UseVisualStyleBackColor = true;
            buttonSelectFirebaseConfig.Click += buttonSelectFirebaseConfig_Click;
            // 
            // textBoxFirebaseConfig
            // 
            textBoxFirebaseConfig.Dock = DockStyle.Fill;
            textBoxFirebaseConfig.Location = new Point(157, 4);
            textBoxFirebaseConfig.Margin = new Padding(4, 4, 4, 4);
            textBoxFirebaseConfig.Name = "textBoxFirebaseConfig";
            textBoxFirebaseConfig.ReadOnly = true;
            textBoxFirebaseConfig.Size = new Size(221, 22);
            textBoxFirebaseConfig.TabIndex = 11;
            // 
            // buttonDeleteFirebaseConfig
            // 
            buttonDeleteFirebaseConfig.Dock = DockStyle.Fill;
            buttonDeleteFirebaseConfig.Location = new Point(459, 4);
            buttonDeleteFirebaseConfig.Margin = new Padding(4, 4, 4, 4);
            buttonDeleteFirebaseConfig.Name = "buttonDeleteFirebaseConfig";
            buttonDeleteFirebaseConfig.Size = new Size(65, 24);
            buttonDeleteFirebaseConfig.TabIndex = 24;
            buttonDeleteFirebaseConfig.Text = "Delete Certificate";
            buttonDeleteFirebaseConfig.UseVisualStyleBackColor = true;
            buttonDeleteFirebaseConfig.Click += buttonDeleteFirebaseConfig_Click;
            // 
            // labelFirebaseConfig
            // 
            labelFirebaseConfig.AutoSize = true;
            labelFirebaseConfig.Dock = DockStyle.Fill;
            labelFirebaseConfig.Location = new Point(4, 0);
            labelFirebaseConfig.Margin = new Padding(4, 0, 4, 0);
            labelFirebaseConfig.Name = "labelFirebaseConfig";
            labelFirebaseConfig.Size = new Size(145, 32);
            labelFirebaseConfig.TabIndex = 48;
            labelFirebaseConfig.Text = "Firebase Config File";
            labelFirebaseConfig.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxAndroidApiKey
            // 
            textBoxAndroidApiKey.Dock = DockStyle.Fill;
            textBoxAndroidApiKey.Location = new Point(157, 4);
            textBoxAndroidApiKey.Margin = new Padding(4, 4, 4, 4);
            textBoxAndroidApiKey.Name = "textBoxAndroidApiKey";
            textBoxAndroidApiKey.Size = new Size(367, 22);
            textBoxAndroidApiKey.TabIndex = 13;
            // 
            // labelAndroidApiKey
            // 
            labelAndroidApiKey.AutoSize = true;
            labelAndroidApiKey.Dock = DockStyle.Fill;
            labelAndroidApiKey.Location = new Point(4, 0);
            labelAndroidApiKey.Margin = new Padding(4, 0, 4, 0);
            labelAndroidApiKey.Name = "labelAndroidApiKey";
            labelAndroidApiKey.Size = new Size(145, 31);
            labelAndroidApiKey.TabIndex = 12;
            labelAndroidApiKey.Text = "Android Api Key";
            labelAndroidApiKey.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Dock = DockStyle.Fill;
            labelName.Location = new Point(4, 0);
            labelName.Margin = new Padding(4, 0, 4, 0);
            labelName.Name = "labelName";
            labelName.Size = new Size(145, 33);
            labelName.TabIndex = 2;
            labelName.Text = "Name";
            labelName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            textBoxName.Dock = DockStyle.Fill;
            textBoxName.Location = new Point(157, 4);
            textBoxName.Margin = new Padding(4, 4, 4, 4);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new Size(367, 22);
            textBoxName.TabIndex = 3;
            // 
            // errorProvider1
            // 
            errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider1.ContainerControl = this;
            errorProvider1.Icon = (Icon)resources.GetObject("errorProvider1.Icon");
            errorProvider1.RightToLeft = true;
            // 
            // tableLayoutPanelMain
            // 
            tableLayoutPanelMain.AutoSize = true;
            tableLayoutPanelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelMain.ColumnCount = 1;
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelFCMConfig, 0, 4);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelFCMLegacy, 0, 3);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelIOS, 0, 1);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelGeneral, 0, 5);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelButtons, 0, 6);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelName, 0, 0);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelUseFcm, 0, 2);
            tableLayoutPanelMain.Dock = DockStyle.Fill;
            tableLayoutPanelMain.Location = new Point(0, 0);
            tableLayoutPanelMain.Margin = new Padding(4, 4, 4, 4);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.RowCount = 7;
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 66F));
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 43F));
            tableLayoutPanelMain.Size = new Size(528, 710);
            tableLayoutPanelMain.TabIndex = 9;
            // 
            // tableLayoutPanelFCMConfig
            // 
            tableLayoutPanelFCMConfig.ColumnCount = 4;
            tableLayoutPanelFCMConfig.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelFCMConfig.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelFCMConfig.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 73F));
            tableLayoutPanelFCMConfig.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 73F));
            tableLayoutPanelFCMConfig.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 11F));
            tableLayoutPanelFCMConfig.Controls.Add(textBoxFirebaseConfig, 1, 0);
            tableLayoutPanelFCMConfig.Controls.Add(buttonSelectFirebaseConfig, 2, 0);
            tableLayoutPanelFCMConfig.Controls.Add(labelFirebaseConfig, 0, 0);
            tableLayoutPanelFCMConfig.Controls.Add(buttonDeleteFirebaseConfig, 3, 0);
            tableLayoutPanelFCMConfig.Dock = DockStyle.Fill;
            tableLayoutPanelFCMConfig.Location = new Point(0, 257);
            tableLayoutPanelFCMConfig.Margin = new Padding(0);
            tableLayoutPanelFCMConfig.Name = "tableLayoutPanelFCMConfig";
            tableLayoutPanelFCMConfig.RowCount = 1;
            tableLayoutPanelFCMConfig.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelFCMConfig.Size = new Size(528, 32);
            tableLayoutPanelFCMConfig.TabIndex = 1;
            // 
            // tableLayoutPanelFCMLegacy
            // 
            tableLayoutPanelFCMLegacy.ColumnCount = 2;
            tableLayoutPanelFCMLegacy.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelFCMLegacy.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelFCMLegacy.Controls.Add(labelAndroidApiKey, 0, 0);
            tableLayoutPanelFCMLegacy.Controls.Add(textBoxAndroidApiKey, 1, 0);
            tableLayoutPanelFCMLegacy.Dock = DockStyle.Fill;
            tableLayoutPanelFCMLegacy.Location = new Point(0, 226);
            tableLayoutPanelFCMLegacy.Margin = new Padding(0);
            tableLayoutPanelFCMLegacy.Name = "tableLayoutPanelFCMLegacy";
            tableLayoutPanelFCMLegacy.RowCount = 1;
            tableLayoutPanelFCMLegacy.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelFCMLegacy.Size = new Size(528, 31);
            tableLayoutPanelFCMLegacy.TabIndex = 0;
            // 
            // tableLayoutPanelButtons
            // 
            tableLayoutPanelButtons.ColumnCount = 3;
            tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelButtons.Controls.Add(btnCancel, 0, 0);
            tableLayoutPanelButtons.Controls.Add(btnEditSave, 0, 0);
            tableLayoutPanelButtons.Dock = DockStyle.Fill;
            tableLayoutPanelButtons.Location = new Point(0, 667);
            tableLayoutPanelButtons.Margin = new Padding(0);
            tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            tableLayoutPanelButtons.RowCount = 1;
            tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelButtons.Size = new Size(528, 43);
            tableLayoutPanelButtons.TabIndex = 9;
            // 
            // btnCancel
            // 
            btnCancel.Dock = DockStyle.Fill;
            btnCancel.Location = new Point(155, 2);
            btnCancel.Margin = new Padding(2, 2, 2, 2);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(149, 39);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += ButtonCancel_Click;
            // 
            // btnEditSave
            // 
            btnEditSave.Dock = DockStyle.Fill;
            btnEditSave.Location = new Point(2, 2);
            btnEditSave.Margin = new Padding(2, 2, 2, 2);
            btnEditSave.Name = "btnEditSave";
            btnEditSave.Size = new Size(149, 39);
            btnEditSave.TabIndex = 1;
            btnEditSave.Text = "Edit";
            btnEditSave.UseVisualStyleBackColor = true;
            btnEditSave.Click += ButtonEdit_Click;
            // 
            // tableLayoutPanelName
            // 
            tableLayoutPanelName.ColumnCount = 2;
            tableLayoutPanelName.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelName.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelName.Controls.Add(labelUseFCMIOS, 0, 1);
            tableLayoutPanelName.Controls.Add(checkBoxUseFCMIOS, 1, 1);
            tableLayoutPanelName.Controls.Add(labelName, 0, 0);
            tableLayoutPanelName.Controls.Add(textBoxName, 1, 0);
            tableLayoutPanelName.Dock = DockStyle.Fill;
            tableLayoutPanelName.Location = new Point(0, 0);
            tableLayoutPanelName.Margin = new Padding(0);
            tableLayoutPanelName.Name = "tableLayoutPanelName";
            tableLayoutPanelName.RowCount = 2;
            tableLayoutPanelName.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelName.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelName.Size = new Size(528, 66);
            tableLayoutPanelName.TabIndex = 11;
            // 
            // tableLayoutPanelUseFcm
            // 
            tableLayoutPanelUseFcm.ColumnCount = 2;
            tableLayoutPanelUseFcm.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 153F));
            tableLayoutPanelUseFcm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelUseFcm.Controls.Add(labelUseFCM, 0, 0);
            tableLayoutPanelUseFcm.Controls.Add(checkBoxUseFCM, 1, 0);
            tableLayoutPanelUseFcm.Dock = DockStyle.Fill;
            tableLayoutPanelUseFcm.Location = new Point(0, 194);
            tableLayoutPanelUseFcm.Margin = new Padding(0);
            tableLayoutPanelUseFcm.Name = "tableLayoutPanelUseFcm";
            tableLayoutPanelUseFcm.RowCount = 1;
            tableLayoutPanelUseFcm.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelUseFcm.Size = new Size(528, 32);
            tableLayoutPanelUseFcm.TabIndex = 13;
            // 
            // SmartphoneAppInfoConfigControl
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelMain);
            Margin = new Padding(4, 4, 4, 4);
            Name = "SmartphoneAppInfoConfigControl";
            Size = new Size(528, 710);
            tableLayoutPanelGeneral.ResumeLayout(false);
            tableLayoutPanelGeneral.PerformLayout();
            tableLayoutPanelIOS.ResumeLayout(false);
            tableLayoutPanelIOS.PerformLayout();
            tableLayoutPanelIphoneCertificate.ResumeLayout(false);
            tableLayoutPanelIphoneCertificate.PerformLayout();
            ((ISupportInitialize)errorProvider1).EndInit();
            tableLayoutPanelMain.ResumeLayout(false);
            tableLayoutPanelMain.PerformLayout();
            tableLayoutPanelFCMConfig.ResumeLayout(false);
            tableLayoutPanelFCMConfig.PerformLayout();
            tableLayoutPanelFCMLegacy.ResumeLayout(false);
            tableLayoutPanelFCMLegacy.PerformLayout();
            tableLayoutPanelButtons.ResumeLayout(false);
            tableLayoutPanelName.ResumeLayout(false);
            tableLayoutPanelName.PerformLayout();
            tableLayoutPanelUseFcm.ResumeLayout(false);
            tableLayoutPanelUseFcm.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
