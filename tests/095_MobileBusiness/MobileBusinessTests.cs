using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using Commands.Public;
using InventoryCollector;
using Mobile.Business;
using Mobile.Business.AndroidOem;
using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.AndroidOem;
using Xunit;

namespace Tests.MobileBusinessPart
{
    /// <summary>
    /// The mobility business layer in process, on the database of db/start-database.sh and the
    /// stand-ins of mobility/start-mobility.sh (Exchange 2010 PowerShell on localhost:18446, the
    /// BlackBerry administration service on localhost:18445, the core's HTTP front for scans).
    /// </summary>
    [Collection("Mobility database")]
    public class MobileBusinessTests
    {
        const string ExchangeUser = @"SUITE\exadmin", ExchangePassword = "Exchange2010!";
        const string BesHost = "localhost:18445", BesUser = @"SUITE\besadmin", BesPassword = "BesAdmin5!";
        const string DirAdmin = "cn=admin,dc=suite,dc=test", HelpdeskDn = "cn=Helpdesk,ou=Groups,dc=suite,dc=test";

        static MobileBusinessTests() { Tests.MobileWcfServicePart.MobilityHost.EnsureRunning(); }

        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 10); }

        [Fact]
        public void A_command_is_wrapped_and_its_data_read_back()
        {
            IMobileFactory factory = MobileFactory.Get();
            Assert.IsType<CommandsDb>(factory.CommandDb);
            var device = new Device("identity-1") { DeviceID = "D1", SMTPAddress = "ann@suite.test" };
            Command command = MobileCommand.CreateCommand(new WipeDeviceCommandData(device, "admin@suite.test"), "Mobile.WipeDevice.Exchange2010");

            WipeDeviceCommandData data = MobileCommand.WrapCommand(command).AsWipeDeviceCommandData();
            Assert.Equal("identity-1", data.DeviceToWipe.Identity);
            Assert.Equal("admin@suite.test", data.NotificationEmailAddress);
            Assert.Equal("Mobile.WipeDevice.Exchange2010", command.Type);
            Assert.NotNull(MobileCommand.WrapCommand(new Command()).AsGetDevicesCommandData());
        }

        [Fact]
        public void Exchange_2010_credentials_are_stored_encrypted_and_checked_against_the_server()
        {
            Exchange2010Credentials.StoreExchangeCredentials("localhost:18446", ExchangeUser, ExchangePassword);
            try
            {
                Assert.DoesNotContain(ExchangePassword, CommandsDb.GetInstance().GetSupportingDataForKey("Ex2010_Password", ""));
                Credentials stored = Exchange2010Credentials.GetExchangeCredentials();
                Assert.Equal("SUITE", stored.Domain);
                Assert.Equal("exadmin", stored.UserName);
                Assert.Equal(ExchangePassword, stored.Password);
                Assert.True(Exchange2010Credentials.ValidateExchangeCredentials(stored));
                Assert.False(Exchange2010Credentials.ValidateExchangeCredentials("localhost:18446", ExchangeUser, "wrong".ToSecureString()));
                // An address (not a name) is reached over https.
                Assert.False(Exchange2010Credentials.ValidateExchangeCredentials("127.0.0.1:18446", ExchangeUser, ExchangePassword.ToSecureString()));
            }
            finally
            {
                foreach (string key in new[] { "Ex2010_ServerName", "Ex2010_UserName", "Ex2010_UserDomain", "Ex2010_Password" })
                    CommandsDb.GetInstance().DeleteSupportingData(key);
            }
        }

        [Fact]
        public void Exchange_2007_credentials_are_a_local_logon()
        {
            string user = "ex07" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Run("useradd", "-M -s /usr/sbin/nologin " + user, null);
            Run("chpasswd", "", user + ":Logon2007!");
            try
            {
                Assert.True(Exchange2007Credentials.ValidateLogonUser(@"SUITE\" + user, "Logon2007!"));
                Assert.False(Exchange2007Credentials.ValidateExchangeCredentials(user, "wrong"));
            }
            finally { Run("userdel", user, null); }
        }

        static void Run(string file, string args, string input)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true }))
            {
                if (input != null) p.StandardInput.WriteLine(input);
                p.StandardInput.Close();
                p.WaitForExit();
            }
        }

        [Fact]
        public void BlackBerry_credentials_are_stored_per_server_and_checked_against_the_server()
        {
            var creds = new Credentials(BesHost, BesHost, BesUser, BesPassword.ToSecureString());
            BESCredentials.StoreBESCredentials(new[] { creds });
            try
            {
                Assert.DoesNotContain(BesPassword, CommandsDb.GetInstance().GetSupportingDataForKey("BESCredentials_" + BesHost, ""));
                Credentials stored = Assert.Single(BESCredentials.GetBESCredentials(), c => c.ServerName == BesHost);
                Assert.Equal(BesPassword, stored.Password);
                Assert.True(BESCredentials.ValidateCredentials(stored));
                // The server refuses with 401, which Mono's WCF reports as a WebException (.NET raises the
                // MessageSecurityException that VerifyCredentials turns into false).
                Assert.Throws<System.Net.WebException>(() => BESCredentials.ValidateCredentials(new Credentials(BesHost, BesHost, BesUser, "wrong".ToSecureString())));
            }
            finally { BESCredentials.DeleteAllBESCredentials(); }
            Assert.Empty(BESCredentials.GetBESCredentials());
        }

        [Fact]
        public void BlackBerry_credentials_of_a_domain_other_than_the_server_are_deleted_too()
        {
            BESCredentials.StoreBESCredentials(new[] { new Credentials(BesHost, "SUITE", BesUser, BesPassword.ToSecureString()) });
            try
            {
                BESCredentials.DeleteAllBESCredentials();
                Assert.Empty(BESCredentials.GetBESCredentials());
            }
            finally { CommandsDb.GetInstance().DeleteSupportingData("BESCredentials_" + BesHost); }
        }

        [Fact]
        public void A_user_gets_the_policy_of_its_own_entry_else_of_its_group_else_the_default()
        {
            IDevicePolicySettingsDb policies = DevicePolicySettingsDb.GetInstance("Default", "Default");
            int policy = policies.AddDevicePolicy(new MobileDevicePolicy { Name = Unique("Lookup "), Description = "tests", Rank = -1 });
            string dn = "CN=" + Unique("user") + ",OU=People,DC=suite,DC=test";
            int entry = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", dn, "user", "user"));
            ADEntryPoliciesDb.GetInstance().SetPolicy(entry, policy);
            // The directory of ldap/start-directory.sh: bob is a member of Helpdesk, carol of a group without a policy.
            int group = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", HelpdeskDn, "Helpdesk", "group"));
            ADEntryPoliciesDb.GetInstance().SetPolicy(group, policy);
            try
            {
                IUserPolicyLookup lookup = UserPolicyLookup.GetInstance();
                int found;
                string inheritedFrom;
                Assert.True(lookup.LookupPolicy("suite.test", "reader", "pw", dn.ToLower(), lookup.GetDistinguishedNameToPolicyMap(), out found, out inheritedFrom));
                Assert.Equal(policy, found);
                Assert.Null(inheritedFrom);
                Assert.True(lookup.LookupPolicy("suite.test", "reader", "pw", dn, out found, out inheritedFrom));
                Assert.Equal(policy, found);
                // A domain root has no groups to inherit from: the default policy applies.
                Assert.True(lookup.LookupPolicy("suite.test", "reader", "pw", "DC=suite,DC=test", out found, out inheritedFrom));
                Assert.Equal(policies.GetDefaultPolicyID(), found);
                Assert.True(lookup.LookupPolicy("127.0.0.1", DirAdmin, "DirAdmin1", "cn=bob,ou=People,dc=suite,dc=test", out found, out inheritedFrom));
                Assert.Equal(policy, found);
                Assert.Equal(HelpdeskDn, inheritedFrom);
                Assert.True(lookup.LookupPolicy("127.0.0.1", DirAdmin, "DirAdmin1", "cn=carol,ou=People,dc=suite,dc=test", out found, out inheritedFrom));
                Assert.Equal(policies.GetDefaultPolicyID(), found);
            }
            finally
            {
                policies.DeleteDevicePolicy(policy);
                ADEntryDb.GetInstance().Delete(entry);
                ADEntryDb.GetInstance().Delete(group);
            }
        }

        [Fact]
        public void A_group_members_device_gets_the_policy_of_its_group_through_the_registered_directory()
        {
            IDevicePolicySettingsDb policies = DevicePolicySettingsDb.GetInstance("Default", "Default");
            int policy = policies.AddDevicePolicy(new MobileDevicePolicy { Name = Unique("Viewers "), Description = "tests", Rank = -1 });
            // carol is a member of Report Viewers in the directory ldap/start-directory.sh starts and registers.
            int group = ADEntryDb.GetInstance().Add(new ADEntry("suite.test", "cn=Report Viewers,ou=Groups,dc=suite,dc=test", "Report Viewers", "group"));
            ADEntryPoliciesDb.GetInstance().SetPolicy(group, policy);
            string id = Unique("carol-");
            int device = Tests.MobileBusinessDatabasePart.MobileDb.AddDevice(id, "IOS", @"SUITE\carol", scanType: "Mobile Agent");
            try
            {
                Assert.Equal(new[] { policy }, UserPolicyLookup.GetInstance().LookupPolicyIDsByDevice(id).ProfileIDs);
            }
            finally
            {
                Tests.MobileBusinessDatabasePart.MobileDb.DeleteDevice(device);
                ADEntryDb.GetInstance().Delete(group);
                policies.DeleteDevicePolicy(policy);
            }
        }

        [Fact]
        public void Secrets_are_stored_as_length_and_ciphertext()
        {
            var provider = new SecurityProvider();
            string stored = provider.EncryptSecureString("pa55word".ToSecureString());
            Assert.StartsWith("8;", stored);
            Assert.DoesNotContain("pa55word", stored);
            Assert.Equal("pa55word", provider.DecryptString(stored).ToUnsecureString());
            Assert.Equal("", provider.DecryptString("no length prefix").ToUnsecureString());
        }

        [Fact]
        public void Secrets_keep_their_leading_and_trailing_spaces()
        {
            var provider = new SecurityProvider();
            Assert.Equal(" pass word ", provider.DecryptString(provider.EncryptSecureString(" pass word ".ToSecureString())).ToUnsecureString());
        }

        [Fact]
        public void Secrets_keep_their_accented_letters()
        {
            var provider = new SecurityProvider();
            Assert.Equal("Passwört1", provider.DecryptString(provider.EncryptSecureString("Passwört1".ToSecureString())).ToUnsecureString());
        }

        [Fact]
        public void North_American_numbers_are_checked_by_the_first_digit_of_their_exchange()
        {
            Assert.Equal("2122012255", PhoneNumber.GetStandardPhoneNumber("(212) 201-CALL"));
            Assert.Equal("155CALL", PhoneNumber.GetStandardPhoneNumber("155-CALL"));
        }

        [Fact]
        public void A_device_is_written_to_the_core_inventory_as_a_scan()
        {
            string folder = Path.Combine(Path.GetTempPath(), Unique("scans"));
            var collector = new Collector(Collector.DefaultPort, folder);
            try { collector.Start(); }
            catch (SocketException) { collector = null; folder = Collector.DefaultFolder; }
            try
            {
                string id = Unique("scan-dev");
                var device = new Device("identity-" + id) { DeviceID = id, SMTPAddress = "ann@suite.test", OperatingSystem = Device.OperatingSystems.Android, PhoneNumber = "(555) 123-4567" };
                Assert.True(DeviceWriter.WriteToInventory(device, "Exchange2010", "1.2"));
                string scan = Directory.GetFiles(folder).Select(File.ReadAllText).Single(s => s.Contains("Device ID = " + id + "\r\n"));
                Assert.Contains("Primary Owner = ann@suite.test\r\n", scan);
                Assert.Contains("OS - Name = Android\r\n", scan);
                Assert.Contains("CyviVia Management - Inventory - Scanner - Version = 1.2\r\n", scan);
            }
            finally { if (collector != null) { collector.Stop(); Directory.Delete(folder, true); } }
        }

        [Fact]
        public void An_Android_OEM_device_gets_its_first_and_later_configurations_under_its_keys()
        {
            string pin = new PinHelper().GeneratePin();
            Assert.Matches("^[0-9]{6}$", pin);
            string user = Unique("oem");
            MobilePinDb.Create().StorePin(new Pin { PIN = pin, CreationDate = DateTime.UtcNow, User = user, LDAPName = "CN=" + user + ",DC=suite,DC=test" });
            var json = new JavaScriptSerializer();
            var helper = new ConfigHelper();

            var first = json.Deserialize<JSONFirstTimeConfig>(helper.GetFirstTimeConfig(user));
            byte[] key = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(pin)).Take(16).ToArray();
            var blob = json.Deserialize<JSONFirstTimeConfigBlob>(Decrypt(key, first.IV, first.ConfigBlob));
            Assert.Contains("<", blob.Config);

            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(new RSAParameters { P = blob.PrimeP, Q = blob.PrimeQ, DP = blob.PrimeExponentP, DQ = blob.PrimeExponentQ, InverseQ = blob.CrtCoefficient, Exponent = blob.PublicExponent, D = blob.PrivateExponent, Modulus = blob.Modulus });
            string publicXml = rsa.ToXmlString(false);
            string hash = helper.HashStringToString(publicXml);
            var later = json.Deserialize<JSONSubsequentConfig>(helper.GetSubsequentConfig(hash));
            Assert.Equal(blob.Config, Decrypt(rsa.Decrypt(later.EncKey, false), rsa.Decrypt(later.EncIV, false), later.ConfigBlob));
            MobileDbCleanup(hash);
        }

        [Fact]
        public void Each_Android_OEM_key_pair_is_new_and_of_2048_bits()
        {
            var helper = new ConfigHelper();
            string first, second, publicXml;
            helper.GenerateKeyPair(out first, out publicXml);
            helper.GenerateKeyPair(out second, out publicXml);
            Assert.NotEqual(first, second);
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(first);
            Assert.Equal(2048, rsa.KeySize);
        }

        [Fact]
        public void An_Android_OEM_WPA2_profile_carries_its_display_name()
        {
            var wifi = new Mobile.Public.Configurations.Wifi.WPA2Config { DisplayName = "Office", SSID = "office-net" };
            string xml = new Mobile.Business.AndroidOem.Config.EvritraConfig("Lookup", new List<ConfigData> { new ConfigData { ConfigType = "ConfigType_Wifi_WPA2", Config = wifi } }).TranslateToXml();
            Assert.Contains("<name>Office</name>", xml);
        }

        static string Decrypt(byte[] key, byte[] iv, byte[] data)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform t = aes.CreateDecryptor(key, iv))
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
        }

        static void MobileDbCleanup(string hash)
        {
            Tests.MobileBusinessDatabasePart.MobileDb.Execute("DELETE FROM MobileKeys WHERE PublicKeyHash = ?", hash);
        }

        [Fact]
        public void The_native_ldap_info_names_the_account_the_process_runs_under()
        {
            var wrapper = new LdapInfoDllWrapper();
            wrapper.UpdateInfo();
            Assert.True(wrapper.User.IsUser);
            Assert.Equal(Environment.UserName, wrapper.User.DistinguishedNameWithMonocle);
        }
    }
}
