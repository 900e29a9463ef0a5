using System;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Commands.Public;
using Commands.WcfService;
using Mobile.Business;
using Mobile.Public;
using Tests.CommandsServicePart;
using Tests.MobileWcfServicePart;
using Xunit;
using Command = Commands.Public.Command;

namespace Tests.CommandsWcfServicePart
{
    /// <summary>
    /// 048's service object (on the web host its endpoint takes no call from Mono's clients: no
    /// secure-session channel) over the database, with the server credentials the mobility
    /// service stores.
    /// </summary>
    [Collection("Commands registry")]
    public class CommandsWSTests
    {
        public CommandsWSTests() { CommandsChain.EnsureReady(); }

        [Fact]
        public void Hands_out_queued_commands_with_the_stored_credentials_and_records_their_outcome()
        {
            string owner = "t27-" + Guid.NewGuid().ToString("N");
            string[] types = { "Mobile.GetDevices.Exchange2010", "Mobile.WipeDevice.BES5", "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010" };
            CommandsChain.StoreCredentials();
            try
            {
                CommandsChain.Queue(new GetDevicesCommandData(), types[0], owner);
                CommandsChain.Queue(new WipeDeviceCommandData(new Device("PIN1") { DeviceID = "PIN1", ManagmentServer = CommandsChain.BesServer }, null), types[1], owner);
                CommandsChain.Queue(new DeviceListData(new MailboxData("t27@suite.test", null), new[] { "DEV1" }), types[2], owner);
                var ws = new CommandsWS();

                Command[] mine = ws.GetUnprocessedCommandsAndMarkInProgress(types).Where(c => c.Owner == owner).OrderBy(c => c.Type).ToArray();

                Assert.Equal(3, mine.Length);
                Assert.Equal("exadmin", MobileCommand.WrapCommand(mine[0]).AsGetDevicesCommandData().Creds[0].UserName);
                Assert.Equal(CommandsChain.ExchangeServer, MobileCommand.WrapCommand(mine[0]).AsGetDevicesCommandData().Creds[0].ServerName);
                Assert.Equal("exadmin", MobileCommand.WrapCommand(mine[1]).AsDeviceListData().MailboxInfo.Creds.UserName);
                Credentials bes = MobileCommand.WrapCommand(mine[2]).AsWipeDeviceCommandData().Creds;
                Assert.Equal(CommandsChain.BesUser, bes.UserName);
                Assert.Equal(CommandsChain.BesPassword, bes.Password);
                Assert.All(CommandsChain.CommandsOf(owner), c => Assert.Equal(CommandState.InProgress, c.State));
                Assert.Empty(ws.GetUnprocessedCommandsAndMarkInProgress(types).Where(c => c.Owner == owner));

                ws.MarkCommandFinished(mine[1].GUID, true, new StatusData { ExceptionString = "refused", ReturnedData = "<r/>" });
                Command finished = CommandsChain.CommandsOf(owner).Single(c => c.GUID == mine[1].GUID);
                Assert.Equal(CommandState.Finished, finished.State);
                Assert.True(finished.Failed);
                Assert.Equal("refused", finished.ExceptionString);
            }
            finally
            {
                CommandsChain.DeleteCommandsOf(owner);
                CommandsChain.DeleteCredentials();
            }
        }

        [Fact]
        public void Trusts_only_the_commands_web_service_certificate_of_the_machine_store()
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2 own = store.Certificates.Find(X509FindType.FindBySubjectName, Commands.Public.Constants.WebServiceCertName, false)[0];
            store.Close();
            var validator = new CustomX509CertificateValidator();

            validator.Validate(own);
            var other = new X509Certificate2(Path.Combine(MobilityHost.Root, "mobility", "run", "certs", "client.crt"));
            Assert.Throws<SecurityTokenValidationException>(() => validator.Validate(other));
        }
    }
}
