// Stands in for the core server's inventory collector reached through the local proxy port 127.0.0.1:9592: enters each posted scan into the core database and stores it, and passes tunnels (CONNECT) to the core's other services on to this machine, which stands as the core.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SqlServerOleDb;

namespace InventoryCollector
{
    /// <summary>
    /// Listens on 127.0.0.1. A POST to /incomingdata/postcgi.exe stores its body unchanged as one
    /// scan file (&lt;time&gt;-&lt;n&gt;.scn) in the folder, after entering it into the core database
    /// (see Enter), and answers 200. A CONNECT host:port (an
    /// https request through the proxy, such as the core's WindowsAuthSvc sign-in) is tunnelled to
    /// port on 127.0.0.1, as this machine stands as the core; 502 when nothing listens there. Each
    /// request line is appended to requests.log in the folder. Other requests answer 404.
    /// </summary>
    public class Collector
    {
        public const int DefaultPort = 9592;
        public static readonly string DefaultFolder = Path.Combine(Path.GetTempPath(), "InventoryCollector");
        /// <summary>The core database's connection settings the suite reads (db/start-database.sh writes them).</summary>
        private const string ConnectionKey = @"SOFTWARE\CyviVia\ManagementSuite\Core\Connections\Local";
        /// <summary>The device's rows besides COMPUTER, each with the prefix of its keys ("OS - Name" goes in OSTYPE).</summary>
        private static readonly string[][] Tables = { new[] { "Mobile Identification - ", "O_MOBILEIDENTITY" },
            new[] { "Mobile Device Attributes - ", "MOBILEDEVICEATTRIBUTES" }, new[] { "OS - ", "OPERATING_SYSTEM" } };
        private static readonly object DatabaseLock = new object();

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
                    try
                    {
                        Enter(Encoding.UTF8.GetString(body));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("scan not entered into the database: " + e.Message);
                    }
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

        /// <summary>
        /// Enters a scan ("name = value" lines) into the core database, as the core's inventory server
        /// does, in its plainest form: the COMPUTER row of its Device ID, found or made, takes the values
        /// of the keys named as its columns without their spaces ("Primary Owner" in PRIMARYOWNER), and
        /// the device's row in each table of Tables those of the keys of its prefix; an empty value is
        /// NULL, and a time column takes seconds since 1970 (UTC). A post without a Device ID, or without
        /// the settings, enters nothing.
        /// </summary>
        public static void Enter(string scan)
        {
            Dictionary<string, string> computer = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Dictionary<string, string>> rows = new Dictionary<string, Dictionary<string, string>>();
            foreach (string[] table in Tables)
                rows[table[1]] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in scan.TrimStart('\uFEFF').Split('\n'))
            {
                int equals = line.IndexOf(" = ");
                if (equals < 0)
                    continue;
                string key = line.Substring(0, equals) == "OS - Name" ? "OS - OSType" : line.Substring(0, equals);
                string[] table = Array.Find(Tables, t => key.StartsWith(t[0]));
                (table == null ? computer : rows[table[1]])[(table == null ? key : key.Substring(table[0].Length)).Replace(" ", "")] = line.Substring(equals + 3).TrimEnd('\r');
            }
            string deviceId, connection;
            if (!computer.TryGetValue("DeviceID", out deviceId))
                return;
            lock (Registry.LocalMachine) // in turn, as in 063's DbConnection: under Mono a key closed on one thread empties another's
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ConnectionKey))
            {
                if (settings == null)
                    return;
                connection = "Provider=SQLOLEDB;Data Source=" + settings.GetValue("Server") + ";Initial Catalog=" + settings.GetValue("Database")
                    + ";User ID=" + settings.GetValue("User") + ";Password=" + settings.GetValue("Password");
            }
            lock (DatabaseLock)
                using (OleDbConnection db = new OleDbConnection(connection))
                {
                    db.Open();
                    int computerIdn = Row(db, "COMPUTER", "DEVICEID", deviceId);
                    Update(db, "COMPUTER", computerIdn, computer);
                    foreach (string[] table in Tables)
                        if (rows[table[1]].Count > 0)
                            Update(db, table[1], Row(db, table[1], "COMPUTER_IDN", computerIdn), rows[table[1]]);
                }
        }

        /// <summary>The COMPUTER_IDN of the table's row whose column holds the value; the row is made when there is none.</summary>
        private static int Row(OleDbConnection db, string table, string column, object value)
        {
            string find = "SELECT COMPUTER_IDN FROM " + table + " WHERE " + column + " = ?";
            object id = Command(db, find, value).ExecuteScalar();
            if (id == null)
            {
                Command(db, "INSERT INTO " + table + " (" + column + ") VALUES (?)", value).ExecuteNonQuery();
                id = Command(db, find, value).ExecuteScalar();
            }
            return Convert.ToInt32(id);
        }

        /// <summary>Sets the columns of the device's row in the table that the values name.</summary>
        private static void Update(OleDbConnection db, string table, int computerIdn, Dictionary<string, string> values)
        {
            List<string> columns = new List<string>();
            OleDbCommand update = Command(db, "");
            using (OleDbDataReader reader = Command(db, "SELECT * FROM " + table + " WHERE 1 = 0").ExecuteReader())
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string value;
                    long seconds;
                    if (values.TryGetValue(reader.GetName(i), out value))
                    {
                        columns.Add(reader.GetName(i) + " = ?");
                        update.Parameters.AddWithValue("@" + reader.GetName(i), value.Length == 0 ? (object)DBNull.Value
                            : reader.GetFieldType(i) == typeof(DateTime) && long.TryParse(value, out seconds) ? new DateTime(1970, 1, 1).AddSeconds(seconds) : (object)value);
                    }
                }
            if (columns.Count == 0)
                return;
            update.CommandText = "UPDATE " + table + " SET " + string.Join(", ", columns) + " WHERE COMPUTER_IDN = ?";
            update.Parameters.AddWithValue("@COMPUTER_IDN", computerIdn);
            update.ExecuteNonQuery();
        }

        private static OleDbCommand Command(OleDbConnection db, string sql, params object[] values)
        {
            OleDbCommand command = new OleDbCommand(sql, db);
            foreach (object value in values)
                command.Parameters.AddWithValue("@" + command.Parameters.Count, value);
            return command;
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
