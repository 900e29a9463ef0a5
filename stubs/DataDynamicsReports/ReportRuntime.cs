// Stand-in for DataDynamics Reports: a run of a report definition. It fetches each data set's rows from the
// data source the set names (an OLE DB query, or the table the LocateDataSource handler hands in) and lays out
// the report's text boxes and its tables' rows as text. Charts and groups are not laid out (no rendering engine).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using DataDynamics.Reports.Expressions;
using DataDynamics.Reports.Extensibility;
using DataDynamics.Reports.Extensibility.Definition.Components;
using DataDynamics.Reports.Extensibility.Rendering;
using DataDynamics.Reports.Extensibility.Rendering.IO;
using DataDynamics.Reports.ReportObjectModel;
using SqlServerOleDb;
using RdlDataSet = DataDynamics.Reports.ReportObjectModel.DataSet;

namespace DataDynamics.Reports
{
    public sealed class LocateDataSourceEventArgs : EventArgs
    {
        internal LocateDataSourceEventArgs(string dataSourceName, string dataSetName)
        {
            DataSourceName = dataSourceName;
            DataSetName = dataSetName;
        }

        public string DataSourceName { get; private set; }

        public string DataSetName { get; private set; }

        /// <summary>The rows for the data source: a DataTable, DataView or DataSet (its first table).</summary>
        public object Data { get; set; }
    }

    public delegate void LocateDataSourceEventHandler(object sender, LocateDataSourceEventArgs args);

    /// <summary>What a run lays out: the report's texts, and each table's captions and rows.</summary>
    internal sealed class ReportResult
    {
        public string Name;
        public readonly List<string> Texts = new List<string>();
        public readonly List<TableResult> Tables = new List<TableResult>();
    }

    internal sealed class TableResult
    {
        public string Name;
        public string[] Columns;
        public readonly List<string[]> Rows = new List<string[]>();
    }

    public class ReportRuntime
    {
        private static readonly Regex FieldReference = new Regex(@"^\s*Fields(?:\.Item\(\s*""([^""]+)""\s*\)|!(\w+))\.Value\s*$");
        private static readonly Regex ParameterReference = new Regex(@"^\s*Parameters(?:\.Item\(\s*""([^""]+)""\s*\)|!(\w+))\.Value\s*$");

        private readonly Dictionary<string, DataTable> _data = new Dictionary<string, DataTable>();

        public ReportRuntime(ReportDefinition reportDefinition)
        {
            ReportDefinition = reportDefinition;
        }

        public ReportDefinition ReportDefinition { get; private set; }

        public event LocateDataSourceEventHandler LocateDataSource;

        public void Render(IRenderingExtension renderingExtension, StreamProvider streamProvider)
        {
            Render(renderingExtension, streamProvider, new NameValueCollection());
        }

        public void Render(IRenderingExtension renderingExtension, StreamProvider streamProvider, NameValueCollection settings)
        {
            RowRenderer renderer = renderingExtension as RowRenderer;
            if (renderer == null)
                throw new NotSupportedException("Rendering extension not supported here: " + renderingExtension);
            ReportResult result = Run();
            using (Stream stream = streamProvider.CreateStream(renderer.FileExtension))
                renderer.Write(result, stream, settings ?? new NameValueCollection());
        }

        internal ReportResult Run()
        {
            Report report = ReportDefinition.Report;
            ReportResult result = new ReportResult { Name = report.Name };
            if (report.PageHeader != null)
                Lay(report.PageHeader.ReportItems, result);
            Lay(report.Body.ReportItems, result);
            if (report.PageFooter != null)
                Lay(report.PageFooter.ReportItems, result);
            return result;
        }

        private void Lay(ReportItemCollection items, ReportResult result)
        {
            foreach (ReportItem item in items)
            {
                if (item is TextBox)
                {
                    string text = Evaluate(((TextBox)item).Value, null, null);
                    if (!string.IsNullOrEmpty(text))
                        result.Texts.Add(text);
                }
                else if (item is CustomReportItem)
                    Lay(((CustomReportItem)item).ReportItems, result);
                else if (item is Table)
                    result.Tables.Add(LayTable((Table)item));
            }
        }

        private TableResult LayTable(Table table)
        {
            RdlDataSet dataSet = null;
            foreach (RdlDataSet candidate in ReportDefinition.Report.DataSets)
                if (table.DataSetName == null || candidate.Name == table.DataSetName)
                {
                    dataSet = candidate;
                    break;
                }
            if (dataSet == null)
                throw new InvalidOperationException("The table " + table.Name + " has no data set.");
            DataTable rows = GetData(dataSet);

            // The column captions are the last header row: the table's own, else its first group's.
            List<TableRow> headerRows = table.Header.TableRows.Count > 0 || table.TableGroups.Count == 0
                ? table.Header.TableRows : table.TableGroups[0].Header.TableRows;
            TableRow detail = table.Details.TableRows.Count > 0 ? table.Details.TableRows[0] : new TableRow();
            TableResult result = new TableResult { Name = table.Name };
            result.Columns = headerRows.Count > 0
                ? Cells(headerRows[headerRows.Count - 1], dataSet, null)
                : Cells(detail, null, null);
            foreach (DataRow row in rows.Rows)
                result.Rows.Add(Cells(detail, dataSet, row));
            return result;
        }

