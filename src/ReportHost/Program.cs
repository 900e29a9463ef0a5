/*
 * Does the reporting host's part for 024 (the host is not in the repo): it loads the report viewer by type
 * name, hands it the core's report data access and a report service, and makes a report from a SELECT of the
 * core's database (or loads a saved layout), then shows it in the viewer, or saves or exports it.
 *
 *   mono ReportHost.exe sql=<SELECT> [name=<report name>] [chart=Bar3D|Pie3D] [group=<column>] [table] | layout=<file>
 *                       [design] [save=<file>] [scope=<ids>] [export=<file>] [close=<seconds>]
 *
 * table shows the SELECT's rows as a report made from the data table, instead of a report over the query; design
 * opens the report in the viewer's designer first (and ends there unless it is saved).
 *
 * Run it with MONO_IOMAP=all: the viewer finds its master report and shared data source under "<folder>\reporting".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using CyviVia.ReportingServices;

namespace ReportHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Dictionary<string, string> options = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
            string value;
            string name = options.TryGetValue("name", out value) ? value : "Report";
            string scope = options.TryGetValue("scope", out value) ? value : "";

            IReportDataAccess dataAccess = ReportServiceProvider.GetReportDataAccessInstance(CyviViaDatabase.Get().CoreName);
            IReportViewer viewer = (IReportViewer)Activator.CreateInstance(Type.GetType(ReportService.ViewerType, true));
            viewer.Initialize(dataAccess, new ReportService(dataAccess));

            Report report = new Report { Name = name, Description = "Made by the example reporting host" };
            if (options.TryGetValue("layout", out value))
                report.Layout = File.ReadAllBytes(value);
            else
            {
                string sql = options["sql"];
                DataTable rows = dataAccess.Database.ExecuteDataTable(sql);
                if (options.ContainsKey("table"))
                    return Show(viewer.ViewAsFromDataTable(name, report.Description, rows), options);
                object[] columns = rows.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName).ToArray();
                ReportServiceChartType chart = options.TryGetValue("chart", out value) ? (ReportServiceChartType)Enum.Parse(typeof(ReportServiceChartType), value) : ReportServiceChartType.None;
                report.Layout = viewer.CreateDefaultReport(name, report.Description);
                viewer.AutogenerateReportFromSQL(report, name, sql, columns, chart, options.TryGetValue("group", out value) ? value : null);
            }
            if (options.ContainsKey("design") && viewer.Design(report) != DialogResult.OK)
                return 1;
            if (options.TryGetValue("save", out value))
                File.WriteAllBytes(value, report.Layout);
            if (options.TryGetValue("export", out value))
            {
                viewer.Export(value, name, report.Layout, scope);
                Console.WriteLine("Exported {0} to {1}", name, value);
                return 0;
            }

            return Show(viewer.RunAndReturnViewer(name, report.Layout, scope), options);
        }

        private static int Show(Form form, Dictionary<string, string> options)
        {
            string value;
            if (form == null)
                return 1;
            if (options.TryGetValue("close", out value))
            {
                Timer timer = new Timer { Interval = int.Parse(value) * 1000 };
                timer.Tick += delegate { form.Close(); };
                timer.Start();
            }
            Console.WriteLine("Showing {0}", form.Text);
            Application.Run(form);
            return 0;
        }
    }
}
