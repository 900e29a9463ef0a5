/*
 * Reads typed values from one DataRow and turns database nulls into a default instead of an
 * exception. Every getter looks the column up by name, so a column missing from the row throws,
 * and a value of the wrong kind fails in the Convert call or cast.
 */
using System;
using System.Data;

namespace LaunchPad.Business.Database
{
    public class DataRowHelper : IDataRowHelper
    {
        private readonly DataRow _row;

        public DataRowHelper( DataRow row )
        {
            _row = row;
        }

        /// <summary>
        /// Text is trimmed of surrounding whitespace; null becomes defaultValueIfNull.
        /// </summary>
        public string GetString( string columnName, string defaultValueIfNull = null )
        {
            if ( _row[columnName] == DBNull.Value )
            {
                return defaultValueIfNull;
            }
            var value = Convert.ToString( _row[columnName] ).Trim();
            return value;
        }

        public int GetInt( string columnName, int defaultValue = 0 )
        {
            if ( _row[columnName] == DBNull.Value )
            {
                return defaultValue;
            }

            return Convert.ToInt32( _row[columnName] );
        }

        public uint GetUInt( string columnName, uint defaultValue = 0 )
        {
            if ( _row[columnName] == DBNull.Value )
            {
                return defaultValue;
            }

            return Convert.ToUInt32( _row[columnName] );
        }

        public DateTime GetDateTime( string columnName )
        {
            if ( _row[columnName] == DBNull.Value )
            {
                // A null date becomes DateTime.MinValue, which callers can test for.
                return DateTime.MinValue;
            }

            var value = Convert.ToDateTime( _row[columnName] );
            return value;
        }

        /// <summary>
        /// T only chooses how the value is stored: int reads a number, and anything else reads a
        /// name that is parsed without regard to case. The int path unboxes the boxed int straight
        /// to TEnum, which works when the underlying type of TEnum is int. A null column passes
        /// null to Enum.Parse, whose ArgumentNullException is an ArgumentException, so defaultValue
        /// is returned.
        /// </summary>
        public TEnum GetEnum<T, TEnum>( string columnName, TEnum defaultValue )
        {
            TEnum genericEnum;
            if ( typeof( T ) == typeof( int ) )
            {
                object value = GetInt( columnName );
                genericEnum = (TEnum) value;
            }
            else
            {
                string targetName = GetString( columnName );
                try
                {
                    genericEnum = (TEnum) Enum.Parse( typeof( TEnum ), targetName, true );
                }
                catch ( ArgumentException )
                {
                    return defaultValue;
                }
            }
            // Rejects values that have no named member, such as a stored 99 when no member equals
            // 99. A null int column reads as 0 and passes only if 0 is defined.
            if ( Enum.IsDefined( typeof( TEnum ), genericEnum ) )
            {
                return genericEnum;
            }
            return defaultValue;
        }

        public bool GetBool( string columnName )
        {
            // Stored as an integer: nonzero is true, and zero or null is false.
            var value = Convert.ToBoolean( GetInt( columnName ) );
            return value;
        }

        public byte[] GetByte( string columnName )
        {
            if ( _row[columnName] == DBNull.Value )
            {
                return null;
            }
            var value = (byte[]) _row[columnName];
            return value;
        }

        public string GetImage( string columnName )
        {
            var images = GetByte( columnName );
            if ( images == null )
            {
                return null;
            }
            // The bytes are returned as a Base64 string; a null column gives null.
            string actualImage = Convert.ToBase64String( images );
            return actualImage;
        }
    }
}
