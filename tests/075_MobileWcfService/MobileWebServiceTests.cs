using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Configurations.Wifi;
using Tests.MobileBusinessDatabasePart;
using Xunit;
using Credentials = Mobile.Public.Credentials;

namespace Tests.MobileWcfServicePart
{
    /// <summary>
    /// The mobile web service (075) on the web host, called through 092's HTTPS client, with the
    /// database of db/start-database.sh and the stand-ins of mobility/start-mobility.sh.
    /// </summary>
    [Collection("Mobility database")]
    public class MobileWebServiceTests : IDisposable
    {
        private readonly IMobileWebService ws = MobilityHost.Client();
        private readonly List<int> devices = new List<int>();

        public void Dispose()
        {
            MobileWSProxy.CloseClient(ws);
            devices.ForEach(MobileDb.DeleteDevice);
        }

        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

        int Device(string os, string owner, string deviceId = null, string ownership = null)
        {
            int idn = MobileDb.AddDevice(deviceId ?? Unique("dev"), os, owner, ownership);
            devices.Add(idn);
            return idn;
        }

        static string[] QueuedTypes(int computerIdn)
        {
            return QueuedTypes((string)MobileDb.Scalar("SELECT MobileIdentity FROM MobileDeviceAttributes WHERE Computer_Idn = ?", computerIdn));
        }

