/*
 * Shows sites in a grid with a read-only name column and an id column, and raises
 * SelectedSiteChanged when a selected row's tag is a site. Callers feed it a site list through
 * Handlefacade_SiteListChanged, which hands the items to SyncRows. GetValues gives each row's cell
 * text in column order.
 */
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.EventArgs;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.Manager.UI.ListView
{
    public class SiteListViewControl : ListViewControl<Site>
    {
        public event EventHandler<ISiteEventArgs> SelectedSiteChanged;

        public SiteListViewControl()
        {
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            DataGridViewTextBoxColumn idColumn = new DataGridViewTextBoxColumn();
            // The columns are added as name, then id, and GetValues returns its strings in that
            // same order.
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
                                                {
                                                    nameColumn, idColumn
                                                });

            nameColumn.HeaderText = "Name";
            nameColumn.Name = "NameColumn";
            nameColumn.ReadOnly = true;

            idColumn.HeaderText = "Id";
            idColumn.Name = "IdColumn";
            idColumn.ReadOnly = true;
        }

        protected override void SelectItem(DataGridViewRow row)
        {
            base.SelectItem(row);
            // If the tag is null or not an ISite, `as` yields null and no event is raised.
            ISite site = row.Tag as ISite;

            if (site != null)
            {
                OnSelectedSiteChanged(new ISiteEventArgs(site));
            }
        }

        protected override string[] GetValues(Site idObject)
        {
            // A null site yields null rather than an array.
            return idObject != null ? new string[] 
                                       {
                                           ((IdNameObject)idObject).Name,
                                           idObject.MSSiteId.ToString()
                                       } 
                                    : null;
        }

        private void OnSelectedSiteChanged(ISiteEventArgs args)
        {
            if (SelectedSiteChanged != null)
            {
                SelectedSiteChanged(this, args);
            }
        }

        public void Handlefacade_SiteListChanged(List<Site> siteList)
        {
            // The list is copied because List<Site> cannot be passed as List<IId_Object>. A null
            // siteList is passed on as null, not as an empty list.
            List<IId_Object> list = null;
            if (siteList != null)
            {
                list = new List<IId_Object>(siteList);
            }

            SyncRows(list);
        }
    }
}
