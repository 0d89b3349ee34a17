/*
 * Fills the pick list with the sites from the facade that do not yet hold the group's id. On OK,
 * the group is added to each selected site before the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.PickForms
{
    /// <summary>Picks the sites that a group is added to, from those it is not on yet.</summary>
    public class SitePickForm : PickForm
    {
        private readonly IGroup _group;

        public SitePickForm(IGroup currentGroup, IFacade facade)
            : base(facade)
        {
            _group = currentGroup;
            Text = "Add " + _group?.Name + " to sites";
        }

        protected override void DoSomeWork(object state)
        {
            try
            {
                // Runs on a thread-pool thread. A site with no group list counts as lacking the
                // group. Any failure is only logged, and the list stays empty.
                var sites = (_facade.GetSites(null) ?? new List<Site>()).Where(site => site.GroupList == null || !site.GroupList.Contains(_group.Id)).ToList();
                // The list box is filled on the UI thread through BeginInvoke, because this code
                // runs on the pool thread.
                BeginInvoke((Action)(() =>
                {
                    listBoxPickItems.DataSource = sites;
                    listBoxPickItems.DisplayMember = "Name";
                }));
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        protected override void ButtonOk_Click(object sender, EventArgs e)
        {
            foreach (var site in listBoxPickItems.SelectedItems.OfType<Site>())
            {
                // Makes one call per selected site. If a call throws, the remaining sites are not
                // added and the dialog stays open.
                _facade.AddGroupToSite(site.Id, _group.Id);
            }

            base.ButtonOk_Click(sender, e);
        }
    }
}
