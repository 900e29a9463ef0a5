using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ApnsGateway;
using Xunit;

namespace Tests.APNSService
{
    /// <summary>
    /// 044 SelmelinAPNSService run under mono-service with its own settings and a push certificate made
    /// for the test (stubs/ApnsGateway/make-certs.sh): a push request on its queue, as 050 queues it,
    /// reaches the APNs stand-in over TLS with the client certificate; the feedback service's tokens
    /// land in the feedback folder that 050 reads.
    /// </summary>
    public class APNSServiceTests : IDisposable
    {
        const string Queue = @".\Private$\APNSQueueTest";
        readonly string dir = Path.Combine(Path.GetTempPath(), "apns-" + Guid.NewGuid().ToString("N"));
        readonly string record, feedbackFolder;

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public APNSServiceTests()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !Directory.Exists(Path.Combine(root, "044_SelmelinAPNSService", "src"))) root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(Path.Combine(root, "044_SelmelinAPNSService", "src", "bin", "Debug")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            string certs = Path.Combine(dir, "certs");
            using (Process p = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "stubs", "ApnsGateway", "make-certs.sh") + "\" \"" + certs + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
                p.WaitForExit();
            record = Path.Combine(dir, "pushes.txt");
            string feedback = Path.Combine(dir, "feedback.txt");
            File.WriteAllText(feedback, "0A0B0C\n");
            feedbackFolder = Path.Combine(dir, "iosfeedback");
            Directory.CreateDirectory(feedbackFolder);
            int gateway = FreePort(), feedbackPort = FreePort();
            var server = new ApnsServer(new X509Certificate2(Path.Combine(certs, "server.pfx"), "apns"), record, feedback);
            server.Listen(gateway, server.Gateway);
            server.Listen(feedbackPort, server.Feedback);

            string config = Path.Combine(dir, "Selmelin.APNSService.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace(@".\Private$\APNSQueue<", Queue + "<")
                .Replace("<value></value>", "<value>" + File.ReadAllText(Path.Combine(certs, "client.thumbprint")).Trim() + "</value>")
                .Replace("<value>18195<", "<value>" + gateway + "<").Replace("<value>18196<", "<value>" + feedbackPort + "<")
                .Replace("/var/lib/cyvivia/iosfeedback", feedbackFolder).Replace("<value>1440<", "<value>0<"));
            using (var q = new MessageQueue(Queue, QueueAccessMode.SendAndReceive))
                q.Send("PUSH:::u1:::dG9r:::m1", "Push.u1");

            var start = new ProcessStartInfo("mono-service", "-l:" + dir + "/svc.lock -d:" + dir + " Selmelin.APNSService.exe") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local";
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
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
        public void QueuedPushReachesTheGatewayAndFeedbackTokensAreStored()
        {
            Assert.True(Within(30, () => File.Exists(record) && File.ReadAllText(record).Length > 0), "no push reached the APNs stand-in");
            string push = File.ReadAllLines(record).Single();
            Assert.StartsWith("746F6B ", push);
            Assert.Contains("m1", push);
            Assert.True(Within(30, () => Directory.GetFiles(feedbackFolder).Any(f => File.ReadAllText(f).Contains(Convert.ToBase64String(new byte[] { 10, 11, 12 })))), "no feedback token stored");
        }
    }
}
