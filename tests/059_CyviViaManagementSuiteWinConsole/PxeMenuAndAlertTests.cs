using System;
using System.Linq;
using System.Windows.Forms;
using AxAlertHistoryLib;
using AxPXEMENULib;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Alerts;
using Tests.UserManagementBusiness;
using Microsoft.Win32;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.WinConsoleTools
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class PxeMenuAndAlertTests
    {
        private const string FilterKey = @"Software\CyviVia\ManagementSuite\AlertFilter";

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

        private static void Alert(string name, int daysAgo, string device)
        {
            CyviViaDatabase.Get().ExecuteNonQueryP("INSERT INTO AlertLog (AlertTime, AlertName, Severity, CoreName, DeviceName, Pairs) VALUES (?, ?, ?, ?, ?, ?)",
                DateTime.Now.AddDays(-daysAgo), name, 1, Global.Core, device, "NumberDevices=3");
        }

        /// <summary>The rows the alert history tool lists, opened as the console opens it.</summary>
        private static string[][] Listed(string prefix)
        {
            ToolForm tool = FormMain.GetTool("AlertHistoryForm", true, true);
            try
            {
                Assert.IsType<AlertHistoryForm>(tool);
                Assert.Equal(DockStyle.Fill, ConsoleSession.Find<AxAlertHistory>(tool).Dock);
                return ConsoleSession.Find<ListView>(tool).Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray())
                    .Where(row => row[1].StartsWith(prefix)).ToArray();
            }
            finally
            {
                tool.Dispose();
            }
        }

        [Fact]
        public void TheAlertHistoryListsTheStoredAlertsNewestFirst()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Alerting, CannedRights.View));
            main.Show();
            string prefix = UmData.Unique("internal.test.History");
            Registry.CurrentUser.DeleteSubKeyTree(FilterKey, false);
            try
            {
                Alert(prefix + ".Older", 2, "PC01");
                Alert(prefix + ".Newer", 0, "PC02");

                string[][] rows = Listed(prefix);
                Assert.Equal(new[] { prefix + ".Newer", prefix + ".Older" }, rows.Select(r => r[1]));
                Assert.Equal(new[] { prefix + ".Newer", "1", "PC02", Global.Core, "NumberDevices=3" }, rows[0].Skip(1));
            }
            finally
            {
                main.Close();
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM AlertLog WHERE AlertName LIKE ?", prefix + "%");
            }
        }

        [Fact]
        public void TheAlertFilterSavesWhatTheHistoryListsAndCancelKeepsIt()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Alerting, CannedRights.View));
            main.Show();
            string prefix = UmData.Unique("internal.test.Filter");
            try
            {
                Alert(prefix + ".Disk", 0, "PC01");
                Alert(prefix + ".Disk", 10, "PC02");
                Alert(prefix + ".Virus", 0, "PC03");

                ConsoleSession.WhenShown("AlertFilterSettingsDialog", form =>
                {
                    form.Controls.Find("alertName", true)[0].Text = (prefix + ".DISK").Substring(9);
                    ((NumericUpDown)form.Controls.Find("days", true)[0]).Value = 7;
                    ((Button)form.AcceptButton).PerformClick();
                });
                Assert.IsType<AlertFilterSettings>(main.OpenTool("AlertFilterSettings"));
                Assert.Equal(new[] { "PC01" }, Listed(prefix).Select(r => r[3]));

                using (AlertFilterSettings settings = new AlertFilterSettings())
                {
                    ConsoleSession.WhenShown("AlertFilterSettingsDialog", form =>
                    {
                        form.Controls.Find("alertName", true)[0].Text = "";
                        ((Button)form.CancelButton).PerformClick();
                    });
                    Assert.Equal(2, settings.DisplaySettingsDialog("Console", "Alert filters"));
                }
                Assert.Equal(new[] { "PC01" }, Listed(prefix).Select(r => r[3]));
            }
            finally
            {
                main.Close();
                Registry.CurrentUser.DeleteSubKeyTree(FilterKey, false);
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM AlertLog WHERE AlertName LIKE ?", prefix + "%");
            }
        }
    }
}
