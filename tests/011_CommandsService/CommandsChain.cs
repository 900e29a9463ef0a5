using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using Commands.Public;
using Commands.Service;
using Microsoft.Win32;
using Mobile.Business;
using Mobile.Business.Database;
using Tests.MobileWcfServicePart;
using Xunit;
using PSCommand = System.Management.Automation.Runspaces.Command;

namespace Tests.CommandsServicePart
{
    /// <summary>
    /// The commands chain's surroundings: the stand-ins of mobility/start-mobility.sh (run again
    /// when the Exchange one does not know the management cmdlets, or the Exchange 2007 snap-in is
    /// not configured), the certificate of commands/start-commands.sh, the routers registered
    /// beside this build's Commands.Service.exe through its add-router mode, the stand-ins'
    /// accounts as the stored server credentials, and commands queued in the database.
    /// </summary>
    public static class CommandsChain
    {
        public const string ExchangeServer = "localhost:18446", ExchangeUser = @"SUITE\exadmin", ExchangePassword = "Exchange2010!";
        public const string BesServer = "localhost:18445", BesUser = @"SUITE\besadmin", BesPassword = "BesAdmin5!";
        public static readonly string[] Routers =
        {
            "Mobile.Handlers.GetDevices.Exchange2010", "Mobile.Handlers.WipeDevice.BES5", "Mobile.Handlers.RemovePartnership.Exchange2010",
            "Mobile.Handlers.SetMailboxActiveSyncDeviceWhiteList.Exchange2010", "Mobile.Handlers.SetMailboxActiveSyncPermission.Exchange2007",
        };
        static readonly string[] CredentialKeys = { "Ex2010_ServerName", "Ex2010_UserName", "Ex2010_UserDomain", "Ex2010_Password", "BESCredentials_" + BesServer };
        static bool ready;

        public static string Bin { get { return Path.GetDirectoryName(typeof(CommandServiceImpl).Assembly.Location); } }

        public static string Exe { get { return Path.Combine(Bin, "Commands.Service.exe"); } }

        public static void EnsureReady()
        {
            if (ready) return;
            ready = true;
            bool snapIn;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Exchange\v8.0\AdminTools"))
                snapIn = key != null;
            if (!snapIn || !ExchangeKnowsMailboxes())
                Run("mobility/start-mobility.sh");
            if (!File.Exists(Path.Combine(MobilityHost.Root, "commands", "run", "certs", "commands.p12")))
                Run("commands/start-commands.sh");
            Directory.CreateDirectory(RouterLoader.GetDefaultRouterDir());
            foreach (string router in Routers)
                RegisterRouter(router);
        }

        /// <summary>011's add-router mode, the file it writes kept under the class's name.</summary>
        public static string RegisterRouter(string className)
        {
            string dir = RouterLoader.GetDefaultRouterDir(), written = Path.Combine(dir, "Mobile.Handlers.xml");
            new DebugModes(new[] { "addrouter", Path.Combine(Bin, "Mobile.Handlers.dll"), className }).Handle();
            string kept = Path.Combine(dir, className + ".xml");
            File.Copy(written, kept, true);
            File.Delete(written);
            return kept;
        }

        static bool ExchangeKnowsMailboxes()
        {
            try { Exchange.Run("get-casmailbox", "Identity", "nobody"); return true; }
            catch (Exception) { return false; }
        }

        static void Run(string script)
        {
            using (Process p = Process.Start(new ProcessStartInfo("bash", script) { WorkingDirectory = MobilityHost.Root, UseShellExecute = false }))
                p.WaitForExit();
        }

        public static SecureString Secure(string text)
        {
            var s = new SecureString();
            foreach (char c in text) s.AppendChar(c);
            return s;
        }

        /// <summary>The stand-ins' accounts as the stored Exchange 2010 and BlackBerry credentials.</summary>
        public static void StoreCredentials()
        {
            Exchange2010Credentials.StoreExchangeCredentials(ExchangeServer, ExchangeUser, ExchangePassword);
            BESCredentials.StoreBESCredentials(new[] { new Mobile.Public.Credentials(BesServer, BesServer, BesUser, Secure(BesPassword)) });
        }

        public static void DeleteCredentials()
        {
            foreach (string key in CredentialKeys)
                CommandsDb.GetInstance().DeleteSupportingData(key);
        }

        public static Mobile.Public.Credentials ExchangeCredentials()
        {
            return new Mobile.Public.Credentials(ExchangeServer, "SUITE", "exadmin", Secure(ExchangePassword));
        }

