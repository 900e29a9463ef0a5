/*
 * One saved inventory query (a Query row): DoQuery runs its filter as the given console user and
 * keeps the rows of the asked-for columns in Items; ResolvePrerequisites stores the devices a
 * package's prerequisite query matches (PACKAGE_PRE_REQS) in place of the earlier ones.
 * GetQueryOwnerInfo reads a query's name and owner. A query may also be made of a filter and the
 * attributes to show (QueryType.Computer: devices), as 027 asks for the computers of a console user.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Queries
{
	public enum QueryType
	{
		Computer = 0
	}

	public class Query
	{
		private readonly string _connectionString;
		private readonly int _queryId;
		private readonly string _filter;
		private readonly ArrayList _displayFields;
		private readonly IDALLib.IDALRecordsetClass _idal;
		private DataSet _items;

		public Query(string connectionString, int queryId)
		{
			_connectionString = connectionString;
			_queryId = queryId;
		}

		private ArrayList _aliasColumns;

		/// <summary>
		/// The display names of the columns of the last DoQuery(int), in order (empty: none).
		/// </summary>
		public ArrayList AliasColumns
		{
			get { return _aliasColumns; }
		}

		/// <summary>
		/// Runs the query with its display fields (an unsaved query) or its own saved columns
		/// (QueryFields, whose display names become AliasColumns) for the console user.
		/// </summary>
		public void DoQuery(int consoleUserIdn)
		{
			if (_displayFields != null)
			{
				DoQuery(consoleUserIdn, (string[])_displayFields.ToArray(typeof(string)));
				return;
			}
			ArrayList columns = new ArrayList();
			_aliasColumns = new ArrayList();
			using (CyviViaDatabase database = new DatabaseProvider(_connectionString).Database)
				foreach (DataRow field in database.ExecuteDataTableP("SELECT BNFFields, DispName FROM QueryFields WHERE Query_Idn = ? ORDER BY QueryFields_Idn", _queryId).Rows)
				{
					columns.Add(Convert.ToString(field[0]).Trim());
					_aliasColumns.Add(field.IsNull(1) ? "" : Convert.ToString(field[1]).Trim());
				}
			DoQuery(consoleUserIdn, (string[])columns.ToArray(typeof(string)));
		}

		/// <summary>
		/// The names and ids of the inventory queries (QueryType 0) a console user owns.
		/// </summary>
		public static QueryInfo[] GetNamesAndIdsOfUserQueries(string connectionString, int consoleUserIdn)
		{
			ArrayList list = new ArrayList();
			using (CyviViaDatabase database = new DatabaseProvider(connectionString).Database)
				foreach (DataRow row in database.ExecuteDataTableP("SELECT Query_Idn, Name FROM Query WHERE ConsoleUser_Idn = ? AND QueryType = ? ORDER BY Name", consoleUserIdn, (int)QueryType.Computer).Rows)
					list.Add(new QueryInfo(Convert.ToString(row["Name"]), Convert.ToInt32(row["Query_Idn"])));
			return (QueryInfo[])list.ToArray(typeof(QueryInfo));
		}

		/// <summary>
		/// A saved query of the open database, its filter read at once.
		/// </summary>
		public Query(CyviViaDatabase database, int queryId) : this(database.ConnectionString, queryId)
		{
			_idal = database.IDal;
			DataRow row = database.ExecuteRowP("SELECT Filter FROM Query WHERE Query_Idn = ?", queryId);
			_filter = row == null ? "" : Convert.ToString(row["Filter"]).Trim();
		}

		/// <summary>
		/// An unsaved query: the devices the filter (empty: all) finds, with the display fields as columns.
		/// </summary>
		public Query(string connectionString, string filter, int consoleUserIdn, ArrayList sortFields, ArrayList displayFields,
			ArrayList displayNames, string name, string description, bool distinct, QueryType queryType)
		{
			_connectionString = connectionString;
			_filter = filter ?? "";
			_displayFields = displayFields ?? new ArrayList();
		}

		/// <summary>
		/// The query's filter (null for a saved query not yet read).
		/// </summary>
		public string Bnf
		{
			get { return _filter; }
		}

		/// <summary>
		/// The inventory data layer that turns the filter into SQL.
		/// </summary>
		public IDALLib.IDALRecordsetClass Idal
		{
			get { return _idal ?? new IDALLib.IDALRecordsetClass(); }
		}

		/// <summary>
		/// The rows of the last DoQuery (one table); null before it.
		/// </summary>
		public DataSet Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Runs the query's filter for the console user (0 or less: no user's scope) and keeps the
		/// given columns (inventory names such as "Computer.ID") of the matching devices.
		/// </summary>
		public void DoQuery(int consoleUserIdn, string[] columns)
		{
			using (CyviViaDatabase database = new DatabaseProvider(_connectionString).Database)
			{
				string filter = _filter;
				if (filter == null)
				{
					DataRow row = database.ExecuteRowP("SELECT Filter FROM Query WHERE Query_Idn = ?", _queryId);
					filter = row == null ? "" : Convert.ToString(row["Filter"]).Trim();
				}
				object sorts = new string[0];
				object types = new string[0];
				object fields = columns;
				if (consoleUserIdn > 0)
					database.IDal.UserID = consoleUserIdn;
				string sql = database.IDal.GetSQL(database.ConnectionString, filter, ref sorts, ref types, ref fields, 0);
				DataSet items = new DataSet();
				items.Tables.Add(database.ExecuteDataTable(sql));
				_items = items;
			}
		}

		/// <summary>
		/// Stores the devices the query matches as the resolved devices of this prerequisite query.
		/// </summary>
		public void ResolvePrerequisites()
		{
			DoQuery(0, new string[] { "Computer.ID" });
			using (CyviViaDatabase database = new DatabaseProvider(_connectionString).Database)
			{
				database.ExecuteNonQueryP("DELETE FROM PACKAGE_PRE_REQS WHERE PRE_REQ_QUERY_IDN = ?", _queryId);
				foreach (DataRow device in _items.Tables[0].Rows)
					database.ExecuteNonQueryP("INSERT INTO PACKAGE_PRE_REQS (PRE_REQ_QUERY_IDN, Computer_Idn) VALUES (?, ?)", _queryId, Convert.ToInt32(device["Computer_Idn"]));
			}
		}

		/// <summary>
		/// The public queries (owned by console user 1), by name.
		/// </summary>
		public static QueryInfo[] GetSortedNamesAndIdsOfPublicUserQueries(string connectionString)
		{
			using (CyviViaDatabase database = new DatabaseProvider(connectionString).Database)
			{
				DataTable table = database.ExecuteDataTableP("SELECT Query_Idn, Name FROM Query WHERE ConsoleUser_Idn = ? ORDER BY Name", 1);
				QueryInfo[] queries = new QueryInfo[table.Rows.Count];
				for (int i = 0; i < queries.Length; i++)
					queries[i] = new QueryInfo(Convert.ToString(table.Rows[i]["Name"]), Convert.ToInt32(table.Rows[i]["Query_Idn"]));
				return queries;
			}
		}

		/// <summary>
		/// One query's id and name, whoever owns it; null for an unknown query.
		/// </summary>
		public static QueryInfo GetQueryInfo(string connectionString, int queryId)
		{
			using (CyviViaDatabase database = new DatabaseProvider(connectionString).Database)
			{
				DataRow row = database.ExecuteRowP("SELECT Query_Idn, Name FROM Query WHERE Query_Idn = ?", queryId);
				return row == null ? null : new QueryInfo(Convert.ToString(row["Name"]), queryId);
			}
		}

		/// <summary>
		/// The query's name and owner; null for an unknown query.
		/// </summary>
		public static QueryOwner GetQueryOwnerInfo(int queryId)
		{
			DataRow row = DB.db.ExecuteRowP("SELECT Name, ConsoleUser_Idn FROM Query WHERE Query_Idn = ?", queryId);
			if (row == null)
				return null;
			return new QueryOwner(Convert.ToString(row["Name"]), row["ConsoleUser_Idn"] == DBNull.Value ? 0 : Convert.ToInt32(row["ConsoleUser_Idn"]));
		}
	}

	/// <summary>
	/// A saved query's name and the console user who owns it (1: public).
	/// </summary>
	public class QueryOwner
	{
		private readonly string _name;
		private readonly int _owner;

		public QueryOwner(string name, int owner)
		{
			_name = name;
			_owner = owner;
		}

		public string Name
		{
			get { return _name; }
		}

		public int Owner
		{
			get { return _owner; }
		}
	}

	/// <summary>
	/// A saved query's name and id.
	/// </summary>
	public class QueryInfo
	{
		public readonly string Name;
		public readonly int Id;

		public QueryInfo(string name, int id)
		{
			Name = name;
			Id = id;
		}

		/// <summary>Shown by its name in a list of choices.</summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
