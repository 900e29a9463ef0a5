using System;
using System.Windows.Forms;
using AxAlertHistoryLib;
using AxPXEMENULib;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Alerts;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.WinConsoleTools
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class PxeMenuAndAlertTests
    {
        [Fact]
        public void TheBootMenuControlIsCalledWithZeroesOnlyForAUserWithoutTheDeployRight()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            using (PxeMenuForm refused = new PxeMenuForm())
                Assert.Equal(new uint[] { 0, 0, 0, 0 }, ConsoleSession.Find<AxPxemenu>(refused).LastMessage);

            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.LDInstaller, CannedRights.Deploy));
            using (PxeMenuForm allowed = new PxeMenuForm())
            {
                AxPxemenu control = ConsoleSession.Find<AxPxemenu>(allowed);
                Assert.Null(control.LastMessage);
                Message message = Message.Create((IntPtr)7, 0x101, (IntPtr)9, (IntPtr)3);
                Assert.False(allowed.PreProcessMessage(ref message));
                Assert.Equal(new uint[] { 7, 0x101, 9, 3 }, control.LastMessage);
            }
        }

        [Fact]
        public void TheAlertHistoryToolOpensLaidOutFromItsResourcesAndOffersMessagesToItsControl()
        {
            ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Alerting, CannedRights.View));
            ToolForm tool = FormMain.GetTool("AlertHistoryForm", true, true);
            try
            {
                Assert.IsType<AlertHistoryForm>(tool);
                Assert.Equal("Alert history", tool.Text);
                AxAlertHistory control = ConsoleSession.Find<AxAlertHistory>(tool);
                Assert.Equal(DockStyle.Fill, control.Dock);
                Message message = Message.Create((IntPtr)5, 0x100, (IntPtr)0x09, IntPtr.Zero);
                Assert.False(tool.PreProcessMessage(ref message));
                Assert.Equal(new uint[] { 5, 0x100, 9, 0 }, control.LastMessage);
            }
            finally
            {
                tool.Dispose();
            }
        }

        [Fact]
        public void TheAlertFilterSettingsAnswerOkOrCancelAsTheDialogIsClosed()
        {
            using (AlertFilterSettings settings = new AlertFilterSettings())
            {
                Assert.False(settings.Enabled);
                ConsoleSession.WhenShown("AlertFilterSettingsDialog", form => ((Button)form.AcceptButton).PerformClick());
                Assert.Equal(1, settings.DisplaySettingsDialog("Console", "Alert filters"));
                ConsoleSession.WhenShown("AlertFilterSettingsDialog", form => ((Button)form.CancelButton).PerformClick());
                Assert.Equal(2, settings.DisplaySettingsDialog("Console", "Alert filters"));
            }
        }
    }
}
