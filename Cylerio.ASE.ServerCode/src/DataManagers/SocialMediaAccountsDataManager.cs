/*
 * Keeps social media accounts and their group memberships in step with the database through the
 * accounts and account-group table adapters of a shared DatabaseManager. In the main path,
 * AddSocialMediaAccountListToGroup sorts incoming accounts into stored ones, matched on
 * PostInformation and Kind, and new ones. It inserts the new ones in batches of 100, links both
 * sets to the given groups, and returns the rows re-read by unique identifier. Removing accounts
 * from groups also deletes the accounts that the link adapter reports afterwards. The other
 * methods mostly pass their lists straight to the adapters.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SocialMediaAccountsDataManager
    {
        private readonly DatabaseManager _dataBaseManager;

        public SocialMediaAccountsDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        public List<SocialMediaAccount> AddSocialMediaAccountListToGroup(List<int> groupIdList,
            List<SocialMediaAccount> socialMediaAccountList)
        {
            // Environment.TickCount is in milliseconds; the difference is logged at the end as the
            // method's duration.
            var time = System.Environment.TickCount;
            
            // Returns null, not an empty list, for null or empty input.
            if (socialMediaAccountList == null || socialMediaAccountList.Count == 0)
            {
                return null;
            }

            var updatedList = new List<SocialMediaAccount>();
            var insertList = new List<SocialMediaAccount>();

            // Fetches the stored rows for the whole input in one query, and the matching below is
            // done in memory. If this returns null, both lists stay empty, so nothing is inserted
            // or updated, but the final lookup still runs.
            var getSocialMediaAccounts =
                _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByUniqueIdentifier(socialMediaAccountList);

            if (getSocialMediaAccounts != null)
            {
                foreach (var socialMedia in socialMediaAccountList)
                {
                    // Accounts without PostInformation go into neither list, so they are neither
                    // stored nor linked to groups.
                    if (string.IsNullOrWhiteSpace(socialMedia.PostInformation))
                    {
                        continue;
                    }

                    var exists = false;
                    foreach (var existingSocialMedia in getSocialMediaAccounts)
                    {
                        // A match needs both PostInformation and Kind to be equal. The first match
                        // wins, and its Id is copied onto the incoming object so that the later
                        // update targets that row.
                        if (socialMedia.PostInformation != existingSocialMedia.PostInformation
                            || socialMedia.Kind != existingSocialMedia.Kind)
                        {
                            continue;
                        }

                        exists = true;
                        socialMedia.Id = existingSocialMedia.Id;
                        updatedList.Add(socialMedia);
                        break;
                    }

                    if (exists == false)
                    {
                        // Only new accounts get a creation time, in UTC; the accounts being
                        // updated keep whatever value the incoming object carries.
                        socialMedia.CreationDateTime = System.DateTime.Now.ToUniversalTime();
                        insertList.Add(socialMedia);
                    }
                }
            }

            // ReSharper disable once PossibleLossOfFraction
            var insertCount100 = insertList.Count/100;

            for (var i = 0; i < insertCount100; i++)
            {
                var arrayObjects100 = new SocialMediaAccount[100];
                insertList.CopyTo(i*100, arrayObjects100, 0, 100);

                _dataBaseManager.SocialMediaAccountsTableAdapter.Insert(arrayObjects100);
            }

            // The remainder batch takes what the full batches left: for 250 accounts that is 250 -
            // 2*100 = 50 items, copied from index 200.
            var insertCountRest = insertList.Count - insertCount100*100;
            if (insertCountRest > 0)
            {
                var arrayObjectsRest = new SocialMediaAccount[insertCountRest];
                insertList.CopyTo(insertCount100*100, arrayObjectsRest, 0, insertCountRest);

                _dataBaseManager.SocialMediaAccountsTableAdapter.Insert(arrayObjectsRest);
            }

            // The new rows are re-read by unique identifier, and the Ids of the result are used to
            // create their group links.
            insertList = _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByUniqueIdentifier(insertList);

            if (insertList != null)
            {
                var ids = insertList.Select(item => item.Id).ToList();
                // Newly inserted accounts are linked with a plain insert; the matched existing
                // accounts below go through InsertIfNotExists instead.
                _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.Insert(ids, groupIdList);
            }

            _dataBaseManager.SocialMediaAccountsTableAdapter.UpdateQuery(updatedList);

            var updateIds = updatedList.Select(item => item.Id).ToList();
            _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.InsertIfNotExists(updateIds, groupIdList);

            // The result is re-read for the full input list, so it holds both inserted and updated
            // rows as stored.
            var asemarticles = _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByUniqueIdentifier(socialMediaAccountList);

            Cylerio.CommonLibrary.Logging.Logger.LogInformation("Time: " + (System.Environment.TickCount - time));

            return asemarticles;
        }

        public void RemoveSocialMediaAccountFromGroups(int socialMediaAccountId, List<int> groupIdList)
        {
            _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.RemoveSocialMediaAccountFromGroups(
                socialMediaAccountId, groupIdList);
        }

        /// <summary>
        /// Does nothing if either list is null or empty.
        /// </summary>
        public void RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, List<int> groupIdList)
        {
            if (socialMediaAccountIdList == null || socialMediaAccountIdList.Count == 0 || groupIdList == null ||
                groupIdList.Count == 0)
            {
                return;
            }

            _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.RemoveSocialMediaAccountFromGroups(
                socialMediaAccountIdList, groupIdList);

            // Runs after the removal, so the adapter sees the links as they stand once these
            // groups are detached. The ids it returns are then deleted from the accounts table.
            var notExistingIdList =
                _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.GetNotExistingIdList(socialMediaAccountIdList);
            _dataBaseManager.SocialMediaAccountsTableAdapter.DeleteSocialMediaAccountListById(notExistingIdList);
        }

        /// <summary>
        /// Link rows are deleted before account rows, both on the caller's connection. The return
        /// value is the account adapter's result only.
        /// </summary>
        public int DeleteSocialMediaAccountListById(DbConnection connection, List<int> idList)
        {
            _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.DeleteBySocialMediaAccountId(connection, idList);
            return _dataBaseManager.SocialMediaAccountsTableAdapter.DeleteSocialMediaAccountListById(connection, idList);
        }

        /// <summary>
        /// After the update the accounts are re-read by Id, so the returned objects come from the
        /// database rather than being the ones passed in.
        /// </summary>
        public List<SocialMediaAccount> UpdateSocialMediaAccounts(List<SocialMediaAccount> socialMediaAccounts)
        {
            var idList = new List<int>();
            _dataBaseManager.SocialMediaAccountsTableAdapter.UpdateQuery(socialMediaAccounts);

            foreach (var acc in socialMediaAccounts)
            {
                idList.Add(acc.Id);
            }

            return GetSocialMediaAccountListByIds(idList);
        }

        /// <summary>
        /// startIndex and count are passed through for paging; when they are null, the choice is
        /// left to the adapter.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupIdList, int? startIndex = null, int?count = null)
        {
            if (_dataBaseManager.SocialMediaAccountsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByGroupIdList(groupIdList, startIndex, count);
        }

        public List<SocialMediaAccount> GetSocialMediaAccountListByActiveOutputIdList(int alertId, OutputType outputType, int? aseId = null)
        {
            if (_dataBaseManager.SocialMediaAccountsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByActiveOutputIdList(alertId, outputType, aseId);
        }

        public List<int> GetGroupIdListBySocialMediaAccountId(int id)
        {
            if (_dataBaseManager.SocialMediaAccountsGroupsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.SocialMediaAccountsGroupsTableAdapter.GetGroupIdList(id);
        }

        /// <summary>
        /// Uses the same unique-identifier lookup as AddSocialMediaAccountListToGroup.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByAccessTokenAndKind(
            List<SocialMediaAccount> socialMediaAccounts)
        {
            return
                _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByUniqueIdentifier(socialMediaAccounts);
        }

        public List<SocialMediaAccount> GetSocialMediaAccountListByKind(DbConnection dbConnection,
            SocialMediaKind kind)
        {
            return _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByKind(
                dbConnection, kind);
        }

        #region privates

        private List<SocialMediaAccount> GetSocialMediaAccountListByIds(List<int> idList)
        {
            if (_dataBaseManager.SocialMediaAccountsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListById(idList);
        }

        #endregion
    }
}
