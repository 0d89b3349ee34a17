using System;
using System.Windows.Forms;
using Cylerio.Controls;
using System.Xml.Serialization;
using System.IO;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Controls
{
    public class SocialMediaAppInfoConfigControl : UserControl
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelGeneral = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxFacebookApiSecret = new System.Windows.Forms.TextBox();
            this.textBoxFacebookApiKey = new System.Windows.Forms.TextBox();
            this.labelFacebookApiSecret = new System.Windows.Forms.Label();
            this.labelFacebookApiKey = new System.Windows.Forms.Label();
            this.textBoxTwitterConsumerKey = new System.Windows.Forms.TextBox();
            this.textBoxTwitterConsumerSecret = new System.Windows.Forms.TextBox();
            this.labelTwitterSecretKey = new System.Windows.Forms.Label();
            this.labelTwitterConsumerKey = new System.Windows.Forms.Label();
            this.labelParameters = new System.Windows.Forms.Label();
            this.textBoxUniqueAppName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnEditSave = new System.Windows.Forms.Button();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.tableLayoutPanelGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelGeneral
            // 
            this.tableLayoutPanelGeneral.ColumnCount = 3;
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxFacebookApiSecret, 1, 4);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxFacebookApiKey, 1, 3);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelFacebookApiSecret, 0, 4);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelFacebookApiKey, 0, 3);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxTwitterConsumerKey, 1, 1);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxTwitterConsumerSecret, 1, 2);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelTwitterSecretKey, 0, 2);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelTwitterConsumerKey, 0, 1);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelParameters, 0, 5);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxUniqueAppName, 1, 5);
            this.tableLayoutPanelGeneral.Controls.Add(this.lblName, 0, 0);
            this.tableLayoutPanelGeneral.Controls.Add(this.btnCancel, 1, 6);
            this.tableLayoutPanelGeneral.Controls.Add(this.btnEditSave, 0, 6);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanelGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGeneral.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGeneral.Name = "tableLayoutPanelGeneral";
            this.tableLayoutPanelGeneral.RowCount = 8;
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGeneral.Size = new System.Drawing.Size(401, 300);
            this.tableLayoutPanelGeneral.TabIndex = 8;
            // 
            // textBoxFacebookApiSecret
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxFacebookApiSecret, 2);
            this.textBoxFacebookApiSecret.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxFacebookApiSecret.Location = new System.Drawing.Point(103, 111);
            this.textBoxFacebookApiSecret.Name = "textBoxFacebookApiSecret";
            this.textBoxFacebookApiSecret.Size = new System.Drawing.Size(295, 20);
            this.textBoxFacebookApiSecret.TabIndex = 6;
            // 
            // textBoxFacebookApiKey
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxFacebookApiKey, 2);
            this.textBoxFacebookApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxFacebookApiKey.Location = new System.Drawing.Point(103, 84);
            this.textBoxFacebookApiKey.Name = "textBoxFacebookApiKey";
            this.textBoxFacebookApiKey.Size = new System.Drawing.Size(295, 20);
            this.textBoxFacebookApiKey.TabIndex = 5;
            // 
            // labelFacebookApiSecret
            // 
            this.labelFacebookApiSecret.AutoSize = true;
            this.labelFacebookApiSecret.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFacebookApiSecret.Location = new System.Drawing.Point(3, 108);
            this.labelFacebookApiSecret.Name = "labelFacebookApiSecret";
            this.labelFacebookApiSecret.Size = new System.Drawing.Size(94, 27);
            this.labelFacebookApiSecret.TabIndex = 22;
            this.labelFacebookApiSecret.Text = "Facebook Api Secret";
            this.labelFacebookApiSecret.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelFacebookApiKey
            // 
            this.labelFacebookApiKey.AutoSize = true;
            this.labelFacebookApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFacebookApiKey.Location = new System.Drawing.Point(3, 81);
            this.labelFacebookApiKey.Name = "labelFacebookApiKey";
            this.labelFacebookApiKey.Size = new System.Drawing.Size(94, 27);
            this.labelFacebookApiKey.TabIndex = 21;
            this.labelFacebookApiKey.Text = "Facebook Api Key";
            this.labelFacebookApiKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxTwitterConsumerKey
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxTwitterConsumerKey, 2);
            this.textBoxTwitterConsumerKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxTwitterConsumerKey.Location = new System.Drawing.Point(103, 30);
            this.textBoxTwitterConsumerKey.Name = "textBoxTwitterConsumerKey";
            this.textBoxTwitterConsumerKey.Size = new System.Drawing.Size(295, 20);
            this.textBoxTwitterConsumerKey.TabIndex = 3;
            // 
            // textBoxTwitterConsumerSecret
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxTwitterConsumerSecret, 2);
            this.textBoxTwitterConsumerSecret.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxTwitterConsumerSecret.Location = new System.Drawing.Point(103, 57);
            this.textBoxTwitterConsumerSecret.Name = "textBoxTwitterConsumerSecret";
            this.textBoxTwitterConsumerSecret.Size = new System.Drawing.Size(295, 20);
            this.textBoxTwitterConsumerSecret.TabIndex = 4;
            // 
            // labelTwitterSecretKey
            // 
            this.labelTwitterSecretKey.AutoSize = true;
            this.labelTwitterSecretKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTwitterSecretKey.Location = new System.Drawing.Point(3, 54);
            this.labelTwitterSecretKey.Name = "labelTwitterSecretKey";
            this.labelTwitterSecretKey.Size = new System.Drawing.Size(94, 27);
            this.labelTwitterSecretKey.TabIndex = 16;
            this.labelTwitterSecretKey.Text = "Twitter Secret Key";
            this.labelTwitterSecretKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelTwitterConsumerKey
            // 
            this.labelTwitterConsumerKey.AutoSize = true;
            this.labelTwitterConsumerKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTwitterConsumerKey.Location = new System.Drawing.Point(3, 27);
            this.labelTwitterConsumerKey.Name = "labelTwitterConsumerKey";
            this.labelTwitterConsumerKey.Size = new System.Drawing.Size(94, 27);
            this.labelTwitterConsumerKey.TabIndex = 14;
            this.labelTwitterConsumerKey.Text = "Twitter Consumer Key";
            this.labelTwitterConsumerKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelParameters
            // 
            this.labelParameters.AutoSize = true;
            this.labelParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelParameters.Location = new System.Drawing.Point(3, 135);
            this.labelParameters.Name = "labelParameters";
            this.labelParameters.Size = new System.Drawing.Size(94, 27);
            this.labelParameters.TabIndex = 18;
            this.labelParameters.Text = "Unique App Name";
            this.labelParameters.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxUniqueAppName
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxUniqueAppName, 2);
            this.textBoxUniqueAppName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxUniqueAppName.Location = new System.Drawing.Point(103, 138);
            this.textBoxUniqueAppName.Multiline = true;
            this.textBoxUniqueAppName.Name = "textBoxUniqueAppName";
            this.textBoxUniqueAppName.Size = new System.Drawing.Size(295, 21);
            this.textBoxUniqueAppName.TabIndex = 7;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblName.Location = new System.Drawing.Point(3, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(94, 27);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "Name";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(103, 165);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(94, 29);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // btnEditSave
            // 
            this.btnEditSave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnEditSave.Location = new System.Drawing.Point(3, 165);
            this.btnEditSave.Name = "btnEditSave";
            this.btnEditSave.Size = new System.Drawing.Size(94, 29);
            this.btnEditSave.TabIndex = 0;
            this.btnEditSave.Text = "Edit";
            this.btnEditSave.UseVisualStyleBackColor = true;
            this.btnEditSave.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // textBoxName
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxName, 2);
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxName.Location = new System.Drawing.Point(103, 3);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(295, 20);
            this.textBoxName.TabIndex = 2;
            // 
            // SocialMediaAppInfoConfigControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelGeneral);
            this.Name = "SocialMediaAppInfoConfigControl";
            this.Size = new System.Drawing.Size(401, 300);
            this.tableLayoutPanelGeneral.ResumeLayout(false);
            this.tableLayoutPanelGeneral.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public delegate void SimpleDelegate();
        protected SocialMediaApp _uiSocialMediaApp;
        protected SocialMediaApp _currentSocialMediaApp;
        private readonly SimpleDelegate _loadCurrentSocialMediaAppDelegate;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanelGeneral;
        private Label labelParameters;
        protected TextBox textBoxUniqueAppName;
        private Label lblName;
        protected Button btnCancel;
        protected Button btnEditSave;
        protected TextBox textBoxName;
        protected TextBox textBoxTwitterConsumerSecret;
        private Label labelTwitterSecretKey;
        private Label labelTwitterConsumerKey;
        protected TextBox textBoxTwitterConsumerKey;
        protected TextBox textBoxFacebookApiSecret;
        protected TextBox textBoxFacebookApiKey;
        private Label labelFacebookApiSecret;
        private Label labelFacebookApiKey;

        public SocialMediaApp CurrentSocialMediaApp {
            get {
                return this._currentSocialMediaApp;
            }
        }
        
        public SocialMediaAppInfoConfigControl()
        {
            try {

                _loadCurrentSocialMediaAppDelegate = LoadCurrentSocialMediaApp;
                InitializeComponent();
                btnEditSave.Text = "Import";
                btnCancel.Text = "Export";
                _uiSocialMediaApp = new SocialMediaApp();
                this.textBoxName.DataBindings.Add("Text", _uiSocialMediaApp, "Name");
                this.textBoxUniqueAppName.DataBindings.Add("Text", _uiSocialMediaApp, "UniqueAppName");
                this.textBoxTwitterConsumerSecret.DataBindings.Add("Text", _uiSocialMediaApp, "TwitterConsumerSecret");
                this.textBoxTwitterConsumerKey.DataBindings.Add("Text", _uiSocialMediaApp, "TwitterConsumerKey");
                this.textBoxFacebookApiKey.DataBindings.Add("Text", _uiSocialMediaApp, "FacebookApiKey");
                this.textBoxFacebookApiSecret.DataBindings.Add("Text", _uiSocialMediaApp, "FacebookApiSecret");
            }
            catch (Exception exp) {
                Logger.LogException(exp);
                string message = exp.Message;
                if (exp.InnerException != null) {
                    message += Environment.NewLine;
                    message += exp.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        
        protected void LoadCurrentSocialMediaApp()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this._loadCurrentSocialMediaAppDelegate);
                return;
            }
            try {
                if (this._currentSocialMediaApp == null) {
                    this._currentSocialMediaApp = new SocialMediaApp();
                }
                this._uiSocialMediaApp.Sync((IId_Object)this._currentSocialMediaApp);
            }
            catch (Exception exp) {
                Logger.LogException(exp);
                string message = exp.Message;
                if (exp.InnerException != null) {
                    message += Environment.NewLine;
                    message += exp.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected virtual void ButtonEdit_Click(object sender, EventArgs e)
        {
            try {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = @"config files (*.txt)|*.txt";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string openPath = openFileDialog.FileName;
                    if (File.Exists(openPath))
                    {
                        EncryptionClass m_encryptionClass = new EncryptionClass();
                        string fileString = File.ReadAllText(openPath);
                        StringReader reader = new StringReader(m_encryptionClass.DecryptString(fileString));
                        XmlSerializer serializer = new XmlSerializer(typeof(SocialMediaApp));
                        this._currentSocialMediaApp = (serializer.Deserialize(reader)) as SocialMediaApp;
                        this.LoadCurrentSocialMediaApp();
                    }
                }
            }
            catch (Exception exp) {
                Logger.LogException(exp);
                string message = exp.Message;
                if (exp.InnerException != null) {
                    message += Environment.NewLine;
                    message += exp.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected virtual void ButtonCancel_Click(object sender, EventArgs e)
        {
            try {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = @"config files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string savePath = saveFileDialog.FileName;
                    SyncCurrentApp();
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SocialMediaApp));
                        serializer.Serialize(stringWriter, this._currentSocialMediaApp);
                        EncryptionClass m_encryptionClass = new EncryptionClass();
                        string fileString = m_encryptionClass.EncryptString(stringWriter.ToString());
                        File.WriteAllText(savePath, fileString);

                    }
                }
            }
            catch (Exception exp) {
                Logger.LogException(exp);
                string message = exp.Message;
                if (exp.InnerException != null) {
                    message += Environment.NewLine;
                    message += exp.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected void SyncCurrentApp()
        {
            if (this._currentSocialMediaApp == null) {
                this._currentSocialMediaApp = new SocialMediaApp();
            }
            this._currentSocialMediaApp.Sync((IId_Object)_uiSocialMediaApp);
        }
    }
}
