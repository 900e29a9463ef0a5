// Stands in for Google's retired ClientLogin sign-in service (POST /accounts/ClientLogin), served on 127.0.0.1.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace GoogleClientLogin
{
    /// <summary>
    /// Answers ClientLogin form posts for the one account it is started with: 200 with SID, LSID and
    /// Auth lines when Email and Passwd match, otherwise 403 with "Error=BadAuthentication".
    /// Every Auth token is freshly drawn at random.
    /// </summary>
    public class ClientLoginServer
    {
        public const string Path = "/accounts/ClientLogin";
        private readonly HttpListener listener = new HttpListener();
        private readonly string email;
        private readonly string password;

        /// <summary>The Auth token of the last successful sign-in, or null.</summary>
        public string LastAuth { get; private set; }

        public ClientLoginServer(int port, string email, string password)
        {
            this.email = email;
            this.password = password;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
            int status;
            string reply;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != Path)
            {
                status = 404;
                reply = "Error=Unknown\n";
            }
            else
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                if (form["Email"] == email && form["Passwd"] == password)
                {
                    LastAuth = NewToken();
                    status = 200;
                    reply = "SID=" + NewToken() + "\nLSID=" + NewToken() + "\nAuth=" + LastAuth + "\n";
                }
                else
                {
                    status = 403;
                    reply = "Error=BadAuthentication\n";
                }
                Console.WriteLine("ClientLogin " + form["Email"] + " service=" + form["service"] + " -> " + status);
            }
            byte[] data = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static string NewToken()
        {
            byte[] bytes = new byte[48];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }
    }

    internal static class Program
    {
        /// <summary>Arguments: email password [port]; the port defaults to 18058.</summary>
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: GoogleClientLogin.exe email password [port]");
                return 1;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 18058;
            new ClientLoginServer(port, args[0], args[1]).Start();
            Console.WriteLine("ClientLogin stand-in on http://127.0.0.1:" + port + ClientLoginServer.Path);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
