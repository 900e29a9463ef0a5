/*
 * Reads typed values from one ADO.NET DataRow, returning a caller-supplied default wherever the
 * cell holds DBNull. GetEnum builds on GetString, and GetBool builds on GetInt. GetString also
 * refines one server-type value by looking at the row's MobileIdentity column.
 */
using System.Text.RegularExpressions;
using System;
using System.Data;
using Mobile.Public;

namespace Mobile.Business.Database
{
	public class DataRowHelper
	{
		DataRow _row;

		public DataRowHelper( DataRow row )
		{
			_row = row;
		}

		public string GetString( string columnName, string defaultValueIfNull = null )
		{
			if ( _row[columnName] == DBNull.Value )
			{
				return defaultValueIfNull;
			}
			else
			{
				string returnString = Convert.ToString( _row[columnName] ).Trim();
				// Only the ServerType column holding "Exchange" is refined, and the row must then
				// also have a MobileIdentity column or the indexer throws.
				if ( columnName == "ServerType" && returnString == "Exchange" )
				{
					object objMobileIdentity = _row["MobileIdentity"];
					if (objMobileIdentity != null)
					{
						// A DBNull identity converts to an empty string and matches neither
						// pattern, so the value stays "Exchange".
						string activeSyncId = Convert.ToString(objMobileIdentity).Trim();
						if (Regex.IsMatch(activeSyncId, @"\A.+@.+\..+\\.+-.+-.+", RegexOptions.IgnoreCase))
						{
							returnString = "DOMINO_EXCHANGE";
						}
						else if (Regex.IsMatch(activeSyncId, @"\A.+/.+/.+/.+/.+", RegexOptions.IgnoreCase))
						{
							returnString = "NOTES";
						}
					}
				}

				return returnString;
			}
		}

		public int GetInt( string columnName, int defaultValue = 0 )
		{
			if ( _row[columnName] == DBNull.Value )
			{
				return defaultValue;
			}
			else
			{
				return Convert.ToInt32( _row[columnName] );
			}
		}

		public uint GetUInt( string columnName, uint defaultValue = 0 )
		{
			if ( _row[columnName] == DBNull.Value )
			{
				return defaultValue;
			}
			else
			{
				return Convert.ToUInt32( _row[columnName] );
			}
		}

		public DateTime GetDateTime( string columnName )
		{
			if ( _row[columnName] == DBNull.Value )
			{
				// A null gives the day after MinValue, so it never compares equal to
				// DateTime.MinValue.
				DateTime dt = DateTime.MinValue;

				// NOTE: This is by design. DateTime.MinValue should not normally be converted ToLocalTime.
				// As explained here: http://msdn.microsoft.com/en-us/library/system.datetime.minvalue(v=VS.90).aspx - Quote: The MinValue field is often used to initialize variables to a date that has not yet been determined.
				return dt.AddDays(1);
			}
			else
			{

				return Convert.ToDateTime( _row[columnName] );
			}
		}

		public TEnum GetEnum< TEnum >( string columnName, TEnum defaultValue )
		{
			return GetEnum< TEnum >( columnName, defaultValue, false );
		}

		public TEnum GetEnum< TEnum >( string columnName, TEnum defaultValue, bool ignoreCase )
		{
			string enumStr = GetString( columnName, null );

			if ( enumStr == null )
			{
				return defaultValue;
			}
			else
			{
				TEnum result = defaultValue;

				try
				{
					// Any parse failure, such as an unknown name, is swallowed and the default is
					// returned.
					result = (TEnum)Enum.Parse( typeof( TEnum ), enumStr, ignoreCase );
				}
				catch
				{
				}

				return result;
			}
		}

		public bool GetBool( string columnName )
		{
			// A null reads as 0 and so as false; any non-zero integer is true.
			return Convert.ToBoolean( GetInt( columnName, 0 ) );
		}
	}
}
