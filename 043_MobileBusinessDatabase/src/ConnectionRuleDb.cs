/*
 * Stores mail connection rules in two tables. MobileConnectionDevice holds one row per device type
 * rule, and MobileConnectionRule holds a single settings row with the block type, notification
 * address, MDM server and grandfathering flag. Each getter on the settings row inserts the default
 * row when the table is empty, and each setter updates the row whose key GetConnectionRuleIDN
 * returns. Every method, including the private helpers, opens and disposes its own database
 * instance, so no connection spans two calls.
 */
using System;
using System.Text;
using System.Data;
using CyviVia.DataServices;
using Mobile.Public;

namespace Mobile.Business.Database
{
	public class ConnectionRuleDb : IConnectionRuleDb
	{
		public static IConnectionRuleDb GetInstance()
		{
			return new ConnectionRuleDb();
		}

		/// <summary>
		/// Replaces the whole list. Every existing rule row is deleted first, then one row is
		/// inserted per entry, so rules missing from data are gone afterwards and an empty
		/// DeviceTypeRules list leaves the table empty.
		/// </summary>
		public void UpdateDeviceTypeList(ActiveSyncDeviceTypeAccessDataList data)
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "DELETE FROM MobileConnectionDevice";
				db.ExecuteNonQuery(sql);
				foreach (ActiveSyncDeviceTypeAccessData device in data.DeviceTypeRules)
				{
					string[] columns = { "DeviceName", "Description", "Enabled" };
					// Enabled is stored as 1 or 0, and GetDeviceTypeList reads it back with
					// GetBool.
					object[] values = { device.Name, device.Description, (device.Enabled) ? 1 : 0 };
					db.ExecuteInsert("MobileConnectionDevice", columns, values);
				}
			}
		}

		public ActiveSyncDeviceTypeAccessDataList GetDeviceTypeList()
		{
			ActiveSyncDeviceTypeAccessDataList deviceList = new ActiveSyncDeviceTypeAccessDataList();
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT * FROM MobileConnectionDevice";
				DataTable rawDataTable = db.ExecuteDataTable(sql, new object());
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					// ID comes from the table's key column, so callers see the keys the database
					// assigned on insert; GetInt's fallback for that column is 0.
					deviceList.DeviceTypeRules.Add(new ActiveSyncDeviceTypeAccessData()
					{
						ID = data.GetInt("MobileConnectionDevice_Idn", 0),
						Name = data.GetString("DeviceName", null),
						Description = data.GetString("Description", null),
						Enabled = data.GetBool("Enabled"),
					});
				}
			}
			return deviceList;
		}

		public string GetBlockType()
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT ConnectionRuleBlockType FROM MobileConnectionRule";
				DataTable rawData = db.ExecuteDataTable(sql);
				// On a missing or empty result the default row is inserted. The query then runs
				// again in every case, so Rows[0] is always read from the second result.
				if (rawData == null || rawData.Rows.Count == 0)
				{
					InsertDefaultRule2DB();
				}
				rawData = db.ExecuteDataTable(sql);
				DataRow data = rawData.Rows[0];
				DataRowHelper dataRow = new DataRowHelper(data);
				return dataRow.GetString("ConnectionRuleBlockType", null);
			}
		}

		/// <summary>
		/// Inserts the default settings row through its own database instance and returns
		/// ExecuteInsert's result. The row holds block type BlockAll, a fixed notification address,
		/// an empty MDM server, and grandfathering as the text False, which is what
		/// false.ToString() yields.
		/// </summary>
		private int InsertDefaultRule2DB()
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string[] columns = { "ConnectionRuleBlockType", "ConnectionRuleEmailAddress", "ConnectionRuleMDMServer","ConnectionRuleGrandfather" };
				object[] values = { "BlockAll", "Notification@Example.com", "", false.ToString() };
				return db.ExecuteInsert("MobileConnectionRule", columns, values);
			}
		}

		public bool SetBlockType(string enumBlockType)
		{
			bool flag = false;
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "Update MobileConnectionRule " +
					"set ConnectionRuleBlockType = ? " +
					"where MobileConnectionRule_Idn = ?";
				// GetConnectionRuleIDN runs before the update and opens a second database
				// instance. The flag becomes true whenever ExecuteNonQuery returns, however many
				// rows it changed.
				db.ExecuteNonQuery(sql, enumBlockType, GetConnectionRuleIDN());
				flag = true;
			}
			return flag;
		}

		public string GetNotificationEmailAddress()
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT ConnectionRuleEmailAddress FROM MobileConnectionRule";
				DataTable rawData = db.ExecuteDataTable(sql);
				// Same lazy default as GetBlockType, except the query is repeated only after the
				// insert.
				if (rawData == null || rawData.Rows.Count == 0)
				{
					InsertDefaultRule2DB();
					rawData = db.ExecuteDataTable(sql);
				}
				DataRow data = rawData.Rows[0];
				DataRowHelper dataRow = new DataRowHelper(data);
				return dataRow.GetString("ConnectionRuleEmailAddress", null);
			}
		}

		public string GetMDMServer()
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT ConnectionRuleMDMServer FROM MobileConnectionRule";
				DataTable rawData = db.ExecuteDataTable(sql);
				if (rawData == null || rawData.Rows.Count == 0)
				{
					InsertDefaultRule2DB();
					rawData = db.ExecuteDataTable(sql);
				}
				DataRow data = rawData.Rows[0];
				DataRowHelper dataRow = new DataRowHelper(data);
				return dataRow.GetString("ConnectionRuleMDMServer", null);
			}
		}

		public bool SetNotificationEmailAddress(string emailAddress)
		{
			bool flag = false;
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "Update MobileConnectionRule " +
					"set ConnectionRuleEmailAddress = ? " +
					"where MobileConnectionRule_Idn = ?";
				db.ExecuteNonQuery(sql, emailAddress, GetConnectionRuleIDN());
				flag = true;
			}
			return flag;
		}

		public bool SetMDMServer(string mdmServer)
		{
			bool flag = false;
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "Update MobileConnectionRule " +
					"set ConnectionRuleMDMServer = ? " +
					"where MobileConnectionRule_Idn = ?";
				db.ExecuteNonQuery(sql, mdmServer, GetConnectionRuleIDN());
				flag = true;
			}
			return flag;
		}


		/// <summary>
		/// The flag is stored as the given string rather than as a bit. The default row holds
		/// False, and GetGrandfathering returns the stored text unchanged.
		/// </summary>
		public bool SetGrandfathering(string beGrandfathering)
		{
			bool flag = false;
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "Update MobileConnectionRule " +
					"set ConnectionRuleGrandfather = ? " +
					"where MobileConnectionRule_Idn = ?";
				db.ExecuteNonQuery(sql, beGrandfathering, GetConnectionRuleIDN());
				flag = true;
			}
			return flag;
		}

		public string GetGrandfathering()
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT ConnectionRuleGrandfather FROM MobileConnectionRule";
				DataTable rawData = db.ExecuteDataTable(sql);
				if (rawData == null || rawData.Rows.Count == 0)
				{
					InsertDefaultRule2DB();
					rawData = db.ExecuteDataTable(sql);
				}
				DataRow data = rawData.Rows[0];
				DataRowHelper dataRow = new DataRowHelper(data);
				return dataRow.GetString("ConnectionRuleGrandfather", null);
			}
		}

		/// <summary>
		/// Returns the key of the first row the query yields, read as a string and converted with
		/// Convert.ToInt32. With no rows the default row is inserted first and the query repeated,
		/// as the getters do, so a setter called before any getter updates that row.
		/// </summary>
		private int GetConnectionRuleIDN()
		{
			int idn = 1;
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "Select MobileConnectionRule_Idn FROM MobileConnectionRule";
				DataTable rawDataTable = db.ExecuteDataTable(sql);
				if (rawDataTable == null || rawDataTable.Rows.Count == 0)
				{
					InsertDefaultRule2DB();
					rawDataTable = db.ExecuteDataTable(sql);
				}
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					idn = Convert.ToInt32(data.GetString("MobileConnectionRule_Idn", null));
					break;
				}
			}
			return idn;
		}
	}
}
