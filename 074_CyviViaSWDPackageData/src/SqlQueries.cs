/*
 * Holds every SQL text the package data layer uses in one static table, keyed by a compatibility
 * level and a query identifier. GetQuery builds the table on its first call through
 * BuildQueryTable, which registers each text via AddSql, and later calls only look up the stored
 * string. Both registration and lookup derive keys from GetHashTableKey, so they always agree.
 * Texts use "?" for positional parameters bound at execution and "{0}", "{1}" for lists the caller
 * inserts as text with string.Format before running them.
 */
#region

using System;
using System.Collections;

#endregion

namespace CyviVia.SWD.Package.Data
{
	public class SqlQueries
	{
		/// <summary>
		/// Null until the first GetQuery call; afterwards it maps the int key from GetHashTableKey
		/// to the SQL string.
		/// </summary>
		protected static Hashtable _queries;

		private static readonly object _queriesLock = new object ();

		public static string GetQuery (SqlCompatibility compatibility, Sql sqlIndex)
		{
			// The table is built once, on first use, and every query in it is registered for
			// SqlCompatibility.Generic only.
			lock (_queriesLock)
			{
				if (_queries == null)
				{
					BuildQueryTable ();
				}
			}

			int key = GetHashTableKey (compatibility, sqlIndex);

			// A pair with no registered text returns null rather than throwing, so callers must
			// check the result before formatting or executing it.
			if (_queries.Contains (key))
			{
				return(Convert.ToString (_queries[key]));
			}

			return null;
		}

		/// <summary>
		/// Combines the two enum values with a bitwise OR into one int, so any two pairs whose
		/// values OR to the same number share a key.
		/// </summary>
		protected static int GetHashTableKey (SqlCompatibility compatibility, Sql sqlIndex)
		{
			return(Convert.ToInt32 (compatibility) | Convert.ToInt32 (sqlIndex));
		}

		protected static void AddSql (SqlCompatibility compatibility, Sql sqlIndex, String sql)
		{
			int key = GetHashTableKey (compatibility, sqlIndex);
			// Hashtable.Add throws ArgumentException when the key already exists, so registering
			// the same pair twice, or two pairs that OR to the same key, fails while the table is
			// being built.
			_queries.Add (key, sql);
		}

