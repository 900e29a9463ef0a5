using System;
using System.Windows.Forms;
using AxLDCCFGLib;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using SchedulerTool = CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm;

namespace Tests.WinConsoleTools
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class CustomDataFormsTests
    {
        private static Message KeyDown()
        {
            return Message.Create(IntPtr.Zero, 0x100, (IntPtr)0x41, IntPtr.Zero);
        }

        [Fact]
        public void HandsTheSignedInUsersDataFormRightsToTheControlAtEachMessage()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.View, CannedRights.Deploy));
            CustomDataForms tool = (CustomDataForms)FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms", false, true);
            try
            {
                AxLDccfg control = ConsoleSession.Find<AxLDccfg>(tool);
                Message message = KeyDown();
                Assert.False(tool.PreProcessMessage(ref message));
                Assert.Equal(new[] { 1, 0, 1 }, new[] { control.AllowView, control.AllowEdit, control.AllowDeploy });
                Assert.Equal(new uint[] { 0, 0x100, 0x41, 0 }, control.LastMessage);

                ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Administrator, CannedRights.ManageRights));
                tool.PreProcessMessage(ref message);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { control.AllowView, control.AllowEdit, control.AllowDeploy });
            }
            finally
            {
                tool.Dispose();
            }
        }

        [Fact]
        public void AFormsTaskScheduledWithTheScheduledTasksToolOpenIsSelectedInIt()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.View));
            main.Show();
            SchedulerTool scheduler = (SchedulerTool)FormMain.GetTool(typeof(SchedulerTool).FullName, true, true);
            CustomDataForms tool = (CustomDataForms)FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms", true, true);
            try
            {
                int task = Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.NewTask(main.User.ID);
                ConsoleSession.Find<AxLDccfg>(tool).RaiseOnRefreshTasklog(tool, new _DLDccfgEvents_RefreshTasklogEvent(task));

                Assert.Same(scheduler, FormMain.GetTool(typeof(SchedulerTool).FullName, false, false));
                Assert.Equal(task, Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.SelectedTask(scheduler).Task.Id);
            }
            finally
            {
                tool.Dispose();
                scheduler.Dispose();
                main.Close();
            }
        }

        [Fact]
        public void AScheduledFormsTaskIsSelectedInTheScheduledTasksTool()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.View));
            int task = Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.NewTask(main.User.ID);
            CustomDataForms tool = (CustomDataForms)FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms", false, true);
            try
            {
                ConsoleSession.Find<AxLDccfg>(tool).RaiseOnRefreshTasklog(tool, new _DLDccfgEvents_RefreshTasklogEvent(task));

                SchedulerTool scheduler = (SchedulerTool)FormMain.GetTool(typeof(SchedulerTool).FullName, false, false);
                Assert.Equal(task, Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.SelectedTask(scheduler).Task.Id);
                scheduler.Dispose();
            }
            finally
            {
                tool.Dispose();
            }
        }
    }
}
