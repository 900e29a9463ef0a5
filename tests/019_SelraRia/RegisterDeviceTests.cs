using System;
using System.Messaging;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Tests.BrateLin;
using Xunit;

namespace Tests.SelraRia
{
    /// <summary>The iOS agent's enrolment page (019) on the web host: its answers, device rows, queue message and notices.</summary>
    public class RegisterDeviceTests
    {
        const string Page = "/SelraRia/RegisterDevice.aspx";

        static string NewDeviceId()
        {
            return "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static string Asset(string id, string device = "iPhone3,1", string os = "4.3.3", string jailbreak = "no", string integrity = "yes")
        {
            return "<asset><device-id>" + id + "</device-id><uid>CYVIVIA\\jsmith</uid><email>jsmith@example.com</email><pw>secret</pw>"
                + "<device>" + device + "</device><os-version>" + os + "</os-version><os-build>8J2</os-build><cookie></cookie><udid>UDID-" + id + "</udid>"
                + "<jailbreak>" + jailbreak + "</jailbreak><integrity>" + integrity + "</integrity><geo-enabled>no</geo-enabled><eula>yes</eula>"
                + "<device-token>tok-" + id + "</device-token><language>en</language><uptime>3600</uptime><device-name>John's iPhone</device-name>"
                + "<agent-version>2.1</agent-version><storage total=\"16000000000\" free=\"8000000000\"/><battery level=\"0.85\" status=\"charging\"/>"
                + "<network name=\"wifi\" ip=\"10.0.0.9\" ssid=\"corp\" bssid=\"00:11:22:33:44:55\" mac=\"aa:bb:cc:dd:ee:ff\" in=\"100\" out=\"200\"/></asset>";
        }

        /// <summary>Posts a payload as the agent does; the answer's elements under one root.</summary>
        public static XElement Post(string payload, out HttpStatusCode status)
        {
            DeviceServices.Ensure();
            string body = DeviceServices.Post(Page, "text/xml", Encoding.UTF8.GetBytes(payload), out status);
            return XElement.Parse("<answer>" + body + "</answer>");
        }

        public static string Enrol(string id)
        {
            HttpStatusCode status;
            XElement answer = Post(Asset(id), out status);
            Assert.Equal(HttpStatusCode.OK, status);
            return (string)answer.Element("cookie");
        }

        [Fact]
        public void Agent_enrols_and_gets_its_cookie_and_settings()
        {
            HttpStatusCode status;
            XElement answer = Post(Asset(NewDeviceId()), out status);
            Assert.Equal(HttpStatusCode.OK, status);
            Guid cookie;
            Assert.True(Guid.TryParse((string)answer.Element("cookie"), out cookie));
            Assert.Equal("96", (string)answer.Element("frequency"));
            Assert.Equal("0", (string)answer.Element("enroll-state"));
            Assert.Equal("http://127.0.0.1:18080/SelraRia/eula-en.html", (string)answer.Element("eula"));
            Assert.Equal("555-0100", (string)answer.Element("support-info").Element("phone"));

            string check = DeviceServices.Get(Page, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("<result>success</result>", check);
        }

        [Fact]
        public void Enrolment_stores_device_and_token_and_queues_the_device_for_the_service()
        {
            string id = NewDeviceId();
            string cookie = Enrol(id);
            string[] row = DeviceServices.Query("SELECT UDID, UserID, Domain, CAST(PlatformType AS TEXT), Email, AgentToken, AuthToken, InventoryData FROM Device WHERE DeviceID = @DeviceID", id, 8)[0];
            Assert.Equal(new[] { "UDID-" + id, "jsmith", "CYVIVIA", "4", "jsmith@example.com", "tok-" + id, cookie }, new[] { row[0], row[1], row[2], row[3], row[4], row[5], row[6] });
            XElement stored = XElement.Parse(row[7]);
            Assert.Equal("true", (string)stored.Element("status").Element("validOS"));
            Assert.Equal(id, (string)stored.Element("asset").Element("device-id"));
            Assert.Null(stored.Element("asset").Element("status"));

            Message m = DeviceServices.Receive(DeviceServices.InboundQueue, id);
            Assert.NotNull(m);
            Assert.StartsWith("IosEnroll-WELVAVEX." + id + ".", m.Label);
            Assert.Equal(MessagePriority.Highest, m.Priority);
            m.Formatter = new XmlMessageFormatter(new[] { typeof(string) });
            Assert.Equal(id, (string)m.Body);
        }

        [Theory]
        [InlineData("iPhone3,1", "4.3.3", "yes", "yes", "Unable to enroll device - contact administrator")]
        [InlineData("iPod1,1", "4.3.3", "no", "yes", "Unauthorized device type detected")]
        [InlineData("iPhone3,1", "3.1.3", "no", "yes", "Unauthorized device OS detected")]
        [InlineData("iPhone3,1", "4.3.3", "no", "no", "Invalid agent")]
        public void Device_failing_the_policy_gets_403_with_the_reason(string device, string os, string jailbreak, string integrity, string reason)
        {
            HttpStatusCode status;
            XElement answer = Post(Asset(NewDeviceId(), device, os, jailbreak, integrity), out status);
            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Equal(reason, (string)answer.Element("reason"));
        }

        [Fact]
        public void Payload_that_is_not_xml_gets_403_invalid_payload()
        {
            HttpStatusCode status;
            XElement answer = Post("<asset><device-id>x</asset>", out status);
            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Equal("Invalid payload", (string)answer.Element("reason"));
        }

        [Fact]
        public void Jailbroken_device_is_reported_by_mail_and_event_log()
        {
            DateTime since = DateTime.UtcNow;
            string id = NewDeviceId();
            HttpStatusCode status;
            Post(Asset(id, jailbreak: "yes"), out status);
            string mail = DeviceServices.Mail(id, since);
            Assert.NotNull(mail);
            Assert.Contains("X-Envelope-From: <athena-admin@localhost>", mail);
            Assert.Contains("Jailbroken device detected", mail);
            Assert.Contains("Jailbroken device detected", DeviceServices.EventEntry("UDID: UDID-" + id, since));
        }

        [Fact]
        public void Core_sign_in_takes_a_directory_account_and_refuses_a_wrong_password()
        {
            DeviceServices.EnsureCore();
            Assert.True(new global::SelraRia.RegisterDevice().CyviViaAuthenticateADUser("SUITE", "bob", "Passw0rd"));
            Assert.False(new global::SelraRia.RegisterDevice().CyviViaAuthenticateADUser("SUITE", "bob", "wrong"));
        }

        [Fact]
        public void Directory_sign_in_with_the_pages_settings_binds_as_the_user_and_refuses_a_wrong_password()
        {
            Assert.Equal(new[] { true, false }, DeviceServices.WithSettingsOf("019_SelraRia/src/web.config", () => AppDomain.CurrentDomain.SetData("result",
                new[] { DeviceServices.Page<global::SelraRia.RegisterDevice>().AuthenticateADUser("", "bob", "Passw0rd"), DeviceServices.Page<global::SelraRia.RegisterDevice>().AuthenticateADUser("", "bob", "wrong") })));
        }
    }
}
