/*
 * Base control for paged recipient grids. The constructor builds the grid, its context menu, the
 * page buttons and an import worker, and routes each menu item and button to a virtual method that
 * a subclass overrides. Setting CurrentGroup reads the item count through GetDeviceCount and shows
 * page 0. ShowPage clamps the page, updates the label and calls GetDeviceListFromAse to load the
 * rows. An import passes the chosen file path to ImportItems off the UI thread, and the page
 * reloads when the import ends.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.EventArgsCollection;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// The base of the e-mail, SMS, smartphone and social media overviews of a group: a grid of one
    /// page of its recipients with Add, Edit, Delete, Import, Refresh (and, where the overview has
    /// them, Send push and Send silent push) in a context menu and with page buttons. A subclass
    /// fills the grid and does the work of each action.
    /// </summary>
    public class DeviceOverviewControl : UserControl
    {
        protected const string ErrorImportingItems = "Error importing {0}";
        protected const string ErrorShowingItems = "Error showing {0}";

        /// <summary>The page of the grid: its size, the zero-based page shown and the number of items.</summary>
        protected class PageInfo
        {
            public int PageSize { get; set; } = 100;
            public int CurrentPage { get; set; }
            public int ItemCount { get; set; }
            /// <summary>
            /// Ceiling division, never below 1. 250 items at 100 per page gives (250 + 99) / 100 =
            /// 3 pages. 0 items gives 1 page, so the label reads "1 / 1" and the clamp in ShowPage
            /// stays at page 0.
            /// </summary>
            public int PageCount => Math.Max(1, (ItemCount + PageSize - 1) / PageSize);
        }

        protected readonly PageInfo _pageInfo = new PageInfo();
        protected readonly object _syncObject = new object();
        protected readonly DataGridView dataGridViewSmartphone;
        protected readonly BackgroundWorker backgroundWorkerImport;
        protected IFacade _facade;
        protected IGroup _currentGroup;
        protected IGroupInfoControl _groupInfoControl;
        protected string _outputTypeText;
        protected int _index;
        protected int _numberOfItemsImport;
        protected char _delimiter = ';';
        private readonly ToolStripMenuItem _sendPushMenuItem;
        private readonly ToolStripMenuItem _sendSilentPushMenuItem;
        private readonly Label _labelPage;

        public event EventHandler<ItemEventArgs<int>> ReLoadCurrentGroup;

        public DeviceOverviewControl()
        {
            dataGridViewSmartphone = new DataGridView
            {
                Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, ContextMenuStrip = new ContextMenuStrip()
            };
            var menu = dataGridViewSmartphone.ContextMenuStrip.Items;
            menu.Add("Add", null, (sender, e) => AddItemToGroup());
            // Edit and Delete do nothing unless a row is selected, so an override can rely on
            // SelectedRows[0] existing.
            menu.Add("Edit", null, (sender, e) => { if (dataGridViewSmartphone.SelectedRows.Count > 0) EditItem(); });
            menu.Add("Delete", null, (sender, e) => { if (dataGridViewSmartphone.SelectedRows.Count > 0) DeleteItem(); });
            menu.Add("Import", null, (sender, e) => Import());
            menu.Add("Refresh", null, (sender, e) => GetDeviceListFromAse());
            // Kept so that HideSendMenuItems can hide both push items in overviews that have no
            // push.
            _sendPushMenuItem = (ToolStripMenuItem)menu.Add("Send push", null, (sender, e) => SendPushNotification());
            _sendSilentPushMenuItem = (ToolStripMenuItem)menu.Add("Send silent push", null, (sender, e) => SendSilentPushNotification());

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            _labelPage = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            // The buttons ask for one page before or after the current one. ShowPage clamps the
            // request, so < on the first page or > on the last just reloads the same page.
            buttons.Controls.Add(NewButton("<", () => ShowPage(_pageInfo.CurrentPage - 1)));
            buttons.Controls.Add(_labelPage);
            buttons.Controls.Add(NewButton(">", () => ShowPage(_pageInfo.CurrentPage + 1)));
            // WinForms docks the control added last first. The bottom panel therefore takes its
            // strip before the grid fills the rest.
            Controls.Add(dataGridViewSmartphone);
            Controls.Add(buttons);

            backgroundWorkerImport = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // The file path from RunWorkerAsync arrives as e.Argument. ImportItems runs on a
            // thread-pool thread, so an override must not touch the grid directly.
            backgroundWorkerImport.DoWork += (sender, e) => ImportItems(e.Argument);
            // Raised on the starting thread whether ImportItems finished, threw or was cancelled,
            // so the current page is reloaded after every import.
            backgroundWorkerImport.RunWorkerCompleted += (sender, e) => GetDeviceListFromAse();
        }

        public IFacade Facade
        {
            set { _facade = value; }
        }

        public IGroupInfoControl GroupInfoControl
        {
            set { _groupInfoControl = value; }
        }

        /// <summary>Shows the first page of the group's items.</summary>
        public IGroup CurrentGroup
        {
            set
            {
                _currentGroup = value;
                _pageInfo.CurrentPage = 0;
                // The count is read once per group. PageCount, and with it the clamp and the
                // label, use this count until another group is set.
                _pageInfo.ItemCount = GetDeviceCount();
                ShowPage(0);
            }
        }

        public char Delimiter
        {
            set { _delimiter = value; }
        }

        protected virtual void AddItemToGroup()
        {
        }

        protected virtual void EditItem()
        {
        }

        protected virtual void DeleteItem()
        {
        }

        protected virtual void GetDeviceListFromAse()
        {
        }

        /// <summary>
        /// With the default of 0 items, the grid has a single empty page.
        /// </summary>
        protected virtual int GetDeviceCount() => 0;

        /// <summary>Reads the items of the file at the given path into the group; runs on backgroundWorkerImport.</summary>
        protected virtual void ImportItems(object o)
        {
        }

        protected virtual void SendPushNotification()
        {
        }

        protected virtual void SendSilentPushNotification()
        {
        }

        /// <summary>A grid column bound to the item's property, with the header given or the property's name.</summary>
        protected void AddColumn(string propertyName, string headerText = null)
        {
            // Since AutoGenerateColumns is off, only columns added here appear. Each column is
            // named after its property, so it can be looked up by that name.
            dataGridViewSmartphone.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = propertyName, Name = propertyName, HeaderText = headerText ?? propertyName });
        }

        protected void HideSendMenuItems()
        {
            _sendPushMenuItem.Visible = false;
            _sendSilentPushMenuItem.Visible = false;
        }

        protected void ShowMessageBox(string message)
        {
            MessageBox.Show(message, _outputTypeText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected void OnReLoadCurrentGroup(ItemEventArgs<int> e)
        {
            ReLoadCurrentGroup?.Invoke(this, e);
        }

        private void ShowPage(int page)
        {
            // Clamps the page to 0 through PageCount - 1, and the label shows it one-based. With 3
            // pages, -1 becomes 0 and shows "1 / 3"; 3 becomes 2 and shows "3 / 3".
            _pageInfo.CurrentPage = Math.Max(0, Math.Min(page, _pageInfo.PageCount - 1));
            _labelPage.Text = $"{_pageInfo.CurrentPage + 1} / {_pageInfo.PageCount}";
            // Reloads on every call, even when clamping left the page unchanged.
            GetDeviceListFromAse();
        }

        private void Import()
        {
            using (var dialog = new OpenFileDialog())
            {
                // An import starts only when a group is shown and no import is running, because
                // RunWorkerAsync throws on a busy worker. These checks come before the dialog, so
                // no file is asked for in vain.
                if (_currentGroup != null && !backgroundWorkerImport.IsBusy && dialog.ShowDialog(this) == DialogResult.OK)
                {
                    backgroundWorkerImport.RunWorkerAsync(dialog.FileName);
                }
            }
        }

        private static Button NewButton(string text, Action click)
        {
            var button = new Button { Text = text, Width = 30 };
            button.Click += (sender, e) => click();
            return button;
        }
    }
}
