using System;
using System.Linq;
using System.Xml.Linq;
using CyviVia.DataServices;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.SyvoNix
{
    /// <summary>046 LDData over SOAP on the web host, on devices put in the suite's database.</summary>
    public class LDDataTests
    {
        const string Path = "/SyvoNix/LDData.asmx", Ns = "http://tempuri.org/";

        [Fact]
        public void GetDeviceByUdIdFindsOnlyIosDevices()
        {
            MdmWeb.EnsureHost(Path);
            string udid = "udid-" + Guid.NewGuid().ToString("N");
            IDatabase db = DBProvider.GetDatabaseInstance();
            db.ExecuteNonQuery("INSERT INTO O_MobileIdentity (Computer_Idn, DeviceID, PlatformType, UDID, UserID, MdmMagic, MdmDeviceToken) VALUES (?, ?, ?, ?, ?, ?, ?)",
                4601, "dev-ios", 4, udid, "user1", "magic1", "token1");
            db.ExecuteNonQuery("INSERT INTO O_MobileIdentity (Computer_Idn, DeviceID, PlatformType, UDID, UserID, MdmMagic, MdmDeviceToken) VALUES (?, ?, ?, ?, ?, ?, ?)",
                4602, "dev-android", 5, udid + "-a", "user2", "magic2", "token2");

            string ios = MdmWeb.Call(Path, Ns, "GetDeviceByUdId", "<udId>" + udid + "</udId>").ToString();
            Assert.Contains("magic1", ios);
            Assert.Contains("token1", ios);
            string android = MdmWeb.Call(Path, Ns, "GetDeviceByUdId", "<udId>" + udid + "-a</udId>").ToString();
            Assert.DoesNotContain("magic2", android);
        }

        /// <summary>
        /// A device's configuration profiles of the suite (UUIDs starting Athena+LD+, signed ones
        /// Athena+LD+S+) and the provisioning profiles it holds that the editor stores.
        /// </summary>
        [Fact]
        public void DeviceListsItsSuiteProfilesAndItsKnownProvisioningProfiles()
        {
            MdmWeb.EnsureHost(Path);
            int computer = new Random().Next(100000, int.MaxValue);
            string tag = Guid.NewGuid().ToString("N"), known = "pp-" + tag;
            IDatabase db = DBProvider.GetDatabaseInstance();
            foreach (string uuid in new[] { "Athena+LD+S+" + tag, "Athena+LD+++" + tag, "Other+" + tag })
                db.ExecuteNonQuery("INSERT INTO O_MobileIosProfile (Computer_Idn, ProfileUUID, PayloadIdentifier, PayloadUUID) VALUES (?, ?, ?, ?)", computer, uuid, "id-" + uuid, uuid);
            foreach (string uuid in new[] { known, "pp-unknown-" + tag })
                db.ExecuteNonQuery("INSERT INTO O_MobileIosProvisioningProfile (Computer_Idn, ProfileUUID) VALUES (?, ?)", computer, uuid);
            db.ExecuteNonQuery("INSERT INTO O_MobileProfileConfigItem (PayloadUUID, PayloadType) VALUES (?, ?)", known, "com.apple.mobileprovision");
            try
            {
                XElement profiles = MdmWeb.Call(Path, Ns, "GetInventoryProfileList", "<computerId>" + computer + "</computerId>");
                Assert.Equal(new[] { "id-Athena+LD+++" + tag + "|Athena+LD+++" + tag + "|false", "id-Athena+LD+S+" + tag + "|Athena+LD+S+" + tag + "|true" },
                    profiles.Descendants().Where(e => e.Name.LocalName == "InventoryProfileInfo")
                        .Select(e => string.Join("|", e.Elements().Select(v => v.Value))).OrderBy(v => v));
                XElement provisioning = MdmWeb.Call(Path, Ns, "GetInventoryProvisionProfiles", "<computerId>" + computer + "</computerId>");
                Assert.Equal(new[] { known }, provisioning.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value));
            }
            finally
            {
                db.ExecuteNonQuery("DELETE FROM O_MobileIosProfile WHERE Computer_Idn = ?", computer);
                db.ExecuteNonQuery("DELETE FROM O_MobileIosProvisioningProfile WHERE Computer_Idn = ?", computer);
                db.ExecuteNonQuery("DELETE FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", known);
            }
        }

        [Fact]
        public void SetDeviceUnmanagedUnmanagesTheDeviceOfTheToken()
        {
            MdmWeb.EnsureHost(Path);
            string token = "tok-" + Guid.NewGuid().ToString("N");
            IDatabase db = DBProvider.GetDatabaseInstance();
            db.ExecuteNonQuery("INSERT INTO O_MobileIdentity (DeviceID, PlatformType, MdmDeviceToken, Managed, Registered) VALUES (?, ?, ?, ?, ?)", "dev-" + token, 4, token, 1, 1);

            Assert.Equal("1", MdmWeb.Result(MdmWeb.Call(Path, Ns, "SetDeviceUnmanaged", "<token>" + token + "</token>"), "SetDeviceUnmanaged"));
            System.Data.DataRow row = db.ExecuteDataTable("SELECT Managed, Registered FROM O_MobileIdentity WHERE MdmDeviceToken = ?", token).Rows[0];
            Assert.Equal("0|0", row["Managed"] + "|" + row["Registered"]);
        }
    }
}
