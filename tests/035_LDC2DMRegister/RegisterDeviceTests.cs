using System;
using System.Messaging;
using System.Net;
using System.Text;
using Tests.BrateLin;
using Xunit;

namespace Tests.LDC2DMRegisterPart
{
    /// <summary>The Android agent's C2DM registration page (035) on the web host, its device row and queue message.</summary>
    public class RegisterDeviceTests
    {
        [Fact]
        public void Registration_is_stored_on_the_enrolled_device_and_queued_for_the_service()
        {
            string id = "35" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Tests.BrateLin.RegisterDeviceTests.Enrol(id);

            HttpStatusCode status;
            DeviceServices.Post("/LDC2DMRegister/RegisterDevice.aspx?device_id=" + id, "application/x-www-form-urlencoded",
                Encoding.ASCII.GetBytes("registration_id=reg-" + id), out status);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(new[] { "1", "reg-" + id }, DeviceServices.Query("SELECT CAST(Registered AS TEXT), AgentToken FROM Device WHERE DeviceID = @DeviceID", id, 2)[0]);
            Message m = DeviceServices.Receive(DeviceServices.InboundQueue, "AndroidRegister-WELVAVEX." + id + ".");
            Assert.NotNull(m);
            Assert.Equal(MessagePriority.Highest, m.Priority);
            m.Formatter = new XmlMessageFormatter(new[] { typeof(string) });
            Assert.Equal(id, (string)m.Body);
        }
    }
}
