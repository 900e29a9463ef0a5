/*
 * Wraps the console database object obtained from DBProvider and forwards each query, insert,
 * update, delete, bulk insert and transaction call to it unchanged. It also adds a product licence
 * check. Each instance holds one underlying database object from construction until Dispose
 * releases it.
 */
using System;
using System.Data;
using LaunchPad.Business.Dependencies;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Database;

namespace LaunchPad.Dependencies
{
    public class Database : LaunchPad.Business.Dependencies.IDatabase, IDisposable
    {
		/// <summary>
		/// The single wrapped database object; it is set in the constructor, released in Dispose,
		/// and every data member forwards to it.
		/// </summary>
		private readonly CyviVia.DataServices.IDatabase _db;

		public Database()
		{
			// Obtained once per Database instance and kept for the instance's whole lifetime.
			_db = DBProvider.GetDatabaseInstance();
		}

		#region Implementation of IDisposable

		/// <summary>
		/// The field is typed as the data-services interface, so it is cast to IDisposable here. If
		/// the object did not implement IDisposable, this cast would throw InvalidCastException.
		/// </summary>
		public void Dispose()
		{
			((IDisposable)_db).Dispose();
		}

		#endregion

		#region Implementation of IDatabase (LD db wrapper)

		public Boolean IsOracle
        {
            get { return _db.IsOracle; }
        }
        public String CoreName 
        {
            get { return _db.CoreName;}
        }
		/// <summary>
		/// The params array is passed through as given; how its values bind to the SQL is decided
		/// by the wrapped database.
		/// </summary>
		public DataTable ExecuteDataTable(String sql, params object[] parameters)
		{
			return _db.ExecuteDataTable(sql, parameters);
		}
		public void ExecuteDelete(String tableName, int identity)
		{
			_db.ExecuteDelete(tableName, identity );
		}
		public void ExecuteDelete(String tableName, int[] identities)
		{
			_db.ExecuteDelete(tableName, identities);
		}
		public int ExecuteInsert(String tableName, String[] columnNames, object[] columnValues)
		{
			return _db.ExecuteInsert(tableName, columnNames, columnValues);
		}
		public int ExecuteNonQuery(String sql, params object[] parameters)
		{
			return _db.ExecuteNonQuery(sql, parameters);
		}	
		public int ExecuteNonQuery(CommandType commandType, String sql, params object[] parameters)
		{
			return _db.ExecuteNonQuery(commandType, sql, parameters);
		}
		public DataRow ExecuteRow(String sql, params object[] parameters)
		{
			return _db.ExecuteRow(sql, parameters);
		}
		public object ExecuteScalar(String sql, params object[] parameters)
		{
			return _db.ExecuteScalar(sql, parameters);
		}
		public void ExecuteUpdate(String table, String column, object val, int identity)
		{
			_db.ExecuteUpdate(table, column, val, identity);
		}
		public void ExecuteUpdate(String table, String[] columns, object[] values, int identity)
		{
			_db.ExecuteUpdate(table, columns, values, identity);
		}
		public void ExecuteUpdate(String tableName, String[] columnNames, Object[] columnValues, int identity, string identityColumn)
		{
			_db.ExecuteUpdate(tableName, columnNames, columnValues, identity, identityColumn);
		}
		public void ExecuteBulkInsert(DataTable dt, String insertSQL)
		{
			_db.ExecuteBulkInsert(dt, insertSQL);
		}


		/// <summary>
		/// Begin, Commit and Rollback are forwarded without any checks, so pairing them correctly
		/// is left to the caller and the wrapped object.
		/// </summary>
		public void BeginTransaction()
		{
			_db.BeginTransaction();
		}
		public void CommitTransaction()
		{
			_db.CommitTransaction();
		}
		public void RollbackTransaction()
		{
			_db.RollbackTransaction();
		}

		#endregion

		/// <summary>
		/// Builds a LicenseManager for the given core name and looks up the "Mobile Manager"
		/// licence at the manager's current product version. It then returns that licence's
		/// IsAuthorized flag. It does not use _db, so the caller must supply the core name, for
		/// example from CoreName.
		/// </summary>
		public bool IsLicenseAuthorized(string coreName)
		{
			LicenseManager licenseManager = new LicenseManager(coreName);
			License license = licenseManager.GetLicense("Mobile Manager", licenseManager.CurrentProductVersion);
			return license.IsAuthorized;
		}

	}
}
