/*
 * Stores named settings as text in the PatchSettings table, with integer and date helpers layered
 * over the string get and set. Readers turn a missing row or any error into null or a caller
 * default, and writers report failure as false.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{

	public class PatchSettings
	{
		public PatchSettings()
		{
		}

		/// <summary>
		/// Missing, empty or non-numeric text yields defaultValue; for example, "abc" with a
		/// default of 5 returns 5.
		/// </summary>
		static public int GetIntValue(string valueName, int defaultValue)
		{
			int retValue = defaultValue;
			
			string value = GetStringValue(valueName);
			try
			{
				if (value != null && value.Length > 0)
				{
					retValue = Convert.ToInt32(value);
				}
			}
			catch (Exception)
			{
			}

			return retValue;
		}

		static public int GetIntValue(string valueName)
		{
			return GetIntValue(valueName, 0);
		}

		/// <summary>
		/// id stays -1 when the name is absent or the query fails.
		/// </summary>
		static public string GetStringValue(string valueName, out int id)
		{
			id = -1;
			try
			{
				DataRow row = DB.db.ExecuteRowP("SELECT PatchSettings_Idn, PatchSettings.Value FROM PatchSettings WHERE PatchSettings.Name = ?", valueName);
				if (row != null)
				{
					id = Convert.ToInt32(row["PatchSettings_Idn"]);
					return row["Value"].ToString().Trim();
				}
				else
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
		}

		static public string GetStringValue(string valueName)
		{
			int id;
			return GetStringValue(valueName, out id);
		}

		static public bool SetIntValue(string valueName, int val)
		{
			return SetStringValue(valueName, val.ToString());
		}

		/// <summary>
		/// Updates the existing row by id, otherwise inserts one and succeeds only when the new id
		/// is positive; on error, id is -1 and the result is false.
		/// </summary>
		static public bool SetStringValue(string valueName, string val, out int id)
		{
			try
			{
				DataRow row = DB.db.ExecuteRowP("SELECT PatchSettings_Idn FROM PatchSettings WHERE PatchSettings.Name = ?", valueName);
				if (row == null)
				{
					//doesn't exist yet
					id = DB.db.ExecuteInsertP("PatchSettings", new string[] {"Name", "Value"}, new object[] { valueName, val });
					return (0 < id);
				}
				else
				{
					id = Convert.ToInt32(row["PatchSettings_Idn"]);
					DB.db.ExecuteUpdateP("PatchSettings", new string[] { "Value" }, new object[] { val }, id);
					return true;
				}
			}
			catch
			{
				id = -1;
				return false;
			}
		}

		/// <summary>
		/// Stored as UTC file-time ticks; dates before 1601 make ToFileTimeUtc throw outside any
		/// try, so the exception reaches the caller.
		/// </summary>
		static public bool SetDateValue(string valueName, DateTime val)
		{
			return SetStringValue(valueName, val.ToFileTimeUtc().ToString());
		}

		static public bool SetStringValue(string valueName, string val)
		{
			int IdNotNeeded = -1;
			return SetStringValue(valueName, val, out IdNotNeeded);
		}

		/// <summary>
		/// Returns true even when no row has that name; it returns false only when an error is
		/// raised.
		/// </summary>
		static public bool DeleteValue(string valueName)
		{
			try
			{
				CyviViaDatabase db = DB.db;
				db.ExecuteNonQueryP("DELETE from PatchSettings Where PatchSettings.Name = ?", -1, valueName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		static public bool DeleteValue(int id)
		{
			try
			{
				CyviViaDatabase db = DB.db;
				db.ExecuteNonQueryP("DELETE from PatchSettings Where PatchSettings_Idn = ?", -1, id);
				return true;
			}
			catch
			{
				return false;
			}
		}

		static public DateTime GetDateValue(string name)
		{
			DateTime lastUpdateDate = DateTime.MinValue;

			string lastUpdateDateString = GetStringValue(name);

			if (string.IsNullOrEmpty(lastUpdateDateString))
			{
				return lastUpdateDate;
			}

			try
			{
				long fileTime;
				// Numeric text is read as UTC file time, the form SetDateValue writes; other text
				// is parsed as a date, and unparsable text yields DateTime.MinValue.
				if (Int64.TryParse(lastUpdateDateString, out fileTime))
				{
					return DateTime.FromFileTimeUtc(fileTime);
				}
				else
				{
					// must be formatted as a date string
					return DateTime.Parse(lastUpdateDateString);
				}
			}
			catch
			{
				return lastUpdateDate;
			}
		}
	}
}
