/*
 * Creates, updates, deletes and reads smartphone app records through the
 * SmartphoneAppsTableAdapter of a shared DatabaseManager, opening a new connection in each public
 * call that takes none. Overloads that take a DbConnection let a caller run several steps on one
 * connection, as UpdateSmartphoneApp does when it rereads the row it wrote.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.ServerCode.DataManagers
{
	public class SmartphoneAppsDataManager
	{
		private readonly DatabaseManager _dataBaseManager;

		public SmartphoneAppsDataManager(DatabaseManager dataBaseManager)
		{
			_dataBaseManager = dataBaseManager;
		}
		/// <summary>
		/// Refuses duplicates: when UniqueAppName is set and the lookup returns an id of zero or
		/// more, an exception is thrown before inserting. The returned app is a new object with the
		/// generated id, synced from the input. Returns null when the adapter is missing or the
		/// insert gives no id.
		/// </summary>
		public SmartphoneApp CreateSmartphoneApp(SmartphoneApp smartphoneApp)
		{
			if (_dataBaseManager.SmartphoneAppsTableAdapter == null)
				return null;

			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				if (!string.IsNullOrEmpty(smartphoneApp.UniqueAppName))
				{
					var appId = _dataBaseManager.SmartphoneAppsTableAdapter.GetSmartphoneAppIdByUniqueAppName(smartphoneApp.UniqueAppName, connection);
					if (appId >= 0)
						throw new Exception("Smartphone App already exists");
				}

				var id = _dataBaseManager.SmartphoneAppsTableAdapter.InsertAndReturnId(connection, smartphoneApp);

				if (id != null)
				{
					var returnApp = new SmartphoneApp(id.Value);
					returnApp.Sync(smartphoneApp);
					return returnApp;
				}
			}
			return null;
		}

		public SmartphoneApp UpdateSmartphoneApp(SmartphoneApp smartphoneApp)
		{
			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				// An id of zero or less is resolved from UniqueAppName and written back into the
				// caller's object before the update.
				if (smartphoneApp.Id <= 0)
				{
					smartphoneApp.Id = _dataBaseManager.SmartphoneAppsTableAdapter.GetSmartphoneAppIdByUniqueAppName(smartphoneApp.UniqueAppName, connection);
				}
				_dataBaseManager.SmartphoneAppsTableAdapter.UpdateQuery(connection, smartphoneApp);
				// Rereading on the same connection returns the stored row, or null if the id
				// matches none.
				return GetSmartphoneApp(connection, smartphoneApp.Id);
			}
		}

		public void DeleteSmartphoneApps(List<int> idList)
		{
			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				_dataBaseManager.SmartphoneAppsTableAdapter.DeleteQuery(connection, idList);
			}
		}
		public void DeleteSmartphoneApp(string uniqueAppName)
		{
			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				_dataBaseManager.SmartphoneAppsTableAdapter.DeleteQuery(connection, uniqueAppName);
			}
		}

		public List<SmartphoneApp> GetSmartphoneApps(List<int> list)
		{
			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				return GetSmartphoneApps(connection, list);
			}
		}

		public List<SmartphoneApp> GetSmartphoneApps(DbConnection connection, List<int> list)
		{
			return _dataBaseManager.SmartphoneAppsTableAdapter.GetSmartphoneListById(connection, list);
		}

		public SmartphoneApp GetSmartphoneApp(DbConnection connection, int id)
		{
			var list = GetSmartphoneApps(connection, new List<int> { id });

			return list.Count > 0 ? list[0] : null;
		}

		public SmartphoneApp GetSmartphoneApp(int id)
		{
			var list = GetSmartphoneApps(new List<int> { id });

			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>
		/// Returns the first app with the given unique name, or null when none exists.
		/// </summary>
		public SmartphoneApp GetSmartphoneAppByUniqueAppName(string uniqueAppName)
		{
			using (var connection = _dataBaseManager.CreateNewConnection())
			{
				var list = _dataBaseManager.SmartphoneAppsTableAdapter.GetSmartphoneListByUniqueAppName(uniqueAppName, connection);

				if (list.Count > 0)
				{
					return list[0];
				}
			}
			return null;
		}
	}
}
