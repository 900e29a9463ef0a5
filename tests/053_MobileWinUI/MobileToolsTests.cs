using System;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Mobile.Public;
using Mobile.WinUI;
using Mobile.WinUI.Framework;
using Mobile.WinUI.UserTree;
using Tests.MobileBusinessDatabasePart;
using Tests.MobileWcfServicePart;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Perm = Mobile.Public.MobileRBAConstants.Permissions;

namespace Tests.MobileWinUIPart
{
    /// <summary>The console's two mobility tools, signed in with the mobility rights, on the suite's web host.</summary>
    public class MobileToolsTests
    {
        internal static FormMain SignIn()
        {
            MobilityHost.EnsureRunning();
            return ConsoleSession.SignIn(
                UmData.Definition((int)Perm.Mobility, CannedRights.View, CannedRights.Edit),
                UmData.Definition((int)Perm.Wipe, CannedRights.Edit));
        }

        [Fact]
        public void ConsoleKeepsTheUnlicensedToolsClosedAndBehindTheGateOpensThem()
        {
            FormMain main = SignIn();
            main.Show();
            Assert.DoesNotContain(main.ToolList.Items.Cast<ListViewItem>(), i => ((string)i.Tag).StartsWith("Mobile.WinUI."));
            Assert.Null(FormMain.GetTool("Mobile.WinUI.MobilityPluginForm"));
            Assert.Null(main.OpenTool("Mobile.WinUI.MobilePolicyPluginForm"));
            Assert.True(MobilityPluginForm.VerifyRights(main.NTUser.AuthPlugin));
            Assert.False(MobilityPluginForm.IsLicenseAuthorized());

            // What GetTool does once the licence check passes.
            foreach (Type type in new[] { typeof(MobilityPluginForm), typeof(MobilePolicyPluginForm) })
            {
                ToolForm tool = (ToolForm)Activator.CreateInstance(type);
                tool.MdiParent = main;
                tool.Show();
                TreeListNode root = ConsoleSession.Find<TreeListControl>(tool).TreeView.Nodes.Cast<TreeListNode>().Single();
                Assert.NotEmpty(root.Nodes);
                tool.Close();
            }
            main.Close();
        }

        [Fact]
        public void DeviceTreeListsAnOwnedDeviceAndItsWipeOpensTheWipeDialog()
        {
            string device = UmData.Unique("dev053");
            using (new WebHostRights(Perm.Mobility, Perm.Wipe))
            {
                MobileDb.AddDevice(device, "iOS", UmData.Unique("owner053"), serverType: "Exchange");
                FormMain main = SignIn();
                MobilityPluginForm form = new MobilityPluginForm();
                form.Show();
                TreeListNode root = ConsoleSession.Find<TreeListControl>(form).TreeView.Nodes.Cast<TreeListNode>().Single();
                string ownedName = MobileServices.GetInstance().GetLocalizedString("TreeNode_UserTopNode");
                MobileTreeListNodeWrapper owned = root.Nodes.Cast<MobileTreeListNodeWrapper>().Single(n => n.Text == ownedName);
                DeviceListNode node = owned.GetNode().GetChildNodes().OfType<DeviceListNode>().Single(n => n.Name == device);

                var wrapper = new MobileTreeListNodeWrapper(node, null);
                var menu = new WinConsoleContextMenu(new TreeListNodeCollection(wrapper));
                node.GetContextMenuItems(menu);
                MenuItem wipe = menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == MobileServices.GetInstance().GetLocalizedString("ContextMenu_Wipe_EAS"));

                string[] listed = null;
                ConsoleSession.WhenShown("WipeForm", f =>
                {
                    listed = ConsoleSession.Find<ListView>(f).Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
                    f.DialogResult = DialogResult.Cancel;
                });
                wipe.PerformClick();
                Assert.Contains(device, listed);
                form.Close();
            }
        }
    }
}
