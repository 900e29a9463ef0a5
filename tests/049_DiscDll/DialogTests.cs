using System;
using System.Linq;
using System.Windows.Forms;
using _DiscDll;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using INIReaderAPI;
using Xunit;

namespace Tests.DiscDllPart
{
    [Collection("SuiteDatabase")]
    public class DialogTests
    {
        [Fact]
        public void TheConsoleOpensTheDialogBehindTheUsersRightsAndARangeAndOptionsSetInItAreSaved()
        {
            string name = Discovery.Store(Discovery.Range("127.0.0.1", "127.0.0.1", "255.255.255.255"));
            FormMain viewer = Discovery.SignIn(CannedRights.View);
            _DiscMainWnd wnd = Discovery.Open(viewer);
            // View alone: the dialog opens read-only and cannot scan.
            Assert.False(_DiscMainWnd._canEdit);
            Assert.False(Discovery.Get<Button>(wnd, "btnNewConfiguration").Enabled);
            Assert.False(Discovery.Get<Button>(wnd, "btnScanNow").Enabled);
            Discovery.Close(viewer, wnd);
            Assert.Null(Discovery.SignIn(CannedRights.Edit).OpenTool("_DiscMainWnd"));

            FormMain main = Discovery.SignIn(CannedRights.View, CannedRights.Edit, CannedRights.Deploy);
            wnd = null;
            try
            {
                main.InitNetwork();
                Assert.Contains(main.ToolList.Items.Cast<ListViewItem>(), i => i.Text == "Unmanaged device discovery");
                wnd = Discovery.Open(main);
                Assert.Equal(name, Discovery.Get<ListView>(wnd, "lvScanningConfiguration").SelectedItems[0].Text);
                Discovery.Get<Button>(wnd, "btnAdvanced").PerformClick();
                Assert.True(Discovery.Get<CheckBox>(wnd, "checkBoxSNMP").Visible);
                Discovery.Get<TextBox>(wnd, "txtStartingIP").Text = "127.0.0.2";
                Discovery.Get<ComboBox>(wnd, "IPAddrMask").Text = "255.255.255.0";
                Discovery.Get<TextBox>(wnd, "txtEndingIP").Text = "127.0.0.9";
                Discovery.Pump(200);
                Discovery.Get<Button>(wnd, "btnAddScanningScope").PerformClick();
                Discovery.Get<CheckBox>(wnd, "checkBoxSNMP").Checked = true;
                Discovery.Get<CheckBox>(wnd, "TCPFingerPrint").Checked = true;
                Discovery.Pump(200);
                Button save = Discovery.Get<Button>(wnd, "btnSaveConfiguration");
                Assert.True(save.Enabled);
                save.PerformClick();

                SCANSettings stored = new SCANSettings();
                Assert.True(new DeviceGroupInfo(null).GetTaskConfiguration(ref stored, name));
                Assert.Equal(new[] { "127.0.0.1-127.0.0.1/255.255.255.255", "127.0.0.2-127.0.0.9/255.255.255.0" },
                    stored.subnetList.Select(s => s.strStartingIP + "-" + s.strEndingIP + "/" + s.strSubnetMask).ToArray());
                Assert.True(stored.Networkscan && stored.SNMPDiscovery && stored.TCPFingerprint);
                Assert.False(stored.LDAP || stored.CBADiscovery);
            }
            finally
            {
                Discovery.Close(main, wnd);
                Discovery.DeleteConfigurations();
            }
        }

        [Fact]
        public void AnEmptyOrReversedRangeIsRefusedAndAnOverlappingOneWidensTheRangeListed()
        {
            Discovery.Store(Discovery.Range("127.0.0.1", "127.0.0.1", "255.255.255.255"));
            FormMain main = Discovery.SignIn(CannedRights.View, CannedRights.Edit, CannedRights.Deploy);
            _DiscMainWnd wnd = null;
            try
            {
                wnd = Discovery.Open(main);
                TextBox start = Discovery.Get<TextBox>(wnd, "txtStartingIP"), end = Discovery.Get<TextBox>(wnd, "txtEndingIP");
                Button add = Discovery.Get<Button>(wnd, "btnAddScanningScope");
                ListView ranges = Discovery.Get<ListView>(wnd, "lvScanningScope");
                Discovery.Get<ComboBox>(wnd, "IPAddrMask").Text = "255.255.255.0";

                end.Text = "127.0.0.9";
                Discovery.Pump(200);
                Assert.False(add.Enabled);

                start.Text = "127.0.0.9";
                end.Text = "127.0.0.2";
                Discovery.Pump(200);
                Assert.Equal(1, Discovery.MessageBoxes(add.PerformClick));
                Assert.Equal(1, ranges.Items.Count);

                start.Text = "127.0.0.3";
                end.Text = "127.0.0.20";
                Assert.Equal(0, Discovery.MessageBoxes(add.PerformClick));
                Assert.Equal(2, ranges.Items.Count);
                start.Text = "127.0.0.1";
                end.Text = "127.0.0.5";
                Assert.Equal(1, Discovery.MessageBoxes(add.PerformClick));
                Assert.Equal(new[] { "127.0.0.1", "127.0.0.1", "127.0.0.1", "127.0.0.20" },
                    ranges.Items.Cast<ListViewItem>().SelectMany(i => new[] { i.Text, i.SubItems[1].Text }).ToArray());
            }
            finally
            {
                Discovery.Close(main, wnd);
                Discovery.DeleteConfigurations();
            }
        }

