using System;
using System.Collections;
using System.Data;
using System.IO;
using ClientConfig;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ClientConfig
{
    /// <summary>Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class AgentConfigurationTests
    {
        private static string Unique(string name)
        {
            return name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static void Delete(string name)
        {
            CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", name);
        }

        [Fact]
        public void SettingsChangedOnSeveralPagesComeBackFromTheSavedConfiguration()
        {
            string name = Unique("i24cfg");
            try
            {
                ClientCfgPanelManager pm = new ClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                pm.inventoryDataObject.ScanManually = true;
                pm.inventoryDataObject.UpdateUsingHttp = true;
                pm.rc_AgentSecureDataObject.RCAuthType = RC_AgentSecureDataObject.RemoteControlSecurityType.NT;
                pm.powerManagementDataObject.EnableTracking = true;
                Assert.True(pm.OnOk(new Hashtable()));

                DataRow row = CyviViaDatabase.Get().ExecuteRowP("SELECT Settings, OsType FROM ClientConfig WHERE Name = ?", name);
                Assert.NotNull(row);
                Assert.Contains("<Inventory", row["Settings"].ToString());

                ClientCfgPanelManager loaded = new ClientCfgPanelManager();
                loaded.Name = name;
                Assert.True(loaded.OnLoad(new Hashtable()));
                Assert.True(loaded.inventoryDataObject.ScanManually);
                Assert.True(loaded.inventoryDataObject.UpdateUsingHttp);
                Assert.Equal(RC_AgentSecureDataObject.RemoteControlSecurityType.NT, loaded.rc_AgentSecureDataObject.RCAuthType);
                Assert.True(loaded.powerManagementDataObject.EnableTracking);
            }
            finally
            {
                Delete(name);
            }
        }
    }
}
