/*
 * Base for read-only grids of items of type T. A subclass gives the cell texts of an item through
 * GetValues and can react to selection by overriding SelectItem, which receives the first selected
 * row whenever the selection changes. SyncRows may be called from any thread: it moves itself onto
 * the UI thread, then rebuilds every row from the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.Manager.UI.ListView
{
    /// <summary>
    /// A read-only grid of items, one row an item with the item in the row's Tag; SyncRows makes the
    /// rows the given list.
    /// </summary>
    public abstract class ListViewControl<T> : UserControl where T : IId_Object
    {
        protected DataGridView dataGridView1;
        private readonly SyncRowsDelegate _syncRowsDelegate;

        protected ListViewControl()
        {
            // Created once so that SyncRows can hand itself to Invoke when it is called off the UI
            // thread.
            _syncRowsDelegate = SyncRows;
            dataGridView1 = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            dataGridView1.SelectionChanged += (sender, e) =>
            {
                if (dataGridView1.SelectedRows.Count > 0)
                    SelectItem(dataGridView1.SelectedRows[0]);
            };
            Controls.Add(dataGridView1);
        }

        protected virtual void SelectItem(DataGridViewRow row)
        {
        }

        protected abstract string[] GetValues(T idObject);

        public void SyncRows(IEnumerable<IId_Object> list)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has rebuilt the rows.
                Invoke(_syncRowsDelegate, list);
                return;
            }

            dataGridView1.Rows.Clear();
            // A null list just clears the grid, and items that are not a T are skipped.
            foreach (var item in (list ?? Enumerable.Empty<IId_Object>()).OfType<T>())
            {
                var index = dataGridView1.Rows.Add(GetValues(item));
                dataGridView1.Rows[index].Tag = item;
            }
        }
    }
}
