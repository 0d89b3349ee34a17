/*
 * A settings dialog base with a full-row-select grid, New/Delete/OK/Cancel buttons and a Clear
 * Selection/Select All context menu. The constructor builds the controls and then stores the
 * facade, logging and showing any failure. On load, DoSomeWork is queued on a thread-pool thread.
 * The button and grid handlers are empty virtual methods for subclasses to fill in.
 */
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    [ExcludeFromCodeCoverage]
    public class EditServersForm : Form
    {
        #region Fields

        private IContainer components;
        private Panel panelButtons;
        private Button buttonCancel;
        protected Button buttonOK;
        protected Button buttonNew;
        protected Button buttonDelete;
        protected DataGridView dataGridView1;
        private Panel panelASEServers;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem clearSelectionToolStripMenuItem;

        /// <summary>
        /// Can be null, since the constructor's argument defaults to null, and it stays unset if
        /// InitializeComponent throws.
        /// </summary>
        protected readonly IFacade Facade;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="facade"></param>
        public EditServersForm(IFacade facade = null)
        {
            // A failure here is logged and shown, not rethrown, so the caller still gets a
            // possibly half-built form.
            try
            {
                InitializeComponent();

                Facade = facade;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        #endregion Constructors

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Runs only after base.OnLoad has raised Load. Exceptions thrown inside DoSomeWork
                // happen on the pool thread, so this catch never sees them.
                ThreadPool.QueueUserWorkItem(DoSomeWork);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                var errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }
                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Receives null state from the one-argument QueueUserWorkItem. Overrides run off the UI
        /// thread and must marshal any control access, for example with Invoke.
        /// </summary>
        protected virtual void DoSomeWork(object state)
        {
        }

        protected virtual void ButtonNew_Click(object sender, EventArgs e)
        {
        }

        protected virtual void ButtonDelete_Click(object sender, EventArgs e)
        {
        }

        protected virtual void ButtonOk_Click(object sender, EventArgs e)
        {
        }

        protected virtual void DataGridView1_SelectionChanged(object sender, EventArgs e)
        {
        }

        protected virtual void DataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
        }

        protected virtual void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void ClearSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Does nothing when the grid has no rows.
            if (dataGridView1.Rows == null || dataGridView1.Rows.Count <= 0)
            {
                return;
            }

            dataGridView1.ClearSelection();
        }

        private void SelectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView1.Rows == null || dataGridView1.Rows.Count <= 0)
            {
                return;
            }

            dataGridView1.SelectAll();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns contextMenuStrip1, which was created with it, so this also disposes
            // the menu.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Buttons with a DialogResult close a modal dialog after their Click handlers run.
        /// AcceptButton and CancelButton map Enter and Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            panelButtons = new Panel();
            buttonNew = new Button();
            buttonDelete = new Button();
            buttonOK = new Button();
            buttonCancel = new Button();
            dataGridView1 = new DataGridView();
            contextMenuStrip1 = new ContextMenuStrip(components);
            clearSelectionToolStripMenuItem = new ToolStripMenuItem();
            selectAllToolStripMenuItem = new ToolStripMenuItem();
            panelASEServers = new Panel();
            panelButtons.SuspendLayout();
            ((ISupportInitialize)dataGridView1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            panelASEServers.SuspendLayout();
            SuspendLayout();
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonNew);
            panelButtons.Controls.Add(buttonDelete);
            panelButtons.Controls.Add(buttonOK);
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new System.Drawing.Point(0, 79);
            panelButtons.Margin = new Padding(0);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new System.Drawing.Size(342, 44);
            panelButtons.TabIndex = 0;
            // 
            // buttonNew
            // 
            buttonNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonNew.Location = new System.Drawing.Point(12, 10);
            buttonNew.Margin = new Padding(3, 10, 3, 10);
            buttonNew.Name = "buttonNew";
            buttonNew.Size = new System.Drawing.Size(75, 24);
            buttonNew.TabIndex = 1;
            buttonNew.Text = "New";
            buttonNew.UseVisualStyleBackColor = true;
            buttonNew.Click += ButtonNew_Click;
            // 
            // buttonDelete
            // 
            buttonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonDelete.Location = new System.Drawing.Point(93, 10);
            buttonDelete.Margin = new Padding(3, 10, 3, 10);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new System.Drawing.Size(75, 24);
            buttonDelete.TabIndex = 2;
            buttonDelete.Text = "Delete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += ButtonDelete_Click;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(174, 10);
            buttonOK.Margin = new Padding(3, 10, 3, 10);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 24);
            buttonOK.TabIndex = 3;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += ButtonOk_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(255, 10);
            buttonCancel.Margin = new Padding(3, 10, 3, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 24);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.ContextMenuStrip = contextMenuStrip1;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new System.Drawing.Point(12, 12);
            dataGridView1.Margin = new Padding(12, 12, 12, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowHeadersWidth = 4;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(318, 67);
            dataGridView1.TabIndex = 1;
            dataGridView1.CellValueChanged += DataGridView1_CellValueChanged;
            dataGridView1.EditingControlShowing += DataGridView1_EditingControlShowing;
            dataGridView1.SelectionChanged += DataGridView1_SelectionChanged;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { clearSelectionToolStripMenuItem, selectAllToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(196, 70);
            // 
            // clearSelectionToolStripMenuItem
            // 
            clearSelectionToolStripMenuItem.Name = "clearSelectionToolStripMenuItem";
            clearSelectionToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            clearSelectionToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            clearSelectionToolStripMenuItem.Text = "Clear Selection";
            clearSelectionToolStripMenuItem.Click += ClearSelectionToolStripMenuItem_Click;
            // 
            // selectAllToolStripMenuItem
            // 
            selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            selectAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            selectAllToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
            selectAllToolStripMenuItem.Text = "Select All";
            selectAllToolStripMenuItem.Click += SelectAllToolStripMenuItem_Click;
            // 
            // panelASEServers
            // 
            panelASEServers.Controls.Add(dataGridView1);
            panelASEServers.Dock = DockStyle.Fill;
            panelASEServers.Location = new System.Drawing.Point(0, 0);
            panelASEServers.Name = "panelASEServers";
            panelASEServers.Padding = new Padding(12, 12, 12, 0);
            panelASEServers.Size = new System.Drawing.Size(342, 79);
            panelASEServers.TabIndex = 2;
            // 
            // EditServersForm
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(342, 123);
            Controls.Add(panelASEServers);
            Controls.Add(panelButtons);
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(358, 600);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(358, 161);
            Name = "EditServersForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Servers";
            panelButtons.ResumeLayout(false);
            ((ISupportInitialize)dataGridView1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            panelASEServers.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion Methods
    }
}
