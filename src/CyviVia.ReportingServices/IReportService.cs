namespace CyviVia.ReportingServices
{
    /// <summary>The reporting host's services to its report viewers.</summary>
    public interface IReportService
    {
        string CoreName { get; }

        Report GetReportByGuid(string guid);

        /// <summary>Writes the rows of the SQL, run with its parameters, to a CSV file.</summary>
        void ExportToCSV(string targetPath, string sql, CyviVia.ManagementSuite.Database.Database database, FileIO fileIO, object[] parameters);

        void ViewAsReport(string name, string description, System.Data.DataTable dataTable);
    }
}
