/*
 * Manages site rows and their site-to-group links through the adapters of a shared
 * DatabaseManager. SiteListChanged is raised after creates, updates and deletes, carrying sites
 * read from the database. Most reads open a fresh connection with CreateNewConnection(true) and
 * dispose it, while lookups by MS site id call the adapter without one. Deletes load the sites
 * before removing them, so both the event and the return value carry the deleted rows.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;
using System.ComponentModel;
using System.Linq;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DAL;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class SiteDataManager
    {
        private readonly DatabaseManager _dataBaseManager;

        /// <summary>
        /// Raised through OnSiteListChanged with ItemAdded, ItemChanged or ItemDeleted.
        /// </summary>
        public event EventHandler<ListChangedEventArgs<Site>> SiteListChanged;

        public SiteDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        /// <summary>
        /// Returns silently if the adapter is missing or the insert yields no id. Otherwise it
        /// links the new site to its DefaultGroupId, DefaultGroupMsId and DefaultGroupAsId groups
        /// and then reads the site back.
        /// </summary>
        public void CreateSite(Site site)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return;
            }
            
            var id = _dataBaseManager.SitesTableAdapter.InsertAndReturnId(site);
            if (id == null)
            {
                return;
            }
            _dataBaseManager.SitesGroupsTableAdapter.Insert((int)id, site.DefaultGroupId);
            _dataBaseManager.SitesGroupsTableAdapter.Insert((int)id, site.DefaultGroupMsId);
            _dataBaseManager.SitesGroupsTableAdapter.Insert((int)id, site.DefaultGroupAsId);

            // Replaces the parameter with the stored site; the event is raised only if that read
            // finds it.
            site = GetSite((int)id);
            if (site != null)
            {
                OnSiteListChanged(new ListChangedEventArgs<Site>(new List<Site> { site }, ListChangedType.ItemAdded));
            }
        }

        public void UpdateSite(Site site)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return;
            }

            // Updates first, then reads the site back so the ItemChanged event carries the stored
            // values.
            _dataBaseManager.SitesTableAdapter.UpdateQuery(site);
            site = GetSite(site.Id);
            if (site != null)
            {
                OnSiteListChanged(new ListChangedEventArgs<Site>(new List<Site> { site }, ListChangedType.ItemChanged));
            }
        }

        /// <summary>
        /// Returns null when the adapter is missing, when ids is null or empty, or when the lookup
        /// returns null.
        /// </summary>
        public List<Site> DeleteSites(List<int> ids)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }

            if (ids == null || ids.Count < 1)
            {
                return null;
            }
            
            //get sites for OnSiteListChanged event and for returning values
            var sites = GetSites(ids);
            // An empty lookup result is not null, so the deletes still run and the event is raised
            // with an empty list.
            if (sites == null)
            {
                return null;
            }


            // The site rows are deleted first, then their group links.
            _dataBaseManager.SitesTableAdapter.DeleteQuery(ids);
            _dataBaseManager.SitesGroupsTableAdapter.DeleteBySiteId(ids);
            OnSiteListChanged(new ListChangedEventArgs<Site>(sites, ListChangedType.ItemDeleted));

            return sites;
        }

        /// <summary>
        /// Takes MS site ids and deletes by the internal ids of the matching sites. For example, MS
        /// ids [7, 9] that resolve to sites with Id 3 and 4 delete sites 3 and 4 and their links.
        /// If nothing matches, nothing is deleted and null is returned.
        /// </summary>
        public List<Site> DeleteSitesByMsSiteId(List<int> ids)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }

            if (ids == null || ids.Count < 1)
            {
                return null;
            }

            var sites = GetSiteListByMsSiteIdList(ids);

            if (sites == null || sites.Count == 0)
            {
                return null;
            }

            var siteIds = sites.Select(site => site.Id).ToList();

            _dataBaseManager.SitesTableAdapter.DeleteQuery(siteIds);
            _dataBaseManager.SitesGroupsTableAdapter.DeleteBySiteId(siteIds);
            OnSiteListChanged(new ListChangedEventArgs<Site>(sites, ListChangedType.ItemDeleted));

            return sites;
        }

        public List<Site> GetAvailableSites(int id)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }
            
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                // The single id is wrapped in a list for the adapter query; the connection is
                // disposed when the using block returns.
                return _dataBaseManager.SitesTableAdapter.GetAvailableSites(connection, new List<int> { id });
            }
        }
        public Site GetSite(int id)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }
            
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                var sites = _dataBaseManager.SitesTableAdapter.GetSites(connection, new List<int> { id });
                // Returns the first matching site, or null when none is found.
                if (sites.Count > 0)
                {
                    return sites[0];
                }
            }
            return null;
        }

        public Site GetSiteByMsSiteId(int id)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }
            // Unlike GetSite, this lookup passes no connection to the adapter.
            var sites = _dataBaseManager.SitesTableAdapter.GetSitesByMSsiteId(new List<int> {  id });
            if (sites.Count > 0)
            {
                return sites[0];
            }
            return null;
        }

        public List<Site> GetSites(IList<int> list)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }
            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SitesTableAdapter.GetSites(connection, list);
            }
        }

        public List<Site> GetSiteListByMsSiteIdList(List<int> list)
        {
            return _dataBaseManager.SitesTableAdapter?.GetSitesByMSsiteId(list);
        }

        public List<Site> GetSitesByDomainId(List<int> idList)
        {
            if (_dataBaseManager.SitesTableAdapter == null)
            {
                return null;
            }

            using (var connection = _dataBaseManager.CreateNewConnection(true))
            {
                return _dataBaseManager.SitesTableAdapter.GetSitesByDomainId(connection, idList);
            }
        }

        /// <summary>
        /// Invoking with no subscribers does nothing because of the null-conditional; since the
        /// method is virtual, derived classes can override how the event is raised.
        /// </summary>
        public virtual void OnSiteListChanged(ListChangedEventArgs<Site> args)
        {
            SiteListChanged?.Invoke(this, args);
        }
    }
}
