using System;
using System.IO;
using System.Messaging;
using System.Net;
using Microsoft.Win32;
using Mobile.Business.Database;
using Mobile.MDMSecureClient;
using Mobile.Public;
using Mobile.Public.Profiles;
using Selmelin.CommandClassLibrary;
using Tests.MobileBusinessDatabasePart;
using Tests.MobileWcfServicePart;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.MDMSecureClientPart
{
    /// <summary>
    /// 004's Caller asking the MDM secure service (033) on the web host over HTTPS with the run's
    /// client certificate (mobility/start-mobility.sh: LDWM CoreServer, MDMClientCert and the
    /// certificates in Mono's machine stores), with devices, policies and directory users made here, and
    /// the directory as ldap/start-directory.sh registers it.
    /// </summary>
    [Collection("Mobility database")]
    public class CallerTests : IDisposable
    {
        const string AliceDn = "cn=alice,ou=People,dc=suite,dc=test";
        readonly string deviceId = "mdm-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        readonly string payload = Guid.NewGuid().ToString();
        readonly int device, policy, entry;
        readonly IDevicePolicySettingsDb policies = DevicePolicySettingsDb.GetInstance("Default", "Default");

        public CallerTests()
        {
            MobilityHost.EnsureRunning();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CyviVia\Mobility"))
                key.SetValue("MDMClientCert", "Mobility Test CA");
            // Mono hands a kept connection to the core (from a test without certificates) on to the next request.
            string core = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\CyviVia\LDWM").GetValue("CoreServer");
            ServicePointManager.FindServicePoint(new Uri("https://" + core)).CloseConnectionGroup("");
            MobileDb.Execute("INSERT INTO O_MobileProfileConfigItem (PayloadUUID, PayloadIdentifier, PayloadDisplayName, PayloadType, PayloadVersion, PayloadBlob) VALUES (?, ?, ?, ?, ?, ?)",
                payload, "com.suite.wifi." + payload, "Office Wi-Fi", "com.apple.wifi.managed", 1, "blob");
            var p = new MobileDevicePolicy { Name = "MDM " + payload, Description = "tests", Rank = -1 };
            p.ConfigurationIDs.Add(payload);
            policy = policies.AddDevicePolicy(p);
            entry = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", AliceDn, "alice", "user"));
            ADEntryPoliciesDb.GetInstance().SetPolicy(entry, policy);
            // The device's user as an iOS agent's inventory names it: account and domain (NetBIOS name).
            device = MobileDb.AddDevice(deviceId, "IOS", @"SUITE\alice", scanType: "Mobile Agent", mdmToken: "token-" + deviceId);
        }

        public void Dispose()
        {
            policies.DeleteDevicePolicy(policy);
            ADEntryDb.GetInstance().Delete(entry);
            MobileDb.DeleteDevice(device);
            MobileDb.Execute("DELETE FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", payload);
        }

        [Fact]
        public void A_device_gets_the_profile_of_its_directory_user()
        {
            Caller caller = Caller.GetCaller();

            Assert.Equal(new[] { policy }, caller.MDMDeviceProfileIDs(deviceId).ProfileIDs);
            GeneralDeviceProfile profile = Assert.Single(caller.MDMDeviceProfiles(deviceId).ProfileList);
            Assert.Equal("MDM " + payload, profile.Name);
            Assert.Equal("Office Wi-Fi", Assert.Single(profile.GeneralPayloads).PayloadDisplayName);
            Assert.Equal("MDM " + payload, caller.MDMDeviceProfile(policy).Name);
            Assert.Equal("com.suite.wifi." + payload, caller.MDMGeneralPayload(payload).PayloadIdentifier);
            Assert.Empty(caller.MDMDeviceProfiles("unknown-device").ProfileList);
        }

        [Fact]
        public void The_enrolment_settings_asked_for_come_back()
        {
            MobileDb.Execute("INSERT INTO MobileIOSEnrollment (Name, Organization) VALUES (?, ?)", "First " + payload, "Suite");
            MobileDb.Execute("INSERT INTO MobileIOSEnrollment (Name, Organization) VALUES (?, ?)", "Second " + payload, "Suite");
            int second = Convert.ToInt32(MobileDb.Scalar("SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment WHERE Name = ?", "Second " + payload));
            try
            {
                Assert.Equal("Second " + payload, Caller.GetCaller().MDMEnrollmentSettings(second).Name);
            }
            finally { MobileDb.Execute("DELETE FROM MobileIOSEnrollment WHERE Name LIKE ?", "% " + payload); }
        }

        [Fact]
        public void Enrolment_white_lists_an_agent_device_when_only_selected_devices_may_connect()
        {
            IConnectionRuleDb rules = ConnectionRuleDb.GetInstance();
            string blockType = rules.GetBlockType();
            rules.SetBlockType(EnumBlockType.AllowSelected.ToString());
            try
            {
                Caller caller = Caller.GetCaller();
                Assert.True(caller.DeviceHasEnrolled(deviceId));
                Assert.True(caller.DeviceHasEnrolledIdn(device));
                Assert.False(caller.DeviceHasEnrolled("unknown-device"));
                Assert.True(caller.DeviceHasUnEnrolled(deviceId));
            }
            finally { rules.SetBlockType(blockType); }
            Assert.Contains(CommandsDb.GetInstance().GetAllCommands(), c => c.Type == "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2010" && c.Data.Contains(deviceId));
        }

        [Fact]
        public void Unmanaging_clears_the_flag_and_tells_the_command_server()
        {
            // The notice goes to https://<core>/MobileCommandService/ (025's web app) through the TLS
            // front, without a Content-Type; 025 unmanages the token's device (an iOS device here)
            // through the command web service, which queues the command for the MDM service.
            string token = "token-" + deviceId;
            MobileDb.Execute("UPDATE O_MobileIdentity SET PlatformType = ?, UDID = ?, MdmMagic = ? WHERE Computer_Idn = ?", 4, "udid-" + deviceId, "magic", device);
            MdmWeb.Drain(@".\Private$\DemandCommand");

            Caller.GetCaller().UnManage(token);

            Assert.Equal(0, Convert.ToInt32(MobileDb.Scalar("SELECT Managed FROM O_MobileIdentity WHERE MdmDeviceToken = ?", token)));
            DemandCommand command = null;
            for (int i = 0; i < 5 && (command == null || command.UDID != "udid-" + deviceId); i++)
                using (Message m = MdmWeb.Receive(@".\Private$\DemandCommand", typeof(DemandCommand), typeof(DemandCommand_2)))
                    command = m == null ? null : m.Body as DemandCommand;
            Assert.NotNull(command);
            Assert.Equal(new[] { "udid-" + deviceId, token, "UnManage" }, new[] { command.UDID, command.Token, command.CommandType });
        }

        [Fact]
        public void The_core_name_is_found_under_Wow6432Node_when_only_that_key_is_there()
        {
            // A registry of its own, read by a domain of its own (Mono reads MONO_REGISTRY_PATH once a domain).
            string registry = Path.Combine(Path.GetTempPath(), "wow64-" + Guid.NewGuid().ToString("N"));
            string key = Path.Combine(registry, "LocalMachine", "software", "wow6432node", "intel", "cyvivia", "ldwm");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"CoreServer\" type=\"string\">core64.suite.test</value></values>");
            string before = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            AppDomain domain = AppDomain.CreateDomain("Wow6432Node", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.DoCallBack(CoreNameCaller.Read);
                Assert.Equal("core64.suite.test", domain.GetData("core"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", before);
                AppDomain.Unload(domain);
                Directory.Delete(registry, true);
            }
        }

        class CoreNameCaller : Caller
        {
            public static void Read()
            {
                AppDomain.CurrentDomain.SetData("core", new CoreNameCaller().GetCoreName());
            }
        }

        [Fact]
        public void The_service_refuses_a_client_without_a_certificate_of_the_run()
        {
            var request = (HttpWebRequest)WebRequest.Create(MobilityHost.Https + "/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/DeviceHasEnrolled?deviceId=" + deviceId);
            var e = Assert.Throws<WebException>(() => request.GetResponse());
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)e.Response).StatusCode);
        }
    }
}
