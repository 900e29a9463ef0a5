using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Commands.Public;
using CyviVia.DataServices;
using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.AndroidOem;
using Mobile.Public.Configurations;
using Xunit;

namespace Tests.MobileBusinessDatabasePart
{
    /// <summary>The mobility data layer on the database of db/start-database.sh.</summary>
    [Collection("Mobility database")]
    public class MobileBusinessDatabaseTests
    {
        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

        [Fact]
        public void Devices_are_listed_by_owner_and_ownership_and_read_back()
        {
            string owner = Unique("owner") + "@suite.test";
            int present = MobileDb.AddDevice(Unique("dev"), "Android", owner);
            int gone = MobileDb.AddDevice(Unique("dev"), "IOS", owner, ownership: "Unowned");
            try
            {
                IComputersDb computers = ComputersDb.GetInstance();
                Assert.Contains(computers.GetAllDevices(), d => d.Computer_Idn == present);
                Assert.Equal(new[] { present }, computers.GetDeviceDatasForUserName(owner).Select(d => d.Computer_Idn));
                Assert.Contains(computers.GetDevicesNotOwned(), d => d.Computer_Idn == gone);
                Assert.DoesNotContain(computers.GetDevicesNotOwned(), d => d.Computer_Idn == present);
                Assert.Equal(new[] { present, gone }, computers.GetComputerIdnsForUserNames(new[] { owner }).OrderBy(i => i));

                Device device;
                ServerTypes serverType;
                computers.GetDevice(present, out device, out serverType);
                Assert.Equal(ServerTypes.Exchange2010, serverType);
                Assert.Equal(Device.OperatingSystems.Android, device.OperatingSystem);
                Assert.Equal(owner, device.SMTPAddress);
                Assert.StartsWith("identity-", device.Identity);
            }
            finally { MobileDb.DeleteDevice(present); MobileDb.DeleteDevice(gone); }
        }

        [Fact]
        public void A_device_without_a_scan_type_is_listed()
        {
            string owner = Unique("owner") + "@suite.test";
            int device = MobileDb.AddDevice(Unique("dev"), "Android", owner, scanType: null);
            try
            {
                Assert.Equal(new[] { device }, ComputersDb.GetInstance().GetDeviceDatasForUserName(owner).Select(d => d.Computer_Idn));
            }
            finally { MobileDb.DeleteDevice(device); }
        }

        [Fact]
        public void A_device_without_a_model_is_found_by_its_phone_number()
        {
            string phone = Unique("+1");
            int device = MobileDb.AddDevice(Unique("dev"), "Android", Unique("owner") + "@suite.test", phone: phone);
            try
            {
                Assert.Equal(device, ComputersDb.GetInstance().GetMobileDevicesForPhoneNumber(phone).computerIdn);
            }
            finally { MobileDb.DeleteDevice(device); }
        }

        [Fact]
        public void A_device_without_a_scan_type_has_no_scan_type()
        {
            int device = MobileDb.AddDevice(Unique("dev"), "Android", Unique("owner") + "@suite.test", scanType: null);
            try
            {
                Assert.Null(ComputersDb.GetInstance().GetScanType(device));
            }
            finally { MobileDb.DeleteDevice(device); }
        }

        [Fact]
        public void A_queued_command_goes_through_in_progress_to_finished()
        {
            ICommandsDb commands = CommandsDb.GetInstance();
            string type = Unique("Tests043.");
            string guid = commands.QueueCommand(type, "<data/>", "tester");
            try
            {
                Command queued = Assert.Single(commands.GetCommandsOfTypes(new[] { type }));
                Assert.Equal(CommandState.Unprocessed, queued.State);
                Assert.Equal("tester", queued.Owner);

                Assert.Equal(guid, Assert.Single(commands.GetUnprocessedCommandsAndMarkInProgress(new[] { type })).GUID);
                Assert.Empty(commands.GetUnprocessedCommandsAndMarkInProgress(new[] { type }));
                Assert.Empty(commands.GetSuccessfulCommandsOfTypes(new[] { type }));

                commands.MarkCommandFinished(guid, false, new StatusData { ReturnedData = "done", LogData = "log line" });
                Command finished = Assert.Single(commands.GetSuccessfulCommandsOfTypes(new[] { type }));
                Assert.Equal("done", finished.ReturnedData);
                Assert.Equal("log line", commands.GetLogDataForCommand(guid));
            }
            finally { commands.DeleteCommands(new[] { guid }); }
            Assert.Empty(commands.GetCommandsOfTypes(new[] { type }));
        }

        [Fact]
        public void Queueing_needs_a_type_and_an_owner()
        {
            ICommandsDb commands = CommandsDb.GetInstance();
            Assert.Throws<ArgumentException>(() => commands.QueueCommand("", "x", "owner"));
            Assert.Throws<ArgumentException>(() => commands.QueueCommand("type", "x", null));
        }

        [Fact]
        public void Supporting_data_is_upserted_with_the_last_value_winning()
        {
            ICommandsDb commands = CommandsDb.GetInstance();
            string key = Unique("Tests043.key.");
            try
            {
                commands.InsertSupportingData(new List<string> { key, key }, new List<string> { "1", "2" });
                Assert.Equal("2", commands.GetSupportingDataForKey(key, "none"));
                Assert.Equal("2", commands.GetSupportingData()[key]);
                Assert.Throws<ArgumentException>(() => commands.InsertSupportingData(new List<string> { key }, new List<string>()));
            }
            finally { commands.DeleteSupportingData(key); }
            Assert.Equal("none", commands.GetSupportingDataForKey(key, "none"));
        }

