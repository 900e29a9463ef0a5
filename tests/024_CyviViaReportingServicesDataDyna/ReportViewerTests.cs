using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CyviVia.ManagementSuite.Database;
using CyviVia.ReportingServices;
using CyviVia.ReportingServices.DataDynamicsReports;
using DataDynamics.Reports.Design.User;
using Xunit;
using Report = CyviVia.ReportingServices.Report;

namespace Tests.ReportingServicesDataDynamics
{
    /// <summary>
    /// The report viewer as the reporting host uses it, over computers of the test's own. Runs over the core's
    /// database go through the example host (src/ReportHost) with MONO_IOMAP=all, as the README starts it: the
    /// viewer finds its shared data source under "&lt;folder&gt;\reporting".
    /// </summary>
    [Collection("SuiteDatabase")]
    public class ReportViewerTests : IDisposable
    {
        private readonly CyviViaDatabase _db = CyviViaDatabase.Get();
        private readonly string _prefix = "T024-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly int _scope = new Random().Next(900000, 999999);
        private readonly int _scoped;
        private readonly List<string> _files = new List<string>();

        public ReportViewerTests()
        {
            _scoped = _db.ExecuteInsertP("Computer", new[] { "DEVICENAME", "DISPLAYNAME", "TYPE" }, _prefix + "-A", _prefix + "-A", "Workstation");
            _db.ExecuteInsertP("Computer", new[] { "DEVICENAME", "DISPLAYNAME", "TYPE" }, _prefix + "-B", _prefix + "-B", "Server");
            _db.ExecuteNonQueryP("insert into ScopeComputer (Scope_Idn, Computer_Idn) values (?, ?)", _scope, _scoped);
        }

        public void Dispose()
        {
            _db.ExecuteNonQueryP("delete from ScopeComputer where Scope_Idn = ?", _scope);
            _db.ExecuteNonQueryP("delete from Computer where DEVICENAME like ?", _prefix + "-%");
            foreach (string file in _files)
                File.Delete(file);
        }

        private string Sql
        {
            get { return "SELECT C.DEVICENAME, C.TYPE FROM COMPUTER C WHERE C.DEVICENAME LIKE '" + _prefix + "-%' ORDER BY C.DEVICENAME"; }
        }

        /// <summary>The viewer, created and handed the core's data access as the host does (the service is not used here).</summary>
        private static IReportViewer Viewer()
        {
            IReportViewer viewer = new ReportViewerDDR();
            viewer.Initialize(ReportServiceProvider.GetReportDataAccessInstance(CyviViaDatabase.Get().CoreName), null);
            return viewer;
        }

        /// <summary>The layout the host generates from the test's SELECT (and runs once, exporting it).</summary>
        private byte[] Generate(string name, params string[] args)
        {
            string layout = TempFile(".rdlx");
            Host(new[] { "sql=" + Sql, "name=" + name, "save=" + layout, "export=" + TempFile(".xml") }.Concat(args).ToArray());
            return File.ReadAllBytes(layout);
        }

        private string SaveLayout(byte[] layout)
        {
            string file = TempFile(".rdlx");
            File.WriteAllBytes(file, layout);
            return file;
        }

        private string TempFile(string extension)
        {
            string file = Path.Combine(Path.GetTempPath(), _prefix + "-" + _files.Count + extension);
            _files.Add(file);
            return file;
        }

        /// <summary>Runs the example host as the README starts it; its output, after it ended with 0.</summary>
        private static string Host(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportHost.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process host = Process.Start(start))
            {
                var output = host.StandardOutput.ReadToEndAsync();
                var error = host.StandardError.ReadToEndAsync();
                if (!host.WaitForExit(60000))
                    host.Kill();
                host.WaitForExit();
                Assert.True(host.ExitCode == 0, output.Result + error.Result);
                return output.Result;
            }
        }