        [Fact]
        public void AStoredConfigurationComesBackIntoTheDialogWithItsRangesAndMethods()
        {
            SCANSettings settings = Discovery.Range("127.0.0.1", "127.0.0.4", "255.255.255.0");
            settings.subnetList.Add(new IPUtil.subnetInfo("10.1.2.0", "10.1.3.255", "255.255.252.0"));
            settings.LDAP = settings.IPMIDiscovery = true;
            settings.ldapsettingList.Add(new LDAPSettings { servername = "127.0.0.1", orgainzeunit = "LDAP://127.0.0.1/dc=suite,dc=test" });
            settings.snmpv3param.userName = "suiteuser";
            settings.snmpv3param.authType = "SHA";
            string name = Discovery.Store(settings);
            FormMain main = Discovery.SignIn(CannedRights.View, CannedRights.Edit);
            _DiscMainWnd wnd = null;
            try
            {
                wnd = Discovery.Open(main);
                // Not a network scan alone: the dialog opens with no configuration chosen.
                Assert.Empty(Discovery.Get<ListView>(wnd, "lvScanningConfiguration").SelectedItems);
                Discovery.SelectFirstConfiguration(wnd);

                Assert.Equal(new[] { "127.0.0.1", "127.0.0.4", "255.255.255.0", "10.1.2.0", "10.1.3.255", "255.255.252.0" },
                    Discovery.Get<ListView>(wnd, "lvScanningScope").Items.Cast<ListViewItem>()
                        .SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)).ToArray());
                Assert.True(Discovery.Get<CheckBox>(wnd, "LDAP").Checked && Discovery.Get<CheckBox>(wnd, "cbIPMI").Checked);
                Assert.False(Discovery.Get<CheckBox>(wnd, "TCPFingerPrint").Checked);
                Assert.True(Discovery.Get<CheckBox>(wnd, "LDAP").Visible);
                Assert.Equal("LDAP://127.0.0.1/dc=suite,dc=test", _DiscMainWnd.scansettings.ldapsettingList.Single().orgainzeunit);
                Assert.Equal("SHA", _DiscMainWnd.scansettings.snmpv3param.authType);
                Assert.Equal("NONE", _DiscMainWnd.scansettings.snmpv3param.privType);
            }
            finally
            {
                Discovery.Close(main, wnd);
                Discovery.DeleteConfigurations();
            }
        }

        [Fact]
        public void ARangeIsWalkedWithinItsSubnetAndOnlyAnOrderedRangeInsideItIsTaken()
        {
            IPUtil.subnetInfo across = new IPUtil.subnetInfo("10.0.0.254", "10.0.1.2", "255.255.254.0");
            across.ResetScan();
            Assert.Equal(new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1", "10.0.1.2", "" },
                Enumerable.Range(0, 6).Select(i => across.GetNextAddress()).ToArray());
            // The network and broadcast addresses are never scanned; one address with an all-ones mask is.
            IPUtil.subnetInfo small = new IPUtil.subnetInfo("192.168.5.4", "192.168.5.7", "255.255.255.252");
            small.ResetScan();
            Assert.Equal(new[] { "192.168.5.5", "192.168.5.6", "" }, Enumerable.Range(0, 3).Select(i => small.GetNextAddress()).ToArray());
            IPUtil.subnetInfo single = new IPUtil.subnetInfo("127.0.0.1", "127.0.0.1", "255.255.255.255");
            single.ResetScan();
            Assert.Equal(new[] { "127.0.0.1", "" }, Enumerable.Range(0, 2).Select(i => single.GetNextAddress()).ToArray());
            Assert.True(small.isInRange("192.168.5.6") && !small.isInRange("192.168.5.8"));

            Assert.Throws<ArgumentOutOfRangeException>(() => new IPUtil.subnetInfo("10.0.0.9", "10.0.0.2", "255.255.255.0"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new IPUtil.subnetInfo("10.0.0.9", "10.0.1.2", "255.255.255.0"));
            Assert.Throws<FormatException>(() => new IPUtil.subnetInfo("10.0.0.1", "10.0.0.9", "255.0.255.0"));
            string endIp = "10.0.0.1";
            Assert.True(IPUtil.subnetInfo.AdjustEndingIP("10.0.0.9", "255.255.255.0", ref endIp));
            Assert.Equal("10.0.0.255", endIp);
        }

        [Fact]
        public void ADirectorySettingWithNonAsciiTextIsPackedAndReadBack()
        {
            LDAPSettings stored = new LDAPSettings { servername = "127.0.0.1", username = "cn=Jürgen", password = "pw", orgainzeunit = "LDAP://127.0.0.1/ou=Büro" };
            LDAPSettings read = new LDAPSettings();
            int offset = 0;
            read.unFormatElement(stored.FormatElement(), ref offset);
            Assert.Equal(new[] { "127.0.0.1", "cn=Jürgen", "pw", "LDAP://127.0.0.1/ou=Büro" }, new[] { read.servername, read.username, read.password, read.orgainzeunit });
        }

        [Fact]
        public void TheScheduledRunFindsItsTaskIdBesideOtherSwitches()
        {
            DeviceGroupInfo groups = new DeviceGroupInfo(null);
            Assert.Equal(42, groups.UnformatCMDPARAM("/taskid=42 /x=1"));
            Assert.Equal(42, groups.UnformatCMDPARAM("/x=1 /TASKID=42"));
        }
    }
}
