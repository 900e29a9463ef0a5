/*
 * Resolves report resources by name in three ways. Names with no extension, after any .rdlx is
 * removed, are loaded from the report service by guid; other names are read from a local reporting
 * folder; names missing from that folder go to the fallback locator. The DALSALOR.rdsx data source
 * file has its connection string replaced with the one from the service's data access. Every
 * locally loaded result is an in-memory UTF-8 copy positioned at its start.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Xml;
using DataDynamics.Reports.Extensibility;
using CyviVia.ReportingServices.DataDynamicsReports.Properties;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public sealed class DALSALORResourceLocator : ResourceLocator
	{
		#region Fields
        private ResourceLocator _fallback;
        protected IReportService _reportService;
		private string _rootDir;
		#endregion

		/// <summary>
		/// The root is the web application's ~/reporting folder when running under an HTTP request,
		/// otherwise a reporting folder beside the executable.
		/// </summary>
		public DALSALORResourceLocator(ResourceLocator fallback, IReportService reportService)
		{
            _reportService = reportService;
			_fallback = fallback;
			_rootDir = string.Empty;
			if (HttpContext.Current != null)
				_rootDir = HttpContext.Current.Server.MapPath("~/reporting");
			else
				_rootDir = Application.StartupPath + @"\reporting";
		}

		public override Resource GetResource(ResourceInfo resourceInfo)
		{
			Resource result;
			// Only the file name part is kept, so any directory in the requested name is ignored.
			string name = Path.GetFileName(resourceInfo.Name);
			Stream stream;
			if (String.IsNullOrEmpty(name))
			{
				throw new ArgumentException(Resources.ResourceNameIsNull, "name");
			}
			if (String.Equals(Path.GetExtension(name), ".rdlx", StringComparison.OrdinalIgnoreCase))
			{
				// For example, Sales.rdlx becomes Sales, which has no extension and is therefore
				// treated as a guid below; DALSALOR.rdsx keeps its extension and is looked up in the
				// folder.
				name = name.Substring(0, name.IndexOf(".rdlx", StringComparison.OrdinalIgnoreCase));
            }
			//Names without an extension are report guids
			if (String.IsNullOrEmpty(Path.GetExtension(name)))
			{
				stream = LoadSubReport(name);
				if (stream == null)
				{
					throw new ArgumentException(String.Format(Resources.ResourceNotFound, name), "name");
				}
				result = new Resource(stream, new Uri(@"xml:"));
			}
			else
			{
				if (FoundInReportingFolder(name))
				{
					stream = LoadFromReportingFolder(name);
					if (stream == null)
					{
						throw new ArgumentException(String.Format(Resources.ResourceNotFound, name), "name");
					}

					result = new Resource(stream, null);
				}
				else
				{
					// Only names absent from the folder reach the fallback, which receives the
					// original unstripped request.
					return _fallback.GetResource(resourceInfo);
				}
			}
			return result;
		}

		private bool FoundInReportingFolder(string name)
		{
			string fileName = GetReportPathWithFile(name);
			return File.Exists(fileName);
		}

		private Stream LoadFromReportingFolder(string name)
		{
			string fileName = GetReportPathWithFile(name);
			if (name.Equals(@"DALSALOR.rdsx", StringComparison.InvariantCultureIgnoreCase))
				return LoadDALSALORDataSource(fileName);

			string layout = string.Empty;
			using (StreamReader sr = File.OpenText(fileName))
			{
				layout = sr.ReadToEnd();
			}
			var buffer = System.Text.Encoding.UTF8.GetBytes(layout);
			var ms = new MemoryStream();
			ms.Write(buffer, 0, buffer.Length);
			ms.Seek(0, SeekOrigin.Begin);

			return ms;
		}
		private Stream LoadSubReport(string name)
		{
			var customReport = _reportService.GetReportByGuid(name);
			var ms = new MemoryStream();
			ms.Write(customReport.Layout, 0, customReport.Layout.Length);
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}
		private Stream LoadDALSALORDataSource(string fileUrl)
		{
			XmlDocument dataSource = new XmlDocument();
			dataSource.XmlResolver = null;
            dataSource.Load(fileUrl);

            IReportDataAccess da = ReportServiceProvider.GetReportDataAccessInstance(_reportService.CoreName);
            // The file must hold RptDataSource/ConnectionProperties/ConnectString; if any of these
            // elements is absent, the indexer yields null and this assignment throws.
            dataSource["RptDataSource"]["ConnectionProperties"]["ConnectString"].InnerText
                = da.ConnectionString;

			string layout = dataSource.OuterXml;
			MemoryStream stateStream = new MemoryStream();
			byte[] stateBuffer = System.Text.Encoding.UTF8.GetBytes(layout);
			stateStream.Write(stateBuffer, 0, stateBuffer.Length);
			stateStream.Position = 0;
			return stateStream;
		}
		private string GetReportPathWithFile(string name)
		{
			return string.Format(@"{0}\{1}", _rootDir, name);
		}
	}
}