        [Fact]
        public void A_policy_is_added_ranked_and_assigned_to_an_AD_entry()
        {
            IDevicePolicySettingsDb policies = DevicePolicySettingsDb.GetInstance("Default policy", "Applies when nothing else does");
            int defaultId = policies.GetDefaultPolicyID();
            int id = policies.AddDevicePolicy(new MobileDevicePolicy { Name = Unique("Policy "), Description = "d", Rank = -1 });
            IADEntryDb entries = ADEntryDb.GetInstance();
            string dn = "CN=" + Unique("user") + ",OU=People,DC=suite,DC=test";
            int entry = entries.Add(new ADEntry { Name = "user", DistinguishedName = dn, DomainServer = "suite.test", EntryType = "user" });
            try
            {
                Assert.Equal(int.MaxValue, policies.GetDevicePolicyRanking(defaultId));
                Assert.True(policies.GetDevicePolicyRanking(id) < int.MaxValue);
                Assert.Equal(defaultId, policies.GetDefaultPolicyID());
                Assert.StartsWith("Policy ", policies.GetDevicePolicy(id, DeviceConfigInfo.PayloadSource.TargetDevice.All).Name);

                IADEntryPoliciesDb assignments = ADEntryPoliciesDb.GetInstance();
                assignments.SetPolicy(entry, id);
                int found = 0;
                Assert.True(assignments.FindPolicy(entry, ref found));
                Assert.Equal(id, found);
                Assert.Contains(entry, assignments.GetIdentitiesWithPolicy(ADTypeFilter.Users));
                Assert.DoesNotContain(entry, assignments.GetIdentitiesWithPolicy(ADTypeFilter.Groups));
                int same = 0;
                Assert.True(entries.Find(dn, ref same));
                Assert.Equal(entry, same);

                // Deleting the policy hands its entries back to the default policy.
                policies.DeleteDevicePolicy(id);
                Assert.False(assignments.FindPolicy(entry, ref found));
                Assert.Throws<Exception>(() => policies.DeleteDevicePolicy(defaultId));
            }
            finally { entries.Delete(entry); }
        }

        [Fact]
        public void Connection_rules_pins_keys_and_tenants_are_kept()
        {
            IConnectionRuleDb rules = ConnectionRuleDb.GetInstance();
            string before = rules.GetBlockType();
            Assert.NotNull(before);
            try
            {
                Assert.True(rules.SetBlockType("white_list"));
                Assert.Equal("white_list", rules.GetBlockType());
            }
            finally { rules.SetBlockType(before); }

            string user = Unique("User");
            MobilePinDb.Create().StorePin(new Pin { PIN = "123456", CreationDate = DateTime.UtcNow, User = user, LDAPName = "CN=" + user });
            MobilePinUserInfo pin = MobilePinDb.Create().GetDataForUser(user.ToUpper());
            Assert.Equal("123456", pin.Pin);
            Assert.Equal("CN=" + user, pin.DistinguishedName);
            MobilePinDb.Create().DeletePinsOlderThanDate(DateTime.UtcNow.AddDays(1));
            Assert.Throws<ArgumentException>(() => MobilePinDb.Create().GetDataForUser(user));

            string hash = Unique("HASH");
            MobileKeyDb.Create().SavePublicKeyForUser(hash, "<RSAKeyValue/>", "CN=" + user);
            Assert.Equal("CN=" + user, MobileKeyDb.Create().GetInfoForHash(hash).DistinguishedName);
            MobileDb.Execute("DELETE FROM MobileKeys WHERE PublicKeyHash = ?", hash);

            string tenant = Unique("Tenant");
            int tenantId = new TenantDb(tenant, "mdm1").id;
            Assert.True(tenantId > 0);
            Assert.Equal(tenantId, new TenantDb(tenant, "mdm2").id);
            Assert.Same(TenantsDb.getTenant(tenant, "mdm1"), TenantsDb.getTenant(tenant, "mdm1"));
            MobileDb.Execute("DELETE FROM MobileTenant WHERE TenantName = ?", tenant);
        }

        [Fact]
        public void A_setting_made_before_any_read_is_stored()
        {
            IDatabase db = DBProvider.GetDatabaseInstance();
            DataTable saved = db.ExecuteDataTable("SELECT * FROM MobileConnectionRule");
            db.ExecuteNonQuery("DELETE FROM MobileConnectionRule");
            try
            {
                IConnectionRuleDb rules = ConnectionRuleDb.GetInstance();
                Assert.True(rules.SetMDMServer("mdm.suite.test"));
                Assert.Equal("mdm.suite.test", rules.GetMDMServer());
            }
            finally
            {
                db.ExecuteNonQuery("DELETE FROM MobileConnectionRule");
                foreach (DataRow row in saved.Rows)
                    db.ExecuteNonQuery("INSERT INTO MobileConnectionRule VALUES (?, ?, ?, ?, ?)", row.ItemArray);
                db.Dispose();
            }
        }

        [Fact]
        public void Recurring_discovery_is_scheduled_as_one_task_per_name()
        {
            // With the "Execute INI Script" snap-in that db/schema.sql seeds.
            string task = Unique("Mobile discovery ");
            try
            {
                int id = new Mobile.Business.Database.Settings().ScheduleRecurringDiscovery(task, 1);
                Assert.True(id > 0);
                Assert.Equal(id, new Mobile.Business.Database.Settings().ScheduleRecurringDiscovery(task, 1));
                Assert.Equal(task, MobileDb.Scalar("SELECT TASK_NAME FROM LD_TASK WHERE LD_TASK_IDN = ?", id));
            }
            finally
            {
                MobileDb.Execute("DELETE FROM LD_TASK WHERE TASK_NAME = ?", task);
            }
        }
    }
}
