/*
 * Shows a list of AseServerItem entries in a three-column grid (name, IP address, port) and lets
 * the user add, delete and edit them. The constructor copies the given items into a private list,
 * which holds the form's state and is exposed through AseServers. The button and grid handlers
 * change that list and then call SetAseServers, which brings the grid rows in line with it. Each
 * row carries its item in Tag, and rows are matched to items by Index. Values typed into cells are
 * written back to the tagged item as each cell value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.Manager.Settings;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
    internal class EditAseServersForm : EditServersForm
    {
        /// <summary>
        /// Delegate type that lets SetAseServers be passed to Control.Invoke.
        /// </summary>
        private delegate void SyncRowsDelegate();

        /// <summary>
        /// Bound to SetAseServers in the constructor and used only when SetAseServers runs off the
        /// UI thread.
        /// </summary>
        private readonly SyncRowsDelegate setAseServersDelegate;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn ipAddressColumn;
        private DataGridViewTextBoxColumn portColumn;
        /// <summary>
        /// Working list that the grid mirrors; it holds the same item objects the caller passed in,
        /// so edits made in the grid change those objects.
        /// </summary>
        private readonly List<AseServerItem> aseServers;
        private System.ComponentModel.IContainer components;

        public List<AseServerItem> AseServers => aseServers;

        public EditAseServersForm(IEnumerable<AseServerItem> aseServers) : base(null)
        {
            InitializeComponent();
            InitializeDataGridView();

            // A null or empty argument leaves this list empty. The constructor fills no rows; the
            // grid shows items only once SetAseServers runs.
            this.aseServers = new List<AseServerItem>();
            if (aseServers != null && aseServers.Count() > 0)
            {
                this.aseServers.AddRange(aseServers);
            }

            try
            {
                setAseServersDelegate = SetAseServers;
            }
            catch (Exception ex)
            {
                // The error is logged and shown to the user, with the inner exception's message on
                // a second line when there is one.
                Logger.LogException(ex);
                string text = ex.Message;
                if (ex.InnerException != null)
                {
                    text += Environment.NewLine;
                    text += ex.InnerException.Message;
                }

                MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void InitializeDataGridView()
        {
            // Removes any columns already on the grid so that only the three defined below remain.
            dataGridView1.Columns.Clear();

            nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.Name = "nameColumn";
            nameColumn.HeaderText = "Name";
            nameColumn.Width = 100;
            // Rows are filled by SetAseServers through SetValues, so cell order must match
            // GetValues: name, IP address, port.
            nameColumn.DataPropertyName = "Name";

            ipAddressColumn = new DataGridViewTextBoxColumn();
            ipAddressColumn.Name = "ipAddressColumn";
            ipAddressColumn.HeaderText = "IpAddress";
            ipAddressColumn.Width = 100;
            ipAddressColumn.DataPropertyName = "IpAddressString";

            portColumn = new DataGridViewTextBoxColumn();
            portColumn.Name = "portColumn";
            portColumn.HeaderText = "Port";
            portColumn.Width = 100;
            portColumn.DataPropertyName = "Port";

            dataGridView1.Columns.AddRange(nameColumn, ipAddressColumn, portColumn);
        }

        protected override void ButtonNew_Click(object sender, EventArgs e)
        {
            // The new Index is one above the largest existing Index, so it stays unique after
            // deletions; indexes 0 and 2 give 3. The name comes from the count instead, so it can
            // repeat: with ASE1 and ASE3 left, the count is 2 and the new item is again named
            // ASE3.
            int index = aseServers.Count > 0 ? aseServers.Select(ase => ase.Index).Max() + 1 : 0;
            string name = "ASE" + (aseServers.Count + 1).ToString();
            AseServerItem aseServer = new AseServerItem(index, name, "127.0.0.1", 13001);
            aseServers.Add(aseServer);
            SetAseServers();
        }

        protected override void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            foreach (DataGridViewRow dataGridViewRow in dataGridView1.SelectedRows)
            {
                // The tagged item is taken out of the list as well as its row out of the grid, so
                // the later SetAseServers call does not add the row back.
                aseServers.Remove((AseServerItem) dataGridViewRow.Tag);
                dataGridView1.Rows.Remove(dataGridViewRow);
            }

            SetAseServers();
        }

        protected override void ButtonOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void DataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only port cells get the digits-only key filter. It is detached for other columns
            // because the grid can reuse the same editing control across columns.
            if (((DataGridView) sender).CurrentCell.OwningColumn == portColumn)
            {
                e.Control.KeyPress += NumericTextbox_KeyPress;
                return;
            }

            e.Control.KeyPress -= NumericTextbox_KeyPress;
        }

        protected override void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView) sender;
            if (dataGridView == null)
            {
                return;
            }

            // All three cells of the current row are read back, not just the cell that changed.
            DataGridViewRow row = dataGridView.CurrentRow;
            if (row == null)
            {
                return;
            }

            AseServerItem currentItem = row.Tag as AseServerItem;
            if (currentItem == null)
            {
                return;
            }

            // Convert.ToString turns an empty (null) cell into an empty string.
            currentItem.Name = Convert.ToString(row.Cells[0].Value);
            currentItem.IPAddressString = Convert.ToString(row.Cells[1].Value);
            int port;
            // A port that does not parse, such as an empty cell, leaves the item's previous Port
            // unchanged.
            if (int.TryParse(Convert.ToString(row.Cells[2].Value), out port))
            {
                currentItem.Port = port;
            }

            row.Tag = currentItem;
        }

        protected override void DoSomeWork(object state)
        {
            SetAseServers();
        }

        private void SetAseServers()
        {
            // When called off the UI thread, the method reruns itself on the UI thread through
            // Invoke and stops here.
            if (InvokeRequired)
            {
                Invoke(setAseServersDelegate);
                return;
            }

            try
            {
                List<DataGridViewRow> rows = new List<DataGridViewRow>();

                if (aseServers != null)
                {
                    foreach (AseServerItem aseServer in aseServers)
                    {
                        string[] values = GetValues(aseServer);
                        // A row already tagged with an item of the same Index is updated in place;
                        // otherwise a new row is appended and tagged.
                        DataGridViewRow row = GetRow(aseServer.Index);
                        if (row != null)
                        {
                            row.SetValues(values);
                            row.Tag = aseServer;
                        }
                        else
                        {
                            int rowIndex = dataGridView1.Rows.Add(values);
                            row = dataGridView1.Rows[rowIndex];
                            row.Tag = aseServer;
                        }
                        rows.Add(row);
                    }
                }

                // Rows that were not matched to any item in the list are removed.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (!rows.Contains(row))
                    {
                        dataGridView1.Rows.Remove(row);
                    }
                }

                // Only the name column is resized to fit its contents.
                dataGridView1.AutoResizeColumn(0, DataGridViewAutoSizeColumnMode.AllCells);
                dataGridView1.Invalidate();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                string text = ex.Message;
                if (ex.InnerException != null)
                {
                    text += Environment.NewLine;
                    text += ex.InnerException.Message;
                }

                MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private DataGridViewRow GetRow(int index)
        {
            // Returns the first row whose tagged item has the given Index, or null if there is
            // none.
            return dataGridView1.Rows.Cast<DataGridViewRow>()
                .Select(dataGridViewRow => new {dataGridViewRow, rowObject = dataGridViewRow.Tag as AseServerItem})
                .Where(b => b.rowObject != null && b.rowObject.Index == index)
                .Select(b => b.dataGridViewRow).FirstOrDefault();
        }

        private static void NumericTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled discards the key. Only the digits 0 to 9 and backspace (char 8) get
            // through, so a '-' or '.' typed into a port cell is dropped.
            e.Handled = !((e.KeyChar >= '0') && (e.KeyChar <= '9')) && !(e.KeyChar == (char)8);
        }

        private static string[] GetValues(AseServerItem aseServer)
        {
            if (aseServer == null)
            {
                // A null item gives null values instead of an array.
                return null;
            }

            string[] array = new string[]
            {
                aseServer.Name,
                aseServer.IPAddressString,
                aseServer.Port.ToString()
            };
            return array;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container created in InitializeComponent before the base form disposes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = "Manager Settings - Edit Servers";
            ShowInTaskbar = false;
        }
    }
}
