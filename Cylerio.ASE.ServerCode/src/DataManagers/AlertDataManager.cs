/*
 * Stores and reads alerts through the alert table adapter of a shared DatabaseManager, and also
 * reaches the active output, task and GIS information adapters. Most methods return null or -1, or
 * do nothing, when the alert adapter is missing, instead of throwing. CreateOrGetAlert inserts an
 * alert and, if the insert throws, falls back to the stored row with the same MessageId.
 * FinishAlert stops an alert in memory and then writes it back through UpdateAlert. A static
 * counter hands out job ids apart from the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DAL;


using Cylerio.CommonLibrary.Logging;
namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class AlertDataManager
    {
		#region Constructor

		public AlertDataManager(DatabaseManager dataBaseManager)
		{
            _dataBaseManager = dataBaseManager;
		}

		#endregion

        #region Public

        /// <summary>
        /// Increments the counter that all instances share. It starts at 0, so the first call
        /// returns 1, and the sequence starts over with each process because it is never stored.
        /// </summary>
        public static int GetUniqueJobId()
        {
	        _id++;
			return _id;
        }

        /// <summary>
        /// On success the same instance is returned with Id set from the database. Returns null
        /// when the adapter or the alert is null, or when the insert yields no id.
        /// </summary>
        public AlertMessageBase CreateOrGetAlert(AlertMessageBase alert)
        {
            var alertTableAdapter = _dataBaseManager.AlertsTableAdapter;
            if (alertTableAdapter == null || alert == null)
            {
                return null;
            }

            try
            {
                var alertId = alertTableAdapter.InsertAndReturnIdQuery(alert);
                if (alertId != null)
                {
                    alert.Id = alertId.Value;
                    return alert;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);

                // If the insert fails but an alert with the same MessageId is already stored, the
                // error is logged and the stored alert is returned instead of throwing.
                var existingAlert = alertTableAdapter.GetAlertByMessageId_(alert.MessageId);
                if (existingAlert == null)
                {
                    // The original exception is kept as the inner exception, so its details
                    // survive the rethrow.
                    throw new Exception("Failed To Create Alert: " + exception.Message, exception);                    
                }

                return existingAlert;
            }

            return null;
        }
        public void DeleteAllAlerts()
        {
            // All three adapters must be present; if any one is missing, none of the three tables
            // is cleared.
            if (_dataBaseManager.AlertsTableAdapter == null ||
                _dataBaseManager.ActiveOutputTableAdapter == null ||
                _dataBaseManager.AseTaskTableAdapter == null)
            {
                return;
            }

            // The three deletes share one connection, which is disposed when the block ends.
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.AlertsTableAdapter.DeleteAllRows(connection);
                _dataBaseManager.ActiveOutputTableAdapter.DeleteAllRows(connection);
                _dataBaseManager.AseTaskTableAdapter.DeleteAllRows(connection);
            }
        }

        public void UpdateAlert(AlertMessageBase alert)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return;
            }

            if (alert != null)
            {
                _dataBaseManager.AlertsTableAdapter.UpdateQuery(alert);
            }
        }

        public void UpdateCountsFromAlert(int numberOfSendItems, int numberOfFailedItems, int alertId,
            OutputType outputType)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return;
            }

            _dataBaseManager.AlertsTableAdapter.UpdateCountsQuery(numberOfSendItems, numberOfFailedItems, alertId,
                outputType);
        }

        /// <summary>
        /// Returns -1 when the adapter or the alert is missing; otherwise it passes through
        /// whatever the adapter returns.
        /// </summary>
        public int UpdateStatusAndTimeStopQuery(AlertMessageBase alertMessageBase)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return -1;
            }

            if (alertMessageBase != null)
            {
                return _dataBaseManager.AlertsTableAdapter.UpdateStatusAndTimeStopQuery(alertMessageBase);
            }

            return -1;
        }

        public int UpdateStatusQuery(AlertMessageBase alertMessageBase)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return -1;
            }

            if (alertMessageBase != null)
            {
                return _dataBaseManager.AlertsTableAdapter.UpdateStatus(alertMessageBase);
            }

            return -1;
        }

		/// <summary>
		/// StopAlert must run before UpdateAlert so that the stored row shows the stopped state.
		/// The alert must not be null, since StopAlert is called on it directly.
		/// </summary>
		public void FinishAlert(AlertMessageBase alert)
        {
	        alert.StopAlert();
	        UpdateAlert(alert);
        }

        public AlertMessageBase GetAlertByMessageId(string id)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AlertsTableAdapter.GetAlertByMessageId_(id);
        }

        public AlertMessageBase GetAlert(int id)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AlertsTableAdapter.GetAlert(id);
        }

        public List<AlertMessageBase> GetIncompleteAlerts()
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AlertsTableAdapter.GetIncompleteAlerts();
        }

        /// <summary>
        /// Returns the adapter's output text for the given message id and output type, or null when
        /// the adapter is missing.
        /// </summary>
        public string GetMessageInfo(string id, OutputType outputType)
        {
            if (_dataBaseManager.AlertsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.AlertsTableAdapter.GetAlertOutput(id, outputType);
        }
        
        /// <summary>
        /// The GIS row is keyed on the numeric database Id, so the message id string is first
        /// resolved to a stored alert. An unknown message id throws ApplicationException.
        /// </summary>
        public void AddGisInformationToAlert(string alertId, string gisInformation) 
        {
			AlertMessageBase alert = _dataBaseManager.AlertsTableAdapter.GetAlertByMessageId_(alertId);
			if(alert != null)
            	_dataBaseManager.Alerts_GisInformationTableAdapter.InsertAndReturnIdQuery(alert.Id, gisInformation);
			else
				throw new ApplicationException("Alert with id " + alertId + " not found in Db.");
        }

		/// <summary>
		/// Looks up by numeric alert Id, unlike AddGisInformationToAlert, which takes the message
		/// id.
		/// </summary>
		public List<ExtendedAreaInfo> GetExtendedAreaInfo(int alertId)
        {
			return _dataBaseManager.Alerts_GisInformationTableAdapter.GetInfoByAlertId_(alertId);
        }

        public void ChangeFromInitiateToRunning(AlertMessageBase alert, ASETask primaryAseTask)
        {
            _dataBaseManager.ChangeFromInitiateToRunning(alert, primaryAseTask);
        }

        public List<ExtendedAreaInfo> GetAllExtendedAreaInfos()
        {
            return _dataBaseManager.Alerts_GisInformationTableAdapter.GetAllInfo();
        }

        public int DeleteGisInfoById(List<int> idList)
        {
            return _dataBaseManager.Alerts_GisInformationTableAdapter.DeleteGisInfoById(idList);
        }

		#endregion

		#region Members

		private readonly DatabaseManager _dataBaseManager;
        /// <summary>
        /// Backs GetUniqueJobId. Because it is static, every AlertDataManager shares one sequence.
        /// </summary>
        private static int _id;
		#endregion
	}
}
