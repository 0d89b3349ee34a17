/*
 * Shows management data as a Windows Forms tree under one fixed root with seven category nodes,
 * and keeps those nodes in step with lists passed in from outside. Each Handlefacade_*ListChanged
 * method wraps its list as IdNameObject items and hands it to SyncTreeNodes, which updates, adds
 * and removes child nodes by Id on the UI thread. Group changes also refill a Groups child under
 * each domain, and sites are placed under their domain nodes by SyncSiteTreeNodes. A ctrl/shift
 * multi-selection is kept in SelectedTreeNodes and FirstNode by the select overrides and drawn by
 * PaintNodes. Right-clicks set the context menu's action, and the menu's ActionTypeEvent or the
 * Delete key leads to create or delete calls on the facade.
 */
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ISite = Cylerio.ASE.DataModel.Interfaces.ISite;

namespace Cylerio.ASE.Manager.UI
{
	public class TreeViewControl : TreeView
	{
        #region Constants

        /// <summary>
        /// Text and Name of the domains category node. Lookups go by Name (Nodes[...]), while
        /// SyncTreeNodes tests parentNode.Text, so both must keep this same value.
        /// </summary>
        internal const string DomainsTag = "Domains";
        /// <summary>
        /// Name given to every domain node, so many nodes share it. SetActionType, PaintChildNodes
        /// and DeleteSelectedNodes use it to recognise a domain node or a child of one.
        /// </summary>
        internal const string DomainTag = "Domain";
        /// <summary>
        /// Used as Name and Text both for the top-level groups node and for the Groups child of
        /// each domain, so code that tests it treats both alike.
        /// </summary>
        internal const string GroupsTag = "Groups";
        internal const string SmtpServersTag = "Smtp Servers";
        internal const string SmsAccountsTag = "Sms Accounts";
        internal const string SmartphoneAppsTag = "Smartphone Apps";
        internal const string SocialMediaAppsTag = "Social Media Apps";
        internal const string DomainEmailSettingsTag = "Domain Email Settings";
        /// <summary>
        /// Key of the single top-level node; GetTreeNode(int, string) and SyncSiteTreeNodes reach
        /// the categories through Nodes[RootName].
        /// </summary>
        internal const string RootName = "Root";
        internal const string RootText = "Management";
        #endregion

        #region Fields

        private readonly IFacade _facade;
        private readonly EASEContextMenuStrip _contextMenuStrip;
        /// <summary>
        /// The control's own multi-selection, kept apart from TreeView.SelectedNode; PaintNodes
        /// highlights exactly these nodes and deletion acts on them.
        /// </summary>
        protected List<TreeNode> SelectedTreeNodes;
        /// <summary>
        /// Anchor of a shift range. A plain or ctrl selection sets it in OnBeforeSelect, and a
        /// shift selection moves it to the clicked node.
        /// </summary>
        protected TreeNode FirstNode;
        /// <summary>
        /// Last group list as received, before filtering, so the ShowDefaultGroups setter can
        /// filter it again.
        /// </summary>
        private List<Group> _groupList;
        /// <summary>
        /// Last domain list received, used by the group handler to find each domain's Groups child.
        /// </summary>
        private List<Domain> _domainList;
        /// <summary>
        /// Cached delegate that SyncTreeNodes passes to Invoke to run itself again on the UI
        /// thread.
        /// </summary>
        private readonly SyncTreeNodesDelegate _syncTreeNodesDelegate;
        private readonly SyncSiteTreeNodesDelegate _syncSiteTreeNodesDelegate;
        private TreeNode _nodeDomains;
        private TreeNode _nodeGroups;
        private TreeNode _nodeSmtpServers;
        private TreeNode _nodeSmsAccounts;
        private TreeNode _nodeSmartphoneApps;
        private TreeNode _nodeSocialMediaApps;
        private TreeNode _nodeDomainEmailSettings;
        private TreeNode _nodeRoot;
        private IContainer components;
        private ImageList myImageList;
        /// <summary>
        /// Only the value "Advanced" changes behaviour, in the SMS account created from the context
        /// menu.
        /// </summary>
        private string _userMode = "Normal";
        private bool _showDefaultGroups = true;
        #endregion

        #region Properties

        public string UserMode
        {
            set { _userMode = value; }
        }

