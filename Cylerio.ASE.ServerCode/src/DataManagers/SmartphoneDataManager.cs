/*
 * Keeps smartphone records and their links to groups in step with the database through the table
 * adapters and connections of a shared DatabaseManager. The upsert path matches incoming
 * smartphones to stored rows by UniqueIdentifier, inserts the rest in batches of 100, rereads the
 * rows to get their ids and then links every row to the given groups. Removing the last group link
 * of a smartphone leads into DeleteSmartphoneById, which also removes that smartphone's group
 * links, location history and GIS information. Location updates can add history rows and prune
 * each smartphone's history down to a maximum count. Fail counters and cleanup by fail count or
 * expiration feed the same delete path.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SmartphoneDataManager
    {
        /// <summary>
        /// Every read and write in this class goes through this manager's adapters, so several
        /// methods return null or do nothing when the adapter they need is null.
        /// </summary>
        private readonly DatabaseManager _dataBaseManager;

        public SmartphoneDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        /// <summary>
        /// Adds or updates a list of smartphones to the database.
        /// </summary>
        /// <param name="groupIdList">List of group id's.</param>
        /// <param name="smartphoneList">List of smartphones to add or update to the database.</param>
        /// <returns>Returns the list of smartphones with the id's included or null if something went wrong.</returns>
        public List<Smartphone> AddSmartphoneListToGroup(List<int> groupIdList, List<Smartphone> smartphoneList)
        {
            // Null is returned without touching the database when the adapter is missing or when
            // there is nothing to add.
            if (_dataBaseManager.SmartphoneTableAdapter == null || smartphoneList == null || smartphoneList.Count == 0)
                return null;

            // Holds every incoming identifier and is reused at the end to reread the whole set,
            // both inserted and updated rows.
            List<string> uniqueIdentifierList = new List<string>();
            List<string> uniqueIdentifierListToInsert = new List<string>();
            // Holds the smartphones that still need inserting until the inserts are done, and is
            // then replaced by the freshly read rows for those identifiers.
            List<Smartphone> smartphoneListToReturn = new List<Smartphone>();
            List<Smartphone> smartphoneListToUpdate = new List<Smartphone>();
            foreach (Smartphone smartphone in smartphoneList)
                uniqueIdentifierList.Add(smartphone.UniqueIdentifier);

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                // One query fetches all stored rows for the incoming identifiers, and each
                // incoming item is then matched against that list in memory.
                List<Smartphone> smartphoneListFromDatabase = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifiers(uniqueIdentifierList, connection);
                if (smartphoneListFromDatabase != null)
                {
                    foreach (Smartphone smartphone in smartphoneList)
                    {
                        // The update time is set on every incoming item, whether it will be
                        // inserted or updated.
                        smartphone.LastTimeUpdated = DateTime.Now.ToUniversalTime();
                        bool found = false;
                        foreach (Smartphone smartphoneFromDb in smartphoneListFromDatabase)
                        {
                            // A match copies the stored Id onto the incoming object so that
                            // UpdateQuery below targets the existing row rather than creating a
                            // new one.
                            if (smartphone.UniqueIdentifier == smartphoneFromDb.UniqueIdentifier)
                            {
                                found = true;
                                smartphone.Id = smartphoneFromDb.Id;
                                smartphoneListToUpdate.Add(smartphone);
                                break;
                            }
                        }

                        if (!found)
                        {
                            // Only unmatched items get a creation time, so existing rows keep the
                            // creation time they already have.
                            smartphone.CreationDateTime = DateTime.Now.ToUniversalTime();
                            smartphoneListToReturn.Add(smartphone);
                            uniqueIdentifierListToInsert.Add(smartphone.UniqueIdentifier);
                        }
                    }
                }

                // Inserts run in blocks of 100; for example 250 new smartphones give 2 full blocks
                // here and a remainder of 50 below.
                int interations = smartphoneListToReturn.Count / 100;

                for (int i = 0; i < interations; i++)
                {
                    Smartphone[] smartphonesToInsert = new Smartphone[100];
                    smartphoneListToReturn.CopyTo(i*100, smartphonesToInsert, 0, 100);
                    _dataBaseManager.SmartphoneTableAdapter.Insert(smartphonesToInsert, connection);
                }

                // For 250 items this is 250 - 200 = 50, copied from index 200; for an exact
                // multiple of 100 it is 0 and no extra insert runs.
                int left = smartphoneListToReturn.Count - (interations * 100);
                if (left > 0)
                {
                    Smartphone[] smartphonesToInsert = new Smartphone[left];
                    smartphoneListToReturn.CopyTo(interations * 100, smartphonesToInsert, 0, left);
                    _dataBaseManager.SmartphoneTableAdapter.Insert(smartphonesToInsert, connection);
                }

                // The new rows are read back by identifier to get the ids the database gave them,
                // because the group link table needs smartphone ids.
                smartphoneListToReturn = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifiers(uniqueIdentifierListToInsert, connection);
                if (smartphoneListToReturn != null)
                {
                    var smartphoneIdList = smartphoneListToReturn.Select(item => item.Id).ToList();
                    _dataBaseManager.SmartphonesGroupsTableAdapter.InsertIfNotExists(smartphoneIdList, groupIdList, connection);
                }

                // Existing rows are updated only after the inserts, and their ids, copied above,
                // are linked to the same groups through InsertIfNotExists.
                _dataBaseManager.SmartphoneTableAdapter.UpdateQuery(smartphoneListToUpdate, connection, true);
                var updateSmartphoneIdList = smartphoneListToUpdate.Select(item => item.Id).ToList();
                _dataBaseManager.SmartphonesGroupsTableAdapter.InsertIfNotExists(updateSmartphoneIdList, groupIdList, connection);

                // The result is read from the database for all incoming identifiers, so the caller
                // gets both inserted and updated rows with their ids.
                return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifiers(uniqueIdentifierList, connection);
            }
        }

        /// <summary>
        /// Links every smartphone row stored with this identifier to each given group; an unknown
        /// identifier does nothing.
        /// </summary>
        public void AddSmartphoneToGroups(List<int> groupIdList, string uniqueIdentifier)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                List<int> smartphoneIdList = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneIdListByUniqueIdentifiers(new List<string>() { uniqueIdentifier }, connection);
                if (smartphoneIdList != null && smartphoneIdList.Count > 0)
                {
                    _dataBaseManager.SmartphonesGroupsTableAdapter.InsertIfNotExists(smartphoneIdList, groupIdList, connection);
                }
            }
        }

        /// <summary>
        /// Removes the links between the rows with this identifier and the given groups, one
        /// smartphone id at a time; the smartphone rows themselves stay.
        /// </summary>
        public void RemoveSmartphoneFromGroups(List<int> groupIdList, string uniqueIdentifier)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                List<int> smartphoneIdList = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneIdListByUniqueIdentifiers(new List<string>() { uniqueIdentifier }, connection);
                if (smartphoneIdList != null && smartphoneIdList.Count > 0)
                {
                    foreach (int smartphoneId in smartphoneIdList)
                    {
                        _dataBaseManager.SmartphonesGroupsTableAdapter.RemoveSmartphoneFromGroups(smartphoneId, groupIdList, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Removes smartphones together with their group links, location history and GIS
        /// information; a null or empty list does nothing.
        /// </summary>
        public void DeleteSmartphoneById(List<int> list)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return;

            if (list == null || list.Count < 1)
                return;

            // Splits the ids into lists of at most 100 by position: 250 ids give indexes 0-99,
            // 100-199 and 200-249, so lists of 100, 100 and 50.
            var to = list.Select((x, i) => new {Index = i, Value = x}).GroupBy(x => x.Index / 100)
                .Select(x => x.Select(v => v.Value).ToList()).ToList();

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            { 
                // Each chunk runs the same four deletes on the one shared connection before the
                // next chunk starts.
                foreach (List<int> l in to)
                {
                    // remove smartphone from list
                    _dataBaseManager.SmartphoneTableAdapter.DeleteSmartphoneListById(l, connection);

                    //remove all associated groups
                    _dataBaseManager.SmartphonesGroupsTableAdapter.DeleteBySmartphoneId(l, connection);

                    // remove location history
                    _dataBaseManager.SmartphoneLocationHistoryDataTableAdapter.DeleteSmartphoneLocationHistoryBySmartphoneId(l, connection);

                    //delete from GIS information
                    _dataBaseManager.GisInformationTableAdapter.DeleteByKindAndKindId(OutputType.Smartphone, l, connection);
                }
            }
        }

        /// <summary>
        /// Looks the smartphone up first so that the deleted rows can be returned; the list is
        /// returned even though those rows no longer exist in the database.
        /// </summary>
        public List<Smartphone> DeleteSmartphoneByUniqueIdentifier(string uniqueIdentifier)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            List<Smartphone> smartphoneList = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);

            if (smartphoneList != null && smartphoneList.Count > 0)
            {
                List<int> smartphoneIdList = smartphoneList.Select(item => item.Id).ToList();
                DeleteSmartphoneById(smartphoneIdList);
            }

            return smartphoneList;
        }

        /// <summary>
        /// Unlike the overload above, this one deletes the smartphone completely once it belongs to
        /// no group. Only the first row found for the identifier is handled, and these adapter
        /// calls take no connection argument.
        /// </summary>
        public void RemoveSmartphoneFromGroups(string uniqueIdentifier, List<int> groupIdList)
        {
            if (_dataBaseManager.SmartphonesGroupsTableAdapter == null)
                return;

            List<Smartphone> smartphoneList = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);
            if (smartphoneList != null && smartphoneList.Count > 0)
            {
                _dataBaseManager.SmartphonesGroupsTableAdapter.RemoveSmartphoneFromGroups(smartphoneList[0].Id, groupIdList);

                // The group list is read again after the removal; a null or empty result means no
                // links remain and the smartphone is deleted.
                List<int> newGroupIdList = _dataBaseManager.SmartphonesGroupsTableAdapter.GetGroupIdList(smartphoneList[0].Id);

                if (newGroupIdList == null || newGroupIdList.Count == 0)
                {
                    DeleteSmartphoneByUniqueIdentifier(uniqueIdentifier);
                }
            }
        }

        /// <summary>
        /// After unlinking the given smartphones from one group, the ids that GetNotExistingIdList
        /// returns from that list are passed to DeleteSmartphoneById, which returns early when that
        /// list is null or empty.
        /// </summary>
        public void RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId)
        {
            if (_dataBaseManager.SmartphonesGroupsTableAdapter == null)
                return;

            _dataBaseManager.SmartphonesGroupsTableAdapter.RemoveSmartphoneFromGroups(smartphoneIdList, groupId);
            List<int> dereferencedList = _dataBaseManager.SmartphonesGroupsTableAdapter.GetNotExistingIdList(smartphoneIdList);
            DeleteSmartphoneById(dereferencedList);
        }

        /// <summary>
        /// Writes the given object over its stored row, matched by Id, and returns a fresh read of
        /// that row from the same connection.
        /// </summary>
        public List<Smartphone> UpdateSmartphone(Smartphone smartphone)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SmartphoneTableAdapter.UpdateQuery(new List<Smartphone>() {smartphone}, connection, true);

                return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListById(new List<int>() {smartphone.Id}, connection);
            }
        }

        /// <summary>
        /// Stores the latest position on the smartphone row and, when history is enabled, also adds
        /// it as a history entry that is pruned to the maximum count.
        /// </summary>
        public void UpdateSmartphoneGisInformation(string uniqueIdentifier, double latitude, double longitude, DateTime locationDateTime, int maxNumberOfLocationHistory)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SmartphoneTableAdapter.UpdateSmartphoneGisInformation(uniqueIdentifier, latitude, longitude, locationDateTime, connection);

                // A maximum of zero or less turns history off; only then is the smartphone not
                // looked up, so an unknown identifier throws only when history is on.
                if (maxNumberOfLocationHistory > 0)
                {
                    List<Smartphone> smartphoneList = _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifiers(new List<string>() { uniqueIdentifier }, connection);
                    if (smartphoneList != null && smartphoneList.Count > 0)
                    {
                        List<SmartphoneLocationHistory> locationList = new List<SmartphoneLocationHistory>();
                        locationList.Add(new SmartphoneLocationHistory(smartphoneList[0].Id, latitude, longitude, locationDateTime, -1));
                        UpdateLocationHistory(locationList, maxNumberOfLocationHistory, connection);
                    }
                    else
                    {
                        throw new Exception("Smartphone not found.");
                    }
                }
            }
        }

        /// <summary>
        /// Raises the fail counter of each smartphone by one, using the count held on the passed
        /// object: a smartphone with NumberOfFails 2 is written as 3.
        /// </summary>
        public void UpdateFailedItems(List<Smartphone> smartphoneList)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null || smartphoneList == null)
                return;

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                foreach (Smartphone smartphone in smartphoneList)
                {
                    List<int> smartphoneIdList = new List<int>();
                    smartphoneIdList.Add(smartphone.Id);
                    _dataBaseManager.SmartphoneTableAdapter.UpdateNumberOfFailsQuery(smartphoneIdList, smartphone.NumberOfFails + 1, connection);
                }
            }
        }

        /// <summary>
        /// Opens its own connection for callers that have none and hands it to the overload below.
        /// </summary>
        public void UpdateLocationHistory(List<SmartphoneLocationHistory> smartphoneLocationHistory, int maxNumberOfLocationHistory)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                UpdateLocationHistory(smartphoneLocationHistory, maxNumberOfLocationHistory, connection);
            }
        }

        /// <summary>
        /// Inserts the new history rows, then reads the history of the affected smartphones and
        /// deletes the rows past the allowed count for each one.
        /// </summary>
        public void UpdateLocationHistory(List<SmartphoneLocationHistory> smartphoneLocationHistory, int maxNumberOfLocationHistory, DbConnection connection)
        {
            if (maxNumberOfLocationHistory > 0)
            {
                _dataBaseManager.SmartphoneLocationHistoryDataTableAdapter.Insert(smartphoneLocationHistory, connection);

                List<int> smartphoneIdList = smartphoneLocationHistory.Select(item => item.SmartphoneId).ToList();
                List<SmartphoneLocationHistory> locationListTest = _dataBaseManager.SmartphoneLocationHistoryDataTableAdapter.GetSmartphoneListById(smartphoneIdList, connection);
                if (locationListTest != null)
                {
                    List<int> idList = new List<int>();
                    int smartphoneId = -1;
                    int count = 0;
                    // The counter resets whenever SmartphoneId changes, so it needs each
                    // smartphone's rows to come back one after another. With a maximum of 3 and 5
                    // rows for one smartphone, the 4th and 5th rows in the returned order are
                    // deleted.
                    foreach (SmartphoneLocationHistory value in locationListTest)
                    {
                        if (smartphoneId != value.SmartphoneId)
                        {
                            count = 0;
                            smartphoneId = value.SmartphoneId;
                        }

                        count++;
                        if (count  > maxNumberOfLocationHistory)
                        {
                            idList.Add(value.Id);
                        }
                    }

                    _dataBaseManager.SmartphoneLocationHistoryDataTableAdapter.DeleteSmartphoneLocationHistoryById(idList, connection);
                }
            }
        }

        /// <summary>
        /// Resets the fail counter to 0, but only for smartphones whose passed object shows a count
        /// above 0, which saves a write for each one already at 0.
        /// </summary>
        public void UpdateSuccesfulItems(List<Smartphone> smartphoneList)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null || smartphoneList == null)
                return;

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                foreach (Smartphone smartphone in smartphoneList)
                {
                    if (smartphone.NumberOfFails > 0)
                    {
                        List<int> smartphoneIdList = new List<int>();
                        smartphoneIdList.Add(smartphone.Id);
                        _dataBaseManager.SmartphoneTableAdapter.UpdateNumberOfFailsQuery(smartphoneIdList, 0, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of smartphones based on a list of group id's.
        /// </summary>
        /// <param name="groupIdList">List of group id's.</param>
        /// <param name="startIndex">The number of the first object that will be included in the list. May not be less than zero. When null all objects from the beginning of the sorted list are taken. Default is null.</param>
        /// <param name="count">The number of objects that will be included in the returned list, starting at <paramref name="startIndex"/>. When null all objects until the end of the sorted list are returned. May not be less than zero. Default is null.</param>
        /// <param name="smartphoneSortType">The <see cref="SmartphoneSortType"/> to use when filling the list. Default is None.</param>
        /// <param name="isAscending">True if sorted accessending, false if desccending. Default is true.</param>
        /// <returns>List of smartphones.</returns>
        public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null, SmartphoneSortType smartphoneSortType = SmartphoneSortType.NoSort, bool isAscending = true)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                foreach (int value in groupIdList)
                {
                    return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByGroupId(connection, value, startIndex, count, smartphoneSortType, isAscending);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads one page of smartphones for the named app, using the same paging and sort
        /// arguments as the group based list above.
        /// </summary>
        public List<Smartphone> GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListBySmartphoneApp(connection, smartphoneAppName, startIndex, count, smartphoneSortType, isAscending);
            }
        }

        /// <summary>
        /// Gets a list of smartphones based on a list of group id's.
        /// </summary>
        /// <param name="groupIdList">List of group id's.</param>
        /// <returns>List of smartphones.</returns>
        public List<Smartphone> GetSmartphoneListByGroupIdListInternal(List<int> groupIdList)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByGroupIdList(groupIdList, connection);
            }
        }

        /// <summary>
        /// This lookup and the ones below pass straight to the adapter without opening a connection
        /// here, returning null only when the adapter is missing.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByPushIdList(List<string> pushIdList)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByPushIdList(pushIdList);
        }

        public List<Smartphone> GetSmartphoneListByActiveOutputIdList(int alertId, OutputType outputType, int? aseId = null)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByActiveOutputIdList(alertId, outputType, aseId);
        }

        public List<Smartphone> GetSmartphoneListByUniqueIdentifier(string uniqueIdentifier)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return null;

            return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);
        }

        public List<int> GetGroupIdListBySmartphoneId(int id)
        {
            if (_dataBaseManager.SmartphonesGroupsTableAdapter == null)
                return null;

            return _dataBaseManager.SmartphonesGroupsTableAdapter.GetGroupIdList(id);
        }

        /// <summary>
        /// Runs two independent passes, each of which ends in DeleteSmartphoneById, so the group
        /// links, history and GIS information of the chosen smartphones are removed as well.
        /// </summary>
        public void CleanupInvalidSmartphones(int maxNumberOfFails, int expirationTime)
        {
            if (_dataBaseManager.SmartphoneTableAdapter == null)
                return;

            // A limit of zero or less turns the check by fail count off.
            if (maxNumberOfFails > 0)
            {
                List<Smartphone> smartphoneListFromDatabase = _dataBaseManager.SmartphoneTableAdapter.GetInvalidSmartphoneList(maxNumberOfFails);
                if (smartphoneListFromDatabase != null && smartphoneListFromDatabase.Count > 0)
                {
                    List<int> smartphoneIdList = new List<int>();
                    foreach (Smartphone smartphone in smartphoneListFromDatabase)
                    {
                        smartphoneIdList.Add(smartphone.Id);
                    }

                    DeleteSmartphoneById(smartphoneIdList);
                }
            }

            // An expiration time of zero or less turns the check by expiration off; a smartphone
            // found by both passes is deleted in the first and is not expected to be returned
            // again in the second.
            if (expirationTime > 0)
            {
                List<Smartphone> smartphoneListFromDatabase = _dataBaseManager.SmartphoneTableAdapter.GetExpiredSmartphoneList(expirationTime);
                if (smartphoneListFromDatabase != null && smartphoneListFromDatabase.Count > 0)
                {
                    List<int> smartphoneIdList = new List<int>();
                    foreach (Smartphone smartphone in smartphoneListFromDatabase)
                    {
                        smartphoneIdList.Add(smartphone.Id);
                    }

                    DeleteSmartphoneById(smartphoneIdList);
                }
            }
        }

        public List<Smartphone> GetSmartphoneListByKind(SmartphoneKind kind)
        {
            return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneListByKind(kind);
        }

        /// <summary>
        /// Gets the amount of smartphones allocated by a certain app
        /// </summary>
        public int GetSmartphoneCountByApp(string smartphoneAppName)
        {
            // The count is read on a new connection, which the using block disposes once the count
            // is returned.
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SmartphoneTableAdapter.GetSmartphoneCountByApp(connection, smartphoneAppName);
            }
        }
    }
}