        static string[] QueuedTypes(string dataPart)
        {
            return CommandsDb.GetInstance().GetAllCommands().Where(c => c.Data != null && c.Data.Contains(dataPart)).Select(c => c.Type).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void Discovered_devices_are_merged_by_their_ActiveSync_id()
        {
            string owner = Unique("owner") + "@suite.test";
            string easId = Unique("EAS");
            int idn = Device("WindowsMobile", owner, deviceId: easId);
            var found = new Device { DeviceID = easId, OperatingSystem = Mobile.Public.Device.OperatingSystems.WindowsMobile, Carrier = "carrier2", SMTPAddress = owner };

            Assert.Equal(ErrorCodes.Success, MobilityHost.Post<ErrorCodes>("UploadDeviceDiscovery?handlerName=Exchange2010&handlerVersion=1.0", "presentDevices", new List<Device> { found }));

            DeviceUIData merged = Assert.Single(MobilityHost.Post<DeviceUIData[]>("GetDevicesForComputerIds", "computerIds", new[] { idn }));
            Assert.Equal("carrier2", MobileDb.Scalar("SELECT Carrier FROM MobileDeviceAttributes WHERE Computer_Idn = ?", idn));
            Assert.Equal(owner, merged.SMTPAddress);
            Assert.Equal(ErrorCodes.DataFormatError, MobilityHost.Post<ErrorCodes>("UploadDeviceDiscovery?handlerName=Exchange2010&handlerVersion=1.0", "presentDevices", new List<Device>()));
        }

        [Fact]
        public void Devices_are_listed_all_by_owner_and_recent()
        {
            string owner = Unique("owner") + "@suite.test";
            int mine = Device("Android", owner, ownership: "Owned");
            int unowned = Device("IOS", owner, ownership: "Unowned");

            Assert.Contains(mine, ws.GetAllDevices().Select(d => d.Computer_Idn));
            Assert.Equal(new[] { mine }, ws.GetDevicesForUserName(owner).Select(d => d.Computer_Idn));
            Assert.Contains(mine, ws.GetRecentlyDiscoveredDevices().Select(d => d.Computer_Idn));
            Assert.DoesNotContain(unowned, ws.GetRecentlyDiscoveredDevices().Select(d => d.Computer_Idn));
            Assert.Contains(unowned, ws.GetOwnedDevices().Select(d => d.Computer_Idn));
            Assert.Contains(unowned, ws.GetDevicesNotOwned().Select(d => d.Computer_Idn));
            Assert.Contains(owner, ws.GetUsersNames());
        }

        [Fact]
        public void Wipe_and_cancel_wipe_are_queued_only_for_a_caller_with_the_right()
        {
            int idn = Device("IOS", Unique("owner") + "@suite.test");
            // The web server asks for the caller's account and refuses a wrong password.
            Assert.Equal(HttpStatusCode.Unauthorized, MobilityHost.Refusal(() => MobilityHost.Post<object>("PushWipeDeviceRequestUsingComputerIdns", "computerIdns", new[] { idn })));
            Assert.Equal(HttpStatusCode.Unauthorized, MobilityHost.Refusal(() => MobilityHost.Post<object>("PushWipeDeviceRequestUsingComputerIdns", "computerIdns", new[] { idn }, MobilityHost.Account("alice", "wrong"))));
            using (new WebHostRights(MobileRBAConstants.Permissions.Wipe))
                MobilityHost.Post<object>("PushWipeDeviceRequestUsingComputerIdns", "computerIdns", new[] { idn }, MobilityHost.Account("carol"));
            Assert.Empty(QueuedTypes(idn));

            using (new WebHostRights(@"SUITE\alice", MobileRBAConstants.Permissions.Wipe))
            {
                MobilityHost.Post<object>("PushWipeDeviceRequestUsingComputerIdns", "computerIdns", new[] { idn }, MobilityHost.Account("alice"));
                MobilityHost.Post<object>("PushCancelWipeDeviceRequestUsingComputerIdns", "computerIdns", new[] { idn }, MobilityHost.Account("alice"));
                MobilityHost.Post<object>("PushRemovePartnershipRequestUsingComputerIdns", "computerIdns", new[] { idn }, MobilityHost.Account("alice"));
            }
            Assert.Equal(new[] { "Mobile.CancelWipeDevice.Exchange2010", "Mobile.WipeDevice.Exchange2010" }, QueuedTypes(idn));
            string deviceId = (string)MobileDb.Scalar("SELECT DeviceID FROM MobileDeviceAttributes WHERE Computer_Idn = ?", idn);
            Assert.Contains(ws.GetWipedDevicesInfo(), w => w.DeviceID == deviceId && w.DeviceOS == Mobile.Public.Device.OperatingSystems.IOS);
        }

        [Fact]
        public void A_policy_is_added_and_assigned_to_a_directory_entry()
        {
            int config = MobilityHost.Post<int>("AddDeviceConfig?configName=" + Unique("Password"), "config", new PasswordConfig { MinLength = 8, MaxFailuresForWipe = 5 });
            var policy = new MobileDevicePolicy { Name = Unique("Policy "), Description = "tests", Rank = -1 };
            policy.ConfigurationIDs.Add(config);
            int id = MobilityHost.Post<int>("AddDevicePolicy?prettyDefaultPolicyName=Default&prettyDefaultPolicyDescription=Default", "policy", policy);
            try
            {
                MobileDevicePolicy loaded = ws.GetDevicePolicy(id, "Default", "Default", DeviceConfigInfo.PayloadSource.TargetDevice.All);
                Assert.Equal(policy.Name, loaded.Name);
                Assert.Equal(new object[] { config }, loaded.ConfigurationIDs.ToArray());
                // A void operation's reply carries its out parameters by name.
                DeviceConfigInfo configurations = MobilityHost.Member<DeviceConfigInfo>(MobilityHost.PostRaw("GetDeviceConfigurations", "{}"), "info");
                Assert.Contains(configurations.EvritraConfigList, c => c.Identity == config);

                var entry = new ADEntry("suite.test", "CN=" + Unique("user") + ",OU=People,DC=suite,DC=test", "user", "user");
                MobilityHost.Post<object>("SetADEntryPolicy?policyID=" + id, "entry", entry);
                int entryId = 0;
                Assert.True(ADEntryDb.GetInstance().Find(entry.DistinguishedName, ref entryId));
                Assert.Equal(id, ws.GetActiveDirectoryPolicyID(entryId));
                ws.DeleteADEntryPolicy(entryId);
                Assert.Equal(-1, ws.GetActiveDirectoryPolicyID(entryId));
                ADEntryDb.GetInstance().Delete(entryId);
            }
            finally
            {
                ws.DeleteDevicePolicy(id, "Default", "Default");
                ws.DeleteDeviceConfig(config);
            }
        }

        public static IEnumerable<object[]> Configurations()
        {
            yield return new object[] { new PasswordConfig { MinLength = 8, MaxFailuresForWipe = 5, MinQuality = PasswordQuality.AlphaNumberic } };
            yield return new object[] { new WPA2Config { DisplayName = "Office", SSID = "office-net", KeyManagementType = KeyManagement.WPA_PSK, PreSharedKey = "s3cret-psk" } };
            yield return new object[] { new PPTPConfig { Name = "Office VPN", Server = "vpn.suite.test", EnableEncryption = true } };
            yield return new object[] { new EmailServiceConfig { ServerAddress = "mail.suite.test", UserID = "ann", Password = "mail-pass", SSL = true } };
        }

        [Theory]
        [MemberData(nameof(Configurations))]
        public void A_configuration_is_stored_as_xml_and_read_back(DeviceConfig config)
        {
            string name = Unique("Config");
            int id = MobilityHost.Post<int>("AddDeviceConfig?configName=" + Uri.EscapeDataString(name), "config", config);
            try
            {
                EvritraDeviceConfigInfo info = MobilityHost.Post<EvritraDeviceConfigInfo>("GetEvritraDeviceConfigInfo?identity=" + id, null, null);
                // The configuration comes with its out parameter, the stored entry's information.
                byte[] reply = MobilityHost.PostRaw("GetDeviceConfig?identity=" + id, "{}");
                DeviceConfig loaded = MobilityHost.Member<DeviceConfig>(reply, "GetDeviceConfigResult");
                EvritraDeviceConfigInfo configInfo = MobilityHost.Member<EvritraDeviceConfigInfo>(reply, "configInfo");
                Assert.Equal(new[] { name, config.ConfigTypeName() }, new[] { configInfo.Name, configInfo.ConfigType });
                Assert.Equal(name, info.Name);
                Assert.Equal(config.ConfigTypeName(), info.ConfigType);
                Assert.IsType(config.GetType(), loaded);
                string type, xml, loadedXml;
                bool multiple;
                DeviceConfigInfo.PayloadSource.TargetDevice target;
                DeviceConfig.ToTypeAndXml(config, out type, out multiple, out xml, out target);
                DeviceConfig.ToTypeAndXml(loaded, out type, out multiple, out loadedXml, out target);
                Assert.Equal(xml, loadedXml);
                Assert.Equal(id, ws.GetDeviceConfigIdentity(name));
            }
            finally { ws.DeleteDeviceConfig(id); }
        }

        [Fact]
        public void Connection_rules_exceptions_and_mailbox_rules_are_kept()
        {
            string blockType = ws.GetBlockType();
            try
            {
                Assert.True(ws.SetBlockType(EnumBlockType.BlockSelected.ToString()));
                Assert.Equal("BlockSelected", ws.GetBlockType());
            }
            finally { ws.SetBlockType(blockType); }

            string name = Unique("Exception ");
            int exception = ws.AddMailboxException(name, "Exchange2010");
            try
            {
                Assert.Equal(exception, ws.GetIdentityByName(name));
                Assert.Contains(name, ws.GetExceptionNames());
                MobilityHost.Post<object>("UpdateMailboxRuleList?exceptionIdn=" + exception, "data", new ActiveSyncDevicePermissionData { AllowedDeviceIDs = new[] { "A1", "A2" }, DeniedDeviceIDs = new[] { "D1" } });
                ActiveSyncDevicePermissionData rules = ws.GetMailboxRuleList(exception);
                Assert.Equal(new[] { "A1", "A2" }, rules.AllowedDeviceIDs.OrderBy(d => d));
                Assert.Equal(new[] { "D1" }, rules.DeniedDeviceIDs);

                var entry = new ADEntry("suite.test", "CN=" + Unique("group") + ",OU=Groups,DC=suite,DC=test", "group", "group");
                int entryId = ADEntryDb.GetInstance().Add(entry);
                ws.SetException(entryId, exception);
                // The ref parameter comes back beside the result, as .NET's wrapped JSON carries it
                // (which Mono's REST client cannot read).
                string find = "FindException?identity=" + entryId + "&exceptionID=0";
                byte[] reply = MobilityHost.GetRaw(find);
                Assert.True(MobilityHost.Member<bool>(reply, "FindExceptionResult"));
                Assert.Equal(exception, MobilityHost.Member<int>(reply, "exceptionID"));
                Assert.Contains(entryId, MobilityHost.Post<int[]>("GetIdentitiesWithException?filter=Groups", null, null));
                Assert.DoesNotContain(entryId, MobilityHost.Post<int[]>("GetIdentitiesWithException?filter=Users", null, null));
                ws.DeleteAllWithExceptionID(exception);
                Assert.False(MobilityHost.Member<bool>(MobilityHost.GetRaw(find), "FindExceptionResult"));
                ADEntryDb.GetInstance().Delete(entryId);
            }
            finally
            {
                ws.ClearMailboxRuleList(exception);
                ws.DeleteMailboxException(name);
            }
            Assert.Equal(-1, ws.GetIdentityByName(name));
        }

        [Fact]
        public void Credentials_are_stored_for_a_caller_with_the_settings_right_and_checked_against_the_servers()
        {
            string store = "StoreExchange2010Credentials?serverName=localhost:18446&userName=" + Uri.EscapeDataString(@"SUITE\exadmin") + "&password=" + Uri.EscapeDataString("Exchange2010!");
            MobilityHost.GetRaw(store, MobilityHost.Account("carol"));
            Assert.NotEqual("exadmin", ws.GetExchange2010Credentials().UserName);
            var bes = new Credentials("localhost:18445", "localhost:18445", @"SUITE\besadmin", "BesAdmin5!".ToSecureString());
            using (new WebHostRights(@"SUITE\alice", MobileRBAConstants.Permissions.Mobility))
            {
                MobilityHost.GetRaw(store, MobilityHost.Account("alice"));
                MobilityHost.Post<object>("StoreBESCredentials", "Creds", new[] { bes }, MobilityHost.Account("alice"));
            }
            try
            {
                Credentials exchange = ws.GetExchange2010Credentials();
                Assert.Equal("SUITE", exchange.Domain);
                Assert.Equal("exadmin", exchange.UserName);
                Assert.True(MobilityHost.Post<bool>("CheckExchange2010Credentials", "credentials", exchange));
                exchange.Password = "wrong";
                Assert.False(MobilityHost.Post<bool>("CheckExchange2010Credentials", "credentials", exchange));

                Credentials stored = Assert.Single(ws.GetBESCredentials(), c => c.ServerName == "localhost:18445");
                Assert.Equal("BesAdmin5!", stored.Password);
                Assert.True(MobilityHost.Post<bool>("CheckBESCredentials", "credentials", stored));
            }
            finally
            {
                foreach (string key in new[] { "Ex2010_ServerName", "Ex2010_UserName", "Ex2010_UserDomain", "Ex2010_Password", "BESCredentials_localhost:18445" })
                    CommandsDb.GetInstance().DeleteSupportingData(key);
            }
        }

        [Fact]
        public void An_enrolled_device_is_white_listed_only_when_selected_devices_may_connect()
        {
            string easId = Unique("EAS");
            int idn = Device("IOS", Unique("owner") + "@suite.test", deviceId: easId);
            string blockType = ws.GetBlockType();
            try
            {
                ws.SetBlockType(EnumBlockType.Block.ToString());
                Assert.False(ws.DeviceHasEnrolled(idn));
                Assert.Empty(QueuedTypes(easId));

                ws.SetBlockType(EnumBlockType.AllowSelected.ToString());
                Assert.True(ws.DeviceHasEnrolled(idn));
                Assert.True(ws.DeviceHasUnEnrolled(idn));
                Assert.Equal(new[] { "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2010", "Mobile.RemoveActiveSyncDevicesFromWhiteList.Exchange2010" }, QueuedTypes(easId));
            }
            finally { ws.SetBlockType(blockType); }
            var service = new Mobile.WcfService.MobileWebService();
            Assert.True(service.CanEnroll("any device"));
            service.UnEnroll(idn);
        }

        [Fact]
        public void Recurring_discovery_is_scheduled_only_for_a_caller_with_the_settings_right()
        {
            string task = Unique("Mobile discovery ");
            string schedule = "ScheduleRecurringDiscovery?taskName=" + Uri.EscapeDataString(task) + "&userId=1";
            try
            {
                Assert.Equal(-1, MobilityHost.Member<int>(MobilityHost.GetRaw(schedule, MobilityHost.Account("carol")), "ScheduleRecurringDiscoveryResult"));
                using (new WebHostRights(@"SUITE\alice", MobileRBAConstants.Permissions.Mobility))
                    Assert.True(MobilityHost.Member<int>(MobilityHost.GetRaw(schedule, MobilityHost.Account("alice")), "ScheduleRecurringDiscoveryResult") > 0);
                Assert.Equal(task, MobileDb.Scalar("SELECT TASK_NAME FROM LD_TASK WHERE TASK_NAME = ?", task));
            }
            finally
            {
                MobileDb.Execute("DELETE FROM LD_TASK WHERE TASK_NAME = ?", task);
            }
        }

        [Fact]
        public void A_directory_users_policy_is_found_through_its_group_with_directory_credentials()
        {
            const string helpdesk = "cn=Helpdesk,ou=Groups,dc=suite,dc=test";
            var policy = new MobileDevicePolicy { Name = Unique("Policy "), Description = "tests", Rank = -1 };
            int id = MobilityHost.Post<int>("AddDevicePolicy?prettyDefaultPolicyName=Default&prettyDefaultPolicyDescription=Default", "policy", policy);
            int group = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", helpdesk, "Helpdesk", "group"));
            try
            {
                ADEntryPoliciesDb.GetInstance().SetPolicy(group, id);
                // The console's form: the simple parameters in the query, the map in the body.
                byte[] reply = MobilityHost.PostRaw("GetPolicyName?domainName=127.0.0.1&userName=" + Uri.EscapeDataString("cn=admin,dc=suite,dc=test") + "&password=DirAdmin1&distinguishedName="
                    + Uri.EscapeDataString("cn=bob,ou=People,dc=suite,dc=test") + "&prettyDefaultPolicyName=Default&prettyDefaultPolicyDescription=Default", "{\"distinguishedNameToPolicyMap\":null}");
                Assert.True(MobilityHost.Member<bool>(reply, "GetPolicyNameResult"));
                Assert.Equal(policy.Name, MobilityHost.Member<string>(reply, "policyName"));
                Assert.Equal(helpdesk, MobilityHost.Member<string>(reply, "inheritedFrom"), StringComparer.OrdinalIgnoreCase);
            }
            finally
            {
                DevicePolicySettingsDb.GetInstance("Default", "Default").DeleteDevicePolicy(id);
                ADEntryDb.GetInstance().Delete(group);
            }
        }

        [Fact]
        public void AnUnreadableRequestIsAnsweredWith500AndTheHostKeepsServing()
        {
            // A config whose __type names no known contract fails in the service's deserializer.
            var ex = Assert.Throws<System.Net.WebException>(() => MobilityHost.PostRaw("AddDeviceConfig?configName=" + Unique("bad"), "{\"config\":{\"__type\":\"NoSuchConfig:Mobile.Public\"}}"));
            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, ((System.Net.HttpWebResponse)ex.Response).StatusCode);
            Assert.Contains("NoSuchConfig", System.IO.File.ReadAllText(System.IO.Path.Combine(MobilityHost.WebRun, "sites", "Mobility", "log", "Mobile.WcfService.log")));
            Assert.NotNull(MobilityHost.Post<string>("GetBlockType", null, null));
        }
    }
}
