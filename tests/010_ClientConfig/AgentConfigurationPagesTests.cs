using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ClientConfig;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ldPropertySheet;
using Xunit;

namespace Tests.ClientConfig
{
    /// <summary>The pages (082) in the console's sheet. Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class AgentConfigurationPagesTests
    {
        public AgentConfigurationPagesTests()
        {
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
        }

        private static T Control<T>(ldPropertySheetCtrl sheet, string page, string name) where T : Control
        {
            return (T)((Control)sheet.Panels["ClientConfig." + page]).Controls.Find(name, true)[0];
        }

        private static ldPropertySheetCtrl LoadedSheet()
        {
            ldPropertySheetCtrl sheet = new ldPropertySheetCtrl();
            sheet.panelManager = new ClientCfgPanelManager();
            sheet.LoadXMLFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientConfig.ClientCfgPanelManager.xml"));
            Assert.True(sheet.LoadPanels());
            return sheet;
        }

        [Fact]
        public void AThresholdTooLargeForANumberGetsTheRangeMessage()
        {
            using (ldPropertySheetCtrl sheet = LoadedSheet())
            {
                ClientConfigPanelObject page = (ClientConfigPanelObject)sheet.Panels["ClientConfig.Bandwidth_Detection"];
                sheet.SelectPanel(page);
                // Typed digits, which the box checks against no range.
                TextBox threshold = Control<TextBox>(sheet, "Bandwidth_Detection", "textBoxThreshold");
                threshold.SelectAll();
                threshold.SelectedText = "99999999999";
                Assert.Equal("99999999999", threshold.Text);
                string message;
                Assert.False(page.ValidatePanel(out message));
                Assert.NotEqual("", message);
            }
        }

        [Fact]
        public void ACoreNameCorrectedAfterAFailedCheckPassesWithoutTheOldMessage()
        {
            using (ldPropertySheetCtrl sheet = LoadedSheet())
            {
                ClientConfigPanelObject page = (ClientConfigPanelObject)sheet.Panels["ClientConfig.cba"];
                TextBox coreName = Control<TextBox>(sheet, "cba", "textBoxCoreName");
                string message;
                coreName.Text = "";
                Assert.False(page.ValidatePanel(out message));
                coreName.Text = "localhost";
                Assert.True(page.ValidatePanel(out message));
                Assert.Equal("", message);
            }
        }

        [Fact]
        public void AMoveOnAnEmptyFullControlListDoesNothing()
        {
            using (ldPropertySheetCtrl sheet = LoadedSheet())
            {
                Control<RadioButton>(sheet, "RC_AgentSecure", "radioButtonNTSecurity").Checked = true;
                ListBox members = Control<ListBox>(sheet, "RC_AgentSecure", "listBoxMembers");
                members.Items.Clear();
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(members, new object[] { EventArgs.Empty });
                Assert.Equal(0, Control<ListBox>(sheet, "RC_AgentSecure", "listBoxViewOnly").Items.Count + members.Items.Count);
                Assert.False(Control<Button>(sheet, "RC_AgentSecure", "buttonAddViewGroup").Enabled);
            }
        }

        [Fact]
        public void AStored64BitChoiceKeepsMonitoringOffOnTheUnixPage()
        {
            LinuxClientCfgPanelManager pm = new LinuxClientCfgPanelManager();
            pm.OnLoad(new Hashtable());
            pm.NixConfigSettingsObject.Is64bit = true;
            pm.NixConfigSettingsObject.InstallMonitoring = true;
            using (NixConfigurationSettings page = new NixConfigurationSettings())
            {
                page.MonitoringEnabled = true;
                page.PanelManager = pm;
                Assert.True(page.OnLoad());
                Assert.True(page.OnOk());
                Assert.False(pm.NixConfigSettingsObject.InstallMonitoring);
            }
        }

        [Fact]
        public void TheLaunchPadPageSavesWithNoDefaultCategoryChosen()
        {
            using (ldPropertySheetCtrl sheet = LoadedSheet())
            {
                Assert.True(((ClientConfigPanelObject)sheet.Panels["ClientConfig.ApmLaunchpadPortal"]).OnOk());
            }
        }

        [Fact]
        public void AChoiceMadeOnAPageIsSavedWithTheConfigurationAndShownAgain()
        {
            string name = "i24pages_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string pages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientConfig.ClientCfgPanelManager.xml");
            try
            {
                using (ldPropertySheetCtrl sheet = new ldPropertySheetCtrl())
                {
                    ClientCfgPanelManager pm = new ClientCfgPanelManager();
                    pm.Name = name;
                    sheet.panelManager = pm;
                    sheet.LoadXMLFile(pages);
                    Assert.True(sheet.LoadPanels());
                    Control<RadioButton>(sheet, "RC_AgentSecure", "radioButtonNTSecurity").Checked = true;
                    Hashtable edited = new Hashtable();
                    edited["ClientConfig.RC_AgentSecure"] = sheet.Panels["ClientConfig.RC_AgentSecure"];
                    Assert.True(pm.OnOk(edited));
                }

                using (ldPropertySheetCtrl sheet = new ldPropertySheetCtrl())
                {
                    ClientCfgPanelManager pm = new ClientCfgPanelManager();
                    pm.Name = name;
                    sheet.panelManager = pm;
                    sheet.LoadXMLFile(pages);
                    Assert.True(sheet.LoadPanels());
                    Assert.Equal(RC_AgentSecureDataObject.RemoteControlSecurityType.NT, pm.rc_AgentSecureDataObject.RCAuthType);
                }
            }
            finally
            {
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", name);
            }
        }
    }
}
