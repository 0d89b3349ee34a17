using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DAL;
using System.Linq;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    /// <summary>
    /// Datamanager for all Database access and transformation to data that is used by service
    /// </summary>
    public class SmsDataManager
    {
        /// <summary>
        /// Every method reads the table adapters through this manager on each call, so a null
        /// adapter is checked at call time rather than in the constructor.
        /// </summary>
        private readonly DatabaseManager dataBaseManager;

        #region Init Methods

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="dataBaseManager"></param>
        public SmsDataManager(DatabaseManager dataBaseManager)
        {
            this.dataBaseManager = dataBaseManager;
        }

        #endregion

        #region Confirm Sms

        /// <summary>
        /// Delete all SmsConfirmations before the specified datetime
        /// </summary>
        /// <param name="dateTime"></param>
        public void DeleteSmsConfirmations(DateTime dateTime)
        {
            dataBaseManager.SmsConfirmationsTableAdapter.DeleteSmsListByDate(dateTime);
        }

        /// <summary>
        /// Create SmsConfirmation
        /// </summary>
        /// <param name="groupAlias"></param>
        /// <param name="sms"></param>
        /// <param name="keyword"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public bool CreateSmsConfirmation(int groupAlias, Sms sms, string keyword, DateTime dateTime)
        {
            // Returns false instead of throwing when the adapter, alias or phone number is
            // missing, so callers only ever see a boolean.
            if (dataBaseManager.SmsConfirmationsTableAdapter == null) return false;
            if (groupAlias < 0 || string.IsNullOrEmpty(sms.PhoneNumber)) return false;

            // A number already subscribed to the group is not confirmed again; the lookup must run
            // before the insert to prevent a duplicate pending confirmation.
            var smsList = dataBaseManager.SmsTableAdapter.GetSmsListByGroupAliasAndPhoneNumber(new List<int> {groupAlias}, sms.PhoneNumber);
            if (smsList == null || smsList.Count == 0)
            {
                // The result of GetGroupId is ignored, and groupId alone decides the branch; a
                // negative id is treated as an unknown alias.
                dataBaseManager.GroupsTableAdapter.GetGroupId(groupAlias, out int groupId);
                if (groupId >= 0)
                {
                    sms.GroupId = groupId;
                    var smsId = dataBaseManager.SmsConfirmationsTableAdapter.InsertAndReturnId(sms, keyword, dateTime);
                    if (smsId != null)
                        return true;
                }
                else
                    Logger.LogInformation($"Group with alias {groupAlias} not found in database");
            }
            else
                Logger.LogInformation($"Phone Number {sms.PhoneNumber} already added to group with alias {groupAlias}");
            // Reached on an unknown group, on an existing number, or when the insert returns no
            // id.
            return false;
        }

        /// <summary>
        /// Get Sms from sms notification service by phoneNumber and keyword
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Sms ConfirmSms(string phoneNumber, string keyword)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }
            // A null id means no pending confirmation matched both the number and the keyword.
            var smsId = dataBaseManager.SmsTableAdapter.ConfirmSms(phoneNumber, keyword);
            if (smsId != null)
            {
                // The row is read back by id so the caller gets the stored values, not the input
                // object.
                var smsList = GetSmsListByIds(new List<int> {(int) smsId});
                if (smsList.Count == 1)
                    return smsList[0];
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Adds a sms to a group
        /// </summary>
        /// <param name="groupAlias">Groupalias</param>
        /// <param name="sms">Sms</param>
        /// <param name="sendEvent">Passed on to AddSmsToGroup</param>
        /// <returns>The Sms that was added. Null if it failed</returns>
        public Sms AddSmsToGroupByGroupAlias(int groupAlias, Sms sms, bool sendEvent)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            if (groupAlias < 0 || string.IsNullOrEmpty(sms.PhoneNumber))
            {
                return null;
            }

            // The group id is assigned even if negative; AddSmsToGroup then rejects it through its
            // GroupId < 0 check.
            dataBaseManager.GroupsTableAdapter.GetGroupId(groupAlias, out var groupId);
            sms.GroupId = groupId;

            return AddSmsToGroup(sms, sendEvent);
        }

        /// <summary>
        /// Adds a sms to a group
        /// </summary>
        /// <param name="sms">Sms</param>
        /// <param name="sendEvent">Not used; the sms is always inserted without event</param>
        /// <returns>The Sms that was added. Null if it failed</returns>
        public Sms AddSmsToGroup(Sms sms, bool sendEvent)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            if (sms.GroupId < 0 || string.IsNullOrEmpty(sms.PhoneNumber))
            {
                return null;
            }

            // The second argument is always false here, whatever sendEvent holds.
            var smsId = dataBaseManager.SmsTableAdapter.InsertAndReturnId(sms, false);

            if (smsId != null)
            {
                var smsList = GetSmsListByIds(new List<int>() { (int)smsId });
                if (smsList.Count == 1)
                {
                    return smsList[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a list of sms to a group. VERY EXPENSIVE CALL if list is thousands, Response may take > 30 seconds
        /// </summary>
        /// <param name="groupId">Id of the group</param>
        /// <param name="smsList">List of Sms</param>
        /// <returns>List of Sms whose phone numbers were not yet in the database</returns>
        public List<Sms> AddSmsListToGroup(int groupId, List<Sms> smsList)
        {
            var existingSmsList = new List<Sms>();

            // A single item goes through AddSmsToGroup and is returned when inserted, so the
            // one-item result differs from the bulk branch.
            if (smsList.Count == 1)
            {
                foreach (var sms in smsList)
                {
                    sms.GroupId = groupId;
                    var insertedSms = AddSmsToGroup(sms, true);

                    if (insertedSms != null)
                    {
                        existingSmsList.Add(insertedSms);
                    }
                }
            }
            else
            {
                var phoneNumbers = new List<string>();
                foreach (var sms in smsList)
                {
                    sms.GroupId = groupId;
                    phoneNumbers.Add(sms.PhoneNumber);
                }

                // Numbers already in the group are removed from phoneNumbers, which then holds
                // only the new ones for the final lookup.
                var insertedSmsList = dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdAndPhoneNumbers(groupId, phoneNumbers);
                // Remove the existing items from the new items
                if (insertedSmsList != null)
                {
                    foreach (var sms in insertedSmsList)
                    {
                        // Remove drops only the first match, so a number given twice in the input
                        // stays in the list once.
                        if (phoneNumbers.Contains(sms.PhoneNumber))
                        {
                            phoneNumbers.Remove(sms.PhoneNumber);
                        }
                    }
                }

                // Insert all Sms, 100 at a time
                int amountToInsert = smsList.Count / 100;
                // The whole input list is inserted, including numbers found above; 250 items give
                // two batches of 100 and then one batch of 50.
                for (int i = 0; i < amountToInsert; i++)
                {
                    var smsToInsert = new Sms[100];
                    smsList.CopyTo(i * 100, smsToInsert, 0, 100);
                    dataBaseManager.SmsTableAdapter.Insert(smsToInsert);
                }

                // Zero when the count is an exact multiple of 100, so no empty batch is sent.
                int itemsLeft = smsList.Count - (amountToInsert * 100);
                if (itemsLeft > 0)
                {
                    var smsToInsert = new Sms[itemsLeft];
                    smsList.CopyTo(amountToInsert * 100, smsToInsert, 0, itemsLeft);
                    dataBaseManager.SmsTableAdapter.Insert(smsToInsert);
                }

                // Needs to return all Phone numbers that were not yet in database, so the pagination can be recalculated.
                if (phoneNumbers.Count > 0)
                {
                    // When every number already existed, phoneNumbers is empty and the result
                    // stays an empty list.
                    existingSmsList = dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdAndPhoneNumbers(groupId, phoneNumbers);
                }
            }

            return existingSmsList;
        }

        /// <summary>
        /// Deletes the sms with the given ids
        /// </summary>
        /// <param name="list"></param>
        public void DeleteSmsById(List<int> list)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return;
            }

            dataBaseManager.SmsTableAdapter.DeleteSmsListById(list);
        }

        /// <summary>
        /// Deletes multiple sms.
        /// </summary>
        /// <param name="smsList"></param>
        /// <returns></returns>
        public List<Sms> DeleteSmsListByGroupIdAndPhoneNumber(List<Sms> smsList)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            var deletedSms = new List<Sms>();
            foreach (var sms in smsList)
            {
                // Each entry is deleted by its own group and number, one round trip per item.
                deletedSms.AddRange(DeleteSmsByGroupIdAndPhoneNumber(new List<int>() { sms.GroupId }, sms.PhoneNumber));
            }
            return deletedSms;
        }

        /// <summary>
        /// Deletes a sms and returns a list (always a list with 1 item) of sms that are deleted
        /// </summary>
        /// <param name="groupIds">Id of the group</param>
        /// <param name="phoneNumber">The Phone Number</param>
        /// <returns>List with deleted sms</returns>
        public List<Sms> DeleteSmsByGroupIdAndPhoneNumber(List<int> groupIds, string phoneNumber)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            // The rows are read before the delete because afterwards they can no longer be fetched
            // and returned.
            var sms = dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdAndPhoneNumber(groupIds, phoneNumber);
            dataBaseManager.SmsTableAdapter.DeleteByGroupIdAndPhoneNumber(groupIds, phoneNumber);

            return sms;
        }

        /// <summary>
        /// Deletes a sms and returns a list (always a list with 1 item) of sms that are deleted
        /// </summary>
        /// <param name="groupAliases">Alias of the group</param>
        /// <param name="phoneNumber">The Phone Number</param>
        /// <returns>List with deleted sms</returns>
        public List<Sms> DeleteSmsByGroupAliasesAndPhoneNumber(List<int> groupAliases, string phoneNumber)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            // Read first for the same reason as the group id variant: the deleted rows are
            // returned to the caller.
            var sms = dataBaseManager.SmsTableAdapter.GetSmsListByGroupAliasAndPhoneNumber(groupAliases, phoneNumber);
            dataBaseManager.SmsTableAdapter.DeleteByGroupAliasAndPhoneNumber(groupAliases, phoneNumber);

            return sms;
        }

        /// <summary>
        /// Updates a sms and returns the sms that is updated
        /// </summary>
        /// <param name="sms"></param>
        /// <returns>The updated sms</returns>
        public Sms UpdateSms(Sms sms)
        {
            SmsTableAdapter smsTableAdapter = dataBaseManager.SmsTableAdapter;
            if (smsTableAdapter == null)
            {
                return null;
            }

            smsTableAdapter.UpdateQuery(sms);

            // Reloads the row so the result reflects what was stored; null if the id does not
            // exist.
            return GetSms(sms.Id);
        }

        /// <summary>
        /// Updates a list of sms and returns the sms that are updated or created
        /// </summary>
        /// <param name="smsList"></param>
        /// <returns>The updated or created sms</returns>
        public List<Sms> UpdateSmsListByGroupIdAndPhoneNumber(List<Sms> smsList)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            var updatedSms = new List<Sms>();
            foreach (var sms in smsList)
            {
                // A positive row count means an existing row was updated; zero falls through to an
                // insert, making this an upsert.
                if (dataBaseManager.SmsTableAdapter.UpdateByGroupIdAndPhoneNumberQuery(sms) > 0)
                {
                    var newSms = dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdAndPhoneNumber(new List<int> { sms.GroupId },
                        sms.PhoneNumber);
                    // Assumes the reread after a successful update finds at least one row.
                    updatedSms.Add(newSms[0]);
                }
                else
                {
                    var newSmsId = dataBaseManager.SmsTableAdapter.InsertAndReturnId(sms, false);
                    if (newSmsId != null)
                    {
                        // The inserted input object gets the new id and is returned as-is, without
                        // being reread.
                        sms.Id = (int)newSmsId;
                        updatedSms.Add(sms);
                    }
                }
            }
            
            return updatedSms;
        }

        /// <summary>
        /// Update or create a sms.
        /// </summary>
        /// <param name="sms"></param>
        public void UpdateOrCreateSms(Sms sms)
        {
            // There is no null check on the adapter here, unlike the other methods.
            var existingSms = dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdAndPhoneNumber(new List<int> { sms.GroupId }, sms.PhoneNumber);
            if (existingSms.Count > 0)
            {
                var existingItem = existingSms[0];

                // Blank or null incoming values never overwrite stored ones, so a partial object
                // updates only the fields it sets.
                if (!string.IsNullOrWhiteSpace(sms.CountryCode))
                    existingItem.CountryCode = sms.CountryCode;

                if (!string.IsNullOrWhiteSpace(sms.Description))
                    existingItem.Description = sms.Description;

                if (!string.IsNullOrWhiteSpace(sms.LanguageCode))
                    existingItem.LanguageCode = sms.LanguageCode;

                if (sms.Latitude != null)
                    existingItem.Latitude = sms.Latitude;

                if (sms.Longitude != null)
                    existingItem.Longitude = sms.Longitude;

                if (sms.Radius != null)
                    existingItem.Radius = sms.Radius;

                dataBaseManager.SmsTableAdapter.UpdateQuery(existingItem);
            }
            else
            {
                dataBaseManager.SmsTableAdapter.InsertAndReturnId(sms, false);
            }
        }

        /// <summary>
        /// Get all sms by group id list
        /// </summary>
        /// <param name="groupIdList"></param>
        /// <returns></returns>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            return dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdList(groupIdList);
        }

        /// <summary>
        /// Get all sms by group id list
        /// </summary>
        /// <param name="groupIdList"></param>
        /// <param name="startIndex">index (inclusive) for items in list</param>
        /// <param name="count">amount of items per page</param>
        /// <returns></returns>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            return dataBaseManager.SmsTableAdapter.GetSmsListByGroupIdList(groupIdList, startIndex, count);
        }
        
        /// <summary>
        /// Get Sms list by activeOutputIds
        /// </summary>
        /// <param name="alertId"></param>
        /// <param name="aseId"></param>
        /// <returns></returns>
        public List<Sms> GetSmsListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            return dataBaseManager.SmsTableAdapter.GetSmsListByActiveOutputIdList(alertId, aseId);
        }

        internal Sms GetSms(int smsId)
        {
            var smsList = GetSmsListByIds(new List<int>() { smsId });

            // Null when the adapter is missing or the id is not found.
            if(smsList != null && smsList.Count > 0)
                return smsList[0];
            return null;
        }

        internal List<Sms> GetSmsListByIds(List<int> idList)
        {
            if (dataBaseManager.SmsTableAdapter == null)
            {
                return null;
            }

            return dataBaseManager.SmsTableAdapter.GetSmsListById(idList);
        }
    }
}
