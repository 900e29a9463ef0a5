/*
 * The reporting host's services for a core: its name, the CSV export it writes itself, and a data table
 * viewed as a report in the report viewer (024's, loaded by its type name as the host loads it).
 * Reports are not stored here.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace CyviVia.ReportingServices
{
    public sealed class ReportService : IReportService
    {
        public const string ViewerType = "CyviVia.ReportingServices.DataDynamicsReports.ReportViewerDDR, CyviVia.ReportingServices.DataDynamicsReports";

        private readonly IReportDataAccess _dataAccess;

        public ReportService(IReportDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        public string CoreName
        {
            get { return _dataAccess.Database.CoreName; }
        }

        public Report GetReportByGuid(string guid)
        {
            throw new ArgumentException("This host stores no reports: " + guid);
        }

        public void ExportToCSV(string targetPath, string sql, CyviVia.ManagementSuite.Database.Database database, FileIO fileIO, object[] parameters)
        {
            DataTable table = database.ExecuteDataTableP(sql, parameters ?? new object[0]);
            StringBuilder csv = new StringBuilder();
            csv.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));
            foreach (DataRow row in table.Rows)
                csv.AppendLine(string.Join(",", row.ItemArray.Select(v => Quote(Convert.ToString(v)))));
            File.WriteAllText(targetPath, csv.ToString());
        }

        /// <summary>Shows the rows in the report viewer as a report of that name.</summary>
        public void ViewAsReport(string name, string description, DataTable dataTable)
        {
            IReportViewer viewer = (IReportViewer)Activator.CreateInstance(Type.GetType(ViewerType, true));
            viewer.Initialize(_dataAccess, this);
            viewer.ViewAsFromDataTable(name, description, dataTable).Show();
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
