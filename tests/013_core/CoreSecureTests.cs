using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using ClientConfig;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;

namespace Tests.CoreSecure
{
    /// <summary>
    /// 013's core web services on the suite's web host (web/start-web.sh) and the database of
    /// db/start-database.sh; the console side needs an X display.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class CoreSecureTests
    {
        const string Core = "127.0.0.1:18080";
        const string Site = "http://" + Core + "/cyvivia/ManagementSuite/Core/core.secure/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";

        /// <summary>The ldlogon of the web app's setup folder (web/start-web.sh), where the core's program writes.</summary>
        static string SiteLdlogon
        {
            get { return Path.Combine(Tests.MobileWcfServicePart.MobilityHost.WebRun, "sites", "CoreSecure", "ldlogon"); }
        }

        [DllImport("libc")]
        static extern uint getuid();

        internal static XElement Call(string asmx, string op, string args)
        {
            var request = (HttpWebRequest)WebRequest.Create(Site + asmx);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"http://tempuri.org/" + op + "\"";
            byte[] data = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + Soap.NamespaceName + "\"><s:Body><" + op
                + " xmlns=\"http://tempuri.org/\">" + args + "</" + op + "></s:Body></s:Envelope>");
            using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            using (var response = (HttpWebResponse)request.GetResponse())
                return XDocument.Load(response.GetResponseStream()).Root.Element(Soap + "Body").Elements().First();
        }

        static uint Rv(XElement response)
        {
            return uint.Parse(response.Descendants(Tempuri + "rv").Single().Value);
        }

