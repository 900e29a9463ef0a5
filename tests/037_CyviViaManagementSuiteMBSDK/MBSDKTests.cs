using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using Tests.SelmelinCommandWS;
using Tests.UserManagementBusiness;
using Xunit;
using Biz = CyviVia.ManagementSuite.UserManagement.Business;

namespace Tests.MBSDK
{
    /// <summary>
    /// 037 on the web host (mbsdkservice/msgsdk.asmx, HTTP GET and SOAP), its callers signed in with basic
    /// authentication against web/run/mbsdk.htpasswd. Needs the database of db/start-database.sh.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class MBSDKTests : IDisposable
    {
        const string Path = "/mbsdkservice/msgsdk.asmx";
        const string Password = "mbsdk-test";
        readonly string htpasswd;
        readonly string[] lines;

        public MBSDKTests()
        {
            MdmWeb.EnsureHost("/mbsdkservice/ready.html");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(dir, "web", "start-web.sh"))) dir = System.IO.Path.GetDirectoryName(dir);
            htpasswd = System.IO.Path.Combine(dir, "web", "run", "mbsdk.htpasswd");
            lines = File.Exists(htpasswd) ? File.ReadAllLines(htpasswd) : new string[0];
        }

        public void Dispose()
        {
            File.WriteAllLines(htpasswd, lines);
        }

        ConsoleUser SignedInUser(string name, params PermissionDefinition[] rights)
        {
            ConsoleUser user = UmData.NewUser(name);
            if (rights.Length > 0)
                Biz.LDRole.AddMember(UmData.NewRole("MBSDK", rights), user.Idn);
            string hash = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Password)));
            File.AppendAllText(htpasswd, user.Username + ":{SHA}" + hash + "\n");
            return user;
        }

        static HttpStatusCode Get(ConsoleUser user, string op, string query, out string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(MdmWeb.BaseUrl + Path + "/" + op + (query.Length > 0 ? "?" + query : ""));
            if (user != null)
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Username + ":" + Password));
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd();
                return response.StatusCode;
            }
        }

        /// <summary>Calls a web method over SOAP as the user; the response body's element of that name, by local name.</summary>
        static System.Xml.Linq.XElement Soap(ConsoleUser user, string op, params object[] nameValues)
        {
            const string ns = "http://cyvivia.com/MBSDKService/MBSDK/";
            var call = new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get(op, ns));
            for (int i = 0; i < nameValues.Length; i += 2)
                call.Add(new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get((string)nameValues[i], ns), nameValues[i + 1] is bool b ? (b ? "true" : "false") : nameValues[i + 1]));
            string envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + call + "</soap:Body></soap:Envelope>";
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"" + ns + op + "\"";
                client.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Username + ":" + Password));
                string body = client.UploadString(MdmWeb.BaseUrl + Path, envelope);
                return System.Xml.Linq.XDocument.Parse(body).Descendants().First(e => e.Name.LocalName == op + "Result");
            }
        }

        static string Value(System.Xml.Linq.XElement result, string name)
        {
            return result.Descendants().First(e => e.Name.LocalName == name).Value;
        }

        static int TaskMachine(int task)
        {
            return DB.db.ExecuteScalarP("SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", 0, task);
        }

        [Fact]
        public void ASignedInUserIsWhoAmIWithTheRightsOfItsRolesAndAUserWithoutRightsIsRefused()
        {
            ConsoleUser patcher = SignedInUser("mbsdk", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View));
            ConsoleUser nobody = SignedInUser("mbsdknone");
            string body;

            Assert.Equal(HttpStatusCode.OK, Get(patcher, "WhoAmI", "", out body));
            Assert.Contains(">" + patcher.Username + "<", body);
            Assert.Equal(HttpStatusCode.OK, Get(patcher, "GetRights", "clearCache=true", out body));
            Assert.Contains("Permission 14", body);
            Get(patcher, "CheckPermission", "permissionId=14&rightId=0", out body);
            Assert.Contains(">true<", body);
            Get(patcher, "CheckPermission", "permissionId=14&rightId=1", out body);
            Assert.Contains(">false<", body);
            Get(patcher, "IsCyviViaUser", "", out body);
            Assert.Contains(">true<", body);

            // Refused: a signed-in user without rights is no user of the service.
            Assert.Equal(HttpStatusCode.OK, Get(nobody, "IsCyviViaUser", "", out body));
            Assert.Contains(">false<", body);
            Assert.Equal(HttpStatusCode.Unauthorized, Get(null, "WhoAmI", "", out body));
        }

        [Fact]
        public void AUserWithPatchRightsListsTheVulnerabilitiesOfATypeAndStatusUnderAFilter()
        {
            string id = "MBSDK-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "Title", "PublishDate" }, id, "INTL", 3, 1, 2, "Listed " + id, DateTime.Now);
            DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "Title", "PublishDate" }, id + "d", "INTL", 3, 0, 2, "Disabled " + id, DateTime.Now);
            ConsoleUser patcher = SignedInUser("mbsdkvul", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View));
            string filter = Uri.EscapeDataString("AND v.Vul_ID LIKE '" + id + "%'");
            string body;

            Get(patcher, "ListVulnerabilitiesByCustomFilter", "Type=Update&Status=Enabled&currentFilterSQL=" + filter, out body);

            Assert.Contains("<Count>1</Count>", body);
            Assert.Contains("<VulId>" + id + "</VulId>", body);
            Assert.DoesNotContain(id + "d<", body);
        }
    
        [Fact]
        public void AUserAddsAComputerFindsItByFilterAndBySavedQueryAndDeletesIt()
        {
            ConsoleUser user = SignedInUser("mbsdkinv", UmData.Definition(CannedPermissions.AddOrDeleteDevices, CannedRights.Edit));
            string name = UmData.Unique("MBSDKPC"), host = name.ToLower() + ".example.test";
            string filter = "\"Computer\".\"Device Name\" = \"" + name + "\"";
            string query = UmData.Unique("MBSDK query");
            DB.db.ExecuteInsertP("Query", new[] { "Name", "ConsoleUser_Idn", "Filter", "QueryType" }, new object[] { query, user.Idn, filter, 0 });

            int idn = int.Parse(Soap(user, "AddComputerEx", "deviceName", name, "type", "workstation", "ipAddress", "10.1.2.3", "IPName", host, "macAddress", "00AA11BB22CC", "assetTag", "TAG-" + name).Value);
            var listed = Soap(user, "ListMachines", "Filter", filter);
            var byQuery = Soap(user, "ListMachines", "Filter", query);
            var ran = Soap(user, "RunQuery", "queryName", query);
            var queries = Soap(user, "ListQueries");

            Assert.True(idn > 0);
            Assert.Equal("1", Value(listed, "count"));
            Assert.Equal("UNASSIGNED", Value(listed, "GUID"));
            Assert.Equal("00AA11BB22CC", Value(listed, "MACAddress"));
            Assert.Equal(name, Value(byQuery, "DeviceName"));
            Assert.Contains(">" + idn + "<", ran.ToString());
            Assert.Contains(">" + query + "<", queries.ToString());
            Assert.Equal("1", Soap(user, "DeleteComputerByIPName", "ipName", host).Value);
            Assert.Equal("2", Soap(user, "DeleteComputerByIPName", "ipName", host).Value);
            Assert.Equal("0", Value(Soap(user, "ListMachines", "Filter", filter), "count"));
        }

        [Fact]
        public void AUserWithPatchRightsListsAComputersVulnerabilitiesAndSchedulesAPatchForIt()
        {
            ConsoleUser user = SignedInUser("mbsdkpatch", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View, CannedRights.Deploy));
            string deviceId, name = UmData.Unique("MBSDKVUL");
            int computer = Tests.SoftwareDistributionBusiness.TaskTests.NewComputer(name, out deviceId);
            string vulId = "MBSDK-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int vul = DB.db.ExecuteInsertP("Vulnerability", new[] { "Vul_ID", "Lang", "Type", "Status", "Severity", "Title", "Fixable" }, vulId, "INTL", 3, 1, 2, "Detected " + vulId, 1);
            DB.db.ExecuteInsertP("Patch", new[] { "Vulnerability_Idn", "UniqueFilename", "Name", "Reboot" }, vul, vulId + ".exe", vulId + ".exe", 1);
            DB.db.ExecuteInsertP("CVDetected", new[] { "Computer_Idn", "Vulnerability_Idn", "Patch" }, computer, vul, vulId + ".exe");

            var found = Soap(user, "GetMachineVulnerabilities", "GUID", deviceId);
            var patch = Soap(user, "ApplyPatchToMachines", "VulId", vulId, "Option", "REPAIR", "Filter", "\"Computer\".\"Device Name\" = \"" + name + "\"", "reserved", "");

            Assert.Equal("1", Value(found, "Count"));
            Assert.Equal(vulId, Value(found, "VulId"));
            Assert.Equal(vul.ToString(), Value(found, "ID"));
            int task = int.Parse(Value(patch, "TaskID"));
            Assert.True(task > 0, patch.ToString());
            Assert.Equal(computer, TaskMachine(task));
            // The task's script, in the core's scripts folder (\\<core>\ldmain\scripts, db/start-database.sh).
            string ini = System.IO.Path.Combine("/" + DB.db.CoreName, "ldmain", "scripts", vulId + ".ini");
            Assert.Contains("/repair <qt/>vulnerability=" + vulId + "<qt/>", File.ReadAllText(ini));
            File.Delete(ini);
        }

        [Fact]
        public void AStageFromPeerPatchScriptStagesFromPeersOnly()
        {
            ConsoleUser user = SignedInUser("mbsdkstage", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View, CannedRights.Deploy));
            string vulId = "MBSDK-" + Guid.NewGuid().ToString("N").Substring(0, 8);

            Soap(user, "ApplyPatchToMachines", "VulId", vulId, "Option", "STAGEFROMPEER", "Filter", "\"Computer\".\"Device Name\" = \"" + vulId + "\"", "reserved", "");

            string ini = System.IO.Path.Combine("/" + DB.db.CoreName, "ldmain", "scripts", vulId + ".ini");
            Assert.Contains("<qt/> /l /stageOnly /agentbehavior", File.ReadAllText(ini));
            File.Delete(ini);
        }

        [Fact]
        public void MachineDataOfIndentedColumnsCarriesAnAmpersandOnce()
        {
            ConsoleUser user = SignedInUser("mbsdkdata", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View));
            string deviceId, name = UmData.Unique("MBSDK R&D");
            Tests.SoftwareDistributionBusiness.TaskTests.NewComputer(name, out deviceId);

            var data = Soap(user, "GetMachineData", "GUID", deviceId, "ColumnDefXML", "<?xml version=\"1.0\"?>\n<Columns>\n  <Column>\"Computer\".\"Device Name\"</Column>\n</Columns>");

            Assert.Equal(name, Value(data, "Value"));
        }

        [Fact]
        public void AUserSchedulesAPackagesDistributionCreatesATaskAndRunsAScript()
        {
            ConsoleUser user = SignedInUser("mbsdkswd", UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Deploy),
                UmData.Definition(CannedPermissions.ManageScripts, CannedRights.View, CannedRights.Deploy));
            string deviceId, name = UmData.Unique("MBSDKSWD");
            int computer = Tests.SoftwareDistributionBusiness.TaskTests.NewComputer(name, out deviceId);
            string target = "\"Computer\".\"Device Name\" = \"" + name + "\"";
            var package = new CyviVia.ManagementSuite.SoftwareDistribution.Business.Package(DB.ConnectionString)
                { Name = UmData.Unique("MBSDK exe"), Description = "Probe setup", Type = CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.GENERIC_EXE,
                  PrimaryFile = typeof(MBSDKTests).Assembly.Location, ConsoleUserIdn = user.Idn };
            package.CommitNoValidate();
            var method = new CyviVia.ManagementSuite.SoftwareDistribution.Business.DeliveryMethod(DB.ConnectionString)
                { Name = UmData.Unique("MBSDK push"), Type = CyviVia.ManagementSuite.SoftwareDistribution.Business.DELIVERY_METHODS.PUSH, ConsoleUserIdn = user.Idn };
            method.Commit();

            var scheduled = Soap(user, "ScheduleDistribution", "TaskName", name, "PackageName", package.Name, "DeliveryName", method.Name, "StartTime", "start now", "Recurring", "", "Targets", target, "reserved", "");
            var created = Soap(user, "CreateTask", "taskName", name + " later", "deliveryMethodName", method.Name, "packageName", package.Name, "wakeupMachines", false, "commonTask", false, "async", "");
            var script = Soap(user, "ScheduleScript", "TaskName", name + " script", "ScriptName", "inventoryscan", "StartTime", "", "Recurring", "", "Targets", target, "reserved", "");

            int task = int.Parse(Value(scheduled, "TaskID"));
            Assert.True(task > 0, scheduled.ToString());
            Assert.Equal(computer, TaskMachine(task));
            Assert.Equal(package.Id, DB.db.ExecuteScalarP("SELECT PACKAGE_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?", 0, task));
            int later = int.Parse(Value(created, "TaskID"));
            Assert.Equal(name + " later", DB.db.ExecuteRowP("SELECT TASK_NAME FROM LD_TASK WHERE LD_TASK_IDN = ?", later)[0]);
            int scripted = int.Parse(Value(script, "TaskID"));
            Assert.True(scripted > 0, script.ToString());
            Assert.Equal(computer, TaskMachine(scripted));
        }

        [Fact]
        public void ListingTheCustomScriptsDropsAStoredScriptWhoseFileIsGone()
        {
            ConsoleUser user = SignedInUser("mbsdkscripts", UmData.Definition(CannedPermissions.ManageScripts, CannedRights.View));
            int script = DB.db.ExecuteInsertP("Script", new[] { "FileName", "ScriptType", "ConsoleUser_Idn", "Private" }, UmData.Unique("MBSDKgone"), 0, user.Idn, 0);

            Soap(user, "ListCustomScripts");

            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM Script WHERE Script_Idn = ?", script));
        }

        [Fact]
        public void AUserSchedulesATemplatesProvisioningReadsARemoteLogAndItsUserAndScopes()
        {
            ConsoleUser user = SignedInUser("mbsdkosd", UmData.Definition(CannedPermissions.OSDProvisioning, CannedRights.View, CannedRights.Deploy),
                UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.Deploy));
            string deviceId, name = UmData.Unique("MBSDKOSD");
            int computer = Tests.SoftwareDistributionBusiness.TaskTests.NewComputer(name, out deviceId);
            int template = DB.db.ExecuteInsertP("ProvisioningTemplate", new[] { "Name", "ConsoleUser_Idn" }, "Template " + name, user.Idn);
            Scope scope = Biz.LDScope.Add(new Scope { Name = UmData.Unique("MBSDK scope") });
            DB.db.ExecuteInsertP("ConsoleUserScope", new[] { "ConsoleUser_Idn", "Scope_Idn" }, user.Idn, scope.Idn);
            DB.db.ExecuteInsertP("TCPIP", new[] { "Computer_Idn", "HostName" }, computer, "localhost");
            DB.db.ExecuteInsertP("CyviViaManagement", new[] { "Computer_Idn", "ClientPath" }, computer, System.IO.Path.GetTempPath());

            Soap(user, "IsCyviViaUser");
            var templates = Soap(user, "GetProvisioningTemplates");
            var scheduled = Soap(user, "ScheduleProvisioning", "TaskName", name, "templateID", template, "StartTime", "start now", "Targets", "\"Computer\".\"Device Name\" = \"" + name + "\"", "reserved", "");
            var log = Soap(user, "GetRemoteLog", "GUID", deviceId, "Type", "LOG", "Name", "Application", "begin", "", "end", "", "reserved", "");
            string populated = Soap(user, "GetUser").Value;

            Assert.Contains(">Template " + name + "<", templates.ToString());
            int task = int.Parse(Value(scheduled, "TaskID"));
            Assert.True(task > 0, scheduled.ToString());
            Assert.Equal(computer, TaskMachine(task));
            Assert.Equal(task, DB.db.ExecuteScalarP("SELECT LD_Task_Idn FROM ProvisioningTemplate WHERE ProvisioningTemplate_Idn = ?", 0, template));
            // The device's host and agent folder are found; the core's readevent.exe, which the log is
            // read with on the client, is not on this machine, so its copy fails (I/O error).
            Assert.Equal("1803", Value(log, "ExitCode"));
            Assert.Equal(CyviVia.Shared.RAXfer.RAXferStatus.GetStatusString(1803), Value(log, "ReturnVal"));
            Assert.Contains(user.Username, populated);
            Assert.Equal("1," + scope.Idn, Soap(user, "GetScopes", "ConsoleUserIdn", user.Idn).Value);   // scope 1: every new user's
        }

        [Fact]
        public void AUserWithPatchEditRightsSchedulesAGroupRepairAsAPolicyAndGetsItsPackageAndTask()
        {
            // The package is the core's runner, http://<core>/cyvivia/files/ldrunner.exe, served through the front on port 80.
            Tests.MobileWcfServicePart.MobilityHost.EnsureRunning();
            ConsoleUser user = SignedInUser("mbsdkrepair", UmData.Definition(CannedPermissions.PatchAndCompliance, CannedRights.View, CannedRights.Edit));
            string name = UmData.Unique("MBSDK repair");
            var group = CyviVia.ManagementSuite.PatchBiz.CustomVulnerabilityGroup.GetRoot().NewGroup(name);
            int behavior = DB.db.ExecuteInsertP("AgentBehavior", new[] { "BehaviorType", "Name", "Guid" }, (int)BehaviorTypeEnum.Agent, name, Guid.NewGuid().ToString());

            var scheduled = Soap(user, "SchedulePatch", "taskName", name, "groupName", name, "deliveryOption", "POLICY", "repairOption", "REPAIR", "agentBehavior", behavior, "reserved", "");

            int task = int.Parse(Value(scheduled, "TaskID"));
            Assert.True(task > 0, scheduled.ToString());
            var package = DB.db.ExecuteRowP("SELECT p.COMMAND_LINE, t.DELIVERYMETHOD_IDN FROM PACKAGE p, LD_TASK t WHERE t.LD_TASK_IDN = ? AND t.PACKAGE_IDN = p.PACKAGE_IDN", task);
            Assert.Contains("/repair \"group=" + group.ID + "\"", package[0].ToString());
            Assert.True(Convert.ToInt32(package[1]) > 0);
        }
    }
}
