using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;
using Commands.Public;
using Commands.Service;
using Mobile.Business;
using Mobile.Handler;
using Mobile.Handlers.GetDevices;
using Mobile.Public;
using Tests.CommandsServicePart;
using Tests.ToolboxPart;
using Xunit;
using Command = Commands.Public.Command;

namespace Tests.MobilePart
{
    /// <summary>
    /// 077's routers and handlers against the Exchange and BlackBerry stand-ins (mobility/start-
    /// mobility.sh) with the database; the BlackBerry wipe runs in 011's tests, through the service.
    /// </summary>
    [Collection("Commands registry")]
    public class MobileHandlersTests
    {
        const string IPhone = "Apple-iPhone3C1/902.176";

        public MobileHandlersTests() { CommandsChain.EnsureReady(); }

        static bool RunsAs(string account)
        {
            using (Process pgrep = Process.Start(new ProcessStartInfo("pgrep", "-u " + account) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                pgrep.StandardOutput.ReadToEnd();
                pgrep.WaitForExit();
                return pgrep.ExitCode == 0;
            }
        }

        static string DeviceId() { return "T27" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant(); }

        /// <summary>What the dispatcher gives a router: the command's data, and what the router saves.</summary>
        class RouterServices : IProcessCommandServices
        {
            private readonly Command _command;
            public string ReturnedData, LogData;
            public ResourceStringData UIString;

            public RouterServices(Command command) { _command = command; }

            public void SaveReturnedData<T>(T data) where T : class
            {
                var text = new StringWriter();
                new XmlSerializer(typeof(T)).Serialize(text, data);
                ReturnedData = text.ToString();
            }

            public void SaveLogData(string logData) { LogData = logData; }
            public void SaveUIString(ResourceStringData resourceString) { UIString = resourceString; }

            public T GetCommandData<T>() where T : class
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(_command.Data));
            }

            public string Type { get { return _command.Type; } }
            public string Guid { get { return _command.GUID; } }
            public string Owner { get { return _command.Owner; } }
        }

        [Fact]
        public void Device_model_is_identified_from_the_user_agent_by_the_shipped_definitions()
        {
            var scraper = new DeviceInfoScraper(Path.Combine(CommandsChain.Bin, DeviceInfoScraper.DefaultDefinitionsFileName));

            DeviceDefinition phone = scraper.IdentifyDevice(null, "SmartPhone", "X1", null, IPhone, null);
            Assert.Equal("iPhone", phone.Model);
            Assert.Equal(Device.OperatingSystems.IOS, phone.OS);
            DeviceDefinition tablet = scraper.IdentifyDevice(null, "SmartPhone", "X2", null, "Apple-iPad2C1/812.1", null);
            Assert.Equal(Device.Types.Tablet, tablet.Type);
            // Nothing known: the catch-all entry.
            DeviceDefinition other = scraper.IdentifyDevice("", "", "X3", "", "Unknown/1.0", "");
            Assert.Equal(Device.OperatingSystems.Unknown, other.OS);
            Assert.Null(other.Model);
        }

