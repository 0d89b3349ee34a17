/*
 * Creates, updates, reads and deletes per-domain email settings records. On creation the
 * newsletter, alert and mail template paths are filled from the global email configuration before
 * the insert. Both create and update return the record re-read from the database. Deletion removes
 * the settings rows, then their domain links, then resets any domain that used them as its
 * default. Settings for a domain are found through the link table first and then loaded by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class DomainEmailSettingsDataManager
    {
        #region Private Vars

        private readonly DatabaseManager _dataBaseManager;
        private readonly AseConfigurationDataManager _aseConfigurationDataManager;

        #endregion

        #region Constructor
        public DomainEmailSettingsDataManager(DatabaseManager dataBaseManager, AseConfigurationDataManager aseConfigurationDataManager)
        {
            _dataBaseManager = dataBaseManager;
            _aseConfigurationDataManager = aseConfigurationDataManager;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Needs both the configuration manager and its email settings; if either is missing,
        /// nothing is written and the result is null. Any template paths the caller set are
        /// overwritten with the configured defaults, and the three nested settings objects must not
        /// be null.
        /// </summary>
        public DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            if (_dataBaseManager.DomainEmailSettingsTableAdapter == null)
            {
                return null;
            }

            if (_aseConfigurationDataManager == null)
            {
                return null;
            }

            var emailConfigSettings = _aseConfigurationDataManager.GetEmailConfigSettings();
            if (emailConfigSettings == null)
            {
                return null;
            }

            domainEmailSettings.NewsletterEmailSettings.Template = emailConfigSettings.DefaultNewsletterTemplatePath;
            domainEmailSettings.AlertEmailSettings.Template = emailConfigSettings.DefaultAlertTemplatePath;
            domainEmailSettings.MailEmailSettings.Template = emailConfigSettings.DefaultEmailTemplatePath;

            var result =
                   _dataBaseManager.DomainEmailSettingsTableAdapter.InsertAndReturnId(
                        domainEmailSettings);

            // Returns the row read back by the new id, so the result is a fresh object, not the
            // one passed in.
            if (result.HasValue)
            {
                var domainEmailSettingsList = _dataBaseManager.DomainEmailSettingsTableAdapter.GetDomainEmailSettingsList(new List<int> { result.Value });
                if (domainEmailSettingsList != null && domainEmailSettingsList.Count > 0)
                {
                    return domainEmailSettingsList[0];
                }
            }

            return null;
        }

        public DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            if (_dataBaseManager.DomainEmailSettingsTableAdapter == null)
            {
                return null;
            }

            _dataBaseManager.DomainEmailSettingsTableAdapter.UpdateQuery(domainEmailSettings);

            // Re-reads by the same id after the update. If no row with that id is found, the
            // result is null even though the update ran.
            var updatedDataObject = _dataBaseManager.DomainEmailSettingsTableAdapter.GetDomainEmailSettingsList(new List<int> { domainEmailSettings.Id });
            if (updatedDataObject != null && updatedDataObject.Count > 0)
            {
                return updatedDataObject[0];
            }

            return null;
        }

        public void DeleteDomainEmailSettings(List<int> ids)
        {
            if (_dataBaseManager.DomainEmailSettingsTableAdapter == null)
            {
                return;
            }

            // A null or empty list ends the call before any of the three deletes runs.
            if (ids == null || ids.Count < 1)
            {
                return;
            }

            _dataBaseManager.DomainEmailSettingsTableAdapter.DeleteQuery(ids);
            // The same id list clears the domain links and the domain default ids, so no domain
            // keeps pointing at a deleted settings record.
            _dataBaseManager.EmailSettingsDomainsTableAdapter.DeleteByEmailSettingsId(ids);
            _dataBaseManager.DomainsTableAdapter.ResetDefaultDomainEmailSettingsIds(ids);
        }

        public List<DomainEmailSettings> GetDomainEmailSettings(IList<int> list)
        {
            if (_dataBaseManager.DomainEmailSettingsTableAdapter == null)
            {
                return null;
            }

            return _dataBaseManager.DomainEmailSettingsTableAdapter.GetDomainEmailSettingsList(list);
        }

        /// <summary>
        /// Works in two steps: the link table gives the settings ids for the domain, and those ids
        /// then load the records. A domain with no linked ids gives null, not an empty list.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsByDomainId(int domainId)
        {
            var tableAdapter = _dataBaseManager.EmailSettingsDomainsTableAdapter;
            if (tableAdapter == null)
            {
                return null;
            }
            
            var ids = tableAdapter.GetDomainEmailSettingsIdListByDomainId(domainId);
            if (ids != null && ids.Count > 0)
            {
                return
                    _dataBaseManager.DomainEmailSettingsTableAdapter.GetDomainEmailSettingsList(ids);

            }
            return null;
        }
        #endregion
    }
}
