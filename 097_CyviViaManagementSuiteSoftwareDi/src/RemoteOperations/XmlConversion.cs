/*
 * Renders one named value as a single XML element string by writing it with an XmlTextWriter to a
 * memory stream and decoding the bytes as UTF-8. The value is escaped, and no XML declaration
 * appears because no document is started.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Converts a named value to an XML element string.
    /// </summary>
    public class XmlConversion
    {
        public XmlConversion()
        {
        }

        public static string ConvertToXml(string name, string value)
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.WriteElementString(name, value);
            writer.Close();
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// The object overload calls ToString first, so a null value throws here.
        /// </summary>
        public static string ConvertToXml(string name, object value)
        {
            return ConvertToXml(name, value.ToString());
        }
    }
}
