using System;
using System.ServiceModel;
using Mobile.Business;
using Mobile.HandlerServiceLib;
using Mobile.Public;
using Tests.CommandsServicePart;
using Xunit;

namespace Tests.MobileHandlerServiceLibPart
{
    /// <summary>
    /// 018's service object as Mobile.HandlerService.exe serves it, its Exchange 2007 management
    /// snap-in reaching the Exchange stand-in (mobility/start-mobility.sh configures it).
    /// </summary>
    [Collection("Commands registry")]
    public class HandlerServiceTests
    {
        public HandlerServiceTests() { CommandsChain.EnsureReady(); }

        [Fact]
        public void Sets_and_reads_a_mailbox_ActiveSync_permission()
        {
            Mobile.HandlerServiceLib.IMobileDeviceHandler service = new Exchange2007Handler();
            service.Initialize();
            using (var mailbox = new ExchangeMailbox())
            {
                var data = new MailboxData(mailbox.Smtp, null);
                Assert.True(service.GetMailboxActiveSyncPermission(data));

                service.SetMailboxActiveSyncPermission(data, false);

                Assert.False(service.GetMailboxActiveSyncPermission(data));
                Assert.False((bool)mailbox.CasMailbox().Properties["ActiveSyncEnabled"].Value);
            }
            // A mailbox the server does not have: the server's error as the fault's message.
            var fault = Assert.Throws<FaultException<FaultInfo>>(() => (object)service.GetMailboxActiveSyncPermission(new MailboxData("nobody-" + Guid.NewGuid().ToString("N") + "@suite.test", null)));
            Assert.Equal("ExchangeHandler_ErrorInvokingCommands", fault.Detail.PrettyMessage.ResxIdFormat);
            service.Uninitialize();
        }

        [Fact]
        public void Setting_the_permission_of_a_mailbox_the_server_does_not_have_is_a_fault()
        {
            Mobile.HandlerServiceLib.IMobileDeviceHandler service = new Exchange2007Handler();
            service.Initialize();
            Assert.Throws<FaultException<FaultInfo>>(() => service.SetMailboxActiveSyncPermission(new MailboxData("nobody-" + Guid.NewGuid().ToString("N") + "@suite.test", null), false));
            service.Uninitialize();
        }
    }
}
