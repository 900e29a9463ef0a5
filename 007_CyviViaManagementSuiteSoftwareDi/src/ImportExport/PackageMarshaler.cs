/*
 * Serializes one Package to an XML string. It builds the package node in a new document through
 * PackagePorter.BuildPackageNode, sends progress reports to NullPorterCallback, then hands the
 * node to XmlPorterHelper.MarshalXmlNode.
 */
using System.Xml;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
public class PackageMarshaler : PackagePorter
	{
		public static PackageMarshaler GetInstance()
		{
			return new PackageMarshaler();
		}

		protected PackageMarshaler()
			: base()
		{
		}

		public string Marshal(Package package, string connectionString)
		{
			XmlDocument document = new XmlDocument();
			XmlNode packageNode = PackagePorter.BuildPackageNode(connectionString, document, package, NullPorterCallback.GetInstance(), string.Empty);
			return XmlPorterHelper.MarshalXmlNode(packageNode);
		}
	}
}