        /// <summary>
        /// GetDevicesHelper with the Exchange 2010 handler and 075's service object in place of the
        /// HTTPS client (Mono's REST client cannot send UploadDeviceDiscovery's several body
        /// parameters): the mailbox's synced device is found, identified, and written to the core's
        /// inventory (a scan posted to the collector stand-in of devices/start-devices.sh).
        /// </summary>
        [Fact]
        public void Discovery_finds_the_Exchange_2010_devices_and_uploads_them()
        {
            using (var mailbox = new ExchangeMailbox())
            {
                string id = DeviceId();
                Assert.Equal(200, mailbox.Sync(id, "iPhone", IPhone));
                var services = new RouterServices(MobileCommand.CreateCommand(new GetDevicesCommandData { Creds = new[] { CommandsChain.ExchangeCredentials() } }, "Mobile.GetDevices.Exchange2010"));

                GetDevicesHelper.Run(new Exchange2010Handler(), services, new Mobile.WcfService.MobileWebService());

                var results = (GetDevicesCommandResults)new XmlSerializer(typeof(GetDevicesCommandResults)).Deserialize(new StringReader(services.ReturnedData));
                Assert.Equal(ServerTypes.Exchange2010, results.CommonResults.HandlerName);
                Assert.True(results.NumberDevicesDiscovered >= 1);
                Assert.Equal("Result_Succeeded", services.UIString.ResxIdFormat);
                string scan = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "InventoryCollector"), "*.scn").Select(File.ReadAllText)
                    .Single(text => text.Contains("Device ID = " + id + "\r\n"));
                Assert.Contains("Primary Owner = " + mailbox.Smtp, scan);
                Assert.Contains("Model = iPhone", scan);
            }
        }

        /// <summary>The partnership removal run by Commands.Service.exe /child, the command on its standard input.</summary>
        [Fact]
        public void Child_removes_an_Exchange_2010_partnership()
        {
            using (var mailbox = new ExchangeMailbox())
            {
                string id = DeviceId(), logs = Path.Combine(Path.GetTempPath(), "t27-" + id);
                mailbox.Sync(id, "iPhone", IPhone);
                string identity = (string)mailbox.Devices().Single().Properties["Identity"].Value;
                Command command = MobileCommand.CreateCommand(new RemovePartnershipCommandData
                {
                    DeviceToRemove = new Device(identity) { SMTPAddress = mailbox.Smtp, DeviceID = id },
                    Creds = CommandsChain.ExchangeCredentials()
                }, "Mobile.RemovePartnership.Exchange2010");
                command.GUID = Guid.NewGuid().ToString();
                try
                {
                    CommandsChain.RunChild(command, logs);
                    Assert.Empty(mailbox.Devices());
                }
                finally { if (Directory.Exists(logs)) Directory.Delete(logs, true); }
            }
        }

        /// <summary>
        /// A whitelist change queued as 075 queues it, claimed with its credentials by 048 and
        /// dispatched to its router; the result goes back to 048 as the child reports it.
        /// </summary>
        [Fact]
        public void Whitelist_change_is_run_on_the_mailbox_and_reported_finished()
        {
            string owner = "t27-" + Guid.NewGuid().ToString("N"), type = "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010";
            using (var mailbox = new ExchangeMailbox())
            {
                string id = DeviceId();
                mailbox.Sync(id, "iPhone", IPhone);
                CommandsChain.StoreCredentials();
                try
                {
                    CommandsChain.Queue(new DeviceListData(new MailboxData(mailbox.Smtp, null), new[] { id }), type, owner);
                    var ws = new Commands.WcfService.CommandsWS();
                    Command command = Assert.Single(ws.GetUnprocessedCommandsAndMarkInProgress(new[] { type }), c => c.Owner == owner);

                    new CommandDispatcher(new RouterLoader()).Dispatch(command, block => block(ws));

                    Command finished = Assert.Single(CommandsChain.CommandsOf(owner));
                    Assert.Equal(CommandState.Finished, finished.State);
                    Assert.False(finished.Failed, finished.ExceptionString);
                    var allowed = (ICollection)((System.Management.Automation.PSObject)mailbox.CasMailbox().Properties["ActiveSyncAllowedDeviceIDs"].Value).BaseObject;
                    Assert.Equal(new[] { id }, allowed.Cast<string>());
                }
                finally
                {
                    CommandsChain.DeleteCommandsOf(owner);
                    CommandsChain.DeleteCredentials();
                }
            }
        }

        /// <summary>
        /// A device first synced within the span is added to its mailbox's allowed devices, beside
        /// the ones the mailbox already allowed.
        /// </summary>
        [Fact]
        public void Whitelisting_a_newly_synced_device_keeps_the_ones_the_mailbox_allowed()
        {
            using (var mailbox = new ExchangeMailbox())
            {
                string id = DeviceId(), kept = DeviceId();
                Exchange.Run("set-casmailbox", "Identity", mailbox.Smtp, "ActiveSyncAllowedDeviceIDs", new ArrayList { kept });
                DateTime start = DateTime.UtcNow.AddSeconds(-1);
                mailbox.Sync(id, "iPhone", IPhone);

                new Exchange2010Handler().AddActiveSyncDevicesToWhiteList(new AddToWhiteListData(start, DateTime.UtcNow.AddSeconds(1) - start, CommandsChain.ExchangeCredentials()));

                var allowed = (ICollection)((System.Management.Automation.PSObject)mailbox.CasMailbox().Properties["ActiveSyncAllowedDeviceIDs"].Value).BaseObject;
                Assert.Equal(new[] { id, kept }.OrderBy(d => d), allowed.Cast<string>().OrderBy(d => d));
            }
        }

        /// <summary>A BlackBerry wipe the handheld has not taken yet stays pending.</summary>
        [Fact]
        public void A_BlackBerry_wipe_not_yet_taken_by_the_handheld_is_pending()
        {
            using (var handheld = new BlackBerryHandheld())
            {
                var data = new WipeDeviceCommandData(new Device(handheld.Pin) { DeviceID = handheld.Pin, ManagmentServer = CommandsChain.BesServer }, "admin@suite.test")
                {
                    Creds = new Credentials(CommandsChain.BesServer, CommandsChain.BesServer, CommandsChain.BesUser, CommandsChain.Secure(CommandsChain.BesPassword))
                };
                Assert.Equal(DeviceWipeState.PendingWipe, ((IHandler)new BES5Handler()).WipeDevice(data).WipeState);
                Assert.Equal("KillHandheld", handheld.Contact());
            }
        }

        /// <summary>
        /// The Exchange 2007 router's permission change goes through Mobile.HandlerService.exe,
        /// which the launcher starts as the run-as account (CreateProcessWithLogonW): a refused
        /// logon ends it there; with the account's password the service is started, and under Mono
        /// the launcher stops when it gives the account rights on its ready and quit events (Mono
        /// maps no account name to a Windows SID). The mailbox is left as it was.
        /// </summary>
        [Fact]
        public void Exchange_2007_permission_goes_to_the_handler_service_started_as_the_run_as_account()
        {
            using (var mailbox = new ExchangeMailbox())
            using (var account = new LocalAccount())
            {
                Func<string, Exception> change = password => Record.Exception(() => new Mobile.Handlers.SetMailboxActiveSyncPermission.Exchange2007().ProcessCommand(
                    new RouterServices(MobileCommand.CreateCommand(new ActiveSyncAllowedData(
                        new MailboxData(mailbox.Smtp, new Credentials("", "", LocalAccount.Name, CommandsChain.Secure(password))), false),
                        "Mobile.SetMailboxActiveSyncPermission.Exchange2007"))));

                Assert.Equal(1326, Assert.IsType<Win32Exception>(change("wrong")).NativeErrorCode);
                Exception stop = change(account.Password);
                Assert.IsType<IdentityNotMappedException>(stop);
                Assert.Contains("CreatePermissionedEvent", stop.StackTrace);
                Assert.True((bool)mailbox.CasMailbox().Properties["ActiveSyncEnabled"].Value);
                // The started service ends on its own (it cannot open its endpoint here); the account goes after it.
                Assert.True(SpinWait.SpinUntil(() => !RunsAs(LocalAccount.Name), 30000));
            }
        }

        /// <summary>A handler service that exits before it is ready (here it cannot open its endpoint) ends the call.</summary>
        [Fact]
        public void Exchange_2007_call_ends_when_the_handler_service_exits_before_it_is_ready()
        {
            IExchange2007Handler handler = new Exchange2007Handler();
            var call = System.Threading.Tasks.Task.Run(() => Record.Exception(() => handler.GetMailboxActiveSyncPermission(new MailboxData("nobody@suite.test", new Credentials()))));
            Assert.True(call.Wait(60000));
            Assert.Contains("exited before it was ready", call.Result.Message);
        }
    }
}
