using System;
using System.Collections;
using System.Data;
using System.Linq;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesDatabase
{
    [Collection("DataServices database")]
    public class QueryTests
    {
        private static string ConnectionString()
        {
            return new DbConnection(DbConnection.GetCoreName()).ConnectionString;
        }

        private static DataTable Rows(string sql, params object[] parameters)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
                return db.ExecuteDataTable(sql, parameters);
        }

        [Fact]
        public void SaveQueryStoresQueryFieldsAndSortsInStoredNames()
        {
            string name = "probe " + Guid.NewGuid().ToString("N");
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                db.ExecuteNonQuery("DELETE FROM METAATTRIBUTES WHERE DEF = ?", "Device Name");
                db.ExecuteNonQuery("INSERT INTO METAATTRIBUTES (ATTRNAME, DEF, ENU) VALUES (?, ?, ?)", "DeviceName", "Device Name", "Name of Device");
            }
            using (IQuery query = DBProvider.GetQueryInstance())
            {
                int id = query.SaveQuery(ConnectionString(), -1, name, "\"Computer\".\"Name of Device\" = \"pc1\"",
                    new ArrayList { "\"Computer\".\"Name of Device\"", "\"Computer\".\"Type\"" }, new ArrayList { "\"Computer\".\"Type\"" });

                Assert.True(id > 0);
                DataRow row = Rows("SELECT * FROM QUERY WHERE QUERY_IDN = ?", id).Rows[0];
                Assert.Equal(name, row["NAME"]);
                Assert.Equal(1, Convert.ToInt32(row["CONSOLEUSER_IDN"]));
                Assert.Equal("\"Computer\".\"Device Name\" = \"pc1\"", row["FILTER"]);
                Assert.Contains("FROM Computer", row["QUERYSQL"].ToString());
                DataTable fields = Rows("SELECT BNFFIELDS FROM QUERYFIELDS WHERE QUERY_IDN = ? ORDER BY QUERYFIELDS_IDN", id);
                Assert.Equal(new object[] { "\"Computer\".\"Device Name\"", "\"Computer\".\"Type\"" }, new[] { fields.Rows[0][0], fields.Rows[1][0] });
                Assert.Single(Rows("SELECT * FROM QUERYSORT WHERE QUERY_IDN = ?", id).Rows);
            }
        }

        [Fact]
        public void AQuerySavedInTheConsolesLanguageRunsAsSaved()
        {
            string device = "enu-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                db.ExecuteNonQuery("DELETE FROM METAATTRIBUTES WHERE DEF = ?", "Device Name");
                db.ExecuteNonQuery("INSERT INTO METAATTRIBUTES (ATTRNAME, DEF, ENU) VALUES (?, ?, ?)", "DeviceName", "Device Name", "Name of Device");
                db.ExecuteInsert("Computer", new[] { "DeviceName" }, new object[] { device });
            }
            using (IQuery query = DBProvider.GetQueryInstance())
            {
                int id = query.SaveQuery(ConnectionString(), -1, "probe " + device, "\"Computer\".\"Name of Device\" = \"" + device + "\"",
                    new ArrayList { "\"Computer\".\"Name of Device\"" }, new ArrayList());

                DataTable found = Rows(Rows("SELECT QUERYSQL FROM QUERY WHERE QUERY_IDN = ?", id).Rows[0][0].ToString());
                // The saved SQL selects the fields asked for, in their order.
                Assert.Equal(new object[] { device }, found.Rows.Cast<DataRow>().Single().ItemArray);
            }
        }

        [Fact]
        public void SavingUnderATakenNameUpdatesThatQueryAndReplacesItsRows()
        {
            string name = "probe " + Guid.NewGuid().ToString("N");
            string cs = ConnectionString();
            using (IQuery query = DBProvider.GetQueryInstance())
            {
                int first = query.SaveQuery(cs, -1, name, "", new ArrayList { "\"Computer\".\"Type\"", "\"Computer\".\"Device Name\"" }, new ArrayList());
                int second = query.SaveQuery(cs, -1, name, "", new ArrayList { "\"Computer\".\"Type\"" }, new ArrayList());

                Assert.Equal(first, second);
                Assert.Single(Rows("SELECT * FROM QUERY WHERE NAME = ?", name).Rows);
                Assert.Single(Rows("SELECT * FROM QUERYFIELDS WHERE QUERY_IDN = ?", first).Rows);
            }
        }

        [Fact]
        public void SaveQueryWithoutFilterOrNameSavesNothing()
        {
            using (IQuery query = DBProvider.GetQueryInstance())
                Assert.Equal(-1, query.SaveQueryEx(ConnectionString(), -1, "never", null, new ArrayList(), new ArrayList(), null));
            Assert.Empty(Rows("SELECT * FROM QUERY WHERE NAME = ?", "never").Rows);
        }
    }
}
