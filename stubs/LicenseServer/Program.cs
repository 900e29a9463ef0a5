// Stands in for the AMP licence server (registry, authenticate and LicensingService SOAP endpoints) that the licensing proxy calls; it grants nothing.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    /// <summary>
    /// Serves the proxy's base URL on 127.0.0.1 (https with a self-signed certificate made at start, or http).
    /// registry/isAMPReady answers true: the server is up. authenticate and authenticateCert answer an
    /// authentication fault, so no session is ever issued, and every LicensingService call answers the fault
    /// for a request without a valid session. Other paths answer 404.
    /// </summary>
    public class LicenseServer
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>baseUrl is the proxy's baseAmpHostURL; port 0 takes a free port.</summary>
        public LicenseServer(string baseUrl)
        {
            Uri uri = new Uri(baseUrl);
            listener = new TcpListener(IPAddress.Loopback, uri.Port);
            if (uri.Scheme == Uri.UriSchemeHttps)
                certificate = MakeCertificate(uri.Host);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginAcceptTcpClient(OnAccept, null);
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void OnAccept(IAsyncResult ar)
        {
            TcpClient client;
            try
            {
                client = listener.EndAcceptTcpClient(ar);
                listener.BeginAcceptTcpClient(OnAccept, null);
            }
            catch (Exception)
            {
                return; // the listener was stopped
            }
            ThreadPool.QueueUserWorkItem(delegate { Serve(client); });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(certificate);
                        stream = ssl;
                    }
                    string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    int length = 0;
                    foreach (string line in head)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                        else if (line.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase))
                            Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length; )
                        read += stream.Read(body, read, length - read);
                    string path = head[0].Split(' ')[1];
                    int status;
                    string reply = Answer(path, Encoding.UTF8.GetString(body), out status);
                    Console.WriteLine(path + " -> " + status);
                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    Write(stream, "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Internal Server Error") +
                        "\r\nContent-Type: text/xml;charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("request failed: " + ex.Message);
                }
            }
        }

        /// <summary>The SOAP answer for one request: the status and the envelope.</summary>
        public static string Answer(string path, string request, out int status)
        {
            status = 500;
            if (path.EndsWith("/registry/"))
            {
                status = 200;
                return Envelope("<isAMPReadyResponse xmlns=\"http://amp.dranenex.com/serviceregistry\"><out>true</out></isAMPReadyResponse>");
            }
            if (path.EndsWith("/authenticate/"))
                return Fault("Authentication failed: the user, password or certificate is not authorized", "errcod.authn.not.authorized");
            if (path.EndsWith("/LicensingService/"))
                return request.Contains("Identifier>")
                    ? Fault("The session has expired or is unknown", "errcode.licensing.no.session")
                    : Fault("SOAP headers were not found in SOAP request", "errcode.licensing.no.session");
            status = 404;
            return Fault("No service at " + path, "errcode.not.found");
        }

        private static string Envelope(string body)
        {
            return "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        private static string Fault(string faultString, string errorCode)
        {
            return Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + faultString + "</faultstring><detail><LicensingFault>" +
                "<errorCode>" + errorCode + "</errorCode><shortError>" + faultString + "</shortError><longError>" + faultString +
                "</longError></LicensingFault></detail></soap:Fault>");
        }

        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            return head.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>A self-signed certificate for host, made with openssl in a temp folder.</summary>
        private static X509Certificate2 MakeCertificate(string host)
        {
            string dir = Path.Combine(Path.GetTempPath(), "LicenseServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                RunOpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj /CN=" + host);
                RunOpenSsl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:stand-in -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                return new X509Certificate2(Path.Combine(dir, "cert.pfx"), "stand-in");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void RunOpenSsl(string dir, string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo("openssl", arguments);
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + ": " + error);
            }
        }
    }

    internal static class Program
    {
        /// <summary>Argument: the proxy's base URL (baseAmpHostURL); defaults to the proxy's own default.</summary>
        private static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "https://localhost:8092/";
            new LicenseServer(url).Start();
            Console.WriteLine("Licence-server stand-in for " + url + " on 127.0.0.1 (refuses every licence, activation and sign-in)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
