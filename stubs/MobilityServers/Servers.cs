// Stand-ins for the outside servers the mobility service talks to, each an HTTP listener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace MobilityServers
{
    /// <summary>
    /// A plain HTTP listener on 127.0.0.1 that hands each request to Handle, one at a time.
    /// </summary>
    public abstract class Server
    {
        private readonly HttpListener listener = new HttpListener();

        protected Server(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                lock (this)
                    Handle(context.Request, body, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, "text/plain", e.Message);
            }
        }

        protected abstract void Handle(HttpListenerRequest request, string body, HttpListenerResponse response);

        protected static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        /// <summary>The user and password of a basic Authorization header, or nulls.</summary>
        protected static void BasicCredentials(HttpListenerRequest request, out string user, out string password)
        {
            user = password = null;
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return;
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            int colon = pair.IndexOf(':');
            if (colon < 0)
                return;
            user = pair.Substring(0, colon);
            password = pair.Substring(colon + 1);
        }

        protected static void Challenge(HttpListenerResponse response, string realm)
        {
            response.AddHeader("WWW-Authenticate", "Basic realm=\"" + realm + "\"");
            Reply(response, 401, "text/plain", "Unauthorized");
        }
    }

    /// <summary>
    /// The remote PowerShell endpoint of an Exchange 2010 client access server (/powershell): a
    /// shell is created, and pipelines run (ExchangeOrganization.cs), for the one account it is
    /// started with (DOMAIN\user, case-insensitive, and its password); any other credential gets
    /// 401. Devices sync through /Microsoft-Server-ActiveSync.
    /// </summary>
    public partial class ExchangePowerShellServer : Server
    {
        private readonly string user;
        private readonly string password;

        public ExchangePowerShellServer(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
        }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            string givenUser, givenPassword;
            BasicCredentials(request, out givenUser, out givenPassword);
            if (request.Url.AbsolutePath.TrimEnd('/') == "/Microsoft-Server-ActiveSync")
                SyncDevice(request, response);
            else if (request.Url.AbsolutePath.TrimEnd('/') != "/powershell")
                Reply(response, 404, "text/plain", "Not found");
            else if (!string.Equals(givenUser, user, StringComparison.OrdinalIgnoreCase) || givenPassword != password)
                Challenge(response, "powershell");
            else if (XDocument.Parse(body).Root.Name.LocalName == "Pipeline")
                Reply(response, 200, "application/soap+xml;charset=UTF-8", RunPipeline(XDocument.Parse(body).Root).ToString(SaveOptions.DisableFormatting));
            else
                Reply(response, 200, "application/soap+xml;charset=UTF-8", "<Shell ShellId=\"" + Guid.NewGuid().ToString().ToUpperInvariant() + "\"/>");
        }
    }

    /// <summary>
    /// The BlackBerry administration web service: the utility endpoint (/baaws/core/wsutil) lists
    /// two authenticators (1, the service's own; 2, Active Directory) and encodes a user name for
    /// one of them; the core endpoint (/baaws/core/ws) answers test only to basic authorization
    /// with the encoded name of the one account it is started with ([DOMAIN\]user) and its password,
    /// and to the user, device and wipe calls of BlackBerryUsers.cs; handhelds activate through
    /// /activation. Calls are read by element name; replies carry unqualified elements, as Mono's
    /// client reads them.
    /// </summary>
    public partial class BlackBerryAdminServer : Server
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly string encodedUser;
        private readonly string password;

        public BlackBerryAdminServer(int port, string user, string password) : base(port)
        {
            string[] parts = user.Split('\\');
            encodedUser = parts.Length == 2 ? Encode(parts[1], parts[0], "2") : Encode(user, null, "1");
            this.password = password;
        }

        /// <summary>The encoded form of a user name for an authenticator.</summary>
        public static string Encode(string userName, string domain, string authenticator)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticator + ":" + (domain ?? "") + "\\" + userName));
        }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/activation")
            {
                Activate(request, response);
                return;
            }
            XElement call = request.HttpMethod == "POST" ? XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First() : null;
            if (path == "/baaws/core/wsutil" && call != null)
            {
                if (call.Name.LocalName == "findAuthenticators")
                    Answer(response, new XElement("findAuthenticatorsResponse",
                        Authenticator(1, "BlackBerry Administration Service", "BAA"),
                        Authenticator(2, "Active Directory", "AD")));
                else if (call.Name.LocalName == "encodeUsername")
                    Answer(response, new XElement("encodeUsernameResponse", new XElement("returnValue",
                        Encode((string)call.Element("username"), (string)call.Element("domain"), (string)call.Element("identifier")))));
                else
                    Reply(response, 500, "text/plain", "Unknown operation " + call.Name.LocalName);
            }
            else if (path == "/baaws/core/ws")
            {
                string givenUser, givenPassword;
                BasicCredentials(request, out givenUser, out givenPassword);
                if (givenUser != encodedUser || givenPassword != password)
                    Challenge(response, "baaws");
                else if (call != null && call.Name.LocalName == "test")
                    Answer(response, new XElement("testResponse"));
                else if (call == null || !AnswerUserCall(call, response))
                    Reply(response, 500, "text/plain", "Unknown operation");
            }
            else
            {
                Reply(response, 404, "text/plain", "Not found");
            }
        }

        private static XElement Authenticator(int id, string name, string type)
        {
            return new XElement("returnValue", new XElement("id", id), new XElement("name", name),
                new XElement("authenticatorType", new XElement("enum", type)));
        }

        private static void Answer(HttpListenerResponse response, XElement result)
        {
            Reply(response, 200, "text/xml; charset=utf-8", new XElement(Soap + "Envelope", new XElement(Soap + "Body", result)).ToString(SaveOptions.DisableFormatting));
        }
    }
}
