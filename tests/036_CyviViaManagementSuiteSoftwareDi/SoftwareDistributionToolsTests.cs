using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Tests.SoftwareDistributionBusiness;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
using Task = CyviVia.ManagementSuite.SoftwareDistribution.Business.Task;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages;
using TaskPackagePage = CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder.DistributionPackage;
using TaskMethodPage = CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder.DeliveryMethods;

namespace Tests.SoftwareDistributionTools
{
    /// <summary>The console's software distribution tools (036); needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class SoftwareDistributionToolsTests
    {
        /// <summary>A push of the package (none: a new one) owned by the console user, with no targets yet.</summary>
        internal static int NewTask(int owner, Package package = null)
        {
            if (package == null)
            {
                package = new Package(DB.ConnectionString);
                package.Name = Tools.Unique("swd");
                package.Type = TYPES.GENERIC_EXE;
                package.PrimaryFile = typeof(SoftwareDistributionToolsTests).Assembly.Location;
                package.ConsoleUserIdn = owner;
                package.CommitNoValidate();
            }
            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Name = Tools.Unique("push");
            method.Type = DELIVERY_METHODS.PUSH;
            method.ConsoleUserIdn = owner;
            method.Commit();
            SoftwareDistributionTask task = new SoftwareDistributionTask(DB.ConnectionString, owner);
            task.Name = Tools.Unique("task");
            task.Package = package;
            task.DeliveryMethod = method;
            task.Commit();
            return task.Id;
        }

        /// <summary>The task node the scheduled tasks tool has selected.</summary>
        internal static TaskNode SelectedTask(TaskSchedulerForm tool)
        {
            return ConsoleSession.Find<TreeView>(tool).SelectedNode as TaskNode;
        }

        /// <summary>The device with the network card and address a task's target list joins.</summary>
        internal static int OnNetwork(int computer)
        {
            int nic = DB.db.ExecuteInsertP("NetworkSoftware", new[] { "Computer_Idn", "NicAddress" }, computer, "00AA00BB00CC");
            DB.db.ExecuteInsertP("TCP", new[] { "Computer_Idn", "NetworkSoftware_Idn", "Address", "HostName" }, computer, nic, "010.000.000.001", "host" + computer);
            return computer;
        }

        private static int Status(int task)
        {
            return DB.db.ExecuteScalarP("SELECT TASK_STATUS FROM LD_TASK WHERE LD_TASK_IDN = ?", task);
        }

        [Fact]
        public void TheThreeToolsOpenFromTheConsoleByTypeNameWithTheirTrees()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View));
            foreach (string name in new[] { "TaskSchedulerForm", "PackageManagerForm", "DeliveryMethodForm" })
            {
                Form tool = FormMain.GetTool(name, false, true);
                try
                {
                    Assert.Equal(name, tool.GetType().Name);
                    Assert.Equal("CyviVia.ManagementSuite.SoftwareDistribution.WinUI", tool.GetType().Assembly.GetName().Name);
                    TreeView tree = ConsoleSession.Find<TreeView>(tool);
                    Assert.NotEmpty(tree.Nodes);
                    Assert.NotEmpty(tree.Nodes[0].Nodes);
                    // The tree-and-list fills the window below the tool bar; each group is named.
                    Assert.Equal(DockStyle.Fill, ConsoleSession.Find<TreeListControl>(tool).Dock);
                    Assert.All(tree.Nodes[0].Nodes.Cast<TreeNode>(), node => Assert.NotEqual("", node.Text));
                }
                finally
                {
                    tool.Dispose();
                }
            }
        }

        [Fact]
        public void ThePackageToolShowsTheUsersOwnRootAndThePublicRootOfThePublicUser()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View));
            Form tool = FormMain.GetTool("PackageManagerForm", false, true);
            try
            {
                TreeView tree = ConsoleSession.Find<TreeView>(tool);
                Assert.Equal(new[] { "All packages", "My packages", "Public packages" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The public root's owner, console user 1, is the public user of the seeds, not a console user signing in.
                Assert.Equal(1, CyviVia.ManagementSuite.SoftwareDistribution.Data.User.GetUserIdFromName("Public User"));
            }
            finally
            {
                tool.Dispose();
            }
        }

        [Fact]
        public void ATaskGetsTwoDroppedDevicesAsTargetsIsStartedAndCancelled()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            string d1, d2;
            int first = TaskTests.NewComputer(Tools.Unique("PC1"), out d1), second = TaskTests.NewComputer(Tools.Unique("PC2"), out d2);
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", false, true);
            try
            {
                tool.SelectTask(taskId);
                TaskNode node = SelectedTask(tool);
                Assert.Equal(taskId, node.Task.Id);

                node.AddDraggedNodes(null, new TreeListNodeCollection(new Computer(first, "PC1", "Workstation", d1), new Computer(second, "PC2", "Workstation", d2)));
                Assert.Equal(new[] { first, second }, new[] {
                    DB.db.ExecuteScalarP("SELECT MIN(COMPUTER_IDN) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", taskId),
                    DB.db.ExecuteScalarP("SELECT MAX(COMPUTER_IDN) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", taskId) });
                Assert.Equal(2, new Task(taskId, DB.ConnectionString, main.User.ID).AllTargetsCount);

                typeof(TaskNode).GetMethod("HandleStartNow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node, new object[] { null, EventArgs.Empty });
                Assert.Equal((int)STATUS.STATUS_DO_NOW, Status(taskId));

                ConsoleSession.WhenShown("MessageBoxForm", form => form.DialogResult = DialogResult.Yes);
                node.Cancel();
                Assert.Equal((int)STATUS.CANCEL_REQUESTED, Status(taskId));
            }
            finally
            {
                tool.Dispose();
            }
        }

        /// <summary>Selects the items of that text in the list of a root node of the network view.</summary>
        private static TreeListNodeCollection SelectInNetworkView(NetworkView view, string root, params string[] texts)
        {
            view.TreeView.SelectedNode = view.TreeView.Nodes.Cast<TreeListNode>().Single(n => n.Text == root);
            foreach (ListViewItem item in view.ListView.Items)
                item.Selected = texts.Contains(item.Text);
            return view.SelectedNodes;
        }

        /// <summary>
        /// Drags the item (a node of a tool's tree, as the network view's, or an item of its list) to the point
        /// and drops it there: the pointer moved there is read once the drag runs, and the drop comes
        /// as a released button's does, through the view's QueryContinueDrag. The drop reaches the
        /// target as an X message that can come after the drag returns, so it is waited for.
        /// </summary>
        internal static void DragTo(TreeListControl view, Control source, object item, System.Drawing.Point at, Control target)
        {
            bool dropped = false;
            DragEventHandler done = delegate { dropped = true; };
            target.DragDrop += done;
            Cursor.Position = System.Drawing.Point.Empty;
            Application.DoEvents();
            Cursor.Position = at;
            QueryContinueDragEventHandler drop = null;
            drop = delegate(object s, QueryContinueDragEventArgs e) { e.Action = DragAction.Drop; view.QueryContinueDrag -= drop; };
            view.QueryContinueDrag += drop;
            source.GetType().GetMethod("OnItemDrag", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { new ItemDragEventArgs(MouseButtons.Left, item) });
            for (DateTime end = DateTime.Now.AddSeconds(10); !dropped && DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
            target.DragDrop -= done;
            Assert.True(dropped, "dropped");
        }

        [Fact]
        public void TwoDevicesAndAGroupDraggedFromTheNetworkViewAndAQueryPastedOnATaskAreItsTargets()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            string d1, d2, n1 = Tools.Unique("PC1"), n2 = Tools.Unique("PC2"), groupName = Tools.Unique("group"), queryName = Tools.Unique("query");
            int first = TaskTests.NewComputer(n1, out d1), second = TaskTests.NewComputer(n2, out d2);
            int group = DB.db.ExecuteInsertP("CustomGroup", new[] { "Name", "Type", "ConsoleUser_Idn" }, groupName, 0, main.User.ID);
            int query = DB.db.ExecuteInsertP("Query", new[] { "Name", "QueryType", "ConsoleUser_Idn", "Filter" }, queryName, 0, main.User.ID, "");
            main.Show(); // fills the network view; Mono's list has no selected items before its window is made
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", true, true);
            try
            {
                tool.SelectTask(taskId);
                TreeView tasks = ConsoleSession.Find<TreeView>(tool);
                System.Drawing.Rectangle bounds = tasks.SelectedNode.Bounds;
                System.Drawing.Point at = tasks.PointToScreen(new System.Drawing.Point(bounds.X + 2, bounds.Y + bounds.Height / 2));
                // The two devices selected in the network view's list, dragged from the second onto the task:
                // pressed, Mono's list keeps only the pressed item selected.
                SelectInNetworkView(main.NetworkView, "Devices", n1, n2);
                ListView devices = main.NetworkView.ListView;
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(devices, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                foreach (ListViewItem item in devices.Items)
                    item.Selected = item.Text == n2;
                DragTo(main.NetworkView, devices, devices.SelectedItems[0], at, tasks);
                // The group dragged from the tree while Devices stays selected there.
                TreeNode groups = main.NetworkView.TreeView.Nodes.Cast<TreeNode>().Single(n => n.Text == "Device groups");
                DragTo(main.NetworkView, main.NetworkView.TreeView, groups.Nodes.Cast<TreeNode>().Single(n => n.Text == groupName), at, tasks);
                // The query copied there and pasted on the task.
                SelectInNetworkView(main.NetworkView, "Queries", queryName);
                Assert.True(main.NetworkView.ExecuteWinContextMenuItem("MenuItem.Copy"));
                tool.SelectTask(taskId);
                Assert.True(ConsoleSession.Find<TreeListControl>(tool).ExecuteWinContextMenuItem("MenuItem.Paste"));

                Assert.Equal(new[] { first, second }, DB.db.ExecuteDataTableP("SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? ORDER BY COMPUTER_IDN", taskId).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])));
                Assert.Equal(new[] { "1:" + query, "3:" + group }, DB.db.ExecuteDataTableP("SELECT QUERY_TYPE, QUERY_IDN FROM ScheduledQueries WHERE LD_TASK_IDN = ? ORDER BY QUERY_TYPE", taskId).Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1]));
            }
            finally
            {
                tool.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void AFailedTargetSelectedInTheFailedDevicesListIsRetried()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            string d1, d2;
            string name = Tools.Unique("PC2");
            int first = OnNetwork(TaskTests.NewComputer(Tools.Unique("PC1"), out d1)), second = OnNetwork(TaskTests.NewComputer(name, out d2));
            // On screen: Mono's list has no selected items before its window is made.
            main.Show();
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", true, true);
            try
            {
                tool.SelectTask(taskId);
                SelectedTask(tool).AddDraggedNodes(null, new TreeListNodeCollection(new Computer(first, "PC1", "Workstation", d1), new Computer(second, name, "Workstation", d2)));
                DB.db.ExecuteNonQueryP("UPDATE LD_TASK_MACHINE SET MAC_STATUS = ? WHERE LD_TASK_IDN = ?", (int)MACSTATUS.FAILED, taskId);
                tool.SelectTask(taskId);
                TaskNode node = SelectedTask(tool);
                node.Expand();
                ConsoleSession.Find<TreeView>(tool).SelectedNode = node.FailedDevicesGroupNode;
                ListView list = ConsoleSession.Find<ListView>(tool);
                Assert.Equal(2, list.Items.Count);
                foreach (ListViewItem item in list.Items)
                    item.Selected = item.Text == name;
                list.Focus();
                tool.RetrySelectedFailedMachines();
                Assert.Equal((int)STATUS.STATUS_DO_NOW, Status(taskId));
                Assert.Equal(new[] { (int)MACSTATUS.FAILED, (int)MACSTATUS.FAILED_RETRYING }, new[] {
                    DB.db.ExecuteScalarP("SELECT MAC_STATUS FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", taskId, first),
                    DB.db.ExecuteScalarP("SELECT MAC_STATUS FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", taskId, second) });
            }
            finally
            {
                tool.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void ATargetsLogIsReadFromTheDatabaseIntoATextFileForTheViewer()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            string d1, d2;
            int first = OnNetwork(TaskTests.NewComputer(Tools.Unique("PC1"), out d1)), second = OnNetwork(TaskTests.NewComputer(Tools.Unique("PC2"), out d2));
            string text = Tools.Unique("log") + "\r\nexit code 0";
            DateTime start = DateTime.Now.AddSeconds(-1);
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", false, true);
            var seen = new System.Collections.Generic.List<string>();
            try
            {
                tool.SelectTask(taskId);
                SelectedTask(tool).AddDraggedNodes(null, new TreeListNodeCollection(new Computer(first, "PC1", "Workstation", d1), new Computer(second, "PC2", "Workstation", d2)));
                new CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskLog().SaveLog(DB.ConnectionString, taskId, second, text);
                tool.SelectTask(taskId);
                TaskNode node = SelectedTask(tool);
                node.Expand();
                TargetNode target = ((TargetStateGroup)node.AllDevicesGroupNode).TargetNodes.Single(t => t.Target.ObjId == second);
                Assert.NotEqual("", target.Target.LogFile);
                // Mono (6.6 on) opens no file that is not executable by shell execute ("Access denied"), and
                // the handler shows that in its error form after the text file is written.
                using (Answer("ErrorForm", form => form.DialogResult = DialogResult.OK, seen))
                    target.HandleViewLogFile(null, EventArgs.Empty);
            }
            finally
            {
                tool.Dispose();
            }
            Assert.True(seen.Count == 0, string.Join("|", seen));
            var written = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath()).GetFiles("*.tmp.txt").Where(f => f.LastWriteTime >= start && System.IO.File.ReadAllText(f.FullName) == text).ToList();
            Assert.Single(written);
            written.ForEach(f => { f.Delete(); System.IO.File.Delete(f.FullName.Substring(0, f.FullName.Length - 4)); });
        }

        /// <summary>Needs the web host (web/start-web.sh: the CustJobRemote.asmx stand-in).</summary>
        [Fact]
        public void TheStatusWindowOfARunningScriptTaskShowsItsStatusAndCancelsItThroughTheCore()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            // The console's core is the web host's.
            typeof(FormMain).GetField("_currentCore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, "127.0.0.1:18080");
            Task task = CustomScripts.ScheduleInventoryScan(DB.ConnectionString, main.User.ID);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = ? WHERE LD_TASK_IDN = ?", (int)STATUS.WORKING, task.Id);
            var seen = new System.Collections.Generic.List<string>();
            using (TaskStatusForm form = new TaskStatusForm(task.Id))
            {
                form.Show();
                Assert.Equal(new Task(task.Id, DB.ConnectionString, main.User.ID).Status, form.Controls.Find("TaskStatus", true)[0].Text);
                Button cancel = (Button)form.Controls.Find("CancelTask", true)[0];
                Assert.True(cancel.Enabled);
                foreach (Control button in new[] { cancel, form.Controls.Find("AbortTask", true)[0] })
                    Assert.True(button.Parent.ClientRectangle.Contains(button.Bounds), button.Name + " is drawn");
                using (Answer("MessageBoxForm", box => box.DialogResult = DialogResult.Yes, seen))
                    cancel.PerformClick();
            }
            Assert.Empty(seen);
            Assert.Equal((int)STATUS.CANCEL_REQUESTED, Status(task.Id));
        }

        [Fact]
        public void TheStatusWindowShowsATaskThatFinishesWhileItIsOpenAsFinishedAtItsNextTick()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            Task task = CustomScripts.ScheduleInventoryScan(DB.ConnectionString, main.User.ID);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = ? WHERE LD_TASK_IDN = ?", (int)STATUS.WORKING, task.Id);
            using (TaskStatusForm form = new TaskStatusForm(task.Id))
            {
                form.Show();
                Button cancel = (Button)form.Controls.Find("CancelTask", true)[0];
                Assert.True(cancel.Enabled);
                DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = ? WHERE LD_TASK_IDN = ?", (int)STATUS.DONE, task.Id);
                typeof(TaskStatusForm).GetMethod("refreshTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal(new Task(task.Id, DB.ConnectionString, main.User.ID).Status, form.Controls.Find("TaskStatus", true)[0].Text);
                Assert.False(cancel.Enabled);
            }
        }

        [Fact]
        public void AUserWithOnlyTheScriptsDeployRightMayScheduleScripts()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ManageScripts, CannedRights.View, CannedRights.Deploy));
            Assert.True(RightsHelper.CanDeployManagedScripts());
            Assert.False(RightsHelper.CanDeployCustomDataForm());
        }

        /// <summary>Answers the first dialog of that name, and closes (and names in seen) any other that stays open.</summary>
        internal static Timer Answer(string formName, Action<Form> action, System.Collections.Generic.List<string> seen)
        {
            ConsoleSession.WhenShown(formName, action);
            Timer guard = new Timer { Interval = 3000 };
            guard.Tick += delegate
            {
                foreach (Form form in new System.Collections.Generic.List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    if (form.Modal && form.Name != formName && form.GetType().Name != formName)
                    {
                        FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(form.GetType().Name + " " + form.Text + ": " + (message != null ? message.GetValue(form) : string.Join(" ", Array.ConvertAll(form.Controls.Find("errorTextBox", true), c => c.Text))));
                        form.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            guard.Start();
            return guard;
        }

        [Fact]
        public void ANewPushDeliveryMethodIsSavedFromItsPropertySheetUnderTheNameGiven()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            string name = Tools.Unique("method");
            // As the tool's New menu opens it (DeliveryMethodForm.EditDeliveryMethod), with the page list from this folder.
            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Type = DELIVERY_METHODS.PUSH;
            method.ConsoleUserIdn = main.User.ID;
            method.SetDefaultName();
            DeliveryMethodManager manager = new DeliveryMethodManager(method);
            var seen = new System.Collections.Generic.List<string>();
            using (ldPropertySheetDialog sheet = new ldPropertySheetDialog())
            {
                manager.Dialog = sheet;
                sheet.panelManager = manager;
                sheet.LoadXMLFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution", DeliveryMethodTypes.DeliveryMethodXMLFile(manager.Type)));
                using (Answer("ldPropertySheetDialog", dialog =>
                {
                    Control title = dialog.Controls.Find("titlePanel", true)[0];
                    Assert.IsType<SheetTitleControl>(title.GetChildAtPoint(new System.Drawing.Point(title.Width / 2, title.Height / 2)));
                    Button ok = (Button)dialog.Controls.Find("okButton", true)[0];
                    // An empty name is refused and the sheet stays open.
                    ConsoleSession.Find<SheetTitleControl>(dialog).TextBox = "";
                    ConsoleSession.WhenShown("MessageBoxForm", box => box.DialogResult = DialogResult.OK);
                    ok.PerformClick();
                    Assert.True(dialog.Visible);
                    // The reason's icon stands beside the name box, whole, inside the sheet.
                    SheetTitleControl titleControl = ConsoleSession.Find<SheetTitleControl>(dialog);
                    Control icon = titleControl.Controls.Cast<Control>().Single(c => c.Visible && c.Left >= ConsoleSession.Find<TextBox>(titleControl).Right);
                    Assert.True(titleControl.ClientRectangle.Contains(icon.Bounds), icon.Bounds.ToString());
                    ConsoleSession.Find<SheetTitleControl>(dialog).TextBox = name;
                    ((RadioButton)Page<Multicast>(sheet).Controls.Find("useNothingRadioButton", true)[0]).Checked = true;
                    ok.PerformClick();
                }, seen))
                    Assert.Equal(DialogResult.OK, sheet.ShowDialog());
                Assert.Contains(typeof(Description).FullName, sheet.Panels.Keys.Cast<string>());
            }
            Assert.Empty(seen);
            int id = DB.db.ExecuteScalarP("SELECT DeliveryMethod_Idn FROM DeliveryMethod WHERE Name = ? AND ConsoleUser_Idn = ?", name, main.User.ID);
            Assert.False(new DeliveryMethod(DB.ConnectionString, id).UseMulticast);
        }

        [Fact]
        public void TheTaskListNamesThePushMethodsType()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View));
            int taskId = NewTask(main.User.ID);
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", false, true);
            try
            {
                tool.SelectTask(taskId);
                TaskNode node = SelectedTask(tool);
                ConsoleSession.Find<TreeView>(tool).SelectedNode = node.Parent;
                ListView list = ConsoleSession.Find<ListView>(tool);
                int column = list.Columns.Cast<ColumnHeader>().ToList().FindIndex(c => c.Text == L10n.GetString("ColumnHeader.DeliveryMethodType"));
                Assert.Equal("Push", list.Items.Cast<ListViewItem>().Single(i => i.Text == node.Text).SubItems[column].Text);
            }
            finally
            {
                tool.Dispose();
            }
        }

        /// <summary>
        /// A new MSI package of that file, as the tool's New menu opens it (PackageManagerForm.NewPackage), with the page
        /// list from this folder; onPages works the shown sheet before OK is pressed. Dialogs left open go to seen.
        /// </summary>
        internal static PackagePanelManager SaveMsiPackage(int owner, string msi, string name, System.Collections.Generic.List<string> seen, Action<ldPropertySheetDialog> onPages)
        {
            PackagePanelManager manager = new PackagePanelManager(DB.ConnectionString);
            manager.Type = TYPES.MSI;
            manager.Name = manager.DefaultName;
            manager.Description = "Probe app";
            manager.ConsoleUserIdn = owner;
            manager.PrimaryFile = msi;
            return SavePackage(manager, name, seen, onPages);
        }

        /// <summary>The package's sheet (a new or a stored package), worked by onPages and saved under that name with OK.</summary>
        internal static PackagePanelManager SavePackage(PackagePanelManager manager, string name, System.Collections.Generic.List<string> seen, Action<ldPropertySheetDialog> onPages)
        {
            using (ldPropertySheetDialog sheet = new ldPropertySheetDialog())
            {
                manager.Dialog = sheet;
                sheet.panelManager = manager;
                sheet.LoadXMLFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution", PackageTypes.PackageTypeXMLFile(manager.Type)));
                using (Answer("ldPropertySheetDialog", dialog =>
                {
                    ConsoleSession.Find<SheetTitleControl>(dialog).TextBox = name;
                    onPages(sheet);
                    ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                }, seen))
                    sheet.ShowDialog();
            }
            return manager;
        }

        internal static T Page<T>(ldPropertySheetDialog sheet) where T : PanelObject
        {
            T page = (T)sheet.Panels[typeof(T).FullName];
            sheet.SelectPanel(page);
            return page;
        }

        [Fact]
        public void AReturnCodeTemplateIsAddedInTheTemplateManager()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            string name = Tools.Unique("template");
            var seen = new System.Collections.Generic.List<string>();
            ConsoleSession.WhenShown("NewReturnCodeMappingTemplate", form =>
            {
                form.Controls.Find("textBoxTemplateName", true)[0].Text = name;
                ((Button)form.Controls.Find("buttonOk", true)[0]).PerformClick();
                ConsoleSession.WhenShown("PackageReturnCodeMapping", mapping => ((Button)mapping.Controls.Find("buttonOK", true)[0]).PerformClick());
            });
            using (Form manager = ReturnCodeMappingTemplateManager.GetInstance())
            using (Answer("ReturnCodeMappingTemplateManager", form =>
            {
                ((Button)form.Controls.Find("buttonAdd", true)[0]).PerformClick();
                ((Button)form.Controls.Find("buttonSave", true)[0]).PerformClick();
            }, seen))
                manager.ShowDialog();
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM ReturnCodeTemplate WHERE Name = ?", name));
        }

        [Fact]
        public void TheTemplateManagerListsEachStoredTemplateOnceWhenOpenedAndAfterItsFilterReloadsIt()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            string[] names = { Tools.Unique("template"), Tools.Unique("template") };
            foreach (string name in names)
            {
                ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
                template.Name = name;
                template.Type = TYPES.MSI;
                template.Save();
            }
            using (Form manager = ReturnCodeMappingTemplateManager.GetInstance())
            {
                ListView list = (ListView)manager.Controls.Find("listViewTemplates", true)[0];
                ComboBox filter = (ComboBox)manager.Controls.Find("comboBoxFilter", true)[0];
                Action once = () =>
                {
                    int[] rows = list.Items.Cast<ListViewItem>().Select(i => ((ReturnCodeTemplateItem)i.Tag).ID).ToArray();
                    Assert.Equal(rows.Distinct(), rows);
                    Assert.All(names, name => Assert.Single(list.Items.Cast<ListViewItem>(), i => ((ReturnCodeTemplateItem)i.Tag).Name == name));
                };
                once();
                filter.SelectedIndex = 1;
                filter.SelectedIndex = 0;
                once();
            }
        }

        [Fact]
        public void ADistributionTaskIsMadeOnItsSheetWithAPackageOfTheOwnersFolderAndAPushMethod()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            SoftwareDistributionTask made = new SoftwareDistributionTask(NewTask(main.User.ID), DB.ConnectionString, main.User.ID);
            // The package tool makes the owner's package folder, where the package is put.
            FormMain.GetTool("PackageManagerForm", false, true).Dispose();
            made.Package.AddToGroup(CyviVia.ManagementSuite.SoftwareDistribution.Business.CustomGroup.GetMyPackagesGroupId(DB.ConnectionString, main.User.ID));
            string name = Tools.Unique("task");
            var seen = new System.Collections.Generic.List<string>();
            // As the group's New software distribution task opens it (TaskSchedulerForm.CreateNewSWDTask).
            SoftwareDistributionTask task = new SoftwareDistributionTask(DB.ConnectionString, main.User.ID);
            ScheduledTaskPanelManager manager = Sheet(new TaskNode(new TaskSummary(name, main.User.ID), task));
            using (Answer("ldPropertySheetDialog", form =>
            {
                ldPropertySheetDialog dialog = (ldPropertySheetDialog)form;
                TaskPackagePage packages = Page<TaskPackagePage>(dialog);
                TreeNode node = Flatten(((TreeView)packages.Controls.Find("availablePackagesView", true)[0]).Nodes).Single(n => n.Text == made.Package.Name);
                typeof(TaskPackagePage).GetMethod("availablePackagesView_NodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(packages, new object[] { null, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
                TaskMethodPage methods = Page<TaskMethodPage>(dialog);
                ((ComboBox)methods.Controls.Find("typeDropDown", true)[0]).SelectedItem = DeliveryMethodTypes.MethodTypeName(DELIVERY_METHODS.PUSH);
                ComboBox method = (ComboBox)methods.Controls.Find("comboBoxDeliveryMethod", true)[0];
                method.SelectedItem = method.Items.OfType<DeliveryMethod>().Single(m => m.Name == made.DeliveryMethod.Name);
                ConsoleSession.Find<SheetTitleControl>(dialog).TextBox = name;
                ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
            }, seen))
                manager.ShowDialog();
            Assert.True(seen.Count == 0, string.Join("|", seen));
            System.Data.DataRow row = DB.db.ExecuteRowP("SELECT PACKAGE_IDN, DELIVERYMETHOD_IDN FROM LD_TASK WHERE TASK_NAME = ?", name);
            Assert.Equal(new[] { made.Package.Id, made.DeliveryMethod.Id }, new[] { Convert.ToInt32(row[0]), Convert.ToInt32(row[1]) });
        }

        /// <summary>
        /// The sheet of the node's task, as the node's Properties opens it, with the page list from this folder (the sheet
        /// names it under the host's startup folder).
        /// </summary>
        internal static ScheduledTaskPanelManager Sheet(TaskNode node)
        {
            string up = string.Concat(Enumerable.Repeat("../", Application.StartupPath.Split('/').Length + 1));
            return new ScheduledTaskPanelManager(node,
                up + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution", node.Task.XmlFileName).TrimStart('/'), DB.ConnectionString);
        }

        internal static T Find<T>(Control page, string name) where T : Control
        {
            return (T)page.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Names each control laid out on the page (the named ones, not the inner parts of a control) that is shown and lies
        /// outside its parent, has no size or overlaps another shown beside it, and each error icon shown (Mono's
        /// ErrorProvider adds it beside its control) that is not whole in the parent or overlaps a control (read while the page is shown).
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<string> Misplaced(Control parent)
        {
            Control[] shown = parent.Controls.Cast<Control>().Where(c => c.Visible && c.Name != "").ToArray();
            foreach (Control icon in parent.Controls.Cast<Control>().Where(c => c.Visible && c.GetType().Name == "ErrorWindow"))
                if (!parent.ClientRectangle.Contains(icon.Bounds) || shown.Any(o => o.Bounds.IntersectsWith(icon.Bounds)))
                    yield return parent.Name + " error icon " + icon.Bounds;
            foreach (Control c in shown)
            {
                if (c.Width == 0 || c.Height == 0 || !parent.ClientRectangle.Contains(c.Bounds))
                    yield return parent.Name + "." + c.Name + " " + c.Bounds;
                foreach (Control o in shown.Where(o => o != c && o.Bounds.IntersectsWith(c.Bounds)))
                    yield return c.Name + " overlaps " + o.Name;
                // Rows lower than a line of the list's font: Mono's drop-down leaves them blank, its list box cuts them.
                int row = (c as ComboBox)?.ItemHeight ?? (c as ListBox)?.ItemHeight ?? int.MaxValue;
                if (row < TextRenderer.MeasureText("Ag", c.Font).Height)
                    yield return c.Name + " rows " + row + " px";
                foreach (string inner in Misplaced(c))
                    yield return inner;
            }
        }

        internal static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        [Fact]
        public void AnMsiPackageIsSavedFromItsPropertySheetWithTheProductCodeOfItsFile()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            string productCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string msi = Tools.BuildMsi(Tools.NewFolder(), productCode.Trim('{', '}'));
            string name = Tools.Unique("msi");
            var seen = new System.Collections.Generic.List<string>();
            System.Collections.ICollection pages = null;
            PackagePanelManager manager = SaveMsiPackage(main.User.ID, msi, name, seen, sheet => pages = sheet.Panels.Keys);
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.True(manager.Committed);
            Assert.Contains(typeof(PackageInformation).FullName, pages.Cast<string>());
            Assert.Contains(typeof(Prerequisites).FullName, pages.Cast<string>());
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal(new[] { name, msi, productCode }, new[] { stored.Name, stored.PrimaryFile, stored.Guid });
        }

        [Fact]
        public void AnMsiPackagesExternalCabinetIsAutoDetectedOnItsSheetAndSavedAsAnAdditionalFile()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            string folder = Tools.NewFolder();
            string msi = Tools.BuildMsi(folder, Guid.NewGuid().ToString().ToUpper());
            var seen = new System.Collections.Generic.List<string>();
            PackagePanelManager manager = SaveMsiPackage(main.User.ID, msi, Tools.Unique("msi"), seen, sheet =>
            {
                Page<AdditionalFiles>(sheet);
                ((Button)sheet.Controls.Find("autoDetectButton", true)[0]).PerformClick();
                ListView files = (ListView)sheet.Controls.Find("additionalFilesListView", true)[0];
                Control ok = sheet.Controls.Find("okButton", true)[0];
                for (DateTime end = DateTime.Now.AddSeconds(30); (files.Items.Count == 0 || !ok.Enabled) && DateTime.Now < end; System.Threading.Thread.Sleep(50))
                    Application.DoEvents();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { System.IO.Path.Combine(folder, "data1.cab") }, new Package(DB.ConnectionString, manager.Id).AdditionalFiles);
        }

        [Fact]
        public void AReturnCodeTemplateAssignedOnAnMsiPackagesSheetIsSavedWithItAndMapsItsResults()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
            template.Name = Tools.Unique("template");
            template.Type = TYPES.MSI;
            template.ReturnCodeMappings = new System.Collections.Generic.List<ReturnCodeMappingItem>
            {
                ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = "0,3010", MapToCode = (int)MACSTATUS.DONE, EnuDescription = "Installed" }),
                ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = "1618", MapToCode = (int)MACSTATUS.FAILED, EnuDescription = "Another install running" }),
            };
            template.DefaultAction = MACSTATUS.FAILED;
            template.Save();
            string msi = Tools.BuildMsi(Tools.NewFolder(), Guid.NewGuid().ToString().ToUpper());
            var seen = new System.Collections.Generic.List<string>();
            PackagePanelManager manager = SaveMsiPackage(main.User.ID, msi, Tools.Unique("msi"), seen, sheet =>
            {
                ListView list = (ListView)Page<AssignReturnCode>(sheet).Controls.Find("listViewTemplates", true)[0];
                foreach (ListViewItem item in list.Items)
                    item.Selected = ((ReturnCodeTemplateItem)item.Tag).ID == template.ID;
                ((Button)sheet.Controls.Find("buttonAssign", true)[0]).PerformClick();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal(template.ID, stored.PackageReturnCodeTemplateId);
            Assert.Equal(new[] { "0,3010", "1618" }, new[] { stored.GetRetrunCodeMappingString(true), stored.GetRetrunCodeMappingString(false) });
        }

        /// <summary>Picks the file in the next file dialog that opens (Mono's), as typed into its file name box.</summary>
        static void ChooseFile(string file)
        {
            ConsoleSession.WhenShown("DialogForm", dialog =>
            {
                ComboBox name = dialog.Controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = file;
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void AReturnCodeTemplateExportedAndImportedAsTheTemplateManagerDoesIsAddedAsACopyUnderANameOfItsOwn()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
            template.Name = Tools.Unique("template");
            template.Type = TYPES.MSI;
            template.ReturnCodeMappings = new System.Collections.Generic.List<ReturnCodeMappingItem>
                { ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = "0", MapToCode = (int)MACSTATUS.DONE, EnuDescription = "Installed" }) };
            template.DefaultAction = MACSTATUS.FAILED;
            template.Save();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), template.Name + ".xml");
            // The manager's Export and Import buttons: the selected template in a container, then the file read back.
            ExportableContainer exported = new ExportableContainer();
            exported.Items.Add(ReturnCodeTemplateItem.GetInstance(template.Name).getEReturnCodeTemplate(template.ID));
            ChooseFile(file);
            Assert.True(ImportExportForm.Export(main, exported));
            ChooseFile(file);
            Assert.True(ImportExportForm.Import(main, null));
            System.IO.File.Delete(file);

            Assert.Equal(template.Name, DB.db.ExecuteRowP("SELECT Name FROM ReturnCodeTemplate WHERE ReturnCodeTemplate_Idn = ?", template.ID)[0]);
            var copy = DB.db.ExecuteRowP("SELECT ReturnCodeTemplate_Idn, Guid FROM ReturnCodeTemplate WHERE Name = ?", template.Name + " (2)");
            Assert.NotEqual(template.ID, Convert.ToInt32(copy[0]));
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM ReturnCodeTemplate WHERE Guid = ?", copy[1]));
            Assert.Equal(new[] { "0" }, ReturnCodeTemplateItem.GetInstance(Convert.ToInt32(copy[0])).ReturnCodeMappings.Select(m => m.ReturnCode));
        }

        [Fact]
        public void TheMappingEditorLoadsARowChangedWithSetWhenTheRowIsSelectedAgain()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
            template.Name = Tools.Unique("template");
            template.Type = TYPES.MSI;
            template.ReturnCodeMappings = new[] { "10", "20" }.Select(code =>
                ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = code, MapToCode = (int)MACSTATUS.DONE, EnuDescription = "Code " + code })).ToList();
            using (Form editor = PackageReturnCodeMapping.GetInstance(template, false))
            {
                editor.Show();
                ListView list = (ListView)editor.Controls.Find("listViewReturnCodeMappings", true)[0];
                Func<string, Control> find = name => editor.Controls.Find(name, true)[0];
                list.Items[0].Selected = true;
                find("textBoxSingle").Text = "15";
                find("textBoxMessage").Text = "Code 15";
                ((Button)find("buttonSet")).PerformClick();
                Assert.Equal("15", list.Items[0].Text);
                list.Items[0].Selected = true;
                Assert.Equal(new[] { "15", "Code 15" }, new[] { "textBoxSingle", "textBoxMessage" }.Select(name => find(name).Text));
            }
        }
    }
}
