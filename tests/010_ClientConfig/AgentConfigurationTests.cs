using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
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
        public AgentConfigurationTests()
        {
            // As the console's start does (Windows names every process's architecture).
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
        }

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

        private static int Save(ClientCfgPanelManager pm, string name)
        {
            pm.Name = name;
            pm.OnLoad(new Hashtable());
            Assert.True(pm.OnOk(new Hashtable()));
            return CyviViaDatabase.Get().ExecuteScalarP("SELECT ClientConfig_Idn FROM ClientConfig WHERE Name = ?", 0, name);
        }

        [Fact]
        public void ASavedConfigurationIsRenamedMadeDefaultAndDeleted()
        {
            string name = Unique("i24ren");
            string renamed = name + "_b";
            try
            {
                int idn = Save(new ClientCfgPanelManager(), name);
                Assert.True(idn > 0);
                Assert.False(ClientCfgPanelManager.Rename("bad/name?", (EClientConfig)Exportable.LoadFromDB(typeof(EClientConfig), idn), false));

                EClientConfig config = (EClientConfig)Exportable.LoadFromDB(typeof(EClientConfig), idn);
                Assert.True(ClientCfgPanelManager.Rename(renamed, config, false));
                Assert.Equal(renamed, ClientCfgPanelManager.GetConfigurationName(idn));

                Assert.True(ClientCfgPanelManager.SetDefaultConfiguration(renamed, true, OSType.Windows));
                Assert.True(ClientCfgPanelManager.IsConfigurationNameDefault(renamed));

                Assert.True(ClientCfgPanelManager.DeleteConfiguration(renamed));
                Assert.Equal(0, CyviViaDatabase.Get().ExecuteScalarP("SELECT COUNT(*) FROM ClientConfig WHERE ClientConfig_Idn = ?", 0, idn));
            }
            finally
            {
                Delete(name);
                Delete(renamed);
            }
        }

        [Fact]
        public void AServerConfigurationIsSavedRenamedMadeDefaultAndDeleted()
        {
            string name = Unique("i24d_srv"), renamed = name + "_b";
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "010_ClientConfig", "src"))) root = Path.GetDirectoryName(root);
            CyviViaDatabase db = CyviViaDatabase.Get();
            // A server configuration of the core, as made from its default (DefaultServer.xml of the ldmain share).
            int idn = db.ExecuteInsertP("ClientConfig", new[] { "Name", "Settings", "DefaultConfig", "OsType" }, name,
                File.ReadAllText(Path.Combine(root, "010_ClientConfig", "src", "DefaultServer.xml")), 0, (int)OSType.WinServer);
            try
            {
                // Saved through ServerConfigUI.dll's writer.
                ServerCfgPanelManager pm = new ServerCfgPanelManager();
                pm.Idn = idn;
                pm.Name = name;
                Assert.True(pm.OnLoad(new Hashtable()));
                Assert.True(pm.serverComponentsDataObject.InstallPatch);
                pm.serverComponentsDataObject.InstallPatch = false;
                pm.serverComponentsDataObject.BMCOnly = true;
                pm.serverInventoryDataObject.ManualUpdate = true;
                pm.serverRemoteControlDataObject.SystemTray = false;
                Assert.True(pm.OnOk(new Hashtable()));

                ServerCfgPanelManager saved = new ServerCfgPanelManager();
                saved.Idn = idn;
                Assert.True(saved.OnLoad(new Hashtable()));
                Assert.Equal(name, ClientCfgPanelManager.GetConfigurationName(idn));
                Assert.False(saved.serverComponentsDataObject.InstallPatch);
                Assert.True(saved.serverInventoryDataObject.ManualUpdate);
                Assert.False(saved.serverRemoteControlDataObject.SystemTray);
                Assert.True(ServerCfgPanelManager.IsBMCEnabled(idn));

                Assert.True(ServerCfgPanelManager.RenameConfiguration(renamed, name, false));
                Assert.Equal(renamed, ClientCfgPanelManager.GetConfigurationName(idn));
                Assert.True(ServerCfgPanelManager.SetDefaultConfiguration(renamed, true, OSType.WinServer));
                Assert.Equal(1, Convert.ToInt32(db.ExecuteScalarP("SELECT DefaultConfig FROM ClientConfig WHERE ClientConfig_Idn = ?", 0, idn)));
                Assert.True(ServerCfgPanelManager.DeleteConfiguration(renamed));
                Assert.Equal(-1, ClientCfgPanelManager.GetConfigurationIdnFromName(renamed));
            }
            finally
            {
                Delete(name);
                Delete(renamed);
            }
        }

        [Fact]
        public void OkOnAServerConfigurationDeletedMeanwhileReportsItUnsaved()
        {
            string name = Unique("i24d_srv");
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "010_ClientConfig", "src"))) root = Path.GetDirectoryName(root);
            int idn = CyviViaDatabase.Get().ExecuteInsertP("ClientConfig", new[] { "Name", "Settings", "DefaultConfig", "OsType" }, name,
                File.ReadAllText(Path.Combine(root, "010_ClientConfig", "src", "DefaultServer.xml")), 0, (int)OSType.WinServer);
            ServerCfgPanelManager pm = new ServerCfgPanelManager();
            pm.Idn = idn;
            pm.Name = name;
            Assert.True(pm.OnLoad(new Hashtable()));
            // Another console deletes it while its sheet is open.
            Delete(name);

            Assert.False(pm.OnOk(new Hashtable()));
            Assert.Equal(-1, ClientCfgPanelManager.GetConfigurationIdnFromName(name));
        }

        [Fact]
        public void OlderSchedulerSettingsKeepTheirLoginAndIpChangeTasks()
        {
            XmlDocument settings = new XmlDocument();
            settings.LoadXml("<ClientConfig><APMLocalSchedulerSettings StartTime=\"2024-01-01 08:00\" RunSilently=\"true\" OnIpChange=\"true\" /></ClientConfig>");
            ApmLocalSchedulerDataObject scheduler = new ApmLocalSchedulerDataObject();

            Assert.True(scheduler.OnLoad(settings));
            Assert.True(scheduler.UserLoggedIn);
            Assert.True(scheduler.IPCheck);
        }

        [Fact]
        public void ALinuxConfigurationWritesItsAgentsSettingsAndInstallScript()
        {
            string name = Unique("i24lnx");
            string dir = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "linuxcfg.ini"), "[Common]\nVersion=1\n[AgentConfig]\nStale=1\n");
            try
            {
                LinuxClientCfgPanelManager pm = new LinuxClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                pm.NixConfigSettingsObject.InstallVulscan = true;
                pm.NixConfigSettingsObject.InstallMonitoring = false;
                ClientCfgPanelManager.LDLogonDir = dir;
                Assert.True(pm.OnOk(new Hashtable()));
                string settings = CyviViaDatabase.Get().ExecuteRowP("SELECT Settings FROM ClientConfig WHERE Name = ?", name)["Settings"].ToString();

                Assert.True(LinuxClientCfgPanelManager.BuildConfigurationFiles(name, settings));
                string ini = File.ReadAllText(Path.Combine(dir, name + ".ini"));
                Assert.Contains("Version=1", ini);
                Assert.DoesNotContain("Stale=1", ini);
                Assert.Contains("InstallVulnerabilityReporterAgentry=true", ini);
                Assert.Contains("InstallMonitoringAgentry=false", ini);
                Assert.Contains("OutputBaseFilename=" + name, ini);
                Assert.Contains("INSTALLVULNERABILITYREPORTERAGENTRY='true'", File.ReadAllText(Path.Combine(dir, name + ".sh")));
            }
            finally
            {
                ClientCfgPanelManager.LDLogonDir = "";
                Delete(name);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TheAgentsInstallIniComesFromTheCoresTemplateWithTheChosenComponents()
        {
            string name = Unique("i24ini");
            string dir = DB.LDLogonPath;
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "ntstacfg.ini");
            bool ownTemplate = !File.Exists(template);
            if (ownTemplate)
                File.WriteAllText(template, "[Products]\r\nRC=NO, Remote Control\r\nESD=NO, Enhanced Software Distribution\r\nAH=YES, Application Healing\r\n[Common Files]\r\nFILE1=ntstacfg.ini\r\n");
            string ini = Path.Combine(dir, name + ".ini");
            try
            {
                ClientCfgPanelManager pm = new ClientCfgPanelManager();
                pm.Name = name;
                pm.RemoteControlActive = true;
                pm.SoftwareDistributionActive = false;
                Assert.True(pm.CreateIni());

                INIParser products = new INIParser(ini, "Products");
                Assert.Equal("YES, Remote Control", products.csGetPrivateProfileString("RC"));
                Assert.Equal("NO, Enhanced Software Distribution", products.csGetPrivateProfileString("ESD"));
                Assert.Equal("", products.csGetPrivateProfileString("AH"));
                INIParser files = new INIParser(ini, "Common Files");
                Assert.Equal(name + ".msi", files.csGetPrivateProfileString("FILE100"));
                Assert.Contains("FILE1=ntstacfg.ini", File.ReadAllText(ini));
            }
            finally
            {
                File.Delete(ini);
                if (ownTemplate)
                    File.Delete(template);
            }
        }

        [Fact]
        public void AWideReadGivesALongValueWhole()
        {
            string ini = Path.GetTempFileName();
            string value = new string('f', 300);
            File.WriteAllText(ini, "[Forms]\r\nFormName=" + value + "\r\n");
            try
            {
                Assert.Equal(value, new INIParser(ini, "Forms").csGetPrivateProfileStringW("FormName"));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void ANumberedKeyFollowsTheSectionsHighestNumber()
        {
            string ini = Path.GetTempFileName();
            File.WriteAllText(ini, "[Component Order]\r\n(WINNT)C1=Common Base Agent\r\n(WINNT)C3=Enhanced Software Distribution\r\n");
            try
            {
                INIParser order = new INIParser(ini, "Component Order");
                Assert.True(order.csWritePrivateProfileStringWithMaxKey("(WINNT)", "Watcher"));
                Assert.Equal("Enhanced Software Distribution", order.csGetPrivateProfileString("(WINNT)C3"));
                Assert.Equal("Watcher", order.csGetPrivateProfileString("(WINNT)C4"));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        private static string Run(string file, string args)
        {
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo(file, args);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void TheAgentsPackageIsTheCoresTemplateWithTheConfigurationsSettings()
        {
            string name = Unique("i24msi");
            string dir = DB.LDLogonPath;
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "cba8inst.in_");
            bool ownTemplate = !File.Exists(template);
            string wxs = Path.Combine(Path.GetTempPath(), name + ".wxs");
            if (ownTemplate)
            {
                File.WriteAllText(wxs, "<?xml version=\"1.0\"?><Wix xmlns=\"http://schemas.microsoft.com/wix/2006/wi\"><Product Id=\"*\" Name=\"Agent\" Language=\"1033\" Version=\"1.0.0\" Manufacturer=\"Suite\" UpgradeCode=\"11111111-2222-3333-4444-555555555555\"><Package InstallerVersion=\"200\" Compressed=\"yes\" /><Directory Id=\"TARGETDIR\" Name=\"SourceDir\"><Directory Id=\"ProgramFilesFolder\"><Directory Id=\"LDCLIENT\" Name=\"Agent\"><Component Id=\"AgentSettings\" Guid=\"66666666-7777-8888-9999-000000000000\"><RegistryValue Root=\"HKLM\" Key=\"SOFTWARE\\CyviVia\" Name=\"Agent\" Value=\"1\" Type=\"string\" KeyPath=\"yes\" /></Component></Directory></Directory></Directory><Feature Id=\"Agent\" Level=\"1\"><ComponentRef Id=\"AgentSettings\" /></Feature></Product></Wix>");
                Run("wixl", "-o \"" + template + "\" \"" + wxs + "\"");
            }
            string msi = Path.Combine(dir, name + ".msi");
            try
            {
                ClientCfgPanelManager pm = new ClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                pm.SoftwareDistributionActive = true;
                Assert.True(pm.BuildMsiFromDataObject());

                string registry = Run("msiinfo", "export \"" + msi + "\" Registry");
                Assert.Contains("SOFTWARE\\CyviVia\tAgent\t1", registry);
                Assert.Contains("SOFTWARE\\CyviVia\\ManagementSuite\\WinClient\tConfiguration Name\t" + name, registry);
            }
            finally
            {
                File.Delete(msi);
                File.Delete(wxs);
                if (ownTemplate)
                    File.Delete(template);
            }
        }
    }
}
