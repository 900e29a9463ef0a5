using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.FileReplUI;
using CyviVia.ManagementSuite.FileReplUI.PreferredServers;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.ShutdownReboot;
using Tests.SelmelinCommandWS;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.FileReplUI
{
    /// <summary>The console's content replication tool on rows of its own. Needs the database and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class FileReplToolTests
    {
        private readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        private int _replicator, _server, _source, _job;

        private void Rows()
        {
            _replicator = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "Type" }, new object[] { "rep-" + _tag, "rep-" + _tag, "Server" });
            DB.db.ExecuteInsertP("OS", new[] { "Computer_Idn", "Name" }, new object[] { _replicator, "Microsoft Windows Server 2008" });
            DB.db.ExecuteInsertP("TCPIP", new[] { "Computer_Idn", "Address" }, new object[] { _replicator, "127.0.0.1" });
            // A computer is a replicator once it holds a replication behavior.
            ReplicationBehavior.LoadOrCreate(_replicator).Save(_replicator);
            _server = DB.db.ExecuteInsertP("PreferredServer", new[] { "ServerName", "Description", "Replicator_Idn", "Guid" }, new object[] { "ps-" + _tag, "probe", _replicator, "ps-" + _tag });
            _source = DB.db.ExecuteInsertP("FileReplSourcePath", new[] { "Name", "SourcePath", "Guid" }, new object[] { "src-" + _tag, @"\\vm\ldlogon\src-" + _tag, "src-" + _tag });
            _job = DB.db.ExecuteInsertP("FileReplJob", new[] { "FileReplSourcePath_Idn", "PreferredServer_Idn", "CurrentCode", "Paused", "JobLog" }, new object[] { _source, _server, 3, 0, "copying " + _tag });
        }

        private static TreeListNode Child(TreeListControl control, string text)
        {
            TreeNodeCollection nodes = control.TreeView.Nodes[0].Nodes;
            TreeListNode found = nodes.Cast<TreeNode>().OfType<TreeListNode>().FirstOrDefault(n => n.Text == text);
            Assert.True(found != null, text + " not in " + string.Join(", ", nodes.Cast<TreeNode>().Select(n => n.Text)));
            return found;
        }

        /// <summary>The named control of a form or page.</summary>
        private static T Named<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Shows each page of a property sheet in turn: every control it shows lies within the page.</summary>
        private static void AssertPagesFit(ldPropertySheetDialog sheet)
        {
            foreach (CyviVia.ManagementSuite.PanelObjectInterface.PanelObject page in sheet.Panels.Values)
            {
                sheet.SelectPanel(page);
                Application.DoEvents();
                System.Drawing.Rectangle area = page.RectangleToScreen(page.ClientRectangle);
                foreach (Control shown in All(page).Where(c => c.Visible))
                    Assert.True(area.Contains(shown.Parent.RectangleToScreen(shown.Bounds)), page.GetType().Name + "." + shown.Name + " lies outside its page");
            }
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Answers the next message box with the given button.</summary>
        private static Timer Answer(DialogResult answer)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    form.DialogResult = answer;
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void TheToolBrowsesServersReplicatorsAndJobsAndPausesResumesCancelsAndReplicatesNow()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            Timer yes = Answer(DialogResult.Yes);
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                Assert.NotNull(tool);
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                TreeListNode root = (TreeListNode)control.TreeView.Nodes[0];
                Assert.Equal(new[] { "Target paths", "Source paths", "Replicators", "All jobs", "Past jobs" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

                // Preferred servers, sources and replicators list their rows.
                TreeListNode servers = Child(control, "Target paths");
                control.TreeView.SelectedNode = servers;
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == "ps-" + _tag);
                control.TreeView.SelectedNode = Child(control, "Source paths");
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == "src-" + _tag);
                control.TreeView.SelectedNode = Child(control, "Replicators");
                ListViewItem replicator = list.Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == "rep-" + _tag);
                Assert.True(replicator != null, string.Join("|", list.Items.Cast<ListViewItem>().Select(i => i.Text)));
                Assert.Contains("127.0.0.1", replicator.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                // The job is listed under all jobs; pause, resume and cancel act on them.
                TreeListNode jobs = Child(control, "All jobs");
                control.TreeView.SelectedNode = jobs;
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == @"\\vm\ldlogon\src-" + _tag);
                foreach (var step in new[] { Tuple.Create("Pause Job", 1), Tuple.Create("Resume Job", 0), Tuple.Create("Cancel Job", 2) })
                {
                    WinConsoleContextMenu menu = WinConsoleContextMenu.Create(new TreeListNodeCollection(jobs), null);
                    Assert.True(menu.Execute("@" + step.Item1));
                    Assert.Equal(step.Item2, DB.db.ExecuteScalarP("SELECT Paused FROM FileReplJob WHERE FileReplJob_Idn = ?", _job));
                }

                // Replicate now sends the replicator its command.
                control.TreeView.SelectedNode = Child(control, "Replicators");
                TreeListNode replicatorNode = (TreeListNode)((WinConsoleListViewItem)replicator).TreeNode;
                WinConsoleContextMenu replicatorMenu = WinConsoleContextMenu.Create(new TreeListNodeCollection(replicatorNode), null);
                Assert.True(replicatorMenu.Execute("@Replicate Now"));
                Assert.Equal("rep-" + _tag + " Replicate /replicate /replicationbehavior=default", ShutdownRebootForm.LastCommand);
                tool.Close();
            }
            finally
            {
                yes.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void ReplicateNowOnAJobSelectedWithAFolderSendsTheJobsReplicatorItsCommand()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            Timer ok = Answer(DialogResult.OK);
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                control.TreeView.SelectedNode = Child(control, "All jobs");
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                TreeListNode job = ((WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == @"\\vm\ldlogon\src-" + _tag)).TreeNode;
                // The selection holds the job and a folder that is no job.
                WinConsoleContextMenu menu = WinConsoleContextMenu.Create(new TreeListNodeCollection(job, Child(control, "Past jobs")), null);
                Assert.True(menu.Execute("@Replicate Now"));
                Assert.Equal("rep-" + _tag + " AgentControl /replicate /replicationbehavior=default /sources=\"" + _source + "\" /targets=\"" + _server + "\"", ShutdownRebootForm.LastCommand);
                tool.Close();
            }
            finally
            {
                ok.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void RunUntilFinishStaysChosenWhenTheMaintenanceWindowSwitchesBetweenSelectedAndAllServers()
        {
            SinglePolicyEntryScheduleNode node = new SinglePolicyEntryScheduleNode(new LocalSchedulerMaintenanceSettings(),
                () => new System.Collections.Generic.List<IndividualPreferredServerNode>(), "Schedule_1");
            using (MaintenanceWindow window = new MaintenanceWindow(node))
            {
                window.Show();
                Named<NumericUpDown>(window, "numericUpDownTimeFrame").Value = 2;
                Named<RadioButton>(window, "radioButtonRunUntilFinish").Checked = true;
                Named<RadioButton>(window, "radioButtonSelectedServers").Checked = true;
                Named<RadioButton>(window, "radioButtonAllServers").Checked = true;
                Assert.True(Named<RadioButton>(window, "radioButtonRunUntilFinish").Checked);
                Assert.False(Named<RadioButton>(window, "radioButtonEndAfter").Checked);
            }
        }

            [Fact]
        public void AReplicateTaskForAPreferredServerRunsTheScannerWithItsTargetsOnItsReplicator()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                control.TreeView.SelectedNode = Child(control, "Target paths");
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                TreeListNode server = ((WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == "ps-" + _tag)).TreeNode;

                using (Form form = new CyviVia.ManagementSuite.FileReplUI.ReplicateForm(new TreeListNodeCollection(server)))
                {
                    form.Show();
                    form.Controls.Find("TaskName", true)[0].Text = "replicate " + _tag;
                    ((CheckBox)form.Controls.Find("checkBoxPreferredServers", true)[0]).Checked = true;
                    ((CheckBox)form.Controls.Find("checkBoxAddReplicators", true)[0]).Checked = true;
                    ((CheckBox)form.Controls.Find("checkBoxScheduledJob", true)[0]).Checked = true;
                    ((Button)form.Controls.Find("buttonOk", true)[0]).PerformClick();
                }

                System.Data.DataRow task = DB.db.ExecuteDataTableP("SELECT T.LD_TASK_IDN, C.CFG_NAME FROM LD_TASK T, LD_TASK_CONFIG C WHERE T.LD_TASK_CONFIG_IDN = C.LD_TASK_CONFIG_IDN AND T.TASK_NAME = ?", "replicate " + _tag).Rows[0];
                Assert.Equal(_replicator, DB.db.ExecuteScalarP("SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", task[0]));
                string script = System.IO.File.ReadAllText(System.IO.Path.Combine(EScript.GetScriptDirectory(DB.db.CoreName), task[1] + ".ini"));
                Assert.Contains("vulscan.exe<qt/> /replicate /replicationbehavior=default /targets=\"" + _server + "\"", script);
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        [Fact]
        public void TheReplicatorSheetListsItsServersAndSavesItsSettingsAndAMaintenanceWindowAsItsScheduleAndDeletesIt()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                control.TreeView.SelectedNode = Child(control, "Replicators");
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                WinConsoleListViewItem replicator = (WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == "rep-" + _tag);
                string[] targets = null, windowServers = null, misplaced = null;
                ConsoleSession.WhenShown("ReplicatorForm", form =>
                {
                    ldPropertySheetDialog sheet = (ldPropertySheetDialog)form;
                    targets = ConsoleSession.Find<WinConsoleListView>((Control)sheet.Panels[typeof(PoliciesEntry_Targets).FullName]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Control settings = (Control)sheet.Panels[typeof(PoliciesEntry_Settings).FullName];
                    Named<CheckBox>(settings, "checkBoxLimitFilesCache").Checked = true;
                    Named<NumericUpDown>(settings, "numericUpDownDays").Value = 12;

                    // A new schedule opens the maintenance window, each of its rows and buttons in sight: every two weeks
                    // (typed), for two hours, for this preferred server only.
                    ConsoleSession.WhenShown("MaintenanceWindow", window =>
                    {
                        Control[] shown = window.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
                        misplaced = shown.Where(c => !window.ClientRectangle.Contains(c.Bounds) || shown.Any(o => o != c && o.Bounds.IntersectsWith(c.Bounds)))
                            .Select(c => c.Name + c.Text).ToArray();
                        CheckBox repeat = window.Controls.OfType<CheckBox>().Single(c => c.Text == "Repeat every");
                        window.Controls.OfType<NumericUpDown>().Single(c => c.Top == repeat.Top).Text = "2";
                        ListView servers = Named<ListView>(window, "listViewCheckedServers");
                        windowServers = servers.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                        Named<RadioButton>(window, "radioButtonSelectedServers").Checked = true;
                        servers.Items[0].Checked = true;
                        Named<RadioButton>(window, "radioButtonEndAfter").Checked = true;
                        Named<NumericUpDown>(window, "numericUpDownTimeFrame").Value = 2;
                        Named<ComboBox>(window, "comboBoxInterval").SelectedIndex = 1;
                        window.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    });
                    Control schedule = (Control)sheet.Panels[typeof(PoliciesEntry_Schedule).FullName];
                    Named<ToolStrip>(schedule, "toolStripSchedule").Items["toolStripButtonNew"].PerformClick();
                    Named<Button>(sheet, "okButton").PerformClick();
                });
                WinConsoleContextMenu menu = WinConsoleContextMenu.Create(new TreeListNodeCollection((TreeListNode)replicator.TreeNode), null);
                Assert.True(menu.Execute("@Replicator Status"));

                Assert.Equal(new[] { "ps-" + _tag }, targets);
                Assert.Equal(new[] { "ps-" + _tag }, windowServers);
                Assert.Empty(misplaced);
                ReplicationBehavior saved = ReplicationBehavior.Load(_replicator);
                Assert.Equal(12, saved.GetIntValue("DaysInCache"));
                Assert.Equal(1, saved.GetIntValue("ScheduledItemsCount"));
                Assert.Equal((int)LocalSchedulerCommandForm.FrequencyTypeEnum.Weekly, saved.GetIntValue("FrequencyType_0"));
                Assert.Equal(2, saved.GetIntValue("FrequencyValue_0"));
                Assert.Equal(120, saved.GetIntValue("Duration_0"));
                Assert.Equal(_server.ToString(), saved.GetValue("Targets_0"));
                // Opened again, the sheet lists the saved schedule with its columns; deleted there (Yes to the
                // question and to a replicator without schedules), OK saves the replicator without it.
                string[] schedules = null;
                int left = -1;
                ConsoleSession.WhenShown("ReplicatorForm", form =>
                {
                    Control schedule = (Control)((ldPropertySheetDialog)form).Panels[typeof(PoliciesEntry_Schedule).FullName];
                    ((ldPropertySheetDialog)form).SelectPanel((CyviVia.ManagementSuite.PanelObjectInterface.PanelObject)schedule);
                    WinConsoleListView rows = ConsoleSession.Find<WinConsoleListView>(schedule);
                    schedules = rows.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                    rows.Items[0].Selected = true;
                    Named<ToolStrip>(schedule, "toolStripSchedule").Items["toolStripButtonDelete"].PerformClick();
                    left = rows.Items.Count;
                    Named<Button>(form, "okButton").PerformClick();
                });
                using (Answer(DialogResult.Yes))
                    Assert.True(menu.Execute("@Replicator Status"));
                Assert.Equal(new[] { "Every 2 week" }, schedules);
                Assert.Equal(0, left);
                Assert.Equal(0, ReplicationBehavior.Load(_replicator).GetIntValue("ScheduledItemsCount"));
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        [Fact]
        public void FindWithNoColumnOnAPreferredServersReplicatorPageListsTheDevicesThatMatchInAnyColumn()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListNode servers = Child(ConsoleSession.Find<TreeListControl>(tool), "Target paths");
                string[] found = null;
                ConsoleSession.WhenShown("ldPropertySheetDialog", sheet =>
                {
                    Control page = (Control)((ldPropertySheetDialog)sheet).Panels[typeof(ReplicatorPanel).FullName];
                    ((ldPropertySheetDialog)sheet).SelectPanel((CyviVia.ManagementSuite.PanelObjectInterface.PanelObject)page);
                    SearchBar bar = ConsoleSession.Find<SearchBar>(page);
                    bar.SearchText = _tag;
                    ConsoleSession.Find<Button>(bar).PerformClick();
                    found = Named<ListView>(page, "availableComputers").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Named<Button>(sheet, "cancelButton").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(servers), null).Execute("@New Preferred Server"));
                Assert.Equal(new[] { "rep-" + _tag }, found);
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        [Fact]
        public void AResetToDefaultsTaskChangesTheSettingsOfTheReplicatorsThatHaveNotReported()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                control.TreeView.SelectedNode = Child(control, "Replicators");
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                TreeListNode replicator = ((WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == "rep-" + _tag)).TreeNode;
                ConsoleSession.WhenShown("ApplySettingsForm", form =>
                {
                    Named<TextBox>(form, "TaskName").Text = "defaults " + _tag;
                    Named<RadioButton>(form, "radioButtonNotReporting").Checked = true;
                    Named<CheckBox>(form, "checkBoxScheduledJob").Checked = true;
                    Named<Button>(form, "buttonOk").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(replicator), null).Execute("@Change settings"));

                System.Data.DataRow task = DB.db.ExecuteDataTableP("SELECT T.LD_TASK_IDN, C.CFG_NAME FROM LD_TASK T, LD_TASK_CONFIG C WHERE T.LD_TASK_CONFIG_IDN = C.LD_TASK_CONFIG_IDN AND T.TASK_NAME = ?", "defaults " + _tag).Rows[0];
                Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task[0], _replicator));
                string script = System.IO.File.ReadAllText(System.IO.Path.Combine(EScript.GetScriptDirectory(DB.db.CoreName), task[1] + ".ini"));
                Assert.Contains("vulscan.exe<qt/> /changebehaviors /replicationbehavior=default", script);
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        [Fact]
        public void ASourcePathIsAddedAndEditedOnItsSheetAndKeepsItsPreferredServer()
        {
            Rows();
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                TreeListNode sources = Child(control, "Source paths");
                control.TreeView.SelectedNode = sources;
                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                string[] available = null;
                ConsoleSession.WhenShown("SourcePathForm2", form =>
                {
                    AssertPagesFit((ldPropertySheetDialog)form);
                    available = Named<ListView>(form, "availableServers").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Named<TextBox>(form, "textBoxName").Text = "new-" + _tag;
                    Named<TextBox>(form, "textBoxPath").Text = @"\\vm\ldlogon\new-" + _tag;
                    Named<TextBox>(form, "textBoxDescription").Text = "added " + _tag;
                    Named<Button>(form, "okButton").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(sources), null).Execute("@New Source Paths"));
                Assert.Contains("ps-" + _tag, available);
                Assert.Equal(@"\\vm\ldlogon\new-" + _tag, DB.db.ExecuteDataTableP("SELECT SourcePath FROM FileReplSourcePath WHERE Name = ? AND Description = ?", "new-" + _tag, "added " + _tag).Rows[0][0]);
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == "new-" + _tag);

                // Editing the path keeps the preferred server it is replicated to.
                TreeListNode source = ((WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == "src-" + _tag)).TreeNode;
                string shownPath = null;
                ConsoleSession.WhenShown("SourcePathForm2", form =>
                {
                    shownPath = Named<TextBox>(form, "textBoxPath").Text;
                    Named<TextBox>(form, "textBoxPath").Text = @"\\vm\ldlogon\moved-" + _tag;
                    Named<Button>(form, "okButton").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(source), null).Execute("MenuItem.Properties"));
                Assert.Equal(@"\\vm\ldlogon\src-" + _tag, shownPath);
                Assert.Equal(@"\\vm\ldlogon\moved-" + _tag, DB.db.ExecuteDataTableP("SELECT SourcePath FROM FileReplSourcePath WHERE FileReplSourcePath_Idn = ?", _source).Rows[0][0]);
                Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM FileReplJob WHERE FileReplSourcePath_Idn = ? AND PreferredServer_Idn = ?", _source, _server));
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        [Fact]
        public void APreferredServerLoadedWithoutItsSourcePathsKeepsTheirLinksWhenCommitted()
        {
            Rows();
            PreferredServer server = PreferredServer.GetAllForReplicator(_replicator, DBLoadSaveLevel.Shallow).Single();
            server.Description = "edited";
            server.Commit();
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM FileReplJob WHERE FileReplSourcePath_Idn = ? AND PreferredServer_Idn = ?", _source, _server));
        }

        [Fact]
        public void APreferredServersNewPasswordIsKeptWhenItHasNoWriteAccount()
        {
            Rows();
            PreferredServer server = PreferredServer.Get(_server);
            server.Username = @"CORE\probe";
            server.Password = "pw-" + _tag;
            Assert.Equal("", server.WriteUsername);
            server.Commit();
            Assert.Equal("pw-" + _tag, PreferredServer.Get(_server).Password);
        }

        [Fact]
        public void ADoubleClickOnAServerOfTheTargetPathsPageMovesItAndOpensNoSheet()
        {
            Rows();
            // A second server stays in the list and is selected after the move.
            DB.db.ExecuteInsertP("PreferredServer", new[] { "ServerName", "Description", "Replicator_Idn", "Guid" }, new object[] { "ps3-" + _tag, "probe", _replicator, "ps3-" + _tag });
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                string[] included = null;
                string opened = null;
                ConsoleSession.WhenShown("SourcePathForm2", form =>
                {
                    ldPropertySheetDialog sheet = (ldPropertySheetDialog)form;
                    SourcePathTargetsPanel page = (SourcePathTargetsPanel)sheet.Panels[typeof(SourcePathTargetsPanel).FullName];
                    sheet.SelectPanel(page);
                    WinConsoleListView available = Named<WinConsoleListView>(page, "availableServers");
                    available.Items.Cast<ListViewItem>().Single(i => i.Text == "ps-" + _tag).Selected = true;
                    // Closes (and names) any other sheet the double click opens.
                    Timer closer = new Timer { Interval = 100 };
                    closer.Tick += delegate
                    {
                        foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form && f is ldPropertySheetDialog).ToArray())
                        {
                            opened = other.Text;
                            other.Close();
                        }
                    };
                    closer.Start();
                    typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(available, new object[] { EventArgs.Empty });
                    closer.Dispose();
                    included = Named<ListView>(page, "includedServers").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Named<Button>(form, "cancelButton").PerformClick();
                });
                TreeListNode sources = Child(ConsoleSession.Find<TreeListControl>(tool), "Source paths");
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(sources), null).Execute("@New Source Paths"));
                Assert.Equal(new[] { "ps-" + _tag }, included);
                Assert.Null(opened);
                tool.Close();
            }
            finally
            {
                main.Close();
            }
        }

        private static void Run(string file, string args, string input)
        {
            var start = new System.Diagnostics.ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true };
            using (var p = System.Diagnostics.Process.Start(start))
            {
                if (input != null) p.StandardInput.WriteLine(input);
                p.StandardInput.Close();
                p.WaitForExit();
            }
        }

        /// <summary>Runs the credential test of the preferred server sheet's first page and answers the message it shows.</summary>
        private static string TestCredentials(PreferredServerCredentials page, string server, string password, TestingModes mode)
        {
            page.ServerName = server;
            page.Password = password;
            string shown = null;
            ConsoleSession.WhenShown("PreferredServerTestCredentials", form =>
            {
                PreferredServerTestCredentials test = (PreferredServerTestCredentials)form;
                test.TestMode = mode;
                test.TestUri = "/share/";
                ConsoleSession.WhenShown("MessageBoxForm", box =>
                {
                    shown = ConsoleSession.MessageText(box);
                    box.Close();
                });
                Named<Button>(test, "buttonOK").PerformClick();
                // A failed test leaves the form open.
                if (test.Visible)
                    test.Close();
            });
            Named<Button>(page, "testCredentialsButton").PerformClick();
            return shown;
        }

        /// <summary>
        /// Needs the web host of web/start-web.sh from this tree (its /share/ location) and root (a local account is made
        /// for the UNC check and removed).
        /// </summary>
        [Fact]
        public void APreferredServerIsAddedAndEditedAndItsUncAndHttpCredentialsPassOnlyWithTheRightPassword()
        {
            Rows();
            MdmWeb.EnsureHost("/mbsdkservice/ready.html");
            string account = "t003" + _tag, password = "Pw-" + _tag;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(System.IO.Path.Combine(dir, "web", "start-web.sh"))) dir = System.IO.Path.GetDirectoryName(dir);
            string htpasswd = System.IO.Path.Combine(dir, "web", "run", "share.htpasswd");
            string hash = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(password)));
            Run("useradd", "-M -s /usr/sbin/nologin " + account, null);
            Run("chpasswd", "", account + ":" + password);
            System.IO.File.AppendAllText(htpasswd, account + ":{SHA}" + hash + "\n");
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.ContentReplication, CannedRights.View, CannedRights.Edit));
            main.Show();
            try
            {
                Form tool = (Form)main.OpenTool("CyviVia.ManagementSuite.FileReplUI.FileReplForm");
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                TreeListNode servers = Child(control, "Target paths");
                control.TreeView.SelectedNode = servers;
                string strip = null;
                ConsoleSession.WhenShown("ldPropertySheetDialog", sheet =>
                {
                    strip = ConsoleSession.Find<PreferredServerTitleSheetControl>(sheet).ErrorMessage;
                    AssertPagesFit((ldPropertySheetDialog)sheet);
                    PreferredServerCredentials page = (PreferredServerCredentials)((ldPropertySheetDialog)sheet).Panels[typeof(PreferredServerCredentials).FullName];
                    Assert.Equal('*', Named<TextBox>(page, "passwordTextBox").PasswordChar);
                    page.ServerName = "ps2-" + _tag;
                    page.UserName = @"CORE\" + account;
                    page.Password = password;
                    page.Description = "added";
                    Named<Button>(sheet, "okButton").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(servers), null).Execute("@New Preferred Server"));
                // The strip above the pages names an error only when there is one.
                Assert.Equal("", strip);
                PreferredServer added = PreferredServer.LoadFromDBByColumn(typeof(PreferredServer), "ServerName", "ps2-" + _tag).Cast<PreferredServer>().Single();
                Assert.Equal(new[] { @"CORE\" + account, password, "added" }, new[] { added.Username, added.Password, added.Description });

                WinConsoleListView list = ConsoleSession.Find<WinConsoleListView>(tool);
                TreeListNode node = ((WinConsoleListViewItem)list.Items.Cast<ListViewItem>().Single(i => i.Text == "ps2-" + _tag)).TreeNode;
                string[] results = null;
                ConsoleSession.WhenShown("ldPropertySheetDialog", sheet =>
                {
                    PreferredServerCredentials page = (PreferredServerCredentials)((ldPropertySheetDialog)sheet).Panels[typeof(PreferredServerCredentials).FullName];
                    string stored = page.Password;
                    // UNC to a share of this machine, HTTP to the web host's protected folder: the stored password, then a wrong one.
                    results = new[]
                    {
                        TestCredentials(page, "localhost", stored, TestingModes.UNC),
                        TestCredentials(page, "localhost", "wrong", TestingModes.UNC),
                        TestCredentials(page, "127.0.0.1:18080", stored, TestingModes.HTTP),
                        TestCredentials(page, "127.0.0.1:18080", "wrong", TestingModes.HTTP),
                    };
                    page.ServerName = "ps2-" + _tag;
                    page.Password = stored;
                    page.Description = "edited";
                    Named<Button>(sheet, "okButton").PerformClick();
                });
                Assert.True(WinConsoleContextMenu.Create(new TreeListNodeCollection(node), null).Execute("MenuItem.Properties"));

                Assert.Equal("UNC authentication successful", results[0]);
                Assert.Equal(@"UNC authentication failed, reason: \\localhost", results[1]);
                Assert.Equal("HTTP authentication successful", results[2]);
                Assert.Equal("HTTP authentication failed, reason: http://127.0.0.1:18080/share/", results[3]);
                PreferredServer edited = PreferredServer.LoadFromDBByColumn(typeof(PreferredServer), "ServerName", "ps2-" + _tag).Cast<PreferredServer>().Single();
                Assert.Equal(new object[] { password, "edited", TestingModes.HTTP, "/share/" }, new object[] { edited.Password, edited.Description, edited.TestMode, edited.HttpTestUri });
                tool.Close();
            }
            finally
            {
                main.Close();
                Run("userdel", account, null);
                System.IO.File.WriteAllLines(htpasswd, System.IO.File.ReadAllLines(htpasswd).Where(l => !l.StartsWith(account + ":")));
            }
        }

        private class Statuses : IStatusCallback
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

            public void StatusMessage(string message, int index)
            {
                Messages.Add(message);
            }
        }

        /// <summary>
        /// The target path test of a preferred server on a source path whose first folder is on the share already and the
        /// folder below it is not; the share is a temporary folder of this machine in its UNC form.
        /// </summary>
        [Fact]
        public void ThePathTestRemovesTheFolderItMadeAndKeepsTheOneThatWasThere()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unc" + _tag);
            string share = "/" + dir + "/share";
            System.IO.Directory.CreateDirectory(share);
            System.IO.Directory.CreateDirectory(share + @"\kept");
            System.IO.File.WriteAllText(share + @"\kept\notes.txt", _tag);
            try
            {
                Statuses statuses = new Statuses();
                UNCWriteContainer container = new UNCWriteContainer("ps-" + _tag, new UNCShareInfo(@"\\src\share\kept\new", "", ""), 0, statuses);
                Assert.Equal(@"kept\new", container.UNCDerivedPath);
                container.UNCDerivedShare = share;

                new UNCPathProcessor(container, new object()).Process();

                Assert.Equal("OK", statuses.Messages.Last());
                Assert.False(System.IO.Directory.Exists(share + @"\kept\new"));
                Assert.True(System.IO.Directory.Exists(share + @"\kept"));
                Assert.True(System.IO.File.Exists(share + @"\kept\notes.txt"));
            }
            finally
            {
                System.IO.Directory.Delete(dir, true);
            }
        }
    }
}
