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
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VAMiner.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            using (Process p = Process.Start(start))
            {
                Assert.True(p.WaitForExit(180000));
                return p.ExitCode;
            }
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

        [Fact]
        public void An_update_saves_the_definitions_of_the_patch_source()
        {
            string id = "T076-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Hashtable files = new Hashtable();
            files["vul/index.xml"] = "<VulnerabilityTOC><Entries><E>V_INTL_" + id + ".xml</E></Entries></VulnerabilityTOC>";
            files["vul/V_INTL_" + id + ".xml"] = "<Vulnerability Lang=\"INTL\" Vul_ID=\"" + id + "\" T=\"0\" Severity=\"2\"><Title>Imported</Title></Vulnerability>";
            string url, saved = PatchSettings.GetStringValue("patchsources.xml");
            TcpListener listener = Serve(files, out url);
            try
            {
                PatchSources sources = new PatchSources { AutoDownloadDetectedOnly = false };
                sources.VulnerabilitySites.Add(new PatchSource { URL = url, DescriptionResourceID = "Local site", Enabled = true });
                sources.VulnerabilityInfoRelativePathsPreLicenseCheck.Add(new PatchSource { URL = "vul/", DescriptionResourceID = "Local definitions", Enabled = true });
                Assert.True(sources.Serialize());
                files["ENU_PatchSources902.xml"] = PatchSettings.GetStringValue("patchsources.xml");
                try
                {
                    Assert.Equal(5, Run("/noui", "/noprompt", "/autoclose"));
                    Assert.Equal("Imported", Vulnerability.Find(id, "INTL").Title);
                }
                finally
                {
                    PatchSettings.SetStringValue("patchsources.xml", saved ?? "");
                }
            }
            finally
            {
                listener.Stop();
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
