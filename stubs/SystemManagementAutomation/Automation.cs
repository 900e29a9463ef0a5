// Stand-in for System.Management.Automation: PSCredential, and remote runspaces over WS-Management.
// Opening a runspace sends the credential to the connection URI (HTTP basic authorization, whatever
// mechanism is asked for) and fails unless the server accepts it.
using System.Net;
using System.Runtime.InteropServices;
using System.Security;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }

        public SecureString Password { get; private set; }

        public NetworkCredential GetNetworkCredential()
        {
            IntPtr p = Marshal.SecureStringToGlobalAllocUnicode(Password);
            try
            {
                return new NetworkCredential(UserName, Marshal.PtrToStringUni(p));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(p);
            }
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    using System.IO;
    using System.Text;

    public enum AuthenticationMechanism
    {
        Default = 0,
        Basic = 1,
        Negotiate = 2,
        NegotiateWithImplicitCredential = 3,
        Credssp = 4,
        Digest = 5,
        Kerberos = 6
    }

    public abstract class RunspaceConnectionInfo
    {
        public PSCredential Credential { get; set; }

        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            ConnectionUri = uri;
            ShellUri = shellUri;
            Credential = credential;
        }

        public Uri ConnectionUri { get; set; }

        public string ShellUri { get; set; }
    }

    public abstract class Runspace : IDisposable
    {
        public abstract RunspaceConnectionInfo ConnectionInfo { get; }

        public abstract void Open();

        public abstract void Close();

        public void Dispose()
        {
            Close();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConnectionInfo connectionInfo)
        {
            return new RemoteRunspace((WSManConnectionInfo)connectionInfo);
        }
    }

    internal sealed class RemoteRunspace : Runspace
    {
        private readonly WSManConnectionInfo _info;

        public RemoteRunspace(WSManConnectionInfo info)
        {
            _info = info;
        }

        public override RunspaceConnectionInfo ConnectionInfo { get { return _info; } }

        // Creates a shell on the endpoint; a refused credential or an unreachable server throws.
        public override void Open()
        {
            try
            {
                NetworkCredential credential = _info.Credential.GetNetworkCredential();
                var request = (HttpWebRequest)WebRequest.Create(_info.ConnectionUri);
                request.Method = "POST";
                request.ContentType = "application/soap+xml;charset=UTF-8";
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
                byte[] body = Encoding.UTF8.GetBytes("<Shell ResourceUri=\"" + SecurityElement.Escape(_info.ShellUri) + "\"/>");
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
                using (request.GetResponse())
                {
                }
            }
            catch (WebException e)
            {
                throw new InvalidOperationException("Connecting to remote server " + _info.ConnectionUri.Host + " failed: " + e.Message, e);
            }
        }

        public override void Close()
        {
        }
    }
}
