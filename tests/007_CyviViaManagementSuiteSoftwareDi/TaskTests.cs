using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Xunit;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class TaskTests
    {
        /// <summary>A device of the test's own: its id, and its device id in deviceId.</summary>
        internal static int NewComputer(string name, out string deviceId)
        {
            deviceId = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            return DB.db.ExecuteInsertP("Computer", new[] { "DeviceName", "DisplayName", "DeviceID" }, new object[] { name, name, deviceId });
        }

        /// <summary>A code an agent reports through the template mapping (facility 3509).</summary>
        private static int Mapped(int code) { return (3509 << 16) | (code & 0xffff); }

        private static int Status(int task, int computer)
        {
            return DB.db.ExecuteScalarP("SELECT MAC_STATUS FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?", task, computer);
        }

        [Fact]
        public void ATaskForTwoDevicesAndAQueryIsResolvedAndItsResultsMappedByThePackagesTemplate()
        {
            int owner = Tools.NewOwner();
            string d1, d2, d3;
            string queried = Tools.Unique("PCQ");
            int first = NewComputer(Tools.Unique("PC1"), out d1), second = NewComputer(Tools.Unique("PC2"), out d2), third = NewComputer(queried, out d3);
            int query = DB.db.ExecuteInsertP("Query", new[] { "Name", "ConsoleUser_Idn", "Filter" }, new object[] { Tools.Unique("query"), owner, "\"Computer\".\"Device Name\" = \"" + queried + "\"" });

            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
            template.Name = Tools.Unique("template");
            template.Type = TYPES.GENERIC_EXE;
            template.ReturnCodeMappings = new List<ReturnCodeMappingItem>
            {
                ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = "0,3010", MapToCode = (int)MACSTATUS.DONE, EnuDescription = "Installed" }),
                ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = "1600:1699", MapToCode = (int)MACSTATUS.FAILED, EnuDescription = "Installer error" }),
            };
            template.DefaultAction = MACSTATUS.FAILED;
            template.Save();

            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("exe");
            package.Description = "Probe setup";
            package.Type = TYPES.GENERIC_EXE;
            package.PrimaryFile = typeof(TaskTests).Assembly.Location.Replace(".dll", ".exe");
            package.ConsoleUserIdn = owner;
            package.CommitNoValidate();
            package.UpdateReturnCodeTemplateID(template.ID, package.Id);

            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Name = Tools.Unique("push");
            method.Type = DELIVERY_METHODS.PUSH;
            method.ConsoleUserIdn = owner;
            method.Commit();

            SoftwareDistributionTask task = new SoftwareDistributionTask(DB.ConnectionString, owner);
            task.Name = Tools.Unique("task");
            task.Package = package;
            task.DeliveryMethod = method;
            task.Commit();
            task.AddMachines(new[] { first, second });
            task.TargetDbQuery(query);

            Assert.True(new ScheduledQueryResolution().ResolveTask(DB.ConnectionString, task.Id));
            Assert.Equal(new[] { first, second, third }.OrderBy(c => c),
                DB.db.ExecuteDataTableP("SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", task.Id).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).OrderBy(c => c));

            TargetedApmTasks results = new TargetedApmTasks();
            Assert.True(results.CommitSDStatus(task.Id, 0, true, Mapped(3010), d1, "", "", DateTime.Now.ToString(), "", null));
            Assert.True(results.CommitSDStatus(task.Id, 0, true, Mapped(1603), d2, "", "", DateTime.Now.ToString(), "", null));
            Assert.True(results.CommitSDStatus(task.Id, 0, true, Mapped(7), d3, "", "", DateTime.Now.ToString(), "", null));
            Assert.Equal((int)MACSTATUS.DONE, Status(task.Id, first));
            Assert.Equal((int)MACSTATUS.FAILED, Status(task.Id, second));
            Assert.Equal((int)MACSTATUS.FAILED, Status(task.Id, third));
        }

        private static DeliveryMethod NewMethod(int owner, int peerDelay, int sourceDelay, TIMEOUT_PERIOD period)
        {
            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Name = Tools.Unique("push");
            method.Type = DELIVERY_METHODS.PUSH;
            method.ConsoleUserIdn = owner;
            method.PeerPacketDelay = peerDelay;
            method.SourcePacketDelay = sourceDelay;
            method.CustomMessageTimeout = 5;
            method.CustomMessageTimeoutPeriod = period;
            return method;
        }

        [Fact]
        public void TheTimeoutsUnitCountsWhenAMethodIsMatchedOrCloned()
        {
            int owner = Tools.NewOwner();
            Random random = new Random();
            int peerDelay = random.Next(2, 1000), sourceDelay = random.Next(2, 1000);
            DeliveryMethod hours = NewMethod(owner, peerDelay, sourceDelay, TIMEOUT_PERIOD.HOURS);
            hours.Commit();
            DeliveryMethod minutes = NewMethod(owner, peerDelay, sourceDelay, TIMEOUT_PERIOD.MINUTES);
            Assert.NotEqual(hours.Id, minutes.FindSimilarDeliveryMethod().Id);

            DeliveryMethod stored = new DeliveryMethod(DB.ConnectionString, hours.Id);
            stored.CustomMessageTimeoutPeriod = TIMEOUT_PERIOD.MINUTES;
            Assert.Equal(5 * 60, stored.Clone().GetCustomMessageTimeoutInSeconds());
        }

        [Fact]
        public void APrerequisiteQueryWhoseDevicesLieOutsideTheOwnersScopeAllowsNoDevice()
        {
            int owner = Tools.NewOwner();
            string d1, d2;
            string queried = Tools.Unique("PCQ");
            int inScope = NewComputer(Tools.Unique("PCS"), out d1);
            NewComputer(queried, out d2);
            int scope = DB.db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE" }, new object[] { Tools.Unique("scope"), 2 });
            DB.db.ExecuteNonQueryP("insert into ScopeComputer (Scope_Idn, Computer_Idn) values (?, ?)", -1, scope, inScope);
            DB.db.ExecuteNonQueryP("insert into ConsoleUserScope (ConsoleUser_Idn, Scope_Idn) values (?, ?)", -1, owner, scope);
            int query = DB.db.ExecuteInsertP("Query", new[] { "Name", "ConsoleUser_Idn", "Filter" }, new object[] { Tools.Unique("query"), owner, "\"Computer\".\"Device Name\" = \"" + queried + "\"" });

            int task = Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.NewTask(owner);
            Package package = new SoftwareDistributionTask(task, DB.ConnectionString, owner).Package;
            package.PrereqQueryId = query;
            package.CommitNoValidate();
            DB.db.ExecuteNonQueryP("update LD_TASK set ScopeUser_Idn = ? where LD_TASK_IDN = ?", -1, owner, task);

            Assert.Equal(new int[0], TaskAllowedMachines.GetAllowedMachinesList(DB.ConnectionString, task));
        }

        [Fact]
        public void UpdatingTheOwnerGivesTheTaskToTheUserWorkingOnIt()
        {
            int owner = Tools.NewOwner(), user = Tools.NewOwner();
            int task = Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests.NewTask(owner);

            new Task(task, DB.ConnectionString, user).UpdateOwner();

            Assert.Equal(user, DB.db.ExecuteScalarP("SELECT CONSOLEUSER_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?", task));
        }

        [Fact]
        public void AQueryPoolWhoseDatabaseCannotBeOpenedStillFinishes()
        {
            TaskQuery query = new TaskQuery(Tools.Unique("query"), GlobalQueryTypes.QUERY_DATABASE, 1);
            QueryResolutionPool pool = new QueryResolutionPool(new ScheduledQueryResolution(), new[] { query },
                new CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduledQueriesTempTable(DB.ConnectionString), "", 1);

            Assert.True(System.Threading.Tasks.Task.Run(() => pool.ResolveQueries()).Wait(TimeSpan.FromSeconds(60)));
        }
    }
}
