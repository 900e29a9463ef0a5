using System;
using System.Messaging;
using System.Net;
using CyviVia.DataServices;
using Selmelin.CommandClassLibrary;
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

        [Fact]
        public void AClickedActionGoesToTheCommandWebServiceAndIsQueued()
        {
            string id = NewDevice(4);
            MdmWeb.Drain(@".\Private$\DemandCommand");
            // As 053's console plug-in posts it: the JSON as text, read by the service as a raw stream.
            var client = new WebClient();
            client.Headers["Content-type"] = "application/text";
            client.UploadString(MdmWeb.BaseUrl + Svc + "ExecuteRightClickMenu", "{\"operationId\":2,\"deviceId\":\"" + id + "\"}");

            using (Message m = MdmWeb.Receive(@".\Private$\DemandCommand", typeof(DemandCommand), typeof(DemandCommand_2)))
            {
                var cmd = Assert.IsType<DemandCommand>(Assert.IsType<Message>(m).Body);
                Assert.Equal(new[] { "udid-" + id, "RealTime", "Lock" }, new[] { cmd.UDID, cmd.CommandType, cmd.CommandSubType });
            }
        }

        /// <summary>
        /// An Android device's wipe, lock and scan now, clicked in its menu, reach the command web
        /// service's queue under the numbers the MDM service reads (060's wipe 1, lock 2, inventory 4).
        /// </summary>
        [Fact]
        public void AndroidActionsAreQueuedAsThemselves()
        {
            string id = NewDevice(5);
            MdmWeb.Drain(@".\Private$\DemandCommand");
            var commands = new System.Collections.Generic.List<string>();
            foreach (int operation in new[] { 6, 2, 1 })
            {
                var client = new WebClient();
                client.Headers["Content-type"] = "application/text";
                client.UploadString(MdmWeb.BaseUrl + Svc + "ExecuteRightClickMenu", "{\"operationId\":" + operation + ",\"deviceId\":\"" + id + "\"}");
                using (Message m = MdmWeb.Receive(@".\Private$\DemandCommand", typeof(DemandCommand_2)))
                {
                    var cmd = Assert.IsType<DemandCommand_2>(Assert.IsType<Message>(m).Body);
                    commands.Add(cmd.PlatformType + "|" + cmd.DeviceId + "|" + cmd.CommandId);
                }
            }
            Assert.Equal(new[] { "5|" + id + "|1", "5|" + id + "|2", "5|" + id + "|4" }, commands);
        }

        /// <summary>The device of an MDM token that 033 posts is unmanaged through the command web service.</summary>
        [Fact]
        public void UnmanagingATokenQueuesTheUnmanageOfItsDevice()
        {
            string id = NewDevice(4), token = "tok-" + id;
            DBProvider.GetDatabaseInstance().ExecuteNonQuery("UPDATE O_MobileIdentity SET MdmDeviceToken = ? WHERE DeviceID = ?", token, id);
            MdmWeb.Drain(@".\Private$\DemandCommand");
            var client = new WebClient();
            client.Headers["Content-type"] = "application/json";
            client.UploadString(MdmWeb.BaseUrl + Svc + "UnmanageDevice", "{\"mdmToken\":\"" + token + "\"}");

            using (Message m = MdmWeb.Receive(@".\Private$\DemandCommand", typeof(DemandCommand), typeof(DemandCommand_2)))
            {
                var cmd = Assert.IsType<DemandCommand>(Assert.IsType<Message>(m).Body);
                Assert.Equal(new[] { "udid-" + id, token, "magic-" + id, "UnManage" }, new[] { cmd.UDID, cmd.Token, cmd.Magic, cmd.CommandType });
            }
        }
    }
}
