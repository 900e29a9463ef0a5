/*
 * Keeps sets of multicast distribution options in the MulticastOptions table, one row per set.
 * Callers exchange each set as a HybridDictionary keyed by column name. The _columns array fixes
 * which columns are read and written, and in which order, and each call opens its own database
 * from the provider.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class MulticastTable
	{
		/// <summary>
		/// Insert and update take values from the dictionary in this array's order. Any name added
		/// here must also exist as a column of the table.
		/// </summary>
		private string[] _columns = new string[] {
													 "DomainDiscovery",
													 "MaxThreads",
													 "FailedMachineLimit",
													 "DaysInCache",
													 "RepDaysInCache",
													 "WANMinSleep",
													 "WANMaxSleep",
													 "LocalMinSleep",
													 "LocalMaxSleep",
													 "MCRepWOL",
													 "WOLSleep"};

		DatabaseProvider _provider;
		public string ConnectionString
		{
			get
			{
				if (_provider == null)
				{
					throw new ConnectionStringNotProvidedException();
				}
				return _provider.ConnectionString;
			}
		}

		public MulticastTable (string connectionString)
		{
			_provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);
		}

		public HybridDictionary Load(int multicastIdn)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				string sql = string.Format(SqlLibrary.Get(ldDatabase, Sql.MulticastById));
				// The row from ExecuteRowP goes to the DataRow overload, which maps
				// MulticastOptions_Idn plus these columns.
				HybridDictionary outValues = Load(ldDatabase.ExecuteRowP(sql, multicastIdn));
				return outValues;
			}
		}

		public HybridDictionary Load(DataRow row)
		{
			using (_provider.Database)
			{
				return DatabaseProvider.HybridDictionaryFromDataRow(
					"MulticastOptions_Idn", _columns, row);
			}
		}

		public bool Delete(int multicastIdn)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				try
				{
					ldDatabase.ExecuteDelete("MulticastOptions", multicastIdn);
					return true;
				}
				catch(Exception e)
				{
					// Any exception is logged and reported as false instead of being thrown.
					RollingLog.Log("Exception: {0}\n", e.ToString());
					return false;
				}
			}
		}

		public void Modify(int multicastIdn, HybridDictionary methodData)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				// Writes every column in _columns, including those absent from methodData, with
				// whatever ObjectsFromHybridDictionary yields for them.
				ldDatabase.ExecuteUpdate(
					"MulticastOptions",
					_columns,
					DatabaseProvider.ObjectsFromHybridDictionary(_columns, methodData),
					multicastIdn);
			}
		}

		public int Add(HybridDictionary methodData)
		{
			using (CyviViaDatabase ldDatabase = _provider.Database)
			{
				return ldDatabase.ExecuteInsert(
					"MulticastOptions",
					_columns,
					DatabaseProvider.ObjectsFromHybridDictionary(_columns, methodData));
			}
		}
	}
}
