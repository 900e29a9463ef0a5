using System;
using System.Net;
using CyviVia.DataServices;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.MobileCommandService
{
    /// <summary>025 MobileCommandService (REST, JSON) on the web host, on devices put in the suite's
    /// database.</summary>
    public class MobileCommandServiceTests
    {
        const string Svc = "/MobileCommandService/MobileCommandService.svc/";

        static string NewDevice(int platform)
        {
            MdmWeb.EnsureHost(Svc + "GetRightClickMenu?deviceId=none");
            string id = "dev-" + Guid.NewGuid().ToString("N");
            DBProvider.GetDatabaseInstance().ExecuteNonQuery(
                "INSERT INTO O_MobileIdentity (DeviceID, PlatformType, UDID, MdmMagic, MdmDeviceToken, MdmLockoutCode, Registered, ManagmentServer) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                id, platform, "udid-" + id, "magic-" + id, "dG9r", "unlock", 1, "127.0.0.1:18080");
            return id;
        }

        [Fact]
        public void RightClickMenuListsTheActionsOfTheDevicesPlatform()
        {
            string ios = new WebClient().DownloadString(MdmWeb.BaseUrl + Svc + "GetRightClickMenu?deviceId=" + NewDevice(4));
            Assert.Contains("ContextMenu_ForceCheckin", ios);
            Assert.DoesNotContain("ContextMenu_RemovePasscode", ios);
            string android = new WebClient().DownloadString(MdmWeb.BaseUrl + Svc + "GetRightClickMenu?deviceId=" + NewDevice(5));
            Assert.Contains("ContextMenu_RemovePasscode", android);
            Assert.DoesNotContain("ContextMenu_ForceCheckin", android);
        }
    }
}
