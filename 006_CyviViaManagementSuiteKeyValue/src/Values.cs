/*
 * Stores and reads typed values addressed by an application name and a key name in a KEYVALUE
 * table, opening a fresh OleDb connection through DBProvider for every operation. Direct reads and
 * all writes go straight to the database. The GetValueFromCache overloads first call
 * CheckTimestamp, which merges rows changed since the last load into one static HybridDictionary
 * shared by the whole process. That dictionary also keeps the last load time under the
 * KEYVALUE_TIMESTAMP entry, so LoadCache must end by storing the server time for later checks to have
 * something to compare against. String-array values are a header row in KEYVALUE plus child rows
 * in KEYVALUESTRINGARRAY linked by KEYVALUE_IDN, and every insert or update restamps the header so
 * cached readers notice the change.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Specialized;
using CyviVia.DataServices;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.KeyValue
{
	/// <summary>
	/// Provides access to the KeyValue database.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), 
		ComVisible(true),
		Guid("C9075285-6273-4199-A01D-D200048AEB72")]	
	public class Values {

		/// <summary>
		/// Static, so a value set by any caller applies to every later database call in the
		/// process; it is handed to DBProvider.GetDatabaseInstance with each new connection.
		/// </summary>
		private	static string _coreName = "";

        /// <summary>
        /// Set from COM clients through KeyValue.CoreName, which only writes it.
        /// </summary>
        public static string CoreName
        {
            get { return _coreName; }
            set { _coreName = value; }
        }

		/// <summary>
		/// Values are an int, a string, the raw BYTEVALUE object or an ArrayList, depending on the
		/// row's KEYTYPE, plus one DateTime under the KEYVALUE_TIMESTAMP entry.
		/// </summary>
		private static HybridDictionary _cache;

		private static HybridDictionary Cache
		{
			//Creates a cache instance.  Since CoreServer uses a different cache of the same name, it has to
			//be initalized here.
			get{
				// Created on first use so LoadCache and every reader share the same
				// instance.
				if(_cache == null)
					_cache = new HybridDictionary();
				return _cache;
			}
			set{_cache = value;}
		}

		/// <summary>
		/// These numbers are what the KEYTYPE column holds; LoadCache reads any number not listed
		/// here as a string.
		/// </summary>
		public enum VALUETYPES
		{
			STRING			= 1,
			INT				= 2,
			BYTEARRAY		= 3,
			STRINGARRAY		= 4
		}


		#region Cache Functions

		/// <summary>
		/// Loads the cache from the database.
		/// </summary>
		/// <param name="connectionString"></param>
		private static void LoadCache(string connectionString)
		{
			// Fetches only rows whose TIMESTAMP is later than the cached timestamp, so after the
			// first call each refresh merges the changed entries into the existing cache rather
			// than rebuilding it.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString),CoreName))
			{
				object val;

				// The formatted timestamp is spliced into the query through string.Format; the
				// Oracle and SQL Server templates differ only in how they write a date literal.
				DataRow tsRow = db.ExecuteRow(IsOracle(connectionString)?Sql.loadTimeStampOracle:Sql.loadTimeStampSql);
				DataTable dt = db.ExecuteDataTable(string.Format(IsOracle(connectionString)?Sql.loadCacheOracle:Sql.loadCacheSql,GetTimeStamp()));

				foreach(DataRow row in dt.Rows)
				{
					string pak = row["APPLICATIONNAME"].ToString();
					string key = row["KEYNAME"].ToString();

					// Upper-cases both names, matching the UPPER() comparisons in the SQL, so
					// cache lookups ignore case just as the database queries do.
					string arrayKey = GetArrayKey(pak, key);
					
					switch((VALUETYPES)Convert.ToInt32(row["KEYTYPE"]))
					{
						case VALUETYPES.INT:
							val = Convert.ToInt32(row["INTVALUE"]);
							break;
						case VALUETYPES.BYTEARRAY:
							val = row["BYTEVALUE"];
							break;
						// The selected row holds no list items, so each string-array key triggers
						// its own GetValue query against KEYVALUESTRINGARRAY, on a second
						// connection opened while this one is still in use.
						case VALUETYPES.STRINGARRAY:
							ArrayList list = new ArrayList();
							//Since Arrays are optimized for the retrieval, not storage.  Pull it from the DB.
							GetValue(connectionString, pak, key, out list);
							val = list;
							break;
						case VALUETYPES.STRING:
						default:
							val = row["STRINGVALUE"].ToString();
							break; 
					}

					// Overwrites existing keys in place because HybridDictionary.Add throws on a
					// duplicate key, and refreshed rows are always keys that are already cached.
					if(Cache.Contains(arrayKey))
						Cache[arrayKey] = val;
					else
						Cache.Add(arrayKey, val);
				}

				// Stamps the cache with the database clock read before the rows were queried, so the
				// next check compares server time with server time.
				Cache[GetArrayKey("KEYVALUE","TIMESTAMP")] = Convert.ToDateTime(tsRow["TIMESTAMP"]);
			}

		}
		

		/// <summary>
		/// Retrieves a string representation of the cachce's time stamp
		/// </summary>
		/// <returns></returns>
		private static string GetTimeStamp()
		{
			// Produces text in the yyyy-MM-dd HH:mm:ss form that both SQL templates parse.
			// Fractions of a second are dropped: a cached 10:15:30.750 becomes 10:15:30, so a row
			// stamped at 10:15:30.400 still counts as newer and is loaded again.
			string tstamp = "";
			if(Cache.Contains(GetArrayKey("KEYVALUE","TIMESTAMP")))
			{
				DateTime d = (DateTime)Cache[GetArrayKey("KEYVALUE","TIMESTAMP")];
				tstamp = d.ToString("yyyy-MM-dd HH:mm:ss");

			}
			else
			{
				// When nothing is cached yet, this fixed early date makes the query match every
				// row, which forces a full load.
				DateTime d = new DateTime(1980,1,1,1,1,1);
				tstamp = d.ToString("yyyy-MM-dd HH:mm:ss");
			}
			return tstamp;
		}

		private static bool IsOracle(string connectionString)
		{
			// Does a case-insensitive substring test on the whole connection string. Any string
			// containing "oracle" in any case, for example in its provider name, selects the
			// Oracle SQL; every other string gets the SQL Server variants.
			return !(-1 == connectionString.ToUpper().IndexOf("ORACLE"));
		}

		#endregion

		
		/// <summary>
		/// Refreshes the cache if the time stamp is out of sync.
		/// </summary>
		/// <param name="connectionString"></param>
		private static void CheckTimestamp(string connectionString)
		{
			//If a key that references the Timestamp is in the cache, check to see if the timestamp is out of sync.
			if(Cache.Contains(GetArrayKey("KEYVALUE","TIMESTAMP")))
			{
				// Counts the rows stamped after the cached time. Any nonzero count calls
				// LoadCache, which fetches just those rows.
				using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString),CoreName))
				{
					if(Convert.ToInt32(db.ExecuteScalar(string.Format(IsOracle(connectionString)?Sql.checkTimeStampOracle:Sql.checkTimeStampSql,GetTimeStamp()),0)) != 0)
						LoadCache(connectionString);
				}
			}
			else
			{
				//If it doesn't, then load the whole cache.
				LoadCache(connectionString);
			}
		}


		/// <summary>
		/// Creates a unique string suitable for storing and accessing items within the cache.
		/// </summary>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		private static string GetArrayKey(string application, string key)
		{
			// Joins the upper-cased names with an underscore: application "Agent" and key "Port"
			// give "AGENT_PORT".
			return application.ToUpper() + "_" + key.ToUpper();
		}

		#region Retrieval methods

		/// <summary>
		/// Retrieves a string value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValueFromCache(string connectionString, string application, string key, out string val)
		{
			// Refreshes before the lookup so a value changed in the database since the last load
			// is seen. A key still missing after the refresh raises KeyValueException.
			val = string.Empty;
			string arrayKey = GetArrayKey(application,key);
			CheckTimestamp(connectionString);
			// Whatever type is cached is turned into text with ToString, so an int entry of 42
			// reads as "42".
			if(Cache.Contains(arrayKey))
				val = Cache[arrayKey].ToString();
			else
				throw new KeyValueException();

		}


		/// <summary>
		/// Retrieves a string value from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValue(string connectionString, string application, string key, out string val)
		{
			// Reads the database directly and bypasses the cache entirely.
			val = string.Empty;

			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				DataRow row = db.ExecuteRow(Sql.getStringValue,application,key);
				// A missing row raises KeyValueException. A row stored as another type returns
				// whatever its STRINGVALUE column holds, converted with ToString.
				if(row != null)
					val = row["STRINGVALUE"].ToString();
				else
					throw new KeyValueException();
			}
		}


		/// <summary>
		/// Sets a string value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		internal static bool SetValue(string connectionString, string application, string key, string val)
		{

			// Checks for an existing row (case-insensitively) to choose between insert and update.
			// Both statements stamp the row with server time, and cached readers use that stamp to
			// trigger a refresh.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertStringValueOracle:Sql.insertStringValueSql;
				else
					sql = IsOracle(connectionString)?Sql.updateStringValueOracle:Sql.updateStringValueSql;

				// Parameters are positional and must follow the template's column order: type,
				// value, application, key.
				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.STRING).ToString(), val, application,key);

			}

			// Always returns true; failures show up only as exceptions from the database calls.
			return true;
		}


		/// <summary>
		/// Retrieves an integer value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValueFromCache(string connectionString, string application, string key, out int val)
		{
			// Converts the cached object with Convert.ToInt32, so a cached string "42" converts
			// and a non-numeric string throws FormatException.
			val = 0;
			string arrayKey = GetArrayKey(application, key);
			CheckTimestamp(connectionString);
			if(Cache.Contains(arrayKey))
				val = Convert.ToInt32(Cache[arrayKey]);
			else
				throw new KeyValueException();
		}


		/// <summary>
		/// Retrieves an integer value from the datatabase.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValue(string connectionString, string application, string key, out int val)
		{
			val = 0;

			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				// Direct read; a missing row raises KeyValueException.
				DataRow row = db.ExecuteRow(Sql.getIntValue,application,key);
				if(row != null)
					val = Convert.ToInt32(row["INTVALUE"]);
				else
					throw new KeyValueException();
			}
		}


		/// <summary>
		/// Sets an integer value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		internal static bool SetValue(string connectionString, string application, string key, int val)
		{

			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertIntValueOracle:Sql.insertIntValueSql;
				else
					sql = IsOracle(connectionString)?Sql.updateIntValueOracle:Sql.updateIntValueSql;

				// Same positional order as the string overload: type, value as text, application,
				// key.
				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.INT), val.ToString(), application, key);

			}

			return true;
		}
		

		/// <summary>
		/// Retrieves a Binary value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValueFromCache(string connectionString, string application, string key, out byte[] val)
		{
			// The cast throws InvalidCastException if the cached entry is another type, for
			// example a string value.
			val = new byte[0];
			string arrayKey = GetArrayKey(application, key);
			CheckTimestamp(connectionString);
			if(Cache.Contains(arrayKey))
				val = (byte[])Cache[arrayKey];
			else
				throw new KeyValueException();
		}


		/// <summary>
		/// Retrieves a Binary value from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValue(string connectionString, string application, string key, out byte[] val)
		{
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				// Direct read; the BYTEVALUE column is cast straight to byte[].
				DataRow row = db.ExecuteRow(Sql.getByteValue,application,key);
				if(row != null)
					val = (byte[])row["BYTEVALUE"];
				else
					throw new KeyValueException();
			}
		}


		/// <summary>
		/// Sets an binary value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		internal static bool SetValue(string connectionString, string application, string key, byte[] val)
		{

			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertByteArrayValueOracle:Sql.insertByteArrayValueSql;
				else
					sql = IsOracle(connectionString)?Sql.updateByteArrayValueOracle:Sql.updateByteArrayValueSql;

				// The byte array is passed as its own parameter in the second position, matching
				// the BYTEVALUE column in both templates.
				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.BYTEARRAY),val, application, key);

			}

			return true;
		}


		/// <summary>
		/// Retrieves a string array from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValueFromCache(string connectionString, string application, string key, out ArrayList val)
		{
			// Hands back the cached ArrayList itself, not a copy, so any change a caller makes to
			// it changes the shared cache.
			val = new ArrayList();
			string arrayKey = GetArrayKey(application, key);
			CheckTimestamp(connectionString);
			if(Cache.Contains(arrayKey))
				val = (ArrayList)Cache[arrayKey];
			else
				throw new KeyValueException();
		}


		/// <summary>
		/// Retrieves a string array from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <param name="val">The retrieved value.</param>
		internal static void GetValue(string connectionString, string application, string key, out ArrayList val)
		{
			// Unlike the other direct reads, a missing key does not throw here: it produces an
			// empty list.
			val = new ArrayList();
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				// Items come back in KEYVALUESTRINGARRAY_IDN order.
				DataTable dt = db.ExecuteDataTable(Sql.getStringArrayValue,application,key);
				if(0 < dt.Rows.Count)
					foreach(DataRow dr in dt.Rows)
						val.Add(dr["STRINGVALUE"].ToString());
			}
		}

   
		/// <summary>
		/// Sets a string array in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		internal static bool SetValue(string connectionString, string application, string key, string[] val)
		{
			//Determines whether the the key exists, replaces and existing array, or creates a new one.

			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				
				// id stays 0 for a new key and is then filled with the identity or sequence value
				// that the header insert has just generated.
				int id = 0;
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertStringArrayValueOracle:Sql.insertStringArrayValueSql;
				else
				{
					// For an existing key, the header's id locates the child rows to replace.
					id = Convert.ToInt32(existRow["KEYVALUE_IDN"]);
					sql = IsOracle(connectionString)?Sql.updateStringArrayValueOracle:Sql.updateStringArrayValueSql;
				}

				// The header carries only the type and timestamp; the strings themselves go into
				// child rows below.
				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.STRINGARRAY).ToString(), application, key);

				// Must run on the same connection right after the insert, because @@IDENTITY and
				// CURRVAL report values generated in the current session.
				if(id == 0)
					id = Convert.ToInt32(db.ExecuteScalar(IsOracle(connectionString)?Sql.selectCurvalOracle:Sql.selectIdentitySql));
								
				// Clears every old child so the stored list ends up matching val exactly; for a
				// new key this deletes nothing.
				db.ExecuteNonQuery(Sql.deleteStringArrayValues, id);	//Obliterate any ole values that may be left around.
				
				if(val != null)
				{
					foreach(string str in val)
					{
						// Null and whitespace-only entries are skipped, so { "a", " ", null, "b" }
						// stores two rows, a and b. Kept entries are stored untrimmed.
						if(str != null && str.Trim().Length > 0)
							db.ExecuteNonQuery(Sql.insertKeyValueStringArray, id, str);
					}
				}

			}

			return true;
		}

		/// <summary>
		/// Used to add new values to a keyvalue string array rather than replace it entirely.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		internal static bool AddStringArrayValues(string connectionString, string application, string key, string[] val)
		{
			// Creates or restamps the header in the same way as SetValue but deletes no children,
			// so new entries are appended after existing ones. Duplicates are not checked, so
			// adding "a" twice stores it twice.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				
				int id = 0;
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertStringArrayValueOracle:Sql.insertStringArrayValueSql;
				else
				{
					id = Convert.ToInt32(existRow["KEYVALUE_IDN"]);
					sql = IsOracle(connectionString)?Sql.updateStringArrayValueOracle:Sql.updateStringArrayValueSql;
				}

				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.STRINGARRAY), application, key);

				// The id is only read back when the key was new and the insert branch ran.
				if(id == 0)
					id = Convert.ToInt32(db.ExecuteScalar(IsOracle(connectionString)?Sql.selectCurvalOracle:Sql.selectIdentitySql));
				
				if(val != null)
				{
					foreach(string str in val)
					{
						if(str != null && str.Trim().Length > 0)
							db.ExecuteNonQuery(Sql.insertKeyValueStringArray, id, str);
					}
				}

			}

			return true;
		}

		
		/// <summary>
		/// Used to update a value in a keyvalue array.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <param name="oldval"></param>
		/// <param name="newval"></param>
		/// <returns></returns>
		internal static bool UpdateStringArrayValue(string connectionString, string application, string key, string oldval, string newval)
		{
			// Creates or restamps the header before anything else, so the timestamp moves, and
			// cached readers reload, even when no element matches.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				
				int id = 0;
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow == null)
					sql = IsOracle(connectionString)?Sql.insertStringArrayValueOracle:Sql.insertStringArrayValueSql;
				else
				{
					id = Convert.ToInt32(existRow["KEYVALUE_IDN"]);
					sql = IsOracle(connectionString)?Sql.updateStringArrayValueOracle:Sql.updateStringArrayValueSql;
				}

				db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.STRINGARRAY), application, key);
				
				if(id == 0)
					id = Convert.ToInt32(db.ExecuteScalar(IsOracle(connectionString)?Sql.selectCurvalOracle:Sql.selectIdentitySql));
				
				// Runs only when both values are non-blank. Every child row equal to oldval is
				// replaced; the statement uses no UPPER(), so matching follows the database's own
				// comparison rules.
				if(oldval != null && newval != null && oldval.Trim().Length > 0 && newval.Trim().Length > 0)
					db.ExecuteNonQuery(Sql.updateKeyVauleStringArray, newval, id, oldval);	//update existing values with newval

			}

			return true;
		}


		/// <summary>
		/// Used to remove items from a keyvalue array.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		internal static bool DeleteStringArrayValues(string connectionString, string application, string key, string[] val)
		{
			// A missing key leaves the database untouched; this method never creates a header.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				
				int id = 0;
				string sql = "";

				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);
				if(existRow != null)
				{
					id = Convert.ToInt32(existRow["KEYVALUE_IDN"]);
					sql = IsOracle(connectionString)?Sql.updateStringArrayValueOracle:Sql.updateStringArrayValueSql;
				
					// Restamps the header so cached readers pick up the removal.
					db.ExecuteNonQuery(sql, Convert.ToInt32(VALUETYPES.STRINGARRAY), application, key);
				}

				if(id != 0)
				{
					foreach(string str in val)
					{
						// Each match uses UPPER() on both sides, so removing "abc" also removes
						// "ABC". Blank strings are still sent to the database.
						if(str != null)
							db.ExecuteNonQuery(Sql.deleteKeyValueStringArray, id, str);
					}
				}

			}

			return true;
		}


		/// <summary>
		/// Deletes the specified key\value from the database
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		internal static void DeleteValue(string connectionString, string application, string key)
		{
			// Child string rows are deleted first, keyed by the header's KEYVALUE_IDN; other value
			// types have no children. A missing key does nothing.
			using(IDatabase db = DBProvider.GetDatabaseInstance(new OleDbConnection(connectionString), CoreName))
			{
				DataRow existRow = db.ExecuteRow(Sql.checkIfExists,application, key);

				if(existRow != null)
				{
					if((int)VALUETYPES.STRINGARRAY == Convert.ToInt32(existRow["KEYTYPE"]))
						db.ExecuteNonQuery(Sql.deleteStringArrayValues, Convert.ToInt32(existRow["KEYVALUE_IDN"]));

					// Removes the header by its case-insensitive names.
					db.ExecuteNonQuery(Sql.deleteValue, application, key);
					Cache.Remove(GetArrayKey(application, key));
				}

			}

		}


		#endregion
		}
}
