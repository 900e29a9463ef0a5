/*
 * Wraps package data access in two styles. Instance methods run on one database object chosen in
 * the constructor. Static methods open their own provider-backed database for each call and
 * dispose it when their using block ends. Loading goes through Exportable and
 * EPackage.LoadFromRow, which turn rows into EPackage objects. The list loaders build IN-clause
 * placeholders, pass a parameter array in the same order and convert the results through
 * ListToArray. File hash and path work is forwarded to PackageFilesHash with the instance's
 * database, and the group, dependency, conflict and uninstall lookups each run one stored query
 * taken from SqlLibrary.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Diagnostics;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using RowHelper = CyviVia.ManagementSuite.Data.RowHelper;

namespace CyviVia.SWD.Package.Data
{
	/// <summary>
	/// Provides an API for managing packages in the database
	/// </summary>
	public class Package 
	{
		/// <summary>
		/// Maximum lengths for package text fields; this class only exposes them and does not check
		/// or truncate any value itself.
		/// </summary>
		public const int MaxNameLength = 250;
		public const int MaxDescriptionLength = 250;
		public const int MaxPrimaryFileLength = 1020;
		public const int MaxCmdLineLength = 1024;
		public const int MaxShortcutNameLength = 250;
		public const int MaxShortcutStartMenuPathLength = 250;


		/// <summary>
		/// Set once by the constructor and used by every instance query; this class never disposes
		/// it.
		/// </summary>
		private CyviViaDatabase _database; 
		public string ConnectionString
		{
			get
			{
				return _database.ConnectionString; 
			}
		}

		/// <summary>
		/// When a shared database is already open, connectionString is ignored, so ConnectionString
		/// may report a different string from the one passed in.
		/// </summary>
		public Package(string connectionString)
		{
			if ( CyviViaDatabase.IsOpen )
			{
				_database = CyviViaDatabase.Get();
			}
			else
			{
				_database = CyviViaDatabase.NewOpen( connectionString);
			}
		}

		/// <summary>
		/// Returns the primary File entry for the specified package
		/// </summary>		
		public PackageFilesHashData[] GetPrimaryFilePaths( int packageId )
		{
			// Both path lookups run on this instance's database; PackageFilesHash decides how the
			// primary row and the other rows are gathered.
			return PackageFilesHash.GetPrimaryFilePaths( packageId, _database );
		}
		
		
		/// <summary>
		/// Returns all of the File entries for the specified package
		/// </summary>
		public PackageFilesHashData[] GetPackagePaths ( int packageId )
		{
			return PackageFilesHash.GetPackagePaths( packageId, _database );
		}



		/// <summary>
		/// Deliver a list of PackageIDs that need to have their FileData loaded
		/// </summary>
		public static int[] GetUnhashedPackageIds( string connectionString )
		{
			// Opens a separate database through a new provider and disposes it at the end of the
			// block, independent of any instance's connection.
			DatabaseProvider _provider = new DatabaseProvider( connectionString );
			using ( CyviViaDatabase database = _provider.Database )
			{
				System.Data.DataTable table = database.ExecuteDataTableP( 
					SqlLibrary.Get( database, Sql.PackagesThatNeedUpdating),
					"",
					"" );

				// A missing table and a table with zero rows both give an empty array rather than
				// null, so callers can iterate without a check.
				if ( table == null || table.Rows == null || table.Rows.Count == 0 )
				{
					return new int[0];
				}
				else
				{
					int[] PackageIds = new int[table.Rows.Count];
					for ( int i = 0; i < table.Rows.Count; ++i )
					{
						PackageIds[i] = Convert.ToInt32( table.Rows[i]["PACKAGE_IDN"] );
					}

					return PackageIds;
				}
			}
		}

		
		/// <summary>
		/// Updates the stored hash and size of each file
		/// Returns the id of the last updated record, or 0 if there were none
		/// </summary>		
		public int UpdateFileHashes( PackageFilesHashData[] items ) 
		{
			// Each pass overwrites this variable, so only the last item's id survives: items
			// returning 7, 9 and 4 give 4, and an empty array never enters the loop and gives 0.
			int recordsUpdated = 0;			
			foreach ( PackageFilesHashData item in items )
			{
				recordsUpdated = PackageFilesHash.UpdateHash( item.FullPath, item.Hash, item.FileSize,  this._database );
			}
			return recordsUpdated;
		}		

	    public bool IsUsedByTask(int packageIdn)
	    {
	        // Any count above zero means at least one task points at this package.
	        int packages = _database.ExecuteScalarP(String.Format("SELECT COUNT(LD_TASK_IDN) FROM LD_TASK WHERE PACKAGE_IDN = ?"), packageIdn);
	        return packages > 0;
	    }

		/// <summary>
		/// Returns true only when ExecuteDelete did not throw; a failure is logged with the full
		/// exception text and then rethrown unchanged.
		/// </summary>
		public bool Delete( int packageIdn )
		{
			try
			{
				_database.ExecuteDelete("PACKAGE", packageIdn );
				return true;
			}
			catch ( Exception e )
			{
				RollingLog.Log("Exception: {0}\n", e.ToString() );
				throw;
			}
		}

		/// <summary>
		/// Modify and Add both just call SaveToDB; Add also returns packageData.ID as it stands
		/// after the save.
		/// </summary>
		public void Modify(EPackage packageData)
		{
			packageData.SaveToDB();
		}

		public int Add(EPackage packageData)
		{
			packageData.SaveToDB();

			return packageData.ID;
		}

		/// <summary>
		/// Loads the fields of the package from the provided DataRow
		/// </summary>
		public static void PackageDataFromRowTurbo( DataRow row, ref EPackage package )
		{
			package.LoadFromRow(row, DBLoadSaveLevel.Client);
		}

		/// <summary>
		/// Gives defaultValue for a DBNull cell and converts anything else; a column name the row
		/// does not have throws from the DataRow indexer instead of falling back to the default.
		/// </summary>
		private static int GetIntColumn(DataRow row, string columnName, int defaultValue)
		{
			if ( DBNull.Value == row[columnName])
			{
				return defaultValue;
			}
			else
			{
				return Convert.ToInt32(row[columnName]);
			}
		}

		/// <summary>
		/// Same rule as GetIntColumn for text; the value is not trimmed, unlike in
		/// TableToStringArray.
		/// </summary>
		private static string GetStringColumn(DataRow row, string columnName, string defaultValue)
		{
			if ( DBNull.Value == row[columnName])
			{
				return defaultValue;
			}
			else
			{
				return Convert.ToString(row[columnName]);
			}
		}

		/// <summary>
		/// Fills in the fields of provided instance of the PackageData class with
		/// information from the provided DataRow.
		/// </summary>
		protected static bool PackageDataFromRow( DataRow row, ref EPackage package)
		{
			// Clears the prerequisite query and return-code template fields before loading, so
			// values from an earlier load cannot remain if the row does not set them.
			try
			{

				package.PrereqQueryIdn = 0;
				package.ReturnCodeTemplate_Idn = null;
				package.PrereqQuery = null;
				package.ReturnCodeTemplate = null;

				PackageDataFromRowTurbo(row, ref package);

			}
			catch (Exception)
			{
				throw;
			}

			// Never returns false: any failure leaves as the original exception through the
			// rethrowing catch.
			return true;
		}

		/// <summary>
		/// The SQL text is looked up for queryIndex and run as a scalar, with 0 passed ahead of the
		/// parameter list; the parameters follow in the ArrayList's order and must match the
		/// query's placeholders.
		/// </summary>
		public static int FindPackageByParameterizedQuery(string connectionString, Sql queryIndex, System.Collections.ArrayList parameters)
		{
			
			DatabaseProvider _provider = new DatabaseProvider( connectionString);
			using ( CyviViaDatabase database = _provider.Database )
			{

				string sql = SqlLibrary.Get(database, queryIndex);
				
				int packageIdn = database.ExecuteScalarP(sql, 0, (Object[]) parameters.ToArray(typeof(Object) ) );
			
				return packageIdn;
			}
		}
		
		public static int FindPackageByLegacyApmGuid(string connectionString, string legacyApmGuid)
		{
			return FindPackageByParameterizedQuery(connectionString, Sql.SelectPackageByLegacyAPMGuid, new System.Collections.ArrayList( new String[]{ legacyApmGuid } ) );
		}
    
		public static int FindPackage(string connectionString, string name)
		{
			return FindPackageByParameterizedQuery(connectionString, Sql.SelectPackagesByTypeAndName, new System.Collections.ArrayList( new String[]{ name } ) );
		}

		public static int FindPackage(string connectionString, string name, int consoleUserIdn)
		{
			// The user id is sent as its decimal string after the name, so name "Tool" and user 42
			// give the parameters { "Tool", "42" }.
			return FindPackageByParameterizedQuery(connectionString, Sql.SelectPrivatePackagesByTypeAndNameAndUser, 
				new System.Collections.ArrayList( new String[]{ name,  consoleUserIdn.ToString()} ) );
		}

		/// <summary>
		/// Reads through Exportable, not this instance's database; a missing package throws
		/// PackageNotFoundException, so whenever this returns, the result is true.
		/// </summary>
		public bool Load( int packageIdn, out EPackage package)
		{			
			package = (EPackage) Exportable.LoadFromDB(typeof(EPackage), packageIdn);

			if (package == null)
			{
				throw new PackageNotFoundException();
			}

			return true;
		}

        /// <summary>
        /// Casts each item to EPackage, so an item of any other type throws InvalidCastException;
        /// an empty list gives an empty array.
        /// </summary>
        public static EPackage[] ListToArray(System.Collections.IList list)
		{
			EPackage[] packageData = new EPackage[list.Count];
			for (int i = 0; i < list.Count; i ++)
			{
				packageData[i] = (EPackage) list[i];
			}
			
			return packageData;
		}
		public EPackage[] LoadAllPackagesTurbo()
		{
			return ListToArray(Exportable.EnumerateInDB(typeof(EPackage)));
		}

		public EPackage[] LoadPackagesTurboByUser(int userIdn)
		{
			return ListToArray(Exportable.LoadFromDBByColumn(typeof(EPackage), "ConsoleUser_Idn", userIdn));
		}

		/// <summary>
		/// Every list-based loader below passes its finished SQL and parameter array through here
		/// to Exportable.LoadFromDBWithSQL.
		/// </summary>
		protected EPackage[] LoadPackagesBySql(CyviViaDatabase database, string sql, params object[] parameters )
		{
			return ListToArray(Exportable.LoadFromDBWithSQL(typeof(EPackage), sql, parameters));
		}

		public EPackage[] LoadPackages( int type)
		{
			return ListToArray(Exportable.LoadFromDBByColumn(typeof(EPackage), "Type", type));
		}

		/// <summary>
		/// One placeholder string sized to userIdns.Length fills the query's {0} slot, and the
		/// parameters are the user ids, then type, then group, in the query's order; users {3, 5},
		/// type 2 and group 9 give {3, 5, 2, 9}.
		/// </summary>
		public EPackage[] LoadPackages( int[] userIdns, int type, int group)
		{
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);
			
			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );
			parameters.Add( type );
			parameters.Add( group );

			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserListAndTypeAndGroup), inClause),
				parameters.ToArray()
				);
		}
		/// <summary>
		/// Same as the overload above without the trailing group parameter.
		/// </summary>
		public EPackage[] LoadPackages( int[] userIdns, int type)
		{
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);
			
			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );
			parameters.Add( type );

			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserListAndType), inClause),
				parameters.ToArray()
				);
		}

		public EPackage[] LoadAllPackages( int[] userIdns)
		{
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);
			
			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );

			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserList), inClause),
				parameters.ToArray()
				);
		}

		/// <summary>
		/// The group id goes after all of the user ids.
		/// </summary>
		public EPackage[] LoadAllPackages( int[] userIdns, int group)
		{
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);
			
			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );
			parameters.Add( group );

			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserListAndGroup), inClause),
				parameters.ToArray()
				);
		}


		/// <summary>
		/// Two placeholder lists fill {0} and {1}, and the parameters are all user ids followed by
		/// all type ids, so users {1, 2} and types {7} give {1, 2, 7}.
		/// </summary>
		public EPackage[] LoadPackagesByType(int[] userIdns, int[] typeIds)
		{
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);

			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );
			
			string inClauseTypes = SqlLibrary.BuildQuestionMarkStringByNumber(typeIds.Length);
			parameters.AddRange( typeIds );
			
			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserAndTypeList),
				inClause, inClauseTypes),
				parameters.ToArray()
				);
		}

		public EPackage[] LoadPackagesByType(int[] userIdns, int[] typeIds, int group)
		{
		
			string inClause = SqlLibrary.BuildQuestionMarkStringByNumber(userIdns.Length);

			System.Collections.ArrayList parameters = new System.Collections.ArrayList( userIdns );
			
			string inClauseTypes = SqlLibrary.BuildQuestionMarkStringByNumber(typeIds.Length);
			parameters.AddRange( typeIds );
			// The group goes last, after both lists.
			parameters.Add( group );
			
			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByUserAndTypeListAndGroup),
				inClause, inClauseTypes),
				parameters.ToArray()
				);
		}


		/// <summary>
		/// Creates a new EPackage for each row and loads it at Client level, the same level
		/// PackageDataFromRowTurbo uses; the row order is kept.
		/// </summary>
		protected EPackage[] FromDataTable ( DataTable table )
		{
			EPackage[] packageArray = new EPackage[ table.Rows.Count ];
			for ( int i = 0; i < table.Rows.Count; ++i )
			{
				packageArray[i] = new EPackage();
                packageArray[i].LoadFromRow(table.Rows[i], DBLoadSaveLevel.Client);
			}
			return packageArray;
		}
		public EPackage[] LoadAllPackages( )
		{
			// Unlike the list loaders, this runs its query on this instance's database and
			// converts the rows here rather than through Exportable.
			return FromDataTable( _database.ExecuteDataTable( SqlLibrary.Get( _database, Sql.AllPackages ) ) );
		}

		public int GetPublishingRootGroupIdn()
		{
			return _database.ExecuteScalarP(
				SqlLibrary.Get( _database, Sql.GetPublishingRootGroupIdn ),
				10,
				1,
				1,
				0
				);

		}

		/// <summary>
		/// Only a type list: the parameters are just the type ids, formatted into {0}.
		/// </summary>
		public EPackage[] LoadPackagesByType( int[] typeIds)
		{	
			
			System.Collections.ArrayList parameters = new System.Collections.ArrayList();
			
			string inClauseTypes = SqlLibrary.BuildQuestionMarkStringByNumber(typeIds.Length);
			parameters.AddRange( typeIds );
			
			return LoadPackagesBySql(_database, 
				String.Format(SqlLibrary.Get(_database,Sql.PackagesByTypeList),
				inClauseTypes),
				parameters.ToArray()
				);
		}


		/// <summary>
		/// Returns the raw row rather than an EPackage; a missing row throws
		/// PackageNotFoundException, so callers never get null.
		/// </summary>
		protected System.Data.DataRow Load(int packageIdn)
		{
			DataRow packageRow = _database.ExecuteRowP(
				string.Format(SqlLibrary.Get(_database,Sql.PackageById)), packageIdn);

			if (packageRow == null)
			{
				throw new PackageNotFoundException();
			}

			return packageRow;
		}
		
		/// <summary>
		/// Parameters go in this order: the new name, the current console user's name read at call
		/// time, and the id as a string.
		/// </summary>
		public void Rename(int packageIdn, string newName)
		{
			_database.ExecuteNonQueryP( SqlLibrary.Get(_database, Sql.PackageRename),
				newName, DBConsoleUser.CurrentUser.UserName, packageIdn.ToString());
		}
		
		public EPackage[] GetAllNonPublishedPackages()
		{
			return FromDataTable( _database.ExecuteDataTable( SqlLibrary.Get( _database, Sql.GetAllNonPublishedPackages ) ) );
		}

		/// <summary>
		/// A missing table or zero rows gives an empty array, unlike TableToStringArray, which
		/// returns null; the values are not trimmed.
		/// </summary>
		public static string[] GetPrimaryFileList( string connectionString)
		{			
			DatabaseProvider _provider = new DatabaseProvider( connectionString);
			using ( CyviViaDatabase database = _provider.Database )
			{
				string sql = ( SqlLibrary.Get(database, Sql.PrimaryFileList));
				System.Data.DataTable table = database.ExecuteDataTable(sql);

				if ( table == null || table.Rows.Count == 0)
				{
					return new string[0];
				}

				string[] items = new string[ table.Rows.Count ];
				for (int i=0; i < table.Rows.Count; ++i)
				{
					items[i] = Convert.ToString(table.Rows[i]["PRIMARY_FILE"]);
				}
				return items;
			}
		}

		public static string[] GetPrimaryFileList( string connectionString, int consoleUserIdn, int publicUserIdn)
		{			
			DatabaseProvider _provider = new DatabaseProvider( connectionString);
			using ( CyviViaDatabase database = _provider.Database )
			{
				string sql = ( SqlLibrary.Get(database, Sql.PrimaryFileListForUser));
				// Both user ids are sent as strings, the console user before the public user.
				System.Data.DataTable table = database.ExecuteDataTableP(sql, consoleUserIdn.ToString(), publicUserIdn.ToString());

				if ( table == null || table.Rows.Count == 0)
				{
					return new string[0];
				}

				string[] items = new string[ table.Rows.Count ];
				for (int i=0; i < table.Rows.Count; ++i)
				{
					items[i] = Convert.ToString(table.Rows[i]["PRIMARY_FILE"]);
				}
				return items;
			}
		}

		/// <summary>
		/// Returns null, not an empty array, when there is no table or no rows, so callers of
		/// GetDependencies, GetConflicts and GetUninstallPackage must check for null; each value is
		/// trimmed, so "App  " becomes "App".
		/// </summary>
		protected string[] TableToStringArray(DataTable table, string columnName)
		{
			if ( table == null || table.Rows.Count == 0)
			{
				return null;
			}

			string[] items = new string[ table.Rows.Count ];
			for (int i=0; i < table.Rows.Count; ++i)
			{
				items[i] = Convert.ToString(table.Rows[i][columnName]).Trim();
			}
			return items;
		}

		/// <summary>
		/// Runs the same query and mode as GetDependencies but collects PACKAGE_IDN values as boxed
		/// ints; a missing table leaves the list empty rather than null.
		/// </summary>
		public System.Collections.ArrayList GetDependentPackages( int packageId )
		{
			System.Collections.ArrayList packages = new System.Collections.ArrayList();

			System.Data.DataTable dependentTable = _database.ExecuteDataTableP( 
				string.Format(SqlLibrary.Get(_database, Sql.GetPackagesThatDependOrConflictWithPackage)),
				packageId, 0 ); //0 means find my dependencies
			if ( dependentTable != null )
			{
				for (int i = 0; i < dependentTable.Rows.Count; ++i )
				{
					packages.Add( Convert.ToInt32(dependentTable.Rows[i]["PACKAGE_IDN"]) );
				}
			}

			return packages;
		}

		public string[] GetDependencies( int packageId )
		{
			System.Data.DataTable dependentTable = _database.ExecuteDataTableP( 
				string.Format(SqlLibrary.Get(_database, Sql.GetPackagesThatDependOrConflictWithPackage)),
				packageId, 0 ); //0 means find my dependencies

			return TableToStringArray(dependentTable, "NAME");
		}

		/// <summary>
		/// Same query as GetDependencies, with 1 instead of 0 as the second parameter.
		/// </summary>
		public string[] GetConflicts( int packageId )
		{
			System.Data.DataTable dependentTable = _database.ExecuteDataTableP( 
				string.Format(SqlLibrary.Get(_database, Sql.GetPackagesThatDependOrConflictWithPackage)),
				packageId, 1 ); //1 means find my conflicts

			return TableToStringArray(dependentTable, "NAME");
		}
		public string[] GetUninstallPackage( int packageId )
		{
			System.Data.DataTable dependentTable = _database.ExecuteDataTableP( 
				string.Format(SqlLibrary.Get(_database, Sql.GetUninstallPackages)),
				packageId );

			return TableToStringArray(dependentTable, "NAME");
		}


		/// <summary>
		/// The group id is sent twice, once for each placeholder the query expects; the table that
		/// ExecuteDataTableP returns is discarded.
		/// </summary>
		public static void UpdatePackageGroupMembers( string connectionString, int group )
		{
			DatabaseProvider _provider = new DatabaseProvider( connectionString );
			using ( CyviViaDatabase database = _provider.Database )
			{
				database.ExecuteDataTableP( 
					string.Format(SqlLibrary.Get(database, Sql.PackageUpdateGroupMembers)),
					new object[]{group, group }					);
			}
		}

         public static void DeletePackageGroupRelationship( string connectionString, int idn )
         {
             DatabaseProvider _provider = new DatabaseProvider(connectionString);
             using (CyviViaDatabase database = _provider.Database)
             {
                 database.ExecuteDataTableP(
                     string.Format(SqlLibrary.Get(database, Sql.DeletePackageGroupRelationship)),
                     new object[] { idn });
             }
         }

         /// <summary>
         /// Removes any existing group link for the package before adding the new one, so this
         /// method leaves the package in one custom group; swapping the two statements would delete
         /// the link just added.
         /// </summary>
         public void AddToGroup(int packageIdn, int group)
         {
             _database.ExecuteNonQueryP(string.Format(SqlLibrary.Get(_database, Sql.DeletePackageGroupRelationship)),
                                            new object[] { packageIdn });
             _database.ExecuteNonQueryP(string.Format(SqlLibrary.Get(_database, Sql.AddPackageToCustomGroup)),
                                        group, packageIdn);
         }

		 /// <summary>
		 /// returns -1 if not in custom group, or the idn if in a custom group
		 /// </summary>
         public int CustomGroup(int packageIdn)
         {
             // No row means the package is in no custom group and gives -1; otherwise
             // CUSTOMGROUP_IDN is converted directly.
             DataRow packageData = _database.ExecuteRowP(string.Format(SqlLibrary.Get(_database, Sql.PackageCustomGroup)), 
				 packageIdn);
			 if ( packageData == null )
			 {
				 return -1;
			 }

			 return Convert.ToInt32(packageData["CUSTOMGROUP_IDN"]);
         }

        /// <summary>
        /// Returns the number of packages that use the template as their return-code template, not
        /// a bool; any value above 0 means it is referenced. It runs on DB.db rather than on an
        /// instance or per-call database.
        /// </summary>
        public static int IsTemplateReferencedByAnyPackages(int templateId)
        {
            return DB.db.ExecuteScalarP(
                "select count(*) from package where ReturnCodeTemplate_Idn = ?",
                templateId
                );
        }

	}
}
