using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.SWD.Package.Business;
using Tests.SoftwareDistributionBusiness;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;

namespace Tests.SoftwareDistributionTools
{
    /// <summary>The script tool's scripts scheduled on the scheduled tasks tool, a package's delete question and a package group's Add packages; needs the database and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class ScriptAndDeleteTests
    {
        /// <summary>The tool's tool bar button of that field, clicked.</summary>
        private static ToolBarButton Click(Form tool, string field)
        {
            ToolBarButton button = (ToolBarButton)tool.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            Assert.True(button.Enabled, field);
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button.Parent, new object[] { new ToolBarButtonClickEventArgs(button) });
            return button;
        }

        /// <summary>A stored executable package of the console user's.</summary>
        private static Package NewPackage(int owner)
        {
            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("swd");
            package.Type = TYPES.GENERIC_EXE;
            package.PrimaryFile = typeof(ScriptAndDeleteTests).Assembly.Location;
            package.ConsoleUserIdn = owner;
            package.CommitNoValidate();
            return package;
        }

        [Fact]
        public void ACustomScriptOfTheScriptToolOpenedBySchedulingAScriptIsDraggedOntoMyTasksAndBecomesATask()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy),
                UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.Deploy));
            // A script as the custom script wizard writes it, in the Scripts folder of the setup path.
            string name = Tools.Unique("script");
            string file = Path.Combine(DB.SetupPath, "Scripts", name + ".ini");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "[MACHINES_WIN]\r\nREMEXEC0=cmd /c echo probe\r\n");
            main.Show();
            TaskSchedulerForm tasks = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", true, true);
            ToolForm scripts = null;
            try
            {
                Click(tasks, "scheduleScriptBtn");
                scripts = FormMain.GetTool("ScriptForm", false, false);
                Assert.IsType<ScriptForm>(scripts);
                scripts.Top = tasks.Bottom;
                TreeListControl scriptList = ConsoleSession.Find<TreeListControl>(scripts);
                ListViewItem item = scriptList.ListView.Items.Cast<ListViewItem>().Single(i => i.Text == name);
                item.Selected = true;
                TreeView taskTree = ConsoleSession.Find<TreeView>(tasks);
                TreeNode myTasks = taskTree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "My tasks");
                System.Drawing.Point at = taskTree.PointToScreen(new System.Drawing.Point(myTasks.Bounds.X + 2, myTasks.Bounds.Y + myTasks.Bounds.Height / 2));
                SoftwareDistributionToolsTests.DragTo(scriptList, scriptList.ListView, item, at, taskTree);

                // The task of the script's name runs the script (its configuration of that name), owned by the user.
                System.Data.DataRow task = DB.db.ExecuteDataTableP("SELECT t.CONSOLEUSER_IDN, c.CFG_NAME FROM LD_TASK t JOIN LD_TASK_CONFIG c ON c.LD_TASK_CONFIG_IDN = t.LD_TASK_CONFIG_IDN WHERE t.TASK_NAME = ?", name).Rows.Cast<System.Data.DataRow>().Single();
                Assert.Equal(main.User.ID, Convert.ToInt32(task[0]));
                Assert.Equal(name, Convert.ToString(task[1]));
                Assert.Equal(name, SoftwareDistributionToolsTests.SelectedTask(tasks).Text);
            }
            finally
            {
                if (scripts != null)
                    scripts.Dispose();
                tasks.Dispose();
                main.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void APackageDeletedFromThePackageToolIsAskedForByNameAndGoneAfterYes()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            Package package = NewPackage(main.User.ID);
            main.Show();
            PackageManagerForm tool = (PackageManagerForm)FormMain.GetTool("PackageManagerForm", true, true);
            try
            {
                // The package joins My packages as the tool's New package makes it there.
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                PackageGroup myPackages = control.TreeView.Nodes[0].Nodes.OfType<PackageGroup>().Single(n => n.Text == "My packages");
                myPackages.NewMember(new PackageNode(PackageSummary.GetInstance(package)));
                myPackages.Refresh();
                control.TreeView.SelectedNode = myPackages;
                control.ListView.Items.Cast<ListViewItem>().Single(i => i.Text == package.Name).Selected = true;
                string asked = null;
                ConsoleSession.WhenShown("MessageBoxForm", box =>
                {
                    asked = ConsoleSession.MessageText(box);
                    box.DialogResult = DialogResult.Yes;
                });
                Click(tool, "deleteButton");

                Assert.Equal("Delete " + package.Name + "?", asked);
                Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM Package WHERE Package_Idn = ?", package.Id));
                Assert.DoesNotContain(package.Name, control.ListView.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
            finally
            {
                tool.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void PackagesAddedToAGroupWithAddPackagesAreListedThereAndNoLongerInTheGroupTheyLeft()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            Package[] packages = { NewPackage(main.User.ID), NewPackage(main.User.ID) };
            main.Show();
            PackageManagerForm tool = (PackageManagerForm)FormMain.GetTool("PackageManagerForm", true, true);
            PackageGroup group = null;
            try
            {
                // Both packages listed in My packages, then a new group of it picks them with its Add packages...
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                PackageGroup myPackages = control.TreeView.Nodes[0].Nodes.OfType<PackageGroup>().Single(n => n.Text == "My packages");
                foreach (Package package in packages)
                    myPackages.NewMember(new PackageNode(PackageSummary.GetInstance(package)));
                myPackages.Refresh();
                control.TreeView.SelectedNode = myPackages;
                group = (PackageGroup)myPackages.NewGroup(Tools.Unique("group"));
                control.TreeView.SelectedNode = group;
                string[] names = packages.Select(p => p.Name).OrderBy(n => n).ToArray();
                ConsoleSession.WhenShown("AddMemberForm", picker =>
                {
                    foreach (ListViewItem item in ConsoleSession.Find<WinConsoleListView>(picker).Items)
                        item.Selected = names.Contains(item.Text);
                    picker.DialogResult = DialogResult.OK;
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(group), null).Execute("MenuItem.AddPackageToGroup"));

                Assert.Equal(names, control.ListView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n));
                control.TreeView.SelectedNode = myPackages;
                Assert.Empty(control.ListView.Items.Cast<ListViewItem>().Select(i => i.Text).Intersect(names));
            }
            finally
            {
                tool.Dispose();
                main.Close();
                if (group != null)
                    group.ECustomGroup.Delete();
                foreach (Package package in packages)
                    package.Delete();
            }
        }
    }
}
