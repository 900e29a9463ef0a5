using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyviVia.DirectoryService.Business;
using CyviVia.ManagementSuite.Database;
using Interop.DRMANAPILib;
using Xunit;

namespace Tests.DirectoryServiceBusiness
{
    /// <summary>
    /// Needs db/start-database.sh and ldap/start-directory.sh (slapd on 127.0.0.1 with the entries
    /// of ldap/directory.ldif under dc=suite,dc=test).
    /// </summary>
    [Collection("SuiteDatabase")]
    public class DirectoryBusinessTests
    {
        internal const string Base = "dc=suite,dc=test";
        internal const string Url = "LDAP://127.0.0.1/" + Base;
        /// <summary>The test directory as ldap/start-directory.sh registers it: by its domain name.</summary>
        internal const string Domain = "LDAP://suite.test";
        internal const string Admin = "cn=admin," + Base;
        internal const string AdminPassword = "DirAdmin1";
        internal const string AdminsSid = "S-1-5-21-1000-2000-3000-1201";

        internal static string Cs { get { return CyviViaDatabase.Get().ConnectionString; } }

        internal static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>The id of the directory server row of the test directory, which ldap/start-directory.sh registers.</summary>
        internal static int ServerId()
        {
            return new DirectoryManager().FindLDAPServer(Cs, Domain);
        }

        private static DirectoryManager.LDAPServerInfo Info(string url, string password)
        {
            DirectoryManager.LDAPServerInfo info = new DirectoryManager().CreateLDAPServerInfo();
            info.LDAPServer = url;
            info.userName = Admin;
            info.password = new drmanapiclassClass().EncryptPassword(password);
            return info;
        }

        [Fact]
        public void AddsAServerUnderItsLdapPathRefusesItTwiceAndDeletesItWithItsDirectoryRows()
        {
            DirectoryManager dm = new DirectoryManager();
            string host = "127.0.0.1/ou=" + Unique("Dir061") + "," + Base;
            CyviViaDatabase db = CyviViaDatabase.Get();
            int ad = db.ExecuteInsertP("ActiveDirectory", new[] { "ServicePath" }, "LDAP://" + host);
            int group = db.ExecuteInsertP("ActiveDirectoryGroup", new[] { "ActiveDirectory_Idn" }, ad);
            db.ExecuteInsertP("ActiveDirectoryScope", new[] { "ActiveDirectoryGroup_Idn", "Scope_Idn" }, group, 77);

            Assert.True(dm.AddLDAPServer(Cs, host, Admin, AdminPassword));
            FriendlyException twice = Assert.Throws<FriendlyException>(() => dm.AddLDAPServer(Cs, "LDAP://" + host.ToUpper(), Admin, AdminPassword));
            Assert.Contains("A directory with this name already exists.", twice.Message);
            int id = dm.FindLDAPServer(Cs, host);
            Assert.True(dm.GetLDAPServer(Cs, id));
            Assert.Equal(host, dm.LDAPServer);
            ArrayList servers = dm.LoadLDAPServers(Cs);
            string[] urls = servers.Cast<DirectoryManager.LDAPServerInfo>().Select(s => s.LDAPServer).ToArray();
            Assert.Equal(urls.OrderBy(u => u, StringComparer.CurrentCulture).ToArray(), urls);
            Assert.Contains("LDAP://" + host, urls);

            dm.DeleteLDAPServer(Cs, "LDAP://" + host);

            Assert.Equal(0, dm.FindLDAPServer(Cs, host));
            Assert.Equal(0, db.ExecuteScalarP("select count(*) from ActiveDirectory where ActiveDirectory_Idn = ?", ad));
            Assert.Equal(0, db.ExecuteScalarP("select count(*) from ActiveDirectoryScope where ActiveDirectoryGroup_Idn = ?", group));
        }

