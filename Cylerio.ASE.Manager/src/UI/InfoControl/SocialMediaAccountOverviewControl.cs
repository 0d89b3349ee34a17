/*
 * Shows the social media accounts of the current group in a paged grid and lets the user add,
 * edit, remove, load and bulk-import them. Each user action opens a progress dialog and runs the
 * facade call on a thread-pool task. It then asks for the current group to be reloaded through
 * OnReLoadCurrentGroup. Loaded pages come back through UpdateItemlist, which moves to the UI
 * thread and refills the list bound to the grid. The code shares the base class state
 * _currentGroup, _pageInfo, _facade and _syncObject, and reads the paging values under
 * _syncObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// Adapts the device overview base control to social media accounts; the grid, paging, current
    /// group, facade and import worker all come from the base class.
    /// </summary>
    public class SocialMediaAccountOverviewControl : DeviceOverviewControl
    {
        /// <summary>
        /// The grid's data source; UpdateItemlist replaces its whole contents each time rather than
        /// editing single entries.
        /// </summary>
        private readonly BindingList<SocialMediaAccount> _socialMediaAccountList;
        /// <summary>
        /// Cached delegate to UpdateItemlist, so a call made on a worker thread can re-enter it on
        /// the UI thread via Invoke.
        /// </summary>
        private readonly UpdateDelegate _updateListDelegate;
        private delegate void UpdateDelegate(List<SocialMediaAccount> itemList);

        #region Properties

        /// <summary>
        /// Supplied from outside the control and handed to the add/edit dialog; adding is refused
        /// while it is null or empty.
        /// </summary>
        private List<SocialMediaApp> _socialMediaAppList;

        public List<SocialMediaApp> SocialMediaAppList
        {
            get { return _socialMediaAppList; }
            set { _socialMediaAppList = value; }
        }

        #endregion

        public SocialMediaAccountOverviewControl()
        {
            _updateListDelegate = UpdateItemlist;
            _outputTypeText = "Social Media Account List";
            _socialMediaAccountList = new BindingList<SocialMediaAccount>();

            // The grid is bound before the columns are added; each first argument matches a
            // SocialMediaAccount property used in this file, such as Kind or Latitude.
            dataGridViewSmartphone.DataSource = _socialMediaAccountList;

            AddColumn("UniqueIdentifier", "Unique Identifier");
            AddColumn("Kind");
            AddColumn("PostInformation", "Post Information");
            AddColumn("Description");
            AddColumn("CreationDateTime", "Creation Date");
            AddColumn("Latitude");
            AddColumn("Longitude");
            AddColumn("SocialMediaAppName", "Social Media App Name");
            AddColumn("CountryCode", "Country");
            AddColumn("LanguageCode", "Language");
            AddColumn("Edpr");

            HideSendMenuItems();
            _index = 3;
        }

        #region Protected Methods
        /// <summary>
        /// The method is async void, so everything is caught here: an exception from the task comes
        /// out at the await, the finally closes the progress dialog, and then HandleException
        /// reports it.
        /// </summary>
        protected override async void AddItemToGroup()
        {
            // Without apps the dialog would have nothing to choose from, so an error box is shown
            // and no dialog opens.
            if (_socialMediaAppList == null || _socialMediaAppList.Count == 0)
            {
                MessageBox.Show("No social media apps!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SocialMediaAccountAdd_EditDialog addEditDialog = new SocialMediaAccountAdd_EditDialog();
            addEditDialog.SocialMediaAppList = _socialMediaAppList;
            if (addEditDialog.ShowDialog(this) == DialogResult.OK)
            {
                SocialMediaAccount smartphone = addEditDialog.CurrentSocialMediaAccount;
                try
                {
                    ProgressDialog dialog = null;
                    try
                    {
                        dialog = Common.CreateProgressDialog("Adding social media account");
                        dialog.Show(this);
                        // The facade call and the reload run off the UI thread; the dialog result
                        // is captured in a local before the task starts.
                        await Task.Run(() => AddSocialMediaAccount(smartphone));
                    }
                    finally
                    {
                        dialog.Close();
                    }
                }
                catch (Exception ex)
                {
                    Common.HandleException(ex, "Adding social media account");
                }
            }
        }

        /// <summary>
        /// Works on the first selected row only; the dialog edits the same object that is bound to
        /// the grid.
        /// </summary>
        protected override async void EditItem()
        {
            SocialMediaAccount selectedSocialMediaAccount = (SocialMediaAccount)dataGridViewSmartphone.SelectedRows[0].DataBoundItem;
            if (selectedSocialMediaAccount != null)
            {
                SocialMediaAccountAdd_EditDialog addEditDialog = new SocialMediaAccountAdd_EditDialog();
                addEditDialog.SocialMediaAppList = _socialMediaAppList;
                addEditDialog.CurrentSocialMediaAccount = selectedSocialMediaAccount;
                if (addEditDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The background task is given a clone, so it does not share the grid-bound
                    // instance while the UI thread keeps running.
                    var updateSmartphone = addEditDialog.CurrentSocialMediaAccount.CloneAsSocialMediaAccount();
                    try
                    {
                        ProgressDialog dialog = null;
                        try
                        {
                            dialog = Common.CreateProgressDialog("Editing social media account");
                            dialog.Show(this);
                            await Task.Run(() => UpdateSocialMediaAccount(updateSmartphone));
                        }
                        finally
                        {
                            dialog.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.HandleException(ex, "Editing social media account");
                    }
                }
            }
        }

        protected override async void DeleteItem()
        {
            DataGridViewSelectedRowCollection rows = dataGridViewSmartphone.SelectedRows;
            // Collects the Id of every selected row and skips rows whose bound item is not a
            // SocialMediaAccount; with no selection, an empty list goes to the facade.
            List<int> selectedItems = rows.Cast<DataGridViewRow>()
                .Select(dataGridViewRow => dataGridViewRow.DataBoundItem)
                .OfType<SocialMediaAccount>()
                .Select(socialMediaAccount => socialMediaAccount.Id)
                .ToList();

            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Deleting social media accounts");
                    dialog.Show(this);
                    await Task.Run(() => DeleteSocialMediaAccountList(selectedItems));
                }
                finally
                {
                    dialog.Close();
                }
            }
            catch (Exception ex)
            {
                Common.HandleException(ex, "Deleting social media accounts");
            }
        }

        /// <summary>
        /// Loads the current page for the current group in the background; the grid is filled
        /// through UpdateItemlist.
        /// </summary>
        protected override async void GetDeviceListFromAse()
        {
            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Loading " + _outputTypeText);
                    dialog.Show(this);
                    await Task.Run(() => GetSocialMediaAccountList());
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
        /// Runs under backgroundWorkerImport, since it reports progress and checks for cancellation
        /// there. If o is not a string, or the file does not exist, nothing happens. Lines that
        /// fail to parse are dropped. Errors are logged and shown with the inner exception's
        /// message appended.
        /// </summary>
        protected override void ImportItems(object o)
        {
            try
            {
                var filePath = o as string;
                // The group id is read once, so every batch of this import goes to the same group.
                int groupId = _currentGroup.Id;

                if (filePath != null && File.Exists(filePath))
                {
                    var reader = File.OpenText(filePath);
                    string line;
                    var socialMediaAccountList = new List<SocialMediaAccount>();

                    while ((line = reader.ReadLine()) != null)
                    {
                        var apu = GetSocialMediaAccount(line);
                        if (apu != null)
                        {
                            socialMediaAccountList.Add(apu);
                        }
                    }
                    reader.Close();

                    // Full batches by integer division; with 250 accounts and PageSize 100, parts
                    // is 2, giving ranges 0–99 and 100–199, and the remaining 50 (200–249) are
                    // sent after the loop.
                    var parts = socialMediaAccountList.Count / _pageInfo.PageSize;

                    _numberOfItemsImport = socialMediaAccountList.Count;

                    for (var i = 0; i < parts; i++)
                    {
                        // Cancellation is checked before each batch; batches already sent stay
                        // added.
                        if (backgroundWorkerImport.CancellationPending)
                        {
                            break;
                        }
                        // Progress is reported as the index of the batch about to be sent, not as
                        // a percentage of accounts.
                        backgroundWorkerImport.ReportProgress(i);
                        var socialMediaAccounts = socialMediaAccountList.GetRange(i * _pageInfo.PageSize, _pageInfo.PageSize);
                        _facade.AddSocialMediaAccountListToGroups(socialMediaAccounts, new List<Int32> { groupId });
                    }
                    // The last partial batch is sent only when the count is not a multiple of
                    // PageSize and the import was not cancelled; 200 accounts with PageSize 100
                    // need no extra call.
                    if ((!backgroundWorkerImport.CancellationPending) && (socialMediaAccountList.Count % _pageInfo.PageSize > 0))
                    {
                        var cells = socialMediaAccountList.GetRange(parts * _pageInfo.PageSize, socialMediaAccountList.Count - (parts * _pageInfo.PageSize));
                        _facade.AddSocialMediaAccountListToGroups(cells, new List<int> { groupId });
                    }

                    // The reload is requested even after a cancelled import, so the grid shows
                    // whatever was added.
                    OnReLoadCurrentGroup(new Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int>(_currentGroup.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                string exceptionMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    exceptionMessage += Environment.NewLine;
                    exceptionMessage += ex.InnerException.Message;
                }
                var exceptionCaption = string.Format(ErrorImportingItems, _outputTypeText);
                MessageBox.Show(exceptionMessage, exceptionCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override int GetDeviceCount()
        {
            if (_currentGroup != null)
            {
                // The count comes from the group object; GetSocialMediaAccountList uses it to skip
                // the facade call when it is 0.
                return _currentGroup.SocialMediaAccountsCount;
            }
            return 0;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A null account is ignored. The facade takes a list, so the single account is wrapped in
        /// one.
        /// </summary>
        private void UpdateSocialMediaAccount(SocialMediaAccount socialMediaAccount)
        {
            if (socialMediaAccount != null)
            {
                _facade.UpdateSocialMediaAccounts(new List<SocialMediaAccount> { socialMediaAccount });
                OnReLoadCurrentGroup(new Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int>(_currentGroup.Id));
            }
        }

        private void DeleteSocialMediaAccountList(List<int> idList)
        {
            int groupId = _currentGroup.Id;

            // The accounts are removed from the current group by id; the group id was read before
            // the call.
            _facade.RemoveSocialMediaAccountListFromGroup(idList, groupId);
            OnReLoadCurrentGroup(new Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int>(_currentGroup.Id));
        }

        /// <summary>
        /// Refills the bound list with one page; null just empties the grid.
        /// </summary>
        private void UpdateItemlist(List<SocialMediaAccount> socialMediaAccountList)
        {
            // When called from a worker thread, the method runs itself again on the UI thread with
            // the same argument and returns.
            if (InvokeRequired)
            {
                Invoke(_updateListDelegate, new object[] { socialMediaAccountList });
                return;
            }

            try
            {
                // Change events are turned off during the refill so the grid does not refresh on
                // each Add; ResetBindings then refreshes it once.
                _socialMediaAccountList.RaiseListChangedEvents = false;
                _socialMediaAccountList.Clear();
                if (socialMediaAccountList != null)
                {
                    foreach (var socialMediaAccount in socialMediaAccountList)
                    {
                        _socialMediaAccountList.Add(socialMediaAccount);
                    }
                }
            }
            finally
            {
                // Done in finally, so events come back on even if the refill throws.
                _socialMediaAccountList.RaiseListChangedEvents = true;
                _socialMediaAccountList.ResetBindings();
            }
        }

        private void AddSocialMediaAccount(SocialMediaAccount socialMediaAccount)
        {
            if (socialMediaAccount != null)
            {
                _facade.AddSocialMediaAccountListToGroups(new List<SocialMediaAccount> { socialMediaAccount }, new List<int> { _currentGroup.Id });
                OnReLoadCurrentGroup(new Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int>(_currentGroup.Id));
            }
        }

        /// <summary>
        /// Loads the current page for the current group, or clears the grid when the group has no
        /// accounts.
        /// </summary>
        private void GetSocialMediaAccountList()
        {
            int groupId = -1;
            int? start;
            int? count;

            // Group and paging values are read together under the lock; CurrentPage 2 with
            // PageSize 50 gives start 100 and count 50.
            lock (_syncObject)
            {
                if (_currentGroup != null) { groupId = _currentGroup.Id; }
                start = _pageInfo.CurrentPage * _pageInfo.PageSize;
                count = (GetDeviceCount() == 0) ? 0 : _pageInfo.PageSize;
            }
            // With no current group, groupId stays -1: nothing is fetched and the grid keeps its
            // old rows.
            if (groupId >= 0)
            {
                if (count == 0)
                {
                    UpdateItemlist(null);
                    return;
                }
                var socialMediaAccountList = _facade.GetSocialMediaAccountListByGroupIdList(new List<int> { groupId }, start, count);
                UpdateItemlist(socialMediaAccountList);
            }
        }

        /// <summary>
        /// Expects delimiter-separated fields: 0 kind, 1 unique identifier, 2–3 kind-specific
        /// values, 4 app name, 5 description, 6–7 latitude and longitude, 8–9 country and language
        /// codes. Each block is read only when the line has enough fields: at least 5, 8 and 10 in
        /// turn.
        /// </summary>
        private SocialMediaAccount GetSocialMediaAccount(string line)
        {
            try
            {
                var splitedLine = line.Split(_delimiter);
                var socialMediaAccount = new SocialMediaAccount();
                TwitterInformation twitterInformation = null;
                FacebookInformation facebookInformation = null;

                if (splitedLine.Length > 4)
                {
                    socialMediaAccount.Kind = SocialMediaKindConvertor.ToEnum(splitedLine[0]);
                    socialMediaAccount.UniqueIdentifier = splitedLine[1];
                    // Only the Twitter and Facebook kinds get an information object; for any other
                    // kind, fields 2 and 3 are ignored and both stay null.
                    switch (socialMediaAccount.Kind)
                    {
                        case SocialMediaKind.Twitter:
                            twitterInformation = new TwitterInformation();
                            twitterInformation.AccessToken = splitedLine[2];
                            twitterInformation.AccessTokenSecret = splitedLine[3];
                            break;
                        case SocialMediaKind.Facebook:
                            facebookInformation = new FacebookInformation();
                            facebookInformation.PageId = splitedLine[2];
                            facebookInformation.PageAccessToken = splitedLine[3];
                            break;
                    }
                    socialMediaAccount.SocialMediaAppName = splitedLine[4];
                }

                if (splitedLine.Length > 7)
                {
                    socialMediaAccount.Description = splitedLine[5];

                    double latitude;
                    // A coordinate that does not parse leaves the property at its default instead
                    // of failing the line.
                    if (Double.TryParse(splitedLine[6], out latitude))
                    {
                        socialMediaAccount.Latitude = latitude;
                    }

                    double longitude;
                    if (Double.TryParse(splitedLine[7], out longitude))
                    {
                        socialMediaAccount.Longitude = longitude;
                    }
                }

                if (splitedLine.Length > 9)
                {
                    socialMediaAccount.CountryCode = splitedLine[8];
                    socialMediaAccount.LanguageCode = splitedLine[9];
                }

                socialMediaAccount.TwitterInformation = twitterInformation;
                socialMediaAccount.FacebookInformation = facebookInformation;

                // The account is returned only when its PostInformation is non-empty; otherwise,
                // or after a logged exception, the result is null, and the import skips that line.
                if (!String.IsNullOrEmpty(socialMediaAccount.PostInformation))
                {
                    return socialMediaAccount;
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
        #endregion
    }
}
