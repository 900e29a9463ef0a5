/*
 * Turns a list of package types into a comma-separated id list, expanding group types into their
 * members. It then queries a PackageSummaryTable for an owner set chosen by the view filter, or by
 * admin status in GetAvailableSummaries. Each result row becomes a PackageSummary holding only ID,
 * name and type. An instance holds the query settings, and AllowDependentPackages must be set
 * before GetPackages, as GetSummaries does.
 */
using System;
using System.Data;
using System.Collections.Generic;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.SWD.Package.Data;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.SWD.Package.Business
{
    /// <summary>
    /// Exposes the protected type lists of PackageTypes as static properties. The private
    /// constructor means the class is used only for those.
    /// </summary>
    internal class PackageTypeInformation : PackageTypes
    {
        private PackageTypeInformation() : base("") { }

        public static TYPES[] AllTypes
        {
            get { return _managementSuiteSupportedTypes; }
        }

        public static TYPES[] ServerManagerTypes
        {
            get { return _serverManagerSupportedTypes; }
        }
    }

	public class PackageSummaries
	{
		#region Static Methods
		public static PackageSummary[] GetSummaries(
			string connectionString,
			List<TYPES> types,
			VIEW_FILTERS filter,
			int consoleUserIdn,
			int customGroupIdn,
			bool allowDependentPackages)
		{
			PackageSummaries summaries = new PackageSummaries( connectionString, types, filter, consoleUserIdn, customGroupIdn);
			summaries.AllowDependentPackages = allowDependentPackages;
			return summaries.GetPackages();
		}

		public static PackageSummary[] GetAvailableSummaries( string connectionString, int consoleUserIdn, bool isAdmin)
		{
			List<TYPES> availableTypes = new List<TYPES>();
			// Every type returned by the lookup is included, so this method never narrows by type.
			foreach( PackageTypes type in PackageTypes.GetTypes(connectionString))
			{
				availableTypes.Add( type.Type );
			}

			string typeSet = GetPackageTypesForUseInSql(availableTypes);
			PackageSummaryTable table = PackageSummaryTable.GetInstance( connectionString, typeSet);
			DataTable data;

			// Admins get every package. Other users get packages owned by themselves, by id 1 and
			// by each of their teams.
			if( isAdmin )
			{
				data = table.LoadPackages();
			}
			else
			{
				List<DBConsoleUser> teams = DBConsoleUser.LoadTeams( consoleUserIdn);

				List<int> users = new List<int>();

				users.Add( consoleUserIdn);  // user idn
				users.Add( 1);  // admin idn

				foreach( DBConsoleUser team in teams )
				{
					users.Add( team.ID );  // each team idn
				}

				// Passes 0 as the custom group here, whereas GetPackages passes the group the
				// caller supplied.
				data = table.LoadUserPackages( users.ToArray(),0);
			}
			return DataTableToSummaries(data);
		}



		#endregion

		#region Member Variables
        private string _connectionString="";
        private string _typeSet="";
		private VIEW_FILTERS _filter;
		private int _consoleUserIdn;
		private int _customGroupIdn;
		/// <summary>
		/// Defaults to true, so the table's dependency settings change only when this is set to
		/// false.
		/// </summary>
		private bool _allowDependentPackages = true;
		#endregion
		#region Constructor

		protected PackageSummaries( string connectionString, List<TYPES> types,
			VIEW_FILTERS filter, int consoleUserIdn, int customGroupIdn)
		{
            _connectionString = connectionString;
			_typeSet = GetPackageTypesForUseInSql( types );
			_filter = filter;
			_consoleUserIdn = consoleUserIdn;
			_customGroupIdn = customGroupIdn;
		}
		#endregion
		#region Public Methods
		public PackageSummary[] GetPackages()
		{
			return DataTableToSummaries(LoadPackages());
		}

		/// <summary>
		/// Copies only PACKAGE_IDN, Name and TYPE from each row, with -1 for missing numbers, and the
		/// owner's id. The description is not filled from the row. An empty table gives an empty
		/// array.
		/// </summary>
		private static PackageSummary[] DataTableToSummaries(DataTable table)
		{
			List<PackageSummary> list = new List<PackageSummary>();

			foreach( DataRow row in table.Rows){
				EPackage package = new EPackage();
				package.ID = RowHelper.GetInt(row, "PACKAGE_IDN",-1);
				package.Name = RowHelper.GetString(row, "Name");
				package.Type = RowHelper.GetInt(row, "TYPE",-1);
				package.OwnerID = RowHelper.GetIntNullable(row, "ConsoleUser_Idn", null);
				list.Add( new PackageSummary( package ) );
			}
			return list.ToArray();
		}
		#endregion
		#region Implementation
		private DataTable LoadPackages()
		{
            PackageSummaryTable table = PackageSummaryTable.GetInstance(_connectionString, _typeSet );

            // When dependents are allowed, the table's defaults stay untouched. Otherwise this
            // also sets DependencyType to 0.
            if (!_allowDependentPackages)
            {
                table.AllowDependentPackages = false;
                table.DependencyType = 0;
            }

			// VIEW_MY_PACKAGES queries only the caller's id; the my-and-public filter adds id 1. The
			// public-and-teams filter adds id 1 but not the caller's teams. Unlisted filters fall
			// through to all packages.
			switch( _filter )
			{
				case VIEW_FILTERS.VIEW_MY_PACKAGES:
					return table.LoadUserPackages(new[]{_consoleUserIdn},_customGroupIdn);

				case VIEW_FILTERS.VIEW_MY_PACKAGES_AND_PUBLIC_PACKAGES:
					return table.LoadUserPackages(new[]{_consoleUserIdn, 1},_customGroupIdn);   // ADMIN IDN

				case CyviVia.ManagementSuite.SoftwareDistribution.Business.VIEW_FILTERS.VIEW_PUBLIC_PACKAGES:
					return table.LoadUserPackages(new[] { 1 }, _customGroupIdn);   // ADMIN IDN

				case CyviVia.ManagementSuite.SoftwareDistribution.Business.VIEW_FILTERS.VIEW_MY_PACKAGES_AND_PUBLIC_PACKAGES_AND_TEAMS:
					return table.LoadUserPackages(new[] { _consoleUserIdn, 1 }, _customGroupIdn);   // ADMIN IDN

				case CyviVia.ManagementSuite.SoftwareDistribution.Business.VIEW_FILTERS.VIEW_WATCHED_FOLDER_PACKAGES:
					return table.LoadAllPublishedPackages();

				case CyviVia.ManagementSuite.SoftwareDistribution.Business.VIEW_FILTERS.VIEW_NONPUBLISHED_PACKAGES:
					return table.LoadNonPublishedPackages();

				case CyviVia.ManagementSuite.SoftwareDistribution.Business.VIEW_FILTERS.VIEW_ALL_PACKAGES:
				default:
					return table.LoadPackages();
			}
		}

		/// <summary>
		/// Types converting to 3 and 7 build "3,7," and the trailing comma is trimmed, giving
		/// "3,7". An empty list gives an empty string.
		/// </summary>
		protected static string GetPackageTypesForUseInSql( List<TYPES> types )
		{
			List<TYPES> expandedList = ExpandArrayToSingleTypes( types );

            string typeString = "";
            foreach(TYPES type in expandedList)
            {
                typeString += Convert.ToInt32(type) +",";
            }
			return typeString.TrimEnd(new char[]{','});
		}

		/// <summary>
		/// Group types are replaced by their member lists. Contains skips repeats, so each type
		/// appears once, in first-seen order.
		/// </summary>
		private static List<TYPES> ExpandArrayToSingleTypes( List<TYPES> types )
		{
			List<TYPES> expanded = new List<TYPES>();

			foreach( TYPES type in types )
			{
				TYPES[] array = null;
				if( TYPES.NEIGHBORHOOD_TYPES == type )
				{
					array = PackageTypeInformation.AllTypes;
				}
				else if( TYPES.NEIGHBORHOOD_SERVER_MANAGER_TYPES == type )
				{
					array = PackageTypeInformation.ServerManagerTypes;
				}
				else
				{
					array = new [] {type};
				}

				foreach( TYPES t in array)
				{
					if( !expanded.Contains( t ) )
						expanded.Add( t );
				}
			}

			return expanded;
		}
		/// <summary>
		/// This is write-only and is read only in LoadPackages, so it must be set before
		/// GetPackages runs.
		/// </summary>
		public bool AllowDependentPackages
		{
			set{ _allowDependentPackages = value;}
		}

		#endregion
	}
}
