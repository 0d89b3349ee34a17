namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    partial class DbSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelDbSettings = new System.Windows.Forms.TableLayoutPanel();
            this.labelVersion1 = new System.Windows.Forms.Label();
            this.labelDatabaseStatus1 = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxDatabase = new System.Windows.Forms.TextBox();
            this.labelDatabase = new System.Windows.Forms.Label();
            this.textBoxServerName = new System.Windows.Forms.TextBox();
            this.labelServerName = new System.Windows.Forms.Label();
            this.comboBoxDbTypes = new System.Windows.Forms.ComboBox();
            this.labelDbType = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonImportDatabase = new System.Windows.Forms.Button();
            this.buttonExportDatabase = new System.Windows.Forms.Button();
            this.buttonCreateDatabase = new System.Windows.Forms.Button();
            this.buttonRestoreOldSettings = new System.Windows.Forms.Button();
            this.buttonSaveAndConnect = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.tableLayoutPanelDbSettings.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelDbSettings
            // 
            this.tableLayoutPanelDbSettings.ColumnCount = 2;
            this.tableLayoutPanelDbSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tableLayoutPanelDbSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelVersion1, 1, 1);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelDatabaseStatus1, 1, 0);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelVersion, 0, 1);
            this.tableLayoutPanelDbSettings.Controls.Add(this.textBoxPassword, 1, 6);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelPassword, 0, 6);
            this.tableLayoutPanelDbSettings.Controls.Add(this.textBoxUserName, 1, 5);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelUserName, 0, 5);
            this.tableLayoutPanelDbSettings.Controls.Add(this.textBoxDatabase, 1, 4);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelDatabase, 0, 4);
            this.tableLayoutPanelDbSettings.Controls.Add(this.textBoxServerName, 1, 3);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelServerName, 0, 3);
            this.tableLayoutPanelDbSettings.Controls.Add(this.comboBoxDbTypes, 1, 2);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelDbType, 0, 2);
            this.tableLayoutPanelDbSettings.Controls.Add(this.tableLayoutPanel1, 0, 7);
            this.tableLayoutPanelDbSettings.Controls.Add(this.labelStatus, 0, 0);
            this.tableLayoutPanelDbSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelDbSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelDbSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelDbSettings.Name = "tableLayoutPanelDbSettings";
            this.tableLayoutPanelDbSettings.RowCount = 8;
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 93F));
            this.tableLayoutPanelDbSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelDbSettings.Size = new System.Drawing.Size(459, 393);
            this.tableLayoutPanelDbSettings.TabIndex = 0;
            // 
            // labelVersion1
            // 
            this.labelVersion1.AutoSize = true;
            this.labelVersion1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelVersion1.Location = new System.Drawing.Point(164, 37);
            this.labelVersion1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelVersion1.Name = "labelVersion1";
            this.labelVersion1.Size = new System.Drawing.Size(291, 37);
            this.labelVersion1.TabIndex = 10;
            this.labelVersion1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDatabaseStatus1
            // 
            this.labelDatabaseStatus1.AutoSize = true;
            this.labelDatabaseStatus1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDatabaseStatus1.Location = new System.Drawing.Point(164, 0);
            this.labelDatabaseStatus1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseStatus1.Name = "labelDatabaseStatus1";
            this.labelDatabaseStatus1.Size = new System.Drawing.Size(291, 37);
            this.labelDatabaseStatus1.TabIndex = 9;
            this.labelDatabaseStatus1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelVersion.Location = new System.Drawing.Point(4, 37);
            this.labelVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(152, 37);
            this.labelVersion.TabIndex = 8;
            this.labelVersion.Text = "Version:";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPassword.Location = new System.Drawing.Point(164, 228);
            this.textBoxPassword.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(291, 22);
            this.textBoxPassword.TabIndex = 5;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelPassword
            // 
            this.labelPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPassword.Location = new System.Drawing.Point(4, 222);
            this.labelPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(152, 37);
            this.labelPassword.TabIndex = 0;
            this.labelPassword.Text = "Password";
            this.labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxUserName.Location = new System.Drawing.Point(164, 191);
            this.textBoxUserName.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(291, 22);
            this.textBoxUserName.TabIndex = 4;
            // 
            // labelUserName
            // 
            this.labelUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUserName.Location = new System.Drawing.Point(4, 185);
            this.labelUserName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(152, 37);
            this.labelUserName.TabIndex = 0;
            this.labelUserName.Text = "User name";
            this.labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxDatabase
            // 
            this.textBoxDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatabase.Location = new System.Drawing.Point(164, 154);
            this.textBoxDatabase.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxDatabase.Name = "textBoxDatabase";
            this.textBoxDatabase.Size = new System.Drawing.Size(291, 22);
            this.textBoxDatabase.TabIndex = 3;
            // 
            // labelDatabase
            // 
            this.labelDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDatabase.Location = new System.Drawing.Point(4, 148);
            this.labelDatabase.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabase.Name = "labelDatabase";
            this.labelDatabase.Size = new System.Drawing.Size(152, 37);
            this.labelDatabase.TabIndex = 0;
            this.labelDatabase.Text = "Database";
            this.labelDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxServerName.Location = new System.Drawing.Point(164, 117);
            this.textBoxServerName.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Size = new System.Drawing.Size(291, 22);
            this.textBoxServerName.TabIndex = 2;
            // 
            // labelServerName
            // 
            this.labelServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServerName.Location = new System.Drawing.Point(4, 111);
            this.labelServerName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(152, 37);
            this.labelServerName.TabIndex = 0;
            this.labelServerName.Text = "Server name";
            this.labelServerName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxDbTypes
            // 
            this.comboBoxDbTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDbTypes.FormattingEnabled = true;
            this.comboBoxDbTypes.Location = new System.Drawing.Point(164, 80);
            this.comboBoxDbTypes.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.comboBoxDbTypes.Name = "comboBoxDbTypes";
            this.comboBoxDbTypes.Size = new System.Drawing.Size(291, 24);
            this.comboBoxDbTypes.TabIndex = 1;
            // 
            // labelDbType
            // 
            this.labelDbType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDbType.Location = new System.Drawing.Point(4, 74);
            this.labelDbType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDbType.Name = "labelDbType";
            this.labelDbType.Size = new System.Drawing.Size(152, 37);
            this.labelDbType.TabIndex = 0;
            this.labelDbType.Text = "Db type";
            this.labelDbType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanelDbSettings.SetColumnSpan(this.tableLayoutPanel1, 2);
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.buttonImportDatabase, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonExportDatabase, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonCreateDatabase, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonRestoreOldSettings, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonSaveAndConnect, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonClose, 2, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 263);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(451, 126);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // buttonImportDatabase
            // 
            this.buttonImportDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonImportDatabase.Location = new System.Drawing.Point(4, 46);
            this.buttonImportDatabase.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonImportDatabase.Name = "buttonImportDatabase";
            this.buttonImportDatabase.Size = new System.Drawing.Size(142, 34);
            this.buttonImportDatabase.TabIndex = 4;
            this.buttonImportDatabase.Text = "Import Database";
            this.buttonImportDatabase.UseVisualStyleBackColor = true;
            this.buttonImportDatabase.Click += new System.EventHandler(this.buttonImportDatabase_Click);
            // 
            // buttonExportDatabase
            // 
            this.buttonExportDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonExportDatabase.Location = new System.Drawing.Point(154, 46);
            this.buttonExportDatabase.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonExportDatabase.Name = "buttonExportDatabase";
            this.buttonExportDatabase.Size = new System.Drawing.Size(142, 34);
            this.buttonExportDatabase.TabIndex = 3;
            this.buttonExportDatabase.Text = "Export Database";
            this.buttonExportDatabase.UseVisualStyleBackColor = true;
            this.buttonExportDatabase.Click += new System.EventHandler(this.buttonExportDatabase_Click);
            // 
            // buttonCreateDatabase
            // 
            this.buttonCreateDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCreateDatabase.Location = new System.Drawing.Point(304, 46);
            this.buttonCreateDatabase.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonCreateDatabase.Name = "buttonCreateDatabase";
            this.buttonCreateDatabase.Size = new System.Drawing.Size(143, 34);
            this.buttonCreateDatabase.TabIndex = 2;
            this.buttonCreateDatabase.Text = "Create Tables";
            this.buttonCreateDatabase.UseVisualStyleBackColor = true;
            this.buttonCreateDatabase.Click += new System.EventHandler(this.ButtonCreateDatabase_Click);
            // 
            // buttonRestoreOldSettings
            // 
            this.buttonRestoreOldSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRestoreOldSettings.Location = new System.Drawing.Point(154, 4);
            this.buttonRestoreOldSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonRestoreOldSettings.Name = "buttonRestoreOldSettings";
            this.buttonRestoreOldSettings.Size = new System.Drawing.Size(142, 34);
            this.buttonRestoreOldSettings.TabIndex = 1;
            this.buttonRestoreOldSettings.Text = "Cancel";
            this.buttonRestoreOldSettings.UseVisualStyleBackColor = true;
            this.buttonRestoreOldSettings.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonSaveAndConnect
            // 
            this.buttonSaveAndConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveAndConnect.Location = new System.Drawing.Point(4, 4);
            this.buttonSaveAndConnect.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonSaveAndConnect.Name = "buttonSaveAndConnect";
            this.buttonSaveAndConnect.Size = new System.Drawing.Size(142, 34);
            this.buttonSaveAndConnect.TabIndex = 0;
            this.buttonSaveAndConnect.Text = "Edit";
            this.buttonSaveAndConnect.UseVisualStyleBackColor = true;
            this.buttonSaveAndConnect.Click += new System.EventHandler(ButtonSave_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonClose.Location = new System.Drawing.Point(304, 88);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(143, 34);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelStatus.Location = new System.Drawing.Point(4, 0);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(152, 37);
            this.labelStatus.TabIndex = 7;
            this.labelStatus.Text = "Database status:";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DbSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(459, 393);
            this.Controls.Add(this.tableLayoutPanelDbSettings);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(607, 440);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(474, 440);
            this.Name = "DbSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Database Settings";
            this.Load += new System.EventHandler(this.DbSettingsForm_Load);
            this.tableLayoutPanelDbSettings.ResumeLayout(false);
            this.tableLayoutPanelDbSettings.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelDbSettings;
        private System.Windows.Forms.Label labelDbType;
        private System.Windows.Forms.TextBox textBoxServerName;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.TextBox textBoxDatabase;
        private System.Windows.Forms.Label labelDatabase;
        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.ComboBox comboBoxDbTypes;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonImportDatabase;
        private System.Windows.Forms.Button buttonExportDatabase;
        private System.Windows.Forms.Button buttonCreateDatabase;
        private System.Windows.Forms.Button buttonRestoreOldSettings;
        private System.Windows.Forms.Button buttonSaveAndConnect;
        private System.Windows.Forms.Label labelVersion1;
        private System.Windows.Forms.Label labelDatabaseStatus1;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelStatus;
    }
}
