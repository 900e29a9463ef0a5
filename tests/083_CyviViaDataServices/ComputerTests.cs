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
                // Names of their own: other tests add devices at the same time.
                string goneName = "gone-" + Guid.NewGuid().ToString("N"), keptName = "kept-" + Guid.NewGuid().ToString("N");
                db.ExecuteNonQuery("INSERT INTO Computer (DeviceName) VALUES (?)", goneName);
                gone = Convert.ToInt32(db.ExecuteScalar("SELECT MAX(Computer_Idn) FROM Computer WHERE DeviceName = ?", goneName));
                db.ExecuteNonQuery("INSERT INTO Computer (DeviceName) VALUES (?)", keptName);
                kept = Convert.ToInt32(db.ExecuteScalar("SELECT MAX(Computer_Idn) FROM Computer WHERE DeviceName = ?", keptName));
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