        private static string[][] ExportedRows(string file)
        {
            return XDocument.Load(file).Descendants("Row").Select(r => r.Elements("Value").Select(v => v.Value).ToArray()).ToArray();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void ADesignedReportIsSavedWithItsEditsAndRunsAsDesigned()
        {
            Report report = new Report { Name = "Designed devices", Layout = Generate("Designed devices") };

            // The user edits the layout in the designer (its Code view) and saves it.
            Timer user = new Timer { Interval = 200 };
            user.Tick += delegate
            {
                ReportDesigner designer = Application.OpenForms.OfType<ReportDesigner>().FirstOrDefault();
                if (designer == null || !designer.Visible)
                    return;
                user.Stop();
                TextBox code = All(designer).OfType<UserDesignerControl>().SelectMany(All).OfType<TextBox>().Single();
                code.Text = code.Text.Replace("<Value>TYPE</Value>", "<Value>Device type</Value>").Replace("ORDER BY C.DEVICENAME", "ORDER BY C.DEVICENAME DESC");
                All(designer).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Name == "saveButton").PerformClick();
            };
            user.Start();
            DialogResult result;
            try
            {
                result = Viewer().Design(report);
            }
            finally
            {
                user.Dispose();
            }

            Assert.Equal(DialogResult.OK, result);
            string exported = TempFile(".xml");
            Host("layout=" + SaveLayout(report.Layout), "name=Designed devices", "export=" + exported);
            Assert.Equal(new[] { "DEVICENAME", "Device type" }, XDocument.Load(exported).Descendants("Value").Select(v => (string)v.Attribute("Column")).Distinct());
            Assert.Equal(new[] { new[] { _prefix + "-B", "Server" }, new[] { _prefix + "-A", "Workstation" } }, ExportedRows(exported));
        }

        [Fact]
        public void AReportRunsAndIsPreviewedForTheScopeGiven()
        {
            string layout = SaveLayout(Generate("Scoped devices"));

            Assert.Contains("Showing Scoped devices", Host("layout=" + layout, "name=Scoped devices", "scope=" + _scope, "close=1"));
        }

