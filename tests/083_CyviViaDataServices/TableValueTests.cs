using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesDatabase
{
    [Collection("DataServices database")]
    public class TableValueTests
    {
        private static ITableValue User(string userName, int scope)
        {
            ITableValue scopeRow = DBProvider.GetTableValueInstance();
            scopeRow.tableName = "ConsoleUserScope";
            scopeRow.tableIdnName = "ConsoleUserScope_Idn";
            scopeRow.foreignKeyColumn = "ConsoleUser_Idn";
            scopeRow.insertColumns = new ArrayList { "Scope_Idn" };
            scopeRow.insertValues = new ArrayList { scope };
            scopeRow.columnValues = new Dictionary<string, string> { { "scope_idn", scope.ToString() } };

            ITableValue user = DBProvider.GetTableValueInstance();
            user.tableName = "ConsoleUser";
            user.tableIdnName = "ConsoleUser_Idn";
            user.insertColumns = new ArrayList { "UserName", "Rights" };
            user.insertValues = new ArrayList { userName, 1 };
            user.columnValues = new Dictionary<string, string> { { "UserName", userName } };
            user.foreignKeyValues = new ArrayList { scopeRow };
            return user;
        }

        private static void Ensure(ITableValue row)
        {
            // The helper takes its language from the thread's culture; the suite's is ENU.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            OleDbHelper helper = new OleDbHelper();
            helper.Initialize(new DbConnection(DbConnection.GetCoreName()).ConnectionString);
            using (ITableValue ensurer = DBProvider.GetTableValueInstance())
            {
                // As CreateValues does: every row is given the helper it is written through.
                row.OleDBHelper = helper;
                foreach (ITableValue child in row.foreignKeyValues) child.OleDBHelper = helper;
                ensurer.OleDBHelper = helper;
                ensurer.EnsureValues(new ArrayList { row }, 0);
            }
            helper.Dispose();
        }

        private static DataTable Scopes(string userName)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
                return db.ExecuteDataTable("SELECT s.SCOPE_IDN FROM CONSOLEUSER u, CONSOLEUSERSCOPE s WHERE s.CONSOLEUSER_IDN = u.CONSOLEUSER_IDN AND u.USERNAME = ?", userName);
        }

        [Fact]
        public void EnsureValuesInsertsMissingRowsWithChildrenKeyedToTheParent()
        {
            string name = "user " + Guid.NewGuid().ToString("N");
            Ensure(User(name, 2));

            DataTable scopes = Scopes(name);
            Assert.Single(scopes.Rows);
            Assert.Equal(2, Convert.ToInt32(scopes.Rows[0][0]));
        }

        [Fact]
        public void EnsureValuesFindsExistingRowsAndAddsOnlyMissingChildren()
        {
            string name = "user " + Guid.NewGuid().ToString("N");
            Ensure(User(name, 2));
            Ensure(User(name, 2));
            Ensure(User(name, 5));

            using (IDatabase db = DBProvider.GetDatabaseInstance())
                Assert.Single(db.ExecuteDataTable("SELECT * FROM CONSOLEUSER WHERE USERNAME = ?", name).Rows);
            Assert.Equal(2, Scopes(name).Rows.Count);
        }
    }
}
