using System;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesDatabase
{
    [Collection("DataServices database")]
    public class DatabaseTests
    {
        [Fact]
        public void ExecuteInsertReturnsTheIdentityOfTheNewRow()
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                int idn = db.ExecuteInsert("Computer", new[] { "DeviceName", "DisplayName" }, new object[] { "insert probe", null });

                Assert.True(idn > 0);
                Assert.Equal("insert probe", db.ExecuteScalar("SELECT DeviceName FROM Computer WHERE Computer_Idn = ?", idn));
                db.ExecuteNonQuery("DELETE FROM Computer WHERE Computer_Idn = ?", idn);
            }
        }

        [Fact]
        public void APasswordWithEqualsSignsIsKeptWhole()
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                System.Reflection.PropertyInfo connectionString = db.GetType().GetProperty("ConnectionString");
                connectionString.SetValue(db, "provider=SQLOLEDB;data source=core;initial catalog=suite;user id=sa;password=pa=ss=");

                Assert.Equal("pa=ss=", db.GetType().GetProperty("Password").GetValue(db));
                Assert.EndsWith(";password=pa=ss=", (string)connectionString.GetValue(db));
            }
        }
    }
}
