using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Mobile.Public;

namespace Tests.MobileWcfServicePart
{
    /// <summary>
    /// The mobility services on the suite's web host, reached over its HTTPS front through 092's
    /// client (MobileWSProxy, registry ServerURL), or with Post for the operations that take an
    /// object (Mono's REST client can only send parameters it can write into the query string) or
    /// that want the caller's account (signed in with NTLM, as 005 and 019 sign in).
    /// Runs mobility/start-mobility.sh and web/start-web.sh when nothing answers yet or the run's
    /// server certificate is missing from Mono's machine store.
    /// </summary>
    public static class MobilityHost
    {
        public const string Https = "https://localhost";
        static bool started;

        public static IMobileWebService Client()
        {
            EnsureRunning();
            return MobileWSProxy.GetMobileWebClientFromLocalRegistry();
        }

        public static void EnsureRunning()
        {
            if (started) return;
            started = true;
            if (ServerCertificateTrusted()
                && Answers(Https + "/CyviVia/Mobility/MobileWebService.svc/GetBlockType")
                && Listens(18446) && Listens(18545)
                && File.Exists(Path.Combine(Root, "web", "run", "mobility-tls.conf"))
                && Answers("http://127.0.0.1:18080/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/DeviceHasEnrolledIdn?ComputerIdn=0"))
                return;
            Run("mobility/start-mobility.sh");
            Run("web/start-web.sh");
        }

        static bool Listens(int port)
        {
            try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) return true; }
            catch (System.Net.Sockets.SocketException) { return false; }
        }

        static bool ServerCertificateTrusted()
        {
            var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            try { return store.Certificates.Cast<X509Certificate2>().Any(c => c.Issuer == "CN=Mobility Test CA"); }
            finally { store.Close(); }
        }

        /// <summary>The web host's run folder (SUITE_WEB_RUN, else web/run).</summary>
        public static string WebRun
        {
            get { return Environment.GetEnvironmentVariable("SUITE_WEB_RUN") ?? Path.Combine(Root, "web", "run"); }
        }

        /// <summary>An account of the directory of ldap/start-directory.sh.</summary>
        public static NetworkCredential Account(string user, string password = "Passw0rd")
        {
            return new NetworkCredential(user, password, "SUITE");
        }

        /// <summary>The HTTP status of a refused call.</summary>
        public static HttpStatusCode Refusal(Action call)
        {
            try { call(); }
            catch (WebException e) when (e.Response != null) { return ((HttpWebResponse)e.Response).StatusCode; }
            return HttpStatusCode.OK;
        }

        public static string Root
        {
            get
            {
                return FindRoot(Path.GetDirectoryName(typeof(MobilityHost).Assembly.Location)) ?? FindRoot(SourceFile());
            }
        }

        static string FindRoot(string dir)
        {
            while (dir != null && !File.Exists(Path.Combine(dir, "mobility", "start-mobility.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>This file's path when it was compiled: the tree, for tests built outside it.</summary>
        static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = "")
        {
            return path;
        }

        static void Run(string script)
        {
            using (Process p = Process.Start(new ProcessStartInfo("bash", script) { WorkingDirectory = Root, UseShellExecute = false }))
                p.WaitForExit();
        }

        static bool Answers(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.ServerCertificateValidationCallback = (s, c, ch, e) => true;
                using (request.GetResponse()) return true;
            }
            catch (WebException) { return false; }
        }

        /// <summary>
        /// Calls a POST operation of the mobile web service the way Mono's service reads it: the
        /// simple parameters in the query ("Op?name=value"), the one object parameter in the wrapped
        /// JSON body; returns the wrapped result.
        /// </summary>
        public static T Post<T>(string operationAndQuery, string bodyName, object body, NetworkCredential caller = null)
        {
            var json = new MemoryStream();
            if (body != null)
                new DataContractJsonSerializer(BodyType(body)).WriteObject(json, body);
            // An operation without an object parameter gets an empty JSON object.
            byte[] reply = PostRaw(operationAndQuery, body == null ? "{}" : "{\"" + bodyName + "\":" + Encoding.UTF8.GetString(json.ToArray()) + "}", caller);
            return Member<T>(reply, operationAndQuery.Split('?')[0] + "Result");
        }

        /// <summary>A member of a wrapped JSON reply (the default value when it has none).</summary>
        public static T Member<T>(byte[] reply, string name)
        {
            XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(reply, XmlDictionaryReaderQuotas.Max);
            reader.ReadStartElement("root");
            while (reader.NodeType == XmlNodeType.Element && reader.LocalName != name)
                reader.Skip();
            if (reader.NodeType != XmlNodeType.Element)
                return default(T);
            return (T)new DataContractJsonSerializer(typeof(T), name).ReadObject(reader);
        }

        /// <summary>Posts a JSON body as it is, signed in as the caller when one is given; returns the reply's bytes.</summary>
        public static byte[] PostRaw(string operationAndQuery, string json, NetworkCredential caller = null)
        {
            return Client(caller).UploadData(Https + "/CyviVia/Mobility/MobileWebService.svc/" + operationAndQuery, Encoding.UTF8.GetBytes(json));
        }

        /// <summary>The reply's bytes of a GET operation, signed in as the caller when one is given.</summary>
        public static byte[] GetRaw(string operationAndQuery, NetworkCredential caller = null)
        {
            return Client(caller).DownloadData(Https + "/CyviVia/Mobility/MobileWebService.svc/" + operationAndQuery);
        }

        static WebClient Client(NetworkCredential caller)
        {
            EnsureRunning();
            var client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            if (caller != null)
            {
                var credentials = new CredentialCache();
                credentials.Add(new Uri(Https), "NTLM", caller);
                client.Credentials = credentials;
            }
            return client;
        }

        static Type BodyType(object body)
        {
            return body is Mobile.Public.Configurations.DeviceConfig ? typeof(Mobile.Public.Configurations.DeviceConfig) : body.GetType();
        }

        /// <summary>The body of a GET, or null when the server refuses it.</summary>
        public static string Get(string url)
        {
            try { return new WebClient().DownloadString(url); }
            catch (WebException) { return null; }
        }
    }
}
