/*
 * Loads the application's configuration through the facade, lets the user edit its email section
 * in a modal dialog, and writes the whole configuration back when something changed. On Load, the
 * fetch runs on a thread-pool thread. The email section is cloned into a working copy, or a new
 * instance is used if it is absent, and the controls are filled after marshalling back to the UI
 * thread. Each field's Validating handler checks the input and writes accepted values into the
 * working copy only. OK compares that copy with the loaded one, and FormClosing saves on another
 * pool thread only when the result is OK.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Windows.Forms;
using System.Threading;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public class EmailSettingsForm : Form
    {
        /// <summary>
        /// Source of the configuration in LoadSettings and target of the save in SaveChanges.
        /// </summary>
        private readonly IFacade facade;
        /// <summary>
        /// Full configuration fetched in LoadSettings; only its EmailConfigSettings is replaced
        /// before the whole object is written back.
        /// </summary>
        private ConfigurationSettings configurationSettings;
        /// <summary>
        /// Email section exactly as loaded, possibly null; it is never edited and serves only as
        /// the baseline for change detection in ButtonOk_Click.
        /// </summary>
        private EmailConfigSettings oldEmailConfigSettings;
        /// <summary>
        /// Working copy that the validators write into; it stays null until LoadSettings has run,
        /// which the validators and the OK handler check for.
        /// </summary>
        private EmailConfigSettings emailConfigSettings;
        /// <summary>
        /// Built once so PopulateControls can re-invoke itself on the UI thread when called from
        /// the worker.
        /// </summary>
        private readonly SimpleDelegate populateControlsDelegate;

        public EmailSettingsForm(IFacade facade)
        {
            this.facade = facade;
            populateControlsDelegate = new SimpleDelegate(PopulateControls);
            InitializeComponent();
        }

        /// <summary>
        /// The catch here only covers a failure to queue the work item; exceptions thrown inside
        /// LoadSettings are handled there.
        /// </summary>
        private void EmailSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadSettings));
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
                MessageBox.Show(message, "Error retrieving email configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread so the facade call does not block the UI; a null
        /// configuration is turned into an exception so it takes the same report-and-close path as
        /// any other failure.
        /// </summary>
        private void LoadSettings(object state)
        {
            try
            {
                configurationSettings = facade.GetConfigurationSettings(ConfigurationType.All);
                if (configurationSettings == null)
                {
                    throw new Exception("The Application was unable to retrieve configuration settings");
                }

                oldEmailConfigSettings = configurationSettings.EmailConfigSettings;
                // Cloning keeps the loaded values intact for the comparison on OK; with no stored
                // email section a default instance is edited and OK always counts as a change.
                emailConfigSettings = oldEmailConfigSettings == null ? new EmailConfigSettings() : oldEmailConfigSettings.Clone();

                // Called from the worker thread; PopulateControls marshals itself to the UI
                // thread.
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
                // The message box is shown from the worker thread; the private Close then marshals
                // the close to the UI thread.
                MessageBox.Show(message, "Error retrieving email configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private void PopulateControls()
        {
            // True when called from LoadSettings's worker; Invoke blocks until the UI thread has
            // run this method again, where the check is false and the controls are written.
            if (InvokeRequired)
            {
                Invoke(populateControlsDelegate);
                return;
            }
            numericTextBoxInitialSleepTime.Text = emailConfigSettings.InitialSleepTime.ToString();
            numericTextBoxMaxSleepTime.Text = emailConfigSettings.MaxSleepTime.ToString();
            numericTextBoxMaxNTries.Text = emailConfigSettings.MaxNumOfTries.ToString();
            numericTextBoxMaxNSmtpExceptions.Text = emailConfigSettings.MaxNumOfSmtpExceptions.ToString();
            numericTextBoxMaxNRecipients.Text = emailConfigSettings.MaxNumOfRecipients.ToString();
            numericTextBoxMaxNRecipientsInQueue.Text = emailConfigSettings.MaxNumOfRecipientsInQueue.ToString();
            textBoxDefaultAlertTemplatePath.Text = emailConfigSettings.DefaultAlertTemplatePath;
            textBoxDefaultEmailTemplatePath.Text = emailConfigSettings.DefaultEmailTemplatePath;
            textBoxDefaultNewsletterTemplatePath.Text = emailConfigSettings.DefaultNewsletterTemplatePath;
        }

        /// <summary>
        /// Shared by the six numeric boxes. The text must be non-empty, parse with int.TryParse and
        /// be above zero: "0" parses but fails with the greater-than-0 message, "abc" gets the
        /// valid-number message. A rejected value leaves the working copy unchanged, and e.Cancel
        /// keeps focus in the box.
        /// </summary>
        private void NumericTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Cylerio.Controls.NumericTextBox numericTextBox = sender as Cylerio.Controls.NumericTextBox;
            // Before loading finishes there is nothing to write into, so validation is skipped and
            // focus moves freely.
            if (numericTextBox == null || emailConfigSettings == null)
            {
                return;
            }
            int parsedValue = 0;
            bool hasText = !string.IsNullOrEmpty(numericTextBox.Text);
            bool isValidNumber = hasText && int.TryParse(numericTextBox.Text, out parsedValue);
            bool isValid = hasText && isValidNumber && parsedValue > 0;

            // The empty message for valid input clears the field's error icon.
            string errorMessage =
                !hasText ? "Field must contain a must contain a value" :
                !isValidNumber ? "Field must contain a valid number" :
                !isValid ? "Input value must be greater then 0" :
                "";

            string name = numericTextBox.Name;

            // Matches on the control Name set in InitializeComponent; a box whose name matches no
            // case gets no icon and no write, but e.Cancel is still applied.
            switch (name)
            {
                case "numericTextBoxInitialSleepTime":
                    errorProvider1.SetError(numericTextBoxInitialSleepTime, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.InitialSleepTime = parsedValue;
                    }
                    break;
                case "numericTextBoxMaxSleepTime":
                    errorProvider1.SetError(numericTextBoxMaxSleepTime, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.MaxSleepTime = parsedValue;
                    }
                    break;
                case "numericTextBoxMaxNTries":
                    errorProvider1.SetError(numericTextBoxMaxNTries, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.MaxNumOfTries = parsedValue;
                    }
                    break;
                case "numericTextBoxMaxNSmtpExceptions":
                    errorProvider1.SetError(numericTextBoxMaxNSmtpExceptions, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.MaxNumOfSmtpExceptions = parsedValue;
                    }
                    break;
                case "numericTextBoxMaxNRecipients":
                    errorProvider1.SetError(numericTextBoxMaxNRecipients, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.MaxNumOfRecipients = parsedValue;
                    }
                    break;
                case "numericTextBoxMaxNRecipientsInQueue":
                    errorProvider1.SetError(numericTextBoxMaxNRecipientsInQueue, errorMessage);
                    if (isValid)
                    {
                        emailConfigSettings.MaxNumOfRecipientsInQueue = parsedValue;
                    }
                    break;
            }
            // Setting Cancel keeps focus in the box and makes ValidateChildren in ButtonOk_Click
            // return false.
            e.Cancel = !isValid;
        }

        /// <summary>
        /// Same pattern for the three path boxes, but the only check is that the text is not empty;
        /// whitespace passes and the text is stored as typed.
        /// </summary>
        private void TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null || emailConfigSettings == null)
            {
                return;
            }
            bool hasText = !string.IsNullOrEmpty(textBox.Text);
            string parsedValue = hasText ? textBox.Text : string.Empty;
            string errorMessage = hasText ? "" : "Field must contain a must contain a value";
            string name = textBox.Name;

            switch (name)
            {
                case "textBoxDefaultAlertTemplatePath":
                    errorProvider1.SetError(textBoxDefaultAlertTemplatePath, errorMessage);
                    if (hasText)
                    {
                        emailConfigSettings.DefaultAlertTemplatePath = parsedValue;
                    }
                    break;
                case "textBoxDefaultEmailTemplatePath":
                    errorProvider1.SetError(textBoxDefaultEmailTemplatePath, errorMessage);
                    if (hasText)
                    {
                        emailConfigSettings.DefaultEmailTemplatePath = parsedValue;
                    }
                    break;
                case "textBoxDefaultNewsletterTemplatePath":
                    errorProvider1.SetError(textBoxDefaultNewsletterTemplatePath, errorMessage);
                    if (hasText)
                    {
                        emailConfigSettings.DefaultNewsletterTemplatePath = parsedValue;
                    }
                    break;
            }
            e.Cancel = !hasText;
        }

        /// <summary>
        /// Shared Validated handler for all nine boxes; clears the error icon once validation has
        /// passed, and ignores senders that are not TextBox.
        /// </summary>
        private void TextBox_Validated(object sender, EventArgs e)
        {
            TextBox input = sender as TextBox;
            if (input == null)
            {
                return;
            }
            errorProvider1.SetError(input, "");
        }

        /// <summary>
        /// ValidateChildren raises Validating on every field, including ones never focused. Setting
        /// DialogResult to None overrides the button's own OK result and keeps the dialog open.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if (emailConfigSettings == null || !ValidateChildren())
            {
                DialogResult = DialogResult.None;
                return;
            }

            // A missing original, or any difference among the nine fields, counts as a change;
            // string fields compare by value. For example, if only MaxSleepTime went from 30 to
            // 60, hasChanges is true.
            bool hasChanges = oldEmailConfigSettings == null || (
                oldEmailConfigSettings.InitialSleepTime != emailConfigSettings.InitialSleepTime ||
                oldEmailConfigSettings.MaxSleepTime != emailConfigSettings.MaxSleepTime ||
                oldEmailConfigSettings.MaxNumOfTries != emailConfigSettings.MaxNumOfTries ||
                oldEmailConfigSettings.MaxNumOfSmtpExceptions != emailConfigSettings.MaxNumOfSmtpExceptions ||
                oldEmailConfigSettings.MaxNumOfRecipients != emailConfigSettings.MaxNumOfRecipients ||
                oldEmailConfigSettings.MaxNumOfRecipientsInQueue != emailConfigSettings.MaxNumOfRecipientsInQueue ||
                oldEmailConfigSettings.DefaultAlertTemplatePath != emailConfigSettings.DefaultAlertTemplatePath ||
                oldEmailConfigSettings.DefaultEmailTemplatePath != emailConfigSettings.DefaultEmailTemplatePath ||
                oldEmailConfigSettings.DefaultNewsletterTemplatePath != emailConfigSettings.DefaultNewsletterTemplatePath
            );

            // An unchanged edit closes as Cancel, so FormClosing skips the save.
            DialogResult = hasChanges ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs on every close, including Cancel, Escape and the close after a load failure; only
        /// an OK result leads to a save.
        /// </summary>
        private void EmailSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Attached on the UI thread before queuing so the worker saves the edited section.
                configurationSettings.EmailConfigSettings = emailConfigSettings;
                // The form closes without waiting for the save, so a failure is reported after the
                // dialog is gone.
                ThreadPool.QueueUserWorkItem(new WaitCallback(SaveChanges));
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
        }

        /// <summary>
        /// Runs on a pool thread; errors are logged and shown, not passed back to the code that
        /// opened the dialog.
        /// </summary>
        private void SaveChanges(object state)
        {
            try
            {
                facade.UpdateConfigurationSettings(configurationSettings);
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
                MessageBox.Show(message, "Error updating configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lets the worker thread in LoadSettings close the form by marshalling base.Close to the
        /// UI thread; on the UI thread it calls base.Close directly.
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposing the container also disposes errorProvider1, which was created with it.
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
        /// Lays out nine label and box pairs in a two-column table with 30-pixel rows and wires up
        /// the Validating, Validated, Load and FormClosing handlers. panelButtons and buttonCancel
        /// have CausesValidation false so Cancel closes without running the validators, and
        /// AcceptButton and CancelButton map Enter and Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxDefaultNewsletterTemplatePath = new System.Windows.Forms.TextBox();
            this.labelDefaultNewsletterTemplatePath = new System.Windows.Forms.Label();
            this.textBoxDefaultEmailTemplatePath = new System.Windows.Forms.TextBox();
            this.labelDefaultEmailTemplatePath = new System.Windows.Forms.Label();
            this.textBoxDefaultAlertTemplatePath = new System.Windows.Forms.TextBox();
            this.labelDefaultAlertTemplatePath = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNRecipientsInQueue = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNRecipientsInQueue = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNRecipients = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNRecipients = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNSmtpExceptions = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNSmtpExceptions = new System.Windows.Forms.Label();
            this.numericTextBoxMaxNTries = new Cylerio.Controls.NumericTextBox();
            this.labelMaxNTries = new System.Windows.Forms.Label();
            this.numericTextBoxMaxSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelMaxSleepTime = new System.Windows.Forms.Label();
            this.numericTextBoxInitialSleepTime = new Cylerio.Controls.NumericTextBox();
            this.labelInitialSleepTime = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panelButtons.SuspendLayout();
            this.tableLayoutPanelSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.CausesValidation = false;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 270);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(374, 44);
            this.panelButtons.TabIndex = 10;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(289, 10);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 10, 10, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 24);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(208, 10);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // tableLayoutPanelSettings
            // 
            this.tableLayoutPanelSettings.ColumnCount = 2;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxDefaultNewsletterTemplatePath, 1, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.labelDefaultNewsletterTemplatePath, 0, 8);
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxDefaultEmailTemplatePath, 1, 7);
            this.tableLayoutPanelSettings.Controls.Add(this.labelDefaultEmailTemplatePath, 0, 7);
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxDefaultAlertTemplatePath, 1, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.labelDefaultAlertTemplatePath, 0, 6);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNRecipientsInQueue, 1, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNRecipientsInQueue, 0, 5);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNRecipients, 1, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNRecipients, 0, 4);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNSmtpExceptions, 1, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNSmtpExceptions, 0, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxNTries, 1, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxNTries, 0, 2);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxMaxSleepTime, 1, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelMaxSleepTime, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.numericTextBoxInitialSleepTime, 1, 0);
            this.tableLayoutPanelSettings.Controls.Add(this.labelInitialSleepTime, 0, 0);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 9;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(374, 270);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // textBoxDefaultNewsletterTemplatePath
            // 
            this.textBoxDefaultNewsletterTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDefaultNewsletterTemplatePath.Location = new System.Drawing.Point(190, 245);
            this.textBoxDefaultNewsletterTemplatePath.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.textBoxDefaultNewsletterTemplatePath.Name = "textBoxDefaultNewsletterTemplatePath";
            this.textBoxDefaultNewsletterTemplatePath.Size = new System.Drawing.Size(181, 20);
            this.textBoxDefaultNewsletterTemplatePath.TabIndex = 9;
            this.textBoxDefaultNewsletterTemplatePath.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxDefaultNewsletterTemplatePath.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelDefaultNewsletterTemplatePath
            // 
            this.labelDefaultNewsletterTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDefaultNewsletterTemplatePath.Location = new System.Drawing.Point(3, 240);
            this.labelDefaultNewsletterTemplatePath.Name = "labelDefaultNewsletterTemplatePath";
            this.labelDefaultNewsletterTemplatePath.Size = new System.Drawing.Size(181, 30);
            this.labelDefaultNewsletterTemplatePath.TabIndex = 0;
            this.labelDefaultNewsletterTemplatePath.Text = "Default Newsletter Template Path";
            this.labelDefaultNewsletterTemplatePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxDefaultEmailTemplatePath
            // 
            this.textBoxDefaultEmailTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDefaultEmailTemplatePath.Location = new System.Drawing.Point(190, 215);
            this.textBoxDefaultEmailTemplatePath.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.textBoxDefaultEmailTemplatePath.Name = "textBoxDefaultEmailTemplatePath";
            this.textBoxDefaultEmailTemplatePath.Size = new System.Drawing.Size(181, 20);
            this.textBoxDefaultEmailTemplatePath.TabIndex = 8;
            this.textBoxDefaultEmailTemplatePath.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxDefaultEmailTemplatePath.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelDefaultEmailTemplatePath
            // 
            this.labelDefaultEmailTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDefaultEmailTemplatePath.Location = new System.Drawing.Point(3, 210);
            this.labelDefaultEmailTemplatePath.Name = "labelDefaultEmailTemplatePath";
            this.labelDefaultEmailTemplatePath.Size = new System.Drawing.Size(181, 30);
            this.labelDefaultEmailTemplatePath.TabIndex = 0;
            this.labelDefaultEmailTemplatePath.Text = "Default Email Template Path";
            this.labelDefaultEmailTemplatePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxDefaultAlertTemplatePath
            // 
            this.textBoxDefaultAlertTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDefaultAlertTemplatePath.Location = new System.Drawing.Point(190, 185);
            this.textBoxDefaultAlertTemplatePath.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.textBoxDefaultAlertTemplatePath.Name = "textBoxDefaultAlertTemplatePath";
            this.textBoxDefaultAlertTemplatePath.Size = new System.Drawing.Size(181, 20);
            this.textBoxDefaultAlertTemplatePath.TabIndex = 7;
            this.textBoxDefaultAlertTemplatePath.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            this.textBoxDefaultAlertTemplatePath.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelDefaultAlertTemplatePath
            // 
            this.labelDefaultAlertTemplatePath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDefaultAlertTemplatePath.Location = new System.Drawing.Point(3, 180);
            this.labelDefaultAlertTemplatePath.Name = "labelDefaultAlertTemplatePath";
            this.labelDefaultAlertTemplatePath.Size = new System.Drawing.Size(181, 30);
            this.labelDefaultAlertTemplatePath.TabIndex = 0;
            this.labelDefaultAlertTemplatePath.Text = "Default Alert Template Path";
            this.labelDefaultAlertTemplatePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNRecipientsInQueue
            // 
            this.numericTextBoxMaxNRecipientsInQueue.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNRecipientsInQueue.AllowGroupSeparator = false;
            this.numericTextBoxMaxNRecipientsInQueue.AllowNegativeSign = false;
            this.numericTextBoxMaxNRecipientsInQueue.AllowSpace = false;
            this.numericTextBoxMaxNRecipientsInQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNRecipientsInQueue.IntValue = 0;
            this.numericTextBoxMaxNRecipientsInQueue.Location = new System.Drawing.Point(190, 155);
            this.numericTextBoxMaxNRecipientsInQueue.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNRecipientsInQueue.Name = "numericTextBoxMaxNRecipientsInQueue";
            this.numericTextBoxMaxNRecipientsInQueue.NullableIntValue = null;
            this.numericTextBoxMaxNRecipientsInQueue.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNRecipientsInQueue.TabIndex = 6;
            this.numericTextBoxMaxNRecipientsInQueue.UseNullableValues = false;
            this.numericTextBoxMaxNRecipientsInQueue.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNRecipientsInQueue.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMaxNRecipientsInQueue
            // 
            this.labelMaxNRecipientsInQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNRecipientsInQueue.Location = new System.Drawing.Point(3, 150);
            this.labelMaxNRecipientsInQueue.Name = "labelMaxNRecipientsInQueue";
            this.labelMaxNRecipientsInQueue.Size = new System.Drawing.Size(181, 30);
            this.labelMaxNRecipientsInQueue.TabIndex = 0;
            this.labelMaxNRecipientsInQueue.Text = "Max Number of Recipients In Queue";
            this.labelMaxNRecipientsInQueue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNRecipients
            // 
            this.numericTextBoxMaxNRecipients.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNRecipients.AllowGroupSeparator = false;
            this.numericTextBoxMaxNRecipients.AllowNegativeSign = false;
            this.numericTextBoxMaxNRecipients.AllowSpace = false;
            this.numericTextBoxMaxNRecipients.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNRecipients.IntValue = 0;
            this.numericTextBoxMaxNRecipients.Location = new System.Drawing.Point(190, 125);
            this.numericTextBoxMaxNRecipients.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNRecipients.Name = "numericTextBoxMaxNRecipients";
            this.numericTextBoxMaxNRecipients.NullableIntValue = null;
            this.numericTextBoxMaxNRecipients.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNRecipients.TabIndex = 5;
            this.numericTextBoxMaxNRecipients.UseNullableValues = false;
            this.numericTextBoxMaxNRecipients.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNRecipients.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMaxNRecipients
            // 
            this.labelMaxNRecipients.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNRecipients.Location = new System.Drawing.Point(3, 120);
            this.labelMaxNRecipients.Name = "labelMaxNRecipients";
            this.labelMaxNRecipients.Size = new System.Drawing.Size(181, 30);
            this.labelMaxNRecipients.TabIndex = 0;
            this.labelMaxNRecipients.Text = "Max Number of Recipients";
            this.labelMaxNRecipients.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNSmtpExceptions
            // 
            this.numericTextBoxMaxNSmtpExceptions.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNSmtpExceptions.AllowGroupSeparator = false;
            this.numericTextBoxMaxNSmtpExceptions.AllowNegativeSign = false;
            this.numericTextBoxMaxNSmtpExceptions.AllowSpace = false;
            this.numericTextBoxMaxNSmtpExceptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNSmtpExceptions.IntValue = 0;
            this.numericTextBoxMaxNSmtpExceptions.Location = new System.Drawing.Point(190, 95);
            this.numericTextBoxMaxNSmtpExceptions.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNSmtpExceptions.Name = "numericTextBoxMaxNSmtpExceptions";
            this.numericTextBoxMaxNSmtpExceptions.NullableIntValue = null;
            this.numericTextBoxMaxNSmtpExceptions.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNSmtpExceptions.TabIndex = 4;
            this.numericTextBoxMaxNSmtpExceptions.UseNullableValues = false;
            this.numericTextBoxMaxNSmtpExceptions.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNSmtpExceptions.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMaxNSmtpExceptions
            // 
            this.labelMaxNSmtpExceptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNSmtpExceptions.Location = new System.Drawing.Point(3, 90);
            this.labelMaxNSmtpExceptions.Name = "labelMaxNSmtpExceptions";
            this.labelMaxNSmtpExceptions.Size = new System.Drawing.Size(181, 30);
            this.labelMaxNSmtpExceptions.TabIndex = 0;
            this.labelMaxNSmtpExceptions.Text = "Max Number of Smtp Exceptions";
            this.labelMaxNSmtpExceptions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxNTries
            // 
            this.numericTextBoxMaxNTries.AllowDecimalSeparator = false;
            this.numericTextBoxMaxNTries.AllowGroupSeparator = false;
            this.numericTextBoxMaxNTries.AllowNegativeSign = false;
            this.numericTextBoxMaxNTries.AllowSpace = false;
            this.numericTextBoxMaxNTries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxNTries.IntValue = 0;
            this.numericTextBoxMaxNTries.Location = new System.Drawing.Point(190, 65);
            this.numericTextBoxMaxNTries.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxNTries.Name = "numericTextBoxMaxNTries";
            this.numericTextBoxMaxNTries.NullableIntValue = null;
            this.numericTextBoxMaxNTries.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxNTries.TabIndex = 3;
            this.numericTextBoxMaxNTries.UseNullableValues = false;
            this.numericTextBoxMaxNTries.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxNTries.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMaxNTries
            // 
            this.labelMaxNTries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxNTries.Location = new System.Drawing.Point(3, 60);
            this.labelMaxNTries.Name = "labelMaxNTries";
            this.labelMaxNTries.Size = new System.Drawing.Size(181, 30);
            this.labelMaxNTries.TabIndex = 0;
            this.labelMaxNTries.Text = "Max Number of Tries";
            this.labelMaxNTries.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxMaxSleepTime
            // 
            this.numericTextBoxMaxSleepTime.AllowDecimalSeparator = false;
            this.numericTextBoxMaxSleepTime.AllowGroupSeparator = false;
            this.numericTextBoxMaxSleepTime.AllowNegativeSign = false;
            this.numericTextBoxMaxSleepTime.AllowSpace = false;
            this.numericTextBoxMaxSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxMaxSleepTime.IntValue = 0;
            this.numericTextBoxMaxSleepTime.Location = new System.Drawing.Point(190, 35);
            this.numericTextBoxMaxSleepTime.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxMaxSleepTime.Name = "numericTextBoxMaxSleepTime";
            this.numericTextBoxMaxSleepTime.NullableIntValue = null;
            this.numericTextBoxMaxSleepTime.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxMaxSleepTime.TabIndex = 2;
            this.numericTextBoxMaxSleepTime.UseNullableValues = false;
            this.numericTextBoxMaxSleepTime.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxMaxSleepTime.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelMaxSleepTime
            // 
            this.labelMaxSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMaxSleepTime.Location = new System.Drawing.Point(3, 30);
            this.labelMaxSleepTime.Name = "labelMaxSleepTime";
            this.labelMaxSleepTime.Size = new System.Drawing.Size(181, 30);
            this.labelMaxSleepTime.TabIndex = 0;
            this.labelMaxSleepTime.Text = "Max Sleep Time";
            this.labelMaxSleepTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericTextBoxInitialSleepTime
            // 
            this.numericTextBoxInitialSleepTime.AllowDecimalSeparator = false;
            this.numericTextBoxInitialSleepTime.AllowGroupSeparator = false;
            this.numericTextBoxInitialSleepTime.AllowNegativeSign = false;
            this.numericTextBoxInitialSleepTime.AllowSpace = false;
            this.numericTextBoxInitialSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericTextBoxInitialSleepTime.IntValue = 0;
            this.numericTextBoxInitialSleepTime.Location = new System.Drawing.Point(190, 5);
            this.numericTextBoxInitialSleepTime.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.numericTextBoxInitialSleepTime.Name = "numericTextBoxInitialSleepTime";
            this.numericTextBoxInitialSleepTime.NullableIntValue = null;
            this.numericTextBoxInitialSleepTime.Size = new System.Drawing.Size(181, 20);
            this.numericTextBoxInitialSleepTime.TabIndex = 1;
            this.numericTextBoxInitialSleepTime.UseNullableValues = false;
            this.numericTextBoxInitialSleepTime.Validating += new System.ComponentModel.CancelEventHandler(this.NumericTextBox_Validating);
            this.numericTextBoxInitialSleepTime.Validated += new System.EventHandler(this.TextBox_Validated);
            // 
            // labelInitialSleepTime
            // 
            this.labelInitialSleepTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInitialSleepTime.Location = new System.Drawing.Point(3, 0);
            this.labelInitialSleepTime.Name = "labelInitialSleepTime";
            this.labelInitialSleepTime.Size = new System.Drawing.Size(181, 30);
            this.labelInitialSleepTime.TabIndex = 0;
            this.labelInitialSleepTime.Text = "Initial Sleep Time";
            this.labelInitialSleepTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.RightToLeft = true;
            // 
            // EmailSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(374, 314);
            this.Controls.Add(this.tableLayoutPanelSettings);
            this.Controls.Add(this.panelButtons);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(390, 352);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(390, 352);
            this.Name = "EmailSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Email Settings";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EmailSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.EmailSettingsForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Owns errorProvider1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
        private System.Windows.Forms.Label labelInitialSleepTime;
        private System.Windows.Forms.Label labelMaxSleepTime;
        private System.Windows.Forms.Label labelMaxNTries;
        private System.Windows.Forms.Label labelMaxNSmtpExceptions;
        private System.Windows.Forms.Label labelMaxNRecipients;
        private System.Windows.Forms.Label labelMaxNRecipientsInQueue;
        private System.Windows.Forms.Label labelDefaultAlertTemplatePath;
        private System.Windows.Forms.Label labelDefaultEmailTemplatePath;
        private System.Windows.Forms.Label labelDefaultNewsletterTemplatePath;
        private System.Windows.Forms.TextBox textBoxDefaultNewsletterTemplatePath;
        private System.Windows.Forms.TextBox textBoxDefaultEmailTemplatePath;
        private System.Windows.Forms.TextBox textBoxDefaultAlertTemplatePath;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNRecipientsInQueue;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNRecipients;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNSmtpExceptions;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxNTries;
        private Cylerio.Controls.NumericTextBox numericTextBoxMaxSleepTime;
        private Cylerio.Controls.NumericTextBox numericTextBoxInitialSleepTime;
        /// <summary>
        /// Shows the per-field error icons set by the Validating handlers and cleared in
        /// TextBox_Validated.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
        #endregion
    }
}
