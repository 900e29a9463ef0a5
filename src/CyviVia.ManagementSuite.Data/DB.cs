/*
 * The suite's shared data access: the core database (db), fresh connections, the install folders
 * named in the registry, and one generic load/save of records whose fields carry [EColumn]. A
 * record's EColumn members are the columns of its TableName; its ID is the IDColumnName column.
 * A thread started after CopyConnectionString opens its own connection on first use of db.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Data
{
	public static class DB
	{
		private const string SetupKey = @"SOFTWARE\CyviVia\ManagementSuite\Setup";

		private static readonly Dictionary<Thread, string> _threadConnections = new Dictionary<Thread, string>();
		[ThreadStatic] private static CyviViaDatabase _threadDb;
		private static Hashtable _userData = new Hashtable();

		/// <summary>
		/// The core database: this thread's own connection when one was copied to it, else the
		/// process-wide one opened from the registry.
		/// </summary>
		public static CyviViaDatabase db
		{
			get
			{
				if (_threadDb == null)
				{
					string connectionString = null;
					lock (_threadConnections)
					{
						if (_threadConnections.TryGetValue(Thread.CurrentThread, out connectionString))
							_threadConnections.Remove(Thread.CurrentThread);
					}
					if (connectionString == null)
						return CyviViaDatabase.Get();
					_threadDb = CyviViaDatabase.NewOpen(connectionString);
				}
				return _threadDb;
			}
		}

		public static CyviViaDatabase GetFresh()
		{
			return CyviViaDatabase.NewOpen(db.ConnectionString, db.CoreName);
		}

		public static string ConnectionString
		{
			get { return db.ConnectionString; }
		}

		/// <summary>
		/// Hands the current connection string to a thread not yet started.
		/// </summary>
		public static void CopyConnectionString(Thread thread)
		{
			lock (_threadConnections)
				_threadConnections[thread] = db.ConnectionString;
		}

		public static Hashtable UserData
		{
			get { return _userData; }
		}

		/// <summary>
		/// The install folder (LdmainPath of the Setup key), ending with a separator.
		/// </summary>
		public static string LDMainPath
		{
			get
			{
				string path = null;
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SetupKey))
				{
					if (key != null)
						path = key.GetValue("LdmainPath") as string;
				}
				if (String.IsNullOrEmpty(path))
					path = AppDomain.CurrentDomain.BaseDirectory;
				if (!path.EndsWith(@"\") && !path.EndsWith("/"))
					path += Path.DirectorySeparatorChar;
				return path;
			}
		}

		public static string SetupPath
		{
			get { return LDMainPath; }
		}

		public static string LDLogonPath
		{
			get { return Path.Combine(LDMainPath, "ldlogon"); }
		}

		#region Generic load and save

		public static int Save(DBSaveable record)
		{
			List<string> columns = new List<string>();
			List<object> values = new List<object>();
			foreach (EColumnAttribute column in EColumnAttribute.GetColumns(record.GetType()))
			{
				if (column.ReadOnly || String.Compare(column.Name, record.IDColumnName, true) == 0)
					continue;
				columns.Add(column.Name);
				values.Add(ToDB(column.GetValue(record)));
			}
			if (record.ID > 0)
				db.ExecuteUpdateP(record.TableName, columns.ToArray(), values.ToArray(), record.ID, record.IDColumnName);
			else
				record.ID = db.ExecuteInsertP(record.TableName, columns.ToArray(), values.ToArray());
			return record.ID;
		}

		public static void Delete(DBSaveable record)
		{
			db.ExecuteNonQueryP(String.Format("DELETE FROM {0} WHERE {1} = ?", record.TableName, record.IDColumnName), record.ID);
		}

		public static List<DBSaveable> Load(string sql, DBLoadSaveLevel whatToLoad, Type type, params object[] args)
		{
			List<DBSaveable> list = new List<DBSaveable>();
			foreach (DataRow row in db.ExecuteDataTableP(sql, args).Rows)
			{
				DBSaveable record = (DBSaveable)Activator.CreateInstance(type, true);
				FillFromRow(record, row, whatToLoad);
				list.Add(record);
			}
			return list;
		}

		public static List<T> Load<T>(string sql, DBLoadSaveLevel whatToLoad, params object[] args) where T : DBSaveable
		{
			return ConvertResultsToType<T>(Load(sql, whatToLoad, typeof(T), args));
		}

		public static T LoadWithID<T>(DBLoadSaveLevel whatToLoad, int id) where T : DBSaveable
		{
			T sample = (T)Activator.CreateInstance(typeof(T), true);
			return LoadWithColumnValue<T>(whatToLoad, sample.IDColumnName, id);
		}

		public static T LoadWithColumnValue<T>(DBLoadSaveLevel whatToLoad, string columnName, object value) where T : DBSaveable
		{
			T sample = (T)Activator.CreateInstance(typeof(T), true);
			List<T> list = Load<T>(String.Format("SELECT * FROM {0} WHERE {1} = ?", sample.TableName, columnName), whatToLoad, value);
			return list.Count > 0 ? list[0] : default(T);
		}

		public static List<T> ConvertResultsToType<T>(IEnumerable results)
		{
			List<T> list = new List<T>();
			foreach (object result in results)
				list.Add((T)result);
			return list;
		}

		/// <summary>
		/// Sets every EColumn member whose column the row holds, the ID from IDColumnName, and then
		/// calls the record's OnLoadFromDB.
		/// </summary>
		public static void FillFromRow(object record, DataRow row, DBLoadSaveLevel whatToLoad)
		{
			foreach (EColumnAttribute column in EColumnAttribute.GetColumns(record.GetType()))
			{
				if (row.Table.Columns.Contains(column.RowColumn))
					column.SetValue(record, row[column.RowColumn]);
			}
			DBSaveable saveable = record as DBSaveable;
			if (saveable != null)
			{
				if (row.Table.Columns.Contains(saveable.IDColumnName) && row[saveable.IDColumnName] != DBNull.Value)
					saveable.ID = Convert.ToInt32(row[saveable.IDColumnName]);
				saveable.OnLoadFromDB(new RowHelper(row), whatToLoad);
			}
		}

		private static object ToDB(object value)
		{
			if (value == null || (value is DateTime && (DateTime)value == DateTime.MinValue))
				return DBNull.Value;
			return value;
		}

		#endregion
	}
}
