/*
 * Reads, writes and deletes typed settings keyed by application and key, opening a fresh database
 * from DBProvider for each call and disposing it when the call ends. Every public method first
 * copies the database's IsOracle flag into the shared KeyValueSql helper, and only then asks that
 * helper for statement text and parameter arrays. Setters look the entry up with checkIfExists and
 * then either insert or update it. Readers throw when no row comes back. Deletion clears string
 * array child rows before removing the entry itself.
 */
using System;
using System.Data;

namespace CyviVia.DataServices.Database
{
	internal class KeyValue : IKeyValue, IDisposable
	{
		/// <summary>
		/// A single statement builder is reused by every call, so its IsOracle flag holds whatever
		/// the most recently opened database reported.
		/// </summary>
		private KeyValueSql _sql;


		public KeyValue()
		{
			_sql = new KeyValueSql();
		}

		private void Dispose(bool disposing)
		{
			lock(this)
			{
			}

		}


		#region IDisposable Members

		public void Dispose()
		{
			//make sure finalize does not get called now
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		#endregion

		~KeyValue()
		{
			Dispose(false);
		}


		#region IKeyValue Members

		public string GetStringValue(string application, string key)
		{
			string val = string.Empty;

			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				// This must be set before any _sql statement method is called in this block.
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.getStringValue(), new object[] {application, key} );

				if(row!=null)
				{
					val = row["STRINGVALUE"].ToString();
				}
				else
				{
					// A missing entry raises an exception instead of returning the empty default
					// set above.
					throw new Exception(string.Format("String KeyValue entry for Application: {0}, Key: {1}, not found.", application, key));
				}
			}
	
			return val;
		}

		public bool SetStringValue(string application, string key, string val)
		{
			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.checkIfExists(), new object[] {application, key} );

				if(row==null)
				{
  					// The type code is passed as text: VALUETYPES.STRING is 1, so "1" is sent.
  					db.ExecuteNonQuery(_sql.insertStringValue(), _sql.insertStringParameters(Convert.ToInt32(VALUETYPES.STRING).ToString(), val, application, key));
				}
				else
				{
					db.ExecuteNonQuery(_sql.updateStringValue(), _sql.updateStringParameters(Convert.ToInt32(VALUETYPES.STRING).ToString(), val, application, key));
				}
   
			}
	
			// This always returns true; a database failure surfaces as an exception instead.
			return true;
		}

		public int GetIntValue(string application, string key)
		{
			int val = 0;

			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.getIntValue(), new object[] { application, key } );

				if(row!=null)
				{
					// Convert.ToInt32 accepts whichever numeric type the provider returns for the
					// column, such as a decimal.
					val = Convert.ToInt32(row["INTVALUE"]);
				}
				else
				{
					throw new Exception(string.Format("Integer KeyValue entry for Application: {0}, Key: {1}, not found.", application, key));
				}
			}
			return val;
		}

		public bool SetIntValue(string application, string key, int val)
		{
			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.checkIfExists(), new object[] {application, key} );
				if(row==null)
				{
					db.ExecuteNonQuery(_sql.insertIntValue(), _sql.insertIntParameters(Convert.ToInt32(VALUETYPES.INT).ToString(), val, application, key));
				}
				else
				{
					db.ExecuteNonQuery(_sql.updateIntValue(), _sql.updateIntParameters(Convert.ToInt32(VALUETYPES.INT).ToString(), val, application, key));
				}

			}
	
			return true;
		}

		public byte[] GetByteArrayValue(string application, string key)
		{
			byte[] val;
			using( IDatabase db = DBProvider.GetDatabaseInstance() )
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.getByteArrayValue(), new object[] { application, key } );

				if(row!=null)
				{
					// The column value is cast straight to byte[], so it must hold binary data.
					val = (byte[])row["BYTEVALUE"];
				}
				else
				{
					throw new Exception(string.Format("Byte array KeyValue entry for Application: {0}, Key: {1}, not found.", application, key));
				}
			}
			return val;
		}

		public bool SetByteArrayValue(string application, string key, byte[] val)
		{

			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.checkIfExists(), new object[] {application, key} );

				if(row==null)
				{
					db.ExecuteNonQuery(_sql.insertByteArrayValue(), _sql.insertByteArrayParameters(Convert.ToInt32(VALUETYPES.BYTEARRAY).ToString(), val, application, key));
					
				}
				else
				{
					db.ExecuteNonQuery(_sql.updateByteArrayValue(), _sql.updateByteArrayParameters(Convert.ToInt32(VALUETYPES.BYTEARRAY).ToString(), val, application, key));
				}
   
			}
	
			return true;

		}

		public void DeleteValue(string application, string key)
		{
			using(IDatabase db = DBProvider.GetDatabaseInstance())
			{
				_sql.IsOracle = db.IsOracle;

				DataRow row = db.ExecuteRow(_sql.checkIfExists(), new object[] {application, key} );

				// When no entry exists, nothing is deleted and no error is raised.
				if(row!=null)
				{

					//if the entry is a string array then first delete any string array entries
					if( (int)VALUETYPES.STRINGARRAY == Convert.ToInt32(row["KEYTYPE"]) )
					{
						// String array rows are removed first, using the entry's KEYVALUE_IDN, and
						// only then is the entry itself deleted.
						db.ExecuteNonQuery(_sql.deleteStringArrayValues(), new object[] { Convert.ToInt32(row["KEYVALUE_IDN"]) });
					}

					db.ExecuteNonQuery(_sql.deleteValue(), new object[] {application, key} );
				}

			}
		}

		#endregion

		/// <summary>
		/// These are the numeric codes kept in KEYTYPE. STRINGARRAY has no setter here, but
		/// DeleteValue checks for it.
		/// </summary>
		public enum VALUETYPES
		{
			STRING = 1,
			INT = 2,
			BYTEARRAY = 3,
			STRINGARRAY = 4
		}
	}
}