        [Fact]
        public void ValidatesAStoredServerWithItsDecryptedPasswordOnly()
        {
            DirectoryManager dm = new DirectoryManager();
            string url = Url + "?" + Unique("nopw");
            new CyviVia.DirectoryService.Data.DirectoryManager(Cs).AddLDAPServer(url, Admin, "");
            int noPassword = dm.FindLDAPServer(Cs, url);

            Assert.True(dm.ValidateConnection(ServerId()));
            Assert.Equal(AdminPassword, dm.ValidatePWD(ServerId()));
            Assert.False(dm.ValidateConnection(noPassword));
            Assert.False(dm.ValidateConnection(-5));
            Assert.False(dm.ValidateConnection("127.0.0.1/" + Base, Admin, "wrong"));
            Assert.True(dm.ValidateConnection("127.0.0.1/" + Base, Admin, AdminPassword));
            dm.DeleteLDAPServer(Cs, noPassword);
        }

        [Fact]
        public void BrowsesTheTreeWithUserAndMachineFlagsAndListsAttributes()
        {
            ArrayList top = DirectoryManager.ListSubNodes(Info(Url, AdminPassword));
            DirectoryManager.Node computers = top.Cast<DirectoryManager.Node>().Single(n => n.name == "ou=Computers");
            DirectoryManager.Node people = top.Cast<DirectoryManager.Node>().Single(n => n.name == "ou=People");

            Assert.Equal(new[] { "cn=PC01", "cn=PC02" }, computers.childNodes.Cast<DirectoryManager.Node>().Select(n => n.name).ToArray());
            Assert.True(computers.childNodes.Cast<DirectoryManager.Node>().All(n => n.isMachine && !n.isUser && n.IsIndividualTarget));
            Assert.True(people.childNodes.Cast<DirectoryManager.Node>().All(n => n.isUser && n.type == "user"));
            Assert.Null(DirectoryManager.ListSubNodes(Info(Url, AdminPassword), false).Cast<DirectoryManager.Node>().First().childNodes);
            Assert.Contains("member", DirectoryManager.ListAttributes(Info(Url, AdminPassword), "LDAP://127.0.0.1/ou=Groups," + Base).Cast<string>());
            Assert.Throws<FriendlyException>(() => DirectoryManager.ListSubNodes(Info(Url, "wrong")));
        }

        /// <summary>Rooted at the registered directory itself (LDAP://suite.test, the root of its tree in the browse).</summary>
        [Fact]
        public void QueriesAndListsAttributesRootedAtTheRegisteredDirectory()
        {
            ArrayList users = DirectoryManager.ShowQueryResults(Domain, "(objectClass=user)", Admin, new drmanapiclassClass().EncryptPassword(AdminPassword));

            Assert.Subset(new HashSet<string>(users.Cast<string>()), new HashSet<string> { "alice", "bob", "carol" });
            Assert.Contains("member", DirectoryManager.ListAttributes(Info(Domain, AdminPassword), Domain).Cast<string>());
        }

        [Fact]
        public void SavesAQueryFromComparisonsRunsItAndRefusesToDeleteItWhileATaskUsesIt()
        {
            int server = ServerId();
            string name = Unique("Query061");
            DirectoryManager.SaveQuery(Cs, server, name, "LDAP://127.0.0.1/" + Base, new ArrayList { "objectClass=user", "AND cn=a*", "OR cn=PC01" });
            int queryId = (int)DirectoryManager.GetQueries(Cs).Cast<DictionaryEntry>().Single(q => (string)q.Value == name).Key;
            int serverOut;
            string nameOut, root, filter;
            DirectoryManager.GetQuery(Cs, queryId, out serverOut, out nameOut, out root, out filter);

            Assert.Equal("(|(&(objectClass=user)(cn=a*))(cn=PC01))", filter);
            Assert.Equal(new[] { "alice", "PC01$" }, DirectoryManager.ShowQueryResults(root, filter, Admin, new drmanapiclassClass().EncryptPassword(AdminPassword)).Cast<string>().ToArray());
            Assert.Throws<FriendlyException>(() => DirectoryManager.SaveQuery(Cs, server, name, root, "(cn=x)"));

            CyviViaDatabase db = CyviViaDatabase.Get();
            string task = Unique("Task061");
            int taskId = db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME" }, task);
            int link = db.ExecuteInsertP("ScheduledQueries", new[] { "LD_TASK_IDN", "QUERY_IDN", "QUERY_TYPE" }, taskId, queryId, (int)TaskType.LDAPQuery);
            FriendlyException used = Assert.Throws<FriendlyException>(() => DirectoryManager.DeleteQuery(Cs, queryId));
            Assert.IsType<CantDeleteQueryUsedByTask>(used.InnerException);
            Assert.Contains(task, used.Message);

            db.ExecuteDelete("ScheduledQueries", link);
            DirectoryManager.DeleteQuery(Cs, queryId);
            Assert.False(DirectoryManager.GetQueries(Cs).Contains(queryId));
        }

