/*
 * A WinForms control that shows one group's general fields (name, id, description, alias, domain,
 * program type), lets the user edit and save them, and hosts four per-channel overview controls
 * plus a list of the sites the group is assigned to. SetGroup stores the group and calls
 * LoadCurrentGroup, which fills the fields, passes the group to the overview control of the
 * selected tab and rebuilds the site list; FillComboBox then rebuilds the domain choices. The Edit
 * button toggles _isViewMode: the first press enables the fields, and the second validates them
 * and sends an update through the facade. Reload requests raised by the child controls are
 * re-raised as this control's ReLoadCurrentGroup. LoadCurrentGroup and FillComboBox move
 * themselves onto the UI thread with Invoke, using cached delegates.
 */
namespace Cylerio.ASE.Manager.UI.InfoControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Cylerio.ASE.CommonLibrary;
    using Cylerio.ASE.CommunicationLibrary.Clients;
    using Cylerio.ASE.DataModel.Alerts;
    using Cylerio.ASE.DataModel.DataObject;
    using Cylerio.ASE.DataModel.Interfaces;
    using Cylerio.ASE.DataModel.Smartphones;
    using Cylerio.ASE.DataModel.SocialMedia;
    using Cylerio.CommonLibrary.Logging;
    using ISite = Cylerio.ASE.DataModel.Interfaces.ISite;

    public class GroupInfoControl : UserControl, IEditable, IGroupInfoControl
    {
        /// <summary>
        /// Captions for the error message boxes shown by the catch blocks.
        /// </summary>
        private const string Error = "Error";

        private const string ErrorRetrievingGroupInfo = "Error retrieving group information";

        private const string ErrorUpdatingGroup = "Error updating group";

        /// <summary>
        /// Server client. It is also handed to each overview control, to the site pick form, and
        /// used for updates and site removal.
        /// </summary>
        private readonly GuiInterfaceClient _facade;

        /// <summary>
        /// Cached delegate so LoadCurrentGroup can re-run itself on the UI thread.
        /// </summary>
        private readonly SimpleDelegate _loadCurrentGroupDelegate;

        /// <summary>
        /// All known sites from the constructor. GetSites resolves the group's site ids against
        /// this list, so ids missing from it are not displayed.
        /// </summary>
        private readonly List<Site> _siteList;

        private char _delimiter;

        /// <summary>
        /// True while the fields are read-only. BtnEditSaveClick and StopEdit switch it, and while
        /// it is false, site selection events are suppressed.
        /// </summary>
        private bool _isViewMode = true;

        /// <summary>
        /// Group being shown, or null when none is set. SetGroup assigns it under _syncObject.
        /// </summary>
        private IGroup _currentGroup;

        private readonly List<Domain> _domainList;

        /// <summary>
        /// Domain id as last loaded or saved. Null means no domain, which SetCurrentDomain shows as
        /// the blank entry with value -1.
        /// </summary>
        private int? _domainId;

        private readonly SimpleDelegate _fillComboBoxDelegate;

        private readonly object _syncObject = new object();

        /// <summary>
        /// Each overview control below is created in the constructor, docked into its own tab, and
        /// receives the group only while its tab is selected.
        /// </summary>
        private readonly EmailOverviewControl _emailOverviewControl;

        private readonly SmsOverviewControl _smsOverviewControl;

        private readonly SmartphoneOverviewControl _smartphoneOverviewControl;

        private readonly SocialMediaAccountOverviewControl _socialMediaAccountOverviewControl;

        private IContainer components;

        private GroupBox gbGroupInfo;

        private Button btnCancel;

        private Button btnEditSave;

        private TextBox textBoxDescription;

        private TextBox textBoxName;

        private Label lblDescription;

        private Label lblName;

        private ErrorProvider errorGroupInfoCtrl;

        private TableLayoutPanel tableLayoutPanelGbGroupInfo;

        private TableLayoutPanel tableLayoutPanelMain;

        private Label labelAlias;

        private Cylerio.Controls.NumericTextBox numericTextBoxAlias;

        private Label labelDomainId;

        private Label labelProgramType;

        private ComboBox comboBoxProgramType;

        private ComboBox comboBoxDomain;

        private TabControl tabGroupDetails;

        private TabPage tabpgAssignedTo;

        private TableLayoutPanel tableLayoutPanelSites;

        private Button buttonRemoveSite;

        private Button buttonAddSite;

        private ListView listViewSites;

        private ColumnHeader columnHeader7;

        private TabPage tabPageSmartphone;

        private TabPage tabPageEmail;

        private TabPage tabPageSms;

        private TabPage tabPageSocialMedia;

        private TextBox textBoxId;

        private Label labelId;

        #region InterfaceProperties

        /// <summary>
        /// Write-only. It forwards the value to all four overview controls, so it must only be set
        /// after they exist.
        /// </summary>
        public char Delimiter
        {
            set
            {
                _delimiter = value;

                _emailOverviewControl.Delimiter = _delimiter;
                _smsOverviewControl.Delimiter = _delimiter;
                _smartphoneOverviewControl.Delimiter = _delimiter;
                _socialMediaAccountOverviewControl.Delimiter = _delimiter;
            }
        }

        /// <summary>
        /// Hides the alias row by collapsing row 2 of the general table. For example, true gives a
        /// 27 px absolute row and false gives 0 px.
        /// </summary>
        public bool IsAliasVisible
        {
            set
            {
                numericTextBoxAlias.Visible = value;
                labelAlias.Visible = value;
                tableLayoutPanelGbGroupInfo.RowStyles[2] = new RowStyle(SizeType.Absolute, value ? 27 : 0);
            }
        }

        /// <summary>
        /// Returns the group last passed to SetGroup, or null.
        /// </summary>
        public IGroup CurrentGroup
        {
            get
            {
                return _currentGroup;
            }
        }

        #endregion

        #region InterfaceEvents

        /// <summary>
        /// Raised whenever any overview control raises its own ReLoadCurrentGroup. The int argument
        /// is passed through unchanged.
        /// </summary>
        public event EventHandler<Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int>> ReLoadCurrentGroup;

        /// <summary>
        /// Raised once for each selected site when the site list selection changes in view mode.
        /// </summary>
        public event EventHandler<Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<ISite>> SelectedSiteChanged;

        #endregion

        /// <summary>
        /// InitializeComponent must run first so the controls exist. FillComboBox here only clears
        /// the domain combo because no group is set yet. Any exception is logged and shown, which
        /// can leave the control partly built.
        /// </summary>
        public GroupInfoControl(GuiInterfaceClient facade, List<Domain> domainList, List<Site> siteList, List<SmartphoneApp> smartphoneAppList, bool isAliasVisible, char delimiter, List<SocialMediaApp> socialMediaAppList)
        {
            try
            {
                this.InitializeComponent();

                // The order of this list is the order of the program type dropdown.
                var programTypes = new List<ProgramType>
                {
                    ProgramType.MS,
                    ProgramType.AS,
                    ProgramType.All
                };

                this.comboBoxProgramType.DataSource = programTypes;

                this._loadCurrentGroupDelegate = this.LoadCurrentGroup;
                this._fillComboBoxDelegate = this.FillComboBox;

                this._facade = facade;

                this._domainList = domainList;
                this.FillComboBox();

                this._siteList = siteList;

                this.IsAliasVisible = isAliasVisible;

                // Each child gets the facade and a back-reference to this control, and its reload
                // event is forwarded through DeviceOverviewControlReLoadCurrentGroup.
                _emailOverviewControl = new EmailOverviewControl();
                _emailOverviewControl.Dock = DockStyle.Fill;
                _emailOverviewControl.Facade = _facade;
                _emailOverviewControl.GroupInfoControl = this;
                _emailOverviewControl.ReLoadCurrentGroup += DeviceOverviewControlReLoadCurrentGroup;
                this.tabPageEmail.Controls.Add(_emailOverviewControl);

                _smsOverviewControl = new SmsOverviewControl();
                _smsOverviewControl.Dock = DockStyle.Fill;
                _smsOverviewControl.Facade = _facade;
                _smsOverviewControl.GroupInfoControl = this;
                _smsOverviewControl.ReLoadCurrentGroup += DeviceOverviewControlReLoadCurrentGroup;
                this.tabPageSms.Controls.Add(_smsOverviewControl);

                _smartphoneOverviewControl = new SmartphoneOverviewControl(SmartphoneOverviewType.Group);
                _smartphoneOverviewControl.Dock = DockStyle.Fill;
                _smartphoneOverviewControl.Facade = _facade;
                _smartphoneOverviewControl.GroupInfoControl = this;
                _smartphoneOverviewControl.SmartphoneAppList = smartphoneAppList;
                _smartphoneOverviewControl.ReLoadCurrentGroup += DeviceOverviewControlReLoadCurrentGroup;
                tabPageSmartphone.Controls.Add(_smartphoneOverviewControl);

                _socialMediaAccountOverviewControl = new SocialMediaAccountOverviewControl();
                _socialMediaAccountOverviewControl.Dock = DockStyle.Fill;
                _socialMediaAccountOverviewControl.Facade = _facade;
                _socialMediaAccountOverviewControl.GroupInfoControl = this;
                _socialMediaAccountOverviewControl.SocialMediaAppList = socialMediaAppList;
                _socialMediaAccountOverviewControl.ReLoadCurrentGroup += DeviceOverviewControlReLoadCurrentGroup;
                tabPageSocialMedia.Controls.Add(_socialMediaAccountOverviewControl);

                // Set after all four children exist because the setter writes to each of them.
                // EnableControls(false) matches the initial _isViewMode of true.
                this.Delimiter = delimiter;
                this.EnableControls(false);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                // The message box text is the exception message plus the inner exception's message
                // on a new line.
                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Re-raises the child's request with the same arguments, with this control as the sender.
        /// </summary>
        private void DeviceOverviewControlReLoadCurrentGroup(object sender, Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int> e)
        {
            OnReLoadCurrentGroup(e);
        }

        #region InterfaceMethods

        /// <summary>
        /// Show current group and then switch back to the default mode.
        /// </summary>
        public void StopEdit()
        {
            // Only acts while editing. Reloading from _currentGroup discards anything typed since
            // Edit was pressed.
            if (!_isViewMode)
            {
                this.EnableControls(false);
                this.LoadCurrentGroup();
                _isViewMode = true;
            }
        }

        /// <summary>
        /// Does not change _isViewMode, so if the user is editing, the fields are refilled but stay
        /// enabled.
        /// </summary>
        public void SetGroup(IGroup group)
        {
            try
            {
                lock (_syncObject)
                {
                    _currentGroup = group;
                }

                // LoadCurrentGroup selects the domain against the old combo contents. FillComboBox
                // then rebuilds the list and selects _domainId again, so the new group's domain is
                // shown even on the first call.
                this.LoadCurrentGroup();
                this.FillComboBox();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, ErrorRetrievingGroupInfo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void RefreshAll()
        {
            // Redisplays the same group object. No new group is fetched here.
            SetGroup(_currentGroup);
        }

        public void SetDomainList()
        {
            // _domainList is the instance passed to the constructor, so only changes made to that
            // instance appear.
            this.FillComboBox();
        }

        #endregion

        private void OnSelectedSiteChanged(Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<ISite> args)
        {
            if (SelectedSiteChanged != null)
            {
                SelectedSiteChanged(this, args);
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnReLoadCurrentGroup(Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<int> args)
        {
            if (ReLoadCurrentGroup != null)
            {
                ReLoadCurrentGroup(this, args);
            }
        }

        /// <summary>
        /// load the selected group
        /// </summary>
        private void LoadCurrentGroup()
        {
            // When called off the UI thread, Invoke runs the cached delegate on the UI thread and
            // waits, and this call then returns without doing the work itself.
            if (InvokeRequired)
            {
                Invoke(_loadCurrentGroupDelegate);
                return;
            }

            try
            {
                if (_currentGroup != null)
                {
                    this.textBoxName.Text = this._currentGroup.Name;
                    this.textBoxId.Text = this._currentGroup.Id.ToString();
                    this.textBoxDescription.Text = this._currentGroup.Description;
                    this.numericTextBoxAlias.Text = this._currentGroup.Alias.ToString();
                    this._domainId = _currentGroup.DomainId;
                    this.SetCurrentDomain();
                    this.comboBoxProgramType.SelectedItem = this._currentGroup.ProgramType;
                    // Default groups get no Edit, Add or Remove buttons, so their fields and sites
                    // cannot be changed from here.
                    this.btnEditSave.Visible = !this._currentGroup.IsDefaultGroup;
                    this.buttonAddSite.Visible = !this._currentGroup.IsDefaultGroup;
                    this.buttonRemoveSite.Visible = !this._currentGroup.IsDefaultGroup;
                }
                else
                {
                    // With no group, the fields are cleared, the program type falls back to MS,
                    // and every action button is hidden.
                    this.textBoxName.Text = "";
                    this.textBoxId.Text = "";
                    this.textBoxDescription.Text = "";
                    this.numericTextBoxAlias.Text = "";
                    this.comboBoxDomain.SelectedItem = null;
                    this.comboBoxProgramType.SelectedItem = ProgramType.MS;
                    this.btnEditSave.Visible = false;
                    this.btnCancel.Visible = false;
                    this.buttonAddSite.Visible = false;
                    this.buttonRemoveSite.Visible = false;
                }

                // Runs for both branches, so the selected tab's overview control and the site list
                // also receive a null group.
                this.SetOverViewControlCurrentGroup();
                this.ShowSitesForGroup();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, ErrorRetrievingGroupInfo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FillComboBox()
        {
            if (InvokeRequired)
            {
                Invoke(_fillComboBoxDelegate);
                return;
            }

            // DataSource is cleared before Items.Clear because WinForms does not allow changing
            // Items while a DataSource is bound.
            this.comboBoxDomain.DataSource = null;
            this.comboBoxDomain.Items.Clear();
            this.comboBoxDomain.Text = null;

            if (this._currentGroup != null)
            {
                if (this._domainList != null && this._domainList.Count > 0)
                {
                    // A copy is used so the blank entry at index 0 is not added to the shared
                    // _domainList. The combo is only bound when a group is set and the list is
                    // non-empty.
                    var domainList = new List<Domain>(this._domainList);
                    domainList.Insert(0, new Domain(-1, "", -1));
                    this.comboBoxDomain.DataSource = domainList;
                    this.comboBoxDomain.DisplayMember = "Name";
                    this.comboBoxDomain.ValueMember = "Id";
                }

                this.SetCurrentDomain();
            }
        }

        private void SetCurrentDomain()
        {
            // No group or no domain id selects value -1, which is the blank entry added by
            // FillComboBox.
            if (this._currentGroup == null || !this._domainId.HasValue)
            {
                this.comboBoxDomain.Text = "";
                this.comboBoxDomain.SelectedValue = -1;
                return;
            }

            this.comboBoxDomain.SelectedValue = this._domainId.Value;
        }

        /// <summary>
        /// textBoxId is not listed here, so it stays disabled and read-only as set in the designer.
        /// Cancel is only visible while editing.
        /// </summary>
        private void EnableControls(bool enabled)
        {
            this.textBoxName.Enabled = enabled;
            this.textBoxDescription.Enabled = enabled;
            this.numericTextBoxAlias.Enabled = enabled;
            this.comboBoxDomain.Enabled = enabled;
            this.comboBoxProgramType.Enabled = enabled;
            this.buttonAddSite.Enabled = enabled;
            this.buttonRemoveSite.Enabled = enabled;
            this.btnCancel.Visible = enabled;
            btnEditSave.Text = enabled ? "OK" : "Edit..";
        }

        /// <summary>
        /// First press (view mode) switches to edit mode. Second press validates, saves and returns
        /// to view mode.
        /// </summary>
        private void BtnEditSaveClick(object sender, EventArgs e)
        {
            try
            {
                if (!_isViewMode)
                {
                    // IsNullOrEmpty rejects an empty name, but a name of only spaces passes.
                    if (string.IsNullOrEmpty(textBoxName.Text))
                    {
                        this.errorGroupInfoCtrl.SetError(this.textBoxName, "Required field");
                        return;
                    }

                    this.errorGroupInfoCtrl.Clear();
                    var name = textBoxName.Text;
                    var description = textBoxDescription.Text;
                    var alias = numericTextBoxAlias.NullableIntValue;
                    var domainId = (int?)comboBoxDomain.SelectedValue;

                    // The blank entry (value -1), no selection, or a null value all give null. For
                    // example, the blank row gives -1 and so null, while a domain with Id 7 gives
                    // 7.
                    if (!(comboBoxDomain.SelectedIndex < 0 || !domainId.HasValue || domainId < 0))
                    {
                        _domainId = domainId;
                    }
                    else
                    {
                        _domainId = null;
                    }

                    // Keeps the group's current program type unless the combo has a selected
                    // value, which is converted from its string form.
                    var programType = _currentGroup.ProgramType;

                    if (comboBoxProgramType.SelectedValue != null)
                    {
                        programType = ProgramTypeConvertor.ToEnum(comboBoxProgramType.SelectedValue.ToString());
                    }

                    // Only the id comes from _currentGroup. The remaining constructor arguments
                    // are passed as null or false. If UpdateGroup throws, the two lines after it
                    // are skipped and the control stays in edit mode.
                    _facade.UpdateGroup(new Group(_currentGroup.Id, name, description, alias, programType, _domainId, null, false, null, null));
                    // _currentGroup is not reloaded here, so the fields keep showing the values
                    // the user typed.
                    this.EnableControls(false);
                    _isViewMode = true;
                }
                else
                {
                    this.EnableControls(true);
                    _isViewMode = false;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, ErrorUpdatingGroup, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            try
            {
                StopEdit();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null or empty SiteList gives null, and SetSites then just clears the list.
        /// </summary>
        private void ShowSitesForGroup()
        {
            List<Site> sites = null;

            if (_currentGroup != null && _currentGroup.SiteList.Count > 0)
            {
                sites = this.GetSites(_currentGroup.SiteList);
            }

            this.SetSites(sites);
        }

        private List<Site> GetSites(ICollection<int> ids)
        {
            // Linear filter over all sites. The result follows _siteList order, and ids with no
            // matching site are dropped.
            return _siteList.Where(site => ids.Contains(site.Id)).ToList();
        }

        private void SetSites(IList<Site> list)
        {
            listViewSites.Items.Clear();

            if (list != null && list.Count > 0)
            {
                // Null entries are skipped. Each item shows the site name and keeps the site in
                // Tag for removal and selection events.
                listViewSites.Items.AddRange(
                        list.Cast<ISite>().Where(site => site != null).Select(site => new ListViewItem { Text = site.Name, Tag = site }).ToArray()
                    );
            }

            // Fits the column to its content with a 100 px minimum. For example, content 60 px
            // wide becomes 100, and 250 stays 250.
            listViewSites.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            var header = listViewSites.Columns[0];

            if (header.Width < 100)
            {
                header.Width = 100;
            }
        }

        private void ButtonAddSiteClick(object sender, EventArgs e)
        {
            try
            {
                // Opens modally. Once it closes, whatever its result, the list is rebuilt from
                // _currentGroup.SiteList.
                var form = new PickForms.SitePickForm(_currentGroup, _facade);
                form.ShowDialog(this);
                ShowSitesForGroup();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ButtonRemoveSiteClick(object sender, EventArgs e)
        {
            try
            {
                // One server call is made per selected site. If a call throws, the earlier
                // removals have already been sent and the list is not refreshed.
                foreach (var item in listViewSites.SelectedItems)
                {
                    var site = ((ListViewItem)item).Tag as ISite;

                    if (site != null)
                    {
                        _facade.RemoveGroupFromSite(site.Id, _currentGroup.Id);
                    }
                }
                ShowSitesForGroup();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Tab indexes follow the designer order: 0 Email, 1 Sms, 2 Smartphone, 3 Social Media, 4
        /// Assigned to.
        /// </summary>
        public bool IsActive(int index)
        {
            if (tabGroupDetails.SelectedIndex == index)
            {
                return true;
            }

            return false;
        }

        private void tabGroupDetails_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Gives the newly shown tab's overview control the current group.
            SetOverViewControlCurrentGroup();
        }

        /// <summary>
        /// Set current group in the active tab's overview control
        /// </summary>
        private void SetOverViewControlCurrentGroup()
        {
            // Only the visible tab's control is updated. Index 4 (Assigned to) matches none of
            // these, and the other controls keep their previous group until they are selected.
            if (tabGroupDetails.SelectedIndex == 0)
            {
                this._emailOverviewControl.CurrentGroup = this._currentGroup;
            }

            if (tabGroupDetails.SelectedIndex == 1)
            {
                _smsOverviewControl.CurrentGroup = _currentGroup;
            }

            if (tabGroupDetails.SelectedIndex == 2)
            {
                _smartphoneOverviewControl.CurrentGroup = this._currentGroup;
            }

            if (tabGroupDetails.SelectedIndex == 3)
            {
                _socialMediaAccountOverviewControl.CurrentGroup = this._currentGroup;
            }
        }

        /// <summary>
        /// ListView Sites SelectionIndexChanged: 
        /// show selected site in mainform
        /// </summary>
        private void listViewSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection is ignored while editing, so clicking sites to remove them does not raise
            // SelectedSiteChanged.
            if (!_isViewMode)
            {
                return;
            }

            try
            {
                // With several sites selected, one event is raised per site. Clearing the
                // selection raises none.
                foreach (ListViewItem item in listViewSites.SelectedItems)
                {
                    if (item != null)
                    {
                        var site = item.Tag as ISite;

                        if (site != null)
                        {
                            OnSelectedSiteChanged(new Cylerio.CommonLibrary.EventArgsCollection.ItemEventArgs<ISite>(site));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exception.InnerException.Message;
                }

                MessageBox.Show(message, Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ErrorProvider. Child controls in Controls, including the
            // overview controls, are disposed by base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Row 2 of tableLayoutPanelGbGroupInfo holds the alias field resized by
        /// IsAliasVisible, and the tab order set here is the index mapping used by
        /// SetOverViewControlCurrentGroup and IsActive.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.gbGroupInfo = new GroupBox();
            this.tableLayoutPanelGbGroupInfo = new TableLayoutPanel();
            this.textBoxId = new TextBox();
            this.labelId = new Label();
            this.labelAlias = new Label();
            this.textBoxName = new TextBox();
            this.btnCancel = new Button();
            this.lblName = new Label();
            this.btnEditSave = new Button();
            this.lblDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.numericTextBoxAlias = new Cylerio.Controls.NumericTextBox();
            this.labelDomainId = new Label();
            this.labelProgramType = new Label();
            this.comboBoxProgramType = new ComboBox();
            this.comboBoxDomain = new ComboBox();
            this.errorGroupInfoCtrl = new ErrorProvider(this.components);
            this.tableLayoutPanelMain = new TableLayoutPanel();
            this.tabGroupDetails = new TabControl();
            this.tabPageEmail = new TabPage();
            this.tabPageSms = new TabPage();
            this.tabPageSmartphone = new TabPage();
            this.tabPageSocialMedia = new TabPage();
            this.tabpgAssignedTo = new TabPage();
            this.tableLayoutPanelSites = new TableLayoutPanel();
            this.buttonRemoveSite = new Button();
            this.buttonAddSite = new Button();
            this.listViewSites = new ListView();
            this.columnHeader7 = new ColumnHeader();
            this.gbGroupInfo.SuspendLayout();
            this.tableLayoutPanelGbGroupInfo.SuspendLayout();
            ((ISupportInitialize)this.errorGroupInfoCtrl).BeginInit();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tabGroupDetails.SuspendLayout();
            this.tabpgAssignedTo.SuspendLayout();
            this.tableLayoutPanelSites.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbGroupInfo
            // 
            this.gbGroupInfo.Controls.Add(this.tableLayoutPanelGbGroupInfo);
            this.gbGroupInfo.Dock = DockStyle.Fill;
            this.gbGroupInfo.Location = new Point(4, 4);
            this.gbGroupInfo.Margin = new Padding(4, 4, 4, 4);
            this.gbGroupInfo.Name = "gbGroupInfo";
            this.gbGroupInfo.Padding = new Padding(4, 4, 4, 4);
            this.gbGroupInfo.Size = new Size(527, 300);
            this.gbGroupInfo.TabIndex = 0;
            this.gbGroupInfo.TabStop = false;
            this.gbGroupInfo.Text = "General";
            // 
            // tableLayoutPanelGbGroupInfo
            // 
            this.tableLayoutPanelGbGroupInfo.ColumnCount = 3;
            this.tableLayoutPanelGbGroupInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 133F));
            this.tableLayoutPanelGbGroupInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 133F));
            this.tableLayoutPanelGbGroupInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.textBoxId, 1, 1);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.labelId, 0, 1);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.labelAlias, 0, 2);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.btnCancel, 1, 6);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.lblName, 0, 0);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.btnEditSave, 0, 6);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.lblDescription, 0, 3);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.textBoxDescription, 1, 3);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.numericTextBoxAlias, 1, 2);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.labelDomainId, 0, 4);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.labelProgramType, 0, 5);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.comboBoxProgramType, 1, 5);
            this.tableLayoutPanelGbGroupInfo.Controls.Add(this.comboBoxDomain, 1, 4);
            this.tableLayoutPanelGbGroupInfo.Dock = DockStyle.Fill;
            this.tableLayoutPanelGbGroupInfo.Location = new Point(4, 19);
            this.tableLayoutPanelGbGroupInfo.Margin = new Padding(4, 4, 4, 4);
            this.tableLayoutPanelGbGroupInfo.Name = "tableLayoutPanelGbGroupInfo";
            this.tableLayoutPanelGbGroupInfo.RowCount = 7;
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 33F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tableLayoutPanelGbGroupInfo.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanelGbGroupInfo.Size = new Size(519, 277);
            this.tableLayoutPanelGbGroupInfo.TabIndex = 0;
            // 
            // textBoxId
            // 
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.textBoxId, 2);
            this.textBoxId.Dock = DockStyle.Fill;
            this.textBoxId.Enabled = false;
            this.textBoxId.Location = new Point(137, 37);
            this.textBoxId.Margin = new Padding(4, 4, 4, 4);
            this.textBoxId.Name = "textBoxId";
            this.textBoxId.ReadOnly = true;
            this.textBoxId.Size = new Size(378, 22);
            this.textBoxId.TabIndex = 14;
            // 
            // labelId
            // 
            this.labelId.AutoSize = true;
            this.labelId.Dock = DockStyle.Fill;
            this.labelId.Location = new Point(4, 33);
            this.labelId.Margin = new Padding(4, 0, 4, 0);
            this.labelId.Name = "labelId";
            this.labelId.Size = new Size(125, 33);
            this.labelId.TabIndex = 13;
            this.labelId.Text = "Id";
            this.labelId.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelAlias
            // 
            this.labelAlias.AutoSize = true;
            this.labelAlias.Dock = DockStyle.Fill;
            this.labelAlias.Location = new Point(4, 66);
            this.labelAlias.Margin = new Padding(4, 0, 4, 0);
            this.labelAlias.Name = "labelAlias";
            this.labelAlias.Size = new Size(125, 33);
            this.labelAlias.TabIndex = 3;
            this.labelAlias.Text = "Alias";
            this.labelAlias.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.textBoxName, 2);
            this.textBoxName.Dock = DockStyle.Fill;
            this.textBoxName.Enabled = false;
            this.textBoxName.Location = new Point(137, 4);
            this.textBoxName.Margin = new Padding(4, 4, 4, 4);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(378, 22);
            this.textBoxName.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = DockStyle.Fill;
            this.btnCancel.Location = new Point(137, 244);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(125, 29);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Dock = DockStyle.Fill;
            this.lblName.Location = new Point(4, 0);
            this.lblName.Margin = new Padding(4, 0, 4, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(125, 33);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Name";
            this.lblName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnEditSave
            // 
            this.btnEditSave.Dock = DockStyle.Fill;
            this.btnEditSave.Location = new Point(4, 244);
            this.btnEditSave.Margin = new Padding(4, 4, 4, 4);
            this.btnEditSave.Name = "btnEditSave";
            this.btnEditSave.Size = new Size(125, 29);
            this.btnEditSave.TabIndex = 11;
            this.btnEditSave.Text = "Edit";
            this.btnEditSave.UseVisualStyleBackColor = true;
            this.btnEditSave.Click += new EventHandler(this.BtnEditSaveClick);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Dock = DockStyle.Fill;
            this.lblDescription.Location = new Point(4, 99);
            this.lblDescription.Margin = new Padding(4, 0, 4, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(125, 75);
            this.lblDescription.TabIndex = 5;
            this.lblDescription.Text = "Description";
            // 
            // textBoxDescription
            // 
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.textBoxDescription, 2);
            this.textBoxDescription.Dock = DockStyle.Fill;
            this.textBoxDescription.Enabled = false;
            this.textBoxDescription.Location = new Point(137, 103);
            this.textBoxDescription.Margin = new Padding(4, 4, 4, 4);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ScrollBars = ScrollBars.Vertical;
            this.textBoxDescription.Size = new Size(378, 67);
            this.textBoxDescription.TabIndex = 6;
            // 
            // numericTextBoxAlias
            // 
            this.numericTextBoxAlias.AllowDecimalSeparator = false;
            this.numericTextBoxAlias.AllowGroupSeparator = false;
            this.numericTextBoxAlias.AllowNegativeSign = false;
            this.numericTextBoxAlias.AllowSpace = false;
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.numericTextBoxAlias, 2);
            this.numericTextBoxAlias.Dock = DockStyle.Fill;
            this.numericTextBoxAlias.Enabled = false;
            this.numericTextBoxAlias.IntValue = 0;
            this.numericTextBoxAlias.Location = new Point(137, 70);
            this.numericTextBoxAlias.Margin = new Padding(4, 4, 4, 4);
            this.numericTextBoxAlias.MaxLength = 10;
            this.numericTextBoxAlias.Name = "numericTextBoxAlias";
            this.numericTextBoxAlias.NullableIntValue = null;
            this.numericTextBoxAlias.Size = new Size(378, 22);
            this.numericTextBoxAlias.TabIndex = 4;
            this.numericTextBoxAlias.UseNullableValues = true;
            // 
            // labelDomainId
            // 
            this.labelDomainId.AutoSize = true;
            this.labelDomainId.Dock = DockStyle.Fill;
            this.labelDomainId.Location = new Point(4, 174);
            this.labelDomainId.Margin = new Padding(4, 0, 4, 0);
            this.labelDomainId.Name = "labelDomainId";
            this.labelDomainId.Size = new Size(125, 33);
            this.labelDomainId.TabIndex = 7;
            this.labelDomainId.Text = "Domain Id";
            this.labelDomainId.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelProgramType
            // 
            this.labelProgramType.AutoSize = true;
            this.labelProgramType.Dock = DockStyle.Fill;
            this.labelProgramType.Location = new Point(4, 207);
            this.labelProgramType.Margin = new Padding(4, 0, 4, 0);
            this.labelProgramType.Name = "labelProgramType";
            this.labelProgramType.Size = new Size(125, 33);
            this.labelProgramType.TabIndex = 9;
            this.labelProgramType.Text = "Program Type";
            this.labelProgramType.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxProgramType
            // 
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.comboBoxProgramType, 2);
            this.comboBoxProgramType.Dock = DockStyle.Fill;
            this.comboBoxProgramType.Enabled = false;
            this.comboBoxProgramType.FormattingEnabled = true;
            this.comboBoxProgramType.Location = new Point(137, 211);
            this.comboBoxProgramType.Margin = new Padding(4, 4, 4, 4);
            this.comboBoxProgramType.Name = "comboBoxProgramType";
            this.comboBoxProgramType.Size = new Size(378, 24);
            this.comboBoxProgramType.TabIndex = 10;
            // 
            // comboBoxDomain
            // 
            this.tableLayoutPanelGbGroupInfo.SetColumnSpan(this.comboBoxDomain, 2);
            this.comboBoxDomain.Dock = DockStyle.Fill;
            this.comboBoxDomain.Enabled = false;
            this.comboBoxDomain.FormattingEnabled = true;
            this.comboBoxDomain.Location = new Point(137, 178);
            this.comboBoxDomain.Margin = new Padding(4, 4, 4, 4);
            this.comboBoxDomain.Name = "comboBoxDomain";
            this.comboBoxDomain.Size = new Size(378, 24);
            this.comboBoxDomain.TabIndex = 8;
            // 
            // errorGroupInfoCtrl
            // 
            this.errorGroupInfoCtrl.ContainerControl = this;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.tabGroupDetails, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.gbGroupInfo, 0, 0);
            this.tableLayoutPanelMain.Dock = DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new Point(0, 0);
            this.tableLayoutPanelMain.Margin = new Padding(4, 4, 4, 4);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 308F));
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new Size(535, 554);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tabGroupDetails
            // 
            this.tabGroupDetails.Controls.Add(this.tabPageEmail);
            this.tabGroupDetails.Controls.Add(this.tabPageSms);
            this.tabGroupDetails.Controls.Add(this.tabPageSmartphone);
            this.tabGroupDetails.Controls.Add(this.tabPageSocialMedia);
            this.tabGroupDetails.Controls.Add(this.tabpgAssignedTo);
            this.tabGroupDetails.Dock = DockStyle.Fill;
            this.tabGroupDetails.Location = new Point(4, 312);
            this.tabGroupDetails.Margin = new Padding(4, 4, 4, 4);
            this.tabGroupDetails.Name = "tabGroupDetails";
            this.tabGroupDetails.SelectedIndex = 0;
            this.tabGroupDetails.Size = new Size(527, 238);
            this.tabGroupDetails.TabIndex = 13;
            this.tabGroupDetails.SelectedIndexChanged += new EventHandler(this.tabGroupDetails_SelectedIndexChanged);
            // 
            // tabPageEmail
            // 
            this.tabPageEmail.Location = new Point(4, 25);
            this.tabPageEmail.Margin = new Padding(4, 4, 4, 4);
            this.tabPageEmail.Name = "tabPageEmail";
            this.tabPageEmail.Size = new Size(519, 209);
            this.tabPageEmail.TabIndex = 6;
            this.tabPageEmail.Text = "Email";
            this.tabPageEmail.UseVisualStyleBackColor = true;
            // 
            // tabPageSms
            // 
            this.tabPageSms.Location = new Point(4, 25);
            this.tabPageSms.Margin = new Padding(4, 4, 4, 4);
            this.tabPageSms.Name = "tabPageSms";
            this.tabPageSms.Size = new Size(519, 210);
            this.tabPageSms.TabIndex = 7;
            this.tabPageSms.Text = "Sms";
            this.tabPageSms.UseVisualStyleBackColor = true;
            // 
            // tabPageSmartphone
            // 
            this.tabPageSmartphone.Location = new Point(4, 25);
            this.tabPageSmartphone.Margin = new Padding(4, 4, 4, 4);
            this.tabPageSmartphone.Name = "tabPageSmartphone";
            this.tabPageSmartphone.Padding = new Padding(4, 4, 4, 4);
            this.tabPageSmartphone.Size = new Size(519, 210);
            this.tabPageSmartphone.TabIndex = 5;
            this.tabPageSmartphone.Text = "Smartphone";
            this.tabPageSmartphone.UseVisualStyleBackColor = true;
            // 
            // tabPageSocialMedia
            // 
            this.tabPageSocialMedia.Location = new Point(4, 25);
            this.tabPageSocialMedia.Margin = new Padding(4, 4, 4, 4);
            this.tabPageSocialMedia.Name = "tabPageSocialMedia";
            this.tabPageSocialMedia.Size = new Size(519, 210);
            this.tabPageSocialMedia.TabIndex = 8;
            this.tabPageSocialMedia.Text = "Social Media";
            this.tabPageSocialMedia.UseVisualStyleBackColor = true;
            // 
            // tabpgAssignedTo
            // 
            this.tabpgAssignedTo.Controls.Add(this.tableLayoutPanelSites);
            this.tabpgAssignedTo.Location = new Point(4, 25);
            this.tabpgAssignedTo.Margin = new Padding(4, 4, 4, 4);
            this.tabpgAssignedTo.Name = "tabpgAssignedTo";
            this.tabpgAssignedTo.Size = new Size(519, 210);
            this.tabpgAssignedTo.TabIndex = 1;
            this.tabpgAssignedTo.Text = "Assigned to";
            this.tabpgAssignedTo.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelSites
            // 
            this.tableLayoutPanelSites.ColumnCount = 4;
            this.tableLayoutPanelSites.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 133F));
            this.tableLayoutPanelSites.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 133F));
            this.tableLayoutPanelSites.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 133F));
            this.tableLayoutPanelSites.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSites.Controls.Add(this.buttonRemoveSite, 1, 1);
            this.tableLayoutPanelSites.Controls.Add(this.buttonAddSite, 0, 1);
            this.tableLayoutPanelSites.Controls.Add(this.listViewSites, 0, 0);
            this.tableLayoutPanelSites.Dock = DockStyle.Fill;
            this.tableLayoutPanelSites.Location = new Point(0, 0);
            this.tableLayoutPanelSites.Margin = new Padding(4, 4, 4, 4);
            this.tableLayoutPanelSites.Name = "tableLayoutPanelSites";
            this.tableLayoutPanelSites.RowCount = 2;
            this.tableLayoutPanelSites.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSites.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tableLayoutPanelSites.Size = new Size(519, 210);
            this.tableLayoutPanelSites.TabIndex = 1;
            // 
            // buttonRemoveSite
            // 
            this.buttonRemoveSite.Dock = DockStyle.Fill;
            this.buttonRemoveSite.Location = new Point(137, 177);
            this.buttonRemoveSite.Margin = new Padding(4, 4, 4, 4);
            this.buttonRemoveSite.Name = "buttonRemoveSite";
            this.buttonRemoveSite.Size = new Size(125, 29);
            this.buttonRemoveSite.TabIndex = 2;
            this.buttonRemoveSite.Text = "Remove";
            this.buttonRemoveSite.UseVisualStyleBackColor = true;
            this.buttonRemoveSite.Click += new EventHandler(this.ButtonRemoveSiteClick);
            // 
            // buttonAddSite
            // 
            this.buttonAddSite.Dock = DockStyle.Fill;
            this.buttonAddSite.Location = new Point(4, 177);
            this.buttonAddSite.Margin = new Padding(4, 4, 4, 4);
            this.buttonAddSite.Name = "buttonAddSite";
            this.buttonAddSite.Size = new Size(125, 29);
            this.buttonAddSite.TabIndex = 1;
            this.buttonAddSite.Text = "Add";
            this.buttonAddSite.UseVisualStyleBackColor = true;
            this.buttonAddSite.Click += new EventHandler(this.ButtonAddSiteClick);
            // 
            // listViewSites
            // 
            this.listViewSites.Columns.AddRange(new ColumnHeader[] { this.columnHeader7 });
            this.tableLayoutPanelSites.SetColumnSpan(this.listViewSites, 4);
            this.listViewSites.Dock = DockStyle.Fill;
            this.listViewSites.FullRowSelect = true;
            this.listViewSites.HideSelection = false;
            this.listViewSites.Location = new Point(4, 4);
            this.listViewSites.Margin = new Padding(4, 4, 4, 4);
            this.listViewSites.Name = "listViewSites";
            this.listViewSites.Size = new Size(511, 165);
            this.listViewSites.Sorting = SortOrder.Ascending;
            this.listViewSites.TabIndex = 0;
            this.listViewSites.UseCompatibleStateImageBehavior = false;
            this.listViewSites.View = View.Details;
            this.listViewSites.SelectedIndexChanged += new EventHandler(this.listViewSites_SelectedIndexChanged);
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Site Name";
            this.columnHeader7.Width = 377;
            // 
            // GroupInfoControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "GroupInfoControl";
            this.Size = new Size(535, 554);
            this.gbGroupInfo.ResumeLayout(false);
            this.tableLayoutPanelGbGroupInfo.ResumeLayout(false);
            this.tableLayoutPanelGbGroupInfo.PerformLayout();
            ((ISupportInitialize)this.errorGroupInfoCtrl).EndInit();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tabGroupDetails.ResumeLayout(false);
            this.tabpgAssignedTo.ResumeLayout(false);
            this.tableLayoutPanelSites.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
