/*
 * Lets the user edit a list of MS servers in a grid and records, per server id, the pending
 * database action (Create, Update or Delete) that the caller applies afterwards. The constructor
 * copies the given servers and actions and picks the next free id. Each button and grid handler
 * changes the server list and the action map, then calls SetMsServers. SetMsServers rebuilds every
 * grid row from the list, tags each row with its server and clears the selection. The timer
 * callback runs the same rebuild, and the selection handler keeps the selected ids for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.ServerCode;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    public class EditMsServersForm : EditServersForm
    {
        #region Delegates
        private delegate void SyncRowsDelegate();
        #endregion

        /// <summary>
        /// Lets SetMsServers re-invoke itself on the UI thread when it is called from another
        /// thread.
        /// </summary>
        private readonly SyncRowsDelegate setMsServersDelegate;

        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn urlColumn;

        /// <summary>
        /// Pending action per server id. A server created and then deleted in this form leaves no
        /// entry, so nothing reaches the database for it.
        /// </summary>
        private readonly IDictionary<int, DbAction> msServersDbAction;
        private readonly List<MsServer> msServers;

        /// <summary>
        /// Null when no row is selected. Otherwise it holds the selected ids in the reverse of the
        /// grid's SelectedRows order.
        /// </summary>
        private List<int> selectedIds;
        private int nextId;

        private IContainer components;

        #region Properties
        public IList<MsServer> MsServers => msServers;

        public IList<int> SelectedMsServersIds => selectedIds;

        /// <summary>
        /// Returns servers in list order, not selection order, and returns an empty list when
        /// nothing is selected.
        /// </summary>
        public IList<MsServer> SelectedMsServers
        {
            get
            {
                IList<MsServer> result = new List<MsServer>();
                if (selectedIds != null && msServers != null)
                {
                    foreach (MsServer ms in msServers)
                    {
                        if (selectedIds.Contains(ms.Id)) result.Add(ms);
                    }
                }

                return result;
            }
        }

        public IDictionary<int, DbAction> MsServersDbAction => msServersDbAction;
        #endregion

        /// <summary>
        /// The list and dictionary are new copies, but the MsServer objects are shared, so name and
        /// URL edits also show in the caller's objects.
        /// </summary>
        public EditMsServersForm(ICollection<MsServer> msServers, IDictionary<int, DbAction> msServersDbAction)
            : base(null)
        {
            InitializeComponent();
            InitializeDataGridView();

            this.msServers = new List<MsServer>();
            if (msServers != null && msServers.Count > 0) this.msServers.AddRange(msServers);

            if (msServersDbAction != null && msServersDbAction.Count > 0) this.msServersDbAction = new Dictionary<int, DbAction>(msServersDbAction);
            else this.msServersDbAction = new Dictionary<int, DbAction>();

            // New ids continue past the highest id used by a server or a recorded action, e.g.
            // ids {3, 7} give 8. With neither, numbering starts at 1.
            nextId = Math.Max(this.msServers.Where(ms => ms != null).Select(ms => ms.Id).DefaultIfEmpty(0).Max(), this.msServersDbAction.Keys.DefaultIfEmpty(0).Max()) + 1;

            setMsServersDelegate = SetMsServers;
        }

        private void InitializeDataGridView()
        {
            dataGridView1.Columns.Clear();

            nameColumn = new DataGridViewTextBoxColumn
            {
                Name = "nameColumn",
                HeaderText = "Name",
                Width = 20,
                MinimumWidth = 20,
                DataPropertyName = "Name"
            };

            urlColumn = new DataGridViewTextBoxColumn
            {
                Name = "urlColumn",
                HeaderText = "Url",
                Width = 80,
                MinimumWidth = 80,
                DataPropertyName = "Url"
            };

            // Name must stay at index 0 and Url at index 1, because CellValueChanged reads
            // Cells[0] and Cells[1].
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { nameColumn, urlColumn });
        }

        #region Button Handlers

        /// <summary>
        /// New Button Event Handler
        /// </summary>
        protected override void ButtonNew_Click(object sender, EventArgs e)
        {
            // Takes the next id and builds a default name from it. For example, nextId 8 gives id
            // 8 and name "MS8", with a fixed local URL.
            MsServer msServer = new MsServer(nextId, $"MS{nextId}", "http://127.0.0.1/Cylerio/alertserver/asinterface.php");
            nextId++;

            msServers.Add(msServer);
            // Dictionary.Add throws if the id already has an action. This cannot happen because
            // nextId starts past every existing action key.
            msServersDbAction.Add(msServer.Id, DbAction.Create);

            SetMsServers();
        }

        /// <summary>
        /// Delete Button Event Handler
        /// </summary>
        protected override void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count <= 0) return;

            foreach (var selectedRow in dataGridView1.SelectedRows)
            {
                MsServer msServer = (MsServer)((DataGridViewRow)selectedRow).Tag;
                int id = msServer.Id;

                if (msServers.Contains(msServer)) msServers.Remove(msServer);

                // A server still marked Create was never stored, so its entry is dropped. For
                // example, {5: Create} becomes {}, while {5: Update} or no entry becomes {5:
                // Delete}.
                if (msServersDbAction.ContainsKey(id))
                {
                    if (msServersDbAction[id] == DbAction.Create) msServersDbAction.Remove(id);
                    else msServersDbAction[id] = DbAction.Delete;
                }
                else msServersDbAction[id] = DbAction.Delete;
            }
            SetMsServers();
        }

        /// <summary>
        /// Ok Button Event Handler
        /// </summary>
        protected override void ButtonOk_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region DataGridView Handlers

        /// <summary>
        /// Selection Changed Event Handler
        /// </summary>
        protected override void DataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            selectedIds = null;

            if (dataGridView1.SelectedRows.Count > 0)
            {
                // Skips rows whose Tag is not an MsServer, then reverses the ids taken from
                // SelectedRows.
                selectedIds = dataGridView1.SelectedRows.Cast<DataGridViewRow>().Where(selectedRow => selectedRow != null).Select(selectedRow => selectedRow.Tag).OfType<MsServer>().Select(ms => ms.Id).Reverse().ToList();
            }
        }

        /// <summary>
        /// Cell Value Changed Event Handler
        /// </summary>
        protected override void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The cast throws if the sender is not a DataGridView, so the null check only covers a
            // null sender.
            DataGridView dataGridView = (DataGridView)sender;
            if (dataGridView == null) return;

            DataGridViewRow currentRow = dataGridView.CurrentRow;
            if (currentRow == null) return;

            // Mono raises this while Rows.Add fills a row, before its Tag is set.
            MsServer msServer = currentRow.Tag as MsServer;
            if (msServer == null) return;
            int index = msServers.IndexOf(msServer);

            // Nothing to change
            if (msServer.Name == currentRow.Cells[0].Value.ToString() && msServer.Url == currentRow.Cells[1].Value.ToString()) return;

            // Update MsServer
            msServer.Name = currentRow.Cells[0].Value.ToString();
            msServer.Url = currentRow.Cells[1].Value.ToString();
            msServers[index] = msServer;

            // Update DbAction
            if (!msServersDbAction.TryGetValue(msServer.Id, out DbAction dbAction) || dbAction != DbAction.Create) msServersDbAction[msServer.Id] = DbAction.Update;

            // Update CurrentRow
            currentRow.Tag = msServer;
        }

        #endregion

        /// <summary>
        /// Receives events from the centralized event timer.
        /// </summary>
        /// <param name="state"></param>
        protected override void DoSomeWork(object state)
        {
            // Each timer tick rebuilds the rows and so also clears the current selection.
            SetMsServers();
        }

        /// <summary>
        /// Synchronizes the grid rows with the list of MS servers
        /// </summary>
        private void SetMsServers()
        {
            // The timer calls this off the UI thread. Invoke runs the same method synchronously on
            // the UI thread, and return stops the rest from running on the calling thread.
            if (InvokeRequired)
            {
                Invoke(setMsServersDelegate);
                return;
            }

            try
            {
                // Rows are rebuilt from scratch, so the grid always mirrors msServers. Null
                // entries are skipped.
                dataGridView1.Rows.Clear();

                if (msServers != null && msServers.Count > 0)
                {
                    foreach (MsServer ms in msServers.Where(ms => ms != null))
                    {
                        string[] row = GetValues(ms);
                        int dataRowIndex = dataGridView1.Rows.Add(row);
                        // The Tag is set only after Rows.Add, so CellValueChanged events raised
                        // during Add see no server and return.
                        dataGridView1.Rows[dataRowIndex].Tag = ms;
                    }
                }

                // Sizes the name column to its contents. The URL column keeps its set width.
                dataGridView1.AutoResizeColumn(0, DataGridViewAutoSizeColumnMode.AllCells);

                dataGridView1.Invalidate();

                dataGridView1.ClearSelection();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                // The message shows the exception and, if present, its inner exception on a second
                // line.
                var errorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += ex.InnerException.Message;
                }

                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static string[] GetValues(IMsServer msServer)
        {
            // Returns null for a null server. SetMsServers filters out nulls first, so it never
            // gets null here.
            if (msServer == null) return null;

            return new[]
            {
                    msServer.Name,
                    msServer.Url
                };
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = "ASE Manager Settings - Edit MS Servers";
            ShowInTaskbar = false;
        }
        #endregion
    }
}
