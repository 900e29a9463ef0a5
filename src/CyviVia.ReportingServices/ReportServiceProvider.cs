using System;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ReportingServices
{
    /// <summary>
    /// Hands out the reporting objects of a core. This machine knows one core, the one its
    /// registry's connection settings name.
    /// </summary>
    public static class ReportServiceProvider
    {
        public static IReportDataAccess GetReportDataAccessInstance(string coreName)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();
            if (!string.IsNullOrEmpty(coreName) && !string.Equals(coreName, database.CoreName, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("No connection settings for the core " + coreName, "coreName");
            return new ReportDataAccess(database);
        }

        public static IReportService GetReportServiceInstance(string coreName)
        {
            return new ReportService(GetReportDataAccessInstance(coreName));
        }

        private sealed class ReportDataAccess : IReportDataAccess
        {
            private readonly CyviViaDatabase _database;

            public ReportDataAccess(CyviViaDatabase database)
            {
                _database = database;
            }

            public CyviVia.ManagementSuite.Database.Database Database
            {
                get { return _database; }
            }

            public string ConnectionString
            {
                get { return _database.ConnectionString; }
            }
        }
    }
}
