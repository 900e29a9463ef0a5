using System;
using System.IO;
using System.Messaging;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.APNSWS
{
    /// <summary>050 APNSWS over SOAP on the web host: push requests for 044 and feedback tokens.</summary>
    public class APNSWSTests
    {
        const string Path = "/APNSWS/APNSWS.asmx", Ns = "http://tempuri.org/";

        [Fact]
        public void PushDevicesQueuesOnePushMessagePerDevice()
        {
            MdmWeb.EnsureHost(Path);
            MdmWeb.Drain(@".\Private$\APNSQueue");
            string result = MdmWeb.Result(MdmWeb.Call(Path, Ns, "PushDevices", "<siteserverid>s</siteserverid><deviceInfos>"
                + "<DeviceInfo><Udid>u1</Udid><Token>dG9r</Token><Magic>m1</Magic></DeviceInfo>"
                + "<DeviceInfo><Udid>u2</Udid><Token>dG9s</Token><Magic>m2</Magic></DeviceInfo></deviceInfos>"), "PushDevices");
            Assert.Equal("2", result);

            using (Message m = MdmWeb.Receive(@".\Private$\APNSQueue", typeof(string)))
            {
                Assert.Equal("Push.u1", m.Label);
                Assert.Equal("PUSH:::u1:::dG9r:::m1", m.Body);
            }
        }

        [Fact]
        public void GetFeedbackReturnsAndRemovesTheFeedbackFiles()
        {
            MdmWeb.EnsureHost(Path);
            string dir = "/var/lib/cyvivia/iosfeedback";
            Directory.CreateDirectory(dir);
            string file = System.IO.Path.Combine(dir, "test_" + Guid.NewGuid().ToString("N"));
            File.WriteAllLines(file, new[] { "ABCDEF0123", "2026-01-02T03:04:05" });

            string body = MdmWeb.Call(Path, Ns, "GetFeedback", "<siteserverid>s</siteserverid>").ToString();
            Assert.Contains("<Token>ABCDEF0123</Token>", body);
            Assert.False(File.Exists(file));
        }
    }
}
