/*
 * Shows the current group's emails one page at a time in a grid bound to a BindingList, and lets
 * the user add, edit, delete and import them through the base control's facade. Add, edit, delete
 * and load each open a progress dialog, run their facade call in a Task.Run worker, close the
 * dialog and pass any failure to Common.HandleException. After each write, OnReLoadCurrentGroup is
 * raised with the current group's id. Loading reads the group id and page bounds under
 * _syncObject, fetches one page and hands it to UpdateItemlist, which moves back to the UI thread
 * before refilling the bound list.
 */
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    public class EmailOverviewControl : DeviceOverviewControl
    {
        #region private delegates

        /// <summary>
        /// Lets UpdateItemlist call itself again through Control.Invoke when it is reached from a
        /// worker thread.
        /// </summary>
        private delegate void UpdateDelegate(List<Email> itemList);

        #endregion private delegates

        #region private fields

        /// <summary>
        /// Data source of the grid; it is only changed inside UpdateItemlist, on the UI thread.
        /// </summary>
        private readonly BindingList<Email> _emailList;
        private readonly UpdateDelegate _updateListDelegate;
        #endregion private fields

        #region Constructor

        public EmailOverviewControl()
        {
            // The delegate is created once and reused by every cross-thread Invoke in
            // UpdateItemlist.
            _updateListDelegate = UpdateItemlist;
            _outputTypeText = "Email List";

            _emailList = new BindingList<Email>();
            dataGridViewSmartphone.DataSource = _emailList;

            AddColumn("EmailAddress", "Email Address");
            AddColumn("Description");
            AddColumn("Latitude");
            AddColumn("Longitude");
            AddColumn("CountryCode", "Country Code");
            AddColumn("LanguageCode", "Language Code");
            AddColumn("Edpr");


            HideSendMenuItems();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Nothing is added if the dialog is cancelled or no group is selected; the group check
        /// runs only after the dialog has closed.
        /// </summary>
        protected override async void AddItemToGroup()
        {
            InputEmailSmsDialog d = new InputEmailSmsDialog();
            if (DialogResult.OK == d.ShowDialog(this) && _currentGroup != null)
            {
                // Id is 0 and the user id, unique identifier and Edpr arguments are null; the
                // current group's id is what ties the new email to a group.
                Email email = new Email(0, d.Latitude, d.Longitude, null, 
                    d.Description, d.CountryCode, 
                    d.LanguageCode, _currentGroup.Id, null,
                     d.EmailAddressPhoneNumberText, null, null);
                // The outer catch receives exceptions rethrown by the awaited task. Because this
                // is an async void method, anything not caught here would surface on the UI
                // synchronization context.
                try
                {
                    ProgressDialog dialog = null;
                    try
                    {
                        dialog = Common.CreateProgressDialog("Adding email");
                        dialog.Show(this);
                        await Task.Run(() => AdddEmail(email));
                    }
                    finally
                    {
                        // Runs whether the task succeeded or threw, so the dialog closes before
                        // the exception reaches the outer catch.
                        dialog.Close();
                    }
                }
                catch (Exception exception)
                {
                    Common.HandleException(exception, "Adding email");
                }
            }
        }

        protected override async void EditItem()
        {
            // Only the first selected row is edited, even if several are selected.
            Email tempGroup = (Email)dataGridViewSmartphone.SelectedRows[0].DataBoundItem;
            if (tempGroup != null)
            {
                InputEmailSmsDialog d = new InputEmailSmsDialog
                {
                    EmailAddressPhoneNumberText = tempGroup.EmailAddress,
                    Description = tempGroup.Description,
                    Latitude = tempGroup.Latitude,
                    Longitude = tempGroup.Longitude,
                    CountryCode = tempGroup.CountryCode,
                    LanguageCode = tempGroup.LanguageCode
                };
                if (DialogResult.OK == d.ShowDialog(this))
                {
                    // The id, group id, user id, unique identifier and Edpr are copied from the
                    // existing email; only the fields shown in the dialog are replaced.
                    Email updateEmail = new Email(tempGroup.Id, d.Latitude, d.Longitude, null, d.Description,
                        d.CountryCode,
                        d.LanguageCode, tempGroup.GroupId, tempGroup.UserId,
                         d.EmailAddressPhoneNumberText, tempGroup.UniqueIdentifier, tempGroup.Edpr);
                    try
                    {
                        ProgressDialog dialog = null;
                        try
                        {
                            dialog = Common.CreateProgressDialog("Editing email");
                            dialog.Show(this);
                            await Task.Run(() => UpdateEmail(updateEmail));
                        }
                        finally
                        {
                            dialog.Close();
                        }
                    }
                    catch (Exception exception)
                    {
                        Common.HandleException(exception, "Editing email");
                    }
                }
            }
        }

        protected override async void DeleteItem()
        {
            DataGridViewSelectedRowCollection selectedRows = dataGridViewSmartphone.SelectedRows;
            // Collects the ids of the selected rows. OfType drops rows whose bound item is not an
            // Email, for example the grid's new-row placeholder.
            List<int> selectedItems = selectedRows.Cast<DataGridViewRow>().Select(dataGridViewRow => dataGridViewRow.DataBoundItem)
                                                   .OfType<Email>()
                                                   .Select(email => email.Id).ToList();
            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Deleting emails");
                    dialog.Show(this);
                    await Task.Run(() => DeleteEmailList(selectedItems));
                }
                finally
                {
                    dialog.Close();
                }
            }
            catch (Exception exception)
            {
                Common.HandleException(exception, "Deleting emails");
            }
        }

        protected override async void GetDeviceListFromAse()
        {

            try
            {
                ProgressDialog dialog = null;
                try
                {
                    dialog = Common.CreateProgressDialog("Loading " + _outputTypeText);
                    dialog.Show(this);
                    await Task.Run(() => GetEmailList());
                }
                finally
                {
                    dialog.Close();
                }
            }
            catch (Exception exception)
            {
                Common.HandleException(exception, "Loading " + _outputTypeText);
            }
        }

        /// <summary>
        /// Falls back to 0 when no group is selected. GetEmailList uses a 0 count to skip the
        /// facade call and just clear the grid.
        /// </summary>
        protected override int GetDeviceCount()
        {
            if (_currentGroup != null)
            {
                return _currentGroup.EmailCount;
            }
            return 0;
        }
        /// <summary>
        /// Takes the file path as an object and reports through backgroundWorkerImport. A
        /// non-string argument or a missing file means nothing is imported and no reload is raised.
        /// </summary>
        protected override void ImportItems(object o)
        {
            try
            {
                string filepath = o as string;
                int groupId = _currentGroup.Id;
                if (filepath != null && File.Exists(filepath))
                {
                    var sr = File.OpenText(filepath);
                    string line;
                    List<Email> emailList = new List<Email>();
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lines that yield no email address produce null and are skipped.
                        Email email = GetEmail(line);
                        if (email != null)
                        {
                            emailList.Add(email);
                        }
                    }
                    sr.Close();
                    // n counts the full pages. Example: 250 emails with PageSize 100 gives n = 2,
                    // so indices 0–99 and 100–199 go in the loop, and the remaining 250 % 100 = 50
                    // go afterwards starting at index 200.
                    int n = emailList.Count / _pageInfo.PageSize;
                    _numberOfItemsImport = emailList.Count;
                    for (int i = 0; i < n; i++)
                    {
                        if (backgroundWorkerImport.CancellationPending)
                        {
                            break;
                        }
                        // The progress value reported is the batch index i, not a percentage.
                        backgroundWorkerImport.ReportProgress(i);

                        List<Email> emails = emailList.GetRange(i * _pageInfo.PageSize, _pageInfo.PageSize);
                        _facade.AddEmailListToGroup(groupId, emails);
                    }
                    // After cancellation the remainder is not sent. Batches already added stay in
                    // the group, and the reload below still runs.
                    if (!backgroundWorkerImport.CancellationPending)
                    {
                        if ((emailList.Count % _pageInfo.PageSize) > 0)
                        {
                            List<Email> emails = emailList.GetRange(n * _pageInfo.PageSize, emailList.Count - (n * _pageInfo.PageSize));
                            _facade.AddEmailListToGroup(groupId, emails);
                        }
                    }
                    OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
                }
            }
            catch (Exception exception)
            {
                // The error is logged, then shown in a message box. The inner exception's message,
                // if any, goes on a second line, and the caption is formatted from
                // ErrorImportingItems with _outputTypeText.
                Logger.LogException(exception);
                string errorMessage = exception.Message;
                if (exception.InnerException != null)
                {
                    errorMessage += Environment.NewLine;
                    errorMessage += exception.InnerException.Message;
                }
                string caption = string.Format(ErrorImportingItems, _outputTypeText);
                MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps the single email in a list, because the facade only adds lists. This runs on the
        /// Task.Run thread, so the reload event is raised from that thread too.
        /// </summary>
        private void AdddEmail(Email email)
        {
            if (email != null)
            {
               _facade.AddEmailListToGroup(email.GroupId, new List<Email>{email});
                OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
            }
        }

        private void UpdateEmail(Email email)
        {
            if (email != null)
            {
                _facade.UpdateEmail(email);
                OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
            }
        }

        /// <summary>
        /// The id list is passed on unchanged, so deleting with no Email rows selected still calls
        /// the facade and reloads.
        /// </summary>
        private void DeleteEmailList(List<int> emailIdList)
        {

            _facade.RemoveEmailsFromGroup(emailIdList);
            OnReLoadCurrentGroup(new ItemEventArgs<int>(_currentGroup.Id));
        }

        private void UpdateItemlist(List<Email> emailList)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling worker until the UI thread has run this method with
                // the same list.
                Invoke(_updateListDelegate, emailList);
                return;
            }
            try
            {
                // Turning off change events stops the grid from refreshing once per Add. The
                // finally block turns them back on and sends one reset, even if filling the list
                // throws.
                _emailList.RaiseListChangedEvents = false;
                _emailList.Clear();

                // A null list leaves the grid empty; GetEmailList passes null for a group with no
                // emails.
                if (emailList != null)
                {
                    foreach (Email email in emailList)
                    {
                        _emailList.Add(email);
                    }
                }
            }
            finally
            {
                _emailList.RaiseListChangedEvents = true;
                _emailList.ResetBindings();
            }
        }

        private void GetEmailList()
        {
            // -1 marks that no group is selected; in that case nothing is fetched and the grid
            // keeps its current rows.
            int groupId = -1;
            int? startingPosition;
            int? pageSize;
            lock (_syncObject)
            {
                if (_currentGroup != null)
                {
                    groupId = _currentGroup.Id;
                }
                // The offset is the page index times the page size. Example: CurrentPage 2 with
                // PageSize 50 starts at position 100.
                startingPosition = _pageInfo.CurrentPage * _pageInfo.PageSize;
                if (GetDeviceCount() == 0)
                {
                    pageSize = 0;
                }
                else
                {
                    pageSize = _pageInfo.PageSize;
                }

            }
            if (groupId >= 0)
            {
                // An empty group clears the grid without calling the facade.
                if (pageSize == 0)
                {
                    UpdateItemlist(null);
                    return;
                }
                // The facade takes a list of group ids; here it always holds exactly one.
                List<Email> emailList = _facade.GetEmailListByGroupIdList(new List<int> { groupId }, startingPosition, pageSize);
                UpdateItemlist(emailList);
            }
        }

        private Email GetEmail(string line)
        {
            // Fields in order are address, description, latitude, longitude, country code and
            // language code. Missing trailing fields keep their defaults, and coordinates that
            // fail to parse stay null.
            string[] array = line.Split(_delimiter);
            string emailAddress = "";
            string description = "";
            double? latitude = null;
            double? longitude = null;
            string countryCode = null;
            string languageCode = null;
            if (array.Length > 0)
            {
                emailAddress = array[0];
            }
            if (array.Length > 1)
            {
                description = array[1];
            }
            if (array.Length > 2)
            {
                double lat;
                if (double.TryParse(array[2], out lat))
                {
                    latitude = lat;
                }
            }
            if (array.Length > 3)
            {
                double lon;
                if (double.TryParse(array[3], out lon))
                {
                    longitude = lon;
                }
            }
            if (array.Length > 4)
            {
                countryCode = array[4];
            }
            if (array.Length > 5)
            {
                languageCode = array[5];
            }
            // A line with an empty first field is rejected with null. The group id in the returned
            // email is 0, because ImportItems passes the real group id to the facade separately.
            if (!string.IsNullOrEmpty(emailAddress))
            {
                return new Email(0, latitude, longitude, null, description, countryCode, languageCode, 0, null, emailAddress, null, null);
            }
            return null;
        }

        #endregion Private Methods
    }
}