        static string Unique(string name)
        {
            return name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void AnAgentConfigurationIsRenamedAndDeletedThroughTheCore()
        {
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
            string name = Unique("i24c_cfg"), renamed = name + "_b";
            CyviViaDatabase db = CyviViaDatabase.Get();
            string core = db.CoreName;
            try
            {
                ClientCfgPanelManager pm = new ClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                Assert.True(pm.OnOk(new Hashtable()));
                int idn = ClientCfgPanelManager.GetConfigurationIdnFromName(name);
                Assert.True(idn > 0);

                // The console's proxy of the core's service, as RemoteAdmin makes it.
                PanelManager.AgentConfig.AgentConfig service = new PanelManager.AgentConfig.AgentConfig();
                service.Url = Site + "AgentConfig.asmx";
                Assert.False(service.Rename(renamed, Unique("i24c_none")));
                Assert.True(service.Rename(renamed, name));
                Assert.Equal(renamed, ClientCfgPanelManager.GetConfigurationName(idn));

                // The console deletes through the core it is signed in to.
                ConsoleSession.SignIn(UmData.Definition(CannedPermissions.AgentConfiguration, CannedRights.Edit));
                db.CoreName = Core;
                Assert.True(ClientCfgPanelManager.Delete(renamed));
                Assert.Equal(-1, ClientCfgPanelManager.GetConfigurationIdnFromName(renamed));
            }
            finally
            {
                db.CoreName = core;
                db.ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ? OR Name = ?", name, renamed);
            }
        }

        [Fact]
        public void AnAgentConfigurationsFilesAreRebuiltThroughTheCore()
        {
            string ldlogon = SiteLdlogon;
            string name = Unique("i24d_lnx"), saved = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(ldlogon);
            Directory.CreateDirectory(saved);
            string template = Path.Combine(ldlogon, "linuxcfg.ini");
            bool ownTemplate = !File.Exists(template);
            if (ownTemplate)
                File.WriteAllText(template, "[Common]\nVersion=1\n");
            File.Copy(template, Path.Combine(saved, "linuxcfg.ini"));
            try
            {
                LinuxClientCfgPanelManager pm = new LinuxClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                pm.NixConfigSettingsObject.InstallVulscan = true;
                ClientCfgPanelManager.LDLogonDir = saved;
                Assert.True(pm.OnOk(new Hashtable()));
                Assert.False(File.Exists(Path.Combine(ldlogon, name + ".ini")));

                PanelManager.AgentConfig.AgentConfig service = new PanelManager.AgentConfig.AgentConfig();
                service.Url = Site + "AgentConfig.asmx";
                Assert.True(service.Update(name));
                string ini = File.ReadAllText(Path.Combine(ldlogon, name + ".ini"));
                Assert.Contains("OutputBaseFilename=" + name, ini);
                Assert.Contains("InstallVulnerabilityReporterAgentry=true", ini);
                Assert.True(File.Exists(Path.Combine(ldlogon, name + ".sh")));
            }
            finally
            {
                ClientCfgPanelManager.LDLogonDir = "";
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", name);
                File.Delete(Path.Combine(ldlogon, name + ".ini"));
                File.Delete(Path.Combine(ldlogon, name + ".sh"));
                if (ownTemplate)
                    File.Delete(template);
                Directory.Delete(saved, true);
            }
        }

        [Fact]
        public void AWindowsAgentConfigurationsIniAndPackageAreRebuiltThroughTheCoreFromItsTemplates()
        {
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
            // The core's templates (ntstacfg.ini, cba8inst.in_) as web/start-web.sh lays them out there.
            string ldlogon = SiteLdlogon;
            string name = Unique("i42_win");
            try
            {
                ClientCfgPanelManager pm = new ClientCfgPanelManager();
                pm.Name = name;
                pm.OnLoad(new Hashtable());
                Assert.True(pm.OnOk(new Hashtable()));

                PanelManager.AgentConfig.AgentConfig service = new PanelManager.AgentConfig.AgentConfig();
                service.Url = Site + "AgentConfig.asmx";
                Assert.True(service.Update(name));
                Assert.Contains("FILE100=" + name + ".msi", File.ReadAllText(Path.Combine(ldlogon, name + ".ini")));
                Assert.True(new FileInfo(Path.Combine(ldlogon, name + ".msi")).Length > 0);
            }
            finally
            {
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ?", name);
                foreach (string file in new[] { name + ".ini", name + ".msi" })
                {
                    File.Delete(Path.Combine(ldlogon, file));
                    File.Delete(Path.Combine(DB.LDLogonPath, file));
                }
            }
        }

        [Fact]
        public void RebootAndShutdownReachThisMachineOnly()
        {
            Assert.Equal(0u, Rv(Call("CoreRequest.asmx", "RebootWithInfo", "<ipAddress>127.0.0.1</ipAddress>")));
            Assert.Equal(0x800706BAu, Rv(Call("CoreRequest.asmx", "ShutdownWithInfo", "<ipAddress>192.0.2.1</ipAddress>")));
        }

        [Fact]
        public void RemoteExecuteNeedsTheExecuteProgramsRight()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            // The console user of the account the core's services run as.
            ConsoleUser user = Biz.LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"CORE\coresvc"),
                Objectsid = "S-1-22-1-" + getuid(), Usertype = (int)ConsoleUserType.LocalUser });
            int computer = db.ExecuteInsertP("Computer", new[] { "DeviceName", "Type" }, Unique("i24c_pc"), "Workstation");
            db.ExecuteNonQueryP("INSERT INTO Tcp (Computer_Idn, Address) VALUES (?, ?)", computer, "127.000.000.001");
            int runStatus = -1;
            try
            {
                Biz.LDRole.AddMember(UmData.NewRole("viewer", UmData.Definition(CannedPermissions.Reports, CannedRights.View)), user.Idn);
                string args = "<computerID>" + computer + "</computerID><clientPath>ldiscn32.exe</clientPath><parameters>/NOUI</parameters>";
                XElement refused = Call("CoreRequest.asmx", "RemoteExecWithInfo", args);
                Assert.Equal(0x80004005u, Rv(refused));
                Assert.Equal("@@The current user does not have sufficient rights", refused.Descendants(Tempuri + "message").Single().Value);

                Biz.LDRole.AddMember(UmData.NewRole("executor", UmData.Definition(CannedPermissions.RemoteExecute, CannedRights.Edit)), user.Idn);
                XElement run = Call("CoreRequest.asmx", "RemoteExecWithInfo", args);
                runStatus = int.Parse(run.Descendants(Tempuri + "id").Single().Value);
                Assert.True(runStatus > 0, run.ToString());
                Assert.Equal(1, db.ExecuteScalarP("SELECT State FROM RunStatus WHERE RunStatus_Idn = ?", 0, runStatus));
                // The client's vulscan.exe, which runs the program and reports its status, is not on this machine.
                Assert.Equal(0x80070002u, Rv(run));
            }
            finally
            {
                db.ExecuteNonQueryP("DELETE FROM RunStatus WHERE RunStatus_Idn = ?", runStatus);
                db.ExecuteNonQueryP("DELETE FROM Tcp WHERE Computer_Idn = ?", computer);
                db.ExecuteNonQueryP("DELETE FROM Computer WHERE Computer_Idn = ?", computer);
                Biz.LDConsoleUser.Delete(user);
            }
        }

        [Fact]
        public void TheAgentWatcherConfigurationIsPostedToTheAgent()
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<RegWatch><Key>HKLM\\Software\\i24c</Key></RegWatch>");
            TcpListener agent = new TcpListener(IPAddress.Loopback, 9593);
            agent.Start();
            try
            {
                Task<string> received = Task.Run(() =>
                {
                    using (TcpClient client = agent.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StringBuilder text = new StringBuilder();
                        byte[] buffer = new byte[4096];
                        while (!text.ToString().Contains("</RegWatch>"))
                        {
                            int n = stream.Read(buffer, 0, buffer.Length);
                            if (n <= 0) break;
                            text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                        }
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 0\r\n\r\n");
                        stream.Write(reply, 0, reply.Length);
                        return text.ToString();
                    }
                });
                XElement result = Call("CoreRequest.asmx", "UpdateAgentWatcherConfiguration",
                    "<ipAddress>127.0.0.1</ipAddress><configFilePath>" + config + "</configFilePath>");
                Assert.True(received.Wait(30000));
                Assert.StartsWith("POST /ldclient/ldprovset.cgi/regwatch ", received.Result);
                Assert.Contains("<Key>HKLM\\Software\\i24c</Key>", received.Result);
                Assert.Equal(0u, Rv(result));
            }
            finally
            {
                agent.Stop();
                File.Delete(config);
            }
        }

        [Fact]
        public void AContainerFromAnotherCoreIsSavedAndItsRevisionsAnswered()
        {
            string guid = Guid.NewGuid().ToString();
            ExportableContainer container = new ExportableContainer(Unique("i24c_bundle"), null, new[] { "EScript" });
            container.SourceCore = "othercore";
            container.Items.Add(new EScript { Name = Unique("i24c_script"), Guid = guid, FileName = "i24c", Revision = 3 });
            try
            {
                XElement saved = Call("CoreRequest.asmx", "SaveExportableContainer", "<bytes>" + Convert.ToBase64String(container.ExportToByteArray())
                    + "</bytes><failIfCoresDontMatch>false</failIfCoresDontMatch><saveLevel>" + (int)DBLoadSaveLevel.HeaderRecord + "</saveLevel>");
                XElement result = saved.Descendants(Tempuri + "SaveResult").Single();
                int id = int.Parse(result.Element(Tempuri + "ID").Value);
                Assert.Equal(guid, result.Element(Tempuri + "Guid").Value);
                Assert.Equal(id, CyviViaDatabase.Get().ExecuteScalarP("SELECT Script_Idn FROM Script WHERE Guid = ?", 0, guid));

                XElement revisions = Call("CoreRequest.asmx", "GetRevisions", "<list><RevisionGetter><TableName>Script</TableName><Guid>" + guid
                    + "</Guid></RevisionGetter><RevisionGetter><TableName>Script</TableName><Guid>none</Guid></RevisionGetter></list>");
                XElement[] values = revisions.Descendants(Tempuri + "int").ToArray();
                Assert.Equal(2, values.Length);
                Assert.Equal(CyviViaDatabase.Get().ExecuteScalarP("SELECT Revision FROM Script WHERE Guid = ?", 0, guid).ToString(), values[0].Value);
                Assert.Equal("true", (string)values[1].Attribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "nil"));
            }
            finally
            {
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM Script WHERE Guid = ?", guid);
            }
        }

        [Fact]
        public void CoreInformationIsTheDatabases()
        {
            XElement info = Call("CoreRequest.asmx", "GetTargetCoreInfo", "");
            Assert.Equal(CyviViaDatabase.Get().CoreVersion, info.Descendants(Tempuri + "Version").Single().Value);
            Assert.Equal("false", info.Descendants(Tempuri + "IsRollup").Single().Value);
        }
    }
}
