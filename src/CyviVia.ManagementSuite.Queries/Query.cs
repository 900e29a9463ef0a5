/*
 * One saved inventory query (a Query row): DoQuery runs its filter as the given console user and
 * keeps the rows of the asked-for columns in Items; ResolvePrerequisites stores the devices a
 * package's prerequisite query matches (PACKAGE_PRE_REQS) in place of the earlier ones.
 * GetQueryOwnerInfo reads a query's name and owner.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Queries
{
	public class Query
	{
		private readonly string _connectionString;
		private readonly int _queryId;
		private DataSet _items;

		public Query(string connectionString, int queryId)
		{
			_connectionString = connectionString;
			_queryId = queryId;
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
				DataRow row = database.ExecuteRowP("SELECT Filter FROM Query WHERE Query_Idn = ?", _queryId);
				string filter = row == null ? "" : Convert.ToString(row["Filter"]).Trim();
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
					queries[i] = new QueryInfo(Convert.ToInt32(table.Rows[i]["Query_Idn"]), Convert.ToString(table.Rows[i]["Name"]));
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
				return row == null ? null : new QueryInfo(queryId, Convert.ToString(row["Name"]));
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
	/// A saved query as a choice in a list: its id, shown by its name.
	/// </summary>
	public class QueryInfo
	{
		private readonly int _id;
		private readonly string _name;

		public QueryInfo(int id, string name)
		{
			_id = id;
			_name = name;
		}

		public int Id
		{
			get { return _id; }
		}

		public string Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
