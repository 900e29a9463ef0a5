/*
 * Loads package summary rows into a DataTable for a fixed set of package types. LoadDataTable
 * fetches a query text from SqlLibrary, fills the type set and an optional user list into it,
 * appends the dependency filter when AllowDependentPackages is false and always appends the name
 * ordering. The public loaders only choose the query and the inline list.
 */
#region

using System;
using System.Data;
using CyviVia.ManagementSuite.Data;

#endregion

namespace CyviVia.SWD.Package.Data
{
	public class PackageSummaryTable
	{
		public static PackageSummaryTable GetInstance (string connectionString, string typeSet)
		{
			return new PackageSummaryTable (connectionString, typeSet);
		}

		/// <summary>
		/// The connection string is stored, but queries run through DB.db.
		/// </summary>
		protected PackageSummaryTable (string connectionStrng, string typeSet)
		{
			_connectionString = connectionStrng;
			_typeSet = typeSet;
		}

		private string _connectionString = "";
		private string _typeSet = "";
		/// <summary>
		/// True by default, so no dependency filter is added until it is set false; DependencyType
		/// then supplies the relationship type.
		/// </summary>
		private bool _allowDependentPackages = true;
		private int _dependencyType;

		public bool AllowDependentPackages
		{
			set { _allowDependentPackages = value; }
		}

		public int DependencyType
		{
			set { _dependencyType = value; }
		}

		private DataTable LoadDataTable (Sql sqlIndex, string inlineSqlStatement, params object[] parameters)
		{
			string sql = "";
			// Get the standard query
			string standardQuery = SqlLibrary.Get (DB.db, sqlIndex);

			// Replace the type set
			if (!string.IsNullOrEmpty (inlineSqlStatement))
				sql = string.Format (standardQuery, _typeSet, inlineSqlStatement);
			else
				sql = string.Format (standardQuery, _typeSet);

			// Check for filter
			if (!_allowDependentPackages)
				sql += string.Format (SqlLibrary.Get (DB.db, Sql.FilterDependentClause), _dependencyType);

			// Always order by name
			sql += SqlLibrary.Get (DB.db, Sql.PackageSummariesOrder);
			// Any extra parameters, such as a group id, bind positionally to the "?" marks.
			return DB.db.ExecuteDataTableP (sql, parameters);
		}

		public DataTable LoadUserPackages (int[] users, int customGroupIdn)
		{
			string standardQuery = "";

			// Builds the user list as text: users {3, 7} give "3,7," and TrimEnd then removes the
			// trailing comma to leave "3,7".
			foreach (int userIdn in users)
			{
				standardQuery += userIdn + ",";
			}

			// A group id of 0 selects the query without a group restriction.
			if (customGroupIdn == 0)
			{
				return
					LoadDataTable (Sql.LoadUserPackageSummaries, standardQuery.TrimEnd (new char[] { ',' }));
			}
			else
			{
				return
					LoadDataTable (Sql.LoadUserPackageSummariesForGroup, standardQuery.TrimEnd (new char[] { ',' }),
								   customGroupIdn);
			}
		}

		public DataTable LoadAllPublishedPackages ()
		{
			return LoadDataTable (Sql.LoadAllPublishedPackageSummaries, null);
		}

		public DataTable LoadNonPublishedPackages ()
		{
			return LoadDataTable (Sql.LoadAllNonPublishedPackageSummaries, null);
		}

		public DataTable LoadPackages ()
		{
			return LoadDataTable (Sql.LoadAllPackageSummaries, null);
		}
	}
}
