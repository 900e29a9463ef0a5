/*
 * Windows form that previews a report runtime; one overload also feeds a supplied table to the
 * runtime's data source lookups.
 */
using System;
using System.Windows.Forms;
using DataDynamics.Reports;
using DataDynamics.Reports.Windows.Forms;
using System.Data;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public partial class ReportViewer : Form
	{
        private ReportPreview reportPreview;
        private DataTable _dataTable;

        public ReportViewer()
		{
			InitializeComponent();
		}

		~ReportViewer()
		{
			_dataTable = null;
		}

		internal void Preview(ReportRuntime runtime)
		{
			reportPreview.OpenReport(runtime, runtime.ReportDefinition.Report.Name, false);
		}

		internal void Preview(ReportRuntime runtime, DataTable dataTable)
		{
			_dataTable = dataTable;
			// Subscribed before OpenReport so that lookups raised while the report opens reach the
			// handler.
			runtime.LocateDataSource += reportPreview_LocateDataSource;
			reportPreview.OpenReport(runtime, runtime.ReportDefinition.Report.Name);
			if(reportPreview != null) reportPreview.IsTaskPaneVisible = true;
		}

		void reportPreview_LocateDataSource(object sender, LocateDataSourceEventArgs args)
		{
			// Only a source named exactly Datatable, compared case-sensitively, gets the table;
			// other names return without setting Data.
			if (!args.DataSourceName.Equals(@"Datatable")) return;
			args.Data = _dataTable;
		}
	}
}
