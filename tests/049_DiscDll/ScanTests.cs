using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using _DiscDll;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using INIReaderAPI;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.DiscDllPart
{
    /// <summary>Scans of this machine's own network, started from the dialog as a user starts them.</summary>
    [Collection("SuiteDatabase")]
    public class ScanTests
    {
        private const string LdapAdmin = "cn=admin,dc=suite,dc=test";
        private const string LdapPassword = "DirAdmin1";
        private const string LdapContainer = "ou=Disc049,dc=suite,dc=test";

        private static int Computers
        {
            get { return IPUtil._MachineInfo.groupIdn_Comp; }
        }

        /// <summary>Stores a network scan of 127.0.0.1 as changed, opens it in the dialog, sets it up there and scans.</summary>
        private static void Scan(Action<SCANSettings> change, Action<_DiscMainWnd> setUp, Action<_DiscMainWnd> check)
        {
            SCANSettings settings = Discovery.Range("127.0.0.1", "127.0.0.1", "255.0.0.0");
            change(settings);
            Discovery.Store(settings);
            FormMain main = Discovery.SignIn(CannedRights.View, CannedRights.Edit, CannedRights.Deploy);
            _DiscMainWnd wnd = null;
            try
            {
                wnd = Discovery.Open(main);
                Assert.Single(Discovery.Get<ListView>(wnd, "lvScanningConfiguration").SelectedItems);
                if (setUp != null)
                {
                    Discovery.Get<Button>(wnd, "btnAdvanced").PerformClick();
                    setUp(wnd);
                }
                Discovery.ScanNow(wnd);
                check(wnd);
            }
            finally
            {
                Discovery.Close(main, wnd);
                Discovery.DeleteConfigurations();
            }
        }

        /// <summary>Opens a settings dialog with its button, lets the action fill it, and presses OK.</summary>
        private static void Configure(_DiscMainWnd wnd, string button, string dialog, Action<Form> fill)
        {
            Discovery.Pump(200);
            ConsoleSession.WhenShown(dialog, form =>
            {
                fill(form);
                Discovery.Get<Button>(form, "buttonOK").PerformClick();
            });
            Discovery.Get<Button>(wnd, button).PerformClick();
        }

        [Fact]
        public void APingAndNetBIOSScanFindsThisMachineAndStoresItAsAnUnmanagedNode()
        {
            Discovery.DeleteNodes("127.0.0.1");
            try
            {
                Scan(s => s.TCPFingerprint = false, null, wnd =>
                {
                    IPUtil._MachineInfo found = wnd.machineInfoList.Single();
                    Assert.Equal("127.0.0.1", found.strIPAddress);
                    Assert.Equal("LOCALHOST", found.strDeviceName);
                    DataRow node = Discovery.Node("127.0.0.1");
                    Assert.Equal("LOCALHOST", node["NodeName"]);
                    Assert.Equal("255.000.000.000", node["SubnetMask"]);
                    Assert.Equal(Computers, Convert.ToInt32(node["DeviceGroupInfo_IDN"]));
                });
            }
            finally
            {
                Discovery.DeleteNodes("127.0.0.1");
            }
        }

        [Fact]
        public void AnSnmpScanTakesTheNameAndSystemOfTheAgentAnswering()
        {
            Discovery.DeleteNodes("127.0.0.1");
            using (SnmpAgent agent = new SnmpAgent("DISC049SNMP"))
            {
                try
                {
                    Scan(s => s.TCPFingerprint = false, wnd =>
                    {
                        Discovery.Get<CheckBox>(wnd, "checkBoxSNMP").Checked = true;
                        Configure(wnd, "btnSNMPConfigure", "SnmpConfigForm", form =>
                        {
                            Discovery.Get<TextBox>(form, "textCommunity").Text = SnmpAgent.Community;
                            Discovery.Get<NumericUpDown>(form, "numericPort").Value = SnmpAgent.Port;
                        });
                        Assert.Equal(SnmpAgent.Port, _DiscMainWnd.scansettings.snmpv2param.port);
                    }, wnd =>
                    {
                        DataRow node = Discovery.Node("127.0.0.1");
                        Assert.Equal("DISC049SNMP", node["NodeName"]);
                        Assert.StartsWith("Linux", (string)node["OSName"]);
                        Assert.Equal(Computers, Convert.ToInt32(node["DeviceGroupInfo_IDN"]));
                    });
                }
                finally
                {
                    Discovery.DeleteNodes("127.0.0.1");
                }
            }
        }

        [Fact]
        public void ADirectoryScanFindsTheComputersOfAnLdapContainer()
        {
            string name = Environment.MachineName;
            string ip = Dns.GetHostEntry(name).AddressList[0].ToString();
            Discovery.DeleteNodes(ip);
            Ldap("ldapdelete", "-r " + LdapContainer, null);
            Assert.Equal(0, Ldap("ldapadd", "", string.Format(
                "dn: {0}\nobjectClass: organizationalUnit\nou: Disc049\n\ndn: cn={1},{0}\nobjectClass: computer\ncn: {1}\n", LdapContainer, name)));
            try
            {
                Scan(s => { }, wnd =>
                {
                    Discovery.Get<CheckBox>(wnd, "NetworkScan").Checked = false;
                    Discovery.Get<CheckBox>(wnd, "LDAP").Checked = true;
                    Configure(wnd, "btnLDAPConfiguration", "AdCfgDlg", form =>
                    {
                        Discovery.Get<TextBox>(form, "textPath").Text = "LDAP://127.0.0.1/" + LdapContainer;
                        Discovery.Get<TextBox>(form, "textUser").Text = LdapAdmin;
                        Discovery.Get<TextBox>(form, "textPassword").Text = LdapPassword;
                        Discovery.Get<Button>(form, "buttonAdd").PerformClick();
                    });
                    Assert.Equal("LDAP://127.0.0.1/" + LdapContainer, _DiscMainWnd.scansettings.ldapsettingList.Single().orgainzeunit);
                }, wnd =>
                {
                    DataRow node = Discovery.Node(ip);
                    Assert.Equal(name.ToUpper(), node["NodeName"]);
                    Assert.Equal(Computers, Convert.ToInt32(node["DeviceGroupInfo_IDN"]));
                });
            }
            finally
            {
                Ldap("ldapdelete", "-r " + LdapContainer, null);
                Discovery.DeleteNodes(ip);
            }
        }

        private static int Ldap(string tool, string arguments, string input)
        {
            return Discovery.Run(tool, string.Format("-x -H ldap://127.0.0.1:389 -D {0} -w {1} {2}", LdapAdmin, LdapPassword, arguments), input, null);
        }

        [Fact]
        public void AnNmapFingerprintGivesThisMachinesOperatingSystem()
        {
            Discovery.DeleteNodes("127.0.0.1");
            try
            {
                Scan(s => s.TCPFingerprint = true, null, wnd =>
                {
                    IPUtil._MachineInfo found = wnd.machineInfoList.Single();
                    Assert.StartsWith("Linux", found.strOSDescr);
                    Assert.StartsWith("Linux", (string)Discovery.Node("127.0.0.1")["OSName"]);
                });
            }
            finally
            {
                Discovery.DeleteNodes("127.0.0.1");
            }
        }

        [Fact]
        public void AStoredNodeMovesIntoAGroupMadeUnderItsTypeAndBackWhenTheGroupIsDeleted()
        {
            Discovery.OpenDatabase();
            Discovery.DeleteNodes("127.49.0.5");
            CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM DeviceGroupInfo WHERE GroupName = ?", "0049 lab");
            UnManagedNodesApi nodes = new UnManagedNodesApi();
            IPUtil._MachineInfo machine = new IPUtil._MachineInfo();
            machine.strIPAddress = "127.49.0.5";
            machine.strSubnetMask = "255.0.0.0";
            machine.strDeviceName = "DISC049GROUPED";
            machine.strDeviceType = IPUtil._MachineInfo.strCOMP;
            machine.nDeviceTypeId = Computers;
            using (TreeView tree = new TreeView())
            {
                try
                {
                    Assert.False(nodes.UpdateUnmanagedDeviceInformation(machine));
                    Assert.Equal(1, nodes.unmanagedmachinesadded);

                    DeviceGroupInfo groups = new DeviceGroupInfo(tree);
                    Assert.True(groups.GetTreeNodeFromTable());
                    string lab = groups.GetNextChildNodeId(groups.GetNodeByConditions(IPUtil._MachineInfo.COMPID, SRCH_CON.ID));
                    Assert.StartsWith(IPUtil._MachineInfo.COMPID, lab);
                    Assert.True(groups.UpdateRowData(new DEVICEGROUPINFO_DATA { szGROUPID = lab, szGROUPNAME = "0049 lab", szCOMMENT = "" }, DGOPER_CONDITIONS.GROUPID));

                    UNMANAGEDNODES_DATA stored;
                    DataRow row = Discovery.Node("127.49.0.5");
                    Assert.True(nodes.GetUnManagedNodesDataFromRow(row, out stored));
                    stored.DeviceGroupInfo_IDN = groups.GroupExistGroupIDInTable(lab);
                    nodes.bChangeType = true;
                    Assert.True(nodes.UpdateRow(stored, stored.id));
                    Assert.True(groups.GetMachineByGroup(new TreeNode { Tag = lab }));
                    Assert.Equal("DISC049GROUPED", groups.dgList.Cast<UNMANAGEDNODES_DATA>().Single().szNodename);

                    // Deleting the group hands its nodes to the target group.
                    tree.Nodes.Clear();
                    Assert.True(groups.GetTreeNodeFromTable());
                    groups.selTn = groups.GetNodeByConditions(lab, SRCH_CON.ID);
                    groups.unmanagedapi = new UnManagedNodesApi();
                    groups.TargetGroup = IPUtil._MachineInfo.COMPID;
                    groups.dgList.Clear();
                    groups.GoThrougnTree_(groups.selTn);
                    Assert.True(groups.DelSubTree());
                    Assert.Equal(-1, groups.GroupExistGroupIDInTable(lab));
                    Assert.Equal(Computers, Convert.ToInt32(Discovery.Node("127.49.0.5")["DeviceGroupInfo_IDN"]));
                }
                finally
                {
                    Discovery.DeleteNodes("127.49.0.5");
                    CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM DeviceGroupInfo WHERE GroupName = ?", "0049 lab");
                }
            }
        }

        [Fact]
        public void LoadingTheTreeKeepsOneOfTwoGroupRowsOfTheSameIdWithItsNode()
        {
            Discovery.OpenDatabase();
            CyviViaDatabase db = CyviViaDatabase.Get();
            string[] ips = { "127.49.0.8", "127.49.0.9" };
            Discovery.DeleteNodes(ips);
            db.ExecuteNonQueryP("DELETE FROM DeviceGroupInfo WHERE GroupName = ?", "0049 twin");
            using (TreeView tree = new TreeView())
            {
                try
                {
                    DeviceGroupInfo groups = new DeviceGroupInfo(tree);
                    Assert.True(groups.GetTreeNodeFromTable());
                    string twin = groups.GetNextChildNodeId(groups.GetNodeByConditions(IPUtil._MachineInfo.COMPID, SRCH_CON.ID));
                    foreach (string ip in ips)
                    {
                        int group = db.ExecuteInsert("DeviceGroupInfo", new[] { "GroupName", "GroupID", "DeviceGroupComment" }, new object[] { "0049 twin", twin, "" });
                        db.ExecuteInsert("UnManagedNodes", new[] { "NodeName", "IPAddress", "DeviceGroupInfo_IDN" }, new object[] { "DISC049TWIN", UnManagedNodesApi.TaskApiUtility.PadIPAddress(ip), group });
                    }
                    tree.Nodes.Clear();
                    Assert.True(new DeviceGroupInfo(tree).GetTreeNodeFromTable());
                    DataRow kept = db.ExecuteDataTableP("SELECT DeviceGroupInfo_IDN FROM DeviceGroupInfo WHERE GroupID = ?", twin).Rows.Cast<DataRow>().Single();
                    Assert.Equal(1, db.ExecuteScalarP("SELECT COUNT(*) FROM UnManagedNodes WHERE DeviceGroupInfo_IDN = ?", kept[0]));
                }
                finally
                {
                    Discovery.DeleteNodes(ips);
                    db.ExecuteNonQueryP("DELETE FROM DeviceGroupInfo WHERE GroupName = ?", "0049 twin");
                }
            }
        }

        [Fact]
        public void AScheduledTaskScansHiddenStoresItsNodesAndRaisesItsAlert()
        {
            const string ip = "127.49.0.7";
            const string alert = "internal.dalsalor.UDD.UnmanagedDeviceFound";
            Discovery.DeleteNodes(ip);
            Discovery.Store(Discovery.Range(ip, ip, "255.0.0.0"));
            DateTime started = DateTime.Now.AddSeconds(-1);
            int task = -1;
            FormMain main = Discovery.SignIn(CannedRights.View, CannedRights.Edit, CannedRights.Deploy);
            _DiscMainWnd wnd = null;
            try
            {
                wnd = Discovery.Open(main);
                int before = _DiscMainWnd.scheduletaskList.Count;
                Discovery.Get<Button>(wnd, "ScheduleTask").PerformClick();
                Assert.True(wnd.IsDisposed);
                task = _DiscMainWnd.scheduletaskList.Last();
                Assert.Equal(before + 1, _DiscMainWnd.scheduletaskList.Count);

                // The scheduler's handler, where the console and alert.exe are.
                Assert.Equal(0, Discovery.Run("mono", "CReconciliation.exe /TASKID=" + task, null, Discovery.ConsoleFolder));
                Assert.Equal("255.000.000.000", Discovery.Node(ip)["SubnetMask"]);
                // alert.exe runs on its own: its row comes within seconds.
                DataRow raised = null;
                for (int i = 0; i < 100 && raised == null; i++, System.Threading.Thread.Sleep(200))
                    raised = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM AlertLog WHERE AlertName = ? AND AlertTime >= ? ORDER BY AlertTime DESC", alert, started);
                Assert.NotNull(raised);
                Assert.Contains("NumberDevices=1", (string)raised["Pairs"]);
                Assert.Equal(1, Convert.ToInt32(raised["Severity"]));
            }
            finally
            {
                Discovery.Close(main, wnd);
                Discovery.DeleteConfigurations();
                Discovery.DeleteNodes(ip);
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM LD_TASK WHERE LD_TASK_IDN = ?", task);
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM AlertLog WHERE AlertName = ? AND AlertTime >= ?", alert, started);
            }
        }
    }
}