        public bool ShowDefaultGroups
        {
            set
            {
                // Returning when the value is unchanged avoids rebuilding the group nodes for
                // nothing.
                if (_showDefaultGroups == value) return;
                _showDefaultGroups = value;
                // Re-filters only once a group list has arrived; before that the new value simply
                // applies to the first list.
                if (_groupList != null) Handlefacade_GroupListChanged(_groupList);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Any exception during construction is logged and swallowed, which can leave the control
        /// partly built. CreateStaticNodes must have run before any list handler, since those use
        /// the category node fields.
        /// </summary>
        public TreeViewControl(IFacade facade, string userMode, bool showDefaultGroups)
		{
			try
			{
				// Created first, since SyncTreeNodes and SyncSiteTreeNodes need them whenever they
				// are called off the UI thread.
				_syncTreeNodesDelegate = new SyncTreeNodesDelegate(this.SyncTreeNodes);
                _syncSiteTreeNodesDelegate = new SyncSiteTreeNodesDelegate(this.SyncSiteTreeNodes);
                SelectedTreeNodes = new List<TreeNode>();

                _facade = facade;
                _userMode = userMode;
                _showDefaultGroups = showDefaultGroups;
                // setup context menu; before the nodes, since expanding them creates the control
                // under Mono and OnCreateControl attaches the menu
                _contextMenuStrip = new EASEContextMenuStrip();
                // set event
                _contextMenuStrip.ActionTypeEvent += HandleActionTypeEvent;
                InitializeComponent();
                CreateStaticNodes();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Looks among the direct children of the category whose Name is tag. A null idObject or no
        /// match leaves the selection alone.
        /// </summary>
        public void SelectTreeNode(IId_Object idObject,string tag)
        {
            TreeNode treeNode = GetTreeNode(idObject, tag);
            // Setting SelectedNode raises OnBeforeSelect and OnAfterSelect, so the multi-selection
            // is updated by the modifier keys held at that moment.
            if (treeNode != null) SelectedNode = treeNode;
        }
        /// <summary>
        /// Searches only the direct children of parent, for example the sites under one domain
        /// node.
        /// </summary>
        public void SelectTreeNode(IId_Object idObject, TreeNode parent)
        {
            if (idObject == null || parent == null) return;

            TreeNode treeNode = GetTreeNode(idObject.Id, parent);
            if (treeNode != null) SelectedNode = treeNode;
        }
        /// <summary>
        /// Returns null for a null idObject. nodeGroupTag must name one of the category nodes, or
        /// the lookup of the parent fails.
        /// </summary>
        public TreeNode GetTreeNode(IId_Object idObject, string nodeGroupTag)
        {
            return idObject == null ? null : GetTreeNode(idObject.Id, nodeGroupTag);
        }

        public void Handlefacade_SiteListChanged(List<Site> list)
        {
            // SyncSiteTreeNodes logs its own exceptions, so no try block is needed here.
            this.SyncSiteTreeNodes(list);
        }
        public void Handlefacade_GroupListChanged(List<Group> list)
        {
            try
            {
                // The unfiltered list is stored so a later ShowDefaultGroups change can filter it
                // again.
                _groupList = list;
                List<Group> groups = new List<Group>();
                //groups filter
                groups.AddRange(_showDefaultGroups ? list : list.Where(group => group != null && !group.IsDefaultGroup));

                // The category node's Tag holds the filtered list that is shown, which is not
                // always the stored one.
                _nodeGroups.Tag = groups;
                // A null list ends in an exception that is logged, and the tree stays as it was.
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(groups);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeGroups);

                // also sync the domain nodes
                if (_domainList != null)
                {
                    // Per-domain group nodes are filled only here, from the domain list stored by
                    // the last domain change. The top-level groups node still lists every group
                    // that passes the filter.
                    foreach (Domain domain in _domainList)
                    {
                        TreeNode domainTreeNode = GetTreeNode(domain, DomainsTag);
                        if (domainTreeNode != null)
                        {
                            // Found by key; SyncTreeNodes gives every domain node it creates one
                            // child named GroupsTag.
                            TreeNode domainGroupsTreeNode = domainTreeNode.Nodes[GroupsTag];
                            if (domainGroupsTreeNode != null)
                            {
                                // Keeps the groups whose DomainId matches. Example: groups A
                                // (DomainId 1) and B (DomainId 2) put only A under domain 1.
                                List<Group>  domainGroups = groups.Where(@group => @group.DomainId == domain.Id).ToList();
                                domainGroupsTreeNode.Tag = domainGroups;
                                List<IdNameObject>  domainGroupsTreeNodesFilteredIdNameCollection = new List<IdNameObject>(domainGroups);
                                SyncTreeNodes(domainGroupsTreeNodesFilteredIdNameCollection, domainGroupsTreeNode);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        public void Handlefacade_SmtpServerListChanged(List<SmtpServer> list)
        {
            try
            {
                // Each handler copies its list into an IdNameObject list for SyncTreeNodes. A null
                // list makes the List constructor throw, and the exception is logged.
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeSmtpServers);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        public void Handlefacade_SmsAccountListChanged(List<SmsAccount> list)
        {
            try
            {
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeSmsAccounts);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        public void Handlefacade_DomainListChanged(List<Domain> list)
		{
            try
            {
                // Stored before syncing, so the next group change can reach the new domain nodes.
                _domainList = list;
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeDomains);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        public void Handlefacade_SmartphoneAppListChanged(List<SmartphoneApp> list)
        {
            try
            {
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeSmartphoneApps);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        public void Handlefacade_SocialMediaAppListChanged(List<SocialMediaApp> list)
        {
            try
            {
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeSocialMediaApps);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        public void Handlefacade_DomainEmailSettingsListChanged(List<DomainEmailSettings> list)
        {
            try
            {
                List<IdNameObject> unfilteredIdNameCollection = new List<IdNameObject>(list);
                this.SyncTreeNodes(unfilteredIdNameCollection, _nodeDomainEmailSettings);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        #endregion

        #region Overriden Functions

        /// <summary>
        /// The menu is initialized and attached only once the control is created, so the
        /// constructor builds it before the nodes, whose expansion can create the control.
        /// </summary>
        protected override void OnCreateControl()
		{
			base.OnCreateControl();
            try
            {
                _contextMenuStrip.Initialize();

                ContextMenuStrip = _contextMenuStrip;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            try
            {
                // Runs the same deletion as the context menu, with the same confirmation.
                if (e.KeyCode == Keys.Delete) DeleteSelectedNodes();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Reset on every press, so a left click or a press on empty space leaves no action
            // from an earlier right click.
            _contextMenuStrip.ActionType = ContextMenuActionType.Unknown;
            try
            {
                // Mono opens the menu before NodeMouseClick, so the press already selects the
                // node under the mouse and sets its action.
                var node = e.Button == MouseButtons.Right ? GetNodeAt(e.Location) : null;
                // Selecting here raises the select events, so the right-clicked node also joins
                // the multi-selection by the usual modifier rules.
                if (node != null)
                {
                    SelectedNode = node;
                    SetActionType(node);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Repeats the press handling for the case where the node click arrives before the menu
        /// opens; the resulting action is the same.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    if (e.Node != null)
                    {
                        SelectedNode = e.Node;
                        SetActionType(e.Node);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>The context menu's action for a right click on the node.</summary>
        private void SetActionType(TreeNode node)
        {
            // The menu's action stays as OnMouseDown reset it when a branch sets nothing.
            if (node == null)
            {
                return;
            }

            // The order of tests matters, because named nodes are matched before the generic
            // Delete case. A domain's Groups child has the name GroupsTag too, so it also offers
            // AddGroup.
            if (node.Name == GroupsTag)
            {
                _contextMenuStrip.ActionType = ContextMenuActionType.AddGroup;
            }
            else if (node.Name == DomainTag)
            {
                // no context action for a domain node
            }
            else if (node.Name == SmtpServersTag)
            {
                // Category nodes offer creation of their own kind of item.
                _contextMenuStrip.ActionType = ContextMenuActionType.AddSmtpServer;
            }
            else if (node.Name == SmsAccountsTag)
            {
                _contextMenuStrip.ActionType = ContextMenuActionType.AddSmsAccount;
            }
            else if (node.Name == SmartphoneAppsTag)
            {
                _contextMenuStrip.ActionType = ContextMenuActionType.AddSmartphoneApp;
            }
            else if (node.Name == SocialMediaAppsTag)
            {
                _contextMenuStrip.ActionType = ContextMenuActionType.AddSocialMediaApp;
            }
            else if (node.Name == DomainEmailSettingsTag)
            {
                _contextMenuStrip.ActionType = ContextMenuActionType.AddDomainEmailSettings;
            }
            else if (node.Name != DomainsTag && (node.Tag != null && node.Parent != null && node.Parent.Name != DomainTag))
            {
                // Reached by a node that has a Tag, has a parent that is not a domain, and is not
                // the domains category. Example: a group leaf (Tag Group, parent Groups) gets
                // Delete. A site under a domain gets nothing, and so does the root, whose Tag is
                // null.
                _contextMenuStrip.ActionType = ContextMenuActionType.Delete;
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e) 
        {
            base.OnBeforeSelect(e);
            // Exact comparisons, so Ctrl+Shift counts as neither and acts as a plain selection.
            bool controlDown = ModifierKeys == Keys.Control;
            bool shiftDown = ModifierKeys == Keys.Shift;
            // A ctrl-click on a node already in the set cancels the native selection and removes
            // the node. OnAfterSelect then does not run, so the repaint is done here.
            if ((controlDown) && (SelectedTreeNodes.Contains(e.Node)))
            {
                e.Cancel = true;
                SelectedTreeNodes.Remove(e.Node);
                // now paint the selected nodes - fix cursor movement
                PaintNodes();
            }
            else
            {
                if (!shiftDown)
                {
                    // Plain and ctrl selections move the anchor; a shift selection keeps it for
                    // the range.
                    FirstNode = e.Node;
                }
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            // Modifier state is read again, because the set is only changed after the selection is
            // allowed.
            bool controlDown = ModifierKeys == Keys.Control;
            bool shiftDown = ModifierKeys == Keys.Shift;

            if (controlDown)
            {
                // Ctrl toggles the node's membership and leaves the rest of the set as it is.
                if (!SelectedTreeNodes.Contains(e.Node)) SelectedTreeNodes.Add(e.Node);
                else SelectedTreeNodes.Remove(e.Node);
            }
            else if (shiftDown)
            {
                // Collects the nodes the range adds; the Contains checks keep SelectedTreeNodes
                // free of duplicates.
                Queue<TreeNode> queue = new Queue<TreeNode>();

                TreeNode parentNode = FirstNode;
                TreeNode childNode = e.Node;

                // True when FirstNode is e.Node or one of its ancestors. Otherwise the test is
                // tried the other way round, and on a match the two are swapped so parentNode is
                // always the ancestor.
                bool areSiblings = IsParent(FirstNode, e.Node);
                if (!areSiblings)
                {
                    areSiblings = IsParent(e.Node, FirstNode);
                    if (areSiblings)
                    {
                        TreeNode treeNode = parentNode;
                        parentNode = childNode;
                        childNode = treeNode;
                    }
                }
                if (areSiblings)
                {
                    TreeNode currentNode = childNode;
                    // Walks from the descendant up to and including the ancestor. Example: with
                    // the anchor at the root and a click on a group leaf, the set gains the leaf,
                    // Groups and the root.
                    while (currentNode != parentNode.Parent)
                    {
                        if (!SelectedTreeNodes.Contains(currentNode)) queue.Enqueue(currentNode);

                        currentNode = currentNode.Parent;
                    }
                }
                else if ((parentNode.Parent == null && childNode.Parent == null) || (parentNode.Parent != null && parentNode.Parent.Nodes.Contains(childNode)))
                {
                    // Reached when both nodes are top-level or share a parent. The lower index
                    // becomes the start, and NextNode is followed up to the higher index
                    // inclusive. Example: anchor index 4 and click index 1 add the nodes at
                    // indices 1 to 4.
                    int parentIndex = parentNode.Index;
                    int childIndex = childNode.Index;
                    if (childIndex < parentIndex)
                    {
                        TreeNode swapNode = parentNode;
                        parentNode = childNode;
                        childNode = swapNode;
                        parentIndex = parentNode.Index;
                        childIndex = childNode.Index;
                    }
                    TreeNode currentNode = parentNode;
                    while (parentIndex <= childIndex)
                    {
                        if (!SelectedTreeNodes.Contains(currentNode)) queue.Enqueue(currentNode);
                        currentNode = currentNode.NextNode;
                        parentIndex++;
                    }
                }
                else
                {
                    // Nodes that are neither related nor siblings add only the two ends.
                    if (!SelectedTreeNodes.Contains(parentNode)) queue.Enqueue(parentNode);
                    if (!SelectedTreeNodes.Contains(childNode)) queue.Enqueue(childNode);
                }

                SelectedTreeNodes.AddRange(queue);
                // The anchor moves to the clicked node, so the next shift range starts from here.
                FirstNode = e.Node;
            }
            else
            {
                // A plain selection replaces the whole set with the clicked node.
                if (SelectedTreeNodes.Count > 0) SelectedTreeNodes.Clear();
                SelectedTreeNodes.Add(e.Node);
            }
            // now paint the selected nodes
            PaintNodes();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// True when both arguments are the same node, or parentNode lies on childNode's chain of
        /// parents. Since the walk stops on a null parent, a null parentNode counts as an ancestor
        /// of any node.
        /// </summary>
        protected static bool IsParent(TreeNode parentNode, TreeNode childNode)
        {
            if (parentNode == childNode) return true;
            
            TreeNode currentNode = childNode;
            bool found = false;
            while ((!found) && (currentNode != null))
            {
                currentNode = currentNode.Parent;
                found = currentNode == parentNode;
            }
            return found;
        }

        /// <summary>
        /// Repaints every node of the tree, not just the changed ones. It runs after each selection
        /// change.
        /// </summary>
        protected void PaintNodes()
        {
            this.PaintChildNodes(Nodes);
        }

        protected void PaintChildNodes(TreeNodeCollection nodeCollection)
        {
            // Control colours, restored on every node outside the selection.
            Color backColor = BackColor;
            Color foreColor = ForeColor;

            foreach (TreeNode node in nodeCollection)
            {
                // Selected nodes get system highlight colours, because the native highlight covers
                // only SelectedNode.
                if (SelectedTreeNodes.Contains(node))
                {
                    node.BackColor = SystemColors.Highlight;
                    node.ForeColor = SystemColors.HighlightText;
                }
                else
                {
                    node.BackColor = backColor;
                    node.ForeColor = foreColor;

                    // Check for default nodes
                    if(node.Parent != null)
                    switch (node.Parent.Name)
                    {
                        // Sites under a domain whose MSSiteId has no value are shown in red. A
                        // domain's Groups child also has a domain parent, but its Tag is a list,
                        // not an ISite, so it keeps the default colour.
                        case DomainTag:
                            ISite site = node.Tag as ISite;
                            if(site != null)
                            if (!site.MSSiteId.HasValue)
                                node.ForeColor = Color.Red;
                            break;
                        // Default groups are shown in green, both under the top-level node and
                        // under a domain's Groups child.
                        case GroupsTag:
                            IGroup group=node.Tag as IGroup;
                            if (group != null)
                            if(group.IsDefaultGroup)
                                node.ForeColor = Color.Green;
                            break;
                        // The default SMTP server is shown in green.
                        case SmtpServersTag:
                            ISmtpServer smtpServer = node.Tag as ISmtpServer;
                            if (smtpServer != null)
                                if (smtpServer.IsDefault)
                                    node.ForeColor = Color.Green;
                            break;
                    }
                }
                // Recurses into every child, so selection and colours reach nodes at any depth.
                PaintChildNodes(node.Nodes);
            }
        }

        /// <summary>
        /// Each action only asks the facade to create or delete something; this method does not
        /// change the tree. Failures are shown in a message box and logged.
        /// </summary>
        private void HandleActionTypeEvent(object sender, ContextMenuActionTypeEventArgs e)
        {
            try
            {
                switch (e.ActionType)
                {
                    case ContextMenuActionType.Delete:
                        DeleteSelectedNodes();
                        break;
                    case ContextMenuActionType.AddGroup:
                        // New objects are sent with placeholder names; Id -1 is passed for new
                        // groups and SMS accounts.
                        _facade.CreateGroup(new Group(-1, "New Group", "Description of New Group"));
                        break;
                    case ContextMenuActionType.AddSmsAccount:
                        // Advanced mode presets the CM provider with its gateway's default
                        // parameters; any other mode leaves the provider Unknown with no
                        // parameters.
                        if (_userMode=="Advanced")
                        {
                            _facade.CreateSmsAccount(new SmsAccount(-1, "New Sms Account", ProviderType.CM,
                                Cylerio.ASE.DataModel.Sms.Gateways.CMGateway.DefaultParameters, null, null, null, 500));
                        }
                        else
                        {
                            _facade.CreateSmsAccount(new SmsAccount(-1, "New Sms Account", ProviderType.Unknown, null,
                                null, null, null, 500));
                        }
                        break;
                    case ContextMenuActionType.AddSmartphoneApp:
                        SmartphoneApp smartphoneApp = new SmartphoneApp { Name = "New Smartphone App" };
                        _facade.CreateSmartphoneApp(smartphoneApp);
                        break;
                    case ContextMenuActionType.AddSmtpServer:
                        _facade.CreateSmtpServer(new SmtpServer(null, 25, false, null, null, null, true, 0, null, "New Smtp Server"));
                        break;
                    case ContextMenuActionType.AddSocialMediaApp:
                        SocialMediaApp socialMediaApp = new SocialMediaApp { Name = "New Social Media App" };
                        _facade.CreateSocialMediaApp(socialMediaApp);
                        break;
                    case ContextMenuActionType.AddDomainEmailSettings:
                        DomainEmailSettings domainEmailSettings = new DomainEmailSettings { Name = "New Email Settings" };
                        _facade.CreateDomainEmailSettings(domainEmailSettings);
                        break;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, "Error", MessageBoxButtons.OK);
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Clears the tree first. Each category gets Name equal to Text and image 0, and the root
        /// gets image 1.
        /// </summary>
        private void CreateStaticNodes()
		{
            Nodes.Clear();
            _nodeGroups = new TreeNode(GroupsTag, 0, 0)
            {
                Name = GroupsTag
            };
            _nodeDomains = new TreeNode(DomainsTag, 0, 0)
            {
                Name = DomainsTag
            };
            _nodeSmtpServers = new TreeNode(SmtpServersTag, 0, 0)
            {
                Name = SmtpServersTag
            };
            _nodeSmsAccounts = new TreeNode(SmsAccountsTag, 0, 0)
            {
                Name = SmsAccountsTag
            };
            _nodeSmartphoneApps = new TreeNode(SmartphoneAppsTag, 0, 0)
            {
                Name = SmartphoneAppsTag
            };

            _nodeSocialMediaApps = new TreeNode(SocialMediaAppsTag, 0, 0)
            {
                Name = SocialMediaAppsTag
            };

            _nodeDomainEmailSettings = new TreeNode(DomainEmailSettingsTag, 0, 0)
            {
                Name = DomainEmailSettingsTag
            };
            _nodeRoot = new TreeNode(RootText, 1, 1)
            {
                Name = RootName
            };
            // The order of these Add calls is the order in which the categories are shown.
            _nodeRoot.Nodes.Add(_nodeGroups);
            _nodeRoot.Nodes.Add(_nodeDomains);
            _nodeRoot.Nodes.Add(_nodeSmtpServers);
            _nodeRoot.Nodes.Add(_nodeSmsAccounts);
            _nodeRoot.Nodes.Add(_nodeSmartphoneApps);
            _nodeRoot.Nodes.Add(_nodeSocialMediaApps);
            _nodeRoot.Nodes.Add(_nodeDomainEmailSettings);
            Nodes.Add(_nodeRoot);
            // Only the root is expanded, so the categories are visible and their children stay
            // collapsed.
            Nodes[RootName].Expand();
        }

        private void DeleteSelectedNodes()
        {
            // handle deletion
            List<int> idGroups = new List<int>();
            // Ids are collected per kind, so each kind needs one facade call.
            List<int> idSmtpServers = new List<int>();
            List<int> idSmsAccounts = new List<int>();
            List<int> idSmartphoneApps = new List<int>();
            List<int> idSocialMediaApps = new List<int>();
            List<int> idDomainEmailSettings = new List<int>();

            //names
            string names = "";
            // Default groups that were selected and will not be deleted; they are reported apart
            // from the others.
            string noDeletedNames = "";
            bool firstName = true;

            // create list of selected items
            foreach (TreeNode node in SelectedTreeNodes.Where(node => node.Parent != null))
            {
                // Nodes are sorted by their parent's Name. Domains, sites, category nodes and a
                // domain's Groups child have no matching case and are skipped. Groups under a
                // domain's Groups child match GroupsTag and are included.
                switch (node.Parent.Name)
                {
                    case GroupsTag:
                        IGroup group2Delete = node.Tag as IGroup;
                        if (group2Delete != null && group2Delete.IsDefaultGroup)
                        {
                            // A default group is listed as kept, and break leaves the switch
                            // before it can be added to the ids or to the confirmation text.
                            if (noDeletedNames.Length > 0)
                                noDeletedNames += ", ";
                            noDeletedNames += group2Delete.Name;
                            break;
                        }
                        if (group2Delete != null)
                            idGroups.Add(group2Delete.Id);
                        // firstName puts ", " between names, so "A" and "B" give "A, B".
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        // The node's text is listed even when its Tag is not a group, in which
                        // case no id is sent for it.
                        names += node.Text;
                        break;
                    case SmtpServersTag:
                        ISmtpServer smtpServer = node.Tag as ISmtpServer;
                        if (smtpServer != null)
                            idSmtpServers.Add(smtpServer.Id);
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        names += node.Text;
                        break;
                    case SmsAccountsTag:
                        ISmsAccount smsAccount = node.Tag as ISmsAccount;
                        if (smsAccount != null)
                            idSmsAccounts.Add(smsAccount.Id);
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        names += node.Text;
                        break;
                    case SmartphoneAppsTag:
                        SmartphoneApp smartphoneApp = node.Tag as SmartphoneApp;
                        if (smartphoneApp != null)
                            idSmartphoneApps.Add(smartphoneApp.Id);
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        names += node.Text;
                        break;
                    case SocialMediaAppsTag:
                        SocialMediaApp smApp = node.Tag as SocialMediaApp;
                        if (smApp != null)
                            idSocialMediaApps.Add(smApp.Id);
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        names += node.Text;
                        break;
                    case DomainEmailSettingsTag:
                        DomainEmailSettings dom = node.Tag as DomainEmailSettings;
                        if (dom != null)
                            idDomainEmailSettings.Add(dom.Id);
                        if (firstName)
                            firstName = false;
                        else
                            names += ", ";

                        names += node.Text;
                        break;
                }
            }

            // delete
            if (!string.IsNullOrEmpty(names))
            {
                // Confirmation is asked only if something deletable was found; answering anything
                // but Yes stops all deletions and the default-group notice.
                if(MessageBox.Show("Are you sure you want to remove the items " + Environment.NewLine + names + "?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    return;
                }
            }

            // When only default groups were selected, this notice is shown without any
            // confirmation.
            if (!string.IsNullOrEmpty(noDeletedNames))
                MessageBox.Show(this, $"The following groups can't be removed because they are default: {Environment.NewLine}{noDeletedNames}", "Error");

            // The facade is called once per kind with all its ids, and only when that kind has at
            // least one id.
            if (idSmtpServers.Count > 0)
                _facade.DeleteSmtpServer(idSmtpServers);

            if (idGroups.Count > 0)
                _facade.DeleteGroups(idGroups);

            if (idSmsAccounts.Count > 0)
                _facade.DeleteSmsAccount(idSmsAccounts);

            if (idSmartphoneApps.Count > 0)
                _facade.DeleteSmartphoneApp(idSmartphoneApps);

            if (idSocialMediaApps.Count > 0)
                _facade.DeleteSocialMediaApp(idSocialMediaApps);

            if (idDomainEmailSettings.Count > 0)
                _facade.DeleteDomainEmailSettingsList(idDomainEmailSettings);
        }

        /// <summary>
        /// Searches only the direct children of parent and returns the first whose Tag is an
        /// IId_Object with the given Id. Nodes whose Tag is not an IId_Object are skipped, and no
        /// match gives null.
        /// </summary>
        private  static TreeNode GetTreeNode(int id, TreeNode parent)
        {
            return
                parent.Nodes.Cast<TreeNode>()
                .Select(treeNode => new {treeNode, nodeIdObject = treeNode.Tag as IId_Object})
                .Where(b => b.nodeIdObject != null && b.nodeIdObject.Id == id)
                .Select(b => b.treeNode)
                .FirstOrDefault();
        }
        private TreeNode GetTreeNode(int id, string nodeGroupTag)
        {
            // nodeGroupTag must be the Name of a category node, or the parent is null and the
            // lookup throws.
            return GetTreeNode(id, Nodes[RootName].Nodes[nodeGroupTag]);
        }

        private void SyncTreeNodes(IEnumerable<IdNameObject> list, TreeNode parentNode)
        {
            // Invoke runs this method again on the UI thread and waits for it; this call then
            // returns without doing anything itself.
            if (InvokeRequired)
            { Invoke(_syncTreeNodesDelegate, new object[] { list, parentNode }); return; }
            try
            {
                // A null list leaves the children unchanged.
                if (list != null)
                {
                    List<TreeNode> treeNodeList = new List<TreeNode>();
                    ArrayList currentNodes = new ArrayList();
                    // A snapshot of the children taken before any are added, so newly added nodes
                    // are never removal candidates, and removing does not change the list being
                    // iterated.
                    currentNodes.AddRange(parentNode.Nodes);
                    foreach (IdNameObject idNameObject in list)
                    {
                        // Items are matched to nodes by Id, so a renamed item keeps its node and
                        // only its Text and Tag change.
                        TreeNode treeNode = GetTreeNode(idNameObject.Id, parentNode);
                        if (treeNode != null)
                        {
                            treeNode.Text = idNameObject.Text;
                            treeNode.Tag = idNameObject;

                            // Branches test the parent's Text, so the rules for GroupsTag apply
                            // both to the top-level groups node and to each domain's Groups child.
                            if (parentNode.Text == GroupsTag)
                            {
                                Group tag = idNameObject as Group;
                                treeNode.ForeColor = tag != null && tag.IsDefaultGroup ? Color.Green : Color.Black;
                            }
                            else if (parentNode.Text == SmtpServersTag)
                            {
                                SmtpServer tag = idNameObject as SmtpServer;
                                treeNode.ForeColor = tag != null && tag.IsDefault ? Color.Green : Color.Black;
                            }
                        }
                        else
                        {
                            // A new domain node is named DomainTag and gets its own Groups child,
                            // which the group handler fills. An existing domain node keeps its
                            // children.
                            if (parentNode.Text == DomainsTag)
                            {
                                treeNode = new TreeNode(idNameObject.Text, 0, 0)
                                {
                                    Tag = idNameObject,
                                    Name = DomainTag
                                };
                                //Add the groups node for the domain:
                                TreeNode domainGroupsNode = new TreeNode(GroupsTag, 0, 0)
                                {
                                    Name = GroupsTag
                                };
                                treeNode.Nodes.Add(domainGroupsNode);
                            }
                            else if (parentNode.Text == GroupsTag)
                            {
                                // Groups use image 2; SMTP servers and all other kinds use image
                                // 3.
                                treeNode =new TreeNode(idNameObject.Text, 2, 2)
                                {
                                    Tag = idNameObject
                                };
                                Group tag = idNameObject as Group;
                                treeNode.ForeColor = tag != null && tag.IsDefaultGroup ? Color.Green : Color.Black;
                            }
                            else if (parentNode.Text == SmtpServersTag)
                            {
                                treeNode =new TreeNode(idNameObject.Text, 3, 3)
                                {
                                    Tag = idNameObject
                                };
                                SmtpServer tag = idNameObject as SmtpServer;
                                treeNode.ForeColor = tag != null && tag.IsDefault ? Color.Green : Color.Black;
                            }
                            else
                            {
                                treeNode =new TreeNode(idNameObject.Text, 3, 3)
                                {
                                    Tag = idNameObject
                                };
                            }
                            parentNode.Nodes.Add(treeNode);
                        }
                        // Records every node that matches the list, whether it was updated or
                        // added, so it survives the removal pass.
                        treeNodeList.Add(treeNode);
                    }

                    // now remove the old nodes
                    foreach (TreeNode treeNode in currentNodes)
                    {
                        // Removes nodes whose item is no longer in the list. Example: children
                        // with Ids 1 and 2 and a list with 2 and 3 update 2, add 3 and remove 1.
                        if (!treeNodeList.Contains(treeNode))
                            parentNode.Nodes.Remove(treeNode);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Places each site under the domain node whose Id equals the site's DomainId. Sites whose
        /// domain is not in the tree are skipped.
        /// </summary>
        private void SyncSiteTreeNodes(IEnumerable<Site> list)
        {
            if (InvokeRequired)
            { Invoke(_syncSiteTreeNodesDelegate, new object[] { list }); return; }
            try
            {
                if (list != null)
                {
                    List<TreeNode> treeNodeList = new List<TreeNode>();
                    foreach (Site site in list)
                    {
                        TreeNode domainNode = GetTreeNode(site.DomainId, DomainsTag);
                        if (domainNode != null)
                        {
                            // Looked up among that domain's children only, so an existing site
                            // node is updated in place.
                            TreeNode siteNode = GetTreeNode(site.Id, domainNode);
                            if (siteNode != null)
                            {
                                siteNode.Text = site.Text;
                                siteNode.Tag = site;
                            }
                            else
                            {
                                siteNode = new TreeNode(site.Text, 3, 3)
                                {
                                    Tag = site
                                };
                                domainNode.Nodes.Add(siteNode);
                            }
                            // Holds every site node that is placed, whether updated or added, for
                            // the removal pass below.
                            treeNodeList.Add(siteNode);
                        }
                    }

                    // now remove the old nodes (only remove sites nodes)
                    foreach (TreeNode treeNode in Nodes[RootName].Nodes[DomainsTag].Nodes)
                    {
                        // Checks every domain, not only those named in the list, so a site missing
                        // from the list disappears. ToList copies the candidates before any are
                        // removed.
                        foreach (TreeNode siteNode in treeNode.Nodes.Cast<TreeNode>().Where(siteNode => !treeNodeList.Contains(siteNode)).ToList())
                        {
                            // The domain's Groups child is recognised by its Text and is never
                            // removed here.
                            if (siteNode.Text != GroupsTag)
                            treeNode.Nodes.Remove(siteNode);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Loads the images from resources. Index 0 is used for categories and domains, 1 for the
        /// root, 2 for groups and 3 for other items. HideSelection is false, so the selected node
        /// stays marked when the control loses focus.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TreeViewControl));
            myImageList = new ImageList(components);
            SuspendLayout();
            myImageList.ImageStream = (ImageListStreamer)resources.GetObject("myImageList.ImageStream");
            myImageList.TransparentColor = Color.Transparent;
            myImageList.Images.SetKeyName(0, "folder.png");
            myImageList.Images.SetKeyName(1, "preferences.png");
            myImageList.Images.SetKeyName(2, "users.png");
            myImageList.Images.SetKeyName(3, "web.png");
            HideSelection = false;
            ImageList = myImageList;
            Name = "TreeViewControl";
            Size = new Size(250, 427);
            ResumeLayout(false);
        }

        #endregion
    }
}
