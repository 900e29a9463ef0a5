using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.WinConsoleHost
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class FormMainTests
    {
        [Fact]
        public void SignsAConsoleUserInFromTheDatabaseAndAnswersItsRights()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.View));

            Assert.Same(main, Global.MainForm);
            Assert.Same(main.NTUser.AuthPlugin, ResolutionFactory.authPlugin);
            Assert.Equal(main.NTUser.UserName, main.User.Text);
            Assert.True(main.NTUser.CheckRights(DALSALORRights.Administrator, DALSALORRights.CustomDataFormsView));
            Assert.False(main.NTUser.CheckRights(DALSALORRights.CustomDataFormsEdit));
            Assert.False(main.User.IsAdmin);
            Assert.Equal(Global.Core, main.CurrentCore);
            Assert.False(FormMain.CreateFormMain().Login(UmData.Unique(@"CORE\nobody")));
        }

        [Fact]
        public void GetToolOpensATypeOnceAndFindsItAgainByEitherName()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            Assert.Null(FormMain.GetTool("PxeMenuForm", false, false));

            ToolForm tool = FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.PxeMenuForm", false, true);
            try
            {
                Assert.IsType<PxeMenuForm>(tool);
                Assert.Same(tool, FormMain.GetTool("PxeMenuForm", false, true));
                Assert.Same(Global.MainForm, tool.MdiParent);
            }
            finally
            {
                tool.Dispose();
            }
            Assert.Null(FormMain.GetTool("PxeMenuForm", false, false));
            Assert.Null(FormMain.GetTool("No.Such.Tool"));
        }

        [Fact]
        public void TheWidestToolWindowsOpenWholeBesideTheNetworkViewOneAfterAnotherAndAgainOnceClosedMaximized()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View));
            main.Show();
            // One closed while maximized opens again at its normal size.
            ToolForm maximized = FormMain.GetTool("TaskSchedulerForm", true, true);
            maximized.WindowState = FormWindowState.Maximized;
            maximized.Close();
            // 768 px wide each, the widest tools.
            ToolForm[] tools = new[] { "TaskSchedulerForm", "PackageManagerForm", "DeliveryMethodForm" }.Select(t => FormMain.GetTool(t, true, true)).ToArray();
            try
            {
                MdiClient client = main.Controls.OfType<MdiClient>().Single();
                foreach (ToolForm tool in tools)
                    Assert.True(client.ClientRectangle.Contains(tool.Bounds), tool.Name + " " + tool.Bounds + " in " + client.ClientRectangle);
            }
            finally
            {
                foreach (ToolForm tool in tools)
                    tool.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void ListsTheToolsOfThisAssemblyAndNoneWhoseAssemblyIsAbsent()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            main.InitNetwork();
            string[] tools = main.ToolList.Items.Cast<ListViewItem>().Select(i => (string)i.Tag).ToArray();

            Assert.Contains("CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms", tools);
            Assert.Contains("CyviVia.ManagementSuite.WinConsole.Tools.AgentDiscovery.AgentDiscoveryForm", tools);
            Assert.Contains("CyviVia.ManagementSuite.WinConsole.Tools.SDWizard", tools);
            Assert.DoesNotContain("Mobile.WinUI.MobilityPluginForm", tools);
            Assert.False(Global.PatchOnly || Global.InventoryOnly || Global.RemoteControlOnly);
        }
    }
}
