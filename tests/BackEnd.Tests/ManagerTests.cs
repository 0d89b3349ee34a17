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
        /// <summary>Runs the action while a timer answers each form that opens with the given answer.</summary>
        private static List<string> Answering(Action action, DialogResult answer)
        {
            var seen = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                    {
                        seen.Add(form.GetType().Name);
                        form.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }

            return seen;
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

                menu.ActionType = ContextMenuActionType.Delete;
                Answering(() => menu.Items[0].PerformClick(), DialogResult.Yes);
                Assert.DoesNotContain(facade.GetGroups(null), group => group.Id == added.Id);
            }
        }

        [Fact]
        public void AStartOptionOpensItsDialogOnceTheFormIsShown()
        {
            TestDatabase.CreateFacade();
            using (var form = new AseManagementForm(SettingsManager.LoadManagerSettings(), StartOptions.ShowDatabaseSettings))
            {
                Assert.Equal(new[] { nameof(DbSettingsForm) }, Answering(form.Show, DialogResult.Cancel));
            }
        }
    }
}
