using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.Reporting;
using Action = CyviVia.ManagementSuite.PatchBiz.XML.Action;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class SecurityEventTests
    {
        [Fact]
        public void AHipsEventOfAScanIsStoredForItsComputer()
        {
            int computer = 960000 + System.Environment.TickCount % 10000;
            Action a = new Action { name = "Blocked", status = "blocked", code = (int)SecurityActionCode.VIGMODE_ALERT_FILE_BREACH, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = 1700000000, user = "bob", configguid = "none" };

            HipsAction.RecordActions(DB.db, computer, new List<Action> { a });

            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM HipsAction WHERE Computer_Idn = ? AND ActionCode = ?", computer, (int)SecurityActionCode.VIGMODE_ALERT_FILE_BREACH));
        }

        [Fact]
        public void TheAntivirusDeviceAndFirewallEventsOfAComputerAreEachRecordedInTheirPlace()
        {
            string id = "E096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, id, id);
            int now = CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(DateTime.Now);
            Action virus = new Action { name = "EICAR-" + id, status = "Deleted", code = 15, type = 80, date = now, user = "bob" };
            Action device = new Action { name = "Stick", status = "USB\\VID_1|USB|USBSTOR|USB|VID_1|PID_2", code = (int)SecurityActionCode.VIGMODE_ALERT_DEVICE_BLOCKED, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = now, configguid = "none" };
            Action firewall = new Action { name = "Blocked", status = "c:\\app.exe|0123abcd|100|0|1.0", code = (int)SecurityActionCode.VIGMODE_ALERT_NET_CONNECT, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = now, configguid = "none" };

            Patch.UpdateActionHistory(computer, out int avEvents, new[] { virus, device, firewall });

            Assert.Equal(1, avEvents);
            PatchInstallRecord record = (PatchInstallRecord)Assert.Single(PatchInstallRecord.GetPatchInstallRecords(computer, Vulnerability.VulnerabilityType.AllTypes));
            Assert.Equal(new object[] { virus.name, 80, "bob" }, new object[] { record.Patch, record.Type, record.CurrentUser });
            Assert.Single(DeviceControlAction.GetBlockedDevices(SecurityActionCode.VIGMODE_ALERT_DEVICE_BLOCKED, null).Cast<DeviceControlAction>(), d => d.Computer_Idn == computer && d.DeviceClass == "USB");
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CyviViaFirewallAction WHERE Computer_Idn = ? AND Application = ? AND Hash = ?", computer, "c:\\app.exe", "0123abcd"));
        }

        [Fact]
        public void AHipsEventKeepsItsUserAndADeviceEventReportsItIsStored()
        {
            int computer = 960000 + System.Environment.TickCount % 10000;
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Action hips = new Action { name = "Blocked", status = "c:\\app.exe|0123abcd|100|0|1.0", code = (int)SecurityActionCode.VIGMODE_ALERT_FILE_BREACH, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = 1700000000, user = user, configguid = "none" };
            Action device = new Action { name = "Stick", status = "USB\\VID_1|USB|USBSTOR|USB|VID_1|PID_2", code = (int)SecurityActionCode.VIGMODE_ALERT_DEVICE_BLOCKED, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = 1700000000, configguid = "none" };

            HipsAction.RecordActions(DB.db, computer, new List<Action> { hips });

            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM HipsAction WHERE Computer_Idn = ? AND UserName = ?", computer, user));
            Assert.True(DeviceControlAction.AddDeviceControlAction(DB.db, computer, device));
        }

        [Fact]
        public void AComputerReportingAnApplicationUnderTwoPathsCountsOnceInTheApplicationReports()
        {
            string hash = "h" + Guid.NewGuid().ToString("N");
            int first = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, hash + "a", hash + "a");
            int second = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName" }, hash + "b", hash + "b");
            Func<string, Action> seen = app => new Action { name = "Blocked", status = app + "|" + hash + "|100|0|1.0", code = (int)SecurityActionCode.VIGMODE_ALERT_NET_CONNECT, type = (int)SecurityActionType.VIGMODE_REACT_DENY, date = 1700000000, configguid = "none" };

            foreach (var report in new[] { (System.Action<int, List<Action>>)((c, a) => HipsAction.RecordActions(DB.db, c, a)), (c, a) => CyviViaFirewallAction.RecordActions(DB.db, c, a) })
            {
                report(first, new List<Action> { seen("c:\\app.exe") });
                report(second, new List<Action> { seen("c:\\app.exe"), seen("d:\\app.exe") });
            }

            Assert.Equal(2, Assert.Single(HipsAction.GetHipsApplications(new ReportParameters()).Cast<HipsAction>(), a => a.Hash == hash).NumberOfComputersReporting);
            Assert.Equal(2, Assert.Single(CyviViaFirewallAction.GetApplications(new ReportParameters()).Cast<CyviViaFirewallAction>(), a => a.Hash == hash).NumberOfComputersReporting);
        }

        [Fact]
        public void AFirewallConfigurationWithoutRulesStillWritesItsXml()
        {
            CyviViaFirewall firewall = new CyviViaFirewall { Name = "Firewall096" };

            using (System.IO.MemoryStream xml = new System.IO.MemoryStream())
            {
                Assert.True(firewall.WriteConfigurationXML(xml, true));
                Assert.Contains("<Rules", System.Text.Encoding.UTF8.GetString(xml.ToArray()));
            }
        }

        [Fact]
        public void AFirewallConfigurationThatCannotBeWrittenToItsStreamIsReportedAsFailed()
        {
            CyviViaFirewall firewall = new CyviViaFirewall { Name = "Firewall096" };

            Assert.False(firewall.WriteConfigurationXML(new System.IO.MemoryStream(new byte[16]), true));
        }
    }
}
