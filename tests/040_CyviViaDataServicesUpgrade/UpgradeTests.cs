using System;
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
