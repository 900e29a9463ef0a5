using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.CoreSecure
{
    /// <summary>
    /// 013's remote local account service on the suite's web host (web/start-web.sh), which runs the agent's
    /// account program (stubs/RAXFerAPI/localaccounts.sh) on this machine: its accounts and groups change for real,
    /// so the web host runs as root.
    /// </summary>
    public class RemoteManageAccountTests
    {
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        static readonly string Tool;

        static RemoteManageAccountTests()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "web", "start-web.sh"))) root = Path.GetDirectoryName(root);
            Tool = Path.Combine(root, "stubs", "RAXFerAPI", "localaccounts.sh");
        }

        /// <summary>Calls a job on this machine's agent; answers the program's output (the transfer must succeed).</summary>
        static string Job(string op, string args)
        {
            XElement response = CoreSecureTests.Call("../LDRemoteManageAccount/LDRemoteManageAccount.asmx", op,
                "<command>" + Tool + "</command><hostIP>127.0.0.1</hostIP>" + args);
            Assert.Equal("0", response.Element(Tempuri + op + "Result").Value);
            return response.Element(Tempuri + "output").Value;
        }

        static string Entry(string file, string name)
        {
            return File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(name + ":"));
        }

        static string Unique()
        {
            return "i24d" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static void Remove(string tool, string name)
        {
            using (Process p = Process.Start(new ProcessStartInfo(tool, name) { UseShellExecute = false, RedirectStandardError = true }))
                p.WaitForExit();
        }

        static string AddUser(string name, string description)
        {
            return Job("AddLocalAccountByHostIP", "<userName>" + name + "</userName><fullName>I24d Tester</fullName><description>" + description
                + "</description><password>Pw-1234</password><mustChangePassword>false</mustChangePassword><notChangePassword>false</notChangePassword>"
                + "<passwordNeverExpire>true</passwordNeverExpire><accountDisabled>true</accountDisabled>");
        }

        [Fact]
        public void ThisMachinesAccountsAndGroupsAreListed()
        {
            string[] lines = Job("QueryLocalAccountInformationByHostIP", "").Split('\n');
            string[] users = lines.Where(l => l.StartsWith("USER\t")).Select(l => l.Split('\t')[1]).ToArray();
            Assert.Equal(File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')[0]), users);
            string[] groups = lines.Where(l => l.StartsWith("GROUP\t")).Select(l => l.Split('\t')[1]).ToArray();
            Assert.Equal(File.ReadAllLines("/etc/group").Select(l => l.Split(':')[0]), groups);
        }

        [Fact]
        public void AnAccountIsAddedRenamedAndDeleted()
        {
            string name = Unique(), renamed = Unique();
            try
            {
                // The caller's quotes and backslashes reach the account as given.
                Assert.Equal("OK", AddUser(name, "made by \"test\" in share\\tmp").Trim());
                Assert.Equal("I24d Tester,,,,made by \"test\" in share\\tmp", Entry("/etc/passwd", name).Split(':')[4]);
                string[] shadow = Entry("/etc/shadow", name).Split(':');
                Assert.StartsWith("$", shadow[1]);
                Assert.Equal("1", shadow[7]);
                // An existing name is refused with the system's message.
                Assert.StartsWith("ERROR: useradd", AddUser(name, ""));

                Assert.Equal("OK", Job("RenameLocalAccountByHostIP", "<username>" + name + "</username><newname>" + renamed + "</newname>").Trim());
                Assert.Null(Entry("/etc/passwd", name));
                Assert.NotNull(Entry("/etc/passwd", renamed));

                Assert.Equal("OK", Job("DeleteLocalAccountByHostIP", "<userName>" + renamed + "</userName>").Trim());
                Assert.Null(Entry("/etc/passwd", renamed));
            }
            finally
            {
                Remove("/usr/sbin/userdel", name);
                Remove("/usr/sbin/userdel", renamed);
                Remove("/usr/sbin/groupdel", name);
            }
        }

        [Fact]
        public void AGroupGainsAndLosesMembers()
        {
            string user = Unique(), other = Unique(), group = Unique();
            try
            {
                Assert.Equal("OK", AddUser(user, "").Trim());
                Assert.Equal("OK", AddUser(other, "").Trim());
                Assert.Equal("OK", Job("AddLocalGroupByHostIP", "<groupname>" + group + "</groupname><comment>i24d</comment><addMemberString>"
                    + user + "," + other + "</addMemberString><removeMemberString></removeMemberString>").Trim());
                Assert.Equal(user + "," + other, Entry("/etc/group", group).Split(':')[3]);

                Assert.Equal("OK", Job("EditLocalGroupByHostIP", "<groupname>" + group + "</groupname><comment /><addMemberString></addMemberString>"
                    + "<removeMemberString>" + user + "</removeMemberString>").Trim());
                Assert.Equal(other, Entry("/etc/group", group).Split(':')[3]);

                Assert.Equal("OK", Job("DeleteLocalGroupByHostIP", "<groupname>" + group + "</groupname>").Trim());
                Assert.Null(Entry("/etc/group", group));
            }
            finally
            {
                Remove("/usr/sbin/groupdel", group);
                Remove("/usr/sbin/userdel", user);
                Remove("/usr/sbin/userdel", other);
            }
        }
    }
}
