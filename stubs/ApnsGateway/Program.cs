// Stands in for Apple's retired push gateway and feedback service (binary protocol over TLS), served on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace ApnsGateway
{
    /// <summary>
    /// Gateway: TLS with the given server certificate, a client certificate required; reads simple
    /// notification frames (command 0, token length, token, payload length, payload) and appends each
    /// to the record file as "hex-token payload". Feedback: TLS likewise; writes one tuple (time,
    /// token length, token) for each hex token listed in the feedback file, empties it and closes.
    /// </summary>
    public class ApnsServer
    {
        private readonly X509Certificate2 certificate;
        private readonly string recordFile;
        private readonly string feedbackFile;

        public ApnsServer(X509Certificate2 certificate, string recordFile, string feedbackFile)
        {
            this.certificate = certificate;
            this.recordFile = recordFile;
            this.feedbackFile = feedbackFile;
        }

        public void Listen(int port, Action<SslStream> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Handle(client, serve)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(TcpClient client, Action<SslStream> serve)
        {
            try
            {
                using (client)
                using (SslStream ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => c != null))
                {
                    ssl.AuthenticateAsServer(certificate, true, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                    serve(ssl);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection ended: " + e.Message);
            }
        }

        public void Gateway(SslStream ssl)
        {
            while (ssl.ReadByte() == 0)
            {
                byte[] token = ReadExactly(ssl, ReadLength(ssl));
                string payload = Encoding.UTF8.GetString(ReadExactly(ssl, ReadLength(ssl)));
                string line = BitConverter.ToString(token).Replace("-", "") + " " + payload;
                lock (this)
                    File.AppendAllText(recordFile, line + "\n");
                Console.WriteLine("push " + line);
            }
        }

        public void Feedback(SslStream ssl)
        {
            string[] tokens;
            lock (this)
            {
                tokens = File.Exists(feedbackFile) ? File.ReadAllLines(feedbackFile) : new string[0];
                File.WriteAllText(feedbackFile, "");
            }
            int time = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            foreach (string hex in tokens)
            {
                if (hex.Trim().Length == 0)
                    continue;
                byte[] token = new byte[hex.Trim().Length / 2];
                for (int i = 0; i < token.Length; i++)
                    token[i] = Convert.ToByte(hex.Trim().Substring(i * 2, 2), 16);
                ssl.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(time)));
                ssl.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)token.Length)));
                ssl.Write(token);
                Console.WriteLine("feedback " + hex.Trim());
            }
            ssl.Flush();
        }

        private static int ReadLength(Stream s)
        {
            byte[] b = ReadExactly(s, 2);
            return (b[0] << 8) | b[1];
        }

        private static byte[] ReadExactly(Stream s, int n)
        {
            byte[] buffer = new byte[n];
            for (int read = 0; read < n; )
            {
                int r = s.Read(buffer, read, n - read);
                if (r <= 0)
                    throw new EndOfStreamException();
                read += r;
            }
            return buffer;
        }
    }

    internal static class Program
    {
        /// <summary>Arguments: server.pfx password record-file feedback-file [gateway-port [feedback-port]];
        /// the ports default to 18195 and 18196.</summary>
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: ApnsGateway.exe server.pfx password record-file feedback-file [gateway-port [feedback-port]]");
                return 1;
            }
            int gatewayPort = args.Length > 4 ? int.Parse(args[4]) : 18195;
            int feedbackPort = args.Length > 5 ? int.Parse(args[5]) : 18196;
            ApnsServer server = new ApnsServer(new X509Certificate2(args[0], args[1]), args[2], args[3]);
            server.Listen(gatewayPort, server.Gateway);
            server.Listen(feedbackPort, server.Feedback);
            Console.WriteLine("APNs stand-in on 127.0.0.1:" + gatewayPort + " (gateway) and :" + feedbackPort + " (feedback)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
