// Stand-in for the web server's Windows authentication (IIS with NTLM, the domain controller behind
// it): on the paths of the web app that its web.config names (WindowsAuthentication.Paths, relative to
// the app, any letter case; one ending in * names the paths it begins) a caller without credentials is answered 401 with an NTLM challenge; the
// NTLM answer is checked against the account's password in the directory (WindowsAuthentication.*
// settings: the directory, the account that may read passwords there, the domain's name), and the
// account, DOMAIN\name, becomes the request's user (HttpContext.User), as IIS hands it to the web app.
// A wrong password is answered 401 again. Credentials sent on other paths are checked the same way.
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace WindowsAuthentication
{
    public class WindowsAuthenticationModule : IHttpModule
    {
        // Challenges handed out in the last minute: the answer names none, and the requests of one
        // sign-in may come over different connections of the front server.
        private static readonly ConcurrentDictionary<string, DateTime> Challenges = new ConcurrentDictionary<string, DateTime>();

        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
        }

        public void Dispose() { }

        private static void Authenticate(HttpContext context)
        {
            string authorization = context.Request.Headers["Authorization"];
            byte[] message = authorization != null && authorization.StartsWith("NTLM ", StringComparison.OrdinalIgnoreCase)
                ? Convert.FromBase64String(authorization.Substring(5).Trim()) : null;
            if (message == null)
            {
                if (Protected(context.Request))
                    Refuse(context, null);
                return;
            }
            if (BitConverter.ToInt32(message, 8) == 1)
            {
                Refuse(context, Challenge());
                return;
            }
            string account = Check(message);
            if (account == null)
                Refuse(context, null);
            else
                context.User = new GenericPrincipal(new GenericIdentity(account, "NTLM"), new string[0]);
        }

        private static bool Protected(HttpRequest request)
        {
            string path = request.Path.Substring(request.ApplicationPath.TrimEnd('/').Length).Trim('/');
            string paths = ConfigurationManager.AppSettings["WindowsAuthentication.Paths"] ?? "";
            return paths.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim().Trim('/')).Any(p => p.EndsWith("*")
                ? path.StartsWith(p.TrimEnd('*'), StringComparison.OrdinalIgnoreCase) : string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        }

        private static void Refuse(HttpContext context, byte[] challenge)
        {
            context.Response.StatusCode = 401;
            context.Response.AddHeader("WWW-Authenticate", challenge == null ? "NTLM" : "NTLM " + Convert.ToBase64String(challenge));
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>An NTLM challenge message (Unicode, NTLM responses) with a fresh server challenge.</summary>
        private static byte[] Challenge()
        {
            byte[] nonce = new byte[8];
            RandomNumberGenerator.Create().GetBytes(nonce);
            foreach (var old in Challenges.Where(c => c.Value < DateTime.UtcNow.AddMinutes(-1)).ToList())
                Challenges.TryRemove(old.Key, out DateTime ignored);
            Challenges[Convert.ToBase64String(nonce)] = DateTime.UtcNow;
            byte[] message = new byte[40];
            Encoding.ASCII.GetBytes("NTLMSSP\0").CopyTo(message, 0);
            message[8] = 2;
            message[16] = 40;
            BitConverter.GetBytes(0x201).CopyTo(message, 20);
            nonce.CopyTo(message, 24);
            return message;
        }

        /// <summary>
        /// The account of an NTLM authenticate message whose NT response answers one of the open
        /// challenges with the password the directory holds for that account; null otherwise.
        /// </summary>
        private static string Check(byte[] message)
        {
            bool unicode = (BitConverter.ToInt32(message, 60) & 1) != 0;
            byte[] response = Field(message, 20);
            string domain = Text(message, 28, unicode), user = Text(message, 36, unicode);
            string ownDomain = ConfigurationManager.AppSettings["WindowsAuthentication.Domain"];
            if (response.Length != 24 || (domain.Length > 0 && !string.Equals(domain, ownDomain, StringComparison.OrdinalIgnoreCase)))
                return null;
            string name, password = Password(user, out name);
            if (password == null)
                return null;
            byte[] hash = HashAlgorithm.Create("MD4").ComputeHash(Encoding.Unicode.GetBytes(password));
            foreach (string challenge in Challenges.Keys)
            {
                if (Convert.ToBase64String(Respond(hash, Convert.FromBase64String(challenge))) == Convert.ToBase64String(response)
                    && Challenges.TryRemove(challenge, out DateTime issued))
                    return ownDomain + "\\" + name;
            }
            return null;
        }

        private static byte[] Field(byte[] message, int at)
        {
            byte[] value = new byte[BitConverter.ToUInt16(message, at)];
            Array.Copy(message, BitConverter.ToInt32(message, at + 4), value, 0, value.Length);
            return value;
        }

        private static string Text(byte[] message, int at, bool unicode)
        {
            return (unicode ? Encoding.Unicode : Encoding.ASCII).GetString(Field(message, at));
        }

        /// <summary>The NT response: the challenge encrypted with DES under three keys cut from the password hash.</summary>
        private static byte[] Respond(byte[] hash, byte[] challenge)
        {
            byte[] keys = new byte[21], response = new byte[24];
            hash.CopyTo(keys, 0);
            for (int i = 0; i < 3; i++)
            {
                byte[] key = new byte[8];
                for (int bit = 0; bit < 56; bit++)
                    if ((keys[i * 7 + bit / 8] & (0x80 >> (bit % 8))) != 0)
                        key[bit / 7] |= (byte)(0x80 >> (bit % 7));
                using (DES des = DES.Create())
                {
                    des.Mode = CipherMode.ECB;
                    des.Padding = PaddingMode.None;
                    using (ICryptoTransform encryptor = des.CreateEncryptor(key, new byte[8]))
                        encryptor.TransformBlock(challenge, 0, 8, response, i * 8);
                }
            }
            return response;
        }

        /// <summary>The password the directory holds for the account of that logon name, read with the settings' account.</summary>
        private static string Password(string user, out string name)
        {
            name = null;
            Uri directory = new Uri(ConfigurationManager.AppSettings["WindowsAuthentication.Directory"]);
            var reader = new NetworkCredential(ConfigurationManager.AppSettings["WindowsAuthentication.DirectoryUser"], ConfigurationManager.AppSettings["WindowsAuthentication.DirectoryPassword"]);
            using (var connection = new LdapConnection(new LdapDirectoryIdentifier(directory.Authority), reader, AuthType.Basic))
            {
                string filter = "(sAMAccountName=" + string.Concat(user.Select(c => char.IsLetterOrDigit(c) ? c.ToString() : "\\" + ((int)c).ToString("x2"))) + ")";
                var found = (SearchResponse)connection.SendRequest(new SearchRequest(Uri.UnescapeDataString(directory.AbsolutePath.TrimStart('/')), filter, SearchScope.Subtree, "sAMAccountName", "userPassword"));
                if (found.Entries.Count != 1 || found.Entries[0].Attributes["userPassword"] == null)
                    return null;
                name = (string)found.Entries[0].Attributes["sAMAccountName"].GetValues(typeof(string))[0];
                return (string)found.Entries[0].Attributes["userPassword"].GetValues(typeof(string))[0];
            }
        }
    }
}
