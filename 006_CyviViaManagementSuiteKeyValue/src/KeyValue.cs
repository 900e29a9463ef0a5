/*
 * Exposes each Values operation to COM clients as a public method that returns its result rather
 * than using an out parameter, registered under a ProgId and a fixed Guid. Every method forwards
 * straight to the matching static member of Values, so the cache and the core name live there and
 * are shared by all instances in the process. The string-array getters copy the ArrayList they
 * receive into a new string[] before returning it. Missing keys surface as KeyValueException from
 * Values, except in GetStringArrayValue, which returns an empty array instead.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.KeyValue
{
	/// <summary>
	/// COM-visible entry point for reading and writing key/values.
	/// </summary>
	[ProgId("CyviVia.ManagementSuite.KeyValue"), 
		ClassInterface(ClassInterfaceType.None), 
		ComVisible(true),
		Guid("DBE1F716-E947-4d82-BCA8-9CB424F0CDC2")]
	public class KeyValue : CyviVia.ManagementSuite.KeyValue.IKeyValue
	{
        

		#region Cache Functions

        /// <summary>
        /// Sets the prefered core name
        /// </summary>
        public string CoreName { set { Values.CoreName = value; } }

		#endregion
		#region Retrieval methods


		/// <summary>
		/// Retrieves a string value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public string GetStringValueFromCache(string connectionString, string application, string key)
		{
			// The initial value is never seen by the caller, because an out argument is always
			// assigned by the callee before it returns.
			string val = string.Empty;
			
			// Refreshes the shared cache if any stored entry has changed, then reads from it.
			Values.GetValueFromCache(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Retrieves a string value from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public string GetStringValue(string connectionString, string application, string key)
		{

			string val = string.Empty;

			// Reads the database directly, ignoring the cache.
			Values.GetValue(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Sets a string value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		public bool SetStringValue(string connectionString, string application, string key, string val)
		{
			// Inserts or updates the row and restamps it, so the next cached read reloads it.
			return Values.SetValue(connectionString, application, key, val);
		}


		/// <summary>
		/// Retrieves an integer value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public int GetIntValueFromCache(string connectionString, string application, string key)
		{
			// No initial value is needed here, because the out call always assigns it or throws.
			int val;

			// A cached string such as "42" converts to 42; non-numeric text throws.
			Values.GetValueFromCache(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Retrieves an integer value from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public int GetIntValue(string connectionString, string application, string key)
		{
			int val;

			// Direct database read; a missing key throws KeyValueException.
			Values.GetValue(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Sets an integer value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		public bool SetIntValue(string connectionString, string application, string key, int val)
		{
			return Values.SetValue(connectionString, application, key, val);
		}


		/// <summary>
		/// Retrieves a Binary value from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public byte[] GetByteArrayValueFromCache(string connectionString, string application, string key)
		{
			byte[] val;

			// Throws InvalidCastException if the key was cached as a non-binary type.
			Values.GetValueFromCache(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Retrieves a Binary value from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public byte[] GetByteArrayValue(string connectionString, string application, string key)
		{
			byte[] val;

			// Direct read of the BYTEVALUE column.
			Values.GetValue(connectionString, application, key, out val);

			return val;
		}


		/// <summary>
		/// Sets an binary value in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		public bool SetByteArrayValue(string connectionString, string application, string key, byte[] val)
		{
			// The array is stored as a single column value of the row.
			return Values.SetValue(connectionString, application, key, val);
		}


		/// <summary>
		/// Retrieves a string array from the cache.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public string[] GetStringArrayValueFromCache(string connectionString, string application, string key)
		{

			ArrayList val;

			// Receives the cached list instance itself.
			Values.GetValueFromCache(connectionString, application, key, out val);

			// ToArray(typeof(string)) copies the items into a new string[], so changes the caller
			// makes to the result do not reach the cached list.
			return (string[])val.ToArray(typeof(string));
		}


		/// <summary>
		/// Retrieves a string array from the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public string[] GetStringArrayValue(string connectionString, string application, string key)
		{

			ArrayList val;

			// A missing key yields an empty list rather than an exception, so this returns an
			// empty array.
			Values.GetValue(connectionString, application, key, out val);

			// Elements arrive in child-row id order.
			return (string[])val.ToArray(typeof(string));
		}

    
		/// <summary>
		/// Sets a string array in the database.
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by.</param>
		/// <param name="val">The value to store.</param>
		/// <returns></returns>
		public bool SetStringArrayValue(string connectionString, string application, string key, string[] val)
		{
			// Replaces the whole list; null and blank entries are dropped.
			return Values.SetValue(connectionString, application, key, val);
		}

        /// <summary>
		/// Used to add new values to a keyvalue string array rather than replace it entirely.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public bool AddStringArrayValues(string connectionString, string application, string key, string[] val)
		{
			// Appends without removing existing entries or checking for duplicates.
			return Values.AddStringArrayValues(connectionString, application, key, val);
		}

		/// <summary>
		/// Used to remove items from a keyvalue array.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="application"></param>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public bool DeleteStringArrayValues(string connectionString, string application, string key, string[] val)
		{
			// Matches ignore case; a missing key changes nothing.
			return Values.DeleteStringArrayValues(connectionString, application, key, val);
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
		public bool UpdateStringArrayValue(string connectionString, string application, string key, string oldval, string newval)
		{
			// Changes nothing unless both values are non-blank, though the header is still
			// restamped.
			return Values.UpdateStringArrayValue(connectionString, application, key, oldval, newval);
		}

		/// <summary>
		/// Deletes the specified key\value from the database
		/// </summary>
		/// <param name="connectionString">The OleDb connectionstring.</param>
		/// <param name="application">The application\package name for storing this key.</param>
		/// <param name="key">A string that the value can be accessed\saved by in the database.</param>
		/// <returns></returns>
		public void DeleteValue(string connectionString, string application, string key)
		{
			// For array keys, also removes the child string rows before the header.
			Values.DeleteValue(connectionString, application, key);
		}

		#endregion
	}
}
