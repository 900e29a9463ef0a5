/*
 * Writes a package to XML for export: one Package element holding the package's settings, one
 * child element each (XmlPorterHelper), with progress reported to the callback.
 */
using System.Xml;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
	public class PackagePorter
	{
		protected static readonly string[] PackageAttributes = { "Name", "Description", "Type", "PrimaryFile", "CommandLine",
			"Guid", "Install", "HealOptions", "Background" };

		protected PackagePorter()
		{
		}

		/// <summary>
		/// The element is named elementPrefix + "Package".
		/// </summary>
		public static XmlNode BuildPackageNode(string connectionString, XmlDocument document, Package package, IPorterProcessCallback callback, string elementPrefix)
		{
			callback.ReportProgress(string.Format(L10n.GetString("ImportExport.ExportingPackage"), package.Name));
			XmlNode packageNode = document.CreateElement(elementPrefix + "Package");
			XmlPorterHelper.FillXmlNode(document, ref packageNode, package, package.GetType(), PackageAttributes);
			return packageNode;
		}
	}
}
