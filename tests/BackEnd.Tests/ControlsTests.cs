/*
 * Drives the configuration controls for SMS accounts, smartphone apps and social media apps, plus
 * a numeric text box, with the same clicks a user makes. Each control is subclassed here to reach
 * its protected buttons, fields and load method. Click presses a button and feeds every window
 * that opens the next prepared answer from a queue. The account and app tests export to a
 * temporary file and import into a control holding other values, so each checks a full round trip
 * through the file format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.Controls;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Sms.Gateways;
using Cylerio.Controls;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Cylerio.ASE.Controls under Mono's WinForms (run-tests.sh gives the display): the controls as a form of the
    /// manager uses them, their file, password and error dialogs answered as a user would. In the
    /// collection of the manager's tests, since both answer dialogs from Application.OpenForms.
    /// </summary>
    [Collection("Database")]
    public class ControlsTests
    {
        /// <summary>
        /// Clicks the button while each file dialog and InputDialog it opens gets the next answer;
        /// an error MessageBox fails the test.
        /// </summary>
        private static void Click(Button button, params string[] answers)
        {
            // Answers are used in the order the windows open, for example certificate file first
            // and then its password.
            var queue = new Queue<string>(answers);
            var errors = new List<string>();
            Dialogs.Answer(button.PerformClick, form =>
            {
                // An InputDialog takes the next answer as its text and is closed with OK.
                if (form is InputDialog input)
                {
                    input.InputText = queue.Dequeue();
                    input.DialogResult = DialogResult.OK;
                }
                else if (!Dialogs.ChooseFile(form, queue.Count > 0 ? queue.Dequeue() : null))
                {
                    // Any window that ChooseFile does not accept, such as an error message box, is
                    // recorded by its title and closed so the click can return. When the queue is
                    // empty, ChooseFile is given null.
                    errors.Add(form.Text);
                    form.Close();
                }
            });

            // Both checks must pass: no unexpected window appeared, and every answer was used, so
            // a dialog that never opened also fails the test.
            Assert.Empty(errors);
            Assert.Empty(queue);
        }

        /// <summary>
        /// Builds a unique path in the temp folder without creating the file.
        /// </summary>
        private static string NewFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

        /// <summary>
        /// Exposes the protected members under the names the tests use: btnEditSave is the import
        /// button and btnCancel the export button in this control.
        /// </summary>
        private class SmsControl : SmsAccountInfoConfigControl
        {
            public SmsControl() : base(true)
            {
            }

            public Button Import => btnEditSave;
            public Button Export => btnCancel;
            public ComboBox Interface => comboBoxInterface;

            public void Show(ISmsAccount account)
            {
                // Sets the protected current account and runs the load step that fills the fields
                // from it.
                _currentSmsAccount = account;
                LoadCurrentSmsAccount();
            }

            public TextBox Parameters => textBoxParameters;
        }

        [Fact]
        public void AnSmsAccountIsExportedToAFileAndImportedBackAndAGatewayGivesItsParameters()
        {
            using (var control = new SmsControl())
            {
                // Every field has a distinct value, including XML markup in the parameters and an
                // ampersand in the password, so the comparison at the end shows each one survived
                // the file.
                control.Show(new SmsAccount(4, "cm", ProviderType.CM, "<XML><customerid>7</customerid></XML>", "user", "p&ss", "Gemeente", 250, 12));
                var file = NewFile();
                Click(control.Export, file);

                // A second account with other values is shown first, so the import must overwrite
                // every field rather than fill blanks.
                control.Show(new SmsAccount(5, "other", ProviderType.Mollie, "", "", "", "", 1, null));
                Click(control.Import, file);
                var account = control.CurrentSmsAccount;
                Assert.Equal("cm CM <XML><customerid>7</customerid></XML> user p&ss Gemeente 250 12",
                    $"{account.Name} {account.Provider} {account.Parameters} {account.UserName} {account.Password} {account.From} {account.MaximumNumberOfSms} {account.Alias}");

                // Choosing a provider in the combo box replaces the parameters text with that
                // gateway's default parameters.
                control.Interface.SelectedItem = ProviderType.Mollie;
                Assert.Equal(MollieGateway.DefaultParameters, control.Parameters.Text);
                control.Interface.SelectedItem = ProviderType.MessageBird;
                Assert.Equal(MessageBirdGateway.DefaultParameters, control.Parameters.Text);
            }
        }

        private class SmartphoneControl : SmartphoneAppInfoConfigControl
        {
            public Button Import => btnEditSave;
            public Button Export => btnCancel;
            public Button UploadCertificate => buttonUploadCertificate;
            public Button SelectFirebaseConfig => buttonSelectFirebaseConfig;

            public void Fill(string name, string uniqueAppName, string androidPayload)
            {
                // Fill writes straight into the text boxes and check box, as typing would.
                textBoxName.Text = name;
                textBoxUniqueAppName.Text = uniqueAppName;
                textBoxAndroidPayload.Text = androidPayload;
                checkBoxGisEnabledAndroid.Checked = true;
            }
        }

        [Fact]
        public void ASmartphoneAppWithItsCertificateAndFirebaseConfigIsExportedAndImportedBack()
        {
            // A new folder per run keeps the key, certificate and PKCS#12 files apart from other
            // runs.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var certificate = Path.Combine(folder, "push.p12");
            // Runs OpenSSL through bash to make a self-signed RSA certificate and pack it with its
            // key into a password-protected PKCS#12 file. WaitForExit makes sure the file exists
            // before the upload button reads it.
            Process.Start(new ProcessStartInfo("bash", "-c \"openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=push -days 30 -keyout key.pem -out cert.pem 2>/dev/null && " +
                "openssl pkcs12 -export -legacy -in cert.pem -inkey key.pem -name 'Apple Push Services: org.example.app' -passout pass:geheim -out push.p12\"")
                { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
            var firebase = Path.Combine(folder, "firebase.json");
            File.WriteAllText(firebase, "{\"type\": \"service_account\", \"project_id\": \"ase-test\"}");

            using (var control = new SmartphoneControl())
            using (var imported = new SmartphoneControl())
            {
                control.Fill("App", "org.example.app", "{\"data\":{}}");
                // The certificate upload opens a file dialog and then an InputDialog for the
                // certificate password, so two answers are queued in that order.
                Click(control.UploadCertificate, certificate, "geheim");
                Click(control.SelectFirebaseConfig, firebase);
                var file = NewFile();
                Click(control.Export, file);

                Click(imported.Import, file);
                var app = imported.CurrentSmartphoneApp;
                var encryption = new EncryptionClass();
                // The password is stored encrypted with EncryptionClass and must decrypt to the
                // one typed.
                Assert.Equal("App org.example.app True geheim", $"{app.Name} {app.UniqueAppName} {app.GisEnabledAndroid} {encryption.DecryptString(app.IPhonePassword)}");
                // The certificate bytes are stored unchanged, while the service-account JSON is
                // stored encrypted.
                Assert.Equal(File.ReadAllBytes(certificate), app.IPhoneCertificate);
                Assert.Equal(File.ReadAllText(firebase), encryption.DecryptString(app.FirebaseConfig));
                // Payloads are stored as a JSON dictionary keyed by platform, and the Android text
                // box fills the "Android" entry.
                Assert.Equal("{\"data\":{}}", Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(app.SmartphonePayLoads)["Android"]);
            }
        }

        private class SocialMediaControl : SocialMediaAppInfoConfigControl
        {
            public Button Import => btnEditSave;
            public Button Export => btnCancel;

            public void Fill(string name, string consumerKey)
            {
                // Fill sets the control's backing object directly instead of its text boxes.
                _uiSocialMediaApp.Name = name;
                _uiSocialMediaApp.TwitterConsumerKey = consumerKey;
            }
        }

        [Fact]
        public void ASocialMediaAppIsExportedAndImportedBack()
        {
            using (var control = new SocialMediaControl())
            using (var imported = new SocialMediaControl())
            {
                control.Fill("tw", "ck");
                var file = NewFile();
                Click(control.Export, file);

                Click(imported.Import, file);
                Assert.Equal("tw ck", imported.CurrentSocialMediaApp.Name + " " + imported.CurrentSocialMediaApp.TwitterConsumerKey);
            }
        }

        private class Numbers : NumericTextBox
        {
            /// <summary>
            /// Sends each character through OnKeyPress and appends it only if the handler left
            /// Handled false, as with a keystroke the box may reject.
            /// </summary>
            public string Type(string keys)
            {
                foreach (var key in keys)
                {
                    var e = new KeyPressEventArgs(key);
                    OnKeyPress(e);
                    if (!e.Handled)
                        Text += key;
                }

                return Text;
            }
        }

        [Fact]
        public void ANumericTextBoxRefusesWhatItsAllowPropertiesForbid()
        {
            // The separator is read from the current culture so the typed text matches what the
            // box expects under any culture.
            var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            using (var strict = new Numbers { UseNullableValues = true })
            using (var loose = new Numbers { AllowNegativeSign = true, AllowSpace = true, AllowDecimalSeparator = true })
            {
                // With default settings the box drops the minus sign, the letter, the space and
                // the separator, leaving "12".
                Assert.Equal("12", strict.Type("-1a 2" + separator));
                Assert.Equal(12, strict.IntValue);
                // With those characters allowed, only the letter is dropped.
                Assert.Equal("-1 2" + separator, loose.Type("-1a 2" + separator));
                // Because UseNullableValues is set, empty text gives a null value.
                strict.Text = "";
                Assert.Null(strict.NullableIntValue);
            }
        }
    }
}
