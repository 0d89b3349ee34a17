/*
 * Creates, updates, deletes and reads social media apps through the apps table adapter. Each
 * public method's work runs on a connection from CreateNewConnection that is disposed when the
 * method's using block ends. Apps are identified either by numeric Id or by UniqueAppName.
 * Creation rejects a name that is already stored, and update fills in a missing Id from the name
 * before writing. Both then return the app: creation returns the passed object with its new Id,
 * and update returns the app re-read from the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DAL;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SocialMediaAppsDataManager
    {
        private readonly DatabaseManager _dataBaseManager;

        public SocialMediaAppsDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        public SocialMediaApp CreateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                // The duplicate check runs only when a name is given; the code treats a lookup
                // result of 0 or more as an app that already exists.
                if (!string.IsNullOrEmpty(socialMediaApp.UniqueAppName))
                {
                    var existingId = _dataBaseManager.SocialMediaAppsTableAdapter.GetSocialMediaAppIdByUniqueAppName(connection, socialMediaApp.UniqueAppName);

                    if (existingId >= 0)
                    {
                        throw new Exception("Social Media App already exists");
                    }
                }

                var appId = _dataBaseManager.SocialMediaAppsTableAdapter.InsertAndReturnId(connection, socialMediaApp);

                if (appId != null)
                {
                    socialMediaApp.Id = appId.Value;
                    return socialMediaApp;
                }
            }

            // Reached only when the insert returns no id; by this point the connection has already
            // been disposed.
            throw new Exception("Social Media App could not be created");
        }

        public SocialMediaApp UpdateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                // An Id of 0 or less is treated as unset and is resolved from UniqueAppName before
                // the update.
                if (socialMediaApp.Id <= 0)
                {
                    socialMediaApp.Id = _dataBaseManager.SocialMediaAppsTableAdapter.GetSocialMediaAppIdByUniqueAppName(connection, socialMediaApp.UniqueAppName);
                }

                _dataBaseManager.SocialMediaAppsTableAdapter.UpdateQuery(connection, socialMediaApp);
                // GetSocialMediaApp opens a second connection while this one is still open.
                return GetSocialMediaApp(socialMediaApp.Id);
            }
        }

        public void DeleteSocialMediaApps(List<int> idList)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SocialMediaAppsTableAdapter.DeleteQuery(connection, idList);
            }
        }

        public void DeleteSocialMediaApp(string uniqueAppName)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                _dataBaseManager.SocialMediaAppsTableAdapter.DeleteQuery(connection, uniqueAppName);
            }
        }

        public List<SocialMediaApp> GetSocialMediaApps(List<int> list)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SocialMediaAppsTableAdapter.GetSocialMediaAppListById(connection, list);
            }
        }

        /// <summary>
        /// Wraps the id in a one-item list and returns the first result, or null.
        /// </summary>
        public SocialMediaApp GetSocialMediaApp(int id)
        {
            var item = GetSocialMediaApps(new List<int>() { id });

            if (item.Count > 0)
            {
                return item[0];
            }

            return null;
        }

        public SocialMediaApp GetSocialMediaAppByUniqueAppName(string uniqueAppName)
        {
            using (DbConnection connection = _dataBaseManager.CreateNewConnection(true))
            {
                // If several rows share the name, only the first is returned.
                var items = _dataBaseManager.SocialMediaAppsTableAdapter.GetSocialMediaAppListByUniqueAppName(connection, uniqueAppName);

                if (items.Count > 0)
                {
                    return items[0];
                }
            }

            return null;
        }
    }
}
