using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Microsoft.Win32;
using Tests.SoftwareDistributionBusiness;
using Xunit;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;

namespace Tests.ApmService
{
    /// <summary>
    /// The APM policy web services on the suite's web host (web/start-web.sh) and the database of
    /// db/start-database.sh: a device asks for its policies and its signed remote operations.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class ApmServiceTests
    {
        const string Site = "http://127.0.0.1:18080/cyvivia/managementsuite/apmservice/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";

        static XElement Call(string asmx, string op, string args)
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

        /// <summary>A policy-supported push of a package to one new device, made available to pull (status 12).</summary>
        static int NewPolicyTask(int owner, int computer, out string packageName)
        {
            Package package = new Package(DB.ConnectionString);
            package.Name = packageName = Tools.Unique("apm");
            package.Description = "Policy probe";
            package.Type = TYPES.GENERIC_EXE;
            package.PrimaryFile = typeof(ApmServiceTests).Assembly.Location.Replace(".dll", ".exe");
            package.ConsoleUserIdn = owner;
            package.CommitNoValidate();

            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Name = Tools.Unique("policy");
            method.Type = DELIVERY_METHODS.PUSH_AND_PULL;
            method.ConsoleUserIdn = owner;
            method.Commit();

            SoftwareDistributionTask task = new SoftwareDistributionTask(DB.ConnectionString, owner);
            task.Name = Tools.Unique("task");
            task.Package = package;
            task.DeliveryMethod = method;
            task.Commit();
            task.AddMachines(new[] { computer });
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = 12 WHERE LD_TASK_IDN = ?", task.Id);
            return task.Id;
        }

        [Fact]
        public void ADeviceGetsItsPolicyWithItsCommandLineAndItsRemoteOperationSignedByTheCore()
        {
            string deviceId;
            int owner = Tools.NewOwner();
            int computer = TaskTests.NewComputer(Tools.Unique("APM"), out deviceId);
            string packageName;
            int task = NewPolicyTask(owner, computer, out packageName);
            DB.db.ExecuteNonQueryP("INSERT INTO ApmCommandLines (LD_TASK_IDN, VERSION, CMDLINE) VALUES (?, ?, ?)", task, 0, "sdclient.exe /policy " + task);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET REMOTE_OBJECT_NAME = ?, REMOTE_OBJECT_HASH = ? WHERE LD_TASK_IDN = ?", "task" + task + ".xml", "ABC123", task);

            XElement policy = Call("ApmService.asmx", "GetPolicies", "<id>" + deviceId + "</id>")
                .Descendants(Tempuri + "ClientResponse").Single();
            Assert.Equal("MACHINE", (string)policy.Element(Tempuri + "category"));
            Assert.Equal(packageName, (string)policy.Element(Tempuri + "name"));
            Assert.Equal("sdclient.exe /policy " + task, (string)policy.Element(Tempuri + "commandline"));

            XElement reply = Call("PolicyRequest.asmx", "RequestRemoteOperations", "<nonce>client-nonce</nonce><inventoryId>" + deviceId + "</inventoryId>");
            XElement operation = reply.Descendants(Tempuri + "RemoteOperationInformation").Single();
            Assert.Equal("task" + task + ".xml", (string)operation.Element(Tempuri + "filename"));
            Assert.Equal(deviceId, (string)operation.Element(Tempuri + "target"));
            string serverNonce = (string)reply.Element(Tempuri + "serverNonce");
            XElement signature = reply.Descendants(Tempuri + "SignatureInformation").Single();

            string folder;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
                folder = (string)key.GetValue("SigningCertificates");
            var certificate = new X509Certificate2(Path.Combine(folder, "core.crt"));
            Assert.Equal(certificate.Thumbprint, (string)signature.Element(Tempuri + "certHash"));
            byte[] signed = Convert.FromBase64String((string)signature.Element(Tempuri + "signatureData"));
            string contents = "task" + task + ".xml" + "ABC123" + deviceId;
            RSA rsa = certificate.GetRSAPublicKey();
            Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("client-nonce" + serverNonce + contents), signed, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            // A reply replayed to another request (another client nonce) fails the check.
            Assert.False(rsa.VerifyData(Encoding.UTF8.GetBytes("other-nonce" + serverNonce + contents), signed, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void ATaskLimitedToAllowedMachinesReachesOnlyThemAndAnUnknownDeviceGetsTheErrorReply()
        {
            string deviceId, packageName;
            int owner = Tools.NewOwner();
            int computer = TaskTests.NewComputer(Tools.Unique("APM"), out deviceId);
            int task = NewPolicyTask(owner, computer, out packageName);
            DB.db.ExecuteNonQueryP("INSERT INTO ApmCommandLines (LD_TASK_IDN, VERSION, CMDLINE) VALUES (?, ?, ?)", task, 0, "sdclient.exe /policy " + task);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET LIMITBYALLOWEDMACHINES = 1 WHERE LD_TASK_IDN = ?", task);

            Assert.Equal("ERROR", (string)Call("ApmService.asmx", "GetPolicies", "<id>" + deviceId + "</id>")
                .Descendants(Tempuri + "category").Single());

            DB.db.ExecuteNonQueryP("INSERT INTO TaskAllowedMachines (LD_TASK_IDN, COMPUTER_IDN) VALUES (?, ?)", task, computer);
            XElement policy = Call("ApmService.asmx", "GetPolicies", "<id>" + deviceId + "</id>")
                .Descendants(Tempuri + "ClientResponse").Single();
            Assert.Equal(packageName, (string)policy.Element(Tempuri + "name"));

            Assert.Equal("ERROR", (string)Call("ApmService.asmx", "GetPolicies", "<id>{NO-SUCH-DEVICE}</id>")
                .Descendants(Tempuri + "category").Single());
        }

        [Fact]
        public void ATaskForADirectoryUserReachesTheDeviceThatUserSignsInOnAsAUserPolicy()
        {
            string deviceId, packageName, other;
            int owner = Tools.NewOwner();
            int computer = TaskTests.NewComputer(Tools.Unique("APM"), out deviceId);
            int task = NewPolicyTask(owner, TaskTests.NewComputer(Tools.Unique("APM"), out other), out packageName);
            DB.db.ExecuteNonQueryP("INSERT INTO ApmCommandLines (LD_TASK_IDN, VERSION, CMDLINE) VALUES (?, ?, ?)", task, 0, "sdclient.exe /policy " + task);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET REMOTE_OBJECT_NAME = ?, REMOTE_OBJECT_HASH = ?, SCOPEUSER_IDN = ? WHERE LD_TASK_IDN = ?", "task" + task + ".xml", "DEF456", owner, task);
            // The task's owner sees the device through a scope of its own; the task targets a directory user.
            int scope = DB.db.ExecuteInsertP("Scope", new[] { "Name", "ScopeType" }, new object[] { Tools.Unique("scope"), 0 });
            DB.db.ExecuteNonQueryP("INSERT INTO ScopeComputer (Scope_Idn, Computer_Idn) VALUES (?, ?)", scope, computer);
            DB.db.ExecuteNonQueryP("INSERT INTO ConsoleUserScope (ConsoleUser_Idn, Scope_Idn) VALUES (?, ?)", owner, scope);
            string user = "CN=" + Tools.Unique("alice") + ",OU=Probe";
            int ldapUser = DB.db.ExecuteInsertP("APM_POLICY_USERS", new[] { "USER_NAME", "OBJECT_TYPE" }, new object[] { user, (int)CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.USER });
            DB.db.ExecuteNonQueryP("INSERT INTO LD_LDAP_TARGETS (LD_TASK_IDN, APM_POLICY_USERS_IDN) VALUES (?, ?)", task, ldapUser);

            XElement policy = Call("ApmService.asmx", "GetPolicies", "<id>" + deviceId + "</id><ldapInfo><string>" + user + "</string></ldapInfo>")
                .Descendants(Tempuri + "ClientResponse").Single();
            Assert.Equal("USER", (string)policy.Element(Tempuri + "category"));
            Assert.Equal(packageName, (string)policy.Element(Tempuri + "name"));

            XElement operation = Call("PolicyRequest.asmx", "RequestRemoteOperations", "<nonce>n</nonce><inventoryId>" + deviceId + "</inventoryId><ldapUser>" + user + "</ldapUser>")
                .Descendants(Tempuri + "RemoteOperationInformation").Single();
            Assert.Equal("task" + task + ".xml", (string)operation.Element(Tempuri + "filename"));
            Assert.Equal(user, (string)operation.Element(Tempuri + "target"));
        }

        [Fact]
        public void ADelegatedTaskForADirectoryUserWithNoMachineLimitSetReachesItsRemoteOperation()
        {
            string deviceId;
            TaskTests.NewComputer(Tools.Unique("APM"), out deviceId);
            string user = "CN=" + Tools.Unique("dave") + ",OU=Probe";
            int ldapUser = DB.db.ExecuteInsertP("APM_POLICY_USERS", new[] { "USER_NAME", "OBJECT_TYPE" }, new object[] { user, (int)CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.USER });
            // A delegated task as a rollup core stores it: LimitByAllowedMachines left unset.
            int delegated = DB.db.ExecuteInsertP("DelegatedTask", new[] { "TaskStatus", "PackageName", "PackageType", "APMType", "APMFrequency", "APMPeriodicPeriod", "REMOTE_OBJECT_NAME", "REMOTE_OBJECT_HASH" },
                new object[] { 12, Tools.Unique("delegated"), 0, 0, 0, 0, "delegated.xml", "D1" });
            DB.db.ExecuteNonQueryP("INSERT INTO DelegatedLDAPTargets (DelegatedTask_IDN, APM_POLICY_USERS_IDN) VALUES (?, ?)", delegated, ldapUser);

            XElement operation = Call("PolicyRequest.asmx", "RequestRemoteOperations", "<nonce>n</nonce><inventoryId>" + deviceId + "</inventoryId><ldapUser>" + user + "</ldapUser>")
                .Descendants(Tempuri + "RemoteOperationInformation").Single();
            Assert.Equal("delegated.xml", (string)operation.Element(Tempuri + "filename"));
            Assert.Equal(user, (string)operation.Element(Tempuri + "target"));
        }
    }
}