		protected static void BuildQueryTable ()
		{
			// The table must exist before any AddSql call, since AddSql writes straight into
			// _queries.
			_queries = new Hashtable ();

			// Generic queries

			#region Package specific SQL

			AddSql (SqlCompatibility.Generic, Sql.PackageById,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE PACKAGE_IDN = ? AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// Renaming also increments Revision and records who saved it; parameters bind in order
			// as new name, saver, then package id.
			AddSql (SqlCompatibility.Generic, Sql.PackageRename,
					"UPDATE PACKAGE SET NAME = ?, Revision = Revision + 1, LastSavedDate = #CURRENT_DATE#, LastSavedBy = ? WHERE PACKAGE_IDN = ?");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByType,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE TYPE = ? AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// Like the other "e.*" selects, this joins each package to its PACKAGE_FILES_HASH row
			// through PACKAGE_FILES_HASH_IDN and exposes that row's FULL_PATH as PRIMARY_FILE, so
			// a package with no matching hash row is left out.
			AddSql (SqlCompatibility.Generic, Sql.AllPackages,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN ORDER BY NAME");
			// "{0}" takes a comma-separated list of group ids inserted as text; packages are
			// matched to those groups through CustomGroupPackage.Member_IDN.
			AddSql (SqlCompatibility.Generic, Sql.PublishedPackages,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH, CustomGroup CG, CustomGroupPackage CGP WHERE e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND e.PACKAGE_IDN = CGP.Member_IDN AND CGP.CustomGroup_Idn = CG.CustomGroup_Idn AND CG.CustomGroup_Idn in ({0})");
			// A root group matches either with a null parent or with a parent equal to the fourth
			// parameter.
			AddSql (SqlCompatibility.Generic, Sql.GetPublishingRootGroupIdn,
				   "select CustomGroup_Idn from CustomGroup where Type = ? and PUBLISH = ? and ConsoleUser_Idn = ? and (ParentCustomGroup_Idn is null or ParentCustomGroup_Idn = ?)");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserList,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE ConsoleUser_Idn in ({0}) AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserListAndType,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE ConsoleUser_Idn in ({0}) AND TYPE = ? AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// Package_Relationships rows either have Relationship_Idn 0 or hold another row's
			// Package_Relationships_Idn. This finds the package's rows of one type, follows each
			// to the row it points at, and returns that row's package id, name and type in row
			// order.
			AddSql (SqlCompatibility.Generic, Sql.RelationshipsByPackageId,
					"SELECT a.Relationship_Idn, c.Package_Idn, c.Name, c.Type FROM Package_Relationships a, Package_Relationships b, Package c WHERE b.Package_Idn = ? AND b.Type = ? AND b.Relationship_Idn = a.Package_Relationships_Idn AND a.Package_Idn = c.Package_Idn ORDER BY b.Package_Relationships_Idn");
			AddSql (SqlCompatibility.Generic, Sql.AddRelationship,
					"INSERT INTO Package_Relationships (Package_Idn, Relationship_Idn, Type) VALUES(?, ?, ?)");
			// Returns only the package's rows of the given type that point at no other row, that
			// is, those with Relationship_Idn 0.
			AddSql (SqlCompatibility.Generic, Sql.GetRelationship,
					"SELECT Package_Relationships_Idn FROM Package_Relationships WHERE Package_Idn = ? AND Type = ? AND Relationship_Idn=0");
			// Finds rows of the first package and type that point at a row owned by the second
			// package.
			AddSql (SqlCompatibility.Generic, Sql.GetPackageParentRelationship,
					"SELECT a.Package_Relationships_Idn FROM Package_Relationships a, Package_Relationships b WHERE a.Relationship_idn = b.Package_Relationships_Idn AND a.Package_Idn = ? AND a.Type = ? AND b.Package_Idn = ?");
			// "{0}" is a comma-separated list of Package_Relationships_Idn values inserted as
			// text.
			AddSql (SqlCompatibility.Generic, Sql.DeletePackageRelationship,
					"DELETE FROM Package_Relationships WHERE Package_Relationships_Idn IN ({0})");
			AddSql (SqlCompatibility.Generic, Sql.PackageRelationshipExists,
					"SELECT Package_Relationships_Idn FROM Package_Relationships WHERE Package_Idn = ? AND Relationship_Idn = ? AND Type = ?");
			AddSql (SqlCompatibility.Generic, Sql.GetPackageRelationships,
					"SELECT b.Package_Idn, b.Package_Relationships_Idn as Relationship_Idn, b.Type FROM Package_Relationships a, Package_Relationships b WHERE a.Package_Idn = ? AND a.Type = ? AND a.Relationship_Idn = b.Package_Relationships_Idn ORDER BY a.Package_Relationships_Idn");
			AddSql (SqlCompatibility.Generic, Sql.GetPackageRelationshipsByRelationshipId,
					"SELECT Package_Idn, Relationship_Idn FROM Package_Relationships WHERE Package_Relationships_Idn = ? AND Type = ?");
			// Takes four positional parameters: package and type for the package's own rows, then
			// package and type again for the rows that point at them; UNION ALL keeps duplicates.
			AddSql (SqlCompatibility.Generic, Sql.GetRelatedPackageRelationships,
					"SELECT Package_Relationships_Idn FROM Package_Relationships WHERE Package_Idn = ? AND Type = ? UNION ALL SELECT b.Package_Relationships_Idn FROM Package_Relationships a, Package_Relationships b WHERE a.Package_Idn = ? AND a.Type = ? AND a.Package_Relationships_Idn = b.Relationship_Idn");
			AddSql (SqlCompatibility.Generic, Sql.PrimaryFileList,
					"SELECT PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN ORDER BY PRIMARY_FILE");
			// Two user ids are bound, and a file is listed if its package belongs to either of
			// them.
			AddSql (SqlCompatibility.Generic, Sql.PrimaryFileListForUser,
					"SELECT PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND (e.CONSOLEUSER_IDN = ? OR e.CONSOLEUSER_IDN = ?) ORDER BY PRIMARY_FILE");
			AddSql (SqlCompatibility.Generic, Sql.SelectPackageHashIdn,
					"SELECT PFH.FULL_PATH, PFH.PACKAGE_FILES_HASH_IDN, PFH.HASH, PFH.FILE_SIZE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE e.PACKAGE_IDN = ? AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// Unlike the query above, which reads the package's primary file, this reads the
			// additional files linked through PACKAGE_FILES.
			AddSql (SqlCompatibility.Generic, Sql.SelectPackageFilesHashIdn,
					"SELECT PFH.FULL_PATH, PFH.PACKAGE_FILES_HASH_IDN, PFH.HASH, PFH.FILE_SIZE FROM PACKAGE_FILES PF, PACKAGE_FILES_HASH PFH WHERE PF.PACKAGE_IDN = ? AND PF.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// Finds packages whose relationship rows of the given type point at any row of the
			// given package, returning their names and ids.
			AddSql (SqlCompatibility.Generic, Sql.GetPackagesThatDependOrConflictWithPackage,
					"SELECT   e.NAME, e.PACKAGE_IDN FROM   PACKAGE_RELATIONSHIPS PR, PACKAGE_RELATIONSHIPS PR2, PACKAGE e WHERE   PR.PACKAGE_IDN = ? AND PR.PACKAGE_RELATIONSHIPS_IDN = PR2.RELATIONSHIP_IDN AND PR2.PACKAGE_IDN = e.PACKAGE_IDN AND PR2.TYPE = ?");
			// The "Turbo" texts read only four columns from PACKAGE with no join, so packages
			// without a hash row are included.
			AddSql (SqlCompatibility.Generic, Sql.AllPackagesTurbo,
					"SELECT PACKAGE_IDN, ConsoleUser_Idn, NAME, TYPE FROM PACKAGE ORDER BY NAME");
			AddSql (SqlCompatibility.Generic, Sql.PackagesTurboByUser,
					"SELECT PACKAGE_IDN, ConsoleUser_Idn, NAME, TYPE FROM PACKAGE WHERE ConsoleUser_Idn = '{0}' ORDER BY NAME");
			// Selects packages whose primary file or any additional file has a null hash or a hash
			// equal to the bound value; each subquery has its own "?", so two values are bound.
			AddSql (SqlCompatibility.Generic, Sql.PackagesThatNeedUpdating,
					"select distinct PACKAGE_IDN from Package where PACKAGE_IDN in ( select e.PACKAGE_IDN from PACKAGE e, PACKAGE_FILES_HASH PFH where e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN and ( PFH.HASH is null or PFH.HASH = ?)) or PACKAGE_IDN in ( select e.PACKAGE_IDN from PACKAGE e, PACKAGE_FILES PF, PACKAGE_FILES_HASH PFH where e.PACKAGE_IDN = PF.PACKAGE_IDN and PF.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN and ( PFH.HASH is null or PFH.HASH = ?))");
			AddSql (SqlCompatibility.Generic, Sql.FindPackageByNameAndUser,
					"select package_idn from Package where Name = ? and ConsoleUser_Idn = ?");

			AddSql (SqlCompatibility.Generic, Sql.FindPackageByName,
				   "select Package_Idn from Package where Name = ?");

			AddSql (SqlCompatibility.Generic, Sql.FindPackageByLegacyApmGuid,
				   "select Package_Idn from Package where LegacyApmGuid = ?");

			// "{0}" holds a comma-separated type list; in the next text "{0}" is the user list and
			// "{1}" the type list.
			AddSql (SqlCompatibility.Generic, Sql.PackagesByTypeList,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE TYPE in ({0}) AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserAndTypeList,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE ConsoleUser_Idn in ({0}) AND TYPE in ({1}) AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			// The group variants add CustomGroupPackage and bind the group id as a positional
			// parameter, after the type when a type is bound.
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserListAndTypeAndGroup,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH, CustomGroupPackage CGP WHERE ConsoleUser_Idn in ({0}) AND TYPE = ? AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND CGP.CustomGroup_Idn = ? and CGP.Member_Idn = e.Package_Idn");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserListAndGroup,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH, CustomGroupPackage CGP WHERE ConsoleUser_Idn in ({0}) AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND CGP.CustomGroup_Idn = ? and CGP.Member_Idn = e.Package_Idn");
			AddSql (SqlCompatibility.Generic, Sql.PackagesByUserAndTypeListAndGroup,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH, CustomGroupPackage CGP WHERE ConsoleUser_Idn in ({0}) AND TYPE in ({1}) AND e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND CGP.CustomGroup_Idn = ? and CGP.Member_Idn = e.Package_Idn");
			// Gives every member package of a group the group's ConsoleUser_Idn; the group id is
			// bound to both parameters.
			AddSql (SqlCompatibility.Generic, Sql.PackageUpdateGroupMembers,
					"UPDATE Package SET ConsoleUser_Idn = (SELECT ConsoleUser_Idn FROM CustomGroup WHERE CustomGroup_Idn = ?) WHERE Package_Idn IN (SELECT Member_Idn FROM CustomGroupPackage WHERE CustomGroup_Idn = ?)");
			// Matches on Member_Idn alone, so the package is removed from every group it belongs
			// to.
			AddSql (SqlCompatibility.Generic, Sql.DeletePackageGroupRelationship,
					"DELETE FROM CustomGroupPackage WHERE Member_Idn = ?");
			// Links RPM dependency rows to packages by comparing RPMName with the primary file's
			// FULL_PATH.
			AddSql (SqlCompatibility.Generic, Sql.GetRPMLibraries,
					"SELECT e.PACKAGE_IDN FROM PACKAGE_FILES_HASH h, PACKAGE e, PACKAGE_RPM_INFO r, PACKAGE_RPM_DEPENDENCIES d WHERE (d.LibraryType = ?) AND (d.LibraryName = ?) AND h.PACKAGE_FILES_HASH_IDN = e.PACKAGE_FILES_HASH_IDN AND r.RPMName = h.FULL_PATH AND r.PACKAGE_RPM_INFO_IDN = d.PACKAGE_RPM_INFO_IDN");
			AddSql (SqlCompatibility.Generic, Sql.GetRPMDependencies,
					"SELECT r.PACKAGE_RPM_INFO_IDN, d.LibraryName, d.LibraryType, d.LibraryToken, d.LibraryVersion FROM PACKAGE_RPM_INFO r, PACKAGE_RPM_DEPENDENCIES d WHERE r.PACKAGE_RPM_INFO_IDN=d.PACKAGE_RPM_INFO_IDN AND r.HashCode = ?");
			AddSql (SqlCompatibility.Generic, Sql.GetExcludedLibrary,
					"SELECT e.PACKAGE_RPM_LIB_EX_IDN FROM PACKAGE_RPM_LIB_EX e WHERE e.LibraryName = ?");

			#endregion

			#region binding specific SQL
			AddSql (SqlCompatibility.Generic, Sql.AddPackageToCustomGroup,
					"INSERT INTO CustomGroupPackage (CustomGroup_Idn, Member_Idn) VALUES(?, ?)");
			AddSql (SqlCompatibility.Generic, Sql.PackageCustomGroup,
					"SELECT CUSTOMGROUP_IDN FROM CustomGroupPackage WHERE Member_Idn = ?");
			// Lists packages owned by ConsoleUser_Idn 1 that are not members of any group having a
			// CUSTOMGROUPZONE row.
			AddSql (SqlCompatibility.Generic, Sql.GetAllNonPublishedPackages,
					"SELECT e.*, PFH.FULL_PATH as PRIMARY_FILE FROM PACKAGE e, PACKAGE_FILES_HASH PFH WHERE e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN AND e.ConsoleUser_Idn = 1 AND e.Package_idn not in ( SELECT P1.Package_idn FROM PACKAGE P1, PACKAGE_FILES_HASH PFH, CUSTOMGROUPZONE CGZ, CUSTOMGROUPPACKAGE CGP WHERE CGZ.CustomGroup_Idn = CGP.CUSTOMGROUP_IDN AND CGP.MEMBER_IDN = P1.PACKAGE_IDN  AND P1.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN )");
			// Removes only the PACKAGE_FILES links; PACKAGE_FILES_HASH rows are not touched by
			// this statement.
			AddSql (SqlCompatibility.Generic, Sql.DeleteAdditionalFiles,
					"DELETE FROM PACKAGE_FILES WHERE PACKAGE_IDN = ?");
			// Reads each additional-file link together with its path, size and hash from the
			// shared hash table.
			AddSql (SqlCompatibility.Generic, Sql.LoadAdditionalFiles,
					"SELECT p.*, PFH.FULL_PATH, PFH.FILE_SIZE, PFH.HASH FROM PACKAGE_FILES P, PACKAGE_FILES_HASH PFH WHERE PACKAGE_IDN = ? AND p.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN");
			AddSql (SqlCompatibility.Generic, Sql.GetUninstallPackages,
					"SELECT NAME FROM PACKAGE WHERE Uninstall_IDN = ?");
			// Keeps the package's rows with Relationship_Idn 0 and deletes its rows that point at
			// other rows.
			AddSql (SqlCompatibility.Generic, Sql.DeletePackageRelationships,
					"DELETE FROM Package_Relationships WHERE PACKAGE_IDN = ? AND RELATIONSHIP_IDN <> 0");
			#endregion

			// The summary texts are registered separately because they are assembled from shared
			// fragments.
			AddPackageSummarySql ();

			// Returns the package's rows of one type that point at another row, the counterpart of
			// GetRelationship.
			AddSql (SqlCompatibility.Generic, Sql.GetChildRelationships,
				   "SELECT Package_Relationships_Idn FROM Package_Relationships WHERE Package_Idn = ? AND Type = ? AND Relationship_Idn <> 0");
		}

		protected static void AddPackageSummarySql ()
		{
			// The LEFT OUTER JOIN keeps packages with no hash row, giving them a null
			// PRIMARY_FILE; ConsoleUser comes last in the FROM list so another table can be
			// appended after a comma.
			string standardQuery =
				"select e.*, C.UserName, c.UserName as Owner, c.UserType, PFH.FULL_PATH as PRIMARY_FILE " +
				"from PACKAGE e  LEFT OUTER JOIN PACKAGE_FILES_HASH PFH on e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN, ConsoleUser C";
			// "{0}" receives the type set and, where present, "{1}" receives a user id list, both
			// as text.
			string whereClause = " where e.ConsoleUser_Idn = C.ConsoleUser_Idn and TYPE in ({0}) ";

			AddSql (SqlCompatibility.Generic, Sql.LoadUserPackageSummaries,
					standardQuery + whereClause + "and C.ConsoleUser_Idn in ({1})");
			// Appending ", CustomGroupPackage G" extends the FROM list before the where clause;
			// the group id is the only positional parameter.
			AddSql (SqlCompatibility.Generic, Sql.LoadUserPackageSummariesForGroup,
					standardQuery + ", CustomGroupPackage G " + whereClause +
					"and C.ConsoleUser_Idn in ({1}) and e.PACKAGE_IDN = G.MEMBER_IDN and G.CustomGroup_Idn = ?");
			// Both texts are identical: the type filter with no user restriction.
			AddSql (SqlCompatibility.Generic, Sql.LoadAllNonPublishedPackageSummaries, standardQuery + whereClause);
			AddSql (SqlCompatibility.Generic, Sql.LoadAllPackageSummaries, standardQuery + whereClause);

			// Appended after the where clause, this drops packages having any relationship row of
			// the given type that points at another row; "{0}" takes the type number.
			AddSql (SqlCompatibility.Generic, Sql.FilterDependentClause,
					" and e.PACKAGE_IDN not in (select PR.PACKAGE_IDN from PACKAGE_RELATIONSHIPS PR where PR.RELATIONSHIP_IDN != 0 and PR.TYPE = {0})");
			// Kept as its own entry so optional clauses such as the dependency filter can be
			// appended before ORDER BY.
			AddSql (SqlCompatibility.Generic, Sql.PackageSummariesOrder, " order by e.NAME ");
		}
	}
}
