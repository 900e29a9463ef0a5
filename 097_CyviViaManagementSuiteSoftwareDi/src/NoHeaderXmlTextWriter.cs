/*
 * XmlTextWriter whose WriteStartDocument does nothing, so XmlSerializer output carries no XML
 * declaration and can be embedded inside a larger string. The three constructors pass straight
 * through to the base.
 */
using System.IO;
using System.Xml;
using System.Text;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    /// <summary>
    /// Workaround class. Subclass of XmlTextWriter that doesn't write the xml header.
    /// </summary>
    class NoHeaderXmlTextWriter : XmlTextWriter
    {
        public NoHeaderXmlTextWriter(TextWriter tw) : base(tw) {}
        public NoHeaderXmlTextWriter(Stream st, Encoding enc) : base(st, enc){}
        public NoHeaderXmlTextWriter(string str, Encoding enc) : base(str, enc){}
    
        public override void WriteStartDocument()
        {
            // do nothing
        }
    }
}
