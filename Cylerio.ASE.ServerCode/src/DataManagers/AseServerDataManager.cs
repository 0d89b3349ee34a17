/*
 * Stores alert servers and keeps their two link tables in step: one pairs an alert server id with
 * MsServer ids and a position index, the other pairs it with template ids. Creation inserts the
 * server row and then re-reads it by its new id. UpdateAseServer writes the row and then
 * synchronises both link sets, upserting the wanted links before deleting the ones no longer
 * wanted, or dropping all of the server's links when it has none. Reads by id can attach both link
 * sets afterwards through GetAseServersRelations. All work goes through adapters on the shared
 * DatabaseManager, and most methods stop quietly when the adapter they need is missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel.Configuration;


namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class AseServerDataManager
    {
        #region Private Vars

        private readonly DatabaseManager _databaseManager;

        #endregion

        #region Constructor

        public AseServerDataManager(DatabaseManager databaseManager)
        {
            _databaseManager = databaseManager;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the row re-read by its new id rather than the passed object, so any values
        /// filled in by the database come back. When a server with the same name already exists,
        /// nothing is inserted and the passed object itself is returned, so its Id is whatever the
        /// caller set.
        /// </summary>
        public AseServer CreateAseServer(AseServer aseServer)
        {
            var aseServersTableAdapter = _databaseManager.AseServersTableAdapter;

            if (aseServersTableAdapter == null)
            {
                return null;
            }

            var aseServerByName = GetAseServerByName(aseServer.ServerName);
            if (aseServerByName != null)
            {
                return aseServer;
            }

            var result =
                   aseServersTableAdapter.InsertAndReturnId(
                        aseServer.ServerName,
                        aseServer.IpAddress,
                        aseServer.ServerPort);

            // An id of 0 or below is treated like no id at all, and the method returns null.
            if (result.HasValue && result.Value>0)
            {
                var aseServerList = aseServersTableAdapter.GetAseServers(new List<int>
                        {
                            result.Value
                        });

                if (aseServerList != null && aseServerList.Count > 0)
                {
                    return aseServerList[0];
                }
            }

            return null;
        }

        public void UpdateAseServer(AseServer aseServer)
        {
            if (_databaseManager.AseServersTableAdapter == null)
            {
                return;
            }

            _databaseManager.AseServersTableAdapter.Update(
             aseServer.Id,
             aseServer.ServerName,
             aseServer.IpAddress,
             aseServer.ServerPort);

            // Example: stored links for server 7 are MsServers 1, 2 and 3, and MsServers maps 2 to
            // index 0 and 4 to index 1. The upserts update the index of link 2 and insert link 4.
            // The re-read then finds 1, 2, 3 and 4, and because 1 and 3 are not in the dictionary,
            // (7,1) and (7,3) are deleted.
            if (aseServer.HasMsServers)
            {
                // The links are passed on keyed by server id and carry their position index. Links
                // that are no longer in the dictionary are deleted after the upserts.
                var msServerIndexList = new Dictionary<int, int>();
                foreach (var kvp in aseServer.MsServers)
                {
                    msServerIndexList.Add(kvp.Key.Id, kvp.Value);
                }
                UpdateAseMsServersIndexes(aseServer.Id, msServerIndexList);

                var msAdapter = _databaseManager.AseServersMsServersTableAdapter;
                // The rows are read after the upserts, so newly inserted links are included, but
                // they survive the filter because their ids are keys in the dictionary.
                var msRows = msAdapter != null ? msAdapter.GetAseServersMsServers(new List<int> { aseServer.Id }) : null;
                if (msRows != null && msRows.Rows != null && msRows.Rows.Count > 0)
                {
                    DeleteAseMsServers(msRows.Rows.Cast<DataRow>()
                        .Select(row => (int)row[msAdapter.MsServerIdColumnName])
                        .Where(msServerId => !msServerIndexList.ContainsKey(msServerId))
                        .Select(msServerId => new KeyValuePair<int, int>(aseServer.Id, msServerId))
                        .ToList());
                }
            }
            else
            {
                // A server without MsServers has all of its MsServer links removed in one call.
                DeleteAseMsServersByAseServers(new List<int> { aseServer.Id });
            }

            if (aseServer.HasTemplates)
            {
                // Like the presentation-server links, the template links are fully synchronised,
                // with both inserts and deletes.
                UpdateAseServerTemplates(aseServer.Id, aseServer.Templates);
            }
            else
            {
                // A server without templates has all of its template links removed in one call.
                DeleteAseServersTemplatesByAseServers(new List<int>
                {
                    aseServer.Id
                });
            }
        }

        /// <summary>
        /// Runs the full row update and both link synchronisations for each server in turn. A
        /// missing adapter or a null or empty list does nothing.
        /// </summary>
        public void UpdateAseServers(IList<AseServer> aseServers)
        {
            if (_databaseManager.AseServersTableAdapter == null)
            {
                return;
            }

            if (aseServers == null || aseServers.Count <= 0)
            {
                return;
            }

            foreach (var aseServer in aseServers)
            {
                UpdateAseServer(aseServer);
            }
        }

        /// <summary>
        /// With includeRelations false, each server comes back without MsServers and Templates,
        /// which avoids the two extra link queries per server.
        /// </summary>
        public List<AseServer> GetAseServers(IList<int> idList, bool includeRelations = true)
        {
            if (_databaseManager.AseServersTableAdapter == null)
            {
                return null;
            }

            var result = _databaseManager.AseServersTableAdapter.GetAseServers(idList);
            if (includeRelations)
            {
                if (result != null && result.Count > 0)
                {
                    GetAseServersRelations(ref result);
                }
            }

            return result;
        }

        /// <summary>
        /// The returned servers do not have their MsServers or Templates filled.
        /// </summary>
        public List<AseServer> GetAseServersByName(IList<string> serverNameList)
        {
            if (_databaseManager.AseServersTableAdapter == null)
            {
                return null;
            }


            return _databaseManager.AseServersTableAdapter.GetAseServers(serverNameList);
        }

        /// <summary>
        /// When several servers share the name, only the first row the adapter returns is used;
        /// when none match, the result is null.
        /// </summary>
        public AseServer GetAseServerByName(string serverName)
        {
            if (_databaseManager.AseServersTableAdapter == null)
            {
                return null;
            }

            var result = _databaseManager.AseServersTableAdapter.GetAseServers(new List<string>
            {
                serverName
            });

            if (result != null && result.Count > 0)
            {
                return result[0];
            }

            return null;
        }

        /// <summary>
        /// Delegates to the upsert, so a link that already exists has its index overwritten instead
        /// of being added a second time.
        /// </summary>
        public void InsertAseMsServers(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            UpdateAseMsServersIndexes(serverNameId, msServerIndexList);
        }

        /// <summary>
        /// Each pair is (alert server id, MsServer id), and the pairs are deleted one row per
        /// adapter call.
        /// </summary>
        public void DeleteAseMsServers(IList<KeyValuePair<int, int>> serverIdList)
        {
            if (_databaseManager.AseServersMsServersTableAdapter == null)
            {
                return;
            }

            if (serverIdList == null || serverIdList.Count <= 0)
            {
                return;
            }

            foreach (var item in serverIdList)
            {
                _databaseManager.AseServersMsServersTableAdapter.Delete(item.Key, item.Value);
            }
        }

        public void DeleteAseMsServersByAseServers(IList<int> serverNameIdList)
        {
            if (_databaseManager.AseServersMsServersTableAdapter == null)
            {
                return;
            }

            _databaseManager.AseServersMsServersTableAdapter.DeleteByAseServers(serverNameIdList);
        }

        public void DeleteAseMsServersByMsServers(IList<int> msServerIdList)
        {
            if (_databaseManager.AseServersMsServersTableAdapter == null)
            {
                return;
            }

            _databaseManager.AseServersMsServersTableAdapter.DeleteByMsServers(msServerIdList);
        }

        /// <summary>
        /// Upsert for one link: it reads every link of the alert server, updates the index if one
        /// already points at msServerId, and inserts a new link otherwise. Exceptions are logged
        /// and not rethrown, so when UpdateAseMsServersIndexes loops, a failure on one link does
        /// not stop the remaining ones. Each call repeats the read, so N links cost N reads.
        /// </summary>
        public void UpdateAseMsServerIndex(int serverNameId, int msServerId, int index)
        {
            var tableAdapter = _databaseManager.AseServersMsServersTableAdapter;
            if (tableAdapter == null)
            {
                return;
            }

            try
            {
                var exists = false;

                var rows = tableAdapter.GetAseServersMsServers(new List<int>
                {
                    serverNameId
                });
                if (rows != null && rows.Rows != null && rows.Rows.Count > 0)
                {
                    exists = rows.Rows.Cast<DataRow>().Any(row => (int)row[tableAdapter.MsServerIdColumnName] == msServerId);
                }

                if (exists)
                {
                    tableAdapter.Update(serverNameId, msServerId, index);
                }
                else
                {
                    tableAdapter.Insert(serverNameId, msServerId, index);
                }
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// A null or empty dictionary changes nothing, and in particular removes no links; removal
        /// is handled separately in UpdateAseServer.
        /// </summary>
        public void UpdateAseMsServersIndexes(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            if (_databaseManager.AseServersMsServersTableAdapter == null)
            {
                return;
            }

            if (msServerIndexList == null || msServerIndexList.Count <= 0)
            {
                return;
            }

            foreach (var pair in msServerIndexList)
            {
                UpdateAseMsServerIndex(serverNameId, pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Only adds links: template ids that are already linked are left alone, and nothing is
        /// deleted. The rows are read once before the loop, so a template id that appears twice in
        /// the list and is not yet linked is inserted twice. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        public void InsertAseServerTemplates(int serverNameId, IList<int> templateIdList)
        {
            var adapter = _databaseManager.AseServersTemplatesTableAdapter;
            if (adapter == null)
            {
                return;
            }

            try
            {
                if (templateIdList != null && templateIdList.Count > 0)
                {
                    var rows = adapter.GetAseServersTemplates(new List<int>
                    {
                        serverNameId
                    });
                    foreach (var templateId in templateIdList)
                    {
                        var exists = false;

                        if (rows != null && rows.Rows != null && rows.Rows.Count > 0)
                        {
                            // Copied into a local variable so the lambda captures this iteration's
                            // value.
                            var id = templateId;
                            exists = rows.Rows.Cast<DataRow>().Any(row => (int)row[AseServersTemplatesTableAdapter.TemplateIdColumnName] == id);
                        }

                        if (!exists)
                        {
                            adapter.Insert(serverNameId, templateId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Full sync of the template links. Example: existing links 10 and 11 with templateIdList
        /// {11, 12} inserts 12 and deletes 10. A null or empty list does nothing at all, including
        /// no deletes, which is why UpdateAseServer calls the by-server delete when HasTemplates is
        /// false.
        /// </summary>
        private void UpdateAseServerTemplates(int serverNameId, ICollection<int> templateIdList)
        {
            var adapter = _databaseManager.AseServersTemplatesTableAdapter;
            if (adapter == null)
            {
                return;
            }

            try
            {
                if (templateIdList != null && templateIdList.Count > 0)
                {
                    var rows = adapter.GetAseServersTemplates(new List<int>
                    {
                        serverNameId
                    });
                    foreach (var templateId in templateIdList)
                    {
                        var exists = false;

                        if (rows != null && rows.Rows != null && rows.Rows.Count > 0)
                        {
                            var id = templateId;
                            exists = rows.Rows.Cast<DataRow>().Any(row => (int)row[AseServersTemplatesTableAdapter.TemplateIdColumnName] == id);
                        }

                        if (!exists)
                        {
                            adapter.Insert(serverNameId, templateId);
                        }
                    }

                    // The rows reflect the state before the inserts above, so only links that were
                    // already stored can be deleted, and only those whose id is missing from
                    // templateIdList.
                    if (rows != null && rows.Rows != null && rows.Rows.Count > 0)
                    {
                        var deleteTemplates = rows.Rows.Cast<DataRow>().Select(row => (int)row[AseServersTemplatesTableAdapter.TemplateIdColumnName]).Where(templateId => !templateIdList.Contains(templateId)).ToList();
                        if (deleteTemplates.Count > 0)
                        {
                            // Deletes by alert server id and template id, so only this alert
                            // server's links are removed.
                            foreach (var deleteTemplateId in deleteTemplates)
                            {
                                adapter.Delete(serverNameId, deleteTemplateId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Each pair is (alert server id, template id), and the pairs are deleted one row per
        /// adapter call.
        /// </summary>
        public void DeleteAseServersTemplates(IList<KeyValuePair<int, int>> idList)
        {
            if (_databaseManager.AseServersTemplatesTableAdapter == null)
            {
                return;
            }

            if (idList == null || idList.Count <= 0)
            {
                return;
            }

            foreach (var item in idList)
            {
                _databaseManager.AseServersTemplatesTableAdapter.Delete(item.Key, item.Value);
            }
        }

        /// <summary>
        /// A null or empty list is skipped, so no delete runs.
        /// </summary>
        public void DeleteAseServersTemplatesByAseServers(IList<int> serverNameIdList)
        {
            if (_databaseManager.AseServersTemplatesTableAdapter == null)
            {
                return;
            }

            if (serverNameIdList != null && serverNameIdList.Count > 0)
            {
                _databaseManager.AseServersTemplatesTableAdapter.DeleteByAseServers(serverNameIdList);
            }
        }

        /// <summary>
        /// Removes every alert server's link to the listed templates. A null or empty list is
        /// skipped.
        /// </summary>
        public void DeleteAseServersTemplatesByTemplates(IList<int> templateIdList)
        {
            if (_databaseManager.AseServersTemplatesTableAdapter == null)
            {
                return;
            }

            if (templateIdList != null && templateIdList.Count > 0)
            {
                _databaseManager.AseServersTemplatesTableAdapter.DeleteByTemplates(templateIdList);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Fills MsServers and Templates on each server object in place; the list itself is not
        /// replaced. The MsServer adapter returns each linked server together with its position
        /// index.
        /// </summary>
        private void GetAseServersRelations(ref List<AseServer> aseServers)
        {
            if (aseServers == null || aseServers.Count <= 0)
            {
                return;
            }

            foreach (var aseServer in aseServers)
            {
                aseServer.MsServers = _databaseManager.MsServersTableAdapter.GetMsServersByAseServers(aseServer.Id);
                aseServer.Templates = GetAseServersTemplates(aseServer.Id);
            }
        }

        /// <summary>
        /// Returns an empty list when the server has no template rows, and null only when the
        /// adapter is missing, so callers can tell "no templates" from "could not read".
        /// </summary>
        private List<int> GetAseServersTemplates(int serverNameId)
        {
            var tableAdapter = _databaseManager.AseServersTemplatesTableAdapter;
            if (tableAdapter == null)
            {
                return null;
            }

            var result = new List<int>();

            var table = tableAdapter.GetAseServersTemplates(new List<int>
                    {
                        serverNameId
                    });
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                result = new List<int>(from DataRow row in table.Rows select (int)row[AseServersTemplatesTableAdapter.TemplateIdColumnName]);
            }

            return result;
        }
        #endregion
    }
}