        private string[] Cells(TableRow row, RdlDataSet dataSet, DataRow data)
        {
            List<string> cells = new List<string>();
            foreach (TableCell cell in row.TableCells)
            {
                TextBox text = cell.ReportItems.Count > 0 ? cell.ReportItems[0] as TextBox : null;
                cells.Add(text == null ? string.Empty : Evaluate(text.Value, dataSet, data));
            }
            return cells.ToArray();
        }

        /// <summary>
        /// A constant as is; a field's or parameter's value; any other expression as its text.
        /// </summary>
        private string Evaluate(ExpressionInfo value, RdlDataSet dataSet, DataRow row)
        {
            return Convert.ToString(Value(value, dataSet, row), CultureInfo.CurrentCulture);
        }

        private object Value(ExpressionInfo value, RdlDataSet dataSet, DataRow row)
        {
            if (value == null)
                return string.Empty;
            if (value.IsConstant)
                return value.Expression;
            Match match = FieldReference.Match(value.Expression);
            if (match.Success)
            {
                if (row == null)
                    return string.Empty;
                string name = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
                foreach (Field field in dataSet.Fields)
                    if (field.Name == name && !string.IsNullOrEmpty(field.DataField))
                        name = field.DataField;
                object cell = row[name];
                return cell == DBNull.Value ? string.Empty : cell;
            }
            match = ParameterReference.Match(value.Expression);
            if (match.Success)
            {
                string name = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
                foreach (ReportParameter parameter in ReportDefinition.Report.ReportParameters)
                    if (parameter.Name == name && parameter.DefaultValue.Values.Count > 0)
                        return Value(parameter.DefaultValue.Values[0], dataSet, row);
                throw new InvalidOperationException("The report parameter " + name + " has no value.");
            }
            return value.ToString();
        }

        private DataTable GetData(RdlDataSet dataSet)
        {
            DataTable table;
            if (_data.TryGetValue(dataSet.Name ?? string.Empty, out table))
                return table;

            DataSource source = null;
            foreach (DataSource candidate in ReportDefinition.Report.DataSources)
                if (string.Equals(candidate.Name, dataSet.Query.DataSourceName, StringComparison.OrdinalIgnoreCase))
                    source = candidate;
            if (source == null)
                throw new InvalidOperationException("The data set " + dataSet.Name + " names the data source " + dataSet.Query.DataSourceName + ", which the report does not define.");
            ConnectionProperties connection = string.IsNullOrEmpty(source.DataSourceReference)
                ? source.ConnectionProperties : SharedDataSource(source.DataSourceReference);

            switch ((connection.DataProvider ?? string.Empty).ToUpperInvariant())
            {
                case "DATASET":
                    LocateDataSourceEventArgs args = new LocateDataSourceEventArgs(source.Name, dataSet.Name);
                    if (LocateDataSource != null)
                        LocateDataSource(this, args);
                    table = args.Data as DataTable;
                    if (args.Data is DataView)
                        table = ((DataView)args.Data).ToTable();
                    if (args.Data is System.Data.DataSet && ((System.Data.DataSet)args.Data).Tables.Count > 0)
                        table = ((System.Data.DataSet)args.Data).Tables[0];
                    if (table == null)
                        throw new InvalidOperationException("No data was handed in for the data source " + source.Name + ".");
                    break;
                case "OLEDB":
                    table = new DataTable(dataSet.Name);
                    using (OleDbConnection oleDb = new OleDbConnection(connection.ConnectString))
                    using (OleDbCommand command = new OleDbCommand(dataSet.Query.CommandText.ToString(), oleDb))
                    {
                        if (dataSet.Query.CommandType == QueryCommandType.StoredProcedure)
                            command.CommandType = CommandType.StoredProcedure;
                        foreach (QueryParameter parameter in dataSet.Query.QueryParameters)
                            command.Parameters.AddWithValue(parameter.Name, Value(parameter.Value, dataSet, null));
                        oleDb.Open();
                        new OleDbDataAdapter(command).Fill(table);
                    }
                    break;
                default:
                    throw new NotSupportedException("Data provider not supported here: " + connection.DataProvider);
            }
            _data[dataSet.Name ?? string.Empty] = table;
            return table;
        }

        /// <summary>A shared data source file: RptDataSource/ConnectionProperties/{DataProvider, ConnectString}.</summary>
        private ConnectionProperties SharedDataSource(string reference)
        {
            Resource resource = ReportDefinition.ResourceLocator.GetResource(new ResourceInfo(reference));
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            using (Stream stream = resource.Stream)
                document.Load(stream);
            XmlNode properties = document.SelectSingleNode("RptDataSource/ConnectionProperties");
            if (properties == null)
                throw new InvalidOperationException("Not a shared data source: " + reference);
            return new ConnectionProperties
            {
                DataProvider = properties.SelectSingleNode("DataProvider") == null ? null : properties.SelectSingleNode("DataProvider").InnerText,
                ConnectString = properties.SelectSingleNode("ConnectString") == null ? null : properties.SelectSingleNode("ConnectString").InnerText
            };
        }
    }
}
