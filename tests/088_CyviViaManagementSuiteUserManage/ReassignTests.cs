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
    }
}
