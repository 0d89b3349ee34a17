/*
 * A WinForms user control that shows one SMS account's fields and lets the user import an account
 * from an encrypted text file or export the current field values to one. Import decrypts the file,
 * deserializes it into _currentSmsAccount and calls LoadCurrentSmsAccount, which copies the
 * account into the text boxes and then rebuilds the domain combo through FillComboBox and
 * SetCurrentDomain. Export builds a new SmsAccount from what the text boxes hold, serializes it to
 * XML and encrypts it before writing. A shared flag stops the interface combo's change handler
 * from replacing loaded parameters with provider defaults while fields are being filled. The
 * loaders marshal themselves onto the UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Sms.Gateways;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;

namespace Cylerio.ASE.Controls
{
    public class SmsAccountInfoConfigControl : UserControl
    {
        /// <summary>
        /// Signature of the two cached delegates that let LoadCurrentSmsAccount and FillComboBox
        /// re-run themselves on the UI thread.
        /// </summary>
        public delegate void SimpleDelegate();
        protected ISmsAccount _currentSmsAccount;
        /// <summary>
        /// Id of the domain to select in comboBoxDomain; when null, SetCurrentDomain selects the
        /// blank placeholder entry.
        /// </summary>
        protected int? _domainId;
        protected List<Domain> _domainList;
        /// <summary>
        /// True only while LoadCurrentSmsAccount fills the fields, so setting
        /// comboBoxInterface.SelectedItem there does not make
        /// ComboBoxInterface_SelectedIndexChanged overwrite the loaded Parameters text with a
        /// provider default.
        /// </summary>
        private bool blockSelectedIndexChanged;

        /// <summary>
        /// Created once in the constructor so Invoke can call back into the same method without
        /// allocating a new delegate on each cross-thread call.
        /// </summary>
        private readonly SimpleDelegate loadCurrentSmsAccountDelegate;
        private readonly SimpleDelegate fillComboBoxDelegate;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanelGeneral;
        protected TextBox textBoxUserName;
        private Label labelUsername;
        private Label labelInterface;
        private Label labelParameters;
        protected TextBox textBoxParameters;
        private Label lblName;
        protected Button btnCancel;
        protected Button btnEditSave;
        protected TextBox textBoxName;
        private Label labelPassword;
        protected TextBox textBoxFrom;
        protected TextBox textBoxPassword;
        protected NumericTextBox textBoxMaxNumberOfSms;
        private Label labelFrom;
        private Label labelMaxNumberOfSms;
        protected ComboBox comboBoxInterface;
        private Label labelAlias;
        protected NumericTextBox numericTextBoxAlias;
        private Label labelDomain;
        protected ComboBox comboBoxDomain;
        private ErrorProvider errorProvider1;

        /// <summary>
        /// Hides or shows the alias label and box together and resizes table row 1 to 0 or 27
        /// pixels, so the rows below move up when the alias is hidden.
        /// </summary>
        public bool IsAliasVisible
        {
            set
            {
                labelAlias.Visible = value;
                numericTextBoxAlias.Visible = value;
                tableLayoutPanelGeneral.RowStyles[1] = new RowStyle(SizeType.Absolute, value ? 27f : 0f);
            }
        }

        public ISmsAccount CurrentSmsAccount
        {
            get { return _currentSmsAccount; }
        }

        /// <summary>
        /// The interface combo holds the four ProviderType values as boxed items, which is why
        /// handlers can cast SelectedItem straight back to ProviderType. The buttons are relabelled
        /// Import and Export; their Click handlers are ButtonEdit_Click and ButtonCancel_Click. Any
        /// exception is logged and shown, so the control can still be created half-initialised.
        /// </summary>
        public SmsAccountInfoConfigControl(bool isAliasVisible)
        {
            try
            {
                loadCurrentSmsAccountDelegate = LoadCurrentSmsAccount;
                fillComboBoxDelegate = FillComboBox;
                InitializeComponent();
                comboBoxInterface.Items.Add(ProviderType.CM);
                comboBoxInterface.Items.Add(ProviderType.CSoft);
                comboBoxInterface.Items.Add(ProviderType.Mollie);
                comboBoxInterface.Items.Add(ProviderType.MessageBird);
                btnEditSave.Text = "Import";
                btnCancel.Text = "Export";

                // Must run after InitializeComponent, because the setter replaces RowStyles[1],
                // which exists only once the table has its ten row styles.
                IsAliasVisible = isAliasVisible;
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Copies _currentSmsAccount into the input controls, or blanks every one of them when it
        /// is null, and then rebuilds the domain combo. The flag is reset in finally so a failed
        /// load does not leave the interface change handler disabled.
        /// </summary>
        protected void LoadCurrentSmsAccount()
        {
            if (InvokeRequired)
            {
                // Invoke runs this same method synchronously on the UI thread; the return keeps
                // the body from running a second time on the calling thread.
                Invoke(loadCurrentSmsAccountDelegate);
                return;
            }
            blockSelectedIndexChanged = true;
            try
            {
                if (_currentSmsAccount != null)
                {
                    textBoxName.Text = _currentSmsAccount.Name;
                    textBoxParameters.Text = _currentSmsAccount.Parameters;
                    comboBoxInterface.SelectedItem = _currentSmsAccount.Provider;
                    textBoxUserName.Text = _currentSmsAccount.UserName;
                    textBoxPassword.Text = _currentSmsAccount.Password;
                    textBoxFrom.Text = _currentSmsAccount.From;
                    // The count is shown as plain text, e.g. 500 becomes "500".
                    textBoxMaxNumberOfSms.Text = _currentSmsAccount.MaximumNumberOfSms.ToString();
                    numericTextBoxAlias.NullableIntValue = _currentSmsAccount.Alias;
                }
                else
                {
                    textBoxName.Text = "";
                    textBoxParameters.Text = "";
                    comboBoxInterface.SelectedItem = null;
                    textBoxUserName.Text = "";
                    textBoxPassword.Text = "";
                    textBoxFrom.Text = "";
                    textBoxMaxNumberOfSms.Text = "";
                    numericTextBoxAlias.NullableIntValue = null;
                }

                // The domain combo is rebuilt last, still inside the blocked section, so it
                // reflects the account just loaded.
                FillComboBox();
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                blockSelectedIndexChanged = false;
            }
        }

        /// <summary>
        /// Empties the domain combo, then, only when an account is loaded and the domain list is
        /// non-empty, binds a copy of the list with a placeholder at index 0 whose Id is -1 and
        /// name is empty. Copying keeps _domainList itself free of the placeholder. With no account
        /// loaded the combo stays empty.
        /// </summary>
        protected void FillComboBox()
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(fillComboBoxDelegate);
                    return;
                }
                //update the data source without retriggering the events
                comboBoxDomain.DataSource = null;
                // Items can be cleared only once DataSource is null; clearing a bound combo's
                // Items throws.
                comboBoxDomain.Items.Clear();
                comboBoxDomain.Text = null;   //http://forum.pcreview.co.uk/forums/cannot-change-combobox-text-property-changing-datasource.3738964/
                if (_currentSmsAccount != null)
                {
                    if (_domainList != null && _domainList.Count > 0)
                    {
                        var newdataSource = new List<Domain>(_domainList);
                        //add a first entry without a domain name
                        newdataSource.Insert(0, new Domain(-1, "", -1));
                        comboBoxDomain.DataSource = newdataSource;
                        comboBoxDomain.DisplayMember = "Name";
                        comboBoxDomain.ValueMember = "Id";
                    }
                    // Called even when no domains were bound; SetCurrentDomain then only disables
                    // the combo, clears the error and returns.
                    SetCurrentDomain();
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

                MessageBox.Show(message, "Error populating domain list control", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Disables the combo by default and clears any error mark, then picks the selection. No
        /// account or no _domainId selects the placeholder (-1). Otherwise _domainId is selected,
        /// and when that domain's SmsAccountId equals the account's Id the combo is forced
        /// disabled, with an explanatory error shown only if bEnabled is true. Example: _domainId
        /// 7, domain 7 has SmsAccountId 3, account Id 3 gives selection 7, disabled; with
        /// SmsAccountId 4 the combo keeps Enabled = bEnabled.
        /// </summary>
        protected void SetCurrentDomain(bool bEnabled = false)
        {
            comboBoxDomain.Enabled = bEnabled;
            errorProvider1.SetError(comboBoxDomain, "");
            if (_domainList == null || _domainList.Count <= 0)
                return;
            if (_currentSmsAccount == null || !_domainId.HasValue)
            {
                comboBoxDomain.Text = "";
                // -1 matches the Id of the placeholder that FillComboBox inserts at index 0.
                comboBoxDomain.SelectedValue = -1;
                return;
            }

            comboBoxDomain.SelectedValue = _domainId.Value;

            if (!_domainList.Any(d => d.Id == _domainId)) return;
            var currentDomain = _domainList.First(d => d.Id == _domainId);
            if (currentDomain == null) return;
            if (!currentDomain.SmsAccountId.HasValue || currentDomain.SmsAccountId.Value != _currentSmsAccount.Id)
                return;

            comboBoxDomain.SelectedValue = _domainId;
            comboBoxDomain.Enabled = false;
            errorProvider1.SetError(comboBoxDomain, bEnabled ? "This sms account is used in a domain" + Environment.NewLine + "To change this, please remove the sms account from the domain" : "");
        }


        /// <summary>
        /// Import: reads the chosen file as text, decrypts it with EncryptionClass and parses the
        /// XML with SmsAccount.Deserialize. A cancelled dialog or a missing file leaves the control
        /// unchanged; a decrypt or parse failure is caught and shown before _currentSmsAccount is
        /// replaced.
        /// </summary>
        protected virtual void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "config files (*.txt)|*.txt";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var filepath = openFileDialog.FileName;
                    if (File.Exists(filepath))
                    {
                        EncryptionClass encryptionClass = new EncryptionClass();
                         var encryptedString = File.ReadAllText(filepath);
                         var decryptedString = encryptionClass.DecryptString(encryptedString);
                        using (var reader = XmlReader.Create(new StringReader(decryptedString)))
                        {
                            // Assigned before LoadCurrentSmsAccount because that method reads the
                            // field to fill the controls.
                            _currentSmsAccount = SmsAccount.Deserialize(reader);
                            LoadCurrentSmsAccount();
                        }
                    }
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Export: builds the account from the current control contents, not from
        /// _currentSmsAccount, passing 0 as its Id and null as the last argument, then writes it as
        /// an encrypted string that ButtonEdit_Click can read back.
        /// </summary>
        protected virtual void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "config files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string filename = saveFileDialog.FileName;
                    // Stays Unknown when no provider is selected.
                    ProviderType type = ProviderType.Unknown;
                    if (comboBoxInterface.SelectedItem != null)
                    {
                        try
                        {
                            // A failed cast is logged and shown but does not stop the export; the
                            // account is then written with ProviderType.Unknown.
                            type = (ProviderType)comboBoxInterface.SelectedItem;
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

                            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }

                    // A count of 0 is replaced by 500, so an account exported with 0 in the box
                    // carries 500.
                    int maxNumberOfSms = textBoxMaxNumberOfSms.IntValue;
                    if (maxNumberOfSms == 0)
                        maxNumberOfSms = 500;

                    SmsAccount smsAccount = new SmsAccount(0, textBoxName.Text, type, textBoxParameters.Text, textBoxUserName.Text, textBoxPassword.Text, textBoxFrom.Text, maxNumberOfSms, numericTextBoxAlias.NullableIntValue, null);

                    using (StringWriter stringWriter = new StringWriter())
                    {
                        // The inner using disposes the XmlWriter first, which flushes its buffered
                        // XML into stringWriter before ToString reads it.
                        using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                        {
                            smsAccount.SerializeObject(xmlWriter);
                        }
                        EncryptionClass encryptionClass = new EncryptionClass();
                        var decryptedString = stringWriter.ToString();
                        var encryptedString = encryptionClass.EncryptString(decryptedString);
                        File.WriteAllText(filename, encryptedString);
                    }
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Fills the Parameters box with the default parameter text of the selected provider's
        /// gateway; Unknown or any other value leaves the text as it is. Skipped while
        /// LoadCurrentSmsAccount is filling the fields.
        /// </summary>
        private void ComboBoxInterface_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (blockSelectedIndexChanged) return;

                ProviderType type = ProviderType.Unknown;
                if (comboBoxInterface.SelectedItem != null)
                {
                    try
                    {
                        type = (ProviderType)comboBoxInterface.SelectedItem;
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

                        MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }

                switch (type)
                {
                    case ProviderType.CM:
                        {
                            textBoxParameters.Text = CMGateway.DefaultParameters;
                            break;
                        }

                    case ProviderType.CSoft:
                        {
                            textBoxParameters.Text = CSoftGateway.DefaultParameters;
                            break;
                        }

                    case ProviderType.Mollie:
                        {
                            textBoxParameters.Text = MollieGateway.DefaultParameters;
                            break;
                        }
                    case ProviderType.MessageBird:
                        {
                            textBoxParameters.Text = MessageBirdGateway.DefaultParameters;
                            break;
                        }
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

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// components owns errorProvider1, so disposing it here releases the error provider along
        /// with the control.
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
        /// Builds a three-column, ten-row table: labels sit in column 0 and inputs span columns 1
        /// and 2. Rows 0 to 7 are fixed at 27 pixels, row 8 holds the multiline parameters box and
        /// takes the remaining height, and row 9 holds the two buttons at 35 pixels. Row 1 is the
        /// alias row that IsAliasVisible collapses.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SmsAccountInfoConfigControl));
            tableLayoutPanelGeneral = new TableLayoutPanel();
            numericTextBoxAlias = new NumericTextBox();
            labelAlias = new Label();
            textBoxFrom = new TextBox();
            textBoxPassword = new TextBox();
            textBoxMaxNumberOfSms = new NumericTextBox();
            labelFrom = new Label();
            labelMaxNumberOfSms = new Label();
            labelPassword = new Label();
            textBoxUserName = new TextBox();
            labelUsername = new Label();
            labelInterface = new Label();
            labelParameters = new Label();
            textBoxParameters = new TextBox();
            lblName = new Label();
            btnCancel = new Button();
            btnEditSave = new Button();
            textBoxName = new TextBox();
            comboBoxInterface = new ComboBox();
            labelDomain = new Label();
            comboBoxDomain = new ComboBox();
            errorProvider1 = new ErrorProvider(components);
            tableLayoutPanelGeneral.SuspendLayout();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanelGeneral
            // 
            tableLayoutPanelGeneral.ColumnCount = 3;
            tableLayoutPanelGeneral.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120f));
            tableLayoutPanelGeneral.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120f));
            tableLayoutPanelGeneral.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanelGeneral.Controls.Add(numericTextBoxAlias, 1, 1);
            tableLayoutPanelGeneral.Controls.Add(labelAlias, 0, 1);
            tableLayoutPanelGeneral.Controls.Add(textBoxFrom, 1, 7);
            tableLayoutPanelGeneral.Controls.Add(textBoxPassword, 1, 5);
            tableLayoutPanelGeneral.Controls.Add(textBoxMaxNumberOfSms, 1, 6);
            tableLayoutPanelGeneral.Controls.Add(labelFrom, 0, 7);
            tableLayoutPanelGeneral.Controls.Add(labelMaxNumberOfSms, 0, 6);
            tableLayoutPanelGeneral.Controls.Add(labelPassword, 0, 5);
            tableLayoutPanelGeneral.Controls.Add(textBoxUserName, 1, 4);
            tableLayoutPanelGeneral.Controls.Add(labelUsername, 0, 4);
            tableLayoutPanelGeneral.Controls.Add(labelInterface, 0, 3);
            tableLayoutPanelGeneral.Controls.Add(labelParameters, 0, 8);
            tableLayoutPanelGeneral.Controls.Add(textBoxParameters, 1, 8);
            tableLayoutPanelGeneral.Controls.Add(lblName, 0, 0);
            tableLayoutPanelGeneral.Controls.Add(btnCancel, 1, 9);
            tableLayoutPanelGeneral.Controls.Add(btnEditSave, 0, 9);
            tableLayoutPanelGeneral.Controls.Add(textBoxName, 1, 0);
            tableLayoutPanelGeneral.Controls.Add(comboBoxInterface, 1, 3);
            tableLayoutPanelGeneral.Controls.Add(labelDomain, 0, 2);
            tableLayoutPanelGeneral.Controls.Add(comboBoxDomain, 1, 2);
            tableLayoutPanelGeneral.Dock = DockStyle.Fill;
            tableLayoutPanelGeneral.Location = new Point(0, 0);
            tableLayoutPanelGeneral.Name = "tableLayoutPanelGeneral";
            tableLayoutPanelGeneral.RowCount = 10;
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 27f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanelGeneral.RowStyles.Add(new RowStyle(SizeType.Absolute, 35f));
            tableLayoutPanelGeneral.Size = new Size(401, 455);
            tableLayoutPanelGeneral.TabIndex = 8;
            // 
            // numericTextBoxAlias
            // 
            numericTextBoxAlias.AllowDecimalSeparator = false;
            numericTextBoxAlias.AllowGroupSeparator = false;
            numericTextBoxAlias.AllowNegativeSign = false;
            numericTextBoxAlias.AllowSpace = false;
            tableLayoutPanelGeneral.SetColumnSpan(numericTextBoxAlias, 2);
            numericTextBoxAlias.Dock = DockStyle.Fill;
            numericTextBoxAlias.IntValue = 0;
            numericTextBoxAlias.Location = new Point(123, 30);
            numericTextBoxAlias.Name = "numericTextBoxAlias";
            numericTextBoxAlias.NullableIntValue = null;
            numericTextBoxAlias.Size = new Size(275, 20);
            numericTextBoxAlias.TabIndex = 5;
            numericTextBoxAlias.UseNullableValues = true;
            // 
            // labelAlias
            // 
            labelAlias.AutoSize = true;
            labelAlias.Dock = DockStyle.Fill;
            labelAlias.Location = new Point(3, 32);
            labelAlias.Margin = new Padding(3, 5, 3, 5);
            labelAlias.Name = "labelAlias";
            labelAlias.Size = new Size(114, 17);
            labelAlias.TabIndex = 4;
            labelAlias.Text = "Alias";
            labelAlias.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxFrom
            // 
            tableLayoutPanelGeneral.SetColumnSpan(textBoxFrom, 2);
            textBoxFrom.Dock = DockStyle.Fill;
            textBoxFrom.Location = new Point(123, 192);
            textBoxFrom.MaxLength = 11;
            textBoxFrom.Name = "textBoxFrom";
            textBoxFrom.Size = new Size(275, 20);
            textBoxFrom.TabIndex = 17;
            // 
            // textBoxPassword
            // 
            tableLayoutPanelGeneral.SetColumnSpan(textBoxPassword, 2);
            textBoxPassword.Dock = DockStyle.Fill;
            textBoxPassword.Location = new Point(123, 138);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.PasswordChar = '*';
            textBoxPassword.Size = new Size(275, 20);
            textBoxPassword.TabIndex = 13;
            // 
            // textBoxMaxNumberOfSms
            // 
            textBoxMaxNumberOfSms.AllowDecimalSeparator = false;
            textBoxMaxNumberOfSms.AllowGroupSeparator = false;
            textBoxMaxNumberOfSms.AllowNegativeSign = false;
            textBoxMaxNumberOfSms.AllowSpace = false;
            tableLayoutPanelGeneral.SetColumnSpan(textBoxMaxNumberOfSms, 2);
            textBoxMaxNumberOfSms.Dock = DockStyle.Fill;
            textBoxMaxNumberOfSms.IntValue = 0;
            textBoxMaxNumberOfSms.Location = new Point(123, 165);
            textBoxMaxNumberOfSms.Name = "textBoxMaxNumberOfSms";
            textBoxMaxNumberOfSms.NullableIntValue = null;
            textBoxMaxNumberOfSms.Size = new Size(275, 20);
            textBoxMaxNumberOfSms.TabIndex = 15;
            textBoxMaxNumberOfSms.UseNullableValues = false;
            // 
            // labelFrom
            // 
            labelFrom.AutoSize = true;
            labelFrom.Dock = DockStyle.Fill;
            labelFrom.Location = new Point(3, 194);
            labelFrom.Margin = new Padding(3, 5, 3, 5);
            labelFrom.Name = "labelFrom";
            labelFrom.Size = new Size(114, 17);
            labelFrom.TabIndex = 16;
            labelFrom.Text = "From";
            labelFrom.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelMaxNumberOfSms
            // 
            labelMaxNumberOfSms.AutoSize = true;
            labelMaxNumberOfSms.Dock = DockStyle.Fill;
            labelMaxNumberOfSms.Location = new Point(3, 167);
            labelMaxNumberOfSms.Margin = new Padding(3, 5, 3, 5);
            labelMaxNumberOfSms.Name = "labelMaxNumberOfSms";
            labelMaxNumberOfSms.Size = new Size(114, 17);
            labelMaxNumberOfSms.TabIndex = 14;
            labelMaxNumberOfSms.Text = "Max. Number Of Sms";
            labelMaxNumberOfSms.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.Dock = DockStyle.Fill;
            labelPassword.Location = new Point(3, 140);
            labelPassword.Margin = new Padding(3, 5, 3, 5);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new Size(114, 17);
            labelPassword.TabIndex = 12;
            labelPassword.Text = "Password";
            labelPassword.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxUserName
            // 
            tableLayoutPanelGeneral.SetColumnSpan(textBoxUserName, 2);
            textBoxUserName.Dock = DockStyle.Fill;
            textBoxUserName.Location = new Point(123, 111);
            textBoxUserName.Name = "textBoxUserName";
            textBoxUserName.Size = new Size(275, 20);
            textBoxUserName.TabIndex = 11;
            // 
            // labelUsername
            // 
            labelUsername.AutoSize = true;
            labelUsername.Dock = DockStyle.Fill;
            labelUsername.Location = new Point(3, 113);
            labelUsername.Margin = new Padding(3, 5, 3, 5);
            labelUsername.Name = "labelUsername";
            labelUsername.Size = new Size(114, 17);
            labelUsername.TabIndex = 10;
            labelUsername.Text = "Username";
            labelUsername.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelInterface
            // 
            labelInterface.AutoSize = true;
            labelInterface.Dock = DockStyle.Fill;
            labelInterface.Location = new Point(3, 86);
            labelInterface.Margin = new Padding(3, 5, 3, 5);
            labelInterface.Name = "labelInterface";
            labelInterface.Size = new Size(114, 17);
            labelInterface.TabIndex = 8;
            labelInterface.Text = "Interface";
            labelInterface.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelParameters
            // 
            labelParameters.AutoSize = true;
            labelParameters.Dock = DockStyle.Fill;
            labelParameters.Location = new Point(3, 221);
            labelParameters.Margin = new Padding(3, 5, 3, 5);
            labelParameters.Name = "labelParameters";
            labelParameters.Size = new Size(114, 194);
            labelParameters.TabIndex = 18;
            labelParameters.Text = "Parameters";
            // 
            // textBoxParameters
            // 
            tableLayoutPanelGeneral.SetColumnSpan(textBoxParameters, 2);
            textBoxParameters.Dock = DockStyle.Fill;
            textBoxParameters.Location = new Point(123, 219);
            textBoxParameters.Multiline = true;
            textBoxParameters.Name = "textBoxParameters";
            textBoxParameters.Size = new Size(275, 198);
            textBoxParameters.TabIndex = 19;
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Dock = DockStyle.Fill;
            lblName.Location = new Point(3, 5);
            lblName.Margin = new Padding(3, 5, 3, 5);
            lblName.Name = "lblName";
            lblName.Size = new Size(114, 17);
            lblName.TabIndex = 2;
            lblName.Text = "Name";
            lblName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            btnCancel.Dock = DockStyle.Fill;
            btnCancel.Location = new Point(123, 423);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(114, 29);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += ButtonCancel_Click;
            // 
            // btnEditSave
            // 
            btnEditSave.Dock = DockStyle.Fill;
            btnEditSave.Location = new Point(3, 423);
            btnEditSave.Name = "btnEditSave";
            btnEditSave.Size = new Size(114, 29);
            btnEditSave.TabIndex = 0;
            btnEditSave.Text = "Edit";
            btnEditSave.UseVisualStyleBackColor = true;
            btnEditSave.Click += ButtonEdit_Click;
            // 
            // textBoxName
            // 
            tableLayoutPanelGeneral.SetColumnSpan(textBoxName, 2);
            textBoxName.Dock = DockStyle.Fill;
            textBoxName.Location = new Point(123, 3);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new Size(275, 20);
            textBoxName.TabIndex = 3;
            // 
            // comboBoxInterface
            // 
            tableLayoutPanelGeneral.SetColumnSpan(comboBoxInterface, 2);
            comboBoxInterface.Dock = DockStyle.Fill;
            comboBoxInterface.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxInterface.FormattingEnabled = true;
            comboBoxInterface.Location = new Point(123, 84);
            comboBoxInterface.Name = "comboBoxInterface";
            comboBoxInterface.Size = new Size(275, 21);
            comboBoxInterface.TabIndex = 9;
            comboBoxInterface.SelectedIndexChanged += ComboBoxInterface_SelectedIndexChanged;
            // 
            // labelDomain
            // 
            labelDomain.AutoSize = true;
            labelDomain.Dock = DockStyle.Fill;
            labelDomain.Location = new Point(3, 59);
            labelDomain.Margin = new Padding(3, 5, 3, 5);
            labelDomain.Name = "labelDomain";
            labelDomain.Size = new Size(114, 17);
            labelDomain.TabIndex = 6;
            labelDomain.Text = "Domain";
            labelDomain.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxDomain
            // 
            tableLayoutPanelGeneral.SetColumnSpan(comboBoxDomain, 2);
            comboBoxDomain.Dock = DockStyle.Fill;
            comboBoxDomain.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDomain.FormattingEnabled = true;
            comboBoxDomain.Location = new Point(123, 57);
            comboBoxDomain.Name = "comboBoxDomain";
            comboBoxDomain.Size = new Size(275, 21);
            comboBoxDomain.TabIndex = 7;
            // 
            // errorProvider1
            // 
            errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider1.ContainerControl = this;
            errorProvider1.Icon = (Icon)resources.GetObject("errorProvider1.Icon");
            errorProvider1.RightToLeft = true;
            // 
            // SmsAccountInfoConfigControl
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelGeneral);
            Name = "SmsAccountInfoConfigControl";
            Size = new Size(401, 455);
            tableLayoutPanelGeneral.ResumeLayout(false);
            tableLayoutPanelGeneral.PerformLayout();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
        }
    }
}
