// Stands in for the core server's inventory collector reached through the local proxy port 127.0.0.1:9592: stores each posted scan, and passes tunnels (CONNECT) to the core's other services on to this machine, which stands as the core.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InventoryCollector
{
    /// <summary>
    /// Listens on 127.0.0.1. A POST to /incomingdata/postcgi.exe stores its body unchanged as one
    /// scan file (&lt;time&gt;-&lt;n&gt;.scn) in the folder and answers 200. A CONNECT host:port (an
    /// https request through the proxy, such as the core's WindowsAuthSvc sign-in) is tunnelled to
    /// port on 127.0.0.1, as this machine stands as the core; 502 when nothing listens there. Each
    /// request line is appended to requests.log in the folder. Other requests answer 404.
    /// </summary>
    public class Collector
    {
        public const int DefaultPort = 9592;
        public static readonly string DefaultFolder = Path.Combine(Path.GetTempPath(), "InventoryCollector");

        private readonly TcpListener listener;
        private int count;

        public Collector(int port, string folder)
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
            {
                string requestLine = ReadLine(stream);
                if (string.IsNullOrEmpty(requestLine))
                    return;
                Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                string[] parts = requestLine.Split(' ');
                string answer;
                lock (this)
                    File.AppendAllText(Path.Combine(Folder, "requests.log"), requestLine + Environment.NewLine);

                if (parts[0] == "CONNECT")
                {
                    TcpClient core = new TcpClient();
                    try
                    {
                        core.Connect(IPAddress.Loopback, int.Parse(parts[1].Substring(parts[1].LastIndexOf(':') + 1)));
                    }
                    catch (SocketException)
                    {
                        core.Close();
                        Write(stream, "HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        return;
                    }
                    using (core)
                    using (NetworkStream coreStream = core.GetStream())
                    {
                        Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        ThreadPool.QueueUserWorkItem(delegate { Relay(coreStream, stream); });
                        Relay(stream, coreStream);
                    }
                    return;
                }
                else if (parts[0] == "POST" && parts.Length > 1 && parts[1].StartsWith("/incomingdata/postcgi.exe", StringComparison.OrdinalIgnoreCase))
                {
                    string expect;
                    if (headers.TryGetValue("Expect", out expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    string length;
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                    for (int read = 0, n; read < body.Length; read += n)
                        if ((n = stream.Read(body, read, body.Length - read)) == 0)
                            return;
                    string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref count) + ".scn";
                    File.WriteAllBytes(Path.Combine(Folder, name), body);
                    answer = "200 OK";
                }
                else
                {
                    answer = "404 Not Found";
                }
                Write(stream, "HTTP/1.1 " + answer + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            }
        }

        /// <summary>Copies from one side of a tunnel to the other until either closes.</summary>
        private static void Relay(Stream from, Stream to)
        {
            byte[] buffer = new byte[8192];
            try
            {
                for (int n; (n = from.Read(buffer, 0, buffer.Length)) > 0; )
                    to.Write(buffer, 0, n);
                to.Close();
            }
            catch (Exception)
            {
                // the other side closed
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
                if (b != '\r')
                    line.Append((char)b);
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>InventoryCollector.exe [port] [folder]; runs until stopped.</summary>
        public static void Main(string[] args)
        {
            Collector collector = new Collector(args.Length > 0 ? int.Parse(args[0]) : DefaultPort, args.Length > 1 ? args[1] : DefaultFolder);
            collector.Start();
            Console.WriteLine("inventory collector on 127.0.0.1:" + (args.Length > 0 ? args[0] : DefaultPort.ToString()) + ", scans in " + collector.Folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
