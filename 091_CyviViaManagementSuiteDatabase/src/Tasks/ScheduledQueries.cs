/*
 * Lets COM callers check that the task database can be queried, using a connection of its own from
 * CyviViaDatabase.GetFresh.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using CyviVia.ManagementSuite;
namespace CyviVia.ManagementSuite.Database.Tasks
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("24B2F9A2-A7D0-4077-BDC0-A2C9A80A4DDA")]
    [ComVisible(true)]
    public class ScheduledQueries : IScheduledQueries
    {
        private CyviViaDatabase _database = null;
        
        private CyviViaDatabase Database 
        { 
            get
            {
                // Takes a fresh connection on first use or after its Connection becomes null.
                if (_database == null || _database.Connection == null)
                {
                    _database = CyviViaDatabase.GetFresh();
                }

                return _database;
            }
        }

        [MTAThread]
        public bool VerifyDatabaseConnected()
        {
            // Adding 1 keeps the result at least 1 even when LD_TASK is empty, so true reflects
            // that the query ran, not a row count.
            string sql = "select count(*) + 1 from LD_TASK";

            return 0 != this.Database.ExecuteScalar(sql);

        }


    }

} // CyviVia.ManagementSuite.Database.Tasks
