/*
 * Gives each database statement or statement fragment a name for package lookup, relationships,
 * file lists, group membership and summary loading, and separately defines the engine flags that
 * mark a variant for a particular database. Both are plain enums: the keys hold no SQL themselves
 * and only identify which statement or engine is meant.
 */
namespace CyviVia.SWD.Package.Data {
	/// <summary>
	/// Members have no explicit values, so each takes its position starting at 0: PackageById is 0
	/// and GetChildRelationships, the last, is 53. Inserting or reordering members renumbers every
	/// later one, so anything that stores or compares these keys as numbers would then select a
	/// different statement.
	/// </summary>
	public enum Sql {
		// These are for loading package specific information
		PackageById,	// Selects a specific package given it's IDN
		PackageRename,
		PackagesByType,	// For selecting all packages of a specific type (by type IDN)
		AllPackages,	// For selecting all packages
		PublishedPackages,	// For selecting all packages contained within the published group

		GetPublishingRootGroupIdn,	//Gets the idn for the "Published" directory group.

		// These are for loading 'Managed by' information
		PackagesByUserList, // For selecting all packages associated with a set of users or user roles
		PackagesByUserListAndType,	// \_ selecting all pkgs associated with a set of users or user roles
									//		and of a specific package type

		// These are for loading relationship information
		RelationshipsByPackageId, // Contained relationships or dependencies for a specific package
		RelationshipsByRelationId, // For loading a specific relationship given it's Id and the owning packages Id

		AddRelationship,		// For inserting a new relationship - relationship will be between the package arg1 and relationship arg2
		GetRelationship,		// For selecting a relationship for a package given a relationship id and a package id
		GetPackageParentRelationship,	// For selecting a package relationship object given a package id
		/// <summary>
		/// Differs from DeletePackageRelationships further down only by the missing trailing s;
		/// that key is plural and this one targets a single relationship, so take care to pick the
		/// intended one.
		/// </summary>
		DeletePackageRelationship, // For deleting a specific relationship
		PackageRelationshipExists, // For determining if a package has a specific relationship
		GetPackageRelationships,	//Grabs all the package relationships for a given package.
		GetPackageRelationshipsByRelationshipId, //Grabs the package relationships for a given relationship id.
		GetRelatedPackageRelationships, //Grabs all the package relationships that the arg1 package is a member of.

		//Prepare/Deliver Files information
		PrimaryFileList,		// Grabs the list of primary files (Lib objects) for a specific package
		PrimaryFileListForUser,	// Same as above but does a security check also.
		SelectPackageHashIdn,	// Returns only the package hash, given its idn
		SelectPackageFilesHashIdn,	// Returns the file hash for a specific package

		GetPackagesThatDependOrConflictWithPackage, //Get package relationship information.

		AllPackagesTurbo,		// For selecting all published packages for which the requesting user has security
		PackagesTurboByUser,	// For selecting all packages for which the requesting user has security
		PackagesThatNeedUpdating,	// Gets just the packages that need updating based upon type, site, and group idns
		FindPackageByNameAndUser,	// Selects a specific package given it's name and package type
		FindPackageByName,			// Selects a specific package given it's name and package type
		FindPackageByLegacyApmGuid,	//  Selects a specific package given it's legacy apm guid. 
		PackagesByTypeList, // For selecting all packages associated with a set of package types
		PackagesByUserAndTypeList,	// For selecting all packages associated with the specified user and the
									// specified package types
		PackagesByUserListAndTypeAndGroup,
		PackagesByUserListAndGroup,
		PackagesByUserAndTypeListAndGroup,
		PackageUpdateGroupMembers,	// Changes a package's group membership.
		DeletePackageGroupRelationship,  // Deletes a package's group relationship info.

		GetRPMLibraries, // Query to select the RPM required libraries for a package
        GetRPMDependencies,		//Query to select the RPM dependencies f or a package
        GetExcludedLibrary,		//Query to select the Exclude Libraries fpr a package.

        AddPackageToCustomGroup, //Procedure for adding a pacakge to a custom group.
		PackageCustomGroup,		//Query for getting the custom group that a package is part of.

		GetAllNonPublishedPackages, //Grabs all the packages that are not in the published group

		LoadAdditionalFiles,	// Loads the additional files for a package arg1 while checking user arg2
		DeleteAdditionalFiles,		// Deletes any additional files under the given name for the given package

		GetUninstallPackages,

		LoadUserPackageSummaries,		//  For selecting Summary package objects for all packages associated with a set of users/user roles
		LoadUserPackageSummariesForGroup, //  For selecting Summary package objects for all packages associated with a set of users/user roles belonging to a specific group.
        LoadAllPublishedPackageSummaries, //  For selecting Summary package objects for all packages within the published package group.
        LoadAllNonPublishedPackageSummaries, //  For selecting Summary package objects for all packages not within the published group.
        LoadAllPackageSummaries,  //  For selecting Summary package objects for all packages.

		/// <summary>
		/// FilterDependentClause and PackageSummariesOrder name pieces of a statement, a filter
		/// clause and an ordering string, rather than complete queries like most keys here.
		/// </summary>
		FilterDependentClause,		// Returns the query used to filter dependent packages

		PackageSummariesOrder,		// selects a string describing the proper ordering for the summary queries

		/// <summary>
		/// The plural form of DeletePackageRelationship above; the two names are one letter apart.
		/// </summary>
		DeletePackageRelationships,
		GetChildRelationships,

		// The names Package's finds use (aliases after the names they stand for).
		SelectPackageByLegacyAPMGuid = FindPackageByLegacyApmGuid,
		SelectPackagesByTypeAndName = FindPackageByName,
		SelectPrivatePackagesByTypeAndNameAndUser = FindPackageByNameAndUser,
	}

	/// <summary>
	/// Explicit values put Orale and SqlServer on single high bits, far above Sql's 0 to 53 range,
	/// so ORing either onto a Sql value leaves that value's bits intact; for example 53 |
	/// 0x20000000 is 0x20000035, and masking off the flag gives back 53.
	/// </summary>
	public enum SqlCompatibility {
		/// <summary>
		/// Zero sets neither engine bit, so ORing Generic into a value changes nothing and cannot
		/// be told apart from having no flag at all.
		/// </summary>
		Generic=0,
		Orale=0x10000000,
		/// <summary>
		/// A value with both engine bits set, 0x30000000, matches no named member of this enum.
		/// </summary>
		SqlServer=0x20000000
	}
}
