/*
 * Keeps per-device permissions for each directory entry in MobileDevIdConnectionRule, one row per
 * pair of device identity and MobilityADEntryData_Idn, with the permission stored as the enum
 * member's name. Writes check for an existing row first, so this class never adds a second row for
 * a pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.DataServices;
using System.Data;

namespace Mobile.Business.Database
{
	public class DeviceIdentityConnectionRuleDb : IDeviceIdentityConnectionRuleDb
	{
		public static IDeviceIdentityConnectionRuleDb GetInstance()
		{
			return new DeviceIdentityConnectionRuleDb();
		}

		/// <summary>
		/// The constructor is protected, so code outside subclasses gets instances only through
		/// GetInstance.
		/// </summary>
		protected DeviceIdentityConnectionRuleDb()
		{
		}

		IDatabase GetDatabase()
		{
			return DBProvider.GetDatabaseInstance();
		}

		public DeviceIdentityPermission GetDeviceIdentityPermission(string deviceID, int ADEntyID)
		{
			DeviceIdentityPermission returnVal = DeviceIdentityPermission.DISALLOWED;
			using (IDatabase db = GetDatabase())
			{
				string sql = "select Permission from MobileDevIdConnectionRule mdicr where mdicr.MobileDeviceIdentity = ? " +
					"and mdicr.MobilityADEntryData_Idn = ?";
				// deviceID.ToString() throws on a null deviceID before the query runs.
				DataRow rawRow = db.ExecuteRow(sql, deviceID.ToString(), ADEntyID);
				DataRowHelper row = new DataRowHelper(rawRow);
				// Whenever this line runs, GetEnum's result replaces the DISALLOWED initial value;
				// the fallback given to GetEnum is ALLOWED.
				returnVal = row.GetEnum<DeviceIdentityPermission>("Permission", DeviceIdentityPermission.ALLOWED);
			}
			return returnVal;
		}

		public void SetDeviceIdentityPermission(string deviceID, DeviceIdentityPermission permission, int ADEntyID)
		{
			using (IDatabase db = GetDatabase())
			{
				string sql = "select Permission from MobileDevIdConnectionRule mdicr where mdicr.MobileDeviceIdentity = ? " +
					"and mdicr.MobilityADEntryData_Idn = ?";
				DataRow rawRow = db.ExecuteRow(sql, deviceID.ToString(), ADEntyID);
				// If a row for the pair exists, its permission is updated; otherwise a new row is
				// inserted.
				if (rawRow != null)
				{
					sql = "Update MobileDevIdConnectionRule set permission = ? where MobileDeviceIdentity = ? " +
						"and MobilityADEntryData_Idn = ?";
					db.ExecuteNonQuery(sql, permission.ToString(), deviceID, ADEntyID);
				}
				else
				{
					string[] columns = { "MobileDeviceIdentity", "Permission", "MobilityADEntryData_Idn" };
					object[] values = { deviceID, permission.ToString(), ADEntyID };
					db.ExecuteInsert("MobileDevIdConnectionRule", columns, values);
				}
			}
		}

		/// <summary>
		/// Returns the identities of the entry's devices that hold exactly the given permission;
		/// with no matching rows the result is an empty array, not null.
		/// </summary>
		public string[] GetDeviceIdentityPermissions(DeviceIdentityPermission permission, int ADEntyID)
		{
			List<string> deviceIDList = new List<string>();
			using (IDatabase db = GetDatabase())
			{

				string sql = "select MobileDeviceIdentity from MobileDevIdConnectionRule mdicr where mdicr.Permission = ? " +
					"and mdicr.MobilityADEntryData_Idn = ?";
				DataTable rawDataTable = db.ExecuteDataTable(sql, permission.ToString(), ADEntyID);
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					deviceIDList.Add(data.GetString("MobileDeviceIdentity", null));
				}
			}
			return deviceIDList.ToArray();
		}

		public void DeleteAllPermissions()
		{
			using (IDatabase db = GetDatabase())
			{
				string sql = "DELETE FROM MobileDevIdConnectionRule";
				db.ExecuteNonQuery(sql);
			}
		}

		/// <summary>
		/// Removes only the row for this device and entry, whereas DeleteAllPermissions clears the
		/// rows of every entry.
		/// </summary>
		public void DeleteDeviceIdentityPermissions(string deviceID, int ADEntyID)
		{
			using (IDatabase db = GetDatabase())
			{
				string sql = "delete from MobileDevIdConnectionRule where MobileDevIdConnectionRule.MobileDeviceIdentity = ? " +
					"and MobileDevIdConnectionRule.MobilityADEntryData_Idn = ?";
				db.ExecuteNonQuery(sql, deviceID, ADEntyID);
			}
		}
	}
}
