using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace Tests.BrateLin
{
    /// <summary>The Android enrolment page (005) on the web host, its device database rows and notices.</summary>
    public class RegisterDeviceTests
    {
        const string Page = "/BrateLin/RegisterDevice.aspx";

        static string NewDeviceId()
        {
            return "05" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        static XElement Request(string deviceId, string extra, string flags = "0", string version = "2.3.6")
        {
            DeviceServices.Ensure();
            HttpStatusCode status;
            string body = DeviceServices.Get(Page + "?device_id=" + deviceId + "&device_phone=5551234&device_serial=SER-" + deviceId
                + "&device_model=Nexus&device_version=" + version + "&device_flags=" + flags + "&android_id=A-" + deviceId
                + "&user_locale=en_US&user_email=jdoe%40example.com&inet_addresses=10.0.0.5&app_name=Agent&app_version=1.0" + extra, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            return XDocument.Parse(body).Root;
        }

        /// <summary>Walks a device through the three stages (credentials, EULA, enrolment).</summary>
        public static void Enrol(string deviceId, string version = "2.3.6")
        {
            Request(deviceId, "&custom_username=jdoe&custom_password=pw", version: version);
            Assert.Equal("success", Request(deviceId, "&custom_eula=1", version: version).Name.LocalName);
        }

        static string Inventory(string deviceId)
        {
            return DeviceServices.Query("SELECT InventoryData FROM Device WHERE DeviceID = @DeviceID", deviceId, 1)[0][0];
        }

        [Fact]
        public void Device_walks_credentials_eula_and_enrolment_and_is_stored_with_its_token()
        {
            string id = NewDeviceId();
            XElement first = Request(id, "");
            Assert.Equal("failure", first.Name.LocalName);
            Assert.Equal("Enter Credentials", (string)first.Attribute("error"));
            Assert.Equal(new[] { "custom_domain", "custom_username", "custom_password" }, Array.ConvertAll(first.Elements("prompt").ToArray(), p => (string)p.Attribute("name")));

            XElement eula = Request(id, "&custom_username=jdoe&custom_password=pw");
            Assert.Equal("Please Accept EULA", (string)eula.Attribute("error"));
            Assert.Contains("End User License Agreement", eula.Element("static").ToString());
            Assert.Equal("custom_eula", (string)eula.Element("prompt").Attribute("name"));

            XElement done = Request(id, "&custom_eula=1");
            Assert.Equal("success", done.Name.LocalName);
            Assert.EndsWith("androidconfig.aspx?deviceid=" + id, (string)done.Element("file").Attribute("source"));

            string[] row = DeviceServices.Query("SELECT UserID, Domain, CAST(PlatformType AS TEXT), CAST(Enrolled AS TEXT), EASID, Email, AuthToken FROM Device WHERE DeviceID = @DeviceID", id, 7)[0];
            Assert.Equal(new[] { "jdoe", "SUITE", "5", "1", "A-" + id, "jdoe@example.com" }, new[] { row[0], row[1], row[2], row[3], row[4], row[5] });
            Guid token;
            Assert.True(Guid.TryParse(row[6], out token));
            XElement stored = XElement.Parse(Inventory(id));
            Assert.Equal(id, (string)stored.Element("device_id"));
            Assert.Equal("true", (string)stored.Element("status").Element("eulaFlag"));
        }

        [Fact]
        public void Eula_not_accepted_keeps_the_device_at_the_eula_stage()
        {
            string id = NewDeviceId();
            Request(id, "&custom_username=jdoe&custom_password=pw");
            XElement again = Request(id, "&custom_eula=0");
            Assert.Equal("Please Accept EULA", (string)again.Attribute("error"));
            Assert.Equal("success", Request(id, "&custom_eula=1").Name.LocalName);
        }

        [Fact]
        public void Credentials_clear_the_previous_inventory_of_the_device()
        {
            string id = NewDeviceId();
            using (var c = new VistaDB.Provider.VistaDBConnection("Data Source=" + DeviceServices.DatabaseFile))
            {
                c.Open();
                var cmd = new VistaDB.Provider.VistaDBCommand { Connection = c, CommandText = "INSERT INTO Inventory (DeviceID, InventoryType, InventoryData) VALUES (@DeviceID, 'RecordAppList', 'x')" };
                cmd.Parameters.AddWithValue("@DeviceID", id);
                cmd.ExecuteNonQuery();
            }
            Request(id, "&custom_username=jdoe&custom_password=pw");
            Assert.Empty(DeviceServices.Query("SELECT DeviceID FROM Inventory WHERE DeviceID = @DeviceID", id, 1));
        }

        [Theory]
        [InlineData("0", "2.3.6", "false", "true")]
        [InlineData("3", "2.3.6", "false", "true")]
        [InlineData("1", "2.3.6", "true", "true")]
        [InlineData("0", "2.1", "false", "false")]
        [InlineData("0", "2.3R", "false", "true")]
        public void Rooted_flag_and_os_version_are_judged_into_the_stored_status(string flags, string version, string jailbreak, string validOs)
        {
            string id = NewDeviceId();
            Request(id, "&custom_username=jdoe&custom_password=pw", flags, version);
            Assert.Equal("success", Request(id, "&custom_eula=1", flags, version).Name.LocalName);
            XElement status = XElement.Parse(Inventory(id)).Element("status");
            Assert.Equal(jailbreak, (string)status.Element("jailbreakFlag"));
            Assert.Equal(validOs, (string)status.Element("validOS"));
        }

        [Fact]
        public void Rooted_device_is_reported_by_mail_and_event_log()
        {
            DateTime since = DateTime.UtcNow;
            string id = NewDeviceId();
            Request(id, "&custom_username=jdoe&custom_password=pw", "1");
            Request(id, "&custom_eula=1", "1");
            string mail = DeviceServices.Mail(id, since);
            Assert.NotNull(mail);
            Assert.Contains("X-Envelope-To: <athena-admin@localhost>", mail);
            Assert.Contains("Rooted device detected", mail);
            string entry = DeviceServices.EventEntry("Device: " + id, since);
            Assert.NotNull(entry);
            Assert.Contains("Rooted device detected", entry);
        }

        [Fact]
        public void Core_sign_in_takes_a_directory_account_and_refuses_a_wrong_password()
        {
            DeviceServices.EnsureCore();
            Assert.NotEqual("", global::BrateLin.RegisterDevice.GetCoreServerName());
            Assert.True(new global::BrateLin.RegisterDevice().CyviViaAuthenticateADUser("SUITE", "alice", "Passw0rd"));
            Assert.False(new global::BrateLin.RegisterDevice().CyviViaAuthenticateADUser("SUITE", "alice", "wrong"));
        }

        [Fact]
        public void Directory_sign_in_with_the_pages_settings_binds_as_the_user_and_refuses_a_wrong_password()
        {
            Assert.Equal(new[] { true, false }, DeviceServices.WithSettingsOf("005_BrateLin/src/web.config", () => AppDomain.CurrentDomain.SetData("result",
                new[] { DeviceServices.Page<global::BrateLin.RegisterDevice>().AuthenticateADUser("", "alice", "Passw0rd"), DeviceServices.Page<global::BrateLin.RegisterDevice>().AuthenticateADUser("", "alice", "wrong") })));
        }
    }
}
