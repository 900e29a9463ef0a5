/*
 * Wraps the KeyValue store to save and read string and int settings by app and key. Each call
 * creates a fresh KeyValue object, and nothing is cached. A null or empty connection string
 * short-circuits: saves do nothing, string reads return "" and int reads return -1. Exceptions
 * from the store are caught only to be rethrown to the caller.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Utilities functions
	/// </summary>
	public class Utilities
	{
		public static void SaveKeyValuePair( string connectionString, string app, string key, string value )
		{
			if( String.IsNullOrEmpty( connectionString ) )
				return;
            
			try
			{
                new CyviVia.ManagementSuite.KeyValue.KeyValue().SetStringValue( connectionString, app, key, value );
			}
			catch (Exception e)
			{
				throw e;
			}
		}

        public static void SaveKeyValuePair(string connectionString, string app, string key, Int32 value)
        {
            if (String.IsNullOrEmpty(connectionString))
                return;

            try
            {
                new CyviVia.ManagementSuite.KeyValue.KeyValue().SetIntValue(connectionString, app, key, value);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

		public static string GetStringKeyValuePair( string connectionString, string app, string key )
		{
			if( String.IsNullOrEmpty( connectionString ) )
				return "";

			try
			{
                return new CyviVia.ManagementSuite.KeyValue.KeyValue().GetStringValue(connectionString, app, key );
			}
			catch (Exception e)
			{
				throw e;
			}
		}

        public static Int32 GetIntKeyValuePair(string connectionString, string app, string key)
        {
            if (String.IsNullOrEmpty(connectionString))
                return -1;

            try
            {
                return new CyviVia.ManagementSuite.KeyValue.KeyValue().GetIntValue(connectionString, app, key);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
	}
}