        [Fact]
        public void AReportExportsTheRowsOfItsScopeAsXmlAndCsv()
        {
            string layout = SaveLayout(Generate("Exported devices"));
            string xml = TempFile(".xml"), csv = TempFile(".csv");

            Host("layout=" + layout, "name=Exported devices", "scope=" + _scope, "export=" + xml);
            Host("layout=" + layout, "name=Exported devices", "export=" + csv);

            // The scope joins ScopeComputer into the query: only the scoped computer is left.
            Assert.Equal(new[] { new[] { _prefix + "-A", "Workstation" } }, ExportedRows(xml));
            // The CSV is the host's, of the layout's query (column names as the database gives them).
            Assert.Equal(new[] { "\"DEVICENAME\",\"TYPE\"", "\"" + _prefix + "-A\",\"Workstation\"", "\"" + _prefix + "-B\",\"Server\"" },
                File.ReadAllLines(csv), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void AReportWhoseConditionHasAnOrExportsOnlyTheRowsOfItsScope()
        {
            string layout = TempFile(".rdlx"), xml = TempFile(".xml");
            Host("sql=SELECT C.DEVICENAME, C.TYPE FROM COMPUTER C WHERE C.DEVICENAME = '" + _prefix + "-A' OR C.DEVICENAME = '" + _prefix + "-B' ORDER BY C.DEVICENAME",
                "name=Either device", "save=" + layout, "export=" + TempFile(".xml"));

            Host("layout=" + layout, "name=Either device", "scope=" + _scope, "export=" + xml);

            Assert.Equal(new[] { new[] { _prefix + "-A", "Workstation" } }, ExportedRows(xml));
        }

        [Fact]
        public void AScopedReportKeepsTheCaseOfItsLiterals()
        {
            string layout = TempFile(".rdlx"), xml = TempFile(".xml");
            Host("sql=SELECT C.DEVICENAME, 'Desk' AS PLACE FROM COMPUTER C WHERE C.DEVICENAME = '" + _prefix + "-A'", "name=Placed device", "save=" + layout, "export=" + TempFile(".xml"));

            Host("layout=" + layout, "name=Placed device", "scope=" + _scope, "export=" + xml);

            Assert.Equal(new[] { new[] { _prefix + "-A", "Desk" } }, ExportedRows(xml));
        }

        [Fact]
        public void AComputerInTwoOfTheScopesGivenIsExportedOnce()
        {
            string layout = SaveLayout(Generate("Twice scoped devices")), xml = TempFile(".xml");
            _db.ExecuteNonQueryP("insert into ScopeComputer (Scope_Idn, Computer_Idn) values (?, ?)", _scope + 1, _scoped);
            try { Host("layout=" + layout, "name=Twice scoped devices", "scope=" + _scope + "," + (_scope + 1), "export=" + xml); }
            finally { _db.ExecuteNonQueryP("delete from ScopeComputer where Scope_Idn = ?", _scope + 1); }

            Assert.Equal(new[] { new[] { _prefix + "-A", "Workstation" } }, ExportedRows(xml));
        }

        [Fact]
        public void AScopeListHoldingTheAllComputersScopeExportsEveryRow()
        {
            string layout = SaveLayout(Generate("All devices"));
            string xml = TempFile(".xml");

            Host("layout=" + layout, "name=All devices", "scope=" + _scope + ", 2", "export=" + xml);

            Assert.Equal(new[] { new[] { _prefix + "-A", "Workstation" }, new[] { _prefix + "-B", "Server" } }, ExportedRows(xml));
        }

        [Fact]
        public void AReportGeneratedFromSqlHoldsItsQueryATableGroupedOnTheFieldAndAChart()
        {
            XElement rdl = XElement.Parse(System.Text.Encoding.UTF8.GetString(Generate("Devices by type", "chart=Bar3D", "group=TYPE")));

            XElement dataSet = rdl.Element("DataSets").Elements("DataSet").Single();
            Assert.Equal("Devices by type", (string)dataSet.Attribute("Name"));
            Assert.Equal(Sql, (string)dataSet.Element("Query").Element("CommandText"));
            Assert.Equal(new[] { "DEVICENAME", "TYPE" }, dataSet.Element("Fields").Elements("Field").Select(f => (string)f.Attribute("Name")), StringComparer.OrdinalIgnoreCase);
            Assert.Equal("Bar3D", (string)rdl.Descendants("Chart").Single().Element("Type"));
            XElement table = rdl.Descendants("Table").Single();
            Assert.Equal("5.25in", (string)table.Element("Top"));
            Assert.Equal("=Fields.Item(\"TYPE\").Value", (string)table.Descendants("GroupExpression").Single(), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Devices by type", "Devices by type", "Made by the example reporting host" },
                rdl.Descendants("Textbox").Where(t => ((string)t.Attribute("Name")).Contains("PlaceHolder")).Select(t => (string)t.Element("Value")));
        }

        [Fact]
        public void AReportOfOneFieldGroupedOnItHasOneCellInEachRow()
        {
            string layout = TempFile(".rdlx");
            Host("sql=SELECT C.TYPE FROM COMPUTER C WHERE C.DEVICENAME LIKE '" + _prefix + "-%'", "name=Types", "group=TYPE", "save=" + layout, "export=" + TempFile(".xml"));

            XElement table = XElement.Load(layout).Descendants("Table").Single();
            Assert.Single(table.Element("TableColumns").Elements("TableColumn"));
            Assert.All(table.Descendants("TableRow"), row => Assert.Single(row.Element("TableCells").Elements("TableCell")));
        }

        [Fact]
        public void ADataTableIsShownAsAReport()
        {
            Assert.Contains("Showing Table view", Host("sql=" + Sql, "name=Table view", "table", "close=1"));
        }

        [Fact]
        public void AdHocSqlPassesASelectAndRefusesOtherStatementsBeforeTheyRun()
        {
            IReportViewer viewer = Viewer();
            string layout = System.Text.Encoding.UTF8.GetString(Generate("Refused"));

            string update = "UPDATE COMPUTER SET TYPE = 'Changed' WHERE DEVICENAME LIKE '" + _prefix + "-%'";
            string appended = Sql + "; DELETE FROM COMPUTER WHERE DEVICENAME LIKE '" + _prefix + "-%'";
            foreach (string sql in new[] { update, appended })
            {
                byte[] refused = System.Text.Encoding.UTF8.GetBytes(layout.Replace(Sql, sql));
                Assert.Throws<UnauthorizedSqlException>(() => viewer.RunAndReturnViewer("Refused", refused, ""));
                Assert.Throws<UnauthorizedSqlException>(() => viewer.Export(TempFile(".xml"), "Refused", refused, ""));
            }
            Assert.Equal(2L, Convert.ToInt64(_db.ExecuteScalarP("select count(*) from Computer where DEVICENAME like ? and TYPE <> 'Changed'", _prefix + "-%")));

            // A query the CSV export cannot modify ('&') keeps the report schedulable, but not as CSV.
            bool csv;
            Assert.True(viewer.IsSchedulable(System.Text.Encoding.UTF8.GetBytes(layout), out csv));
            Assert.True(csv);
            Assert.True(viewer.IsSchedulable(System.Text.Encoding.UTF8.GetBytes(layout.Replace("ORDER BY", "AND '&amp;' = '&amp;' ORDER BY")), out csv));
            Assert.False(csv);
        }
    }
}
