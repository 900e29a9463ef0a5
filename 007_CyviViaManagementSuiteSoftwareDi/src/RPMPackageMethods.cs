/*
 * Checks whether the shared libraries an RPM package needs are supplied by some package in its
 * dependency tree. It reports the libraries that are neither supplied nor on the database
 * exclusion list. DoDependencyCheck asks the data layer for each library's providers and then
 * walks the tree breadth first through SearchDependencyTree. AddExcludedLibraries stores names on
 * the exclusion list so later checks stop reporting them, and ParseRPMPackage reads the required
 * library list from an RPM file.
 */
using System;
using System.Collections;
using System.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Set of Helper routines regarding the RPMPackage.  Also a wrapper over CyviVia.SWD.Package.Data.RPMPackageMethods.
	/// </summary>
	public class RPMPackageMethods
	{
		public RPMPackageMethods()
		{
		}

		/// <summary>
		/// Check to see if the current packageId is supplied by ANY other package in the dependency tree
		/// </summary>
		/// <param name="table"></param>
		/// <param name="packageId"></param>
		/// <returns></returns>
		private static bool DependencyMatch(DataTable table, Int32 packageId)
		{
			// Linear scan that returns true as soon as a provider row's PACKAGE_IDN equals the ID.
			foreach (DataRow row in table.Rows)
			{
				if(Convert.ToInt32(row["PACKAGE_IDN"]) == packageId)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Search the dependency tree for a candidate to supply the library.
		/// </summary>
		/// <param name="libraryProviders"></param>
		/// <param name="connectionString"></param>
		/// <param name="package"></param>
		/// <returns></returns>
		private static bool SearchDependencyTree(DataTable libraryProviders, string connectionString, Package package)
		{
            // Only the package's dependencies are tested, never the package itself. For example, P
            // depends on A, A depends on B, and B provides the library: A is checked and misses,
            // then B is queued from A and matches.
            Hashtable searchedIDs = new Hashtable();
			Queue idNodes = new Queue();
			
			foreach(Int32 dependentId in package.PackageDependencies)
			{
				idNodes.Enqueue(dependentId);
			}
			Int32 tempId;
			Package tempPackage;
			while(idNodes.Count > 0)
			{
				tempId = (Int32)idNodes.Dequeue();
				// Each visit loads the package from the database again.
				tempPackage = new Package(connectionString, tempId);
				if(DependencyMatch(libraryProviders, tempPackage.Id))
				{
					return true;
				}
				foreach(Int32 newDependantId in tempPackage.PackageDependencies)
				{
					if(!searchedIDs.Contains(newDependantId))
					{
						// We have not searched this package already
						idNodes.Enqueue(newDependantId);
						// searchedIDs records only IDs reached through another dependency, not the
						// direct ones queued above. So each ID is queued at most twice, and the
						// walk ends even when dependencies form a cycle.
						searchedIDs.Add(newDependantId, null);
					}
				}								
			}
			return false;
		}

		public static bool IsExcludedLibrary(string libraryName, CyviVia.SWD.Package.Data.RPMPackageMethods rpmData)
		{
			DataTable table = null;
			try
			{
				table = rpmData.GetExcludedLibrary(libraryName);
			}
			catch
			{
				// Do nothing
			}
			// A failed lookup counts as not excluded; only a table with at least one row means the
			// library is excluded.
			return (table != null) && (table.Rows != null) && (table.Rows.Count > 0);
		}


		/// <summary>
		/// Resolved the status of each libary provider.  If a library is still missing, it is added to the returned list.
		/// </summary>
		/// <param name="requiredLibraries"></param>
		/// <param name="package"></param>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		public static ArrayList DoDependencyCheck(ArrayList requiredLibraries, Package package, string connectionString)
		{
			ArrayList libNotFound = new ArrayList();
			CyviVia.SWD.Package.Data.RPMPackageMethods rpmData = new CyviVia.SWD.Package.Data.RPMPackageMethods(connectionString);
			DataTable libProviders;
			// For example, the package requires libA and libB. A dependency provides libA, and
			// libB has no provider and is not excluded, so the result holds only libB.
			foreach(string libName in requiredLibraries)
			{
				try
				{
					libProviders = rpmData.GetRPMLibraryProviders(libName);
					if(libProviders == null || libProviders.Rows == null || libProviders.Rows.Count == 0)
					{
						// No packages exist in Management Tools!
						// Dependency returned failure because of this, we need to let the dependency be active
						// so it does not become excluded
						if(!IsExcludedLibrary(libName, rpmData))
						{
							libNotFound.Add(libName);
						}
					}
					else
					{
						// Search the dependency tree to see if we find a provider provider
						if(!SearchDependencyTree(libProviders, connectionString, package))
						{
							// Now investigate the library provider list against the exclusions list
							if(!IsExcludedLibrary(libName, rpmData))
							{
								libNotFound.Add(libName);
							}
						}
					}
				}
				catch
				{
					// Also reached when the provider lookup or the tree walk throws; the library
					// is then reported unless it is excluded.
					if(!IsExcludedLibrary(libName, rpmData))
					{
						libNotFound.Add(libName);
					}
				}
			}
			return libNotFound;
		}		

		public static void AddExcludedLibraries(ArrayList libraries, string connectionString)
		{
			CyviVia.SWD.Package.Data.RPMPackageMethods rpmData = new CyviVia.SWD.Package.Data.RPMPackageMethods(connectionString);
			foreach(string libraryName in libraries)
			{
				// An exception from the data layer stops the loop, and earlier names stay added.
				rpmData.AddExcludedLibrary(libraryName);
			}
		}

		/// <summary>
		/// Loads the RPMPackage file and then searches for dependencies.  
		/// </summary>
		/// <param name="package"></param>
		/// <param name="connectionString"></param>
		/// <param name="fileName"></param>
		/// <returns>ArrayList containing names of missing libraries.  Otherwise, empty array list.</returns>
		public static ArrayList ParseRPMPackage(Package package, string connectionString, string fileName)
		{
			ParseRPM prpm = new ParseRPM(connectionString);
			prpm.DiscoverRPMDependencies(fileName);
			ArrayList missingLibraries = prpm.RequiredLibraries;
			return missingLibraries;
		}
	}
}