        [Fact]
        public void BuildsLdapFiltersFromComparisonsGroupingOperatorsLeftToRight()
        {
            Assert.Equal("", DirectoryManager.BuildLDAPQuery(new ArrayList()));
            Assert.Equal("(cn=a)", DirectoryManager.BuildLDAPQuery(new ArrayList { "cn=a" }));
            Assert.Equal("(&(cn=a)(cn=b)(cn=c))", DirectoryManager.BuildLDAPQuery(new ArrayList { "cn=a", "AND cn=b", "AND cn=c" }));
            Assert.Equal("(|(cn=a)(cn=b)(cn=c))", DirectoryManager.BuildLDAPQuery(new ArrayList { "cn=a", "OR cn=b", "OR cn=c" }));
            Assert.Equal("(&(|(cn=a)(cn=b))(cn=c))", DirectoryManager.BuildLDAPQuery(new ArrayList { "cn=a", "OR cn=b", "AND cn=c" }));
        }

        [Fact]
        public void ListsAGroupsMembersAsContextQualifiedNamesFlaggingGroups()
        {
            Hashtable members = new DirectoryManager().GetGroupMembers(AdminsSid, ServerId());

            Assert.Equal(2, members.Count);
            // Keys are "<server>/<base>\\<name>"; the server part is the stored server's name.
            var byName = new Hashtable();
            foreach (DictionaryEntry e in members) byName[((string)e.Key).Substring(((string)e.Key).LastIndexOf('\\') + 1)] = e.Value;
            Assert.Equal(false, byName["alice"]);
            Assert.Equal(true, byName["Helpdesk"]);
            Assert.Empty(new DirectoryManager().GetGroupMembers(AdminsSid, 0));
        }

        [Fact]
        public void FindsPrincipalsOnOneStoredServerByEachIdentityType()
        {
            DirectoryManager dm = new DirectoryManager();
            var alice = (System.DirectoryServices.AccountManagement.UserPrincipal)dm.GetPrincipal("alice", System.DirectoryServices.AccountManagement.IdentityType.SamAccountName, ServerId());

            Assert.Equal("S-1-5-21-1000-2000-3000-1101", alice.Sid.Value);
            Assert.Equal(new[] { "Alice Anders", "alice@suite.test" }, new[] { alice.DisplayName, alice.EmailAddress });
            Assert.IsType<System.DirectoryServices.AccountManagement.GroupPrincipal>(dm.GetPrincipal(AdminsSid, System.DirectoryServices.AccountManagement.IdentityType.Sid, ServerId()));
            Assert.Null(dm.GetPrincipal("nobody", System.DirectoryServices.AccountManagement.IdentityType.SamAccountName, ServerId()));
            Assert.Null(dm.GetPrincipal("alice", System.DirectoryServices.AccountManagement.IdentityType.SamAccountName, -1));
            Assert.Null(dm.GetPrincipal("alice", System.DirectoryServices.AccountManagement.IdentityType.SamAccountName, true));
            Assert.Equal("", DirectoryManager.GetLocalMachineGroupSid("Helpdesk"));
        }
    }
}
