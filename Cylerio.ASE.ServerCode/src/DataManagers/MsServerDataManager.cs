/*
 * Stores MsServer records made of an id, a name and a url, and reports changes to subscribers
 * through the MsServerListChanged event. Reads turn DataTable rows into MsServer objects and leave
 * out rows that fail to convert. Create and update raise the event only when the caller asks for
 * it, while delete always raises it. On delete, the servers are read before their rows are
 * removed, so the event still carries their data; their links to alert servers are removed in the
 * same call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.EventArgs;


namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class MsServerDataManager
    {
        #region Private Vars

        private readonly DatabaseManager databaseManager;
        #endregion

        #region Public Event

        /// <summary>
        /// Carries the affected servers together with the kind of change: ItemAdded from create,
        /// ItemDeleted from delete, or ItemChanged from update.
        /// </summary>
        public event EventHandler<ListChangedEventArgs<MsServer>> MsServerListChanged;

        #endregion

        #region Constructor

        public MsServerDataManager(DatabaseManager databaseManager)
        {
            this.databaseManager = databaseManager;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the returned object from the new id plus the passed name and url, without
        /// re-reading the row; when requested, the event carries that same object.
        /// </summary>
        public MsServer CreateMsServer(MsServer msServer, bool sendEvent)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return null;
            }

            int? result =
                databaseManager.MsServersTableAdapter.InsertAndReturnId(
                    msServer.Name,
                    msServer.Url);

            if (result != null)
            {
                MsServer newMsServer = new MsServer(result.Value, msServer.Name, msServer.Url);

                if (sendEvent)
                {
                    OnMsServerListChanged(new ListChangedEventArgs<MsServer>(new List<MsServer> { newMsServer }, ListChangedType.ItemAdded));
                }

                return newMsServer;
            }

            return null;
        }

        public void DeleteMsServers(IList<int> idList)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return;
            }

            // Read before the delete, because afterwards the rows no longer exist to report in the
            // event.
            var deleteMsServers = GetMsServers(idList);

            databaseManager.MsServersTableAdapter.Delete(idList);
            // Also removes every link between the deleted servers and alert servers.
            databaseManager.AseServersMsServersTableAdapter.DeleteByMsServers(idList);

            OnMsServerListChanged(new ListChangedEventArgs<MsServer>(deleteMsServers, ListChangedType.ItemDeleted));
        }

        public void UpdateMsServer(MsServer msServer, bool sendEvent)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return;
            }

            databaseManager.MsServersTableAdapter.Update(
                msServer.Id,
                msServer.Name,
                msServer.Url);

            // Re-read after the update so the event reports the stored values. No event is raised
            // when the row is not found or when sendEvent is false.
            var updateMsServers = GetMsServers(new List<int> { msServer.Id });

            if (updateMsServers != null && updateMsServers.Count > 0)
            {
                if (sendEvent)
                {
                    OnMsServerListChanged(new ListChangedEventArgs<MsServer>(updateMsServers, ListChangedType.ItemChanged, false));
                }
            }
        }

        /// <summary>
        /// GetAvailableMsServers calls this with no list when it has no alert server ids.
        /// </summary>
        public List<MsServer> GetMsServers(IList<int> list = null)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return null;
            }

            var table = databaseManager.MsServersTableAdapter.GetMsServers(list);
            var result = CreateMsServerList(table);

            return result;
        }

        public List<MsServer> GetAvailableMsServers(IList<int> aseServerNameIdList)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return null;
            }

            // A null or empty id list falls back to GetMsServers with no list instead of querying
            // availability.
            if (aseServerNameIdList == null || aseServerNameIdList.Count <= 0)
            {
                return GetMsServers();
            }

            var table = databaseManager.MsServersTableAdapter.GetAvailableMsServers(aseServerNameIdList);
            var result = CreateMsServerList(table);

            return result;
        }

        public List<MsServer> GetMsServersByAseServers(IList<int> aseServerNameIdlist)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return null;
            }

            var table = databaseManager.MsServersTableAdapter.GetMsServersByAseServers(aseServerNameIdlist);
            var result = CreateMsServerList(table);

            return result;
        }

        /// <summary>
        /// Returns each linked server together with its position index from the link table, which
        /// is what GetAseServersRelations stores on each AseServer.
        /// </summary>
        public Dictionary<MsServer, int> GetMsServersByAseServers(int aseServerNameId)
        {
            if (databaseManager.MsServersTableAdapter == null)
            {
                return null;
            }

            return databaseManager.MsServersTableAdapter.GetMsServersByAseServers(aseServerNameId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise it calls them with this manager as
        /// the sender.
        /// </summary>
        public virtual void OnMsServerListChanged(ListChangedEventArgs<MsServer> args)
        {
            if (MsServerListChanged != null)
            {
                MsServerListChanged(this, args);
            }
        }

        /// <summary>
        /// Always returns a list, which is empty when the table is null or has no rows; rows that
        /// fail to convert are left out instead of ending the read.
        /// </summary>
        private List<MsServer> CreateMsServerList(DataTable table)
        {
            List<MsServer> result = new List<MsServer>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                result.AddRange(from DataRow row in table.Rows select CreateMsServer(row) into msServer where msServer != null select msServer);
            }

            return result;
        }

        /// <summary>
        /// An id value that is not an int throws, and the exception is logged, giving null; a name
        /// or url that is not a string becomes null through the as cast instead of throwing.
        /// </summary>
        private MsServer CreateMsServer(DataRow row)
        {
            try
            {
                MsServersTableAdapter tableAdapter = databaseManager.MsServersTableAdapter;

                int id = (int)row[tableAdapter.IdColumnName];
                string name = row[tableAdapter.NameColumnName] as string;
                string url = row[tableAdapter.UrlColumnName] as string;

                return new MsServer(id, name, url);
            }
            catch (Exception aseEx)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(aseEx);
            }
            return null;
        }

        #endregion
    }
}
