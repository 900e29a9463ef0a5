// Stand-in for DataDynamics Reports: the object model of a report definition, kept as plain RDL-like XML
// (XmlSerializer; element names after RDL's).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using DataDynamics.Reports.Expressions;
using DataDynamics.Reports.Extensibility.Definition.Components;

namespace DataDynamics.Reports.ReportObjectModel
{
    /// <summary>A length such as "1.3in", "18pt" or "2cm"; kept as written until lengths are added.</summary>
    public sealed class Length : IXmlSerializable
    {
        private static readonly Regex Pattern = new Regex(@"^\s*(-?[0-9.]+)\s*(in|cm|mm|pt|pc)?\s*$", RegexOptions.IgnoreCase);
        private string _text = "0in";

        public Length()
        {
        }

        public Length(string text)
        {
            if (!Pattern.IsMatch(text ?? string.Empty))
                throw new FormatException("Not a length: " + text);
            _text = text.Trim();
        }

        public float ToInches()
        {
            Match match = Pattern.Match(_text);
            double value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "cm": return (float)(value / 2.54);
                case "mm": return (float)(value / 25.4);
                case "pt": return (float)(value / 72);
                case "pc": return (float)(value / 6);
                default: return (float)value;
            }
        }

        public override string ToString()
        {
            return _text;
        }

        public static implicit operator Length(string text)
        {
            return text == null ? null : new Length(text);
        }