        /// <summary>Queues a command as 075 does (its data serialized as 095 wraps it); returns its guid.</summary>
        public static string Queue<T>(T data, string type, string owner) where T : class
        {
            Commands.Public.Command command = MobileCommand.CreateCommand(data, type);
            return CommandsDb.GetInstance().QueueCommand(command.Type, command.Data, owner);
        }

        public static Commands.Public.Command[] CommandsOf(string owner)
        {
            return CommandsDb.GetInstance().GetAllCommands().Where(c => c.Owner == owner).ToArray();
        }

        public static void DeleteCommandsOf(string owner)
        {
            CommandsDb.GetInstance().DeleteCommands(CommandsOf(owner).Select(c => c.GUID).ToArray());
        }

        /// <summary>
        /// Runs Commands.Service.exe /child with the command on its standard input, as the service
        /// hands it over; its logs go to logDir/log. Returns what it wrote to standard error.
        /// </summary>
        public static string RunChild(Commands.Public.Command command, string logDir)
        {
            var start = new ProcessStartInfo("mono", "\"" + Exe + "\" /child")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["CYVIVIA_LOG_PATH"] = logDir;
            using (Process child = Process.Start(start))
            {
                child.StandardInput.WriteLine(CommandServiceSerializer.ConvertToBase64(command));
                child.StandardInput.Close();
                string stderr = child.StandardError.ReadToEnd();
                child.StandardOutput.ReadToEnd();
                Assert.True(child.WaitForExit(120000));
                return stderr;
            }
        }
    }

    /// <summary>The Exchange stand-in's management endpoint, through the PowerShell stand-in.</summary>
    public static class Exchange
    {
        public static Collection<PSObject> Run(string cmdlet, params object[] namesAndValues)
        {
            var info = new WSManConnectionInfo(new Uri("http://" + CommandsChain.ExchangeServer + "/powershell"), "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
                new PSCredential(CommandsChain.ExchangeUser, CommandsChain.Secure(CommandsChain.ExchangePassword)));
            using (Runspace runspace = RunspaceFactory.CreateRunspace(info))
            using (PowerShell shell = PowerShell.Create())
            {
                runspace.Open();
                var command = new PSCommand(cmdlet);
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    command.Parameters.Add(new CommandParameter((string)namesAndValues[i], namesAndValues[i + 1]));
                shell.Runspace = runspace;
                shell.Commands.AddCommand(command);
                return shell.Invoke();
            }
        }
    }

    /// <summary>A mailbox of the Exchange stand-in, with the ActiveSync devices that sync with it; removed on Dispose.</summary>
    public sealed class ExchangeMailbox : IDisposable
    {
        public readonly string Name = "t27" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public ExchangeMailbox()
        {
            Exchange.Run("New-Mailbox", "Name", Name, "PrimarySmtpAddress", Smtp);
        }

        public string Smtp { get { return Name + "@suite.test"; } }

        /// <summary>A device's ActiveSync request, with its user agent; returns the HTTP status.</summary>
        public int Sync(string deviceId, string deviceType, string userAgent)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://" + CommandsChain.ExchangeServer + "/Microsoft-Server-ActiveSync?Cmd=Sync&User=" + Name
                + "&DeviceId=" + deviceId + "&DeviceType=" + deviceType);
            request.Method = "POST";
            request.UserAgent = userAgent;
            request.ContentLength = 0;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse()) return (int)response.StatusCode;
            }
            catch (WebException e) when (e.Response != null)
            {
                return (int)((HttpWebResponse)e.Response).StatusCode;
            }
        }

        public PSObject CasMailbox()
        {
            return Exchange.Run("get-casmailbox", "Identity", Smtp).Single();
        }

        public Collection<PSObject> Devices()
        {
            return Exchange.Run("Get-ActiveSyncDeviceStatistics", "Mailbox", Smtp);
        }

        public void Dispose()
        {
            Exchange.Run("Remove-Mailbox", "Identity", Name);
        }
    }

    /// <summary>A handheld activated on the BlackBerry stand-in for a new user; taken off on Dispose.</summary>
    public sealed class BlackBerryHandheld : IDisposable
    {
        public readonly string Pin = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        public readonly string Email = "t27" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@suite.test";

        public BlackBerryHandheld()
        {
            Assert.Equal("OK", Contact());
        }

        /// <summary>The handheld's contact with the server: "KillHandheld" once a wipe is pending for it.</summary>
        public string Contact()
        {
            return new WebClient().UploadString("http://127.0.0.1:18545/activation?pin=" + Pin + "&email=" + Email + "&displayName=" + Email + "&model=9700&phone=555" + Pin, "");
        }

        public void Dispose()
        {
            new WebClient().UploadString("http://127.0.0.1:18545/activation?pin=" + Pin, "DELETE", "");
        }
    }
}
