/*
 * Static helpers that read a named column from a DataRow as an int, bool, string or time_t. A null
 * row or a DBNull value gives 0, false or an empty string. So does any exception, which is logged
 * to RollingLog before the default is returned.
 */
using System;

using System.DirectoryServices;
using System.Net.NetworkInformation;

using System.Data;

using CyviVia.ManagementSuite.Database;

namespace _DiscDll
{
	/// <summary>
	/// Helpers for reading typed values from data rows.
	/// </summary>
	public class Util
	{

#region Support_Methods
		/// <summary>
		/// An unknown column name makes the row indexer throw; the exception is logged and 0 is
		/// returned.
		/// </summary>
		public static int RowIntHelper(DataRow row, string colName)

		{
			try			{
				if(row != null)					{
					object objVal = row[colName];
					if ( (objVal != null) && (objVal != System.DBNull.Value) )						{
						return Convert.ToInt32(objVal);					}
				}
			}
			catch(Exception e)
			{
				ProcessException(e);
			}
			return 0;		}


		public static bool RowBoolHelper(DataRow row, string colName)

		{
			try			{
				if(row != null)					{
					object objVal = row[colName];
					if ((objVal != null) && (objVal != System.DBNull.Value))						{
						return Convert.ToBoolean(objVal);					}
				}
			}
			catch(Exception e)
			{
				ProcessException(e);
			}

			return false;		}


		public static string RowStringHelper(DataRow row, string colName)

		{
			try			{
				if(row != null)					{
					object objVal = row[colName];
					if ((objVal != null) && (objVal != System.DBNull.Value))						{
						string osName = Convert.ToString(objVal);
						return osName.ToString();					}
				}
			}
			catch(Exception e)
			{
				ProcessException(e);
			}
			return string.Empty;		}


		public static int RowTimeHelper(DataRow row, string colName)

		{
			try
			{
				if(row != null)
				{
					object objVal = row[colName];
					if ((objVal != null) && (objVal != System.DBNull.Value))
					{
						// The cast needs a stored DateTime. Any other type throws
						// InvalidCastException, which is logged, and 0 is returned.
						DateTime dt = (DateTime)objVal;
						return Database.DateTimeToTimeT(dt);
					}
				}
			}
			catch(Exception e)
			{
				ProcessException(e);
			}
			return 0;
		}


		/// <summary>
		/// Times below 93600 map to null, so 0, the default from RowTimeHelper, becomes null.
		/// Larger values are converted back to a DateTime.
		/// </summary>
		public static object NullDateFixer(int timeInQuestion)
		{
			if (timeInQuestion < 93600)
			{
				return null;
			}

			return Database.TimeTToDateTime(timeInQuestion);
		}

		protected static void ProcessException(Exception e)
		{
			RollingLog.Log("Exception: {0}\n", e.ToString());
        }
#endregion
	}
}
