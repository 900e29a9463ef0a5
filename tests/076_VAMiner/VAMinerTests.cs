using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Tests.DirectoryServiceBusiness;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.VAMinerPart
{
    /// <summary>
    /// VAMiner.exe under mono with the database of db/start-database.sh. The exit codes are those
    /// of the tool: 5 success, 3 failure.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class VAMinerTests
    {
        private readonly CyviViaDatabase _db = CyviViaDatabase.Get();

        /// <summary>Runs the tool and returns its exit code.</summary>
        internal static int Run(params string[] args)
        {
            return RunLogged(null, args);
        }

        static int RunLogged(string logRoot, params string[] args)
        {
            using (Process p = Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VAMiner.exe"), logRoot, args))
            {
                Assert.True(p.WaitForExit(180000));
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Starts the tool as the README does (MONO_IOMAP=all: the code's Windows paths map to this
        /// machine's), logging under logRoot/log when given.
        /// </summary>
        static Process Start(string exe, string logRoot, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (logRoot != null)
                start.EnvironmentVariables["CYVIVIA_LOG_PATH"] = logRoot;
            return Process.Start(start);
        }

        internal static string TempPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), "tests076-" + Guid.NewGuid().ToString("N") + "-" + name);
        }

        /// <summary>
        /// Serves the files (path to text) on 127.0.0.1 until stopped; url is the root. One connection
        /// at a time on a thread of its own, each closed after its answer.
        /// </summary>
        private static TcpListener Serve(Hashtable files, out string url)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            NetworkStream stream = client.GetStream();
                            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                            string[] request = (reader.ReadLine() ?? "GET / HTTP/1.0").Split(' ');
                            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
                            string text = (string)files[request[1].Split('?')[0].TrimStart('/')];
                            byte[] body = Encoding.UTF8.GetBytes(text ?? "");
                            byte[] head = Encoding.ASCII.GetBytes((text == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                                "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>Serves the folder on 127.0.0.1 with Debian's pyftpdlib (anonymous, read-only) until killed.</summary>
        private static Process ServeFtp(string root, out string url)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Process ftp = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"exec /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p " + port + " -d '" + root + "' >/dev/null 2>&1\"") { UseShellExecute = false });
            for (int i = 0; ; i++)
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        break;
                }
                catch (SocketException)
                {
                    Assert.True(i < 100, "pyftpdlib did not start");
                    Thread.Sleep(100);
                }
            url = "ftp://127.0.0.1:" + port + "/";
            return ftp;
        }

        static string Definition(string id, string patch, string hash)
        {
            return "<Vulnerability Lang=\"INTL\" Vul_ID=\"" + id + "\" T=\"0\" Severity=\"2\"><Title>" + id + "</Title>" +
                "<Patches><Patch UniqueFilename=\"" + patch + "\" Hash=\"" + hash + "\" Download=\"DAuto\" /></Patches></Vulnerability>";
        }

        static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>The patch source settings of one site with the definitions under vul/, stored as the tool reads them.</summary>
        static string SaveSources(string site, string patchDir)
        {
            PatchSources sources = new PatchSources { AutoDownload = true, AutoDownloadDetectedOnly = false, PatchDir = patchDir };
            sources.VulnerabilitySites.Add(new PatchSource { URL = site, DescriptionResourceID = "Local site", Enabled = true });
            sources.VulnerabilityInfoRelativePathsPreLicenseCheck.Add(new PatchSource { URL = "vul/", DescriptionResourceID = "Local definitions", Enabled = true });
            Assert.True(sources.Serialize());
            return PatchSettings.GetStringValue("patchsources.xml");
        }

        [Fact]
        public void Updates_from_an_http_and_an_ftp_source_keep_the_definitions_detections_and_patches_of_the_first()
        {
            string id = "T076-" + Guid.NewGuid().ToString("N").Substring(0, 12), ftpId = id + "F";
            string patches = TempPath("patch"), ftpRoot = TempPath("ftp"), logs = TempPath("logs");
            Directory.CreateDirectory(Path.Combine(ftpRoot, "vul"));
            Hashtable files = new Hashtable();
            files["vul/index.xml"] = "<VulnerabilityTOC><Entries><E>V_INTL_" + id + ".xml</E></Entries></VulnerabilityTOC>";
            files["vul/V_INTL_" + id + ".xml"] = Definition(id, id + ".exe", Md5("patch " + id));
            files[id + ".exe"] = "patch " + id;
            // The FTP source updates the first definition too.
            File.WriteAllText(Path.Combine(ftpRoot, "vul/index.xml"), "<VulnerabilityTOC><Entries><E>V_INTL_" + ftpId + ".xml</E><E>V_INTL_" + id + ".xml</E></Entries></VulnerabilityTOC>");
            File.WriteAllText(Path.Combine(ftpRoot, "vul/V_INTL_" + ftpId + ".xml"), Definition(ftpId, ftpId + ".exe", Md5("patch " + ftpId)));
            File.WriteAllText(Path.Combine(ftpRoot, "vul/V_INTL_" + id + ".xml"), (string)files["vul/V_INTL_" + id + ".xml"]);
            File.WriteAllText(Path.Combine(ftpRoot, ftpId + ".exe"), "patch " + ftpId);
            File.WriteAllText(Path.Combine(ftpRoot, id + ".exe"), "patch " + id);
            string url, ftpUrl, saved = PatchSettings.GetStringValue("patchsources.xml");
            TcpListener listener = Serve(files, out url);
            Process ftp = ServeFtp(ftpRoot, out ftpUrl);
            try
            {
                files["ENU_PatchSources902.xml"] = SaveSources(url, patches);
                Assert.Equal(5, RunLogged(logs, "/noui", "/noprompt", "/autoclose"));
                Vulnerability first = Vulnerability.Find(id, "INTL");
                Assert.Equal("patch " + id, File.ReadAllText(Path.Combine(patches, id + ".exe")));
                _db.ExecuteInsertP("CVDetected", new[] { "Computer_Idn", "Vulnerability_Idn", "Patch" }, 76, first.ID, id + ".exe");
                File.WriteAllText(Path.Combine(ftpRoot, "ENU_PatchSources902.xml"), SaveSources(ftpUrl, patches));

                Assert.Equal(5, RunLogged(logs, "/noui", "/noprompt", "/autoclose"));
                Vulnerability second = Vulnerability.Find(ftpId, "INTL");
                Assert.Single(Vulnerability.Find(id, "INTL").GetAssociatedPatches());
                Assert.Equal("patch " + ftpId, File.ReadAllText(Path.Combine(patches, ftpId + ".exe")));

                // The patches of both again: the ones in the patch folder with their hash are not fetched.
                CustomVulnerabilityGroup group = CustomVulnerabilityGroup.GetRoot().NewGroup(id);
                Assert.True(group.NewMember(first) && group.NewMember(second));
                File.SetLastWriteTime(Path.Combine(patches, id + ".exe"), DateTime.Now.AddDays(-1));
                DateTime kept = File.GetLastWriteTime(Path.Combine(patches, id + ".exe"));
                Assert.Equal(5, RunLogged(logs, "/noui", "patchesonly", "group=" + group.ID, "/autoclose"));
                Assert.Equal(kept, File.GetLastWriteTime(Path.Combine(patches, id + ".exe")));

                ftp.Kill();
                Assert.Equal(3, RunLogged(logs, "/noui", "/noprompt", "/autoclose"));
                Assert.Equal(first.ID, Vulnerability.Find(id, "INTL").ID);
                Assert.Equal(second.ID, Vulnerability.Find(ftpId, "INTL").ID);
                Assert.Equal(1, _db.ExecuteScalarP("SELECT COUNT(*) FROM CVDetected WHERE Vulnerability_Idn = ?", first.ID));
                Assert.DoesNotContain("String not found", File.ReadAllText(Path.Combine(logs, "log", "vaminer.details.log")));
            }
            finally
            {
                PatchSettings.SetStringValue("patchsources.xml", saved ?? "");
                listener.Stop();
                if (!ftp.HasExited)
                    ftp.Kill();
                ftp.WaitForExit();
                ftp.Dispose();
                foreach (string folder in new[] { patches, ftpRoot, logs })
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void A_spyware_update_stores_the_threats_that_the_scanner_dumps_from_the_content_files()
        {
            string id = "S076-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // A new engine version each run, so the content files of earlier runs are replaced.
            uint version = (uint)(DateTime.UtcNow - new DateTime(2020, 1, 1)).TotalSeconds;
            string content = "core." + version + ".0.aawdef";
            Hashtable files = new Hashtable();
            files["vul/CEAPI_COMP.xml"] = "<Compatibility />";
            files["vul/pubKey.dat"] = "key";
            files["vul/ceapi.dat"] = "<CEAPI><Definitions><File URI=\"" + content + "\" CoreVersion=\"" + version + "\" UpdateVersion=\"0\" /></Definitions></CEAPI>";
            files["vul/" + content] = "<Threats><Threat ID=\"" + id + "\"><TAC>6</TAC><Category>Adware</Category><Description>Shows ads</Description></Threat></Threats>";
            string url, saved = PatchSettings.GetStringValue("patchsources.xml");
            TcpListener listener = Serve(files, out url);
            try
            {
                files["ENU_PatchSources902.xml"] = SaveSources(url, TempPath("patch"));
                Assert.Equal(5, Run("/noui", "/noprompt", "/autoclose"));
                Vulnerability threat = Vulnerability.Find(id, "INTL");
                Assert.Equal(new object[] { Vulnerability.VulnerabilityType.Spyware, "Adware", "Shows ads", 2 },
                    new object[] { threat.Type, threat.Category, threat.Description, threat.SeverityCode });
                Assert.NotNull(CyviVia.ManagementSuite.PatchBiz.XML.VulnerabilityLeanXML.Deserialize(threat.ID));
            }
            finally
            {
                PatchSettings.SetStringValue("patchsources.xml", saved ?? "");
                listener.Stop();
            }
        }

        [Fact]
        public void A_user_whose_rights_come_through_a_directory_group_signs_in()
        {
            string logs = TempPath("logs");
            ConsoleUser group = LDConsoleUser.Add(new ConsoleUser { Username = UmData.Unique(@"SUITE\Console Admins"), Objectsid = "S-1-5-21-1000-2000-3000-1201",
                Usertype = (int)ConsoleUserType.ActiveDirectoryGroup, ApmLdapServerIdn = DirectoryBusinessTests.ServerId() });
            LDRole.AddMember(UmData.NewRole("VAMiner users", UmData.Definition(CannedPermissions.Alerting, CannedRights.View)), group.Idn);
            // The account the tool runs under, as bob of the directory, who is in Console Admins through Helpdesk.
            string account = Environment.UserDomainName + "\\" + Environment.UserName;
            _db.ExecuteNonQueryP("DELETE FROM ConsoleUser WHERE UserName = ?", account);
            ConsoleUser user = LDConsoleUser.Add(new ConsoleUser { Username = account,
                Objectsid = "S-1-5-21-1000-2000-3000-1102", Usertype = (int)ConsoleUserType.LocalUser, ApmLdapServerIdn = DirectoryBusinessTests.ServerId() });
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../076_VAMiner/src/bin/Debug/VAMiner.exe"));
            using (Process p = Start(exe, logs, "/noui"))
            {
                try
                {
                    // Signed in, the tool shows its download settings and waits.
                    string log = "";
                    for (int i = 0; i < 600 && !log.Contains("signed in") && !log.Contains("Sign-in failed") && !p.HasExited; i++)
                    {
                        Thread.Sleep(100);
                        if (File.Exists(Path.Combine(logs, "log", "vaminer.details.log")))
                            log = File.ReadAllText(Path.Combine(logs, "log", "vaminer.details.log"));
                    }
                    Assert.Contains(" signed in to ", log);
                }
                finally
                {
                    if (!p.HasExited)
                        p.Kill();
                    p.WaitForExit();
                    _db.ExecuteNonQueryP("DELETE FROM ConsoleUser WHERE ConsoleUser_Idn = ?", user.Idn);
                    Directory.Delete(logs, true);
                }
            }
        }

        private string NewVulnerability(int status)
        {
            string vulId = "T076-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            _db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Title", "Status", "Alert", "AutoFix", "Compliance", "Severity", "Type" },
                vulId, "ENU", vulId, status, 0, 0, 0, 1, 0);
            return vulId;
        }

        private int Status(string vulId)
        {
            return _db.ExecuteScalarP("SELECT Status FROM Vulnerability WHERE Vul_ID = ?", vulId);
        }

        [Fact]
        public void A_task_runs_the_options_stored_in_its_configuration()
        {
            string vulId = NewVulnerability(1);
            string file = TempPath("statuses.xml");
            TaskApi api = new TaskApi();
            int exe = _db.ExecuteInsertP("LD_SCHEDULE_EXE", new[] { "EXE_NAME", "EXE_UNC" }, "VAMiner " + vulId, "VAMiner.exe");
            int cfg = api.AddTaskConfiguration(new TASK_CFG_DATA { exeid = exe, szCfgName = "cfg", sParams = Encoding.UTF8.GetBytes("exportstatus=" + file) });
            int taskId = api.AddTask(new TASK_DATA { taskName = vulId, cfgid = cfg });
            try
            {
                Assert.Equal(5, Run("/taskid=" + taskId));
                Assert.Contains("Vul_ID=\"" + vulId + "\"", File.ReadAllText(file));
            }
            finally
            {
                api.DeleteTask(taskId);
                File.Delete(file);
            }
        }

        [Fact]
        public void A_status_import_sets_the_statuses_of_the_file_and_fails_on_a_missing_file()
        {
            string vulId = NewVulnerability(1);
            string file = TempPath("statuses.xml");
            File.WriteAllText(file, "<VulnerabilityStatusesXML><Statuses><S Vul_ID=\"" + vulId +
                "\" Lang=\"ENU\" Alert=\"false\" AutoFix=\"false\" Compliance=\"false\" Status=\"Disabled\" /></Statuses></VulnerabilityStatusesXML>");
            try
            {
                Assert.Equal(5, Run("/noui", "importstatus=" + file));
                Assert.Equal(0, Status(vulId));
                Assert.Equal(3, Run("/noui", "importstatus=" + file + ".missing"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void An_upgrade_moves_the_legacy_files_and_keys_of_a_patch_into_its_definition()
        {
            string vulId = NewVulnerability(1);
            int vul = _db.ExecuteScalarP("SELECT Vulnerability_Idn FROM Vulnerability WHERE Vul_ID = ?", vulId);
            int patch = _db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Ignore" }, vul, vulId + ".exe", vulId, 0);
            _db.ExecuteInsertP("VA_File", new[] { "Patch_Idn", "Path", "Version" }, patch, "%WINDIR%\\" + vulId + ".dll", "1.2");
            _db.ExecuteInsertP("VA_Registry", new[] { "Patch_Idn", "RegKey", "Name" }, patch, "HKLM\\Software\\" + vulId, "Installed");
            Assert.Equal(5, Run("/noui", "upgrade=8.6.1"));
            Assert.Equal(0, _db.ExecuteScalarP("SELECT COUNT(*) FROM VA_File WHERE Patch_Idn = ?", patch));
            Assert.Equal(0, _db.ExecuteScalarP("SELECT COUNT(*) FROM VA_Registry WHERE Patch_Idn = ?", patch));
            Patch upgraded = new Patch(patch);
            Assert.Equal("%WINDIR%\\" + vulId + ".dll", ((CyviVia.ManagementSuite.PatchBiz.XML.VA_File)Assert.Single(upgraded.GetAssociatedFiles())).Path);
            Assert.Equal("Installed", ((VA_Registry)Assert.Single(upgraded.GetAssociatedRegKeys())).Name);
        }

        [Fact]
        public void Trend_stores_todays_counts_and_removes_older_history()
        {
            NewVulnerability(1);
            DateTime old = DateTime.Now.AddDays(-60);
            _db.ExecuteInsertP("PatchTrendCompCounts", new[] { "Severity", "Type", "LogDate" }, 1, 0, old);
            Assert.Equal(5, Run("/noui", "trend=30"));
            Assert.Equal(0, _db.ExecuteScalarP("SELECT COUNT(*) FROM PatchTrendCompCounts WHERE LogDate < ?", DateTime.Now.AddDays(-30)));
            Assert.True(_db.ExecuteScalarP("SELECT COUNT(*) FROM PatchTrend WHERE LogDate > ?", DateTime.Now.AddMinutes(-5)) > 0);
        }
    }
}