        public static Length operator +(Length a, Length b)
        {
            float inches = (a == null ? 0 : a.ToInches()) + (b == null ? 0 : b.ToInches());
            return new Length(inches.ToString(CultureInfo.InvariantCulture) + "in");
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            _text = reader.ReadElementContentAsString().Trim();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(_text);
        }
    }

    public enum QueryCommandType
    {
        Text,
        StoredProcedure
    }

    public enum ChartType
    {
        Column,
        Bar,
        Bar3D,
        Line,
        Pie,
        Area
    }

    public enum ChartSubtype
    {
        Plain,
        Stacked,
        PercentStacked
    }

    public enum ChartPalette
    {
        Default,
        EarthTones,
        Excel,
        GrayScale
    }

    public class Report
    {
        public Report()
        {
            Body = new Body();
            DataSources = new DataSourceCollection();
            DataSets = new DataSetCollection();
            ReportParameters = new ReportParameterCollection();
        }

        public string Name { get; set; }

        [XmlArrayItem("DataSource")]
        public DataSourceCollection DataSources { get; set; }

        [XmlArrayItem("DataSet")]
        public DataSetCollection DataSets { get; set; }

        [XmlArrayItem("ReportParameter")]
        public ReportParameterCollection ReportParameters { get; set; }

        public PageSection PageHeader { get; set; }

        public Body Body { get; set; }

        public PageSection PageFooter { get; set; }
    }

    /// <summary>Report items of a container, found by name with the string indexer (null when absent).</summary>
    public class ReportItemCollection : Collection<ReportItem>
    {
        public ReportItem this[string name]
        {
            get
            {
                foreach (ReportItem item in this)
                    if (item.Name == name)
                        return item;
                return null;
            }
        }
    }

    public abstract class ReportItemContainer
    {
        protected ReportItemContainer()
        {
            ReportItems = new ReportItemCollection();
        }

        [XmlArrayItem("Textbox", typeof(TextBox))]
        [XmlArrayItem("Table", typeof(Table))]
        [XmlArrayItem("Chart", typeof(Chart))]
        [XmlArrayItem("CustomReportItem", typeof(CustomReportItem))]
        public ReportItemCollection ReportItems { get; set; }

        public Length Height { get; set; }
    }

    public class Body : ReportItemContainer
    {
    }

    public class PageSection : ReportItemContainer
    {
    }

    public abstract class ReportItem
    {
        protected ReportItem()
        {
            Style = new Style();
        }

        [XmlAttribute]
        public string Name { get; set; }

        public Length Left { get; set; }

        public Length Top { get; set; }

        public Length Width { get; set; }

        public Length Height { get; set; }

        public ExpressionInfo Bookmark { get; set; }

        public Style Style { get; set; }
    }

    public class Border
    {
        public ExpressionInfo Default { get; set; }
        public ExpressionInfo Top { get; set; }
        public ExpressionInfo Bottom { get; set; }
        public ExpressionInfo Left { get; set; }
        public ExpressionInfo Right { get; set; }
    }

    public class Style
    {
        public Style()
        {
            BorderStyle = new Border();
            BorderColor = new Border();
            BorderWidth = new Border();
        }

        public Border BorderStyle { get; set; }
        public Border BorderColor { get; set; }
        public Border BorderWidth { get; set; }
        public ExpressionInfo BackgroundColor { get; set; }
        public ExpressionInfo FontFamily { get; set; }
        public ExpressionInfo FontSize { get; set; }
        public ExpressionInfo FontStyle { get; set; }
        public ExpressionInfo FontWeight { get; set; }
        public ExpressionInfo Color { get; set; }
        public ExpressionInfo TextAlign { get; set; }
        public ExpressionInfo VerticalAlign { get; set; }
        public ExpressionInfo PaddingLeft { get; set; }
        public ExpressionInfo PaddingRight { get; set; }
        public ExpressionInfo PaddingTop { get; set; }
        public ExpressionInfo PaddingBottom { get; set; }
    }

    public class TextBox : ReportItem
    {
        public ExpressionInfo Value { get; set; }

        public bool CanGrow { get; set; }
    }

    public class TableRow
    {
        public TableRow()
        {
            TableCells = new List<TableCell>();
        }

        public Length Height { get; set; }

        [XmlArrayItem("TableCell")]
        public List<TableCell> TableCells { get; set; }
    }

    public class TableCell : ReportItemContainer
    {
        public TableCell()
        {
            ColSpan = 1;
        }

        public int ColSpan { get; set; }
    }

    public class TableColumn
    {
        public Length Width { get; set; }
    }

    /// <summary>A header, footer or detail band of a table or of one of its groups.</summary>
    public class TableBand
    {
        public TableBand()
        {
            TableRows = new List<TableRow>();
        }

        [XmlArrayItem("TableRow")]
        public List<TableRow> TableRows { get; set; }

        public bool RepeatOnNewPage { get; set; }
    }

    public class Grouping
    {
        public Grouping()
        {
            GroupExpressions = new List<ExpressionInfo>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        public ExpressionInfo Label { get; set; }

        [XmlArrayItem("GroupExpression")]
        public List<ExpressionInfo> GroupExpressions { get; set; }
    }

    public class TableGroup
    {
        public TableGroup()
        {
            Header = new TableBand();
            Footer = new TableBand();
        }

        public Grouping Grouping { get; set; }

        public TableBand Header { get; set; }

        public TableBand Footer { get; set; }
    }

    public class Table : ReportItem
    {
        public Table()
        {
            TableColumns = new List<TableColumn>();
            Header = new TableBand();
            Details = new TableBand();
            Footer = new TableBand();
            TableGroups = new List<TableGroup>();
        }

        /// <summary>The data set the table lists; the report's first when not named.</summary>
        public string DataSetName { get; set; }

        [XmlArrayItem("TableColumn")]
        public List<TableColumn> TableColumns { get; set; }

        public TableBand Header { get; set; }

        [XmlArrayItem("TableGroup")]
        public List<TableGroup> TableGroups { get; set; }

        public TableBand Details { get; set; }

        public TableBand Footer { get; set; }

        public bool PageBreakAtStart { get; set; }
    }

    public class ActionInfo
    {
        public ExpressionInfo BookmarkLink { get; set; }
    }

    public class Legend
    {
        public bool Visible { get; set; }

        public bool UseSmartSettings { get; set; }
    }

    public class AxisProperties
    {
        public bool Visible { get; set; }
    }

    public class ChartAxis
    {
        public ChartAxis()
        {
            Axis = new AxisProperties();
        }

        public AxisProperties Axis { get; set; }
    }

    public class DynamicCategories
    {
        public Grouping Grouping { get; set; }

        public ExpressionInfo Label { get; set; }
    }

    public class CategoryGrouping
    {
        public CategoryGrouping()
        {
            DynamicCategories = new DynamicCategories();
        }

        public DynamicCategories DynamicCategories { get; set; }
    }

    public class DataValue
    {
        public ExpressionInfo Value { get; set; }
    }

    public class DataPoint
    {
        public DataPoint()
        {
            Action = new ActionInfo();
            DataValues = new List<DataValue>();
        }

        public ActionInfo Action { get; set; }

        [XmlArrayItem("DataValue")]
        public List<DataValue> DataValues { get; set; }
    }

    public class ChartSeries
    {
        public ChartSeries()
        {
            DataPoints = new List<DataPoint>();
        }

        [XmlArrayItem("DataPoint")]
        public List<DataPoint> DataPoints { get; set; }
    }

    public class StaticMember
    {
        public ExpressionInfo Label { get; set; }
    }

    public class SeriesGrouping
    {
        public SeriesGrouping()
        {
            StaticSeries = new List<StaticMember>();
        }

        [XmlArrayItem("StaticMember")]
        public List<StaticMember> StaticSeries { get; set; }
    }

    public class Chart : ReportItem
    {
        public Chart()
        {
            Action = new ActionInfo();
            CategoryGroupings = new List<CategoryGrouping>();
            SeriesGroupings = new List<SeriesGrouping>();
            ChartData = new List<ChartSeries>();
            Legend = new Legend();
            CategoryAxis = new ChartAxis();
            ValueAxis = new ChartAxis();
        }

        public ChartType Type { get; set; }

        public ChartSubtype Subtype { get; set; }

        public ChartPalette Palette { get; set; }

        public ActionInfo Action { get; set; }

        [XmlArrayItem("CategoryGrouping")]
        public List<CategoryGrouping> CategoryGroupings { get; set; }

        [XmlArrayItem("SeriesGrouping")]
        public List<SeriesGrouping> SeriesGroupings { get; set; }

        [XmlArrayItem("ChartSeries")]
        public List<ChartSeries> ChartData { get; set; }

        public Legend Legend { get; set; }

        public ChartAxis CategoryAxis { get; set; }

        public ChartAxis ValueAxis { get; set; }
    }

    public class ConnectionProperties
    {
        public string DataProvider { get; set; }

        public string ConnectString { get; set; }
    }

    public class DataSource
    {
        public DataSource()
        {
            ConnectionProperties = new ConnectionProperties();
        }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>A shared data source (an .rdsx file the resource locator finds), used instead of ConnectionProperties.</summary>
        public string DataSourceReference { get; set; }

        public ConnectionProperties ConnectionProperties { get; set; }
    }

    public class DataSourceCollection : Collection<DataSource>
    {
    }

    public class QueryParameter
    {
        [XmlAttribute]
        public string Name { get; set; }

        public ExpressionInfo Value { get; set; }
    }

    public class Query
    {
        public Query()
        {
            QueryParameters = new List<QueryParameter>();
        }

        public string DataSourceName { get; set; }

        public QueryCommandType CommandType { get; set; }

        public ExpressionInfo CommandText { get; set; }

        [XmlArrayItem("QueryParameter")]
        public List<QueryParameter> QueryParameters { get; set; }
    }

    public class Field
    {
        public Field()
        {
        }

        public Field(string name, string dataField, ExpressionInfo value)
        {
            Name = name;
            DataField = dataField;
            Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }

        public string DataField { get; set; }

        public ExpressionInfo Value { get; set; }
    }

    public class DataSet
    {
        public DataSet()
        {
            Query = new Query();
            Fields = new List<Field>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        public Query Query { get; set; }

        [XmlArrayItem("Field")]
        public List<Field> Fields { get; set; }
    }

    public class DataSetCollection : Collection<DataSet>
    {
    }

    public class DefaultValue
    {
        public DefaultValue()
        {
            Values = new List<ExpressionInfo>();
        }

        [XmlArrayItem("Value")]
        public List<ExpressionInfo> Values { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter()
        {
            DefaultValue = new DefaultValue();
        }

        [XmlAttribute]
        public string Name { get; set; }

        public bool Hidden { get; set; }

        public DefaultValue DefaultValue { get; set; }
    }

    public class ReportParameterCollection : Collection<ReportParameter>
    {
    }
}

namespace DataDynamics.Reports.Extensibility.Definition.Components
{
    /// <summary>A container of report items, such as a master report's content placeholders.</summary>
    public class CustomReportItem : DataDynamics.Reports.ReportObjectModel.ReportItem
    {
        public CustomReportItem()
        {
            ReportItems = new DataDynamics.Reports.ReportObjectModel.ReportItemCollection();
        }

        [XmlArrayItem("Textbox", typeof(DataDynamics.Reports.ReportObjectModel.TextBox))]
        [XmlArrayItem("Table", typeof(DataDynamics.Reports.ReportObjectModel.Table))]
        [XmlArrayItem("Chart", typeof(DataDynamics.Reports.ReportObjectModel.Chart))]
        [XmlArrayItem("CustomReportItem", typeof(CustomReportItem))]
        public DataDynamics.Reports.ReportObjectModel.ReportItemCollection ReportItems { get; set; }
    }
}
