using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using Mobile.Public;
using Xunit;

namespace Tests.MobilePublicPart
{
    [Collection("Mobility registry")]
    public class MobileWSProxyTests
    {
        [Fact]
        public async Task ConsoleClientCallsTheCoreOverHttpsWithWindowsCredentials()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<int> firstByte = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    return peer.GetStream().ReadByte();
                }
            });

            IMobileWebService client = MobileWSProxy.GetMobileWebClientForConsole("127.0.0.1:" + port, "corp", "bob", "pw".ToSecureString());
            var factory = (ChannelFactory)typeof(MobileWSProxy).GetField("_channelFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new Uri("https://127.0.0.1:" + port + "/CyviVia/Mobility/MobileWebService.svc"), ((IClientChannel)client).RemoteAddress.Uri);
            Assert.Equal("corp", factory.Credentials.Windows.ClientCredential.Domain);
            Assert.Equal("bob", factory.Credentials.Windows.ClientCredential.UserName);
            Assert.Equal("pw", factory.Credentials.Windows.ClientCredential.Password);

            Assert.ThrowsAny<Exception>(() => client.MDMGetDeviceConfiguration(3));
            Assert.Equal(0x16, await firstByte); // a TLS handshake record
            MobileWSProxy.CloseClient(client);
            listener.Stop();
        }

        [Fact]
        public void RegistryClientUsesTheConfiguredServerUrl()
        {
            IMobileWebService client = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
            Assert.Equal(new Uri(Settings.Get().ServerURL), ((IClientChannel)client).RemoteAddress.Uri);
            MobileWSProxy.CloseClient(client);
        }
    }
}
