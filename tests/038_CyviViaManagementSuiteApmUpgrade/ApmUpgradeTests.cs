using System;
using System.Data;
using CyviVia.ManagementSuite.ApmUpgrade;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ApmUpgrade
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ApmUpgradeTests
    {
        static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void ALegacyPolicyBecomesAPackageAMethodAndATaskForEachTargetOnce()
        {
            int owner = DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\apm") });
            int computer = DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DeviceID" }, new object[] { Unique("PC"), Guid.NewGuid().ToString() });
            string name = Unique("Office"), guid = Guid.NewGuid().ToString().ToUpper();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), name + ".msi");
            System.IO.File.WriteAllText(file, "package");
            int policy = DB.db.ExecuteInsertP("APM_POLICY_CFG", new[] { "POLICY_GUID", "POLICY_NAME", "POLICY_INFO", "POLICY_PKG_TYPE", "POLICY_CAT", "POLICY_CMD_LINE" },
                new object[] { guid, name, "Office suite", "ESWD MSI", Unique("Office policies"), "sdclient.exe /p=\"" + file + "\" /msi /fui /n /hash=ABCD /polite=20 /g=" + guid });
            int target = DB.db.ExecuteInsertP("APM_TG_POLICIES", new[] { "APM_POLICY_CFG_IDN", "POLICY_TG_NAME", "POLICY_TG_DATE_CREATED", "POLICY_TG_TYPE", "POLICY_TG_FREQUENCY",
                "POLICY_TG_INTERVAL", "TARGET_TYPE", "LDAP_QUERY_DBID", "MACH_QUERY_DBID", "DEVICE_GROUP_DBID", "CONSOLEUSER_IDN" },
                new object[] { policy, "Sales", new DateTime(2008, 3, 4), 1, 2, 0, 0, 0, 0, 0, owner });
            DB.db.ExecuteInsertP("APM_POL_TG_MACHS", new[] { "APM_TG_POLICIES_IDN", "OBJECT_ROOT_IDN" }, new object[] { target, computer });
            DB.db.ExecuteInsertP("APM_POLICY_STATUS", new[] { "APM_POLICY_CFG_IDN", "OBJECT_ROOT_IDN", "APM_POLICY_USERS_IDN", "STATUS_DATE", "POLICY_STATUS" },
                new object[] { policy, computer, 0, new DateTime(2008, 3, 5), -7 });

            int task = UpgradeApm.UpgradeOne(false, policy, owner);

            Assert.True(task > 0);
            DataRow package = DB.db.ExecuteRowP("SELECT p.* FROM PACKAGE p, LD_TASK t WHERE t.LD_TASK_IDN = ? AND t.PACKAGE_IDN = p.PACKAGE_IDN", task);
            Assert.Equal(name, package["NAME"].ToString().Trim());
            Assert.Equal(guid, package["LEGACYAPMGUID"].ToString().Trim());
            Assert.Equal(file, DB.db.ExecuteDataTableP("SELECT FULL_PATH FROM PACKAGE_FILES_HASH WHERE PACKAGE_FILES_HASH_IDN = ?", package["PACKAGE_FILES_HASH_IDN"]).Rows[0][0].ToString().Trim());
            Assert.Equal((int)MACSTATUS.FAILED, DB.db.ExecuteScalarP("SELECT MAC_STATUS FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer));
            Assert.Equal(-7, DB.db.ExecuteScalarP("SELECT MAC_RETCODE FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer));
            Assert.Equal(task, DB.db.ExecuteScalarP("SELECT LD_TASK_IDN FROM UpgradedPolicies WHERE APM_TG_POLICIES_IDN = ?", target));
            Assert.Equal(name + " - Sales", DB.db.ExecuteDataTableP("SELECT TASK_NAME FROM LD_TASK WHERE LD_TASK_IDN = ?", task).Rows[0][0].ToString().Trim());

            Assert.Equal(-1, UpgradeApm.UpgradeOne(false, policy, owner));
            Assert.Equal(-1, UpgradeApm.UpgradeOne(false, -policy, owner));
            System.IO.File.Delete(file);
        }
    }
}
