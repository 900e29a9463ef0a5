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
    /// 037 on the web host (mbsdkservice/msgsdk.asmx, HTTP GET), its callers signed in with basic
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

            // Refused: the rights lookup of a user without any fails, and the call with it.
            Get(nobody, "IsCyviViaUser", "", out body);
            Assert.DoesNotContain(">true<", body);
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
    }
}
