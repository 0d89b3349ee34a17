/*
 * Creates, updates, deletes and queries groups through the GroupsTableAdapter of a shared
 * DatabaseManager. Lookups can filter by domain ids, site ids and program type. Deleting groups
 * also removes their site links and their email and SMS entries. GetAvailableGroupsByMsSiteId
 * first translates an MS site id into an internal site id and then runs the same query as
 * GetAvailableGroups.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DAL;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class GroupDataManager
    {
        private readonly DatabaseManager _dataBaseManager;

        public GroupDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        /// <summary>
        /// Builds the returned Group from the caller's values plus the new id, without reading the
        /// row back. The constructor takes ProgramType before DomainId, which is the reverse of the
        /// insert's argument order.
        /// </summary>
        public Group CreateGroup(Group group)
        {
            var id = _dataBaseManager.GroupsTableAdapter.InsertAndReturnId(group.Name, group.Description, group.Alias, group.DomainId, group.ProgramType);

            if (id != null)
            {
                return new Group((int)id, group.Name, group.Description, group.Alias, group.ProgramType, group.DomainId);
            }

            throw new Exception("Group could not be created");
        }

        /// <summary>
        /// Deletes the group rows first, then the site links, email entries and SMS entries that
        /// share those group ids.
        /// </summary>
        public void DeleteGroupList(List<int> idList)
        {
            _dataBaseManager.GroupsTableAdapter.DeleteQuery(idList);
            _dataBaseManager.SitesGroupsTableAdapter.DeleteByGroupId(idList);
            _dataBaseManager.EmailsTableAdapter.DeleteByGroupId(idList);
            _dataBaseManager.SmsTableAdapter.DeleteByGroupId(idList);
        }

        public Group UpdateGroup(Group group)
        {
            var groupDataTable = _dataBaseManager.GroupsTableAdapter;

            if (groupDataTable == null)
            {
                return null;
            }

            groupDataTable.UpdateQuery(group);
            // Reads the group back after the update; returns null if it is not found.
            return GetGroup(group.Id);
        }

        public Group GetGroup(int groupId)
        {
            var groups = GetGroups(new List<int> { groupId });
            if (groups != null && groups.Count > 0)
            {
                return groups[0];
            }

            return null;
        }

        /// <summary>
        /// The default of null is passed unchanged to the adapter.
        /// </summary>
        public List<Group> GetGroups(IList<int> list = null)
        {
            var groupDataTable = _dataBaseManager.GroupsTableAdapter;

            return groupDataTable?.GetGroups(list);
        }

        public List<Group> GetGroupsByMsDomainIds(IList<int> list, ProgramType programType)
        {
            var groupDataTable = _dataBaseManager.GroupsTableAdapter;

            return groupDataTable?.GetGroupsByMsDomainIds(list, programType);
        }

        public List<Group> GetGroupsByMsSiteIds(IList<int> list, List<ProgramType> programTypes)
        {
            var groupDataTable = _dataBaseManager.GroupsTableAdapter;

            return groupDataTable?.GetGroupsByMsSiteIds(list, programTypes);
        }

        /// <summary>
        /// Gets all the groups that is not a super group and is available for the given site
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="programType">Type of the program.</param>
        /// <returns></returns>
        public List<Group> GetAvailableGroups(int siteId, ProgramType programType)
        {
            var groupDataTable = _dataBaseManager.GroupsTableAdapter;

            // The single site id is wrapped in a list because the adapter query takes a list.
            return groupDataTable?.GetAvailableGroups(new List<int> { siteId }, programType);
        }

        public List<Group> GetAvailableGroupsByMsSiteId(int msSiteId, ProgramType programType)
        {
            var siteDataTable = _dataBaseManager.SitesTableAdapter;

            // A missing adapter and an unknown MS site id both give a null siteId, so the method
            // returns null in either case.
            var siteId = siteDataTable?.GetSiteIdByMsSiteId(msSiteId);

            if (siteId != null)
            {
                return GetAvailableGroups((int)siteId, programType);
            }

            return null;
        }
    }
}
