/*
 * Builds report layouts inside the content placeholder of a report template and hands back the
 * same definition it was given, now changed. The table method gives each field one column of equal
 * width and binds each detail cell to the field of the same name. When a query field is given, it
 * puts the header and footer rows inside a group keyed on that field and adds a title row carrying
 * a per-group row count; otherwise it puts them once at table level. The chart method groups
 * categories on that same field and counts rows in each one. Both methods find the placeholder
 * through GetBodyPlaceHolder and add their item to it.
 */
using System;
using DataDynamics.Reports;
using DataDynamics.Reports.ReportObjectModel;
using DataDynamics.Reports.Extensibility.Definition.Components;
using DataDynamics.Reports.Expressions;
using System.Globalization;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
    /// <summary>
    /// Holds no state: every member is static or constant, so a caller never creates an instance,
    /// and one call has no effect on the next.
    /// </summary>
    class ReportBuilder
    {
        /// <summary>
        /// This is the name of the Chart object in the report.
        /// </summary> 
        public const string ChartName = "ChartCustom1";
        /// <summary>
        /// This is the default height of a portrait chart.
        /// </summary>
        public const string PortraitChartHeight = "5.125in";
        /// <summary>
        /// This is the default height of a landscape chart.
        /// </summary>
        public const string LandscapeChartHeight = "2.75in";
        /// <summary>
        /// This is the name of the table object in the report.
        /// </summary>
        public const string TableName = "TableCustom1";
        /// <summary>
        /// This is the default height of the table in the report.
        /// </summary>
        public const string TableHeight = "1.25in";
        /// <summary>
        /// This is the top of the table in the report. 
        /// </summary>
        public const string TableTop = "0.0in";
        /// <summary>
        /// This is the position of the top of a table in the report that has a chart included in it.
        /// </summary>
        public const string TableTopChartPresent = "5.25in";
    
        /// <summary>
		/// This method will add a table to the body of a report.
		/// </summary>
        /// <param name="def">An existing ReportDefinition object.</param>
        /// <param name="fields">An array of objects used as headers for the table.</param>
        /// <param name="queryField">The name of the grouping field.</param>
        /// <returns>Returns a report definition with a table inserted in its body.</returns>
        public static ReportDefinition AddTableToBody(ReportDefinition def, object[] fields, string queryField)
        {
            // The template's placeholder sets the space available to the table, and its width is
            // split evenly across the columns further down.
            CustomReportItem placeHolder = ReportBuilder.GetBodyPlaceHolder( def );
            float totalWidth = placeHolder.Width.ToInches();
            // Each entry in fields becomes one column, so the column count, the header captions
            // and the detail bindings all follow the order of this array.
            int tableColumns = fields.Length;
            // Initialize a new table control.
            Table tableCustom1 = new Table();
            tableCustom1.Height = TableHeight;
            tableCustom1.Name = TableName;
            tableCustom1.Top = TableTop;
            tableCustom1.Left = TableTop;   // zero.

            // Initialize a new table row for the header.
            TableRow tableHeaderRow = new TableRow();
            tableHeaderRow.Height = "0.25in";

            // Initialize a new table row for detail information.
            TableRow tableDetailsRow = new TableRow();
            tableDetailsRow.Height = "0.25in";
            
            // Initialize a new table row for the footer.
            TableRow tableFooterRow = new TableRow();
            tableFooterRow.Height = "0.25in";

            // Add the details row to the table.
            tableCustom1.Details.TableRows.Add( tableDetailsRow );
            
            // Repeating matters only on the ungrouped path, where the header row sits in the table
            // header; on the grouped path the header row goes into each group's header.
            tableCustom1.Header.RepeatOnNewPage = true;

            // Built once because the group's title text, its bookmark and its group expression
            // must all share one expression; with queryField "Status" it reads
            // =Fields.Item("Status").Value.
            ExpressionInfo expressionItem = ExpressionInfo.FromString( string.Format("=Fields.Item(\"{0}\").Value", queryField) );

            for (int i = 0; i < tableColumns; i++)
            {
                // Initialize a new table column.
                TableColumn column = new TableColumn();
                // Formatting with InvariantCulture always writes a period, so the length parses
                // the same way under any UI culture; a 7.5in placeholder with 3 fields gives
                // "2.5in" for each column.
                string columnWidth = (totalWidth / tableColumns).ToString(CultureInfo.InvariantCulture) + "in";
                column.Width = columnWidth;
                // summarize the table width as we add columns.
                tableCustom1.Width += column.Width;
                // Add columns to the collection.
                tableCustom1.TableColumns.Add(column);

                // Initialize a new header cell.
                TableCell headerCell = new TableCell();

                // Initialize a new textbox control for the header cell.
                TextBox headerTextBox = new TextBox();
                // The suffix counts from 1, so each text box gets its own name, such as
                // textBoxHeader1, textBoxHeader2 and so on.
                string headerTextBoxName = "textBoxHeader" + (i + 1);
                headerTextBox.Name = headerTextBoxName;
                // The header shows the field's own text as a fixed caption rather than an
                // expression result.
                headerTextBox.Value = ExpressionInfo.FromString(fields[i].ToString());
                headerTextBox.Style.FontWeight = ExpressionInfo.FromString("Bold");
                headerTextBox.Style.BorderStyle.Top = ExpressionInfo.FromString("Solid");
                headerTextBox.Style.BorderColor.Top = ExpressionInfo.FromString("#336699");
                headerTextBox.Style.BackgroundColor = ExpressionInfo.FromString ("#e0e0e0");
                headerTextBox.Style.BorderWidth.Top = ExpressionInfo.FromString("2pt");
                headerTextBox.Style.PaddingTop = ExpressionInfo.FromString ("2pt");
                headerTextBox.Style.PaddingRight = ExpressionInfo.FromString ("2pt");
                headerTextBox.Style.PaddingLeft = ExpressionInfo.FromString ("2pt");
                headerTextBox.Style.PaddingBottom = ExpressionInfo.FromString ("2pt");
                headerTextBox.CanGrow = true;
                headerTextBox.Style.TextAlign = ExpressionInfo.FromString("Left");

                // Add the text box control to the header cell.
                headerCell.ReportItems.Add(headerTextBox);

                // Add the header cell to the header row.
                tableHeaderRow.TableCells.Add(headerCell);
                
                // Define a new cell to add to the detail row.
                TableCell detailsCell = new TableCell();

                // Define a new text box control for the detail cells.
                TextBox detailsTextBox = new TextBox();
                string detailsTextBoxName = "textBoxDetail" + (i + 1);
                detailsTextBox.Name = detailsTextBoxName;
                // The detail cell binds to the field with the same name as its header, so every
                // entry in fields must match a field in the dataset.
                detailsTextBox.Value = ExpressionInfo.FromString(string.Format("=Fields.Item(\"{0}\").Value", fields[i].ToString()));
                detailsTextBox.Style.PaddingTop = ExpressionInfo.FromString ("2pt");
                detailsTextBox.Style.PaddingRight = ExpressionInfo.FromString ("2pt");
                detailsTextBox.Style.PaddingLeft = ExpressionInfo.FromString ("2pt");
                detailsTextBox.Style.PaddingBottom = ExpressionInfo.FromString ("2pt");
                detailsTextBox.Style.TextAlign = ExpressionInfo.FromString("Left");
                detailsTextBox.CanGrow = true;

                // Add the new text box to the details cell.
                detailsCell.ReportItems.Add(detailsTextBox);

                // Finally, add the details cell to the details row.
                tableDetailsRow.TableCells.Add(detailsCell);

                // Add a new text box control to the footer and some style and formatting.
                TextBox footerTextBox = new TextBox();
                // The footer boxes are given no value, so the footer row is a row of empty padded
                // cells, one per column, which keeps its cell count equal to the column count.
                string footerTextBoxName = "footerTextBox" + (i + 1);
                footerTextBox.Name = footerTextBoxName;
                footerTextBox.Style.PaddingTop = ExpressionInfo.FromString("2pt");
                footerTextBox.Style.PaddingRight = ExpressionInfo.FromString("2pt");
                footerTextBox.Style.PaddingLeft = ExpressionInfo.FromString("2pt");
                footerTextBox.Style.PaddingBottom = ExpressionInfo.FromString("2pt");
                footerTextBox.CanGrow = true;
                
                TableCell footerCell = new TableCell();
                
                // Add the footer text box to the footer cell.
                footerCell.ReportItems.Add(footerTextBox);

                // Finally, add the footer cell to the footer row.
                tableFooterRow.TableCells.Add(footerCell);
            }

            // Add a new grouping.
            if (!string.IsNullOrEmpty(queryField))
            {
                // On the grouped path, the group's header holds a title row followed by the column
                // captions, and its footer holds the footer row, so this block appears once for
                // each distinct value of the query field.
                TableGroup tableGroup1 = new TableGroup();

                // declare grouping header and add contents.
                tableGroup1.Header.RepeatOnNewPage = true;
                    TextBox customGroupTextBox1 = new TextBox();
                    customGroupTextBox1.Name = "CustomGroupTextBox1";
                    // The bookmark uses the same expression as the chart's bookmark links, so a
                    // chart category can jump to the heading of the matching group in this table.
                    customGroupTextBox1.Bookmark = expressionItem;
                    customGroupTextBox1.Style.Color = ExpressionInfo.FromString("#003366");
                    customGroupTextBox1.Style.FontFamily = ExpressionInfo.FromString("=Theme.Fonts!MajorFont.Family");
                    customGroupTextBox1.Style.FontSize = ExpressionInfo.FromString("=Theme.Fonts!MajorFont.Size");
                    customGroupTextBox1.Style.FontStyle = ExpressionInfo.FromString("=Theme.Fonts!MajorFont.Style");
                    customGroupTextBox1.Style.FontWeight = ExpressionInfo.FromString("=Theme.Fonts!MajorFont.Weight");
                    customGroupTextBox1.Style.PaddingLeft = (ExpressionInfo) "2pt";
                    customGroupTextBox1.Style.PaddingRight = (ExpressionInfo) "2pt";
                    customGroupTextBox1.Style.PaddingTop = (ExpressionInfo) "2pt";
                    customGroupTextBox1.Style.PaddingBottom = (ExpressionInfo) "2pt";
                    customGroupTextBox1.Value = expressionItem;
                    customGroupTextBox1.CanGrow = true;
                    TableCell customTableCell1 = new TableCell();
                    // The title spans every column but the last, and the last column holds the
                    // count; with 4 fields the title spans 3 cells and the total fills the fourth.
                    // With a single field, the span keeps its default and the count cell is left out.
                    if (tableColumns > 1)
                        customTableCell1.ColSpan = tableColumns - 1;
                    customTableCell1.ReportItems.Add(customGroupTextBox1);
                    TextBox customGroupTextBox2 = new TextBox();
                    customGroupTextBox2.Name = "CustomGroupTextBox2";
                    customGroupTextBox2.CanGrow = true;
                    customGroupTextBox2.Style.PaddingBottom = (ExpressionInfo) "2pt";
                    customGroupTextBox2.Style.FontSize = ExpressionInfo.FromString("12pt");
                    customGroupTextBox2.Style.FontWeight = ExpressionInfo.FromString("700");
                    customGroupTextBox2.Style.TextAlign = ExpressionInfo.FromString("Right");
                    customGroupTextBox2.Style.VerticalAlign = ExpressionInfo.FromString("Bottom");
                    // Evaluated inside the group, CountRows counts that group's detail rows, so a
                    // group of 12 rows shows "Total: 12".
                    customGroupTextBox2.Value = ExpressionInfo.FromString("=\"Total: \" + CountRows().ToString()");
                    TableCell customTableCell2 = new TableCell();
                    customTableCell2.ColSpan = 1;

                    customTableCell2.ReportItems.Add(customGroupTextBox2);
                    TableRow customTableRow1 = new TableRow();
                    customTableRow1.Height = "0.25in";
                    customTableRow1.TableCells.Add(customTableCell1);
                    if (tableColumns > 1)
                        customTableRow1.TableCells.Add(customTableCell2);

                    // The title row is added before the column captions, so each group reads as
                    // its title first, then the headings, then its rows.
                    tableGroup1.Header.TableRows.Add(customTableRow1);

                    // Add the table header row to the header group.
                    tableGroup1.Header.TableRows.Add(tableHeaderRow);

                    // Add the table footer row to the footer group.
                    tableGroup1.Footer.TableRows.Add(tableFooterRow);

                    // Add a grouping name.
                    Grouping grouping1 = new Grouping();
                    grouping1.Label = ExpressionInfo.FromString(String.Format("CustomGrouping{0}", queryField));
                    grouping1.Name = (string) grouping1.Label + "Name";
                    // Rows that share the same value of the query field fall into one group
                    // instance.
                    grouping1.GroupExpressions.Add(expressionItem);
                    tableGroup1.Grouping = grouping1;

                    // Add the group to the table.
                    tableCustom1.TableGroups.Add(tableGroup1);
            }
            else
            {
                // this is for no grouping.
                tableCustom1.Header.TableRows.Add( tableHeaderRow );
                // Without grouping, the header and footer appear once for the whole table, and the
                // header repeats on each new page as set above.
                tableCustom1.Footer.TableRows.Add(tableFooterRow);
            }
            

            // Add the table to the report.
            placeHolder.ReportItems.Add(tableCustom1);
            // The table now sits inside the placeholder taken from def, so the changed definition
            // returned here is the same object the caller passed in.
            return def;
        }
       
        /// <summary>
        /// This method will add a chart to a report.
        /// </summary>
        /// <param name="def">An existing ReportDefinition object. </param>
        /// <param name="fields">An array of field names.</param>
        /// <param name="type">An enum Object of type ChartType. </param>
        /// <param name="queryField">The name of the grouping field.</param>
        /// <returns>A report definition that contains a chart in it.</returns>
        public static ReportDefinition AddChartToBody(ReportDefinition def, object[] fields, ChartType type, string queryField)
        {
            // Uses the same placeholder as the table, so a chart and a table added to one
            // definition end up side by side in one container.
            CustomReportItem placeHolder = GetBodyPlaceHolder(def);

            ExpressionInfo expressionItem = ExpressionInfo.FromString(string.Format("=Fields.Item(\"{0}\").Value", queryField));
            Chart customChart11 = new Chart();
            customChart11.Type = type;
            customChart11.Subtype = ChartSubtype.Plain;
            customChart11.Name = ChartName;
            // make the width the entire placeholder width
            customChart11.Width = placeHolder.Width.ToString();
            // A placeholder wider than it is tall gets the short chart height; for example, 7.5in
            // by 5in gives 2.75in, while 7.5in by 9in, or a square placeholder, gives 5.125in.
            customChart11.Height = (placeHolder.Width.ToInches() > placeHolder.Height.ToInches()) ? LandscapeChartHeight : PortraitChartHeight;
            customChart11.Palette = ChartPalette.Default;

            // This link and the group bookmark in the table use the same expression, so the chart
            // points at the table group of the same value.
            customChart11.Action.BookmarkLink = expressionItem;

            CategoryGrouping customCategoryGrouping1 = new CategoryGrouping();

            // Each distinct value of the query field becomes one category, labelled with that
            // value.
            Grouping customGrouping1 = new Grouping();
            customGrouping1.Label = expressionItem;
            customGrouping1.Name = "ChartGrouping" + queryField;
            customGrouping1.GroupExpressions.Add(expressionItem);
            customCategoryGrouping1.DynamicCategories.Grouping = customGrouping1;
            // A simple expression that is used to define the query field.
            customCategoryGrouping1.DynamicCategories.Label = expressionItem;

            customChart11.CategoryGroupings.Add(customCategoryGrouping1);

            // create the ChartSeries object.
            ChartSeries customChartSeries11 = new ChartSeries();
            DataValue customDataValue11 = new DataValue();
            // The value plotted for each category is the count of that field within it; five rows
            // with Status "Open" give a height of 5 for the "Open" category.
            customDataValue11.Value = ExpressionInfo.FromString(string.Format("=Count(Fields.Item(\"{0}\").Value)", queryField));
            DataPoint customDataPoint11 = new DataPoint();
            customDataPoint11.Action.BookmarkLink = expressionItem;
            customDataPoint11.DataValues.Add(customDataValue11);
            customChartSeries11.DataPoints.Add(customDataPoint11);

            customChart11.ChartData.Add(customChartSeries11);

            // A single static member gives the chart exactly one series, the per-category count
            // defined above.
            StaticMember customStaticMember11 = new StaticMember();
            SeriesGrouping customSeriesGrouping1 = new SeriesGrouping();
            customSeriesGrouping1.StaticSeries.Add(customStaticMember11);

            customChart11.SeriesGroupings.Add(customSeriesGrouping1);
            
            customChart11.Legend.Visible = true;
            customChart11.Legend.UseSmartSettings = true;

            // Both axes are shown so that category labels and count values can be read.
            customChart11.CategoryAxis.Axis.Visible = true;
            customChart11.ValueAxis.Axis.Visible = true;

            // Add the chart to the report.
            placeHolder.ReportItems.Add(customChart11);

            return def;
        }

       /// <summary>
       /// This method will return the content placeholder item in the report definition's body.
       /// </summary>
        public static CustomReportItem GetBodyPlaceHolder( ReportDefinition reportDefinition )
        {
            // The template must hold an item named "ReportContentPlaceHolder" in its body, and the
            // cast throws an InvalidCastException if that item is not a CustomReportItem.
            return  (CustomReportItem)reportDefinition.Report.Body.ReportItems["ReportContentPlaceHolder"];
        }
    }
}
