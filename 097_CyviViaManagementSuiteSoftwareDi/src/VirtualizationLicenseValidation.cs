/*
 * Decides whether a set of packages may be deployed under the current license. If virtualization
 * is licensed, every set passes. Otherwise the set fails as soon as any package, or any dependency
 * loaded from the database by its id, has the LD_VIRTUAL type.
 */
using System;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class VirtualizationLicenseValidation
	{
		public static VirtualizationLicenseValidation GetInstance()
		{
			return new VirtualizationLicenseValidation();
		}

		protected VirtualizationLicenseValidation()
		{
		}

		/// <summary>
		/// The license is checked first, so dependencies are only loaded when virtualization is
		/// unlicensed; an empty package array returns true.
		/// </summary>
		public bool ValidateLicense(Package[] packages, string connectionString)
		{
			if( IsVirtualizationLicensed(connectionString) )
			{
				return true;
			}

			foreach(Package package in packages)
			{
				if( CheckForVirtualPackage(package, connectionString) )
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Virtual, so a subclass can supply the answer without a LicenseManager; the using block
		/// disposes the manager after the single query.
		/// </summary>
		protected virtual bool IsVirtualizationLicensed(string connectionString)
		{
			using(LicenseManager lm = new LicenseManager())
			{
				lm.ConnectionString = connectionString;
				return lm.IsVirtualizationAuthorized();
			}
		}

		private bool CheckForVirtualPackage(Package pkg, string connectionString)
		{
			if( IsPackageVirtual(pkg) ) {	return true;	}
			// Each dependency id is loaded as a new Package from the connection string, and the
			// loop stops at the first virtual one.
			foreach(int dependencyIdn in pkg.GetAllPackageDependencies() )
			{
				Package dependency = new Package(connectionString, dependencyIdn);
				if( IsPackageVirtual(dependency) ) {	return true;	}
			}

			return false;
		}

		private bool IsPackageVirtual(Package package)
		{
			return Business.TYPES.LD_VIRTUAL == package.Type;
		}
	}
}
