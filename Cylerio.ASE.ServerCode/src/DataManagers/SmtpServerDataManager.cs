/*
 * Stores and reads SMTP server records and their links to domains through a shared
 * DatabaseManager. Server fields go to the SMTP server table, while a separate servers-to-sites
 * adapter holds the domain links. The plain create and update keep those links in step with the
 * IsDefault flag. Reads by id and by MsDomainId load all domains after the servers and fill each
 * server's MsDomainIdList with the ids of the domains that list it; the alias and available-server
 * lookups return adapter results without that step. Single domain links can be added or removed,
 * addressed by internal domain id or by MsDomainId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Emails;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SmtpServerDataManager
    {

        #region properties

        private readonly DatabaseManager _dataBaseManager;

        /// <summary>
        /// Runs a fresh query with a null id list on every read and opens a new connection each
        /// time, so repeated access repeats the database work.
        /// </summary>
        public List<SmtpServer> AllSMTPServers { get { return GetSmtpServers(null); } }

        #endregion

        #region constructors

        public SmtpServerDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        #endregion

        #region CreateSmtpServer

        /// <summary>
        /// Inserts the server and, when it is marked IsDefault, links the new id through
        /// InsertDefaultSmtpServerWithAllDomains. It then returns a new instance built from the
        /// input and the assigned id. A null id skips both steps and ends in the exception below.
        /// </summary>
        public SmtpServer CreateSmtpServer(SmtpServer smtpServer)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var newId = _dataBaseManager.SmtpServerTableAdapter.InsertAndReturnId(connection, smtpServer);
                if (newId != null)
                {
                    if (smtpServer.IsDefault)
                    {
                        _dataBaseManager.SmtpServersSitesTableAdapter.InsertDefaultSmtpServerWithAllDomains(connection, newId.Value);
                    }

                    return new SmtpServer(smtpServer.Host, smtpServer.Port, smtpServer.AuthenticationEnabled, smtpServer.UserName, smtpServer.Password, smtpServer.MailFrom, smtpServer.IsDefault, newId.Value, smtpServer.Alias, smtpServer.Name, smtpServer.EnableSSL);
                }
            }

            throw new Exception("Smtp Server could not be created");
        }

        /// <summary>
        /// Inserts only the server row, with no domain links even when IsDefault is set; links are
        /// added separately, for example through AddSmtpServerToDomain.
        /// </summary>
        public SmtpServer CreateSmtpServerWithDomain(SmtpServer smtpServer)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var newId = _dataBaseManager.SmtpServerTableAdapter.InsertAndReturnId(connection, smtpServer);
                if (newId != null)
                {
                    return new SmtpServer(smtpServer.Host, smtpServer.Port, smtpServer.AuthenticationEnabled, smtpServer.UserName, smtpServer.Password, smtpServer.MailFrom, smtpServer.IsDefault, newId.Value, smtpServer.Alias, smtpServer.Name, smtpServer.EnableSSL);
                }
            }

            throw new Exception("Smtp Server could not be created");
        }
        #endregion

        #region UpdateSmtpServer

        public SmtpServer UpdateSmtpServer(SmtpServer smtpServer)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                // The stored row must be read before UpdateQuery overwrites it; otherwise the
                // IsDefault change below could not be detected.
                var oldSmtpServer = GetSmtpServer(connection, smtpServer.Id);
                _dataBaseManager.SmtpServerTableAdapter.UpdateQuery(connection, smtpServer);

                // Only a change of IsDefault touches links. Going from false to true calls
                // InsertDefaultSmtpServerWithAllDomains, and going from true to false calls
                // DeleteBySmtpServerId for this server id.
                if (smtpServer.IsDefault != oldSmtpServer.IsDefault)
                {
                    if (smtpServer.IsDefault)
                    {
                        _dataBaseManager.SmtpServersSitesTableAdapter.InsertDefaultSmtpServerWithAllDomains(connection, smtpServer.Id);
                    }
                    else
                    {
                        _dataBaseManager.SmtpServersSitesTableAdapter.DeleteBySmtpServerId(
                            new List<int>() {smtpServer.Id}
                        );
                    }
                }

                return GetSmtpServer(connection, smtpServer.Id);
            }
        }

        /// <summary>
        /// Writes the fields without touching domain links, whatever IsDefault holds, then re-reads
        /// with domain ids filled in. The missing-server exception is raised only after UpdateQuery
        /// has already run.
        /// </summary>
        public SmtpServer UpdateSmtpServerWithDomain(SmtpServer smtpServer)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SmtpServerTableAdapter.UpdateQuery(connection, smtpServer);

                var smtpServers =
                    GetSmtpServers(connection, new List<int>() { smtpServer.Id});
                if (smtpServers != null && smtpServers.Count > 0)
                {
                    return smtpServers[0];
                }
                else
                {
                    throw new Exception("Smtp Server doesn't exist");
                }
            }
        }
        #endregion

        #region DeleteSmtpServer

        /// <summary>
        /// Reads the servers first so they can be returned after their rows are deleted. A null
        /// read returns null and deletes nothing; otherwise the returned list still carries the
        /// MsDomainIdList values from before the delete.
        /// </summary>
        public List<SmtpServer> DeleteSmtpServer(List<int> idList)
        {
            var deletedSmtpServers = GetSmtpServers(idList);

            if (deletedSmtpServers == null)
            {
                return null;
            }
            _dataBaseManager.SmtpServerTableAdapter.DeleteQuery(idList);

            return deletedSmtpServers;
        }

        #endregion

        #region GetSmtpServers

        

        /// <summary>
        /// Runs two queries, then joins them in memory: each server gets the MsgServerDomainId of
        /// every domain whose SmtpServerIdList contains its id. Example: for server 3, domain A
        /// (MsgServerDomainId 10, list [3,4]) and domain B (11, list [5]) leave MsDomainIdList as
        /// [10]. Ids are appended to the list the adapter built, and the work grows with servers
        /// times domains.
        /// </summary>
        public List<SmtpServer> GetSmtpServers(System.Data.Common.DbConnection connection, IList<int> list)
        {
            var smtpServers = _dataBaseManager.SmtpServerTableAdapter.GetSmtpServers(connection, list);

            var domains = _dataBaseManager.DomainsTableAdapter.GetDomains(connection, null);

            foreach (var smtpServer in smtpServers)
            {
                var smtpServerDomains = domains.Where(d => d.SmtpServerIdList.Contains(smtpServer.Id));
                foreach (var smtpServerDomain in smtpServerDomains)
                {
                    smtpServer.MsDomainIdList.Add(smtpServerDomain.MsgServerDomainId);
                }
            }

            return smtpServers;
        }

        /// <summary>
        /// Opens a connection for the enriched lookup and disposes it once the list is built.
        /// </summary>
        public List<SmtpServer> GetSmtpServers(IList<int> list)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                return GetSmtpServers(connection, list);
            }
        }
        #endregion

        #region GetSmtpServer

        /// <summary>
        /// Returns the first enriched server for the id, or null.
        /// </summary>
        public SmtpServer GetSmtpServer(int smtpServerId)
        {
            var smtpServer = GetSmtpServers(new List<int>() { smtpServerId });
            if (smtpServer.Count > 0)
            {
                return smtpServer[0];
            }
            return null;
        }

        public SmtpServer GetSmtpServer(System.Data.Common.DbConnection connection, int smtpServerId)
        {
            var smtpServer = GetSmtpServers(connection, new List<int>() { smtpServerId });
            if (smtpServer.Count > 0)
            {
                return smtpServer[0];
            }
            return null;
        }
        #endregion

        #region GetSmtpServer

        /// <summary>
        /// Returns the first server for the alias, or null; the result has no domain ids added.
        /// </summary>
        public SmtpServer GetSmtpServerByAlias(int alias)
        {
            var invites = GetSmtpServersByAlias(new List<int>() { alias });
            if (invites.Count > 0)
            {
                return invites[0];
            }
            return null;
        }

        public List<SmtpServer> GetSmtpServersByAlias(IList<int> aliases)
        {
            return _dataBaseManager.SmtpServerTableAdapter.GetSmtpServersByAlias(aliases);
        }
        #endregion

        #region GetAvailableSmtpServers

        /// <summary>
        /// Wraps the single site id in a list for the adapter; no domain ids are added to the
        /// results.
        /// </summary>
        public List<SmtpServer> GetAvailableSmtpServers(int siteId)
        {
            return _dataBaseManager.SmtpServerTableAdapter.GetAvailableSmtpServers(new List<int>() { siteId });
        }
        #endregion

        #region GetSmtpServers

        /// <summary>
        /// Resolves the MsDomainId to the internal domain id and loads that domain's servers, then
        /// fills MsDomainIdList from all domains. A server shared by several domains therefore
        /// lists all their ids, not only the requested one.
        /// </summary>
        public List<SmtpServer> GetSmtpServersByMsDomainId(int msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var domainId =
                    _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, msDomainId);

                var smtpServers =  _dataBaseManager.SmtpServerTableAdapter.GetSmtpServersByDomainId(connection, domainId);

                var domains = _dataBaseManager.DomainsTableAdapter.GetDomains(connection, null);

                foreach (var smtpServer in smtpServers)
                {
                    var smtpServerDomains = domains.Where(d => d.SmtpServerIdList.Contains(smtpServer.Id));
                    foreach (var smtpServerDomain in smtpServerDomains)
                    {
                        smtpServer.MsDomainIdList.Add(smtpServerDomain.MsgServerDomainId);
                    }
                }

                return smtpServers;
            }
        }
        #endregion

        #region AddSmtpServerToDomain

        /// <summary>
        /// Chooses the domain by precedence. A given domainId is used as is and msDomainId is
        /// ignored; otherwise msDomainId is resolved to the internal id; with both null, an
        /// exception is thrown before any write. Returns true whenever the insert call returns.
        /// </summary>
        public bool AddSmtpServerToDomain(int smtpServerId, int? domainId, int? msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                int domainIdentifier;
                
                if (domainId != null)
                {
                    domainIdentifier = (int)domainId;
                }
                else if (msDomainId != null)
                {
                    domainIdentifier =
                        _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, (int)msDomainId);
                }
                else
                {
                    throw new Exception("No Domain found");
                }


                _dataBaseManager.SmtpServersSitesTableAdapter.Insert(connection, domainIdentifier, smtpServerId);
                return true;
            }
        }
        #endregion

        #region RemoveSmtpServerFromDomain

        /// <summary>
        /// Uses the same domain precedence as AddSmtpServerToDomain and removes only the link
        /// between this server and that domain; the server row stays.
        /// </summary>
        public void RemoveSmtpServerFromDomain(int smtpServerId, int? domainId, int? msDomainId)
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {

                int domainIdentifier;
                
                if (domainId != null)
                {
                    domainIdentifier = (int)domainId;
                }
                else if (msDomainId != null)
                {
                    domainIdentifier =
                        _dataBaseManager.DomainsTableAdapter.GetDomainIdByMsDomainId(connection, (int)msDomainId);
                }
                else
                {
                    throw new Exception("No Domain found");
                }

                _dataBaseManager.SmtpServersSitesTableAdapter.DeleteQuery(connection, smtpServerId, domainIdentifier);
            }
        }

        #endregion

    }

}
