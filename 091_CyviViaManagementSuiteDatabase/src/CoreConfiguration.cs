/*
 * Reads and writes named settings stored as rows of a CoreConfiguration table, with typed wrappers
 * for string, bool and int values. Every getter goes through GetConfiguration, which returns null
 * when the name is missing or its value is database null. Each typed getter turns that null into
 * the caller's default. All setters end in SetConfiguration, which always writes through the
 * default CyviViaDatabase.Get() database, while getters given a connection string may read a
 * different database. Booleans are stored as "1" or "0" and ints as decimal text, so a value
 * written here reads back through the matching getter.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for CoreConfiguration.
	/// </summary>
	public class CoreConfiguration
	{
		/// <summary>
		/// Names used as ConfigurationName keys; RCLogEnabled is stored under "EnableRCLogging",
		/// not under its field name.
		/// </summary>
		public const string RCLogEnabled = "EnableRCLogging";
		public const string EnableZones = "EnableZones";

		public CoreConfiguration()
		{
		}
		public static string GetConfiguration( string connectionString, string configName )
		{
			// A fresh connection is opened from the given string and disposed when the using block
			// ends, even if the query throws.
			using( CyviViaDatabase database = CyviViaDatabase.NewOpen( connectionString ) )
			{
				// The name is bound to the ? placeholder instead of being concatenated into the
				// SQL, and only the first column of the returned row is read.
				System.Data.DataRow configData = database.ExecuteRowParameters( "select ConfigurationValue from CoreConfiguration where ConfigurationName = ?", new System.Collections.ArrayList( new string[]{configName} ) );
				// Null is returned both when no row matches and when the stored value is database
				// null, so callers cannot tell these cases apart.
				if( configData == null || configData.IsNull( 0 ) )
				{
					return null;
				}
				else
				{
					return configData.ItemArray[0].ToString();
				}
			}
		}

		public static void SetConfiguration( string configName, string configValue )
		{
			CyviViaDatabase database = CyviViaDatabase.Get();
			// Deleting first makes the insert replace any existing row for the name instead of
			// adding a second one.
			database.ExecuteNonQueryP("delete CoreConfiguration where ConfigurationName = ?",configName);
			CyviViaDatabase.Get().ExecuteNonQueryP("insert into CoreConfiguration(ConfigurationName, ConfigurationValue) values(?, ?)", configName, configValue);
		}

		/// <summary>
		/// Get a configuration value, if unavailable supply a default value.
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static string GetStringConfiguration( string connectionString, string configName, string defaultValue )
		{
			string result = GetConfiguration( connectionString, configName );
			if( result == null ) 
			{
				return defaultValue;
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Get a configuration value, if unavailable supply a default value.
		/// This will automatically use the default connect to the database. (CyviViaDatabase.Get())
		/// </summary>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static string GetStringConfiguration( string configName, string defaultValue )
		{
			// Delegates to the three-argument overload, using the default database's connection
			// string.
			return GetStringConfiguration( CyviViaDatabase.Get().ConnectionString, configName, defaultValue );
		}

		/// <summary>
		/// Save a String bool value.
		/// </summary>
		/// <param name="configName">Name of the configuration property to set</param>
		/// <param name="boolValue">String value to save</param>
		public static void SetStringConfiguration( string configName, string boolValue )
		{
			// The string is stored unchanged, whatever its content.
			SetConfiguration( configName, boolValue );
		}

		/// <summary>
		/// Get a boolean configuration value, if unavailable supply a default value.
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static bool GetBoolConfiguration( string connectionString, string configName, bool defaultValue )
		{
			string result = GetConfiguration( connectionString, configName );
			if( result == null ) 
			{
				return defaultValue;
			}
			else
			{
				// Any integer text other than zero reads as true, so "1" and "-5" both give true.
				// Text that is not an integer, such as "true", makes Convert.ToInt32 throw
				// FormatException instead of returning the default.
				if( Convert.ToInt32( result ) == 0 )
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// Get a boolean configuration value, if unavailable supply a default value.
		/// This will automatically use the default connect to the database. (CyviViaDatabase.Get())
		/// </summary>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static bool GetBoolConfiguration( string configName, bool defaultValue )
		{
			return GetBoolConfiguration( CyviViaDatabase.Get().ConnectionString, configName, defaultValue );
		}

		/// <summary>
		/// Save a boolean configuration value.
		/// </summary>
		/// <param name="configName">Name of the configuration property to set</param>
		/// <param name="boolValue">Boolean value to save</param>
		public static void SetBoolConfiguration( string configName, bool boolValue )
		{
			string boolString = "0";
			// Writes "1" or "0", which is the form GetBoolConfiguration parses back.
			if( boolValue ) boolString = "1";
			SetConfiguration( configName, boolString );
		}

		/// <summary>
		/// Get an integer configuration value, if unavailable supply a default value.
		/// </summary>
		/// <param name="connectionString">database connection string</param>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static int GetIntConfiguration( string connectionString, string configName, int defaultValue )
		{
			string result = GetConfiguration( connectionString, configName );
			if( result == null ) 
			{
				return defaultValue;
			}
			else
			{
				// The default applies only to a missing value. Non-numeric text throws
				// FormatException, and text beyond the int range throws OverflowException.
				return Convert.ToInt32( result );
			}
		}

		/// <summary>
		/// Get a Integer configuration value, if unavailable supply a default value.
		/// This will automatically use the default connect to the database. (CyviViaDatabase.Get())
		/// </summary>
		/// <param name="configName">Name of the configuration property to read</param>
		/// <param name="defaultValue">Value return should data be unavailable</param>
		/// <returns></returns>
		public static int GetIntConfiguration( string configName, int defaultValue )
		{
			return GetIntConfiguration( CyviViaDatabase.Get().ConnectionString, configName, defaultValue );
		}

		/// <summary>
		/// Save a Int intValue.
		/// </summary>
		/// <param name="configName">Name of the configuration property to set</param>
		/// <param name="intValue">Int value to save</param>
		public static void SetIntConfiguration( string configName, int intValue )
		{
			// Stores decimal text such as "42", which GetIntConfiguration parses back.
			string intString = intValue.ToString();
			SetConfiguration( configName, intString );
		}
	}
}
