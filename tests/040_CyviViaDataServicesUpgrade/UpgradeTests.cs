using System;
using System.Collections;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesUpgrade
{
    [Collection("DataServices database")]
    public class UpgradeTests
    {
        private static string ConnectionString()
        {
            return new DbConnection(DbConnection.GetCoreName()).ConnectionString;
        }

        [Fact]
        public void FixMemoryQueriesRescalesMemoryFiltersToMegabytes()
        {
            string name = "memory " + Guid.NewGuid().ToString("N");
            int memoryQuery, otherQuery;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                db.ExecuteNonQuery("INSERT INTO QUERY (NAME, FILTER) VALUES (?, ?)", name, "\"Computer\".\"Memory\".\"Bytes Total\" >= 2048");
                memoryQuery = Convert.ToInt32(db.ExecuteScalar("SELECT MAX(QUERY_IDN) FROM QUERY"));
                db.ExecuteNonQuery("INSERT INTO QUERY (NAME, FILTER) VALUES (?, ?)", name, "\"Computer\".\"Type\" = \"2048\"");
                otherQuery = Convert.ToInt32(db.ExecuteScalar("SELECT MAX(QUERY_IDN) FROM QUERY"));
            }

            using (IUpgrade upgrade = DBProvider.GetUpgradeInstance())
                upgrade.FixMemoryQueries(ConnectionString());

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                Assert.Equal("\"Computer\".\"Memory\".\"Bytes Total\" >= 2", db.ExecuteScalar("SELECT FILTER FROM QUERY WHERE QUERY_IDN = ?", memoryQuery));
                Assert.Equal("\"Computer\".\"Type\" = \"2048\"", db.ExecuteScalar("SELECT FILTER FROM QUERY WHERE QUERY_IDN = ?", otherQuery));
            }
        }

        /// <summary>
        /// The statements that recreate a custom table (what the upgrade runs on the new database),
        /// from the catalog: columns with identity, defaults and SQL Server's types (bit), primary key,
        /// unique and foreign keys, then the other indexes; run after the table is dropped, they make it again.
        /// </summary>
        [Fact]
        public void GetCreateTableSqlRecreatesATableFromTheCatalog()
        {
            OleDbHelper helper = new OleDbHelper();
            using (IUpgrade upgrade = DBProvider.GetUpgradeInstance())
            {
                Assert.True(helper.Initialize(ConnectionString()));
                helper.ExecuteNonQuery("DROP TABLE IF EXISTS GENPROBE");
                helper.ExecuteNonQuery("DROP TABLE IF EXISTS GENPROBEPARENT");
                helper.ExecuteNonQuery("CREATE TABLE GENPROBEPARENT (GENPROBEPARENT_IDN int IDENTITY(1,1) NOT NULL PRIMARY KEY)");
                helper.ExecuteNonQuery("CREATE TABLE GENPROBE (GENPROBE_IDN int IDENTITY(1,1) NOT NULL, NAME nvarchar(50) NOT NULL, CODE int, PARENT_IDN int, ADDED datetime DEFAULT GETDATE(), ENABLED bit DEFAULT 1, "
                    + "CONSTRAINT PK_GENPROBE PRIMARY KEY (GENPROBE_IDN), CONSTRAINT UQ_GENPROBE_CODE UNIQUE (CODE), "
                    + "CONSTRAINT FK_GENPROBE_PARENT FOREIGN KEY (PARENT_IDN) REFERENCES GENPROBEPARENT (GENPROBEPARENT_IDN) ON DELETE CASCADE)");
                helper.ExecuteNonQuery("CREATE INDEX IX_GENPROBE_NAME ON GENPROBE (NAME, CODE)");
                Type generation = upgrade.GetType().Assembly.GetType("CyviVia.DataServices.Upgrade.SchemaGeneration");

                ArrayList statements = (ArrayList)generation.GetMethod("GetCreateTableSQL").Invoke(Activator.CreateInstance(generation, true), new object[] { helper, "GenProbe" });

                Assert.Equal(new object[] {
                    "CREATE TABLE GenProbe (GENPROBE_IDN int IDENTITY NOT NULL, NAME NVARCHAR(max) NOT NULL, CODE int, PARENT_IDN int, ADDED datetime DEFAULT (LOCALTIMESTAMP), ENABLED bit DEFAULT (1), "
                    + "CONSTRAINT PK_GENPROBE PRIMARY KEY (GENPROBE_IDN), CONSTRAINT UQ_GENPROBE_CODE UNIQUE (CODE), "
                    + "CONSTRAINT FK_GENPROBE_PARENT FOREIGN KEY (PARENT_IDN) REFERENCES GENPROBEPARENT (GENPROBEPARENT_IDN) ON DELETE CASCADE)",
                    "CREATE INDEX IX_GENPROBE_NAME ON GenProbe(NAME, CODE)" }, statements.ToArray());
                helper.ExecuteNonQuery("DROP TABLE GENPROBE");
                foreach (string sql in statements)
                    helper.ExecuteNonQuery(sql);
                helper.ExecuteNonQuery("INSERT INTO GENPROBE (NAME) VALUES (?)", "again");
                Assert.Equal(1, Convert.ToInt32(helper.ExecuteScalar("SELECT COUNT(*) FROM GENPROBE WHERE ADDED IS NOT NULL AND ENABLED = 1 AND GENPROBE_IDN = 1")));
                helper.ExecuteNonQuery("DROP TABLE GENPROBE");
                helper.ExecuteNonQuery("DROP TABLE GENPROBEPARENT");
            }
            helper.Dispose();
        }

        [Fact]
        public void GetCreateTableSqlKeepsASmallintColumnsType()
        {
            OleDbHelper helper = new OleDbHelper();
            using (IUpgrade upgrade = DBProvider.GetUpgradeInstance())
            {
                Assert.True(helper.Initialize(ConnectionString()));
                helper.ExecuteNonQuery("DROP TABLE IF EXISTS GENSMALL");
                helper.ExecuteNonQuery("CREATE TABLE GENSMALL (LEVEL smallint)");
                Type generation = upgrade.GetType().Assembly.GetType("CyviVia.DataServices.Upgrade.SchemaGeneration");

                ArrayList statements = (ArrayList)generation.GetMethod("GetCreateTableSQL").Invoke(Activator.CreateInstance(generation, true), new object[] { helper, "GenSmall" });

                Assert.Equal("CREATE TABLE GenSmall (LEVEL smallint)", statements[0]);
                helper.ExecuteNonQuery("DROP TABLE GENSMALL");
            }
            helper.Dispose();
        }

        [Fact]
        public void UpgradeStopsWhenTheLegacyDatabaseCannotBeOpened()
        {
            using (IUpgrade upgrade = DBProvider.GetUpgradeInstance())
            {
                Assert.ThrowsAny<Exception>(() => upgrade.UpgradeLegacyDBToUnicode(ConnectionString(),
                    "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Initial Catalog=legacy;User ID=none;Password=none", "LEGACY", "ENU"));
            }
        }
    }
}
