using System.Net;
using LaunchPad.Common.DataContracts;
using Tests.LaunchPadServices;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.LaunchPadCloud
{
    /// <summary>065 on the web host: the relay to the core's client.svc (the core named by the registry's LDWM
    /// CoreServer, this machine) and the landing page.</summary>
    public class CloudTests
    {
        static string Cloud(string path)
        {
            LaunchPadData.Url("");
            return MdmWeb.BaseUrl + "/LaunchPad/" + path;
        }

        static WebClient Device()
        {
            var client = new WebClient();
            client.Headers["username"] = "bob";
            client.Headers["domain"] = "SUITE";
            client.Headers["password"] = "Passw0rd";
            return client;
        }

        [Fact]
        public void RelaysADevicesRequestToTheCoresClientService()
        {
            Package package = LaunchPadData.Read<Package>(Device().DownloadString(Cloud("ClientProxy.svc/platform/android/2.3/tablet")));
            Assert.Equal("en-us", package.Lang);
            // A platform the core does not serve comes back with the core's Not Found.
            var e = Assert.Throws<WebException>(() => Device().DownloadString(Cloud("ClientProxy.svc/platform/windows/7/pc")));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
        }

        [Fact]
        public void TheLandingPageTellsIOSFromAndroid()
        {
            var client = new WebClient();
            client.Headers["User-Agent"] = "Mozilla/5.0 (iPad; CPU OS 5_1 like Mac OS X) AppleWebKit/534.46 Mobile/9B176";
            Assert.Contains("LaunchPad for iOS", client.DownloadString(Cloud("Cloud/Default.aspx")));
            client.Headers["User-Agent"] = "Mozilla/5.0 (Linux; U; Android 2.3.6; en-us; Nexus S Build/GRK39F) AppleWebKit/533.1";
            Assert.Contains("LaunchPad for Android", client.DownloadString(Cloud("Cloud/Default.aspx")));
        }
    }
}
