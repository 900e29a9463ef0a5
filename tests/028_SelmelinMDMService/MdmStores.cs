using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests.SelmelinMDMService
{
    [CollectionDefinition("MDM stores", DisableParallelization = true)]
    public class MdmStoresCollection { }

    /// <summary>
    /// Points the service at a fresh device database and command store in a temporary folder, and
    /// stands in for the APNS web service at the service's default URL, recording each SOAP request.
    /// </summary>
    public class MdmStores : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mdm-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Pushes = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public MdmStores()
        {
            Directory.CreateDirectory(Folder);
            string athena = Path.Combine(Folder, "Athena.vdb4");
            File.WriteAllBytes(athena, new byte[0]);
            Execute("Data Source=" + athena,
                "CREATE TABLE Device (DeviceID NVARCHAR(100) NOT NULL PRIMARY KEY, UDID NVARCHAR(100), UserID NVARCHAR(100), PlatformType INT, ManagementServer NVARCHAR(100), Enrolled INT, Managed BIT NOT NULL DEFAULT 0, Registered BIT NOT NULL DEFAULT 0, AgentToken NVARCHAR(256), AuthToken NVARCHAR(256), MDMToken NVARCHAR(256), MDMMagic NVARCHAR(256), UnlockToken NTEXT)",
                "CREATE TABLE Inventory (DeviceID NVARCHAR(100) NOT NULL, InventoryType NVARCHAR(100) NOT NULL, InventoryData NTEXT, PRIMARY KEY (DeviceID, InventoryType))");
            AthenaConnection = "Data Source=" + athena;
            var settings = Type.GetType("PlatformDataAccess.Properties.Settings, Selmelin.AthenaPlatformData");
            object instance = settings.GetProperty("Default").GetValue(null);
            ((System.Configuration.SettingsBase)instance)["MDM_ConnectionString"] = AthenaConnection;

            CommandConnection = "Data Source=" + Path.Combine(Folder, "iOSCommand.db");
            CommandQueueAccess.CommandQueueAccessClass.Instance.ConnectionString = CommandConnection;

            listener.Prefixes.Add("http://localhost:61095/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }


        public readonly string AthenaConnection;
        public readonly string CommandConnection;

        public void AddDevice(string id, string udid, int platform, int managed)
        {
            Execute(AthenaConnection, string.Format(
                "INSERT INTO Device (DeviceID, UDID, PlatformType, Managed, Registered, MDMToken, MDMMagic, AgentToken) VALUES ('{0}', '{1}', {2}, {3}, 1, 'tok-{0}', 'magic-{0}', 'agent-{0}')", id, udid, platform, managed));
        }

        /// <summary>Rows of the command store: UDID|CommandType|CommandSubType|Priority|Status.</summary>
        public List<string> Commands()
        {
            var rows = new List<string>();
            using (DbConnection conn = Open(CommandConnection))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT UDID, CommandType, CommandSubType, Priority, Status FROM iOSCommand ORDER BY Priority";
                try
                {
                    using (DbDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                            rows.Add(string.Format("{0}|{1}|{2}|{3}|{4}", r[0], r[1], r[2], r[3], r[4]));
                }
                catch (DbException) { }
            }
            return rows;
        }

        public static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        public static void Execute(string connection, params string[] sql)
        {
            using (DbConnection conn = Open(connection))
                foreach (string s in sql)
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = s;
                        cmd.ExecuteNonQuery();
                    }
        }

        private static DbConnection Open(string connection)
        {
            var factory = (DbProviderFactory)Assembly.Load("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756")
                .GetType("Mono.Data.Sqlite.SqliteFactory").GetField("Instance").GetValue(null);
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connection + ";Enlist=N";
            conn.Open();
            return conn;
        }

        private void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    lock (Pushes) Pushes.Add(body);
                    string method = body.Contains("<PushDevices") ? "PushDevices" : "PushDevice";
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes(
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method +
                        "Response xmlns=\"http://tempuri.org/\"><" + method + "Result>1</" + method + "Result></" + method + "Response></soap:Body></soap:Envelope>");
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public List<string> PushBodies()
        {
            lock (Pushes) return new List<string>(Pushes);
        }

        public void Dispose()
        {
            listener.Close();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
