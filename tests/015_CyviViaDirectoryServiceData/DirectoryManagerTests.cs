using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using CyviVia.DirectoryService.Data;
using CyviVia.ManagementSuite.Database;
using Interop.DRMANAPILib;
using Xunit;

namespace Tests.DirectoryServiceData
{
    /// <summary>
    /// Needs db/start-database.sh and ldap/start-directory.sh (slapd on 127.0.0.1, base
    /// dc=suite,dc=test, its administrator and the users, groups and computers of ldap/directory.ldif).
    /// </summary>
    [Collection("SuiteDatabase")]
    public class DirectoryManagerTests : IDisposable
    {
        internal const string Base = "dc=suite,dc=test";
        internal const string Url = "LDAP://127.0.0.1/" + Base;
        internal const string Admin = "cn=admin," + Base;
        internal const string AdminPassword = "DirAdmin1";

        internal static string ConnectionString { get { return CyviViaDatabase.Get().ConnectionString; } }

        internal static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static readonly List<int> Added = new List<int>();

        /// <summary>Adds a directory server row through the data layer and returns its id.</summary>
        internal static int AddServer(string url, string password = AdminPassword)
        {
            Assert.True(new DirectoryManager(ConnectionString).AddLDAPServer(url, Admin, password));
            int id = CyviViaDatabase.Get().ExecuteScalarP("select max(APM_LDAP_SERVER_IDN) from APM_LDAP_SERVER where LDAP_SERVER_URL = ?", url);
            Added.Add(id);
            return id;
        }

        /// <summary>Deletes the servers (and their queries) the tests added.</summary>
        internal static void DeleteAdded()
        {
            foreach (int id in Added) new DirectoryManager(ConnectionString).DeleteLDAPServer(id);
            Added.Clear();
        }

        public void Dispose() { DeleteAdded(); }

        [Fact]
        public void AddsAServerWithItsPasswordEncryptedAndSavesAQueryForIt()
        {
            DirectoryManager dm = new DirectoryManager(ConnectionString);
            string url = Url + "?" + Unique("add");
            int id = AddServer(url);
            string name = Unique("Query015");
            string error;

            Assert.True(dm.SaveQuery(ConnectionString, id, name, "LDAP://127.0.0.1/ou=People," + Base, "(objectClass=user)", out error));

            Assert.Equal("", error);
            DataRow row = CyviViaDatabase.Get().ExecuteRowP("select * from APM_LDAP_SERVER where APM_LDAP_SERVER_IDN = ?", id);
            Assert.NotEqual(AdminPassword, row["LDAP_PASSWORD"].ToString());
            Assert.Equal(AdminPassword, new drmanapiclassClass().DecryptPassword(row["LDAP_PASSWORD"].ToString()));
            int queryId = 0;
            foreach (System.Collections.DictionaryEntry q in dm.GetQueriesForLdapServer(ConnectionString, id))
            {
                if ((string)q.Value == name) queryId = (int)q.Key;
            }
            int server;
            string queryName, root, filter;
            dm.GetQuery(ConnectionString, queryId, out server, out queryName, out root, out filter);
            Assert.Equal(new object[] { id, name, "LDAP://127.0.0.1/ou=People," + Base, "(objectClass=user)" }, new object[] { server, queryName, root, filter });
            Assert.True(dm.GetQueries(ConnectionString).Contains(queryId));
        }

        [Fact]
        public void ASecondQueryOfTheSameNameIsRefusedEvenForAnotherServer()
        {
            DirectoryManager dm = new DirectoryManager(ConnectionString);
            int first = AddServer(Url + "?" + Unique("dup1")), second = AddServer(Url + "?" + Unique("dup2"));
            string name = Unique("Same015"), error;

            Assert.True(dm.SaveQuery(ConnectionString, first, name, Url, "(cn=a)", out error));
            Assert.False(dm.SaveQuery(ConnectionString, second, name, Url, "(cn=b)", out error));

            Assert.Equal("Query name already exists", error);
            Assert.Empty(dm.GetQueriesForLdapServer(ConnectionString, second));
        }

        [Fact]
        public void ModifyQueryChangesNameAndFilterButKeepsServerAndRoot()
        {
            DirectoryManager dm = new DirectoryManager(ConnectionString);
            int id = AddServer(Url + "?" + Unique("mod"));
            string name = Unique("Mod015"), renamed = Unique("Renamed015"), error;
            dm.SaveQuery(ConnectionString, id, name, "LDAP://127.0.0.1/ou=Groups," + Base, "(cn=a)", out error);
            int queryId = CyviViaDatabase.Get().ExecuteScalarP("select APM_POLICY_QUERY_IDN from APM_POLICY_QUERY where QUERY_NAME = ?", name);

            dm.ModifyQuery(ConnectionString, queryId, renamed, "(cn=b)");

            int server;
            string queryName, root, filter;
            dm.GetQuery(ConnectionString, queryId, out server, out queryName, out root, out filter);
            Assert.Equal(new object[] { id, renamed, "LDAP://127.0.0.1/ou=Groups," + Base, "(cn=b)" }, new object[] { server, queryName, root, filter });
        }

