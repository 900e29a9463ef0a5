/*
 * Holds per-kind signature counters read from an XML document with a "Counts" root.
 * SignaturesCount adds seven of them, every counter except family, into one total.
 */
#region

using System.Xml.Serialization;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// Summary description for SignatureXML.
    /// </summary>
    [XmlRoot("Counts")]
    public class SignatureXML
    {
        public int registry;
        public int filehash;
        public int filename;
        public int deepregistry;
        public int folder;
        public int host;
        public int process;
        public int family;

        public SignatureXML() { }

        public int SignaturesCount
        {
            get
            {
                return registry + filehash + filename + deepregistry + folder + host +
                       process;
            }
        }

        /// <summary>
        /// Reads through an XmlTextReader built from the argument, with DTD processing prohibited,
        /// so a document that declares a DTD makes deserialization throw.
        /// </summary>
        public static SignatureXML Deserialize(string xml)
        {
            var serializer = new XmlSerializer(typeof(SignatureXML));
            var reader = new System.Xml.XmlTextReader(xml);
            try
            {
                reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                object o = serializer.Deserialize(reader);
                var k = o as SignatureXML;
                return k;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
