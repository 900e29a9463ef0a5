using System;
using System.Collections;
using CyviVia.DataServices;
using Xunit;

namespace Tests.DataServicesDatabase
{
    [Collection("DataServices database")]
    public class ComputerTests
    {
        [Fact]
        public void DeleteDevicesRemovesTheDevicesAndTheirComponentRows()
        {
            int gone, kept;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // The identities of these inserts (other tests add computers at the same time).
                gone = db.ExecuteInsert("Computer", new[] { "DeviceName" }, new object[] { "gone" });
                kept = db.ExecuteInsert("Computer", new[] { "DeviceName" }, new object[] { "kept" });
                db.ExecuteNonQuery("INSERT INTO Memory (Computer_Idn, BytesTotal) VALUES (?, ?)", gone, 512);
                db.ExecuteNonQuery("INSERT INTO Memory (Computer_Idn, BytesTotal) VALUES (?, ?)", kept, 512);
            }

            using (IComputer computer = DBProvider.GetComputerInstance())
                computer.DeleteDevices(new ArrayList { gone });

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                Assert.Equal(0, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM MEMORY WHERE COMPUTER_IDN = ?", gone)));
                Assert.Equal(0, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM COMPUTER WHERE COMPUTER_IDN = ?", gone)));
                Assert.Equal(1, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM MEMORY WHERE COMPUTER_IDN = ?", kept)));
            }
        }
    }
}
