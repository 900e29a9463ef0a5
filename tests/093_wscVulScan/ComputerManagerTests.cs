using System;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WSVulnerabilityCore;
using Xunit;

namespace Tests.WscVulScan
{
    /// <summary>093's computer records as the scan web service resolves them. Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ComputerManagerTests
    {
        [Fact]
        public void ADeviceResolvesByItsDeviceIdAndIsUpdatedAndAnUnassignedRecordIsFoundByItsMac()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            string mac = tag.Substring(0, 10).ToUpper() + "AB";
            int known = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "DeviceId" }, "vs-" + tag, "vs-" + tag, "{" + tag + "}");
            int nic = DB.db.ExecuteInsertP("NetworkSoftware", new[] { "Computer_Idn", "NicAddress" }, known, "K" + mac);
            DB.db.ExecuteInsertP("TCP", new[] { "Computer_Idn", "NetworkSoftware_Idn", "Address", "HostName" }, known, nic, "010.000.000.001", "old-" + tag);
            int unassigned = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "DeviceId" }, "un-" + tag, "un-" + tag, "UNASSIGNED");
            DB.db.ExecuteInsertP("NetworkSoftware", new[] { "Computer_Idn", "NicAddress" }, unassigned, mac);

            int first = ComputerManager.ResolveDeviceID(new DeviceIDDataEx { deviceID = "{" + tag + "}", deviceName = "vs-" + tag, hostname = "new-" + tag, ipAddress = "10.0.0.2", macAddress = "K" + mac });
            int second = ComputerManager.ResolveDeviceID(new DeviceIDDataEx { deviceID = "{" + tag + "-2}", deviceName = "un-" + tag, hostname = "", ipAddress = "", macAddress = mac.ToLower() });

            Assert.Equal(known, first);
            Assert.Equal(unassigned, second);
            DataRow tcp = DB.db.ExecuteRowP("SELECT HostName, Address FROM TCP WHERE Computer_Idn = ?", known);
            Assert.Equal("new-" + tag, Convert.ToString(tcp[0]).Trim());
            Assert.Equal("010.000.000.002", Convert.ToString(tcp[1]).Trim());
        }
    }
}
