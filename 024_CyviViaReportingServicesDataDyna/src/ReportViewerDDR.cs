/*
 * Turns stored report layouts (RDL text held as UTF-8 bytes) into report-engine definitions and
 * does everything done with them. It creates layouts from a master template, generates table and
 * chart layouts from a SQL query or a DataTable, opens designer and preview windows, judges
 * whether a layout can be scheduled, and exports to files. Nearly every public method starts with
 * PrepareReportDefinition. Methods that run a report then go through PrepareReportRuntime, which
 * fills default parameters and checks each dataset query. Initialize must be called first, because
 * it stores the data-access and service objects and fills the chart-type map. Methods that change
 * a layout write it back to the Report as UTF-8 RDL, and UI-facing methods show exceptions in a
 * message box instead of throwing them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using DataDynamics.Reports;
using DataDynamics.Reports.Expressions;
using DataDynamics.Reports.Extensibility;
using DataDynamics.Reports.Extensibility.Definition.Components;
using DataDynamics.Reports.Extensibility.Rendering;
using DataDynamics.Reports.Extensibility.Rendering.IO;
using DataDynamics.Reports.Rendering.Excel;
using DataDynamics.Reports.Rendering.Html;
using DataDynamics.Reports.Rendering.IO;
using DataDynamics.Reports.Rendering.Pdf;
using DataDynamics.Reports.Rendering.Word;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ReportingServices.DataDynamicsReports;
using DataDynamics.Reports.Rendering.Xml;
using System.Collections.Generic;
using DataDynamics.Reports.ReportObjectModel;
using System.Diagnostics;
using System.Collections.Specialized;

using CyviVia.ReportingServices;
using DataDynamics.Reports.Design;
using CyviVia.ReportingServices.DataDynamicsReports.Properties;
using TextBox = DataDynamics.Reports.ReportObjectModel.TextBox;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public class ReportViewerDDR : IReportViewer
	{
		private static ILog _log = LogForNet.GetLogger("CyviVia Reporting Services");

		private const string columnWidth = "1.3in";

		/// <summary>
		/// Maps the service's chart types to engine chart types. Only Initialize fills it, with two
		/// entries, and Pie3D maps to the plain Pie type. GetChartType reads it.
		/// </summary>
		private Dictionary<ReportServiceChartType, ChartType> _chartTypeMap = new Dictionary<ReportServiceChartType, ChartType>();

		private IReportDataAccess _reportDataAccess;
		private IReportService _reportService;
		/// <summary>
		/// Extension of native layout files. NativeFileExtension returns it, and
		/// AppendFileExtensionToFilter adds it to file-dialog filters.
		/// </summary>
		private string _ext = ".rdlx";

		public void Initialize(IReportDataAccess reportDataAccess, IReportService reportService)
		{
			_reportService = reportService;
			_reportDataAccess = reportDataAccess;

			// Initialize must run only once per instance, because Dictionary.Add throws
			// ArgumentException when a key already exists.
			_chartTypeMap.Add(ReportServiceChartType.Bar3D, ChartType.Bar3D);
			_chartTypeMap.Add(ReportServiceChartType.Pie3D, ChartType.Pie);
		}

		/// <summary>
		/// Builds a new layout from the master template found under the application's startup
		/// folder in a "reporting" subfolder. It returns null if the template cannot be loaded,
		/// after telling the user.
		/// </summary>
		public byte[] CreateDefaultReport(string name, string description)
		{
			ReportDefinition reportDefinition = null;
			try
			{
				string masterReportPath = string.Format(@"{0}\reporting\{1}", System.Windows.Forms.Application.StartupPath, "USLetterLandscape.rdlx-master");
				FileInfo masterReportFileInfo = new FileInfo(masterReportPath);
				reportDefinition = ReportDefinition.CreateFromMaster(new Uri(@"file://" + masterReportFileInfo.FullName));
			}
			catch (Exception ex)
			{
				MessageBox.Show("Exception - creating report from master: " + ex.Message);
				return null;
			}

			((CustomReportItem) reportDefinition.Report.PageHeader.ReportItems["PageTitlePlaceHolder"]).
				ReportItems.Add(CreateTextBox(name, "PageTitlePlaceHolder_Title", "0.375in", "18pt", "Bold", "#003366"));

			((CustomReportItem) reportDefinition.Report.Body.ReportItems["ReportHeaderTitlePlaceHolder"]).
				ReportItems.Add(CreateTextBox(name, "ReportHeaderTitlePlaceHolder_Title", "0.375in", "18pt", "Bold", "#003366"));

			((CustomReportItem)reportDefinition.Report.Body.ReportItems["ReportDescriptionPlaceHolder"]).
                ReportItems.Add(CreateTextBox(description, "ReportDescriptionPlaceHolder_Description", "0.275in", "10pt", "Normal", "Black"));
       
			// The name fills both the page-header and body title placeholders, and the description
			// fills the body description placeholder. UpdateHeader later finds these text boxes by
			// the names given here, so the two must stay in step.
			return Encoding.UTF8.GetBytes(reportDefinition.ToRdlString());
		}

        /// <summary>
        /// Loads the layout and writes it straight back before opening the designer, so the
        /// designer always receives RDL serialized by the engine. It returns the designer's dialog
        /// result, or Cancel after showing any exception.
        /// </summary>
        public DialogResult Design(Report report)
        {
            try
            {
                ReportDefinition reportDefinition = PrepareReportDefinition(report.Layout);
                report.Layout = Encoding.UTF8.GetBytes(reportDefinition.ToRdlString());

                using (ReportDesigner rdlDesigner = new ReportDesigner(_reportDataAccess, _reportService))
                {
                    if (null != report)
                    {
                        rdlDesigner.Report = report;
                    }
                    rdlDesigner.Design();
                    rdlDesigner.ShowDialog();

                    return rdlDesigner.DialogResult;
                }
            }
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Shows the preview modelessly. For an UnauthorizedSqlException, the exception message is
        /// put into the UnauthorizedSQL format resource. Other errors are shown under the
        /// InvalidLayoutFormat caption.
        /// </summary>
        public void Run(string name, byte[] layout, string scopeIds)
        {
			try
			{
				Form form = RunAndReturnViewer(name, layout, scopeIds);
				form.Show();
			}
			catch (UnauthorizedSqlException ex)
			{
				string strFile = ex.Message;
				string msg = string.Format(Resources.UnauthorizedSQL, strFile);

				MessageBox.Show(msg);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, Resources.InvalidLayoutFormat, MessageBoxButtons.OK);
			}
        }

        public static string UnauthorizedSQLMessage
        {
            get
            {
                return Resources.UnauthorizedSQL;
            }
        }

        /// <summary>
        /// Builds the preview form without showing it, and exceptions from loading or preparing
        /// reach the caller. Run catches them, but other callers must do so themselves.
        /// </summary>
        public Form RunAndReturnViewer(string name, byte[] layout, string scopeIds)
        {
            ReportDefinition reportDefinition = PrepareReportDefinition(layout);
            ReportRuntime reportRuntime = PrepareReportRuntime(reportDefinition, scopeIds);
 
            ReportViewer previewForm = new ReportViewer();
            previewForm.Text = name;
            previewForm.Preview(reportRuntime);

            return previewForm;
        }

		/// <summary>
		/// The return value says whether the report can be scheduled at all; the out flag says
		/// whether it can also be scheduled as CSV. A default that is a plain value never blocks
		/// CSV.
		/// </summary>
		public bool IsSchedulable(byte[] layout, out bool bCanScheduleCSV)
		{

			bool bResult = true;
			bCanScheduleCSV = true;
			
            ReportDefinition reportDefinition = PrepareReportDefinition(layout);


			foreach( ReportParameter parm in reportDefinition.Report.ReportParameters )
			{
				//Hidden params DO NOT need to be tested
				if( !parm.Hidden )
				{
					// A visible parameter without a default value would need user input when it
					// runs, so scheduling is refused and the loop stops at the first such
					// parameter.
					if ((parm.DefaultValue.Values == null) || (parm.DefaultValue.Values.Count == 0))
					{
						bResult = false;
						break;
					}

					// Only the first default value is tested. An expression other than the Today
					// forms rules out CSV but not scheduling itself.
					string val = parm.DefaultValue.Values[0].ToString();
					if (!IsParameterSupported(val))
						bCanScheduleCSV = false;
				}
			}

			//we don't need to test this stuff if it's already false...
			if(bCanScheduleCSV)
			{
				// Any dataset whose query text contains '&' rules out CSV. The loop stops at the
				// first one.
				foreach( DataDynamics.Reports.ReportObjectModel.DataSet sqlDC in reportDefinition.Report.DataSets )
				{
					if (!IsSQLOkWithModification(sqlDC.Query.CommandText.Expression.ToString()))
					{
						bCanScheduleCSV = false;
						break;
					}
				}
			}
			
			return bResult;
		}

		/// <summary>
		/// Null, empty, or non-expression values (not starting with '=') pass. An expression passes
		/// only if it contains "=Today" followed by the end of the string or by .AddDays(n), where
		/// n may have one minus sign. For example "=Today" and "=Today.AddDays(-7)" pass, while
		/// "=Now" and "=Today()" fail.
		/// </summary>
		public static bool IsParameterSupported(string strVal)
		{
			bool fOk = true;

			if( !string.IsNullOrEmpty(strVal) && '=' == strVal[0] )
			{
				string strRegexTest = @"=Today($|(\.AddDays\((-{0,1}\d+)\)))";
				
				Regex regEx = new Regex(strRegexTest);

				MatchCollection tokens = regEx.Matches( strVal );
				
				if( 1 > tokens.Count)
					fOk = false;

			}
			return fOk;
		}

		/// <summary>
		/// Returns false if the text contains '&amp;' anywhere. For example, "SELECT a FROM t"
		/// gives true and "SELECT a &amp; b FROM t" gives false.
		/// </summary>
		public static bool IsSQLOkWithModification(string strSQL)
		{
			bool fDidNotContainsCheck = true;

			int iFoundAt = strSQL.IndexOf("&");

			if( 0 <= iFoundAt )
				fDidNotContainsCheck = false;

			return fDidNotContainsCheck;
		}

        /// <summary>
        /// The format comes from the target path's extension in lower case, so "Sales.PDF" and
        /// "sales.pdf" export alike.
        /// </summary>
        public void Export(string targetPath, string name, byte[] layout, string scopeIds)
        {
            ReportDefinition reportDefinition = PrepareReportDefinition(layout);
            ReportRuntime reportRuntime = PrepareReportRuntime(reportDefinition, scopeIds);

            System.IO.FileInfo targetFileInfo = new System.IO.FileInfo(targetPath);

            string exportType = Path.GetExtension(targetPath).ToLowerInvariant();

			// CSV skips the rendering engine entirely and is written by the report service
			// instead.
			if(exportType != ".csv")
			{
				IRenderingExtension device = null;
				NameValueCollection reportSettings = null;
				switch (exportType)
				{
					case ".xls":
						device = new ExcelTransformationDevice();
						break;
					
					case ".html":
					case ".htm":
						device = new HtmlRenderingExtension();
						break;
					
					case ".doc":
						var wordDevice = new WordRenderingExtension();
						// The Word settings start from the extension's own supported settings, and
						// the MHT output flag is set on that full collection.
						reportSettings = wordDevice.GetSupportedSettings().GetSettings();
						reportSettings["UseMhtOutput"] = "on";
						device = wordDevice;
						break;
					
					case ".xml":
						device = new XmlRenderingExtension();
						break;

					// Any extension not listed above, including ".pdf", is rendered as PDF with an
					// empty settings collection.
					default:
						var pdfDevice = new PdfRenderingExtension();
						reportSettings = new NameValueCollection();
						device = pdfDevice;
						break;
				}


				// Output goes to the target's directory under its name without extension. For
				// example, C:\out\sales.xls gives C:\out and "sales".
				var provider = new FileStreamProvider(targetFileInfo.Directory, Path.GetFileNameWithoutExtension(targetFileInfo.Name));
				// Only Word and PDF carry a settings collection; the other formats use the
				// overload without settings.
				if (reportSettings == null)
				{
					reportRuntime.Render(device, provider);
				}
				else
				{
					reportRuntime.Render(device, provider, reportSettings);
				}
             
			}
			else
			{
				// CSV export reads its SQL from the layout's datasets, so a layout without any is
				// rejected here.
				if (reportDefinition.Report.DataSets.Count < 1)
				{
					throw new Exception("DataSets must contain at least 1 entry.");
				}

				SqlParser.CDefaultSQL sql = SqlParser.GetDefaultSQL(reportDefinition);

				// The service writes the file itself from the default SQL and its parameters, run
				// against the data-access object's database.
				_reportService.ExportToCSV(targetPath, sql.SQL, _reportDataAccess.Database, new FileIO(), sql.Parms);

			}

        }

        public void AutogenerateReportFromSQL(Report report, string name, string sql, object[] columns, ReportServiceChartType rsChartType, string queryField)
        {
            try
            {
                ReportDefinition reportDefinition = PrepareReportDefinition(report.Layout);
                
                // remove any dataset that loaded with the master.rdlx-master format
                reportDefinition.Report.DataSets.Clear();

				//It appears that dataSets need a connection and a data entry.

				DataDynamics.Reports.ReportObjectModel.DataSet dataSet = new DataDynamics.Reports.ReportObjectModel.DataSet();
				DataDynamics.Reports.ReportObjectModel.Query query = new DataDynamics.Reports.ReportObjectModel.Query();
				// The dataset is named after the name argument. GetQueryName later reads this name
				// back from the first dataset.
				dataSet.Name = name;
				query.DataSourceName = "DALSALOR";
				query.CommandType = QueryCommandType.Text;
				query.CommandText = ExpressionInfo.FromString(sql);
				dataSet.Query = query;

				// Every column becomes a field whose name and data field are both the column text,
				// with an empty value expression. Each element must be a string, or the foreach
				// cast throws.
				foreach(string column in columns)  
				{
					DataDynamics.Reports.ReportObjectModel.Field reportField = new DataDynamics.Reports.ReportObjectModel.Field(column, column, ExpressionInfo.FromString(string.Empty));
					dataSet.Fields.Add(reportField);
				}

				reportDefinition.Report.DataSets.Add(dataSet);

                // The table, chart and header are generated only while the body placeholder is
                // empty. Running this on a populated layout replaces the dataset but keeps the
                // existing items, so ClearReportItems must run first to regenerate them.
                if (ReportBuilder.GetBodyPlaceHolder(reportDefinition).ReportItems.Count == 0)
                {
                    ReportBuilder.AddTableToBody(reportDefinition, columns, queryField);
					if (rsChartType != ReportServiceChartType.None)
					{
						ReportBuilder.AddChartToBody(reportDefinition, columns, GetChartType(rsChartType), queryField);
                        // find the table and move it down so it doesn't cram in with the chart.
                        Table table = ((Table)FindReportItem(ReportBuilder.GetBodyPlaceHolder(reportDefinition), "TableCustom1"));
                        table.Top = new Length("5.25in");
                        // With a chart present, the table also starts on a new page.
                        table.PageBreakAtStart = true;
					}
                    UpdateHeader(reportDefinition, report.Name, report.Description);
                }

                // The layout is written back whether or not items were generated.
                string sDRXML = reportDefinition.ToRdlString();
                report.Layout = Encoding.UTF8.GetBytes(sDRXML);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.InvalidLayoutFormat, MessageBoxButtons.OK);
            }
        }

        public Form ViewAsFromDataTable(string name, string description, DataTable dataTable)
        {
            try
            {
                // Must run before the fields below are built, so that no two field names collide.
                EnsureColumnNamesAreUnique(dataTable);

                ReportDefinition reportDefinition = PrepareReportDefinition(CreateDefaultReport(name, description));

                DataSource dataSource = new DataSource();
                dataSource.Name = "Datatable";
                // The data provider value means rows come from the DataTable handed to Preview
                // rather than from a database. Clearing DataSources below drops any sources the
                // template brought in.
                dataSource.ConnectionProperties.DataProvider = "DATASET";

                DataDynamics.Reports.ReportObjectModel.DataSet dataSet = new DataDynamics.Reports.ReportObjectModel.DataSet();
                DataDynamics.Reports.ReportObjectModel.Query query = new DataDynamics.Reports.ReportObjectModel.Query();
                dataSet.Name = name;
                query.DataSourceName = "Datatable";
                query.CommandType = QueryCommandType.Text;
                query.CommandText = ExpressionInfo.FromString("DataSet");
                dataSet.Query = query;

                // The columns must match the order of the fields in rendering.
                object[] columns = new Object[dataTable.Columns.Count];
                int i = 0;
                foreach (DataColumn column in dataTable.Columns)
                {
                    columns[i++] = column.ColumnName;

                    DataDynamics.Reports.ReportObjectModel.Field reportField = new DataDynamics.Reports.ReportObjectModel.Field(column.ColumnName, column.ColumnName, ExpressionInfo.FromString(string.Empty));
                    dataSet.Fields.Add(reportField);
                }

                reportDefinition.Report.DataSources.Clear();
                reportDefinition.Report.DataSources.Add(dataSource);
                reportDefinition.Report.DataSets.Add(dataSet);

                // No query field is passed, unlike the SQL path.
                ReportBuilder.AddTableToBody(reportDefinition, columns, null);
                UpdateHeader(reportDefinition, name, string.Empty);

                // An empty scope string is passed, because the data comes from the table.
                ReportRuntime reportRuntime = PrepareReportRuntime(reportDefinition, string.Empty);

                ReportViewer previewForm = new ReportViewer();
                previewForm.Text = name;
                previewForm.Preview(reportRuntime, dataTable);
                previewForm.Show();
                return previewForm;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.InvalidLayoutFormat, MessageBoxButtons.OK);
            }
            // Null means the view failed and the user has already seen the error.
            return null;
        }

        /// <summary>
        /// Renames duplicate column names, compared case-insensitively, by appending a counter. For
        /// example, columns "Name", "name", "NAME" become "Name", "name0", "NAME1": the third tries
        /// "NAME0", finds it taken, then takes "NAME1".
        /// </summary>
        private void EnsureColumnNamesAreUnique(DataTable dataTable)
        {
            IList<string> completedColumnNames = new List<string>();

            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                string temp = dataTable.Columns[i].ColumnName;
                int count = 0;
                string append = string.Empty;

                while (completedColumnNames.Contains((temp + append).ToUpper()))
                {
                    append = (count++).ToString();
                }
                completedColumnNames.Add((temp + append).ToUpper());
                // The stored name keeps its original casing; only the comparison list is
                // upper-cased.
                dataTable.Columns[i].ColumnName = temp + append;
            }
        }

		/// <summary>
		/// Default parameters are filled from the scope ids first, then each dataset query is
		/// tested and localized. All of this happens before the runtime is built, so the runtime
		/// sees the final query text.
		/// </summary>
		public ReportRuntime PrepareReportRuntime(ReportDefinition reportDefinition, string scopeIds)
		{
			_log.Info("Preparing runtime.");

			SqlParser.SetDefaultParameters(reportDefinition, scopeIds);

			foreach (DataDynamics.Reports.ReportObjectModel.DataSet dataSet in reportDefinition.Report.DataSets)
			{
				SqlParser.TestAllowedSQL(dataSet.Query.CommandText.ToString());
				SqlParser.LocalizeString(dataSet.Query, _reportDataAccess);
			}

			return new ReportRuntime(reportDefinition);
		}

		/// <summary>
		/// The resource locator is installed before the layout is loaded, so items loaded with the
		/// layout resolve their resources through it.
		/// </summary>
		public ReportDefinition PrepareReportDefinition(byte[] layout)
		{
            ReportDefinition reportDefinition = new ReportDefinition();
            
			ValidateReport(layout);
			SetupResourceHandling(reportDefinition);
			LoadLayout(layout, reportDefinition);

			// Under a web request, the base URI becomes the current request's directory on the
			// server.
			if (System.Web.HttpContext.Current != null)
			{
				// setting the base url so that it can find the images resource.
				string webPath = string.Empty;
				webPath = System.Web.HttpContext.Current.Server.MapPath(@".\");
				reportDefinition.ResourceLocator.BaseUri = new Uri(webPath);
			}
            
			return reportDefinition;
		}

		private static void ValidateReport(byte[] layout)
		{
			// Debug.Assert is compiled only into debug builds, so release builds skip this check.
			Debug.Assert(layout != null, "Must pass a valid layout.");
		}

		private void SetupResourceHandling(ReportDefinition reportDefinition)
		{
			// Wraps the definition's existing locator together with the report service.
			reportDefinition.ResourceLocator =
				new DALSALORResourceLocator(reportDefinition.ResourceLocator, _reportService);
		}

		static private void LoadLayout(byte[] layout, ReportDefinition reportDefinition)
		{
			// Decodes as UTF-8, matching the encoding used everywhere layouts are written back.
			string str = Encoding.UTF8.GetString(layout);
			System.IO.TextReader textReader = new System.IO.StringReader(str);
			reportDefinition.Load(textReader);
		}

        public void ClearReportItems(Report report)
        {
            try
            {
                ReportDefinition reportDefinition = PrepareReportDefinition(report.Layout);
                // Empties only the body placeholder, which lets a later AutogenerateReportFromSQL
                // regenerate the table and chart.
                ReportBuilder.GetBodyPlaceHolder(reportDefinition).ReportItems.Clear();

                string str = reportDefinition.ToRdlString();
                report.Layout = Encoding.UTF8.GetBytes(str);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.ClearReportItemsException, MessageBoxButtons.OK);
            }
        }

        #region UI Generation
        /// <summary>
        /// Rewrites the title and description text boxes that CreateDefaultReport added. A text box
        /// that is not found is skipped.
        /// </summary>
        private void UpdateHeader(ReportDefinition reportDefinition, string name, string description)
        {
            TextBox title = (TextBox)FindReportItem((CustomReportItem) reportDefinition.Report.PageHeader.ReportItems["PageTitlePlaceHolder"], "PageTitlePlaceHolder_Title");
            if (title != null)
                title.Value = name;

            title = (TextBox)FindReportItem((CustomReportItem) reportDefinition.Report.Body.ReportItems["ReportHeaderTitlePlaceHolder"], "ReportHeaderTitlePlaceHolder_Title");
            if (title != null)
                title.Value = name;

            TextBox description2 = (TextBox)FindReportItem((CustomReportItem)reportDefinition.Report.Body.ReportItems["ReportDescriptionPlaceHolder"], "ReportDescriptionPlaceHolder_Description");
            if (description2 != null)
                description2.Value = description;
        }

        /// <summary>
        /// Returns the first direct child whose name matches exactly (case-sensitive), or null.
        /// Nested items are not searched.
        /// </summary>
        private ReportItem FindReportItem(CustomReportItem container, string name)
        {
            foreach (ReportItem card in container.ReportItems)
            {
                if (card.Name.Equals(name))
                    return card;
            }
            return null;
        }

        /// <summary>
        /// Sizes are report length and style strings such as "0.375in" and "18pt". The box grows
        /// with its text and sits at the container's top-left corner.
        /// </summary>
        private static TextBox CreateTextBox(string text, string name, string height, string fontSize, string weight, string color)
        {
            TextBox textBox = new TextBox();
            textBox.Name = name;
            textBox.CanGrow = true;

            textBox.Value = text;
            textBox.Style.FontSize = ExpressionInfo.FromString(fontSize);
            textBox.Style.FontWeight = ExpressionInfo.FromString(weight);
            textBox.Style.Color = ExpressionInfo.FromString(color);
            textBox.Height = new Length(height);

            textBox.Left = new Length("0cm"); 
            textBox.Top = new Length("0cm");
            return textBox; 
        }

        #endregion

        /// <summary>
        /// Throws KeyNotFoundException for any type without a map entry, such as None.
        /// AutogenerateReportFromSQL therefore calls it only when a chart was asked for.
        /// </summary>
        private ChartType GetChartType(ReportServiceChartType rsChartType)
        {
            return _chartTypeMap[rsChartType];
        }

        /// <summary>
        /// Adds the native extension wherever "*.xml" appears. For example, "XML|*.xml" becomes
        /// "XML|*.xml; *.rdlx".
        /// </summary>
        public string AppendFileExtensionToFilter(string originalFilter)
        {
            return originalFilter.Replace("*.xml", "*.xml; *" + _ext);
        }

        public string NativeFileExtension
        {
            get
            {
                return _ext;
            }
        }

		/// <summary>
		/// Copies the first dataset's name into QueryName. With no datasets, or on any exception,
		/// QueryName is left unchanged.
		/// </summary>
		public void GetQueryName( Report report )
		{
			try
			{
                ReportDefinition reportDefinition = PrepareReportDefinition(report.Layout);
                if (reportDefinition.Report.DataSets.Count > 0)
					report.QueryName = reportDefinition.Report.DataSets[0].Name;
			}catch( Exception ){}
		}

    }
}
