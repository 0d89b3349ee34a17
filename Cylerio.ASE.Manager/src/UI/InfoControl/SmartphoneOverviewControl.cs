/*
 * Shows a paged, server-sorted grid of smartphones, either for the current group or for one chosen
 * smartphone app, and lets the user add, edit, delete, import and push notifications to them. Most
 * user actions share one pattern: they show a progress dialog, run a facade call on the thread
 * pool with Task.Run, close the dialog in a finally block and report errors through
 * Common.HandleException. Loading flows from GetDeviceListFromAse to GetSmartphoneList, which
 * snapshots group, app and page under _syncObject, queries the facade and hands the result to
 * UpdateItemlist, which marshals back to the UI thread and refills the bound BindingList. In group
 * mode, changes end with OnReLoadCurrentGroup; in app mode the list is reloaded directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.Manager.UI.Dialogs;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.Controls;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// Works in one of two modes fixed at construction: Group lists the members of _currentGroup,
    /// and any other SmartphoneOverviewType lists all smartphones of CurrentSmartphoneApp.
    /// </summary>
    public class SmartphoneOverviewControl : DeviceOverviewControl
    {
        /// <summary>
        /// The add and edit dialogs, import matching and push payload lookup all read this list, so
        /// it should be set before any of those actions; AddItemToGroup refuses to open its dialog
        /// when it is null or empty.
        /// </summary>
        public List<SmartphoneApp> SmartphoneAppList { get { return _smartphoneAppList; } set { _smartphoneAppList = value; } }
        /// <summary>
        /// In app mode this selects whose smartphones are counted and loaded; when it is null,
        /// LoadSmartphones sets the item count to 0 and the grid is cleared.
        /// </summary>
        public SmartphoneApp CurrentSmartphoneApp { get; set; }

        private List<SmartphoneApp> _smartphoneAppList;
        /// <summary>
        /// Bound as the grid's data source; UpdateItemlist is the only place that refills it, so
        /// its contents always stay the current page.
        /// </summary>
        private readonly BindingList<Smartphone> _smartphoneList;
        /// <summary>
        /// Passed with _isAscending to every facade query, so ordering is done by the server for
        /// the requested page, not by the grid.
        /// </summary>
        private SmartphoneSortType _sortType;
        /// <summary>
        /// Starts false, so the first sort is descending; clicking the column of the current sort
        /// type again flips it.
        /// </summary>
        private bool _isAscending;
        /// <summary>
        /// Cached so that UpdateItemlist can re-invoke itself on the UI thread when it is called
        /// from a worker task.
        /// </summary>
        private readonly UpdateDelegate _updateListDelegate;
        private readonly SmartphoneOverviewType _smartphoneOverviewType;

        public SmartphoneOverviewControl(SmartphoneOverviewType smartphoneOverviewType = SmartphoneOverviewType.Group)
        {
            // The delegate must exist before any load can run, because loads finish through
            // UpdateItemlist.
            _updateListDelegate = UpdateItemlist;
            _smartphoneOverviewType = smartphoneOverviewType;
            _outputTypeText = "Smartphone List";
            _smartphoneList = new BindingList<Smartphone>();
            // The list is bound before the columns are added.
            dataGridViewSmartphone.DataSource = _smartphoneList;

            // The header click handler switches on DataPropertyName and SetSortGlyphDirection
            // indexes Columns by these same strings, so changing a first argument here changes
            // which columns can sort or show a glyph.
            AddColumn("UniqueIdentifier", "Unique Identifier");
            AddColumn("Description");
            AddColumn("Kind");
            AddColumn("DeviceId", "Device Id");
            AddColumn("DeviceName", "Device Name");
            AddColumn("AppId", "App Id");
            AddColumn("AppVersion", "App Version");
            AddColumn("CreationDateTime", "Creation Date");
            AddColumn("Latitude");
            AddColumn("Longitude");
            AddColumn("Radius");
            AddColumn("LocationDateTime", "Location Date");
            AddColumn("NumberOfFails", "Number of Fails");
            AddColumn("LastTimeUpdated", "Last Time Updated");
            AddColumn("PushId", "Push Id");
            AddColumn("SmartphoneAppName", "Smartphone App Name");
            AddColumn("CountryCode", "Country");
            AddColumn("LanguageCode", "Language");
            AddColumn("Edpr");

            // Double-clicking a row opens its location dialog; clicking a header re-sorts on the
            // server.
            dataGridViewSmartphone.CellMouseDoubleClick += dataGridViewSmartphone_CellMouseDoubleClick;
            dataGridViewSmartphone.ColumnHeaderMouseClick += dataGridViewSmartphone_ColumnHeaderMouseClick;
            _index = 2;
        }

        /// <summary>
        /// The count must be set before loading, because GetSmartphoneList requests a page only
        /// when GetDeviceCount, which in app mode returns _pageInfo.ItemCount, is non-zero.
        /// </summary>
        public void LoadSmartphones()
        {
            _pageInfo.ItemCount = CurrentSmartphoneApp != null ? _facade.GetSmartphoneCountByApp(CurrentSmartphoneApp.UniqueAppName) : 0;
            GetDeviceListFromAse();
        }

        protected async override void AddItemToGroup()
        {
            if (_smartphoneAppList == null || _smartphoneAppList.Count == 0)
            {
                MessageBox.Show("No smartphone apps!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The dialog receives the app list so the new smartphone can be tied to one of the
            // known apps.
            SmartphoneAdd_EditDialog d = new SmartphoneAdd_EditDialog { SmartphoneAppList = _smartphoneAppList };

            if (d.ShowDialog(this) == DialogResult.OK)
            {
                Smartphone smartphone = d.CurrentSmartphone;
                try
                {
                    // The progress dialog is shown modeless while the facade call runs on the
                    // thread pool, so the UI stays responsive; the finally block closes it whether
                    // the call succeeds or throws, and the outer catch then reports the error.
                    ProgressDialog dialog = null;
                    try
                    {
                        dialog = Common.CreateProgressDialog("Adding smartphone");
                        dialog.Show(this);
                        await Task.Run(() =>
                        {
                            // AddSmartphone acts only in group mode, so in app mode the smartphone
                            // returned by the dialog is not stored.
                            AddSmartphone(smartphone);
                        });
                    }
                    finally
                    {
                        dialog.Close();
                    }
                }
                catch (Exception ex)
                {
                    Common.HandleException(ex, "Adding smartphone");
                }
            }
        }

        protected async override void EditItem()
        {
            // Only the first selected row is edited, even when several rows are selected.
            Smartphone smartphone = (Smartphone) dataGridViewSmartphone.SelectedRows[0].DataBoundItem;
            if (smartphone != null)
            {
                SmartphoneAdd_EditDialog d = new SmartphoneAdd_EditDialog { SmartphoneAppList = _smartphoneAppList, CurrentSmartphone = smartphone };

                if (d.ShowDialog(this) == DialogResult.OK)
                {
                    Smartphone updateSmartphone = d.CurrentSmartphone.CloneAsSmartphone();
                    try
                    {
                        ProgressDialog dialog = null;
                        try
                        {
                            dialog = Common.CreateProgressDialog("Updating smartphone");
                            dialog.Show(this);
                            await Task.Run(() =>
                            {
                                // Runs on a worker thread; in group mode UpdateSmartphone then
                                // raises the group reload from that thread.
                                UpdateSmartphone(updateSmartphone);
                            });
                        }
                        finally
                        {
                            dialog.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.HandleException(ex, "Updating smartphone");
                    }
                }
            }
        }

        protected async override void DeleteItem()
        {
            // The Ids are collected here, on the UI thread, because WinForms controls must not be
            // read from the worker task; rows whose bound item is not a Smartphone are dropped by
            // OfType.
            DataGridViewSelectedRowCollection selectedRows = dataGridViewSmartphone.SelectedRows;
            List<int> selectedItems = selectedRows.Cast<DataGridViewRow>()
                .Select(dataGridViewRow => dataGridViewRow.DataBoundItem).OfType<Smartphone>().Select(smartphone => smartphone.Id).ToList();

            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Deleting smartphones");
                    dialog.Show(this);
                    await Task.Run(() =>
                    {
                        // In group mode this only removes the smartphones from the current group;
                        // in app mode it deletes them.
                        DeleteSmartphoneList(selectedItems);
                    });
                }
                finally
                {
                    dialog.Close();
                }
            }
            catch (Exception ex)
            {
                Common.HandleException(ex, "Deleting smartphones");
            }
        }

        /// <summary>
        /// Both LoadSmartphones and the header click call this; being async void, it returns to
        /// them at the first await, before the list has been loaded.
        /// </summary>
        protected async override void GetDeviceListFromAse()
        {
            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Loading " + _outputTypeText);
                    dialog.Show(this);
                    await Task.Run(() =>
                    {
                        GetSmartphoneList();
                    });
                }
                finally
                {
                    dialog.Close();
                }
            }
            catch (Exception ex)
            {
                Common.HandleException(ex, "Loading " + _outputTypeText);
            }
        }

        /// <summary>
        /// Imports smartphones from a delimited text file, one per line, into the current group, in
        /// batches of one page size, reporting progress and checking cancellation through
        /// backgroundWorkerImport; when o is not the path of an existing file, nothing happens.
        /// </summary>
        protected override void ImportItems(object o)
        {
            try
            {
                // The group Id is taken before reading the file, so a missing current group throws
                // at once and ends up in the catch below.
                int groupId = _currentGroup.Id;
                if (o is string fileName && File.Exists(fileName))
                {
                    List<string> appNamesList = new List<string>();

                    StreamReader sr = File.OpenText(fileName);

                    string s;
                    List<OutputBaseObject> list = new List<OutputBaseObject>();
                    while ((s = sr.ReadLine()) != null)
                    {
                        string appName;
                        // GetSmartphone clears appName when the line was imported, so any name
                        // left here comes from a line that was not imported.
                        OutputBaseObject outputBaseObject = GetSmartphone(s, out appName);

                        if (!appNamesList.Contains(appName))
                        {
                            // Blank app names are not listed, so lines that fail for other reasons
                            // add nothing to the warning.
                            if (!String.IsNullOrWhiteSpace(appName))
                            {
                                appNamesList.Add(appName);
                            }
                        }

                        if (outputBaseObject != null)
                        {
                            list.Add(outputBaseObject);
                        }
                    }
                    sr.Close();

                    if (appNamesList.Count > 0)
                    {
                        // Joins the names with commas, e.g. ["A", "B"] gives "A,B".
                        string names = "";
                        bool first = true;
                        foreach (var s1 in appNamesList)
                        {
                            if (!first)
                            {
                                names += ",";
                            }
                            names += s1;
                            first = false;
                        }
                        ShowMessageBox("Could not find Smartphone App(s) " + names + "!");
                    }

                    // Number of full batches: with 250 parsed smartphones and a page size of 100,
                    // count is 2, so indexes 0–99 and 100–199 are sent in the loop and the last 50
                    // are sent after it.
                    int count = list.Count / _pageInfo.PageSize;

                    // Stores the total so the progress handling can relate the reported batch
                    // index to the whole import.
                    _numberOfItemsImport = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (backgroundWorkerImport.CancellationPending)
                        {
                            break;
                        }
                        // Reports the batch index i, not a percentage.
                        backgroundWorkerImport.ReportProgress(i);

                        // The cast holds because GetSmartphone only ever returns Smartphone
                        // objects.
                        List<Smartphone> smaList = list.GetRange(i * _pageInfo.PageSize, _pageInfo.PageSize).Cast<Smartphone>().ToList();
                        _facade.AddSmartphoneListToGroups(smaList, new List<int> { groupId });
                    }

                    // The remainder batch is skipped once cancellation has been requested, so a
                    // cancelled import keeps only the batches already sent.
                    if (!backgroundWorkerImport.CancellationPending && list.Count % _pageInfo.PageSize > 0)
                    {
                        // Starts at the first index after the full batches; in the 250-item
                        // example this is GetRange(200, 50).
                        List<Smartphone> smaList = list.GetRange(count * _pageInfo.PageSize, list.Count - (count * _pageInfo.PageSize)).Cast<Smartphone>().ToList();
                        _facade.AddSmartphoneListToGroups(smaList, new List<int> { groupId });
                    }

                    // Reloads the group so the grid and the group's smartphone count show the
                    // imported items.
                    OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // The inner exception's message, if any, is appended on a new line so the dialog
                // shows both causes.
                string messageText = ex.Message;
                if (ex.InnerException != null)
                {
                    messageText += Environment.NewLine;
                    messageText += ex.InnerException.Message;
                }
                string captionText = string.Format(ErrorImportingItems, _outputTypeText);
                MessageBox.Show(messageText, captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Group mode uses the group's SmartphoneCount, or 0 when no group is selected; other modes
        /// use the count LoadSmartphones stored in _pageInfo.ItemCount.
        /// </summary>
        protected override int GetDeviceCount()
        {
            if (_smartphoneOverviewType == SmartphoneOverviewType.Group)
            {
                if (_currentGroup != null)
                {
                    return _currentGroup.SmartphoneCount;
                }
            }
            else
            {
                return _pageInfo.ItemCount;
            }
            return 0;
        }

        /// <summary>
        /// Sends a push with a payload the user may edit, pre-filled from the app's stored
        /// payloads; only iPhone and Android smartphones are accepted.
        /// </summary>
        protected async override void SendPushNotification()
        {
            try
            {
                var smartphone = (Smartphone)dataGridViewSmartphone.SelectedRows[0].DataBoundItem;
                if (smartphone != null)
                {
                    ProgressDialog dialog = null;
                    var captionText = "Sending Push Notification";
                    if (smartphone.Kind != SmartphoneKind.Iphone && smartphone.Kind != SmartphoneKind.Android)
                    {
                        MessageBox.Show("Only IOS and Android devices are allowed", captionText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    string payload = null;
                    // SingleOrDefault throws when two apps share the same UniqueAppName, which
                    // ends in the outer catch.
                    var smartphoneApp = _smartphoneAppList.SingleOrDefault(s => s.UniqueAppName == smartphone.SmartphoneAppName);
                    if (smartphoneApp != null && !string.IsNullOrWhiteSpace(smartphoneApp.SmartphonePayLoads))
                    {
                        // SmartphonePayLoads is a JSON object keyed by the SmartphoneKind names,
                        // e.g. {"Android": "...", "Iphone": "..."}; a missing key leaves payload
                        // null, so the input box starts empty.
                        var payLoads = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(smartphoneApp.SmartphonePayLoads);
                        if (smartphone.Kind == SmartphoneKind.Android)
                        {
                            payLoads.TryGetValue(SmartphoneKind.Android.ToString(), out payload);
                        }
                        if (smartphone.Kind == SmartphoneKind.Iphone)
                        {
                            payLoads.TryGetValue(SmartphoneKind.Iphone.ToString(), out payload);
                        }
                    }

                    InputDialog inputDialog;
                    // An iPhone whose app does not use FCM for iOS gets InputDialog(true); every
                    // other case, including no matching app, gets InputDialog(false).
                    if (smartphone.Kind == SmartphoneKind.Iphone && smartphoneApp != null && !smartphoneApp.UseFcmIos)
                    {
                        inputDialog = new InputDialog(true);
                    }
                    else
                    {
                        inputDialog = new InputDialog(false);
                    }
                    inputDialog.Text = "Set the payload";
                    inputDialog.InputText = payload;

                    if (inputDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        payload = inputDialog.InputText;
                        // A blank payload sends nothing and shows no message.
                        if (!string.IsNullOrWhiteSpace(payload))
                        {
                            try
                            {
                                dialog = Common.CreateProgressDialog(captionText);
                                dialog.Show(this);
                                await Task.Run(() =>
                                {
                                    // The closure reads inputDialog.IsForProduction on the worker
                                    // thread after the dialog has closed.
                                    SendPushNotification(smartphone, payload, inputDialog.IsForProduction);
                                });
                            }
                            finally
                            {
                                dialog.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.HandleException(ex, "Sending Push Notification");
            }
        }

        protected async override void SendSilentPushNotification()
        {
            try
            {
                var smartphone = (Smartphone)dataGridViewSmartphone.SelectedRows[0].DataBoundItem;
                if (smartphone != null)
                {
                    ProgressDialog dialog = null;
                    string payload;
                    const string captionText = "Sending Silent Push Notification";
                    // Silent pushes use a fixed payload per kind, with no user input, and are
                    // always sent with sendToProduction set to true.
                    if (smartphone.Kind == SmartphoneKind.Android)
                    {
                        payload = Constants.SilentPushPayloadAndroid;
                    }
                    else if (smartphone.Kind == SmartphoneKind.Iphone)
                    {
                        payload = Constants.SilentPushPayloadIOS;
                    }
                    else
                    {
                        MessageBox.Show("Only IOS and Android devices are allowed", captionText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        dialog = Common.CreateProgressDialog(captionText);
                        dialog.Show(this);
                        await Task.Run(() =>
                        {
                            SendPushNotification(smartphone, payload, sendToProduction: true);
                        });
                    }
                    finally
                    {
                        dialog.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.HandleException(ex, "Sending Silent Push Notification");
            }
        }

        /// <summary>
        /// Addresses the smartphone by its UniqueIdentifier.
        /// </summary>
        private void SendPushNotification(Smartphone smartphone, string payload, bool sendToProduction)
        {
            _facade.SendPushNotification(smartphone.UniqueIdentifier, payload, sendToProduction);
        }

        private void dataGridViewSmartphone_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            SmartphoneSortType newSortType;

            // Columns without a bound property cannot be sorted.
            if (dataGridViewSmartphone.Columns[e.ColumnIndex].DataPropertyName == null)
            {
                return;
            }

            switch (dataGridViewSmartphone.Columns[e.ColumnIndex].DataPropertyName)
            {
                case "UniqueIdentifier":
                    newSortType = SmartphoneSortType.UniqueIdentifier;
                    break;
                case "Kind":
                    newSortType = SmartphoneSortType.Kind;
                    break;
                case "CreationDateTime":
                    newSortType = SmartphoneSortType.CreationDateTime;
                    break;
                case "DeviceName":
                    newSortType = SmartphoneSortType.DeviceName;
                    break;
                case "AppVersion":
                    newSortType = SmartphoneSortType.AppVersion;
                    break;
                case "LastTimeUpdated":
                    newSortType = SmartphoneSortType.LastTimeUpdated;
                    break;                
                case "NumberOfFails":
                    newSortType = SmartphoneSortType.NumberOfFails;
                    break;
                case "PushId":
                    newSortType = SmartphoneSortType.PushId;
                    break;
                // Only the eight listed properties can be sorted; clicks on other columns return
                // without reloading.
                default:
                    return;
            }

            // Clicking the current sort column toggles the direction; clicking another column
            // keeps the current direction, e.g. Kind ascending followed by a click on Device Name
            // gives DeviceName ascending.
            if (newSortType == _sortType)
            {
                _isAscending = !_isAscending;
            }

            _sortType = newSortType;
            // The new order is applied by loading the page again from the server.
            GetDeviceListFromAse();
        }

        /// <summary>
        /// Shows the sort direction on the header of the sorted column; only six sort types have a
        /// case here, and for the others no header is changed.
        /// </summary>
        private void SetSortGlyphDirection()
        {
            try
            {
                var isAscending = _isAscending ? SortOrder.Ascending : SortOrder.Descending;

                // Lookup errors, such as a column name that does not exist, are only logged, so a
                // missing glyph never stops a refresh.
                switch (_sortType)
                {
                    case SmartphoneSortType.AppVersion:
                        dataGridViewSmartphone.Columns["AppVersion"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                    case SmartphoneSortType.Kind:
                        dataGridViewSmartphone.Columns["Kind"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                    case SmartphoneSortType.CreationDateTime:
                        dataGridViewSmartphone.Columns["CreationDateTime"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                    case SmartphoneSortType.DeviceName:
                        dataGridViewSmartphone.Columns["DeviceName"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                    case SmartphoneSortType.LastTimeUpdated:
                        dataGridViewSmartphone.Columns["LastTimeUpdated"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                    case SmartphoneSortType.UniqueIdentifier:
                        dataGridViewSmartphone.Columns["UniqueIdentifier"].HeaderCell.SortGlyphDirection = isAscending;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Called on a worker thread; only group mode reloads afterwards.
        /// </summary>
        private void UpdateSmartphone(Smartphone smartphone)
        {
            if (smartphone != null)
            {
                _facade.UpdateSmartphone(smartphone);

                if (_smartphoneOverviewType == SmartphoneOverviewType.Group)
                {
                    OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
                }
            }
        }

        private void DeleteSmartphoneList(List<int> smartphoneIdList)
        {
            // Group mode without a current group does nothing.
            if (_smartphoneOverviewType == SmartphoneOverviewType.Group)
            {
                if (_currentGroup != null)
                {
                    var groupId = _currentGroup.Id;
                    _facade.RemoveSmartphoneListFromGroup(smartphoneIdList, groupId);
                    OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
                }
            }
            else
            {
                _facade.DeleteSmartphoneList(smartphoneIdList);
                // App mode reloads the page here because no group reload event applies.
                GetSmartphoneList();
            }
        }

        private void dataGridViewSmartphone_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // A RowIndex of -1 is a header double-click and is ignored.
                if (e.RowIndex >= 0)
                {
                    Smartphone smartphone = dataGridViewSmartphone.Rows[e.RowIndex].DataBoundItem as Smartphone;
                    if (smartphone != null)
                    {
                        // Opens the location dialog for this smartphone, identified by its Id.
                        GisInformationInfoControl info = new GisInformationInfoControl(_facade) { Kind = OutputType.Smartphone, KindId = smartphone.Id };
                        info.ShowDialog(this);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                string messageText = ex.Message;
                if (ex.InnerException != null)
                {
                    messageText += Environment.NewLine;
                    messageText += ex.InnerException.Message;
                }
                string captionText = string.Format(ErrorShowingItems);
                MessageBox.Show(messageText, captionText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Called from worker tasks as well as the UI thread; when InvokeRequired is true, Invoke
        /// runs this same method synchronously on the UI thread and the worker waits until it
        /// finishes.
        /// </summary>
        private void UpdateItemlist(List<Smartphone> smartphoneList)
        {
            if (InvokeRequired)
            {
                Invoke(_updateListDelegate, smartphoneList);
                return;
            }
            try
            {
                // Change events are suspended while refilling, so the grid does not react to each
                // Add; ResetBindings in the finally block refreshes it once, even if filling
                // throws.
                _smartphoneList.RaiseListChangedEvents = false;
                _smartphoneList.Clear();

                // A null list leaves the grid empty, which is how GetSmartphoneList clears it.
                if (smartphoneList != null)
                    foreach (Smartphone smartphone in smartphoneList)
                    {
                        _smartphoneList.Add(smartphone);
                    }
            }
            finally
            {
                _smartphoneList.RaiseListChangedEvents = true;
                _smartphoneList.ResetBindings();
            }

            // The glyph is set after the rebind so it applies to the refreshed columns.
            SetSortGlyphDirection();
        }

        /// <summary>
        /// Only group mode adds the smartphone, by adding it to the current group and then
        /// reloading that group.
        /// </summary>
        private void AddSmartphone(Smartphone smartphone)
        {
            if ((_smartphoneOverviewType == SmartphoneOverviewType.Group) && smartphone != null)
            {
                _facade.AddSmartphoneListToGroups(new List<Smartphone> { smartphone }, new List<int> { _currentGroup.Id });
                OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
            }
        }

        /// <summary>
        /// Loads one page of smartphones for the current group or app with the current sort and
        /// passes it to UpdateItemlist.
        /// </summary>
        private void GetSmartphoneList()
        {
            Logger.LogInformation("GetSmartphoneList::Begin");
            var groupId = -1;
            string smartphoneAppName = null;
            int? offset;
            int? portion;
            // Group, app and paging values are copied under _syncObject, and the facade query then
            // runs outside the lock using those copies.
            lock (_syncObject)
            {
                if (_currentGroup != null)
                {
                    groupId = _currentGroup.Id;
                }
                if (CurrentSmartphoneApp != null)
                {
                    smartphoneAppName = CurrentSmartphoneApp.UniqueAppName;
                }
                // For example, page 2 with a page size of 50 gives offset 100.
                offset = _pageInfo.CurrentPage * _pageInfo.PageSize;
                // When the count is 0, no query is made and the grid is cleared.
                portion = GetDeviceCount() == 0 ? 0 : _pageInfo.PageSize;
            }
            // A page is requested only if there is a group Id of 0 or more or a non-blank app
            // name, and the portion is positive; otherwise the grid is cleared.
            if ((groupId >= 0 || !String.IsNullOrWhiteSpace(smartphoneAppName)) && portion > 0)
            {
                List<Smartphone> smartphoneList = null;
                if (_smartphoneOverviewType == SmartphoneOverviewType.Group)
                {
                    smartphoneList = _facade.GetSmartphoneListByGroupIdList(new List<int> { groupId }, offset, portion, _sortType, _isAscending);
                }
                else
                {
                    smartphoneList = _facade.GetSmartphoneListBySmartphoneApp(smartphoneAppName, offset, portion, _sortType, _isAscending);
                }

                UpdateItemlist(smartphoneList);
            }
            else
            {
                UpdateItemlist(null);
            }
            Logger.LogInformation("GetSmartphoneList::End");
        }

        /// <summary>
        /// Parses one delimited import line by position: 0 kind, 1 key, 2 description, 3 unique app
        /// name, 4 device id, 5 device name, 6 app id, 7 latitude, 8 longitude, 9 push id, 10
        /// smartphone app name, 11 optional radius, 12 country, 13 language. It returns null for an
        /// empty key, an unknown app or any exception, and only on success does it set
        /// smartphoneAppName to null.
        /// </summary>
        private Smartphone GetSmartphone(string line, out string smartphoneAppName)
        {
            smartphoneAppName = null;
            try
            {
                string[] split = line.Split(new[] { _delimiter });

                SmartphoneKind smartphoneKind = SmartphoneKind.Iphone;
                string key = "";
                string uniqueAppName = "";
                string description = "";
                string deviceId = "";
                string deviceName = "";
                string appId = "";
                double? latitude = null;
                double? longitude = null;
                string pushId = "";
                double? radius = null;
                string countryCode = null;
                string languageCode = null;

                // With fewer than two fields the key stays empty, so the line is rejected.
                if (split.Length > 1)
                {
                    smartphoneKind = SmartphoneKindConvertor.ToEnum(split[0]);
                    key = split[1];
                }
                // Fields 2 to 10 are read only when the line has at least 11 fields; shorter lines
                // keep empty strings and null coordinates, and their app name stays null.
                if (split.Length > 10)
                {
                    description = split[2];
                    uniqueAppName = split[3];
                    deviceId = split[4];
                    deviceName = split[5];
                    appId = split[6];

                    double latitudeParseTest;
                    // Values that do not parse leave latitude, longitude or radius null instead of
                    // rejecting the line.
                    if (double.TryParse(split[7], out latitudeParseTest))
                    {
                        latitude = latitudeParseTest;
                    }

                    double longitudeParseTest;
                    if (double.TryParse(split[8], out longitudeParseTest))
                    {
                        longitude = longitudeParseTest;
                    }

                    pushId = split[9];
                    smartphoneAppName = split[10];
                    double radiusParseTest;
                    if (split.Length > 11 && double.TryParse(split[11], out radiusParseTest))
                    {
                        radius = radiusParseTest;
                    }
                }
                // Country and language are read only when both are present, which takes at least
                // 14 fields.
                if (split.Length > 13)
                {
                    countryCode = split[12];
                    languageCode = split[13];
                }

                if (!String.IsNullOrEmpty(key))
                {
                    // The creation time is the moment of import, not a value from the file.
                    Smartphone smartphone = new Smartphone(smartphoneKind, key, uniqueAppName, deviceId, deviceName, appId, DateTime.Now)
                    {
                        Description = description,
                        Latitude = latitude,
                        Longitude = longitude,
                        PushId = pushId,
                        Radius = radius,
                        CountryCode = countryCode,
                        LanguageCode = languageCode,
                    };
                    bool found = false;
                    // The app name must equal a known UniqueAppName exactly, case included.
                    foreach (SmartphoneApp smartphoneApp in _smartphoneAppList)
                    {
                        if (smartphoneApp.UniqueAppName == smartphoneAppName)
                        {
                            smartphone.SmartphoneAppName = smartphoneApp.UniqueAppName;
                            found = true;
                        }
                    }
                    // The UniqueIdentifier read back from the new object must be non-empty as
                    // well; otherwise the line is dropped and its app name stays set.
                    if (!String.IsNullOrEmpty(smartphone.UniqueIdentifier) && found)
                    {
                        smartphoneAppName = null;
                        return smartphone;
                    }
                }
            }
            catch (Exception ex)
            {
                // A line that throws while parsing is logged and skipped, so the import goes on
                // with the next line.
                Logger.LogException(ex);
            }
            return null;
        }
        /// <summary>
        /// Has the same signature as UpdateItemlist so that Invoke can call it with the list as its
        /// only argument.
        /// </summary>
        private delegate void UpdateDelegate(List<Smartphone> smartphoneList);
    }
}
