/*
 * Stores and clears event rows through the EventsTableAdapter of a shared DatabaseManager. An
 * IError can be turned into an Event first. Insert failures are logged and swallowed. Bulk deletes
 * open their own connection with CreateNewConnection(true), which the using block disposes.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class EventDataManager
    {
        private readonly DatabaseManager _dataBaseManager;

        public EventDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        /// <summary>
        /// Any exception from the insert is logged and not rethrown, so callers never see a
        /// failure; the returned id is discarded.
        /// </summary>
        public void CreateEvent(Event @event)
        {
            try
            {
                if (_dataBaseManager.EventsTableAdapter == null)
                {
                    return;
                }

                _dataBaseManager.EventsTableAdapter.InsertAndReturnId(@event);
            }
            catch (Exception error)
            {
                Logger.LogException(error);
            }
        }

        public void CreateEvent(IError error)
        {
            // The Event is built with 0 as its first argument, followed by the error's Id, Kind
            // and FullMessage.
            var @event = new Event(0, error.Id, error.Kind, error.FullMessage);
            CreateEvent(@event);
        }

        public int UpdateEvent(string alertId)
        {
            if (_dataBaseManager.EventsTableAdapter == null)
            {
                return -1;
            }

            // The update goes through DatabaseManager.UpdateEvent, not the adapter; -1 signals
            // that the adapter is missing.
            return _dataBaseManager.UpdateEvent(alertId);
        }

        public void DeleteAllEvents()
        {
            if (_dataBaseManager.EventsTableAdapter == null)
            {
                return;
            }

            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.EventsTableAdapter.DeleteAllRows(connection);
            }
        }

        public void DeleteAllExpiredEvents()
        {
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                // The cutoff is 30 days before local now.
                _dataBaseManager.EventsTableAdapter.DeleteQueryByDateTime(DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0)), connection);
            }
        }

        public List<Event> GetEvents(IList<int> list)
        {
            // Returns null when the adapter is missing.
            return _dataBaseManager.EventsTableAdapter?.GetAllEvents();
        }
    }
}
