/*
 * The package rows of a filtered package list (FilteredPackagesGroup, the list a group's add-member
 * dialog offers): package nodes.
 */
using CyviVia.SWD.Package.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.FilteredPackages
{
	public class PackageNode : CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackageNode
	{
		public PackageNode(PackageSummary package) : base(package)
		{
		}
	}
}
