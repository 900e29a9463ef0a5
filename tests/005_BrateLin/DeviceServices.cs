using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VistaDB.Provider;

namespace Tests.BrateLin
{
    /// <summary>
    /// What the device enrolment and inventory tests (005, 019, 026, 030) share: the web host
    /// (web/start-web.sh) and the device services (devices/start-devices.sh: queue server, device
    /// database, collector and mail stand-ins), started when they do not answer; plain HTTP; the
    /// device database; the inbound queue; the scans, mails and event log entries they leave.
    /// </summary>
    public static class DeviceServices
    {
        public static readonly string Web = Environment.GetEnvironmentVariable("SUITE_WEB_URL") ?? "http://127.0.0.1:18080";
        public const string DatabaseFile = "/var/lib/cyvivia/Athena.vdb4";
        public const string InboundQueue = @".\Private$\CyviVia";
        public const string EventLogFolder = "/var/lib/mono/eventlog";
        static bool started;

        public static void Ensure()
        {
            if (started) return;
            started = true;
            if (!File.Exists(DatabaseFile) || !Answers(9592) || !Answers(25) || !Answers(5672))
                Run("devices/start-devices.sh");
            HttpStatusCode status;
            try { Get("/SelraRia/RegisterDevice.aspx", out status); }
            catch (WebException) { status = 0; }
            if (status != HttpStatusCode.OK)
                Run("web/start-web.sh");
        }

        public static string Get(string path, out HttpStatusCode status)
        {
            return Send("GET", path, null, null, null, out status);
        }

        public static string Post(string path, string contentType, byte[] body, out HttpStatusCode status, WebHeaderCollection headers = null)
        {
            return Send("POST", path, contentType, body, headers, out status);
        }

        static string Send(string method, string path, string contentType, byte[] body, WebHeaderCollection headers, out HttpStatusCode status)
        {
            var request = (HttpWebRequest)WebRequest.Create(Web + path);
            request.Method = method;
            if (headers != null) request.Headers.Add(headers);
            if (body != null)
            {
                request.ContentType = contentType;
                using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        /// <summary>The text columns of the rows a query on the device database returns (@DeviceID is given).</summary>
        public static List<string[]> Query(string sql, string deviceId, int columns)
        {
            var rows = new List<string[]>();
            using (var c = new VistaDBConnection("Data Source=" + DatabaseFile))
            {
                c.Open();
                var cmd = new VistaDBCommand { Connection = c, CommandText = sql };
                cmd.Parameters.AddWithValue("@DeviceID", deviceId);
                using (VistaDBDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(Enumerable.Range(0, columns).Select(i => r.IsDBNull(i) ? null : r.GetString(i)).ToArray());
            }
            return rows;
        }

        /// <summary>Takes messages off a queue until one whose label holds labelPart (others are dropped); null if none comes.</summary>
        public static Message Receive(string queue, string labelPart)
        {
            using (var q = new MessageQueue(queue, QueueAccessMode.SendAndReceive))
            {
                q.MessageReadPropertyFilter.AppSpecific = true;
                q.MessageReadPropertyFilter.Priority = true;
                for (int i = 0; i < 100; i++)
                {
                    Message m;
                    try { m = q.Receive(TimeSpan.FromSeconds(5)); }
                    catch (MessageQueueException) { return null; }
                    if (m.Label.Contains(labelPart)) return m;
                }
            }
            return null;
        }

        /// <summary>The scan the collector stand-in stored for a device, waiting a while for it.</summary>
        public static string Scan(string text, DateTime since)
        {
            return WaitForFile(Path.Combine(Path.GetTempPath(), "InventoryCollector"), "*.scn", text, since);
        }

        /// <summary>The mail the SMTP stand-in stored that holds text (quoted-printable line breaks undone).</summary>
        public static string Mail(string text, DateTime since)
        {
            return WaitForFile(Path.Combine(Path.GetTempPath(), "SmtpServer"), "*.eml", text, since);
        }

        /// <summary>The entry of Mono's local event log that holds text.</summary>
        public static string EventEntry(string text, DateTime since)
        {
            return WaitForFile(EventLogFolder, "*.log", text, since);
        }

        static string WaitForFile(string folder, string pattern, string text, DateTime since)
        {
            for (int i = 0; i < 50; i++)
            {
                if (Directory.Exists(folder))
                    foreach (string f in Directory.GetFiles(folder, pattern, SearchOption.AllDirectories))
                        if (File.GetLastWriteTimeUtc(f) >= since.AddSeconds(-1))
                        {
                            string content = File.ReadAllText(f).Replace("=\r\n", "");
                            if (content.Contains(text)) return content;
                        }
                Thread.Sleep(200);
            }
            return null;
        }

        /// <summary>The core's side of the pages' sign-in too: the mobility server's HTTPS front (075's WindowsAuthSvc).</summary>
        public static void EnsureCore()
        {
            Ensure();
            Tests.MobileWcfServicePart.MobilityHost.EnsureRunning();
        }

        /// <summary>
        /// A page object for a call that reads the page's settings: made without its constructor,
        /// which would start System.Web here, whose own configuration (no web app's) then answers
        /// the settings in place of the application domain's.
        /// </summary>
        public static T Page<T>()
        {
            return (T)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(T));
        }

        /// <summary>
        /// Runs the call in an application domain whose settings are those of a web app's web.config
        /// (a path under the repository), as the page reads them on the web host; returns the result
        /// it leaves in the domain's data "result".
        /// </summary>
        public static object WithSettingsOf(string webConfig, CrossAppDomainDelegate call)
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(Tests.MobileWcfServicePart.MobilityHost.Root, webConfig) };
            AppDomain domain = AppDomain.CreateDomain(webConfig, null, setup);
            try
            {
                domain.DoCallBack(call);
                return domain.GetData("result");
            }
            finally { AppDomain.Unload(domain); }
        }

        static bool Answers(int port)
        {
            try { using (var c = new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        static void Run(string script)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, script))) dir = Path.GetDirectoryName(dir);
            if (dir == null) return;
            using (Process p = Process.Start(new ProcessStartInfo("bash", script) { WorkingDirectory = dir, UseShellExecute = false }))
                p.WaitForExit();
        }
    }
}
