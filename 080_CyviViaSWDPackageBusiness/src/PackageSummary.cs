/*
 * Wraps a package data record as a read-only summary whose properties read straight from that
 * record. The full package object is built from the same record only on the first read of
 * FullPackage and then reused.
 */
using System;
using CyviVia.SWD.Package.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.SWD.Package.Business
{
	public class PackageSummary
	{
		public EPackage _packageData;
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.Package _package;

		public static PackageSummary GetInstance( CyviVia.ManagementSuite.SoftwareDistribution.Business.Package package)
		{
			User user = new User();

			user.GetUserById( package.ConsoleUserIdn);

			// The summary wraps the package's underlying data record. FullPackage therefore builds
			// a new package object from that record rather than returning the one passed in.
			return new PackageSummary(package._PackageData );
		}
		public PackageSummary( EPackage package )
		{
			_packageData = package;
		}
		public int Id
		{
			get { return _packageData.ID;}
		}
		public TYPES Type
		{
			// The stored integer is cast as it is. Summaries built from query rows with no TYPE
			// value hold -1, which may match no named member.
			get { return (TYPES)_packageData.Type; }
		}
		public string Name
		{
			get { return _packageData.Name;}
		}
		public string Description
		{
			get { return _packageData.Description;}
		}
		public int ConsoleUserIdn
		{
			get { return _packageData.OwnerIDAsInt; }
		}
		public string Owner
		{
			get { return _packageData.Owner; }
		}
		public CyviVia.ManagementSuite.SoftwareDistribution.Business.Package FullPackage
		{
			get
			{
				// The first access creates the package and caches it, so later calls return the
				// same object.
				if( _package == null )
				{
					_package = new CyviVia.ManagementSuite.SoftwareDistribution.Business.Package( _packageData );
				}
				return _package;
			}
		}
	}
}
