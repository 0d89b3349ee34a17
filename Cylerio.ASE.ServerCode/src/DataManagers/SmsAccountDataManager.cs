/*
 * Stores and reads SMS account records through the table adapters of a shared DatabaseManager,
 * opening a new connection for each public call. Create and update methods write a row and then
 * rebuild or re-read the account. The WithDomain variants first turn an MsDomainId into the
 * internal DomainId when only the MsDomainId is given. Reads that take no connection add domain
 * data afterwards: IsDomainDefault is set when a domain points to the account through its
 * SmsAccountId, and MsDomainId is copied from the domain whose Id matches the account's DomainId.
 * Deletes and the link methods also update the domains table, so a domain's default-account
 * reference follows the account rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SmsAccountDataManager
    {

        #region properties

        /// <summary>
        /// Supplies connections and both the SMS account and domain table adapters; every method
        /// goes through it.
        /// </summary>
        private readonly DatabaseManager _dataBaseManager;

        #endregion

        #region constructors

        public SmsAccountDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        #endregion
        #region CreateSmsAccount

        /// <summary>
        /// Inserts the account and returns a new instance that carries the database-assigned id
        /// plus the caller's field values. When the insert yields no id, control leaves the using
        /// block and the generic exception below is thrown.
        /// </summary>
        public SmsAccount CreateSmsAccount(SmsAccount smsAccount)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var newId = _dataBaseManager.SmsAccountsTableAdapter.InsertAndReturnId(connection, smsAccount);
                if (newId != null)
                {
                    // The returned object is built from the input values, not read back from the
                    // table.
                    return new SmsAccount(newId.Value, smsAccount.Name, smsAccount.Provider, smsAccount.Parameters, smsAccount.UserName, smsAccount.Password, smsAccount.From, smsAccount.MaximumNumberOfSms, smsAccount.Alias, smsAccount.DomainId);
                }
            }

            throw new Exception("Sms Account could not be created");
        }
        /// <summary>
        /// Same insert, but when the caller gives only an MsDomainId, the matching internal
        /// DomainId is looked up first and written onto the input object, so the caller's instance
        /// changes too. The result also carries the MsDomainId, and its IsDomainDefault is set to
        /// false.
        /// </summary>
        public SmsAccount CreateSmsAccountWithDomain(SmsAccount smsAccount)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                // Example: MsDomainId 42 with a null DomainId triggers the lookup. If DomainId is
                // already set, MsDomainId is not checked against it.
                if (smsAccount.MsDomainId != null && smsAccount.DomainId == null)
                {
                    smsAccount.DomainId = _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, (int)smsAccount.MsDomainId);
                }

                var newId = _dataBaseManager.SmsAccountsTableAdapter.InsertAndReturnId(connection, smsAccount);
                if (newId != null)
                {
                    return new SmsAccount(newId.Value, smsAccount.Name, smsAccount.Provider, smsAccount.Parameters, smsAccount.UserName, smsAccount.Password, smsAccount.From, smsAccount.MaximumNumberOfSms, smsAccount.Alias, smsAccount.DomainId)
                    {
                        MsDomainId = smsAccount.MsDomainId,
                        IsDomainDefault = false
                    };
                }
            }
            throw new Exception("Sms Account could not be created");
        }
        #endregion

        #region UpdateSmsAccount

        /// <summary>
        /// Writes the updated fields, then re-reads the row on the same connection. That overload
        /// returns the adapter's row without the domain enrichment, and returns null if the id no
        /// longer exists.
        /// </summary>
        public SmsAccount UpdateSmsAccount(SmsAccount smsAccount)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SmsAccountsTableAdapter.UpdateQuery(connection, smsAccount);
                return GetSmsAccount(connection, smsAccount.Id);
            }
        }
        /// <summary>
        /// Update path that guards domain moves. The current row is read first so its DomainId can
        /// be compared, and the call is refused when the account would change domain while some
        /// domain still references it.
        /// </summary>
        public SmsAccount UpdateSmsAccountWithDomain(SmsAccount smsAccount)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var smsAccounts = _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccounts(connection, new List<int>{smsAccount.Id});
                if (smsAccounts == null || smsAccounts.Count == 0)
                {
                    throw new Exception("Sms Account doesn't exist");
                }
                var oldSmsAccount = smsAccounts[0];

                if (smsAccount.MsDomainId != null && smsAccount.DomainId == null)
                {
                    smsAccount.DomainId = _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, (int)smsAccount.MsDomainId);
                }

                // This is a lifted int? comparison: null against null counts as equal, and null
                // against 5 as different. So setting or clearing a domain also runs the check
                // below.
                if (smsAccount.DomainId != oldSmsAccount.DomainId)
                {
                    var domains = _dataBaseManager.DomainsTableAdapter.GetDomainsBySmsAccountId(new List<int>() { oldSmsAccount.Id });
                    if (domains != null && domains.Count > 0)
                    {
                        throw new Exception("Sms Account is already used in a domain");
                    }
                }

                // A null, empty or whitespace Name routes to UpdateDomainIdQuery; any other name
                // writes through the full UpdateQuery.
                if (string.IsNullOrWhiteSpace(smsAccount.Name))
                {
                    _dataBaseManager.SmsAccountsTableAdapter.UpdateDomainIdQuery(connection, smsAccount);
                }
                else
                {
                    _dataBaseManager.SmsAccountsTableAdapter.UpdateQuery(connection, smsAccount);
                }
                
                // The re-read on this connection returns the unenriched row, so MsDomainId and
                // IsDomainDefault are set by hand below.
                oldSmsAccount = GetSmsAccount(connection, smsAccount.Id);

                if (smsAccount.MsDomainId != null)
                {
                    oldSmsAccount.MsDomainId = (int)smsAccount.MsDomainId;
                }
                oldSmsAccount.IsDomainDefault = false;

                return oldSmsAccount;
            }
        }
        #endregion

        #region DeleteSmsAccounts

        /// <summary>
        /// Deletes all listed accounts in one adapter call, then clears the SMS account reference
        /// of any domain that pointed to each id. An empty list still issues the delete but resets
        /// nothing.
        /// </summary>
        public void DeleteSmsAccounts(List<int> idList)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SmsAccountsTableAdapter.DeleteQuery(connection, idList);
                foreach (var smsAccountId in idList)
                {
                    _dataBaseManager.DomainsTableAdapter.ResetSmsAccountIdQuery(connection, smsAccountId);
                }
            }

        }

        public void DeleteSmsAccount(string name)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                // The id must be read before the delete, because once the row is gone the name can
                // no longer be resolved to the id needed for the domain reset.
                var smsAccountId = _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccountIdByName(connection, name);
                _dataBaseManager.SmsAccountsTableAdapter.DeleteQuery(connection, name);
                _dataBaseManager.DomainsTableAdapter.ResetSmsAccountIdQuery(connection, smsAccountId);
            }

        }

        #endregion

        #region GetSmsAccounts

        /// <summary>
        /// Returns the raw adapter result on the caller's connection; unlike the overload below, it
        /// fills in no IsDomainDefault or MsDomainId.
        /// </summary>
        public List<SmsAccount> GetSmsAccounts(System.Data.Common.DbConnection connection, IList<int> list)
        {
            return _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccounts(connection, list);

        }
        /// <summary>
        /// Loads the requested accounts, then walks every domain once to decorate them. Example: a
        /// domain with Id 5, MsgServerDomainId 42 and SmsAccountId 7 marks account 7 as
        /// IsDomainDefault and gives MsDomainId 42 to each loaded account whose DomainId is 5.
        /// Accounts that no domain matches stay as the adapter returned them.
        /// </summary>
        public List<SmsAccount> GetSmsAccounts(IList<int> list)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var smsAccounts = _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccounts(connection, list);

                var domains = _dataBaseManager.DomainsTableAdapter.GetDomains(connection, null);
                foreach (var domain in domains)
                {
                    if (domain.SmsAccountId != null)
                    {
                        var smsAccount = smsAccounts.Find(s => s.Id == domain.SmsAccountId);
                        if (smsAccount != null)
                        {
                            smsAccount.IsDomainDefault = true;
                        }
                    }

                    var domainSmsAccounts = smsAccounts.Where(s => s.DomainId == domain.Id);
                    foreach (var smsAccount in domainSmsAccounts)
                    {
                        smsAccount.MsDomainId = domain.MsgServerDomainId;
                    }                  
                }
                return smsAccounts;
            }
        }

        #endregion

        #region GetSmsAccount

        /// <summary>
        /// Opens its own connection but uses the unenriched path, so domain flags are not set.
        /// </summary>
        public SmsAccount GetSmsAccount(int id)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                return GetSmsAccount(connection, id);
            }
        }
        /// <summary>
        /// Shares the caller's connection and the unenriched overload; returns the first match, or
        /// null when the id is not found.
        /// </summary>
        public SmsAccount GetSmsAccount(System.Data.Common.DbConnection connection, int id)
        {
            var smsAccounts = GetSmsAccounts(connection, new List<int>() { id });
            if (smsAccounts.Count > 0)
            {
                return smsAccounts[0];
            }
            return null;
        }

        #endregion

        #region GetSmsAccountByAlias

        public List<SmsAccount> GetSmsAccountsByAlias(IList<int> aliases)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccountsByAlias(connection, aliases);
            }
        }

        /// <summary>
        /// Returns the first account for the alias, or null when none matches; no domain data is
        /// added.
        /// </summary>
        public SmsAccount GetSmsAccountByAlias(int alias)
        {
            var smsAccounts = GetSmsAccountsByAlias(new List<int>() { alias });
            if (smsAccounts.Count > 0)
            {
                return smsAccounts[0];
            }
            return null;
        }

        #endregion

        #region GetSmsAccountBasedOnDomain

        /// <summary>
        /// Applies the same domain decoration as GetSmsAccounts(IList&lt;int&gt;) to the accounts
        /// the adapter returns for the given MsDomainId.
        /// </summary>
        public List<SmsAccount> GetSmsAccountsByMsDomainId(int msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var smsAccounts = _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccountsByMsDomainId(connection, msDomainId);

                var domains = _dataBaseManager.DomainsTableAdapter.GetDomains(connection, null);
                foreach (var domain in domains)
                {
                    if (domain.SmsAccountId != null)
                    {
                        var smsAccount = smsAccounts.Find(s => s.Id == domain.SmsAccountId);
                        if (smsAccount != null)
                        {
                            smsAccount.IsDomainDefault = true;
                        }
                    }
                    var domainSmsAccounts = smsAccounts.Where(s => s.DomainId == domain.Id);
                    foreach (var smsAccount in domainSmsAccounts)
                    {
                        smsAccount.MsDomainId = domain.MsgServerDomainId;
                    }

                }
                return smsAccounts;
            }
        }

        #endregion

        #region GetSmsAccountByName

        /// <summary>
        /// Returns the first account whose name matches, or null once the connection has been
        /// disposed.
        /// </summary>
        public SmsAccount GetSmsAccountByName(string name)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var smsAccounts = _dataBaseManager.SmsAccountsTableAdapter.GetSmsAccountsByName(connection, name);
                if (smsAccounts.Count > 0)
                {
                    return smsAccounts[0];
                }
            }
            return null;
        }
       
        #endregion

        #region LinkSmsAccountToDomain

        /// <summary>
        /// Makes the account the SMS account of the domain with the given MsDomainId, but only if
        /// the account already belongs to that domain. Its DomainId must equal the id resolved from
        /// msDomainId; otherwise nothing is written and an exception is thrown.
        /// </summary>
        public void SetSmsAccountToDomain(int smsAccountId, int msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var smsAccount = GetSmsAccount(connection, smsAccountId);

                var domainId = _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, msDomainId);

                if (domainId != smsAccount.DomainId)
                {
                    throw new Exception("Sms Account does not belong to this Domain.");
                }

                _dataBaseManager.DomainsTableAdapter.UpdateSmsAccountIdByMsDomainId(connection, msDomainId, smsAccountId);
            }
        }

        #endregion

        #region ResetSmsAccountDomain

        /// <summary>
        /// Clears the SMS account reference of the domain with this MsDomainId; no SMS account row
        /// is changed.
        /// </summary>
        public void RemoveSmsAccountFromDomain(int msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.DomainsTableAdapter.ResetSmsAccountIdByMsDomainId(connection, msDomainId);
            }
        }

        #endregion

    }
}
