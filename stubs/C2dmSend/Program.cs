// Stands in for Google's retired C2DM send service (POST /c2dm/send), served on 127.0.0.1.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace C2dmSend
{
    /// <summary>
    /// Takes C2DM form posts (registration_id, collapse_key, data.*) with a "GoogleLogin auth=..."
    /// header and appends each accepted push to a record file as one line: registration id, collapse
    /// key, data.data and the auth token, tab separated. No auth gives 401, no registration id gives
    /// "Error=MissingRegistration", else "id=0:n". When started with a current token, a push signed
    /// with another token is still taken and the reply carries Update-Client-Auth with the current one.
    /// A registration id listed in the gone file (one a line, optionally followed by a space and the
    /// error, NotRegistered when none is given) is answered "Error=NotRegistered" (or the error
    /// listed, such as InvalidRegistration) and its push is not recorded.
    /// </summary>
    public class C2dmSendServer
    {
        public const string Path = "/c2dm/send";
        private readonly HttpListener listener = new HttpListener();
        private readonly string recordFile;
        private readonly string currentToken;
        private readonly string goneFile;
        private int count;

        public C2dmSendServer(int port, string recordFile, string currentToken, string goneFile = null)
        {
            this.recordFile = recordFile;
            this.currentToken = currentToken;
            this.goneFile = goneFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // the listener was closed
            }
            Answer(context);
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string reply;
            string auth = context.Request.Headers["Authorization"] ?? "";
            const string scheme = "GoogleLogin auth=";
            string token = auth.StartsWith(scheme) ? auth.Substring(scheme.Length) : "";
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != Path)
            {
                status = 404;
                reply = "Error=Unknown\n";
            }
            else if (token.Length == 0)
            {
                status = 401;
                reply = "Error=Unauthorized\n";
            }
            else
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                string gone = Gone(form["registration_id"]);
                if (string.IsNullOrEmpty(form["registration_id"]))
                {
                    reply = "Error=MissingRegistration\n";
                }
                else if (gone != null)
                {
                    reply = "Error=" + gone + "\n";
                }
                else
                {
                    lock (this)
                        File.AppendAllText(recordFile, form["registration_id"] + "\t" + form["collapse_key"] + "\t" + form["data.data"] + "\t" + token + "\n");
                    reply = "id=0:" + Interlocked.Increment(ref count) + "\n";
                }
                if (!string.IsNullOrEmpty(currentToken) && token != currentToken)
                    context.Response.AddHeader("Update-Client-Auth", currentToken);
                Console.WriteLine("C2DM push " + form["registration_id"] + " -> " + reply.Trim());
            }
            byte[] data = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>The error the gone file lists for a registration id, or null.</summary>
        private string Gone(string registrationId)
        {
            if (goneFile == null || !File.Exists(goneFile) || string.IsNullOrEmpty(registrationId))
                return null;
            foreach (string line in File.ReadAllLines(goneFile))
            {
                string[] fields = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 0 && fields[0] == registrationId)
                    return fields.Length > 1 ? fields[1] : "NotRegistered";
            }
            return null;
        }
    }

    internal static class Program
    {
        /// <summary>Arguments: record-file [port [current-token [gone-file]]]; the port defaults to 18087.</summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: C2dmSend.exe record-file [port [current-token [gone-file]]]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 18087;
            new C2dmSendServer(port, args[0], args.Length > 2 && args[2].Length > 0 ? args[2] : null, args.Length > 3 ? args[3] : null).Start();
            Console.WriteLine("C2DM send stand-in on http://127.0.0.1:" + port + C2dmSendServer.Path);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
