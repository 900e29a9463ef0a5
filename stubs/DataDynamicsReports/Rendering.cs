// Stand-in for DataDynamics Reports: exports. Each writes what the run laid out (the report's texts and its
// tables' rows) in the plainest form of its format: XML, an HTML table (also what the Excel and Word exports
// write, which both open HTML), and plain text for PDF (no rendering engine).
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using DataDynamics.Reports.Extensibility.Rendering;
using DataDynamics.Reports.Extensibility.Rendering.IO;

namespace DataDynamics.Reports.Extensibility.Rendering
{
    public interface IRenderingExtension
    {
    }

    /// <summary>An export: the file extension it writes and how it writes a run's rows.</summary>
    public abstract class RowRenderer : IRenderingExtension
    {
        internal abstract string FileExtension { get; }

        internal abstract void Write(ReportResult result, Stream stream, NameValueCollection settings);

        internal static void WriteHtml(ReportResult result, Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                writer.WriteLine("<html><head><meta charset=\"utf-8\"><title>{0}</title></head><body>", WebUtility.HtmlEncode(result.Name));
                foreach (string text in result.Texts)
                    writer.WriteLine("<p>{0}</p>", WebUtility.HtmlEncode(text));
                foreach (TableResult table in result.Tables)
                {
                    writer.WriteLine("<table border=\"1\">");
                    writer.WriteLine("<tr><th>{0}</th></tr>", string.Join("</th><th>", Encode(table.Columns)));
                    foreach (string[] row in table.Rows)
                        writer.WriteLine("<tr><td>{0}</td></tr>", string.Join("</td><td>", Encode(row)));
                    writer.WriteLine("</table>");
                }
                writer.WriteLine("</body></html>");
            }
        }

        private static string[] Encode(string[] cells)
        {
            string[] encoded = new string[cells.Length];
            for (int i = 0; i < cells.Length; i++)
                encoded[i] = WebUtility.HtmlEncode(cells[i]);
            return encoded;
        }
    }

    /// <summary>The settings an export takes, as a collection to fill.</summary>
    public sealed class SupportedSettings
    {
        private readonly string[] _names;

        internal SupportedSettings(params string[] names)
        {
            _names = names;
        }

        public NameValueCollection GetSettings()
        {
            NameValueCollection settings = new NameValueCollection();
            foreach (string name in _names)
                settings[name] = string.Empty;
            return settings;
        }
    }
}

namespace DataDynamics.Reports.Extensibility.Rendering.IO
{
    /// <summary>Where an export's file goes.</summary>
    public abstract class StreamProvider
    {
        internal abstract Stream CreateStream(string fileExtension);
    }
}

namespace DataDynamics.Reports.Rendering.IO
{
    /// <summary>Writes an export to a folder, under the given name and the export's own extension.</summary>
    public class FileStreamProvider : StreamProvider
    {
        private readonly DirectoryInfo _folder;
        private readonly string _name;

        public FileStreamProvider(DirectoryInfo folder, string name)
        {
            _folder = folder;
            _name = name;
        }

        internal override Stream CreateStream(string fileExtension)
        {
            _folder.Create();
            return File.Create(Path.Combine(_folder.FullName, _name + fileExtension));
        }
    }
}

namespace DataDynamics.Reports.Rendering.Xml
{
    public class XmlRenderingExtension : RowRenderer
    {
        internal override string FileExtension { get { return ".xml"; } }

        internal override void Write(ReportResult result, Stream stream, NameValueCollection settings)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("Report");
                writer.WriteAttributeString("Name", result.Name ?? string.Empty);
                foreach (string text in result.Texts)
                    writer.WriteElementString("Text", text);
                foreach (TableResult table in result.Tables)
                {
                    writer.WriteStartElement("Table");
                    writer.WriteAttributeString("Name", table.Name ?? string.Empty);
                    foreach (string[] row in table.Rows)
                    {
                        writer.WriteStartElement("Row");
                        for (int i = 0; i < row.Length; i++)
                        {
                            writer.WriteStartElement("Value");
                            writer.WriteAttributeString("Column", i < table.Columns.Length ? table.Columns[i] : string.Empty);
                            writer.WriteString(row[i]);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}

namespace DataDynamics.Reports.Rendering.Html
{
    public class HtmlRenderingExtension : RowRenderer
    {
        internal override string FileExtension { get { return ".html"; } }

        internal override void Write(ReportResult result, Stream stream, NameValueCollection settings)
        {
            WriteHtml(result, stream);
        }
    }
}

namespace DataDynamics.Reports.Rendering.Excel
{
    public class ExcelTransformationDevice : RowRenderer
    {
        internal override string FileExtension { get { return ".xls"; } }

        internal override void Write(ReportResult result, Stream stream, NameValueCollection settings)
        {
            WriteHtml(result, stream);
        }
    }
}

namespace DataDynamics.Reports.Rendering.Word
{
    public class WordRenderingExtension : RowRenderer
    {
        internal override string FileExtension { get { return ".doc"; } }

        public SupportedSettings GetSupportedSettings()
        {
            return new SupportedSettings("UseMhtOutput");
        }

        internal override void Write(ReportResult result, Stream stream, NameValueCollection settings)
        {
            WriteHtml(result, stream);
        }
    }
}

namespace DataDynamics.Reports.Rendering.Pdf
{
    public class PdfRenderingExtension : RowRenderer
    {
        internal override string FileExtension { get { return ".pdf"; } }

        internal override void Write(ReportResult result, Stream stream, NameValueCollection settings)
        {
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                foreach (string text in result.Texts)
                    writer.WriteLine(text);
                foreach (TableResult table in result.Tables)
                {
                    writer.WriteLine(string.Join("\t", table.Columns));
                    foreach (string[] row in table.Rows)
                        writer.WriteLine(string.Join("\t", row));
                }
            }
        }
    }
}
