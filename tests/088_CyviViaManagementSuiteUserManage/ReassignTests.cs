using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using ConsoleUser = CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser;
using Xunit;

namespace Tests.UserManagementBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ReassignTests
    {
        [Fact]
        public void ALeaversObjectsGoToTheSuccessorAndDeletingTheSuccessorRemovesThem()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            ConsoleUser leaver = UmData.NewUser("leaver"), successor = UmData.NewUser("successor");
            int query = db.ExecuteInsertP("Query", new[] { "CONSOLEUSER_IDN", "NAME" }, leaver.Idn, UmData.Unique("My devices"));
            int task = db.ExecuteInsertP("LD_TASK", new[] { "CONSOLEUSER_IDN", "TASK_NAME" }, leaver.Idn, UmData.Unique("Nightly"));
            LDRole.AddMember(UmData.NewRole("Handed over"), leaver.Idn);

            Users.AssignUserObjectsToNewUser(leaver.Username, successor.Username);

            Assert.Equal(-1, Users.GetConsoleUserIdnFromName(leaver.Username));
            Assert.Equal(successor.Idn, db.ExecuteScalarP("select ConsoleUser_Idn from Query where Query_Idn = ?", query));
            Assert.Equal(successor.Idn, db.ExecuteScalarP("select ConsoleUser_Idn from LD_TASK where LD_TASK_Idn = ?", task));
            Assert.Single(LDRole.GetUserRoles(LDConsoleUser.Get(successor), false));
            Assert.Single(ConsoleUserScope.GetByConsoleUserIdn(successor.Idn));

            Users.DeleteUserWithoutReassign(successor.Username);

            Assert.Null(LDConsoleUser.Get(successor));
            Assert.Equal(0, db.ExecuteScalarP("select count(*) from Query where Query_Idn = ?", query));
            Assert.Equal(0, db.ExecuteScalarP("select count(*) from LD_TASK where LD_TASK_Idn = ?", task));
            Assert.Empty(ConsoleUserScope.GetByConsoleUserIdn(successor.Idn));
        }

        static int Group(CyviViaDatabase db, int owner, int type, string name, int parent = 0)
        {
            return parent == 0
                ? db.ExecuteInsertP("CustomGroup", new[] { "Name", "Type", "ConsoleUser_Idn" }, name, type, owner)
                : db.ExecuteInsertP("CustomGroup", new[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn" }, parent, name, type, owner);
        }

        [Fact]
        public void SubgroupsOfAGroupTheSuccessorAlreadyHasMoveUnderTheSuccessorsGroup()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            ConsoleUser leaver = UmData.NewUser("leaver"), successor = UmData.NewUser("successor");
            var expected = new System.Collections.Generic.Dictionary<int, int>();
            foreach (int type in new[] { 10, 1 })
            {
                int team = Group(db, leaver.Idn, type, "TEAM", Group(db, leaver.Idn, type, "ROOT"));
                expected[Group(db, leaver.Idn, type, "SUB", team)] = Group(db, successor.Idn, type, "TEAM", Group(db, successor.Idn, type, "ROOT"));
            }

            Users.AssignUserObjectsToNewUser(leaver.Username, successor.Username);

            foreach (var sub in expected)
            {
                Assert.Equal(sub.Value, db.ExecuteScalarP("select ParentCustomGroup_Idn from CustomGroup where CustomGroup_Idn = ?", sub.Key));
                Assert.Equal(successor.Idn, db.ExecuteScalarP("select ConsoleUser_Idn from CustomGroup where CustomGroup_Idn = ?", sub.Key));
            }
        }

        [Fact]
        public void AMovedReturnCodeTemplateKeepsItsMappings()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            ConsoleUser leaver = UmData.NewUser("leaver"), successor = UmData.NewUser("successor");
            int template = db.ExecuteInsertP("ReturnCodeTemplate", new[] { "ConsoleUser_Idn", "EnuDescription" }, leaver.Idn, UmData.Unique("Installer codes"));
            db.ExecuteInsertP("ReturnCodeMapping", new[] { "ReturnCodeTemplate_Idn", "ReturnCode", "EnuDescription" }, template, "3010", "Reboot needed");

            Users.AssignUserObjectsToNewUser(leaver.Username, successor.Username);

            Assert.Equal(successor.Idn, db.ExecuteScalarP("select ConsoleUser_Idn from ReturnCodeTemplate where ReturnCodeTemplate_Idn = ?", template));
            Assert.Equal(1, db.ExecuteScalarP("select count(*) from ReturnCodeMapping where ReturnCodeTemplate_Idn = ?", template));
        }

        [Fact]
        public void OnlyTheRowsWhoseNameClashesAreRenamedForTheSuccessor()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            ConsoleUser leaver = UmData.NewUser("leaver"), successor = UmData.NewUser("successor");
            db.ExecuteInsertP("AgentBehavior", new[] { "Name", "ConsoleUser_Idn" }, "Daily", successor.Idn);
            db.ExecuteInsertP("AgentBehavior", new[] { "Name", "ConsoleUser_Idn" }, "Nightly backup", successor.Idn);
            int daily = db.ExecuteInsertP("AgentBehavior", new[] { "Name", "ConsoleUser_Idn" }, "Daily", leaver.Idn);
            int nightly = db.ExecuteInsertP("AgentBehavior", new[] { "Name", "ConsoleUser_Idn" }, "Nightly", leaver.Idn);

            Users.UpdateDuplicateNamesForTables(leaver.Idn, successor.Idn, "AgentBehavior", "Name", "AgentBehavior_Idn", "ConsoleUser_Idn");

            Assert.Equal("Daily( 1)", db.ExecuteRowP("select Name from AgentBehavior where AgentBehavior_Idn = ?", daily)[0]);
            Assert.Equal("Nightly", db.ExecuteRowP("select Name from AgentBehavior where AgentBehavior_Idn = ?", nightly)[0]);
        }
    }
}
