/*
 * Gives the server code create, read, update, status, server-name and delete operations on alert
 * tasks by forwarding each call to the task table adapter held by the shared DatabaseManager. Most
 * methods first check that adapter and return a neutral value when it is missing: null for lookups
 * and creation, false for yes/no queries, -1 for the integer results, and a silent return for
 * deletes. The class keeps no state besides the injected DatabaseManager, so calls can come in any
 * order.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DAL;


namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class ASETaskDataManager
    {
        #region Private Vars
        private readonly DatabaseManager _dataBaseManager;
        #endregion

        #region Constructor
        public ASETaskDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts the task and, when an id comes back, writes that id into the same object and
        /// returns it. A null return covers both a missing adapter and an insert that produced no
        /// id, and the caller cannot tell these apart.
        /// </summary>
        public ASETask CreateAseTask(ASETask aseTask)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return null;
            }

            var result = _dataBaseManager.AseTaskTableAdapter.InsertAndReturnId(aseTask);
            if (result.HasValue)
            {
                aseTask.Id = result.Value;
                return aseTask;
            }

            return null;
        }

        public int? UpdateAseTask(ASETask aseTask)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                ////This means there was nothing to update.
                return -1;
            }


            return _dataBaseManager.AseTaskTableAdapter.UpdateQuery(aseTask);
        }

        /// <summary>
        /// Gives true only when a task exists for this alert id, server name and task type. It runs
        /// the same adapter lookup as the three-argument GetTask, so the two methods always agree
        /// on what counts as a match.
        /// </summary>
        public bool IsMainServer(int alertId, string serverName, TaskType primary)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return false;
            }
            if (_dataBaseManager.AseTaskTableAdapter.GetTask(alertId, serverName, primary) != null)
            {
                return true;
            }

            return false;
        }

        public List<ASETask> GetIncompleteTasks()
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AseTaskTableAdapter.GetIncompleteTasks();
        }

        public ASETask GetTask(int alertId, string serverName, TaskType primary)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AseTaskTableAdapter.GetTask(alertId, serverName, primary);
        }

        /// <summary>
        /// Looks up by alert id and task type alone, with no server name in the match.
        /// </summary>
        public ASETask GetTask(int alertId, TaskType task)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AseTaskTableAdapter.GetTask(alertId, task);
        }

        //idを引数にして、他でも関数でDatabaseからAseTaskを削除
        public void DeleteAseTaskById(List<int> idList)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return;
            }

            _dataBaseManager.AseTaskTableAdapter.DeleteAseTaskById(idList);
        }


        /// <summary>
        /// Takes alert ids, not task ids, and removes the tasks that belong to the listed alerts,
        /// whereas DeleteAseTaskById removes tasks by their own ids.
        /// </summary>
        public void DeleteAseTaskByAlertId(List<int> idList)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return;
            }

            _dataBaseManager.AseTaskTableAdapter.DeleteAseTaskByAlertId(idList);
        }

        public bool ChangeServerNameAseTask(int id, string oldServerName, string serverName)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return false;
            }

            // Turns the adapter's affected-row count into a flag: 1 or more rows changed gives
            // true, 0 gives false.
            return _dataBaseManager.AseTaskTableAdapter.ChangeServerNameAseTask(id, oldServerName, serverName) > 0;
        }

        public int ChangeStatusAseTask(int id, AseTaskStatus status)
        {
            if (_dataBaseManager.AseTaskTableAdapter == null)
            {
                return -1;
            }

            // The -1 above marks a missing adapter; otherwise the adapter's integer is passed
            // through unchanged.
            return _dataBaseManager.AseTaskTableAdapter.ChangeStatusAseTask(id, status);
        }

        public List<ASETask> GetTasks(IEnumerable<int> alertIdList)
        {
            return _dataBaseManager.AseTaskTableAdapter.GetTasks(alertIdList);
        }
        #endregion

    }
}
