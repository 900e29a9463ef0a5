using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClientConfig;
using CyviVia.ManagementSuite.ClientConfigUI;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.ClientConfig
{
    /// <summary>
    /// The agent behaviors the pages list and pick through the console's PatchForm tool. Needs the database of
    /// db/start-database.sh (its default custom variables and Windows firewall behaviors) and an X display.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class AgentBehaviorToolTests
    {
        private const string CustomVariables = "02a6bb4d-56b9-407b-aafa-934039c5238f";
        private const string WindowsFirewall = "1db40ba4-72d1-466a-8924-171616e231f1";

        public AgentBehaviorToolTests()
        {
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
        }

        private static ComboBox Settings(ldPropertySheetDialog sheet, string page)
        {
            return (ComboBox)((Control)sheet.Panels["ClientConfig." + page]).Controls.Find("comboBoxSettings", true)[0];
        }

        [Fact]
        public void BehaviorsPickedOnCustomVariablesAndFirewallAreSavedWithTheConfigurationAndShownAgain()
        {
            string name = "i61 behaviors " + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                using (ClientConfigForm tool = new ClientConfigForm())
                {
                    using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
                    {
                        sheet.Show();
                        sheet.Controls.Find("configurationName", true)[0].Text = name;
                        Control page = (Control)sheet.Panels["ClientConfig.CustomVariables"];
                        sheet.SelectPanel((CyviVia.ManagementSuite.PanelObjectInterface.PanelObject)page);
                        Assert.Contains(CustomVariables, Settings(sheet, "CustomVariables").Items.Cast<AgentBehaviorItem>().Select(i => i.BehaviorValue));
                        Settings(sheet, "CustomVariables").SelectedIndex = -1;

                        // Configure... opens the tool on custom variables; the behavior picked there is selected on the page.
                        ConsoleSession.WhenShown("PatchForm", picker =>
                        {
                            ListView behaviors = ConsoleSession.Find<ListView>(picker);
                            Assert.DoesNotContain(WindowsFirewall, behaviors.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
                            behaviors.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == CustomVariables).Selected = true;
                            ((Button)picker.AcceptButton).PerformClick();
                        });
                        ((Button)page.Controls.Find("buttonConfigure", true)[0]).PerformClick();
                        Assert.Equal(CustomVariables, Settings(sheet, "CustomVariables").SelectedValue);

                        Settings(sheet, "Firewall").SelectedValue = WindowsFirewall;
                        AgentConfigurationToolTests.ClickOk(sheet);
                    }

                    using (ldPropertySheetDialog sheet = tool.CreateSheet(name))
                    {
                        sheet.Show();
                        Assert.Equal(CustomVariables, Settings(sheet, "CustomVariables").SelectedValue);
                        Assert.Equal(WindowsFirewall, Settings(sheet, "Firewall").SelectedValue);
                    }
                }
            }
            finally
            {
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", name);
                foreach (string file in new[] { ".ini", ".msi" })
                    File.Delete(Path.Combine(DB.LDLogonPath, name + file));
            }
        }
    }
}
