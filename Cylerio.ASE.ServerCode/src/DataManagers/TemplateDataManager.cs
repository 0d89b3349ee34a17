/*
 * Stores templates and their links to AseServers, and raises TemplateListChanged after creates,
 * updates and deletes so that listeners receive the affected templates. Template rows go through
 * the templates table adapter. Links are rows of server id and template id in a separate adapter,
 * read back per template into the AseServers list. Creating a template inserts the row first and
 * then its links. Updating writes the row, adds and removes links to match the new list, then
 * re-reads the template for the event. Link failures are logged and swallowed, so the template row
 * write still stands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Logging;
using System.Data;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class TemplateDataManager
    {
        private readonly DatabaseManager databaseManager;

        /// <summary>
        /// Raised with the affected templates and a ListChangedType of ItemAdded, ItemDeleted or
        /// ItemChanged.
        /// </summary>
        public event EventHandler<ListChangedEventArgs<Template>> TemplateListChanged;

        public TemplateDataManager(DatabaseManager databaseManager)
        {
            this.databaseManager = databaseManager;
        }

        /// <summary>
        /// Returns the new template id, or -1 when the adapter is missing or the insert returns no
        /// id. Links are written only for a positive id, while the event still fires whenever
        /// sendEvent is true.
        /// </summary>
        public int CreateTemplate(Template template, bool sendEvent)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return -1;
            }

            var templateId = databaseManager.TemplatesTableAdapter.InsertAndReturnId(template);
            if (templateId != null)
            {
                if (templateId.Value > 0)
                {
                    CreateTemplateAseServers(templateId.Value, template.AseServers);
                }

                if (sendEvent)
                {
                    // The event carries a new Template built from the inserted id and the fields
                    // passed in.
                    var newTemplate = new Template(templateId.Value, template.Identifier, template.Path, template.Kind, template.CountryCode, template.LanguageCode);
                    OnTemplateListChanged(new ListChangedEventArgs<Template>(new List<Template> { newTemplate }, ListChangedType.ItemAdded));
                }

                return templateId.Value;
            }

            return -1;
        }

        /// <summary>
        /// The templates are read before deletion so that the event can carry them. This event
        /// fires on every call, since there is no sendEvent switch.
        /// </summary>
        public void DeleteTemplates(IList<int> idList)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return;
            }

            var tempList = GetTemplates(idList);
            databaseManager.TemplatesTableAdapter.Delete(idList);
            // Link rows for the deleted templates are removed after the template rows.
            databaseManager.AseServersTemplatesTableAdapter.DeleteByTemplates(idList);

            OnTemplateListChanged(new ListChangedEventArgs<Template>(tempList, ListChangedType.ItemDeleted));
        }

        public void UpdateTemplate(Template template, bool sendEvent)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return;
            }

            databaseManager.TemplatesTableAdapter.Update(template);

            // A null or empty AseServers list removes every link of the template, while a
            // non-empty list is merged with the stored links.
            if (template.AseServers != null && template.AseServers.Count > 0)
            {
                UpdateTemplateAseServers(template.Id, template.AseServers);
            }
            else
            {
                DeleteAseServersTemplatesByTemplates(new List<int> { template.Id });
            }

            // The event carries the template as re-read from the database, with its links, and is
            // raised only when that read finds the template.
            var templateList = GetTemplates(new List<int> { template.Id });

            if (templateList != null && templateList.Count > 0)
            {
                if (sendEvent)
                {
                    OnTemplateListChanged(new ListChangedEventArgs<Template>(templateList, ListChangedType.ItemChanged, false));
                }
            }
        }

        /// <summary>
        /// Each returned template gets its AseServers filled by one extra query per template.
        /// </summary>
        public List<Template> GetTemplates(IList<int> idList)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return null;
            }

            var templateList = databaseManager.TemplatesTableAdapter.GetTemplates(idList);
            foreach (var template in templateList)
            {
                template.AseServers = GetTemplateAseServers(template.Id);
            }

            return templateList;
        }

        public List<Template> GetAvailableTemplates(IList<int> serverNameIdList)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return null;
            }

            var templateList = databaseManager.TemplatesTableAdapter.GetAvailableTemplates(serverNameIdList);
            foreach (var template in templateList)
            {
                template.AseServers = GetTemplateAseServers(template.Id);
            }

            return templateList;
        }
        public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
        {
            if (databaseManager.TemplatesTableAdapter == null)
            {
                return null;
            }

            var templateList = databaseManager.TemplatesTableAdapter.GetTemplatesByAseServers(serverNameIdList);
            foreach (var template in templateList)
            {
                template.AseServers = GetTemplateAseServers(template.Id);
            }

            return templateList;
        }

        #region Private

        public virtual void OnTemplateListChanged(ListChangedEventArgs<Template> args)
        {
            TemplateListChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Returns null when the link adapter is missing and an empty list when the template has no
        /// links. Otherwise it returns the values of the adapter's server-id column in row order.
        /// </summary>
        private List<int> GetTemplateAseServers(int templateId)
        {
            var adapter = databaseManager.AseServersTemplatesTableAdapter;
            if (adapter == null)
            {
                return null;
            }

            var res = new List<int>();
            var dataTable = adapter.GetAseServersTemplatesByTemplates(new List<int> { templateId });

            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                res = new List<int>(dataTable.Rows.Cast<DataRow>().Select(row =>
                    (int)row[adapter.ServerNameIdColumnName]));
            }

            return res;
        }

        /// <summary>
        /// Replaces the links rather than adding to them: the template's existing links are deleted
        /// before each server id is inserted. A null or empty list leaves existing links untouched.
        /// Errors are logged, not thrown, so CreateTemplate still returns the id.
        /// </summary>
        private void CreateTemplateAseServers(int templateId, ICollection<int> serverNameIdList)
        {
            var adapter = databaseManager.AseServersTemplatesTableAdapter;
            if (adapter == null)
            {
                return;
            }

            if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return;
            }

            try
            {
                adapter.DeleteByTemplates(new List<int> { templateId });

                foreach (var id in serverNameIdList)
                {
                    adapter.Insert(id, templateId);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        private void UpdateTemplateAseServers(int templateId, ICollection<int> serverNameIdList)
        {
            var adapter = databaseManager.AseServersTemplatesTableAdapter;
            if (adapter == null)
            {
                return;
            }

            // Returns early on an empty list; UpdateTemplate handles that case by deleting all
            // links instead.
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return;
            }

            try
            {
                // The current links are read once. New ids are compared against this snapshot, and
                // stale links are taken from it. Example: stored {1, 2} and new {2, 3} inserts 3
                // and then deletes 1, leaving 2 in place.
                var dataTable = adapter.GetAseServersTemplatesByTemplates(new List<int> { templateId });

                foreach (var id in serverNameIdList)
                {
                    var exist = false;
                    if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                    {
                        exist = dataTable.Rows.Cast<DataRow>().Any(row => (int)row[adapter.ServerNameIdColumnName] == id);
                    }

                    if (!exist)
                    {
                        adapter.Insert(id, templateId);
                    }
                }

                if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    var toDelete = dataTable.Rows.Cast<DataRow>().Select(row => (int) row[adapter.ServerNameIdColumnName])
                        .Where(serverNameId => !serverNameIdList.Contains(serverNameId)).ToList();

                    if (toDelete.Count > 0)
                    {
                        // Deletes by alert server id and template id, so other templates keep
                        // their links.
                        foreach (var id in toDelete)
                        {
                            adapter.Delete(id, templateId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        private void DeleteAseServersTemplatesByTemplates(IList<int> templateIdList)
        {
            if (databaseManager.AseServersTemplatesTableAdapter == null)
            {
                return;
            }

            // Null or empty lists are ignored, so no delete is issued.
            if (templateIdList != null && templateIdList.Count > 0)
            {
                databaseManager.AseServersTemplatesTableAdapter.DeleteByTemplates(templateIdList);
            }
        }

        #endregion
    }
}
