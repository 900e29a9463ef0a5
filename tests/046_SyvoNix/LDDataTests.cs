using System;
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
    }
}
