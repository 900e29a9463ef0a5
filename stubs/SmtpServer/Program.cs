// Stands in for the mail server the error notices go to: a plain SMTP server on 127.0.0.1 that stores each message as a .eml file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    /// <summary>
    /// Accepts any sender and recipient without authentication and stores each message's data,
    /// headed by its envelope (X-Envelope-From/To lines), as &lt;time&gt;-&lt;n&gt;.eml in the folder.
    /// </summary>
    public class MailServer
    {
        public const int DefaultPort = 25;
        public static readonly string DefaultFolder = Path.Combine(Path.GetTempPath(), "SmtpServer");

        private readonly TcpListener listener;
        private int count;

        public MailServer(int port, string folder)
        {
            Folder = folder;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public string Folder { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(Folder);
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
                return; // stopped
            }
            ThreadPool.QueueUserWorkItem(delegate { Serve(client); });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                StringBuilder envelope = new StringBuilder();
                writer.WriteLine("220 localhost SMTP stand-in");
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    if (verb == "EHLO" || verb == "HELO")
                        writer.WriteLine("250 localhost");
                    else if (verb == "MAIL")
                        envelope.Length = 0;
                    if (verb == "MAIL" || verb == "RCPT")
                    {
                        envelope.Append(verb == "MAIL" ? "X-Envelope-From: " : "X-Envelope-To: ").Append(line.Substring(line.IndexOf(':') + 1).Trim()).Append("\r\n");
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder(envelope.ToString());
                        for (string l = reader.ReadLine(); l != null && l != "."; l = reader.ReadLine())
                            data.Append(l.StartsWith("..") ? l.Substring(1) : l).Append("\r\n");
                        string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref count) + ".eml";
                        File.WriteAllText(Path.Combine(Folder, name), data.ToString());
                        writer.WriteLine("250 OK stored");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    else if (verb != "EHLO" && verb != "HELO")
                    {
                        writer.WriteLine("250 OK");
                    }
                }
            }
        }

        /// <summary>SmtpServer.exe [port] [folder]; runs until stopped.</summary>
        public static void Main(string[] args)
        {
            MailServer server = new MailServer(args.Length > 0 ? int.Parse(args[0]) : DefaultPort, args.Length > 1 ? args[1] : DefaultFolder);
            server.Start();
            Console.WriteLine("SMTP stand-in on 127.0.0.1:" + (args.Length > 0 ? args[0] : DefaultPort.ToString()) + ", mail in " + server.Folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
