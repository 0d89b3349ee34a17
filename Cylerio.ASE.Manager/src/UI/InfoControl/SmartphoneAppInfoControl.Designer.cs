namespace Cylerio.ASE.Manager.UI.InfoControl
{
    partial class SmartphoneAppInfoControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelGeneral = new System.Windows.Forms.TableLayoutPanel();
            this.labelName = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonEditSave = new System.Windows.Forms.Button();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.buttonLoadSmartphoneConfiguration = new System.Windows.Forms.Button();
            this.labelNoConfiguration = new System.Windows.Forms.Label();
            this.tableLayoutPanelGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelGeneral
            // 
            this.tableLayoutPanelGeneral.ColumnCount = 4;
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGeneral.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelGeneral.Controls.Add(this.labelName, 0, 2);
            this.tableLayoutPanelGeneral.Controls.Add(this.buttonCancel, 1, 3);
            this.tableLayoutPanelGeneral.Controls.Add(this.buttonEditSave, 0, 3);
            this.tableLayoutPanelGeneral.Controls.Add(this.textBoxName, 1, 2);
            this.tableLayoutPanelGeneral.Controls.Add(this.buttonLoadSmartphoneConfiguration, 1, 0);
            this.tableLayoutPanelGeneral.Controls.Add(this.labelNoConfiguration, 0, 1);
            this.tableLayoutPanelGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGeneral.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGeneral.Name = "tableLayoutPanelGeneral";
            this.tableLayoutPanelGeneral.RowCount = 5;
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGeneral.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelGeneral.Size = new System.Drawing.Size(401, 455);
            this.tableLayoutPanelGeneral.TabIndex = 8;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelName.Location = new System.Drawing.Point(3, 62);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(94, 27);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Location = new System.Drawing.Point(103, 92);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(94, 29);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Visible = false;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonEditSave
            // 
            this.buttonEditSave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEditSave.Location = new System.Drawing.Point(3, 92);
            this.buttonEditSave.Name = "buttonEditSave";
            this.buttonEditSave.Size = new System.Drawing.Size(94, 29);
            this.buttonEditSave.TabIndex = 7;
            this.buttonEditSave.Text = "Edit";
            this.buttonEditSave.UseVisualStyleBackColor = true;
            this.buttonEditSave.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // textBoxName
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.textBoxName, 3);
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxName.Enabled = false;
            this.textBoxName.Location = new System.Drawing.Point(103, 65);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(295, 20);
            this.textBoxName.TabIndex = 0;
            // 
            // buttonLoadSmartphoneConfiguration
            // 
            this.tableLayoutPanelGeneral.SetColumnSpan(this.buttonLoadSmartphoneConfiguration, 2);
            this.buttonLoadSmartphoneConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonLoadSmartphoneConfiguration.Location = new System.Drawing.Point(103, 3);
            this.buttonLoadSmartphoneConfiguration.Name = "buttonLoadSmartphoneConfiguration";
            this.buttonLoadSmartphoneConfiguration.Size = new System.Drawing.Size(195, 29);
            this.buttonLoadSmartphoneConfiguration.TabIndex = 24;
            this.buttonLoadSmartphoneConfiguration.Text = "Load Smartphone Configuration";
            this.buttonLoadSmartphoneConfiguration.UseVisualStyleBackColor = true;
            this.buttonLoadSmartphoneConfiguration.Click += new System.EventHandler(this.ButtonLoadSmartphoneAppConfiguration_Click);
            // 
            // labelNoConfiguration
            // 
            this.labelNoConfiguration.AutoSize = true;
            this.tableLayoutPanelGeneral.SetColumnSpan(this.labelNoConfiguration, 4);
            this.labelNoConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNoConfiguration.Location = new System.Drawing.Point(3, 35);
            this.labelNoConfiguration.Name = "labelNoConfiguration";
            this.labelNoConfiguration.Size = new System.Drawing.Size(395, 27);
            this.labelNoConfiguration.TabIndex = 25;
            this.labelNoConfiguration.Text = "Please contact Cylerio for your Smartphone App";
            this.labelNoConfiguration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // 
            // SmartphoneAppInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelGeneral);
            this.Name = "SmartphoneAppInfoControl";
            this.Size = new System.Drawing.Size(401, 455);
            this.tableLayoutPanelGeneral.ResumeLayout(false);
            this.tableLayoutPanelGeneral.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGeneral;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonEditSave;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonLoadSmartphoneConfiguration;
        private System.Windows.Forms.Label labelNoConfiguration;
    }
}
