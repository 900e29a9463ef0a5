/*
 * Binds a connection string to OleDbHelper and Schema. It tests connections statically, runs
 * single queries on a fresh OleDbConnection per call, and drops or creates the schema from an XML
 * file. The IsRollup, IsAssetXML and IsPatchXML flags are only stored; nothing in this class reads
 * them.
 */
using System;
using CyviVia.ManagementSuite.Diagnostics;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Windows.Forms;

namespace CyviVia.DataServices.Schema {
	public class Database {

		private string _connectionString = "";
		private bool _isRollup  = false;
		private bool _isAsset = false;
		private bool _isPatch = false;

		private string ConnectionString {
			get { return this._connectionString; }
			set { this._connectionString = value; }
		}

		public bool IsRollup {
			get { return this._isRollup; }
			set { this._isRollup = value; }
		}
		public bool IsAssetXML {
			get { return this._isAsset; }
			set { this._isAsset = value; }
		}
		public bool IsPatchXML {
			get { return this._isPatch; }
			set { this._isPatch = value; }
		}


		private ILog _log;
		private ILog Log {
			get {
				if(this._log == null) {
					// Fetched on first use and then reused.
					this._log = LogForNet.GetLogger("DataServices");
				}
				return this._log;
			}
		}

		public Database(string connectionString) {
			this.ConnectionString = connectionString;
		}

		public static bool TestConnection(string connectionString) {
			bool retVal = false;
			OleDbHelper oleDbHelper = new OleDbHelper();
			retVal = oleDbHelper.TestConnection(connectionString);
			oleDbHelper.Dispose();
			return retVal;

		}

		public IDataReader ExecuteReader(string sql) {
			// Every call opens its own connection inside a using block, so no connection is shared
			// between calls.
			using (OleDbConnection oleDbConnection = new OleDbConnection(this.ConnectionString)) {
				OleDbHelper oleDbHelper = new OleDbHelper();
				oleDbHelper.Initialize(oleDbConnection);
				return oleDbHelper.ExecuteDataTable(sql, null).CreateDataReader();
			}
		}

		public void ExecuteNonQuery(string sql, ArrayList parameters) {
			using (OleDbConnection oleDbConnection = new OleDbConnection(this.ConnectionString)) {
				OleDbHelper oleDbHelper = new OleDbHelper();
				oleDbHelper.Initialize(oleDbConnection);
				oleDbHelper.ExecuteNonQuery(sql, parameters);
			}
		}

		public DataTable ExecuteDataTable(string sql) {

			using (OleDbConnection oleDbConnection = new OleDbConnection(this.ConnectionString)) {
				OleDbHelper oleDbHelper = new OleDbHelper();
				oleDbHelper.Initialize(oleDbConnection);
				return oleDbHelper.ExecuteDataTable(sql, null);
			}
		}

		/// <summary>
		/// Forwards to DropTables unchanged.
		/// </summary>
		public void DropTablesInXML(string file) {
			DropTables(file);
		}
		public void DropTables(string xmlFile) {
			this.Log.Info("Drop Tables...");
			ISchema schema = new Schema();
			// A new Schema is made and disposed for each call. Note the argument order:
			// DropDatabase takes the connection string first, while CreateDatabase takes the file
			// first.
			schema.DropDatabase(this.ConnectionString, xmlFile);
			((IDisposable)schema).Dispose();
		}

		public void CreateSchema(string file) {
			this.Log.Info("Create Schema...");
			ISchema schema = new Schema();
			schema.CreateDatabase(file, this.ConnectionString);
			((IDisposable)schema).Dispose();
		}
	}
}