        [Fact]
        public void UpdateRewritesTheServerAndDeleteTakesItsQueriesAlong()
        {
            DirectoryManager dm = new DirectoryManager(ConnectionString);
            int id = AddServer(Url + "?" + Unique("upd"));
            string newUrl = Url + "?" + Unique("moved"), error;
            dm.SaveQuery(ConnectionString, id, Unique("Del015"), Url, "(cn=*)", out error);

            Assert.True(dm.UpdateLDAPServer(id, newUrl, "cn=other," + Base, "secret2"));
            string url;
            Assert.True(dm.GetLDAPServer(id, out url));
            Assert.Equal(newUrl, url);
            Assert.Equal("secret2", new drmanapiclassClass().DecryptPassword(
                CyviViaDatabase.Get().ExecuteRowP("select * from APM_LDAP_SERVER where APM_LDAP_SERVER_IDN = ?", id)["LDAP_PASSWORD"].ToString()));

            dm.DeleteLDAPServer(id);

            Assert.False(dm.GetLDAPServer(id, out url));
            Assert.Equal("", url);
            Assert.Equal(0, CyviViaDatabase.Get().ExecuteScalarP("select count(*) from APM_POLICY_QUERY where LDAP_SERVER_DBID = ?", id));
        }

        [Fact]
        public void TasksAreCountedAndNamedOnlyForDirectoryQueriesOfThatId()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            int queryId = 900000 + new Random().Next(99999);
            string task = Unique("Task015");
            int taskId = db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "QUERY_TYPE", "QUERY_IDN" }, task, 2, queryId);
            db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "QUERY_TYPE", "QUERY_IDN" }, Unique("Db015"), 1, queryId);
            db.ExecuteInsertP("ScheduledQueries", new[] { "LD_TASK_IDN", "QUERY_IDN", "QUERY_TYPE" }, taskId, queryId, 2);

            Assert.Equal(1, new DirectoryManager(ConnectionString).GetTaskCountByQueryId(queryId));
            DataTable names = DirectoryManager.GetTasksByQuery(ConnectionString, 2, queryId);
            Assert.Equal(task, Assert.Single(names.Rows.Cast<DataRow>())["TASK_NAME"].ToString());
            Assert.Empty(DirectoryManager.GetTasksByQuery(ConnectionString, 1, queryId).Rows);
        }

        [Fact]
        public void ValidatesBrowsesAndQueriesTheDirectory()
        {
            DirectoryManager dm = new DirectoryManager();

            Assert.True(dm.ValidateConnection(Url, Admin, AdminPassword));
            Array children = dm.ListSubNodes(Url, Admin, new drmanapiclassClass().EncryptPassword(AdminPassword));
            Array found = dm.ShowQueryResults("LDAP://127.0.0.1/ou=People," + Base, "(&(objectClass=user)(mail=*))", Admin, new drmanapiclassClass().EncryptPassword(AdminPassword));

            foreach (string ou in new[] { "People", "Groups", "Computers" })
                Assert.Contains("LDAP://127.0.0.1/ou=" + ou + "," + Base, children.Cast<object>());
            Assert.Equal(new object[] { "alice", "bob" }, new[] { found.GetValue(0, 0), found.GetValue(0, 1) });
            Assert.Equal(new object[] { "user", "user" }, new[] { found.GetValue(1, 0), found.GetValue(1, 1) });
            Assert.Equal(2, found.Length / 2);
            Assert.True(dm.IsLdapUser("user"));
            Assert.True(dm.IsLdapMachine("computer"));
            Assert.False(dm.IsLdapUser("group"));
        }

        [Fact]
        public void ValidationIsFalseForAMissingEntryAndAWrongPasswordReachesTheCaller()
        {
            DirectoryManager dm = new DirectoryManager();

            Assert.False(dm.ValidateConnection("LDAP://127.0.0.1/ou=Nobody," + Base, Admin, AdminPassword));
            Assert.Throws<COMException>(() => dm.ValidateConnection(Url, Admin, "wrong"));
        }

        [Fact]
        public void ListsTheAttributeNamesUsedBelowAQueryRoot()
        {
            Array columns = new DirectoryManager().ListAttributes(Url, Admin, new drmanapiclassClass().EncryptPassword(AdminPassword), "LDAP://127.0.0.1/ou=Computers," + Base);
            object[] names = Enumerable.Range(0, columns.Length / 2).Select(i => columns.GetValue(0, i)).ToArray();

            Assert.Contains("sAMAccountName", names);
            Assert.Contains("objectSid", names);
            Assert.DoesNotContain("mail", names);
        }
    }
}
