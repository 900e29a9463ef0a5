using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Commands.Public;
using Commands.Service;
using Commands.Service.XML;
using Mobile.Business;
using Mobile.Public;
using ISettings = Commands.Public.ISettings;
using Xunit;
using Command = Commands.Public.Command;

namespace Tests.CommandsServicePart
{
    /// <summary>
    /// 011 with the stand-ins of mobility/start-mobility.sh and the database. Its WCF transports
    /// (009's proxy to 048, the check-now endpoint of 020) cannot carry a call under Mono (no
    /// secure-session channel): where the service talks to the commands web service, the tests
    /// hand it 048's service object itself.
    /// </summary>
    [Collection("Commands registry")]
    public class CommandsServiceTests
    {
        public CommandsServiceTests() { CommandsChain.EnsureReady(); }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "t27-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++, Thread.Sleep(100))
                if (condition()) return true;
            return condition();
        }

        static string Log(string dir, string name)
        {
            string file = Path.Combine(dir, "log", name + ".log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        [Fact]
        public void Add_router_mode_writes_one_router_that_the_loader_routes_its_commands_to()
        {
            string file = CommandsChain.RegisterRouter("Mobile.Handlers.CancelWipe.BES5");
            try
            {
                RouterXML router = Assert.Single(XmlHelper.Deserialize<RoutersXML>(file).Routers);
                Assert.Equal(Path.Combine(CommandsChain.Bin, "Mobile.Handlers.dll"), router.AssemblyPath);

                IRouterLoader loader = new RouterLoader();
                Assert.Contains("Mobile.CancelWipeDevice.BES5", loader.GetCommandTypes());
                Assert.Equal("Mobile.Handlers.CancelWipe.BES5", loader.GetRouter(new Command { Type = "Mobile.CancelWipeDevice.BES5" }).GetType().FullName);
                Assert.Null(loader.GetRouter(new Command { Type = "Mobile.Unknown.Exchange2010" }));
            }
            finally { File.Delete(file); }
            // A command line it does not take in full is refused.
            Assert.Throws<ApplicationException>(() => new DebugModes(new[] { "addrouter", "Mobile.Handlers.dll" }).Handle());
        }

        [Fact]
        public void A_router_file_without_a_router_list_leaves_the_other_routers_loaded()
        {
            string file = CommandsChain.RegisterRouter("Mobile.Handlers.CancelWipe.BES5");
            string empty = Path.Combine(RouterLoader.GetDefaultRouterDir(), "t27-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(empty, "<Routers />");
            try
            {
                IRouterLoader loader = new RouterLoader();
                Assert.Contains("Mobile.CancelWipeDevice.BES5", loader.GetCommandTypes());
            }
            finally
            {
                File.Delete(empty);
                File.Delete(file);
            }
        }

        [Fact]
        public void Service_starts_under_mono_service_polls_and_stops_on_SIGTERM()
        {
            string dir = TempDir(), lockFile = Path.Combine(dir, "Commands.Service.lock");
            var start = new ProcessStartInfo("mono-service", "-l:" + lockFile + " -d:" + CommandsChain.Bin + " \"" + CommandsChain.Exe + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["CYVIVIA_LOG_PATH"] = dir;
            Process.Start(start).WaitForExit();
            Assert.True(WaitFor(() => File.Exists(lockFile) && File.ReadAllText(lockFile).Trim().Length > 0, 20));
            int pid = int.Parse(File.ReadAllText(lockFile).Trim());
            try
            {
                Assert.True(WaitFor(() => Log(dir, "Service").Contains("Checking for commands..."), 30), Log(dir, "Service"));
                Assert.Contains("Service starting", Log(dir, "Service"));
                Process.Start("kill", pid.ToString()).WaitForExit();
                Assert.True(WaitFor(() => Log(dir, "Service").Contains("Service stopping"), 20));
            }
            finally
            {
                // The poll thread ends only after its interval: the process is ended, as README says.
                try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { }
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The service's own polling and dispatching, in an application domain whose entry assembly
        /// is Commands.Service.exe (as in the service process, the children it starts are that
        /// program), with 048's service object as its commands web service: a discovery and a wipe
        /// command queued after the first poll wait for the next one until the check-now endpoint's
        /// operation starts it; each is claimed, handed to a child and announced on the processed-
        /// commands pipe, and the wipe reaches the BlackBerry stand-in.
        /// </summary>
        [Fact]
        public void Check_now_starts_a_poll_that_hands_queued_commands_to_children_and_announces_them()
        {
            string owner = "t27-" + Guid.NewGuid().ToString("N"), logs = TempDir();
            Environment.SetEnvironmentVariable("CYVIVIA_LOG_PATH", logs);
            AppDomain domain = AppDomain.CreateDomain("Commands.Service", null, new AppDomainSetup { ApplicationBase = CommandsChain.Bin });
            using (var mailbox = new ExchangeMailbox())
            using (var handheld = new BlackBerryHandheld())
            {
                CommandsChain.StoreCredentials();
                try
                {
                    domain.ExecuteAssembly(CommandsChain.Exe, new[] { "fromfile", "none" });
                    domain.DoCallBack(ServiceInDomain.Start);
                    Assert.True(WaitFor(() => (int)(domain.GetData("polls") ?? 0) >= 1, 30));
                    Thread.Sleep(2000);

                    mailbox.Sync("T27DEV" + owner.Substring(4, 6), "iPhone", "Apple-iPhone3C1/902.176");
                    var device = new Device(handheld.Pin) { DeviceID = handheld.Pin, ManagmentServer = CommandsChain.BesServer };
                    string[] guids =
                    {
                        CommandsChain.Queue(new GetDevicesCommandData(), "Mobile.GetDevices.Exchange2010", owner),
                        CommandsChain.Queue(new WipeDeviceCommandData(device, "admin@suite.test"), "Mobile.WipeDevice.BES5", owner),
                    };
                    Thread.Sleep(1000);
                    Assert.All(CommandsChain.CommandsOf(owner), c => Assert.Equal(CommandState.Unprocessed, c.State));

                    List<Command> announced = new List<Command>();
                    // Both pipe instances are open before the check: under Mono a second announcement sent while the only
                    // instance is read connects to it and is lost when it closes (Windows' client waits for a free one).
                    NamedPipeServerStream[] pipes = { Pipe(), Pipe() };
                    Task listener = Task.Run(() => { foreach (NamedPipeServerStream pipe in pipes) announced.AddRange(Listen(pipe)); });
                    domain.DoCallBack(ServiceInDomain.CheckNow);

                    Assert.True(listener.Wait(60000), "no announcement");
                    Assert.Equal(new[] { "Mobile.GetDevices.Exchange2010", "Mobile.WipeDevice.BES5" }, announced.Select(c => c.Type).OrderBy(t => t));
                    Assert.All(announced, c => Assert.False(c.Failed));
                    Assert.All(CommandsChain.CommandsOf(owner), c => Assert.Equal(CommandState.InProgress, c.State));
                    Assert.True(WaitFor(() => handheld.Contact() == "KillHandheld", 60), Log(logs, "Mobile.Handlers"));
                }
                finally
                {
                    domain.DoCallBack(ServiceInDomain.Stop);
                    AppDomain.Unload(domain);
                    Environment.SetEnvironmentVariable("CYVIVIA_LOG_PATH", null);
                    CommandsChain.DeleteCommandsOf(owner);
                    CommandsChain.DeleteCredentials();
                    Directory.Delete(logs, true);
                }
            }
        }

        /// <summary>An instance of the processed-commands pipe (two may be open at once).</summary>
        static NamedPipeServerStream Pipe()
        {
            return new NamedPipeServerStream(Commands.Public.Settings.Get().ProcessedCommandsPipeName, PipeDirection.In, 2);
        }

        /// <summary>One announcement on the processed-commands pipe: the commands the service has just dispatched.</summary>
        static Command[] Listen(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                Task connected = Task.Run(() => pipe.WaitForConnection());
                if (!connected.Wait(60000)) return new Command[0];
                return (Command[])new BinaryFormatter().Deserialize(pipe);
            }
        }

        /// <summary>The service's implementation as 011 runs it, with 048's service object for its web service.</summary>
        public static class ServiceInDomain
        {
            public static void Start()
            {
                var settings = new TestSettings();
                Commands.Public.Settings.Set(settings);
                var impl = new CommandServiceImpl(new InProcessServices(settings));
                AppDomain.CurrentDomain.SetData("impl", impl);
                impl.OnStart();
            }

            public static void CheckNow()
            {
                new CommandCheckStarter().CheckCommandsNow();
            }

            public static void Stop()
            {
                ((CommandServiceImpl)AppDomain.CurrentDomain.GetData("impl")).OnStop();
                CommandServiceImpl.StartCheckForCommands();
                Thread.Sleep(500);
            }
        }

        class InProcessServices : ICommandServices
        {
            private readonly ISettings _settings;
            private int _polls;

            public InProcessServices(ISettings settings) { _settings = settings; }

            public ICommandsWS CommandsWS { get { return new Commands.WcfService.CommandsWS(); } }

            public ISettings Settings { get { return _settings; } }

            public ICommandDispatcher Dispatcher
            {
                get { return new PollCountingDispatcher(this); }
            }

            class PollCountingDispatcher : ICommandDispatcher
            {
                private readonly InProcessServices _services;
                private readonly CommandDispatcher _dispatcher = new CommandDispatcher();

                public PollCountingDispatcher(InProcessServices services) { _services = services; }

                public void Dispatch(Command command, Action<Action<ICommandsWS>> runWithCommandsWS) { _dispatcher.Dispatch(command, runWithCommandsWS); }

                public string[] GetSupportedCommandTypes()
                {
                    AppDomain.CurrentDomain.SetData("polls", ++_services._polls);
                    return _dispatcher.GetSupportedCommandTypes();
                }
            }
        }

        /// <summary>A poll interval longer than the test, processed-command announcements on.</summary>
        class TestSettings : ISettings
        {
            public string ServerURL { get { return "http://localhost:18080/CyviVia/Commands/Commands.svc"; } }
            public int PollIntervalMS { get { return 600000; } }
            public int TimeoutMinutes { get { return 1; } }
            public bool RaiseCommandProcessedEvents { get { return true; } set { } }
            public string ProcessedCommandsPipeName { get { return "CyviVia.Commands.ProcessedCommandsPipeName"; } }
            public string ProcessedCommandsEventName { get { return @"Global\CyviVia.Commands.ProcessedCommandsEventName"; } }
        }
    }
}
