/*
 * Tests drive the manager's main window as a user would and check what reaches the database or the
 * configuration files. Each test seeds data through the Facade from TestDatabase, shows an
 * AseManagementForm, and pumps pending messages with Application.DoEvents so the tree and views
 * are built before they are read. Controls are found by Name, text is typed with the focus on the
 * field, and buttons are pressed with the focus moved onto them, so validation runs in the order a
 * user causes it. Modal dialogs are answered through Dialogs.Answer, whose returned dialog names
 * the tests compare with the expected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.Manager.Settings;
using Cylerio.ASE.Manager.UI;
using Cylerio.ASE.Manager.UI.InfoControl;
using Cylerio.ASE.Manager.UI.SettingsForms;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Cylerio.ASE.Manager under Xvfb: AseManagementForm as Program.Main makes it, on the test database through the
    /// manager's own Facade.
    /// </summary>
    [Collection("Database")]
    public class ManagerTests
    {
        /// <summary>
        /// Single throws unless exactly one control under the form has this name, so a renamed or
        /// duplicated control fails the test here.
        /// </summary>
        private static Control Named(Control form, string name) => Dialogs.Descendants(form).Single(control => control.Name == name);

        /// <summary>Types the text into the control as a user does, who then leaves it.</summary>
        private static void Type(Control control, string text)
        {
            // Focusing first means the later move of focus to a button makes this control lose
            // focus and run its validation on the new text.
            control.Focus();
            control.Text = text;
        }

        /// <summary>Presses the button with the focus on it, so the field left last is validated first.</summary>
        private static void Press(Control form, string name)
        {
            var button = (Button)Named(form, name);
            button.Focus();
            button.PerformClick();
        }

        /// <summary>Edits the form once it shows what it loaded; a message box is acknowledged.</summary>
        private static void EditOnceLoaded(Form dialog, Func<Form, bool> isLoaded, Action<Form> edit)
        {
            // Message boxes arrive as a form of type MessageBoxForm; setting DialogResult closes
            // the modal box with OK, and no edit is done on it.
            if (dialog.GetType().Name == "MessageBoxForm")
            {
                dialog.DialogResult = DialogResult.OK;
                return;
            }

            // The edit starts only after the form shows the values it loaded, so it acts on those
            // values rather than on fields still being filled.
            Dialogs.Once(() => isLoaded(dialog), () => edit(dialog));
        }

        /// <summary>Presses the Database form's Close once its save has connected and left the edit mode.</summary>
        private static void CloseOnceSaved(Form form) =>
            Dialogs.Once(() => !Named(form, "textBoxServerName").Enabled, () => Press(form, "buttonClose"));

        /// <summary>
        /// The service's settings file in the work folder; Rewritten compares its write time and
        /// its content.
        /// </summary>
        private static string ConfigFile => System.IO.Path.Combine(Cylerio.ASE.CommonLibrary.Constants.WorkFolderPath, "config.xml");

        /// <summary>
        /// Whether the service's config.xml, written last by a save of the settings, is written again since the time and
        /// whole; it is read so that it keeps no writer out.
        /// </summary>
        private static bool Rewritten(DateTime written)
        {
            // An unchanged write time means no save since the time recorded before the form
            // opened.
            if (System.IO.File.GetLastWriteTimeUtc(ConfigFile) == written)
                return false;
            // FileShare.ReadWrite lets the open succeed while the service still holds the file for
            // writing. Only text ending with the closing ConfigurationSettings tag counts, so a
            // save that has written only part of the file returns false until it finishes.
            using (var reader = new System.IO.StreamReader(new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)))
                return reader.ReadToEnd().TrimEnd().EndsWith("</ConfigurationSettings>");
        }

        /// <summary>
        /// Compares the control's text with value.ToString(), so a stored count of 5 matches a box
        /// showing "5".
        /// </summary>
        private static bool Shows(Form form, string name, object value) => Named(form, name).Text == value.ToString();

        /// <summary>
        /// Row count of the form's grid named dataGridView1, used to tell that a server list has
        /// loaded.
        /// </summary>
        private static int Rows(Form form) => ((DataGridView)Named(form, "dataGridView1")).Rows.Count;

        /// <summary>
        /// The tree has a single root, and the folder is found among its children by node key, so
        /// parent is the key and not necessarily the shown text.
        /// </summary>
        private static TreeNode Node(TreeView tree, string parent) => tree.Nodes.Cast<TreeNode>().Single().Nodes[parent];

        /// <summary>
        /// Only direct children are listed, in tree order.
        /// </summary>
        private static List<string> Texts(TreeNode node) => node.Nodes.Cast<TreeNode>().Select(child => child.Text).ToList();

        /// <summary>Presses the right mouse button on the node and opens the tree's menu there, as a user does.</summary>
        private static EASEContextMenuStrip OpenMenu(TreeView tree, TreeNode node)
        {
            // A point 2 pixels into the node and halfway down its height lies on the node's label.
            var point = new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + node.Bounds.Height / 2);
            // OnMouseDown is protected, so reflection calls it to run the tree's handlers for a
            // right press at that point before the menu is shown.
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0) });
            var menu = (EASEContextMenuStrip)tree.ContextMenuStrip;
            menu.Show(tree, point);
            Assert.True(menu.Visible);
            return menu;
        }

        [Fact]
        public void TheTreeShowsTheDatabaseAndItsMenuAddsAndDeletesGroups()
        {
            // Each test seeds the database prepared by TestDatabase.CreateFacade through the
            // returned facade.
            var facade = TestDatabase.CreateFacade();
            // The 70 given to both the domain and the site is what puts Haven under Gemeente in
            // the tree check below.
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            facade.CreateSmtpServer(new SmtpServer("127.0.0.1", 25, false, null, null, "alerts@example.org", true, 0, null, "local", false));
            facade.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, "", "u", "p", "ASE", 100));
            facade.CreateSmartphoneApp(new SmartphoneApp { Name = "App", UniqueAppName = "org.example.app" });
            facade.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app" });

            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.Normal))
            {
                form.Show();
                // DoEvents runs the queued messages so the tree is filled before it is read.
                Application.DoEvents();
                var tree = form.TreeView;
                // A default group named after the site Haven is expected among the groups.
                Assert.Contains("Default Group As Of Haven", Texts(Node(tree, "Groups")));
                Assert.Contains("Haven", Texts(Node(tree, "Domains").Nodes.Cast<TreeNode>().Single(node => node.Text == "Gemeente")));
                // Each of the four folders holds one item, and joining their texts in folder order
                // must give "local cm App tw".
                Assert.Equal("local cm App tw", string.Join(" ", new[] { "Smtp Servers", "Sms Accounts", "Smartphone Apps", "Social Media Apps" }.SelectMany(name => Texts(Node(tree, name)))));

                // The first item of the Groups folder's menu adds a group named New Group, which
                // is read back from the facade.
                OpenMenu(tree, Node(tree, "Groups")).Items[0].PerformClick();
                Application.DoEvents();
                var added = facade.GetGroups(null).Single(group => group.Name == "New Group");
                var node = Node(tree, "Groups").Nodes.Cast<TreeNode>().Single(child => child.Text == "New Group");

                // Selecting the node shows that group's info control, checked by comparing group
                // ids.
                tree.SelectedNode = node;
                Application.DoEvents();
                Assert.Equal(added.Id, ((GroupInfoControl)form.CurrentControl).CurrentGroup.Id);
                // The node's Tag before the edit is kept so that a reload of the group shows up as
                // a different Tag object.
                var loaded = node.Tag;
                var emails = Dialogs.Descendants(form.CurrentControl).OfType<EmailOverviewControl>().Single();
                // The Add item comes from the context menu of the single grid inside the email
                // overview.
                var add = Dialogs.Descendants(emails).OfType<DataGridView>().Single().ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Add");
                // Exactly one dialog, the InputEmailSmsDialog, must open; the answer fills in an
                // address and confirms.
                Assert.Equal(new[] { nameof(InputEmailSmsDialog) }, Dialogs.Answer(add.PerformClick, dialog =>
                {
                    ((InputEmailSmsDialog)dialog).EmailAddressPhoneNumberText = "piet@example.org";
                    dialog.DialogResult = DialogResult.OK;
                }));
                // The test polls the facade until the address is listed for the new group.
                Assert.True(Dialogs.WaitFor(() => facade.GetEmailListByGroupIdList(new List<int> { added.Id }, null, null).Any(email => email.EmailAddress == "piet@example.org")));
                // The group is read again after the edit; the folder keeps the other groups.
                Assert.True(Dialogs.WaitFor(() => node.Tag != loaded));
                Assert.Equal(facade.GetGroups(null).Count, Node(tree, "Groups").Nodes.Count);

                tree.SelectedNode = null;
                var menu = OpenMenu(tree, Node(tree, "Groups").Nodes.Cast<TreeNode>().Single(child => child.Text == "New Group"));
                // On a group node the first menu item deletes the group after a confirmation,
                // which the answer accepts with Yes.
                Dialogs.Answer(menu.Items[0].PerformClick, dialog => dialog.DialogResult = DialogResult.Yes);
                Assert.DoesNotContain(facade.GetGroups(null), group => group.Id == added.Id);
            }
        }

        [Fact]
        public void EachEntryOfTheSettingsMenuOpensItsFormWhichStoresWhatIsEditedInIt()
        {
            var facade = TestDatabase.CreateFacade();
            // The last argument, 7, is the value the redundancy step expects stored as
            // SmsAccountAlias after this account is chosen.
            facade.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, "", "u", "p", "ASE", 100, 7));
            // Read once config.xml is rewritten, so neither the test nor the next form reads it while a save writes it.
            var written = DateTime.MinValue;
            // Settings are read from the facade afresh on each call, so the checks see what the
            // service stored after the save.
            ConfigurationSettings Stored() => facade.GetConfigurationSettings(ConfigurationType.All);
            bool Saved() => Rewritten(written);
            // Each step matches one entry of the settings menu, in menu order. It holds the dialog
            // names expected to open (joined by spaces), a check that the form has loaded, the
            // edit, and a check that the edit reached storage.
            var steps = new (string Form, Func<Form, bool> IsLoaded, Action<Form> Edit, Func<bool> IsStored)[]
            {
                ("EditAseServersForm", form => Rows(form) == 1, form => { Press(form, "buttonNew"); Press(form, "buttonOK"); },
                    () => SettingsManager.LoadManagerSettings().AseServerList.Count == 2),
                (nameof(CurrentServiceSettingsForm), form => Shows(form, "labelServerName", Stored().GlobalSettings.ServerName), form =>
                {
                    foreach (var address in Dialogs.Descendants(form).OfType<TextBox>().Where(box => box.Text == "").ToList())
                        Type(address, "127.0.0.1");
                    // The new GUI port must appear both in the service's GuiPort and as the port
                    // of the manager's first server entry.
                    Type(Named(form, "numericTextBoxASEManagerPort"), "13004");
                    Press(form, "buttonOK");
                }, () => Saved() && Stored().GlobalSettings.GuiPort == 13004 && SettingsManager.LoadManagerSettings().AseServerList[0].Port == 13004),
                (nameof(DbSettingsForm) + " MessageBoxForm",
                    form => Shows(form, "textBoxServerName", facade.GetConfigurationSettings(ConfigurationType.File).DatabaseConnectionSettings.ServerName), form =>
                {
                    // The expected names show that this step opens one message box besides the
                    // form, and EditOnceLoaded acknowledges it. The first press opens the server
                    // name for editing, and the second saves and connects.
                    Press(form, "buttonSaveAndConnect");
                    Type(Named(form, "textBoxServerName"), "localhost");
                    Press(form, "buttonSaveAndConnect");
                    CloseOnceSaved(form);
                }, () => facade.GetConfigurationSettings(ConfigurationType.File).DatabaseConnectionSettings.ServerName == "localhost"),
                (nameof(EmailSettingsForm), form => Shows(form, "numericTextBoxMaxNTries", Stored().EmailConfigSettings.MaxNumOfTries), form => { Type(Named(form, "numericTextBoxMaxNTries"), "11"); Press(form, "buttonOK"); },
                    () => Saved() && Stored().EmailConfigSettings.MaxNumOfTries == 11),
                (nameof(MaintenanceSettingsForm), form => Shows(form, "maskedTextBoxExpirationTimespan", Stored().GlobalSettings.ExpirationTimeSpan.ToString("d\\.hh\\:mm\\:ss")), form => { Type(Named(form, "maskedTextBoxExpirationTimespan"), "8.00:00:00"); Press(form, "buttonOK"); },
                    () => Saved() && Stored().GlobalSettings.ExpirationTimeSpan == TimeSpan.FromDays(8)),
                (nameof(NetworkSettingsForm), form => Named(form, "numericTextBoxPort").DataBindings.Count == 1, form =>
                {
                    ((CheckBox)Named(form, "checkBoxProxyEnabled")).Checked = true;
                    // The proxy is enabled before its address and port are typed; the check reads
                    // back both the enabled flag and port 3128.
                    Type(Named(form, "textBoxIPAddress"), "127.0.0.1");
                    Type(Named(form, "numericTextBoxPort"), "3128");
                    Press(form, "buttonOK");
                }, () => Saved() && Stored().NetworkSettings.ProxySettings.ProxyEnabled && Stored().NetworkSettings.ProxySettings.ProxyPort == 3128),
                (nameof(RedundancySettingsForm), form => Named(form, "comboBoxSmsAccounts").Enabled, form =>
                {
                    // Index 1 of the account list is expected to be the cm account created above.
                    Type(Named(form, "numTextBoxMaxNTriesCheckRows"), "4");
                    ((ComboBox)Named(form, "comboBoxSmsAccounts")).SelectedIndex = 1;
                    Press(form, "buttonOK");
                }, () => Saved() && Stored().RedundancySettings.MaxNumberOfTriesCheckRows == 4 && Stored().RedundancySettings.SmsAccountAlias == 7),
                (nameof(SmartphoneSettingsForm), form => Shows(form, "numericTextBoxMaxNTries", Stored().SmartphoneConfigSettings.MaxNumOfTries), form =>
                {
                    // The silent push interval is given a value too, though the stored check reads
                    // only MaxNumOfTries.
                    Type(Named(form, "numericTextBoxMaxNTries"), "12");
                    Type(Named(form, "numericTextBoxSilentPushInterval"), "24");
                    Press(form, "buttonOK");
                }, () => Saved() && Stored().SmartphoneConfigSettings.MaxNumOfTries == 12),
                (nameof(SmsSettingsForm), form => Shows(form, "numericTextBoxMaxNTries", Stored().SmsConfigSettings.MaxNumOfTries), form => { Type(Named(form, "numericTextBoxMaxNTries"), "13"); Press(form, "buttonOK"); },
                    () => Saved() && Stored().SmsConfigSettings.MaxNumOfTries == 13),
                (nameof(SocialMediaSettingsForm), form => Shows(form, "numericTextBoxMaxNTries", Stored().SocialMediaConfigSettings.MaxNumOfTries), form => { Type(Named(form, "numericTextBoxMaxNTries"), "14"); Press(form, "buttonOK"); },
                    () => Saved() && Stored().SocialMediaConfigSettings.MaxNumOfTries == 14),
                (nameof(EditMsServersForm), form => Rows(form) == 0, form => { Press(form, "buttonNew"); Press(form, "buttonOK"); },
                    () => facade.GetMsServers().Count == 1),
            };

            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.Normal))
            {
                form.Show();
                Application.DoEvents();
                // The main menu has exactly one top item, whose drop-down entries are the settings
                // forms.
                var settings = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single().DropDownItems.Cast<ToolStripItem>().ToList();
                // Zip stops at the shorter list, so the counts are compared first to make sure no
                // entry or step is skipped.
                Assert.Equal(steps.Length, settings.Count);
                foreach (var (item, step) in settings.Zip(steps, (item, step) => (item, step)))
                {
                    // The write time taken before each step lets Saved tell this step's save from
                    // an earlier one.
                    written = System.IO.File.GetLastWriteTimeUtc(ConfigFile);
                    // Every dialog the menu entry opens goes through EditOnceLoaded, and their
                    // names in order must equal the step's Form.
                    Assert.Equal(step.Form, string.Join(" ", Dialogs.Answer(item.PerformClick, dialog => EditOnceLoaded(dialog, step.IsLoaded, step.Edit))));
                    // Up to 15 seconds are allowed for the save to land, and the form name labels
                    // any failure.
                    Assert.True(Dialogs.WaitFor(step.IsStored, 15), step.Form);
                }
            }
        }

        [Fact]
        public void AnSmsAccountAndASocialMediaAppAreEditedInTheirViewsAndStored()
        {
            var facade = TestDatabase.CreateFacade();
            // Gemeente is the domain the SMS account is tied to later.
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            facade.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, "", "u", "p", "ASE", 100));
            facade.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app" });

            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.Normal))
            {
                form.Show();
                Application.DoEvents();
                // Selecting the first SMS account node makes its view the current control.
                form.TreeView.SelectedNode = Node(form.TreeView, "Sms Accounts").Nodes[0];
                Application.DoEvents();
                // Edit opens the fields; no dialog, as an Import would open.
                Assert.Empty(Dialogs.Answer(() => Press(form.CurrentControl, "btnEditSave"), dialog => dialog.DialogResult = DialogResult.Cancel));
                Type(Named(form.CurrentControl, "textBoxFrom"), "Gemeente");
                ((ComboBox)Named(form.CurrentControl, "comboBoxDomain")).SelectedIndex = 1;
                Press(form.CurrentControl, "btnEditSave");

                var account = facade.GetSmsAccounts(null).Single();
                var domain = facade.GetDomainByMsDomainId(70);
                // The save links both ways: the account's From and DomainId and the domain's
                // SmsAccountId are compared in one array.
                Assert.Equal(new object[] { "Gemeente", domain.Id, account.Id }, new object[] { account.From, account.DomainId, domain.SmsAccountId });

                form.TreeView.SelectedNode = Node(form.TreeView, "Social Media Apps").Nodes[0];
                Application.DoEvents();
                // The social media view follows the same pattern: the first press opens editing
                // without a dialog, and the second saves.
                Assert.Empty(Dialogs.Answer(() => Press(form.CurrentControl, "btnEditSave"), dialog => dialog.DialogResult = DialogResult.Cancel));
                Type(Named(form.CurrentControl, "textBoxTwitterConsumerKey"), "ck");
                Press(form.CurrentControl, "btnEditSave");
                Assert.Equal("ck", facade.GetSocialMediaAppByUniqueAppName("tw.app").TwitterConsumerKey);

                // Cancel shows the stored value again, and a later OK does not store what was cancelled.
                Press(form.CurrentControl, "btnEditSave");
                Type(Named(form.CurrentControl, "textBoxTwitterConsumerKey"), "cancelled");
                // Cancel leaves edit mode and puts the stored value back into the field.
                Press(form.CurrentControl, "btnCancel");
                Assert.Equal("ck", Named(form.CurrentControl, "textBoxTwitterConsumerKey").Text);
                Press(form.CurrentControl, "btnEditSave");
                // Focusing the box before saving makes it lose focus to the button, so its
                // validation runs as it would for a user, and the stored key must still be ck.
                Named(form.CurrentControl, "textBoxTwitterConsumerKey").Focus();
                Press(form.CurrentControl, "btnEditSave");
                Assert.Equal("ck", facade.GetSocialMediaAppByUniqueAppName("tw.app").TwitterConsumerKey);
            }
        }

        [Fact]
        public void AStartOptionOpensItsDialogAndTheDatabaseFormExportsTheDatabase()
        {
            TestDatabase.CreateFacade();
            // A new Guid in N format gives a unique name for the export file.
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // ShowDatabaseSettings makes showing the main form open the Database settings dialog.
            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.ShowDatabaseSettings))
            {
                DbSettingsForm settingsForm = null;
                var exported = false;
                var seen = Dialogs.Answer(form.Show, dialog =>
                {
                    if (dialog is DbSettingsForm database)
                    {
                        settingsForm = database;
                        var export = (Button)Named(dialog, "buttonExportDatabase");
                        // BeginInvoke queues the export click on the dialog's message loop instead
                        // of running it inside this callback.
                        dialog.BeginInvoke((Action)export.PerformClick);
                    }
                    else if (Dialogs.ChooseFile(dialog, file))
                    {
                        // Any other dialog goes to Dialogs.ChooseFile with the export path. Once
                        // the file exists and is not empty, the Database form is closed with
                        // Cancel.
                        Dialogs.Once(() => System.IO.File.Exists(file) && new System.IO.FileInfo(file).Length > 0, () =>
                        {
                            exported = true;
                            settingsForm.DialogResult = DialogResult.Cancel;
                        });
                    }
                });
                Assert.True(exported);
                // The Database form must be the first dialog seen, and the export must hold a
                // Version configuration entry.
                Assert.Equal(nameof(DbSettingsForm), seen.First());
                Assert.Contains("<ConfigKey>Version</ConfigKey>", System.IO.File.ReadAllText(file));
            }
        }
    }
}
