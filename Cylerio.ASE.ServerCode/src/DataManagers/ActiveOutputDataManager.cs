/*
 * Wraps the active output table of DatabaseManager to create, count, update and delete the active
 * outputs stored for an alert. Most methods check for a null database manager and then do nothing,
 * returning -1 for writes and 0 for counts. Deletes by a list of ids are split into batches of
 * 1000 ids, so one command never carries too many parameters.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Alerts;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class ActiveOutputDataManager
    {
        #region Constructor

        public ActiveOutputDataManager(DatabaseManager dataBaseManager)
        {
            _databaseManager = dataBaseManager;
        }

        #endregion

        #region Getters/Setters

        /// <summary>
        /// Returns the adapter's result, or -1 when there is no database manager.
        /// </summary>
        public int CreateActiveOutputs(ActiveOutput[] activeOutputs)
        {
            return _databaseManager == null ? -1 : _databaseManager.ActiveOutputTableAdapter.InsertQuery(activeOutputs);
        }

        /// <summary>
        /// Deletes the rows of one alert whose ids are in kindIdList, optionally limited to one
        /// kind. The list must not be null.
        /// </summary>
        public void DeleteActiveOutputs(int alertId, OutputType? kind, List<int> kindIdList)
        {
            if (_databaseManager == null)
            {
                return;
            }

            //we would typically only have a couple of actively woken up output devices (ie < 20). 
            //the SqlCeCommand has a maximum amount of parameters (currently 2100), so a large amount of parameters
            //causes an exception

            if (kindIdList.Count < SingleDeleteQueryMaximumParameters)
            {
                _databaseManager.ActiveOutputTableAdapter.DeleteQuery(alertId, kind, null, kindIdList);
                return;
            }

            var rangeList = new List<int>();
            var listSize = kindIdList.Count;
            // Lists of 1000 or more ids run in batches. With 2500 ids, two full batches delete ids
            // 0–999 and 1000–1999, then the remainder of 2500 % 1000 = 500 covers 2000–2499. With
            // exactly 2000 ids, the remainder range is empty and the final call is skipped.
            var numberOfFullRunsRequired = listSize / SingleDeleteQueryMaximumParameters;

            for (var i = 0; i < numberOfFullRunsRequired; i++)
            {
                rangeList.AddRange(kindIdList.GetRange(i * SingleDeleteQueryMaximumParameters, SingleDeleteQueryMaximumParameters));
                _databaseManager.ActiveOutputTableAdapter.DeleteQuery(alertId, kind, null, rangeList);
                rangeList.Clear();
            }
            rangeList.AddRange(kindIdList.GetRange(numberOfFullRunsRequired * SingleDeleteQueryMaximumParameters, kindIdList.Count % SingleDeleteQueryMaximumParameters));
            if (rangeList.Count > 0)
            {
                _databaseManager.ActiveOutputTableAdapter.DeleteQuery(alertId, kind, null, rangeList);
            }
        }

        public void DeleteActiveOutputs(int alertId, OutputType kind, int aseId)
        {
            if (_databaseManager == null)
            {
                return;
            }
            _databaseManager.ActiveOutputTableAdapter.DeleteQuery(alertId, kind, aseId, null);
        }

        public void DeleteActiveOutputsByAlertId(int alertId)
        {
            if (_databaseManager == null)
            {
                return;
            }

            _databaseManager.ActiveOutputTableAdapter.DeleteQueryByAlertId(alertId);
        }

        /// <summary>
        /// Counts the alert's rows, all kinds when kind is null, and returns 0 without a database
        /// manager.
        /// </summary>
        public int GetNumberOfActiveOutputs(int alertId, OutputType? kind = null)
        {
            return _databaseManager == null ? 0 : _databaseManager.ActiveOutputTableAdapter.GetNumberOfRows(alertId, kind);
        }

        public List<int> GetAseServerIdsFromActiveOutput(int alertId, OutputType kind)
        {
            return _databaseManager.ActiveOutputTableAdapter?.GetAseServerIdsFromActiveOutput(alertId, kind);
        }

        /// <summary>
        /// Passes the number of rows to the adapter; the method returns -1 when there is no
        /// database manager.
        /// </summary>
        public int UpdateAseId(int alertId, OutputType kind, int aseId, int numberOfRows)
        {
            return _databaseManager == null
                ? -1
                : _databaseManager.ActiveOutputTableAdapter.UpdateAseId(alertId, kind, aseId, numberOfRows);
        }

        /// <summary>
        /// Moves the alert's rows of this kind from oldAseId to newAseId, and returns -1 without a
        /// database manager.
        /// </summary>
        public int ReplaceAseId(int alertId, OutputType kind, int oldAseId, int newAseId)
        {
            return _databaseManager == null
                ? -1
                : _databaseManager.ActiveOutputTableAdapter.ReplaceAseId(alertId, kind, oldAseId, newAseId);
        }

        #endregion

        #region Fields

        /// <summary>
        /// The batch size for DeleteActiveOutputs, below the 2100-parameter limit of SqlCeCommand
        /// that the comment in that method mentions.
        /// </summary>
        private const int SingleDeleteQueryMaximumParameters = 1000;
        private readonly DatabaseManager _databaseManager;

        #endregion
    }
}
