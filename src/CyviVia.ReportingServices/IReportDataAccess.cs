namespace CyviVia.ReportingServices
{
    /// <summary>A core's database as the reports read it.</summary>
    public interface IReportDataAccess
    {
        CyviVia.ManagementSuite.Database.Database Database { get; }

        /// <summary>The OLE DB connection string of the core's database.</summary>
        string ConnectionString { get; }
    }
}
