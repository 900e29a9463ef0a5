/*
 * Forwards a spyware import, its status message and its vulnerability table of contents to one
 * importer created at construction.
 */
using System.Xml.Serialization;
using System.Xml.Xsl;
using CyviVia.ManagementSuite.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;


namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	public class ImportSpyware
	{
		private SpywareImporter _importer;
		public ImportSpyware(bool autoInclude, string url, string spywareDescription)
		{
			// The concrete importer is fixed here, and every member below delegates to this same
			// instance.
			_importer = new CeapiAESpywareImporter(autoInclude, url, spywareDescription);
		}
		public bool Go()
		{
			return _importer.Go();
		}
		public string Message
		{
			get { return _importer.Message; }
		}
		public VulnerabilityTOC toc
		{
			get { return _importer.toc; }
		}
	}
}
