using System;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Tests.SoftwareDistributionBusiness;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using static Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests;

namespace Tests.SoftwareDistributionTools
{
    /// <summary>The pages of a scheduled task's sheet (036); needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class TaskPagesTests
    {
        [Fact]
        public void ATaskScheduledForALaterTimeWithARepeatIsReopenedWithThemAndItsSummaryAndTargetsReadIt()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            string d1, d2, n1 = Tools.Unique("PC1"), n2 = Tools.Unique("PC2");
            int first = OnNetwork(TaskTests.NewComputer(n1, out d1)), second = OnNetwork(TaskTests.NewComputer(n2, out d2));
            DateTime later = DateTime.Today.AddDays(7).AddHours(10.5);
            string weekly = L10n.GetString("Interval.Weekly");
            var seen = new System.Collections.Generic.List<string>();
            var misplaced = new System.Collections.Generic.List<string>();
            bool startsLater = false, repeats = false;
            DateTime shownTime = DateTime.MinValue;
            string interval = null, package = null, method = null, targetsText = null, startTime = null, refusal = null;
            string[] devices = null;
            Type[] pages = null;
            ScheduledTaskPanelManager manager;
            SoftwareDistributionTask task;
            TaskSchedulerForm tool = (TaskSchedulerForm)FormMain.GetTool("TaskSchedulerForm", false, true);
            try
            {
                tool.SelectTask(taskId);
                SelectedTask(tool).AddDraggedNodes(null, new TreeListNodeCollection(new Computer(first, n1, "Workstation", d1), new Computer(second, n2, "Workstation", d2)));
                manager = Sheet(SelectedTask(tool));
                using (Answer("ldPropertySheetDialog", dialog =>
                {
                    // A type the user has no method of: OK is refused, the reason's icon beside the method box.
                    DeliveryMethods methods = Page<DeliveryMethods>((ldPropertySheetDialog)dialog);
                    ComboBox type = Find<ComboBox>(methods, "typeDropDown");
                    type.SelectedItem = DeliveryMethodTypes.MethodTypeName(DELIVERY_METHODS.MULTICAST);
                    ConsoleSession.WhenShown("MessageBoxForm", box =>
                    {
                        refusal = ConsoleSession.MessageText(box);
                        box.DialogResult = DialogResult.OK;
                    });
                    ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                    misplaced.AddRange(Misplaced(methods));
                    type.SelectedItem = DeliveryMethodTypes.MethodTypeName(DELIVERY_METHODS.PUSH);
                    SetScheduledTime page = Page<SetScheduledTime>((ldPropertySheetDialog)dialog);
                    misplaced.AddRange(Misplaced(page));
                    Find<RadioButton>(page, "startLaterRadioBtn").Checked = true;
                    Find<DateTimePicker>(page, "datePicker").Value = later;
                    Find<DateTimePicker>(page, "timePicker").Value = later;
                    Find<CheckBox>(page, "repeatEveryCheckBox").Checked = true;
                    Find<ComboBox>(page, "dayWeekMonthCombo").SelectedItem = weekly;
                    ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                }, seen))
                    manager.ShowDialog();
                manager.CloseDialog();
                Assert.True(manager.ChangesCommitted, string.Join("|", seen));

                // Reopened as the tool reloads the task.
                tool.SelectTask(taskId);
                task = (SoftwareDistributionTask)SelectedTask(tool).Task;
                manager = Sheet(SelectedTask(tool));
                using (Answer("ldPropertySheetDialog", form =>
                {
                    ldPropertySheetDialog dialog = (ldPropertySheetDialog)form;
                    pages = ConsoleSession.Find<ldPropertySheetCtrl>(dialog).Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Select(n => n.Tag.GetType()).ToArray();
                    SetScheduledTime schedule = Page<SetScheduledTime>(dialog);
                    startsLater = Find<RadioButton>(schedule, "startLaterRadioBtn").Checked;
                    shownTime = Find<DateTimePicker>(schedule, "datePicker").Value.Date + Find<DateTimePicker>(schedule, "timePicker").Value.TimeOfDay;
                    repeats = Find<CheckBox>(schedule, "repeatEveryCheckBox").Checked;
                    interval = Find<ComboBox>(schedule, "dayWeekMonthCombo").Text;
                    SummaryPanel summary = Page<SummaryPanel>(dialog);
                    misplaced.AddRange(Misplaced(summary));
                    package = Find<TextBox>(summary, "currentPackageTextBox").Text;
                    method = Find<TextBox>(summary, "currentDeliveryMethodTextBox").Text;
                    targetsText = Find<TextBox>(summary, "currentSelectedTargetsTextBox").Text;
                    startTime = Find<TextBox>(summary, "startTimeTextBox").Text;
                    TargetMachines targets = Page<TargetMachines>(dialog);
                    misplaced.AddRange(Misplaced(targets));
                    devices = Find<TreeView>(targets, "treeViewTargetedItems").Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n).ToArray();
                    dialog.DialogResult = DialogResult.Cancel;
                }, seen))
                    manager.ShowDialog();
                manager.CloseDialog();
            }
            finally
            {
                tool.Dispose();
            }
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Empty(misplaced);
            Assert.Equal("The task is not valid.", refusal);
            // No Auto start page: the task is not synchronized to other cores.
            Assert.Equal(new[] { typeof(DistributionPackage), typeof(DeliveryMethods), typeof(TargetMachines), typeof(SetScheduledTime), typeof(SummaryPanel) }, pages);
            Assert.True(startsLater && repeats);
            Assert.Equal(later, shownTime);
            Assert.Equal(weekly, interval);
            Assert.EndsWith(task.Package.Name, package);
            Assert.EndsWith(task.DeliveryMethod.Name, method);
            Assert.Equal(string.Format(L10n.GetString("Format.CurrentlySelectedTargets"), Environment.NewLine, 2, 0, 0, 0, 0), targetsText);
            Assert.Equal(later.ToString(), startTime);
            Assert.Equal(new[] { n1, n2 }, devices);
        }

        [Fact]
        public void ATaskWithoutAnOwnerShowsTheConsoleUserAsItsOwnerAndIsSaved()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy));
            int taskId = NewTask(main.User.ID);
            // As a task saved before owners were kept (owner id 0).
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET CONSOLEUSER_IDN = 0 WHERE LD_TASK_IDN = ?", taskId);
            var seen = new System.Collections.Generic.List<string>();
            object owner = null;
            ScheduledTaskPanelManager manager = Sheet(new TaskNode(new TaskSummary("t", main.User.ID), new SoftwareDistributionTask(taskId, DB.ConnectionString, main.User.ID)));
            using (Answer("ldPropertySheetDialog", dialog =>
            {
                owner = Find<ComboBox>(Page<SummaryPanel>((ldPropertySheetDialog)dialog), "_ownerComboBox").SelectedItem;
                ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                if (dialog.DialogResult == DialogResult.None)
                    dialog.DialogResult = DialogResult.Cancel;
            }, seen))
                manager.ShowDialog();
            manager.CloseDialog();
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.True(manager.ChangesCommitted);
            Assert.Equal(main.User.ID, ((CyviVia.ManagementSuite.SoftwareDistribution.Business.UserInfo)owner).ConsoleUserIdn);
            Assert.Equal(main.User.ID, DB.db.ExecuteScalarP("SELECT CONSOLEUSER_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?", taskId));
        }
    }
}
