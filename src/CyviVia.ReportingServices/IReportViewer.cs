using System.Data;
using System.Windows.Forms;

namespace CyviVia.ReportingServices
{
    /// <summary>
    /// A report viewer plug-in as the reporting host uses it: it makes, designs, runs and exports
    /// the layouts of the host's reports.
    /// </summary>
    public interface IReportViewer
    {
        void Initialize(IReportDataAccess reportDataAccess, IReportService reportService);

        byte[] CreateDefaultReport(string name, string description);

        void AutogenerateReportFromSQL(Report report, string name, string sql, object[] columns, ReportServiceChartType rsChartType, string queryField);

        Form ViewAsFromDataTable(string name, string description, DataTable dataTable);

        DialogResult Design(Report report);

        void Run(string name, byte[] layout, string scopeIds);

        Form RunAndReturnViewer(string name, byte[] layout, string scopeIds);

        void Export(string targetPath, string name, byte[] layout, string scopeIds);

        bool IsSchedulable(byte[] layout, out bool bCanScheduleCSV);
    }
}
