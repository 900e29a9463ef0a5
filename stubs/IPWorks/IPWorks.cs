// Stand-in for nsoftware IPWorks: the Http and Ftp members patchbiz calls, done with System.Net.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace nsoftware.IPWorks
{
    public class IPWorksException : Exception
    {
        public IPWorksException(string message, Exception inner) : base(message, inner) { }
    }

    public class Http : IDisposable
    {
        public string ProxyServer, ProxyUser, ProxyPassword, OtherHeaders, LocalFile;
        public int ProxyPort;

        public Http(string runtimeLicense) { }

        /// <summary>Fetches the URL into LocalFile, through the proxy when one is set.</summary>
        public void Get(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(ProxyServer) && !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    GetThroughProxy(url);
                    return;
                }
                using (WebClient wc = new WebClient())
                {
                    if (!string.IsNullOrEmpty(ProxyServer))
                    {
                        WebProxy proxy = new WebProxy(ProxyServer, ProxyPort);
                        if (!string.IsNullOrEmpty(ProxyUser))
                            proxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword);
                        wc.Proxy = proxy;
                    }
                    wc.DownloadFile(url, LocalFile);
                }
            }
            catch (WebException e) { throw new IPWorksException(e.Message, e); }
        }

        /// <summary>
        /// An ftp:// (or other non-HTTP) URL asked of the HTTP proxy, which fetches it: Mono's FTP
        /// request ignores a WebProxy and would go to the server itself.
        /// </summary>
        void GetThroughProxy(string url)
        {
            try
            {
                using (TcpClient client = new TcpClient(ProxyServer, ProxyPort))
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder request = new StringBuilder("GET " + url + " HTTP/1.0\r\nHost: " + new Uri(url).Authority + "\r\n");
                    if (!string.IsNullOrEmpty(ProxyUser))
                        request.Append("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxyUser + ":" + ProxyPassword)) + "\r\n");
                    if (!string.IsNullOrEmpty(OtherHeaders))
                        request.Append(OtherHeaders.TrimEnd('\r', '\n') + "\r\n");
                    byte[] head = Encoding.ASCII.GetBytes(request.Append("\r\n").ToString());
                    stream.Write(head, 0, head.Length);
                    string status = ReadLine(stream);
                    while (ReadLine(stream).Length > 0) { }
                    string[] parts = status.Split(' ');
                    if (parts.Length < 2 || !parts[1].StartsWith("2"))
                        throw new IPWorksException(status, null);
                    using (FileStream local = File.Create(LocalFile))
                        stream.CopyTo(local);
                }
            }
            catch (SocketException e) { throw new IPWorksException(e.Message, e); }
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
                if (b != '\r')
                    line.Append((char)b);
            return line.ToString();
        }

        public void Dispose() { }
    }

    public enum FtpTransferModes { tmDefault, tmASCII, tmBinary }
    public enum FtpFirewallTypes { fwNone, fwTunnel, fwSOCKS4, fwSOCKS5 }

    public class FtpDirListEventArgs : EventArgs
    {
        public string DirEntry, FileName;
        public long FileSize;
    }

    public class FtpTransferEventArgs : EventArgs
    {
        public long BytesTransferred;
        public byte[] TextB;
    }

    public class Ftp : IDisposable
    {
        public delegate void OnDirListHandler(object sender, FtpDirListEventArgs e);
        public delegate void OnTransferHandler(object sender, FtpTransferEventArgs e);
        public event OnDirListHandler OnDirList;
        public event OnTransferHandler OnTransfer;

        public bool Passive;
        public string User, Password, RemoteHost, RemotePath, RemoteFile, LocalFile;
        public FtpTransferModes TransferMode;
        public FtpFirewallTypes FirewallType;
        public string FirewallHost, FirewallUser, FirewallPassword;
        public int FirewallPort;

        public Ftp(string runtimeLicense) { }

        string Url { get { return "ftp://" + RemoteHost + "/" + (RemotePath ?? "").Trim('/') + "/" + RemoteFile; } }

        FtpWebRequest Request(string method)
        {
            FtpWebRequest r = (FtpWebRequest)WebRequest.Create(Url);
            r.Method = method;
            r.UsePassive = Passive;
            r.UseBinary = TransferMode != FtpTransferModes.tmASCII;
            r.Credentials = new NetworkCredential(User, Password);
            return r;
        }

        public void Logon() { }
        public void Logoff() { }

        /// <summary>
        /// Lists RemoteFile in RemotePath (LIST, in ls -l form) and reports each entry with its name
        /// and size through OnDirList.
        /// </summary>
        public void ListDirectoryLong()
        {
            try
            {
                using (WebResponse resp = Request(WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
                using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                {
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        long size;
                        if (fields.Length >= 9 && long.TryParse(fields[4], out size) && OnDirList != null)
                            OnDirList(this, new FtpDirListEventArgs { DirEntry = line, FileName = fields[fields.Length - 1], FileSize = size });
                    }
                }
            }
            catch (WebException e) { throw new IPWorksException(e.Message, e); }
        }

        /// <summary>Downloads RemoteFile, handing each block to OnTransfer (or into LocalFile when set).</summary>
        public void Download()
        {
            try
            {
                using (WebResponse resp = Request(WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream s = resp.GetResponseStream())
                using (Stream local = string.IsNullOrEmpty(LocalFile) ? null : File.Create(LocalFile))
                {
                    byte[] buf = new byte[65536];
                    long total = 0;
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        total += n;
                        byte[] block = new byte[n];
                        Array.Copy(buf, block, n);
                        if (local != null) local.Write(block, 0, n);
                        if (OnTransfer != null) OnTransfer(this, new FtpTransferEventArgs { BytesTransferred = total, TextB = block });
                    }
                }
            }
            catch (WebException e) { throw new IPWorksException(e.Message, e); }
        }

        public void Dispose() { }
    }
}
