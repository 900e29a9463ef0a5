using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using C2dmSend;
using Microsoft.Win32;
using Selmelin.CommandClassLibrary;
using Xunit;

namespace Tests.C2dmService
{
    /// <summary>
    /// 087 SelmelinC2DMService run under mono-service with its own settings: a C2DM command put on its
    /// queue is posted to the C2DM stand-in with the sender token from the registry, and the newer
    /// token the stand-in hands back replaces it there; a registration the stand-in reports gone is
    /// cleared through 035's page on the web host.
    /// </summary>
    public class C2dmServiceTests : IDisposable
    {
        const string Queue = @".\Private$\C2dmQueueTest", RegKey = @"Software\Selmelin Software\Athena\AndroidAuthTokenTest";
        readonly string dir = Path.Combine(Path.GetTempPath(), "c2dm-" + Guid.NewGuid().ToString("N"));
        string record, gone;

        static string Root()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !Directory.Exists(Path.Combine(root, "087_SelmelinC2DMService", "src"))) root = Path.GetDirectoryName(root);
            return root ?? Environment.GetEnvironmentVariable("SUITE_ROOT");
        }

        /// <summary>Starts the stand-in (or the given server on its port) and the service, with the command on the service's queue.</summary>
        void Start(C2dmCommand command, Action<int> server = null)
        {
            string bin = Path.Combine(Root(), "087_SelmelinC2DMService", "src", "bin", "Debug");
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(bin)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            record = Path.Combine(dir, "pushes.txt");
            gone = Path.Combine(dir, "gone.txt");
            File.WriteAllText(gone, "reg-gone\n");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            if (server != null) server(port);
            else new C2dmSendServer(port, record, "NEW-TOKEN", gone).Start();

            string config = Path.Combine(dir, "SelmelinC2DMService.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace(@".\Private$\C2dmQueue<", Queue + "<")
                .Replace("http://127.0.0.1:18087/", "http://127.0.0.1:" + port + "/").Replace(@"\AndroidAuthToken<", @"\AndroidAuthTokenTest<"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegKey))
            {
                key.SetValue("", "sender@example.com");
                key.SetValue("sender@example.com", "OLD-TOKEN");
            }
            using (var q = new MessageQueue(Queue, QueueAccessMode.SendAndReceive))
                q.Send(command);

            var start = new ProcessStartInfo("mono-service", "-l:" + dir + "/svc.lock -d:" + dir + " SelmelinC2DMService.exe") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local";
            using (Process p = Process.Start(start)) p.WaitForExit();
        }

        public void Dispose()
        {
            string lockFile = Path.Combine(dir, "svc.lock");
            if (!File.Exists(lockFile)) return;
            // SIGTERM runs OnStop; the RabbitMQ client's threads keep Mono's process alive after it.
            string pid = File.ReadAllText(lockFile).Trim();
            using (Process p = Process.Start("kill", pid)) p.WaitForExit();
            Thread.Sleep(3000);
            using (Process p = Process.Start("kill", "-9 " + pid)) p.WaitForExit();
        }

        static bool Within(int seconds, Func<bool> condition)
        {
            for (int i = 0; i < seconds * 4; i++, Thread.Sleep(250))
                if (condition()) return true;
            return false;
        }

        [Fact]
        public void QueuedCommandIsPushedWithTheRegistryTokenWhichTheServersNewTokenThenReplaces()
        {
            Start(new C2dmCommand("dev-1", "reg-1", "collapse-1", "wipe now", null));
            Assert.True(Within(30, () => File.Exists(record) && File.ReadAllText(record).Length > 0), "no push reached the C2DM stand-in");
            Assert.Equal("reg-1\tcollapse-1\twipe now\tOLD-TOKEN", File.ReadAllLines(record).Single());
            Assert.True(Within(10, () =>
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey))
                    return (string)key.GetValue("sender@example.com") == "NEW-TOKEN";
            }));
        }

        /// <summary>
        /// A push the stand-in answers Error=NotRegistered has the device's registration cleared
        /// through 035's page (its C2DMRegisterURL on the web host): the page takes the post.
        /// </summary>
        [Fact]
        public void RegistrationReportedGoneIsClearedThrough035()
        {
            string device = "dev-" + Guid.NewGuid().ToString("N");
            string log = Path.Combine(Environment.GetEnvironmentVariable("SUITE_WEB_RUN") ?? Path.Combine(Root(), "web", "run"), "nginx-access.log");
            Start(new C2dmCommand(device, "reg-gone", "collapse-1", "lock now", null));
            Assert.True(Within(30, () => File.Exists(log) && File.ReadAllLines(log).Any(l => l.Contains("\"POST /LDC2DMRegister/RegisterDevice.aspx?device_id=" + device + " HTTP/1.1\" 200 "))),
                "no clearing of " + device + " reached 035");
            Assert.False(File.Exists(record) && File.ReadAllText(record).Contains("reg-gone"));
        }

        /// <summary>A push the C2DM server answers 503 with a Retry-After of 1 s is queued again and sent once more after that wait.</summary>
        [Fact]
        public void PushAnsweredServiceUnavailableIsSentAgainAfterRetryAfter()
        {
            string registration = "reg-" + Guid.NewGuid().ToString("N");
            int posts = 0;
            var busy = new HttpListener();
            Start(new C2dmCommand("dev-1", registration, "collapse-1", "wipe now", null), port =>
            {
                busy.Prefixes.Add("http://127.0.0.1:" + port + "/");
                busy.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext c = busy.GetContext();
                            if (new StreamReader(c.Request.InputStream).ReadToEnd().Contains(registration) && Interlocked.Increment(ref posts) == 1)
                            {
                                c.Response.StatusCode = 503;
                                c.Response.AddHeader("Retry-After", "1");
                            }
                            c.Response.Close();
                        }
                    }
                    catch (Exception) { } // the listener was closed
                }) { IsBackground = true }.Start();
            });
            try { Assert.True(Within(30, () => posts >= 2), "the push answered 503 was not sent again"); }
            finally { busy.Close(); }
        }
    }
}
