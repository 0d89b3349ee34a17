/*
 * Builds the manager's main window around a single GuiInterfaceClient. The constructor creates the
 * client from the stored services, wires its events, and lays out the tree, the menu and the
 * status strip. When the form is first shown, it starts connecting, asks the client for each list,
 * and opens the dialog chosen by the start options. The client's ListChanged events are moved to
 * the UI thread and passed to the tree together with the client's matching list. Selecting a node
 * builds a control for the node's Tag and swaps it into the right panel. Closing the form ends any
 * open edit and disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Cylerio.ASE.CommunicationLibrary.Clients;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.Manager.Properties;
using Cylerio.ASE.Manager.Settings;
using Cylerio.ASE.Manager.UI.InfoControl;
using Cylerio.ASE.Manager.UI.ListView;
using Cylerio.ASE.Manager.UI.SettingsForms;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI
{
    /// <summary>
    /// The manager's main window: the tree of the service's data on the left, the control for the
    /// selected node on the right, and the Settings menu with a form for each group of settings.
    /// </summary>
    public class AseManagementForm : Form
    {
        /// <summary>
        /// Not readonly, because ShowManagerSettings replaces this object with the settings read
        /// back from the file.
        /// </summary>
        private ManagerSettings _managerSettings;
        private readonly StartOptions _startOptions;
        private readonly GuiInterfaceClient _facade;
        private readonly TreeViewControl _treeView;
        private readonly SplitContainer _splitContainer = new SplitContainer { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel _statusLabel = new ToolStripStatusLabel();

        public AseManagementForm(ManagerSettings managerSettings, StartOptions startOptions)
        {
            // LoadManagerSettings returns null when the file can't be read; the defaults stand in
            // for it here, so later reads of AseServerList, TimeOut and MaxNumberOfTries always
            // have an object to read from.
            _managerSettings = managerSettings ?? SettingsManager.DefaultManagerSettings();
            _startOptions = startOptions;
            Text = "ASE Manager";
            Width = 1000;
            Height = 700;

            // The endpoints are parsed here, so an unparsable IPAddressString in the settings
            // throws FormatException from the constructor. TimeOut and MaxNumberOfTries default to
            // 60000 and 3.
            _facade = new GuiInterfaceClient(GetIpEndPoints(), "ASE Manager", _managerSettings.TimeOut, _managerSettings.MaxNumberOfTries);
            _facade.ListChanged += Facade_ListChanged;
            // Both events can be raised off the UI thread; ShowStatus posts itself to the UI
            // thread when needed.
            _facade.ConnectedToClient += (sender, e) => ShowStatus();
            _facade.ErrorMessageChanged += (sender, e) => ShowStatus();

            _treeView = new TreeViewControl(_facade, _managerSettings.UserMode, _managerSettings.ShowDefaultGroups) { Dock = DockStyle.Fill };
            _treeView.AfterSelect += TreeView_AfterSelect;
            _splitContainer.Panel1.Controls.Add(_treeView);

            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(_statusLabel);
            // The fill container is added before the two strips. WinForms docks the controls added
            // later first, so the menu and status strip take the top and bottom edges and the
            // container fills what is left.
            Controls.Add(_splitContainer);
            Controls.Add(CreateMenu());
            Controls.Add(statusStrip);
        }

        /// <summary>The control on the right, for the selected node.</summary>
        public Control CurrentControl => _splitContainer.Panel2.Controls.Count > 0 ? _splitContainer.Panel2.Controls[0] : null;

        public GuiInterfaceClient Facade => _facade;

        public TreeViewControl TreeView => _treeView;

        /// <summary>The current service first, then the other services of the settings.</summary>
        private IPEndPoint[] GetIpEndPoints()
        {
            // OrderBy is stable, so the service whose Index equals CurrentAseServer moves to the
            // front and the others keep their list order. For example, indexes 1, 2, 3 with
            // CurrentAseServer 2 give 2, 1, 3. If no Index matches, the order is unchanged; a null
            // list gives no endpoints.
            return (_managerSettings.AseServerList ?? new List<AseServerItem>())
                .OrderBy(item => item.Index == _managerSettings.CurrentAseServer ? 0 : 1)
                .Select(item => new IPEndPoint(item.IPAddress, item.Port)).ToArray();
        }

        private MenuStrip CreateMenu()
        {
            var settings = new ToolStripMenuItem(Resources.settingsToolStripMenuItem_Text);
            settings.DropDownItems.Add(Resources.managerSettingsToolStripMenuItem_Text, null, (sender, e) => ShowManagerSettings());
            // Each click builds a new form, and IsConnected is read at click time. ShowDialog
            // disposes the form when it closes.
            settings.DropDownItems.Add(Resources.currentServiceToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new CurrentServiceSettingsForm(_facade, _facade.IsConnected)));
            settings.DropDownItems.Add(Resources.databaseToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new DbSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.emailToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new EmailSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.maintenanceToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new MaintenanceSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.networkToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new NetworkSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.redundancyToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new RedundancySettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.smartphoneToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new SmartphoneSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.smsToolStripMenuItem_Text, null, (sender, e) => ShowDialog(new SmsSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.socialMediaToolStripMenuItem, null, (sender, e) => ShowDialog(new SocialMediaSettingsForm(_facade)));
            settings.DropDownItems.Add(Resources.allServicesToolStripMenuItem_Text, null, (sender, e) => ShowAllServices());
            var menu = new MenuStrip();
            menu.Items.Add(settings);
            MainMenuStrip = menu;
            return menu;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Set once the container has the form's size; before that Mono scales it to the default width.
            _splitContainer.SplitterDistance = 250;
            // All the reads share one try block, so an exception in one of them skips the reads
            // after it and is reported once under "Loading". The returned lists are not used here;
            // the tree is updated from the ListChanged handler, which reads the client's own
            // lists.
            try
            {
                _facade.StartConnecting();
                _facade.GetDomains(null);
                _facade.GetGroups(null);
                _facade.GetSites(null);
                _facade.GetSmtpServers(null);
                _facade.GetSmsAccounts(null);
                _facade.GetSmartphoneApps(null);
                _facade.GetSocialMediaApps(null);
                _facade.GetDomainEmailSettingsList(null);
            }
            catch (Exception exception)
            {
                Common.HandleException(exception, "Loading");
            }

            // The status is shown only after the connection attempt and the reads, so it shows
            // their outcome. Normal matches no case, so no dialog opens.
            ShowStatus();
            switch (_startOptions)
            {
                case StartOptions.ShowManagerSettings:
                    ShowManagerSettings();
                    break;
                case StartOptions.ShowDatabaseSettings:
                    ShowDialog(new DbSettingsForm(_facade));
                    break;
                case StartOptions.ShowCurrentServiceSettings:
                    ShowDialog(new CurrentServiceSettingsForm(_facade, _facade.IsConnected));
                    break;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            (CurrentControl as IEditable)?.StopEdit();
            // The current control's edit is ended while the client is still open. The client is
            // then disposed before the base handler raises FormClosed.
            _facade.Dispose();
            base.OnFormClosed(e);
        }

        private void ShowStatus()
        {
            if (InvokeRequired)
            {
                // BeginInvoke posts the call to the UI thread and returns without waiting, so the
                // client's thread never blocks on the UI.
                BeginInvoke((Action)ShowStatus);
                return;
            }

            // For example, a connected client with an empty ErrorMessage shows just "Connected"; a
            // message is appended after a colon.
            _statusLabel.Text = (_facade.IsConnected ? "Connected" : "Not connected") + (string.IsNullOrEmpty(_facade.ErrorMessage) ? "" : ": " + _facade.ErrorMessage);
        }

        private void ShowDialog(Form form)
        {
            // A form shown modally is hidden, not disposed, when it closes; the using block
            // disposes it.
            using (form)
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>The services that the manager connects to, saved with the manager settings.</summary>
        private void ShowManagerSettings()
        {
            // The Current Service form saves the settings too: the form starts from what is stored.
            _managerSettings = SettingsManager.LoadManagerSettings() ?? _managerSettings;
            // On OK, the edited list replaces the stored one, is saved, and becomes the client's
            // endpoints. On Cancel, nothing changes except the settings reloaded above.
            using (var form = new EditAseServersForm(_managerSettings.AseServerList))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    _managerSettings.AseServerList = form.AseServers;
                    // The result of the save is not checked, so the new list still applies for
                    // this session even when writing the file fails.
                    SettingsManager.SaveManagerSettings(_managerSettings);
                    // GetIpEndPoints reads the new list, so the current service is again placed
                    // first.
                    _facade.IPEndPoints = GetIpEndPoints();
                }
            }
        }

        /// <summary>The MS servers of all services: what the form created, changed or deleted is stored.</summary>
        private void ShowAllServices()
        {
            // A null result is treated as an empty list. Every server starts marked Read;
            // ToDictionary throws ArgumentException if two servers share an Id.
            var msServers = _facade.GetMsServers(null) ?? new List<MsServer>();
            using (var form = new EditMsServersForm(msServers, msServers.ToDictionary(msServer => msServer.Id, msServer => DbAction.Read)))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Creates and updates take the server from the form's current list by Id. An
                // action whose Id is not in that list is skipped, and Read entries send nothing.
                foreach (var action in form.MsServersDbAction)
                {
                    var msServer = form.MsServers.FirstOrDefault(server => server.Id == action.Key);
                    if (action.Value == DbAction.Create && msServer != null)
                        _facade.CreateMsServer(msServer);
                    else if (action.Value == DbAction.Update && msServer != null)
                        _facade.UpdateMsServer(msServer);
                }

                // All deletes go out in one call, after the creates and updates, and only when at
                // least one server is marked Delete.
                var deleted = form.MsServersDbAction.Where(action => action.Value == DbAction.Delete).Select(action => action.Key).ToList();
                if (deleted.Count > 0)
                    _facade.DeleteMsServers(deleted);
            }
        }

        private void Facade_ListChanged(object sender, ItemChangedEventArgs<Type> e)
        {
            if (InvokeRequired)
            {
                // The handler re-posts itself with the same sender and arguments, then returns, so
                // the branches below always run on the UI thread.
                BeginInvoke((EventHandler<ItemChangedEventArgs<Type>>)Facade_ListChanged, sender, e);
                return;
            }

            // The branches compare the changed type exactly; a type with no branch is ignored.
            // Each branch passes the client's current list, not the event's data.
            if (e.Item == typeof(Site)) _treeView.Handlefacade_SiteListChanged(_facade.SiteList);
            else if (e.Item == typeof(Group)) _treeView.Handlefacade_GroupListChanged(_facade.GroupList);
            else if (e.Item == typeof(SmtpServer)) _treeView.Handlefacade_SmtpServerListChanged(_facade.SmtpServers);
            else if (e.Item == typeof(SmsAccount)) _treeView.Handlefacade_SmsAccountListChanged(_facade.SmsAccounts);
            else if (e.Item == typeof(Domain)) _treeView.Handlefacade_DomainListChanged(_facade.DomainList);
            else if (e.Item == typeof(SmartphoneApp)) _treeView.Handlefacade_SmartphoneAppListChanged(_facade.SmartphoneApps);
            else if (e.Item == typeof(SocialMediaApp)) _treeView.Handlefacade_SocialMediaAppListChanged(_facade.SocialMediaApps);
            else if (e.Item == typeof(DomainEmailSettings)) _treeView.Handlefacade_DomainEmailSettingsListChanged(_facade.DomainEmailSettingsList);
        }

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // A node without a Tag, or a null node, gives a null control, which leaves the
                // right panel empty. Any failure is reported with the node's text.
                ShowControl(CreateControl(e.Node?.Tag));
            }
            catch (Exception exception)
            {
                Common.HandleException(exception, "Showing " + e.Node?.Text);
            }
        }

        /// <summary>The control for what a node holds, or null for a node without one.</summary>
        private Control CreateControl(object item)
        {
            // The guarded SmartphoneApp case must stay above the plain one, which would otherwise
            // take every app. UserMode is compared ordinally and case-sensitively, so "advanced"
            // in lower case gets the basic control.
            switch (item)
            {
                case Group group:
                    var groupInfoControl = new GroupInfoControl(_facade, _facade.DomainList, _facade.SiteList, _facade.SmartphoneApps, _managerSettings.IsAliasVisible,
                        _managerSettings.Delimiter, _facade.SocialMediaApps);
                    groupInfoControl.SetGroup(group);
                    // The reload is posted to the UI thread. By the time it runs, another node may
                    // have replaced and disposed this control, which is why the result is applied
                    // only to a control that is still live. e.Item is compared with the group Id.
                    groupInfoControl.ReLoadCurrentGroup += (sender, e) => BeginInvoke((Action)(() =>
                    {
                        // All groups are read again: the client keeps what a read gives as its whole list.
                        var reloaded = _facade.GetGroups(null)?.FirstOrDefault(group => group.Id == e.Item);
                        if (reloaded != null && !groupInfoControl.IsDisposed)
                            groupInfoControl.SetGroup(reloaded);
                    }));
                    // A site chosen in the group control selects that site's node under the
                    // domains branch of the tree.
                    groupInfoControl.SelectedSiteChanged += (sender, e) => _treeView.SelectTreeNode(e.Item, TreeViewControl.DomainsTag);
                    return groupInfoControl;
                case SmartphoneApp smartphoneApp when _managerSettings.UserMode == "Advanced":
                    var extendedControl = new SmartphoneAppInfoExtendedControl(_facade);
                    extendedControl.SetSmartphoneApp(smartphoneApp);
                    return extendedControl;
                case SmartphoneApp smartphoneApp:
                    var smartphoneAppInfoControl = new SmartphoneAppInfoControl(_facade);
                    smartphoneAppInfoControl.SetSmartphoneApp(smartphoneApp);
                    return smartphoneAppInfoControl;
                case SmsAccount smsAccount:
                    var smsAccountInfoControl = new SmsAccountInfoExtendedControl(_facade, _managerSettings.IsAliasVisible);
                    smsAccountInfoControl.SetSmsAccount(smsAccount, _facade.DomainList);
                    return smsAccountInfoControl;
                case SocialMediaApp socialMediaApp:
                    var socialMediaAppInfoControl = new SocialMediaAppInfoExtendedControl(_facade);
                    socialMediaAppInfoControl.SetSocialMediaApp(socialMediaApp);
                    return socialMediaAppInfoControl;
                case Domain domain:
                    var siteListView = new SiteListViewControl();
                    // Only the sites whose DomainId equals the domain's Id are listed.
                    siteListView.Handlefacade_SiteListChanged(_facade.SiteList.Where(site => site.DomainId == domain.Id).ToList());
                    siteListView.SelectedSiteChanged += (sender, e) => _treeView.SelectTreeNode((IId_Object)e.Site, TreeViewControl.DomainsTag);
                    return siteListView;
                default:
                    return null;
            }
        }

        /// <summary>Puts the control on the right, ending the edit of the one it replaces.</summary>
        private void ShowControl(Control control)
        {
            // The old control's edit is ended while it is still in the panel. Clear only removes
            // it, so it is disposed explicitly afterwards. A null control leaves the panel empty.
            var previous = CurrentControl;
            (previous as IEditable)?.StopEdit();
            _splitContainer.Panel2.Controls.Clear();
            previous?.Dispose();
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                _splitContainer.Panel2.Controls.Add(control);
            }
        }
    }
}
