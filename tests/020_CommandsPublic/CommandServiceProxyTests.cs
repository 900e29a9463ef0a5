using System;
using System.ServiceModel;
using Commands.Public;
using Xunit;

namespace Tests.CommandsPublicPart
{
    [Collection("Commands registry")]
    public class CommandServiceProxyTests
    {
        [Fact]
        public void BuildsCheckStarterChannelToPort8321OfTheHost()
        {
            Assert.Equal("http://core1:8321/CyviVia/CommandCheckStarter", CommandServiceProxy.GetUrl("core1"));
            var binding = Assert.IsType<WSHttpBinding>(CommandServiceProxy.Binding);
            Assert.Equal(TimeSpan.FromMinutes(Settings.Get().TimeoutMinutes), binding.SendTimeout);

            ICommandCheckStarter client = null;
            try
            {
                client = CommandServiceProxy.GetCommandCheckStarter("core1");
                Assert.Equal(new Uri("http://core1:8321/CyviVia/CommandCheckStarter"), ((IClientChannel)client).RemoteAddress.Uri);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("IRequestSessionChannel"))
            {
                // Mono's WCF has no secure-session channel for WSHttpBinding's default message security.
            }
            CommandServiceProxy.CloseClient(client);
        }
    }
}
