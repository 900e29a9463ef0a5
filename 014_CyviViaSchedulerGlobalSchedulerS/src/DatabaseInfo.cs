/*
 * Gathers what the formatters need to address a linked server: the rollup database, the link name,
 * and a database name and owner. The last two are the catalog and schema reported by the linked
 * server's OLE DB schema for its COMPUTER table. Each property throws ArgumentNullException when
 * read while still null, so missing data surfaces at first use rather than at construction.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Data;
using System.Data.OleDb;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Diagnostics;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;


namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for DBInfo.
	/// </summary>
	public class DatabaseInfo
	{
		#region VARIABLES

		private string _databaseName = null;
		private string _databaseOwner = null;
		private string linkName = null;
		private CyviViaDatabase rollupDatabase = null;

		#endregion

		#region CONSTRUCTORS

		public DatabaseInfo(CyviViaDatabase rollupDatabase, DataRow linkInfoRow)
		{
			try
			{
				this.RollupDatabase = rollupDatabase;
				this.LinkName = linkInfoRow["LINKNAME"].ToString();

				// CONNECTINFO is an OLE DB connection string for the linked server itself. The
				// using block closes the connection once the names are read.
				using(OleDbConnection conn = new OleDbConnection(linkInfoRow["CONNECTINFO"].ToString()))
				{
					conn.Open();
					// Restrictions follow the OLE DB Tables rowset order of catalog, schema, table
					// name and type, so this matches tables named COMPUTER of type TABLE.
					DataTable tableTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[]{null, null, "COMPUTER", "TABLE"});

					foreach(DataRow tableRow in tableTable.Rows)
					{
 						this.DatabaseName = tableRow["TABLE_CATALOG"].ToString();
						this.DatabaseOwner = tableRow["TABLE_SCHEMA"].ToString();
						// Only the first match is used. With no match, DatabaseName and
						// DatabaseOwner stay null and throw when a SQL Server formatter reads
						// them.
						break;
					}
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("DatabaseInfo.FillDatabaseInfo - {0}", ex.Message));
				// Failures are logged and rethrown, so no half-filled DatabaseInfo is returned.
				throw ex;
			}
		}

		#endregion

		#region PROPERTIES
		#region INTERNAL PROPERTIES

		internal string DatabaseName
		{
			get
			{
				if(_databaseName == null)
					throw new ArgumentNullException("DatabaseName");
				return _databaseName;
			}
			set
			{
				_databaseName = value;
			}
		}

		internal string DatabaseOwner
		{
			get
			{
				if(_databaseOwner == null)
					throw new ArgumentNullException("DatabaseOwner");
				return _databaseOwner;
			}
			set
			{
				_databaseOwner = value;
			}
		}

		internal string LinkName
		{
			get
			{
				if(linkName == null)
					throw new ArgumentNullException("LinkName");
				return linkName;
			}
			set
			{
				linkName = value;
			}
		}

		internal CyviViaDatabase RollupDatabase
		{
			get
			{
				if(rollupDatabase == null)
					throw new ArgumentNullException("RollupDatabase");
				return rollupDatabase;
			}
			set
			{
				rollupDatabase = value;
			}
		}

		#endregion
		#endregion
	}
}
