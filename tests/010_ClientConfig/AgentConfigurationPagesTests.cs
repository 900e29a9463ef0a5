using System;
using System.Collections;
using System.IO;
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
