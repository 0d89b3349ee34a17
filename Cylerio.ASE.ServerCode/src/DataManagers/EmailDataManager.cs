/*
 * Wraps the email, confirmation and group table adapters of a shared DatabaseManager so callers
 * can register pending confirmations, confirm them, add, update, delete and look up the email
 * entries of a group. Most methods return null or false when the adapter they need is null or the
 * input fails basic checks, instead of throwing. Methods that return a single added or changed
 * Email read the row back through GetEmailsById or GetEmail, so the caller gets the stored row
 * rather than the object it passed in. Group aliases are turned into group ids through
 * GroupsTableAdapter.GetGroupId before anything is inserted.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class EmailDataManager
    {
        /// <summary>
        /// Every adapter is read from this manager on each call, so most methods check the adapter
        /// they use for null before touching it.
        /// </summary>
        private readonly DatabaseManager _dataBaseManager;

        public EmailDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        /// <summary>
        /// Passes the date straight to DeleteEmailListByDate; which confirmation rows match that
        /// date is decided by the adapter.
        /// </summary>
        public void DeleteEmailConfirmations(DateTime dateTime)
        {
            _dataBaseManager.EmailConfirmationsTableAdapter.DeleteEmailListByDate(dateTime);
        }

        /// <summary>
        /// Returns true only when the address is not yet in the group with this alias, the alias
        /// resolves to a group id of 0 or more, and the insert returns an id. For example, alias 5
        /// with an address already in that group logs a message and returns false.
        /// </summary>
        public bool CreateEmailConfirmation(int groupAlias, string emailAddress, string description, Guid guid, DateTime dateTime)
        {
            if (_dataBaseManager.EmailConfirmationsTableAdapter == null)
            {
                return false;
            }

            if (groupAlias < 0 || string.IsNullOrEmpty(emailAddress))
            {
                return false;
            }

            //check if email is in database
            var emailList = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupAliasAndEmailAddress(new List<int> { groupAlias }, emailAddress);

            // A null result and an empty list both mean the address is not yet in the group.
            if (emailList == null || emailList.Count == 0)
            {
                //email not in database so add it
                _dataBaseManager.GroupsTableAdapter.GetGroupId(groupAlias, out var groupId);

                // GetGroupId hands back the id through the out parameter, and a negative value is
                // treated as an unknown alias.
                if (groupId >= 0)
                {
                    // Only the description, group id and address are set; the id of -1 and the
                    // null fields are placeholders for the insert.
                    var email = new Email(-1, null, null, null, description, null, null, groupId, null, emailAddress, null, null);
                    // The row goes to the confirmations adapter together with the Guid and date,
                    // not to the emails adapter; ConfirmEmail later takes the same Guid.
                    var emailId = _dataBaseManager.EmailConfirmationsTableAdapter.InsertAndReturnId(email, guid, dateTime);
                    
                    if (emailId != null)
                    {
                        return true;
                    }
                }
                else
                {
                    Logger.LogInformation($"Group with alias {groupAlias} not found in database");
                }
            }
            else
            {
                Logger.LogInformation($"Email Address {emailAddress} already added to group with alias {groupAlias}");
            }

            return false;
        }
        
        /// <summary>
        /// Hands the Guid to ConfirmEmailAddress and, when that returns an id, reads the email
        /// back. Returns null when the adapter is missing, when no id comes back, or when the
        /// lookup does not yield exactly one row.
        /// </summary>
        public Email ConfirmEmail(Guid emailGuid)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            var emailId = _dataBaseManager.EmailsTableAdapter.ConfirmEmailAddress(emailGuid);
            if (emailId != null)
            {
                var emails = GetEmailsById(new List<int> { (int)emailId });
                if (emails.Count == 1)
                {
                    return emails[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the resolved group id onto the caller's Email object before delegating. An alias
        /// that resolves to a negative id is then rejected by AddEmailToGroup's GroupId check,
        /// which returns null.
        /// </summary>
        public Email AddEmailToGroupByGroupAlias(int groupAlias, Email email, bool sendEvent)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            if (groupAlias < 0 || string.IsNullOrEmpty(email.EmailAddress))
            {
                return null;
            }

            _dataBaseManager.GroupsTableAdapter.GetGroupId(groupAlias, out var groupId);
            email.GroupId = groupId;

            return AddEmailToGroup(email, sendEvent);
        }

        public Email AddEmailToGroup(Email email, bool sendEvent)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            if (email.GroupId < 0 || string.IsNullOrEmpty(email.EmailAddress))
            {
                return null;
            }
           
            // The second argument is passed as false, and the new row is then read back by its
            // returned id.
            var id = _dataBaseManager.EmailsTableAdapter.InsertAndReturnId(email, false);

            if (id != null)
            {
                var emails = GetEmailsById(new List<int> { (int)id });
                if (emails.Count == 1)
                {
                    return emails[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Every email in the list has its GroupId overwritten with groupId. A single email goes
        /// through AddEmailToGroup. Any other count, including zero, takes the bulk path, which
        /// skips addresses already in the group and repeated addresses, then inserts the rest in
        /// batches of 100. An empty list inserts nothing and returns an empty list.
        /// </summary>
        public List<Email> AddEmailListToGroup(int groupId, List<Email> emailList)
        {
            var addedEmails = new List<Email>();

            if (emailList.Count == 1)
            {
                //adding only one email
                foreach (var email in emailList)
                {
                    email.GroupId = groupId;

                    var addedEmail = AddEmailToGroup(email, true);

                    if (addedEmail != null)
                    {
                        addedEmails.Add(addedEmail);
                    }
                }
            }
            else
            {
                //adding many emails
                
                var uniqueEmails = new List<string>();
                // The collected addresses may contain repeats; these are removed later through
                // seenAddresses.
                foreach (var email in emailList)
                {
                    email.GroupId = groupId;
                    uniqueEmails.Add(email.EmailAddress);
                }

                //remove emails that are already added.
                var existingEmails = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupIdAndEmailAddresses(groupId, uniqueEmails);
                
                if (existingEmails != null)
                {
                    foreach (var email in existingEmails)
                    {
                        // RemoveAll drops every occurrence of an address that is already in the
                        // group.
                        if (uniqueEmails.Contains(email.EmailAddress))
                        {
                            uniqueEmails.RemoveAll(a => a == email.EmailAddress);
                        }
                    }
                }

                //add the unique emails
                //because of parameter limitation insert is split up into smaller batches when es many emails
                var emailsToAdd = new List<Email>();
                // Keeps only the first Email object for each address. For [a, b, a] with b already
                // in the group, uniqueEmails is [a, a] and emailsToAdd holds only the first a.
                var seenAddresses = new HashSet<string>();
                foreach (var email in emailList)
                {
                    if (uniqueEmails.Contains(email.EmailAddress) && seenAddresses.Add(email.EmailAddress))
                    {
                        emailsToAdd.Add(email);
                    }
                }

                // Number of full batches of 100. For 250 emails this gives 2 batches, indices 0–99
                // and 100–199, and a rest batch of 50 for indices 200–249.
                var batches = emailsToAdd.Count / 100;

                for (var i = 0; i < batches; i++)
                {
                    var emailArray = new Email[100];
                    emailsToAdd.CopyTo(i * 100, emailArray, 0, 100);
                    // The result of Insert is not read, so a failed batch does not stop later
                    // batches from being inserted.
                    _dataBaseManager.EmailsTableAdapter.Insert(emailArray);
                }

                var restBatch = emailsToAdd.Count - batches * 100;
                if (restBatch > 0)
                {
                    var restEmailArray = new Email[restBatch];
                    emailsToAdd.CopyTo(batches * 100, restEmailArray, 0, restBatch);
                    _dataBaseManager.EmailsTableAdapter.Insert(restEmailArray);
                }

                //get the added emails
                if (uniqueEmails.Count > 0)
                {
                    // Reads back only the addresses that were newly inserted; rows that already
                    // existed are not returned. If the adapter returns null, the caller gets null
                    // instead of the empty list.
                    addedEmails = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupIdAndEmailAddresses(groupId, uniqueEmails);
                } 
            }

            return addedEmails;
        }

        /// <summary>
        /// Returns silently when the adapter is missing; nothing is reported about how many rows
        /// were deleted.
        /// </summary>
        public void DeleteEmailById(List<int> list)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return;
            }

            _dataBaseManager.EmailsTableAdapter.DeleteEmailListById(list);
        }

        /// <summary>
        /// Deletes the emails by group ids and email address.
        /// Note: The email address confirmation are also removed.
        /// </summary>
        /// <param name="groupIds">The group ids.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <returns></returns>
        public List<Email> DeleteEmailByGroupIdsAndEmailAddress(List<int> groupIds, string emailAddress)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            // The rows are read before they are deleted so they can be returned; doing the delete
            // first would leave nothing to read.
            var emails = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupIdAndEmailAddress(groupIds, emailAddress);
            _dataBaseManager.EmailsTableAdapter.DeleteByGroupIdAndEmailAddress(groupIds, emailAddress);
            return emails;
        }

        /// <summary>
        /// Follows the same read-then-delete order as the group-id variant, but matches on group
        /// aliases and an email address.
        /// </summary>
        public List<Email> DeleteEmailByGroupAliasesAndPhoneNumber(List<int> groupAliases, string emailAddress)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            var emails = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupAliasAndEmailAddress(groupAliases, emailAddress);
            _dataBaseManager.EmailsTableAdapter.DeleteByGroupAliasAndEmailAddress(groupAliases, emailAddress);
            return emails;
        }

        /// <summary>
        /// Writes the changes, then reads the row back by Id; returns null if the adapter is
        /// missing or the row is not found.
        /// </summary>
        public Email UpdateEmail(Email email)
        {
            var emailDataTable = _dataBaseManager.EmailsTableAdapter;

            if (emailDataTable == null)
            {
                return null;
            }

            emailDataTable.UpdateQuery(email);
            return GetEmail(email.Id);
        }

        /// <summary>
        /// Finds entries by the email's GroupId and address. If any exist, the first one is updated
        /// by copying over only non-blank text fields and numeric fields that have a value;
        /// otherwise the email is inserted. For example, an incoming Description of "" with Radius
        /// 5 keeps the stored description and sets the radius to 5.
        /// </summary>
        public void UpdateOrCreateEmail(Email email)
        {
            var emails = _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupIdAndEmailAddress(new List<int> { email.GroupId }, email.EmailAddress);

            if (emails.Count > 0)
            {
                // When several rows match, only the first one is merged and updated.
                var currentEmail = emails[0];

                if (!String.IsNullOrWhiteSpace(email.CountryCode))
                {
                    currentEmail.CountryCode = email.CountryCode;
                }
                if (!String.IsNullOrWhiteSpace(email.Description))
                {
                    currentEmail.Description = email.Description;
                }
                if (!String.IsNullOrWhiteSpace(email.LanguageCode))
                {
                    currentEmail.LanguageCode = email.LanguageCode;
                }
                if (email.Latitude.HasValue)
                {
                    currentEmail.Latitude = email.Latitude;
                }
                if (email.Longitude.HasValue)
                {
                    currentEmail.Longitude = email.Longitude;
                }
                if (email.Radius.HasValue)
                {
                    currentEmail.Radius = email.Radius;
                }

                _dataBaseManager.EmailsTableAdapter.UpdateQuery(currentEmail);
            }
            else
            {
                _dataBaseManager.EmailsTableAdapter.InsertAndReturnId(email, false);
            }
        }

        /// <summary>
        /// startIndex and count are passed through unchanged for paging; when they are null, the
        /// adapter decides what that means.
        /// </summary>
        public List<Email> GetEmailListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.EmailsTableAdapter.GetEmailListByGroupIdList(groupIdList, startIndex, count);
        }

        public List<Email> GetEmailListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            if (_dataBaseManager.EmailsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.EmailsTableAdapter.GetEmailListByActiveOutputIdList(alertId, aseId);
        }
        
        /// <summary>
        /// Returns the first row for the id, or null when there is none or the adapter is missing.
        /// </summary>
        internal Email GetEmail(int emailId)
        {
            var emails = GetEmailsById(new List<int> { emailId });

            if (emails != null && emails.Count > 0)
            {
                return emails[0];
            }

            return null;
        }

        internal List<Email> GetEmailsById(List<int> idList)
        {
            // The null-conditional yields null when the adapter is missing, instead of throwing.
            return _dataBaseManager.EmailsTableAdapter?.GetEmailsById(idList);
        }
    }
}
