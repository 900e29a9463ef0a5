using System.Data;
using System.IO;
using System.Windows.Forms;
using AxCBADISCLib;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.AgentDiscovery;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.WinConsoleTools
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class AgentDiscoveryAndWizardTests
    {
        [Fact]
        public void AFoundMachineIsStoredAsADiscoveredComputerAndCounted()
        {
            using (AgentDiscoveryForm form = new AgentDiscoveryForm())
            {
                AxCbaDisc control = ConsoleSession.Find<AxCbaDisc>(form);
                Assert.Equal(control.Size, form.ClientSize);
                string name = UmData.Unique("PC");
                control.RaiseOnAddMachineToDatabase(control, new _DCbaDiscEvents_AddMachineToDatabaseEvent(name, "", "00AA11BB22CC", "10.1.2.3", "255.255.0.0"));

                Assert.Equal(1, form.MachinesAdded);
                DataRow computer = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM Computer WHERE DisplayName = ?", name);
                Assert.Equal("Computer", computer["Type"]);
                Assert.Equal("Discovered", computer["ScanType"]);
                Assert.Equal("CBA Discovered", computer["InventoryServer"]);
                DataRow adapter = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM BoundAdapter WHERE Computer_Idn = ?", computer["Computer_Idn"]);
                Assert.Equal("00AA11BB22CC", adapter["PhysAddress"]);
                Assert.Equal("255.255.0.0", adapter["SubnetMask"]);
            }
        }

        [Fact]
        public void TheDialogClosesOnlyWhenTheScanReportsItsEnd()
        {
            AgentDiscoveryForm form = new AgentDiscoveryForm();
            AxCbaDisc control = ConsoleSession.Find<AxCbaDisc>(form);
            form.Show();
            control.RaiseOnCreateWindow(control, new _DCbaDiscEvents_CreateWindowEvent(0));
            Assert.True(form.Visible);
            control.RaiseOnCreateWindow(control, new _DCbaDiscEvents_CreateWindowEvent(-1));
            Assert.True(form.IsDisposed || !form.Visible);
        }

        private static void Answer(string scriptName)
        {
            ConsoleSession.WhenShown("WizardDialog", form =>
            {
                if (scriptName == null)
                {
                    ((Button)form.CancelButton).PerformClick();
                    return;
                }
                ConsoleSession.Find<TextBox>(form).Text = scriptName;
                ((Button)form.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void TheOsDeploymentWizardGivesBackTheScriptNameOnlyWhenFinished()
        {
            OSDWizard wizard = new OSDWizard();
            string script;
            Answer("Windows image");
            Assert.True(wizard.CreateNewScript(out script));
            Assert.Equal("Windows image", script);

            Answer(null);
            Assert.False(wizard.ModifyScript(ref script));
            Assert.Equal("Windows image", script);
        }

        [Fact]
        public void TheDistributionWizardNamesTheScriptAndKeepsTheTask()
        {
            SDWizard wizard = new SDWizard();
            string script = "";
            int taskId = 12;
            Answer("Office install");
            Assert.True(wizard.CreateWin32CustomScript(ref script, ref taskId, "admin", "secret"));
            Assert.Equal("Office install", script);
            Assert.Equal(12, taskId);
        }

        [Fact]
        public void TheCustomScriptWizardWritesTheScriptItIsAskedFor()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.Reports, CannedRights.View));
            string name = UmData.Unique("Inventory");
            string file = Path.Combine(CyviVia.ManagementSuite.Data.DB.SetupPath, "Scripts", name + ".ini");
            try
            {
                ConsoleSession.WhenShown("WizardDialog", form =>
                {
                    form.Controls.Find("scriptName", true)[0].Text = name;
                    form.Controls.Find("commands", true)[0].Text = "ipconfig /all\r\n\r\nhostname";
                    ((Button)form.AcceptButton).PerformClick();
                });
                Assert.IsType<SDWizard>(main.OpenTool("SDWizard"));
                Assert.Equal(new[] { "; Custom script written by the custom script wizard", "[MACHINES_WIN]", "REMEXEC0=ipconfig /all", "REMEXEC1=hostname" },
                    File.ReadAllLines(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
