using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Mobile.Business.Database;
using Mobile.Public;
using MasterEditor.Web.Services.Android;
using Tests.BrateLin;
using Tests.MobileBusinessDatabasePart;
using Tests.MobileWcfServicePart;
using VistaDB.Provider;
using Xunit;
using Quality = MasterEditor.Web.Services.Android.AndroidPasscodePayload.AndroidPasswordQuality;

namespace Tests.AndroidConfigPart
{
    /// <summary>
    /// The Android agent's configuration page (089) on the web host: its update manifest, its
    /// template with this machine's addresses, and the policies of the device's profile from the
    /// core (033 through 004's client), merged.
    /// </summary>
    [Collection("Mobility database")]
    public class AndroidConfigTests
    {
        const string Page = "/AndroidConfig/androidconfig.aspx?deviceid=";

        static string Get(string query)
        {
            HttpStatusCode status;
            string body = DeviceServices.Get(Page + query, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            return body;
        }

        static string Key(XElement config, string key)
        {
            return config.Elements("add").Single(a => (string)a.Attribute("key") == key).Value;
        }

        [Fact]
        public void Device_gets_the_update_manifest_then_the_template_and_once_reset_an_empty_config()
        {
            DeviceServices.Ensure();
            string id = "89" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Assert.Equal("<update><file name=\"/config.xml\" source=\"androidconfig.aspx?deviceid=" + id + "%26x\" /></update>", Get(id + "%26x&update=1"));

            RegisterDeviceTests.Enrol(id);
            XElement config = XElement.Parse(Get(id));
            Assert.Equal("http://127.0.0.1:18080/LDAndroidWebService/AssetInventoryService.asmx", Key(config, "custom_collector_soap_server"));
            Assert.Equal("http://127.0.0.1:18080/LDC2DMRegister/RegisterDevice.aspx", Key(config, "custom_c2dm_register_url"));
            Assert.Equal("0", Key(config, "plugin_policy_option_minimum_password_length"));

            using (var c = new VistaDBConnection("Data Source=" + DeviceServices.DatabaseFile))
            {
                c.Open();
                var cmd = new VistaDBCommand { Connection = c, CommandText = "UPDATE Device SET Enrolled = 2 WHERE DeviceID = @DeviceID" };
                cmd.Parameters.AddWithValue("@DeviceID", id);
                cmd.ExecuteNonQuery();
            }
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><config></config>", Get(id));
        }

        static string Passcode(Quality quality, int length, int failed, int inactivity, int history, int letters)
        {
            var p = new AndroidPasscodePayload
            {
                PayloadUUID = Guid.NewGuid().ToString(), PayloadDisplayName = "Android passcode", MinPswdQuality = quality, MinLength = length,
                MaxFailedAttempts = failed, MaxInactivity = inactivity, MaxPINAgeInSeconds = 0, PINHistory = history, MinPswdLetters = letters,
                MinPswdNums = 0, MinPswdSymbols = 0, MinPswdNonLetters = 0, MinPswdUpperChars = 0, MinPswdLowerChars = 0
            };
            new ME_AndroidPasscodeService().UpdatePayload(p);
            return p.PayloadUUID;
        }

        static string DeviceOptions(int encryption, int camera)
        {
            var p = new AndroidDeviceOptionsPayload { PayloadUUID = Guid.NewGuid().ToString(), PayloadDisplayName = "Android options", EncryptionLevel = encryption, DisableCamera = camera };
            new ME_AndroidDeviceOptionsService().UpdatePayload(p);
            return p.PayloadUUID;
        }

        [Fact]
        public void Config_carries_the_strictest_value_of_each_policy_setting_of_the_devices_profile()
        {
            MobilityHost.EnsureRunning();
            string id = "89" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string[] payloads =
            {
                Passcode(Quality.NUMERIC, 6, 10, 0, 5, 1), Passcode(Quality.ALPHABETIC, 8, 5, 300, 0, 2),
                DeviceOptions(2, 1), DeviceOptions(4, 2)
            };
            IDevicePolicySettingsDb policies = DevicePolicySettingsDb.GetInstance("Default", "Default");
            var policy = new MobileDevicePolicy { Name = "Android " + id, Description = "tests", Rank = -1 };
            foreach (string p in payloads) policy.ConfigurationIDs.Add(p);
            int policyId = policies.AddDevicePolicy(policy);
            int entry = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", "cn=alice,ou=People,dc=suite,dc=test", "alice", "user"));
            ADEntryPoliciesDb.GetInstance().SetPolicy(entry, policyId);
            int device = MobileDb.AddDevice(id, "Android", "alice@suite.test", scanType: "Mobile Agent");
            try
            {
                XElement config = XElement.Parse(Get(id));
                Assert.Equal(new[] { "3", "8", "300", "5", "0", "5", "2", "0" }, new[] { "minimum_password_quality", "minimum_password_length",
                    "maximum_inactivity_time", "maximum_failed_passwords", "maximum_password_age", "password_history_length",
                    "minimum_password_letters", "minimum_password_numbers" }.Select(k => Key(config, "plugin_policy_option_" + k)));
                Assert.Equal("1", Key(config, "plugin_policy_option_device_cameras_disabled"));
                Assert.Equal("4", Key(config, "plugin_policy_option_storage_encryption_level"));
            }
            finally
            {
                MobileDb.DeleteDevice(device);
                ADEntryDb.GetInstance().Delete(entry);
                policies.DeleteDevicePolicy(policyId);
                foreach (string p in payloads) MobileDb.Execute("DELETE FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", p);
            }
        }
    }
}
