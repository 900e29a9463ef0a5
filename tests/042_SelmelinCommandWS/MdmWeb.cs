using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Tests.SelmelinCommandWS
{
    /// <summary>
    /// SOAP 1.1 calls to the MDM web services on the suite's web host (web/start-web.sh, started
    /// when nothing answers yet), and reads of the MSMQ queues they feed (mq/start-queue.sh).
    /// </summary>
    public static class MdmWeb
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SUITE_WEB_URL") ?? "http://127.0.0.1:18080";
        static bool started;

        /// <summary>Posts one operation; returns the first element of the SOAP body (a response or a fault).</summary>
        public static XElement Call(string path, string ns, string op, string args)
        {
            EnsureHost(path);
            string envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + op + " xmlns=\"" + ns + "\">"
                + args + "</" + op + "></s:Body></s:Envelope>";
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + ns.TrimEnd('/') + "/" + op + "\"";
            byte[] data = Encoding.UTF8.GetBytes(envelope);
            using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return XDocument.Parse(reader.ReadToEnd()).Descendants(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/")).Single().Elements().First();
        }

        /// <summary>The text of the operation's result element (null for xsi:nil or none).</summary>
        public static string Result(XElement response, string op)
        {
            XElement r = response.Elements().FirstOrDefault(e => e.Name.LocalName == op + "Result");
            return r == null || r.Attributes().Any(a => a.Name.LocalName == "nil" && a.Value == "true") ? null : r.Value;
        }

        public static void EnsureHost(string path)
        {
            if (started) return;
            started = true;
            try { using (new WebClient().OpenRead(BaseUrl + path)) return; } catch (WebException) { }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "web", "start-web.sh"))) dir = Path.GetDirectoryName(dir);
            if (dir == null) return;
            foreach (string script in new[] { "db/start-database.sh", "mq/start-queue.sh", "web/start-web.sh" })
                using (Process p = Process.Start(new ProcessStartInfo("bash", script) { WorkingDirectory = dir, UseShellExecute = false }))
                    p.WaitForExit();
        }

        /// <summary>Takes every waiting message off the queue.</summary>
        public static void Drain(string queuePath)
        {
            using (var queue = new MessageQueue(queuePath, QueueAccessMode.SendAndReceive))
                while (true)
                {
                    try { queue.Receive(TimeSpan.FromMilliseconds(500)).Dispose(); }
                    catch (MessageQueueException) { return; }
                }
        }

        /// <summary>The next message's body, read as one of the given types, or null after the timeout.</summary>
        public static Message Receive(string queuePath, params Type[] types)
        {
            using (var queue = new MessageQueue(queuePath, QueueAccessMode.SendAndReceive))
            {
                queue.Formatter = new XmlMessageFormatter(types);
                try { return queue.Receive(TimeSpan.FromSeconds(10)); }
                catch (MessageQueueException) { return null; }
            }
        }
    }
}
