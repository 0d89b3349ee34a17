using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel;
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
    /// 007 under Xvfb: AseManagementForm as Program.Main makes it, on the test database through the
    /// manager's own Facade.
    /// </summary>
    [Collection("Database")]
    public class ManagerTests
    {
        /// <summary>Cancels the dialog once it had the time to load what it shows.</summary>
        private static void CancelOnceLoaded(Form dialog)
        {
            var timer = new Timer { Interval = 1500 };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                dialog.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
        }

        private static TreeNode Node(TreeView tree, string parent) => tree.Nodes.Cast<TreeNode>().Single().Nodes[parent];

        private static List<string> Texts(TreeNode node) => node.Nodes.Cast<TreeNode>().Select(child => child.Text).ToList();

        [Fact]
        public void TheTreeShowsTheDatabaseAndItsMenuAddsAndDeletesGroups()
        {
            var facade = TestDatabase.CreateFacade();
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            facade.CreateSmtpServer(new SmtpServer("127.0.0.1", 25, false, null, null, "alerts@example.org", true, 0, null, "local", false));
            facade.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, "", "u", "p", "ASE", 100));
            facade.CreateSmartphoneApp(new SmartphoneApp { Name = "App", UniqueAppName = "org.example.app" });
            facade.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app" });

            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.Normal))
            {
                form.Show();
                Application.DoEvents();
                var tree = form.TreeView;
                Assert.Contains("Default Group As Of Haven", Texts(Node(tree, "Groups")));
                Assert.Contains("Haven", Texts(Node(tree, "Domains").Nodes.Cast<TreeNode>().Single(node => node.Text == "Gemeente")));
                Assert.Equal("local cm App tw", string.Join(" ", new[] { "Smtp Servers", "Sms Accounts", "Smartphone Apps", "Social Media Apps" }.SelectMany(name => Texts(Node(tree, name)))));

                var menu = (EASEContextMenuStrip)tree.ContextMenuStrip;
                menu.ActionType = ContextMenuActionType.AddGroup;
                menu.Items[0].PerformClick();
                Application.DoEvents();
                var added = facade.GetGroups(null).Single(group => group.Name == "New Group");
                var node = Node(tree, "Groups").Nodes.Cast<TreeNode>().Single(child => child.Text == "New Group");

                tree.SelectedNode = node;
                Application.DoEvents();
                Assert.Equal(added.Id, ((GroupInfoControl)form.CurrentControl).CurrentGroup.Id);
                var emails = Dialogs.Descendants(form.CurrentControl).OfType<EmailOverviewControl>().Single();
                var add = Dialogs.Descendants(emails).OfType<DataGridView>().Single().ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Add");
                Assert.Equal(new[] { nameof(InputEmailSmsDialog) }, Dialogs.Answer(add.PerformClick, dialog =>
                {
                    ((InputEmailSmsDialog)dialog).EmailAddressPhoneNumberText = "piet@example.org";
                    dialog.DialogResult = DialogResult.OK;
                }));
                Assert.True(Dialogs.WaitFor(() => facade.GetEmailListByGroupIdList(new List<int> { added.Id }, null, null).Any(email => email.EmailAddress == "piet@example.org")));

                tree.SelectedNode = null;
                tree.SelectedNode = Node(tree, "Groups").Nodes.Cast<TreeNode>().Single(child => child.Text == "New Group");
                menu.ActionType = ContextMenuActionType.Delete;
                Dialogs.Answer(menu.Items[0].PerformClick, dialog => dialog.DialogResult = DialogResult.Yes);
                Assert.DoesNotContain(facade.GetGroups(null), group => group.Id == added.Id);

                var settings = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single().DropDownItems.Cast<ToolStripItem>().ToList();
                Assert.Equal("EditAseServersForm CurrentServiceSettingsForm DbSettingsForm EmailSettingsForm MaintenanceSettingsForm NetworkSettingsForm " +
                    "RedundancySettingsForm SmartphoneSettingsForm SmsSettingsForm SocialMediaSettingsForm EditMsServersForm",
                    string.Join(" ", settings.SelectMany(item => Dialogs.Answer(item.PerformClick, CancelOnceLoaded))));
            }
        }

        [Fact]
        public void AStartOptionOpensItsDialogAndTheDatabaseFormExportsTheDatabase()
        {
            TestDatabase.CreateFacade();
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.ShowDatabaseSettings))
            {
                DbSettingsForm settingsForm = null;
                var exported = false;
                var seen = Dialogs.Answer(form.Show, dialog =>
                {
                    if (dialog is DbSettingsForm database)
                    {
                        settingsForm = database;
                        var export = Dialogs.Descendants(dialog).OfType<Button>().Single(button => button.Name == "buttonExportDatabase");
                        dialog.BeginInvoke((Action)export.PerformClick);
                    }
                    else if (Dialogs.ChooseFile(dialog, file))
                    {
                        var written = new Timer { Interval = 200 };
                        written.Tick += (sender, e) =>
                        {
                            exported = System.IO.File.Exists(file) && new System.IO.FileInfo(file).Length > 0;
                            if (exported)
                            {
                                written.Dispose();
                                settingsForm.DialogResult = DialogResult.Cancel;
                            }
                        };
                        written.Start();
                    }
                });
                Assert.True(exported);
                Assert.Equal(nameof(DbSettingsForm), seen.First());
                Assert.Contains("<ConfigKey>Version</ConfigKey>", System.IO.File.ReadAllText(file));
            }
        }
    }
}
