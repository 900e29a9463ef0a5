/*
 * Maps directory users and groups (MobilityADEntryData rows) to device policies through
 * MobilityADEntryPolicies, with at most one row per entry as SetPolicy maintains it. The default
 * policy is never stored: assigning it deletes the entry's row, so an entry without a row is on
 * the default policy. GetPolicyAssignments joins the three tables to build full assignment
 * objects. GetIdentitiesWithPolicy lists the entries that have a row, filtered by user or group
 * through ADEntryDb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mobile.Public;
using CyviVia.DataServices;
using System.Data;

namespace Mobile.Business.Database
{
	public class ADEntryPoliciesDb : IADEntryPoliciesDb
	{
		public static IADEntryPoliciesDb GetInstance()
		{
			return new ADEntryPoliciesDb();
		}

		public List<Public.AssignedPolicy> GetPolicyAssignments(string adIdentity)
		{
			List<AssignedPolicy> APolicies = new List<AssignedPolicy>();
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				// The comma join with this WHERE clause means only entries whose DomainServer
				// equals adIdentity and that have an assignment row produce results, one
				// AssignedPolicy per assignment row.
				string sql = "select maded.*, mdsp.*, madep.MobilityADEntryData_Idn FROM MobilityADEntryData maded, MobileDevicePolicySettings mdsp, MobilityADEntryPolicies madep" + " " +
								"WHERE maded.DomainServer = ? AND mdsp.MobileDevicePolicySettings_Idn = madep.MobileDevicePolicySettings_Idn AND " + " " +
								"maded.MobilityADEntryData_Idn = madep.MobilityADEntryData_Idn";
				DataTable rawDataTable = db.ExecuteDataTable(sql, adIdentity);
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					APolicies.Add(new AssignedPolicy()
					{
						ADUserInfo = new ADEntry()
						{
							DistinguishedName = data.GetString("DistinguishedName", null),
							Name = data.GetString("Name", null),
							DomainServer = data.GetString("DomainServer", null),
							EmailAddress = data.GetString("EmailAddress", null),
							EntryType = data.GetString("Type", null)
						},
						PolicyInfo = new Policy()
						{
							Idn = data.GetInt("MobileDevicePolicySettings_Idn", 0),
							PolicyRank = data.GetInt("PolicyRank", 0),
							ConfigIDsSetXml = data.GetString("ConfigIDsSetXml", null),
							PolicyName = data.GetString("PolicyName", null),
							Description = data.GetString("PolicyDescription", null),
							LastModified = data.GetDateTime("LastModified")
						},
						MobilityADEntryDataID = data.GetInt("MobilityADEntryData_Idn", 0)
					}
					);
				}
			}

			return APolicies;
		}

		/// <summary>
		/// With All, every assigned entry id is returned with no further queries; otherwise each
		/// id is loaded through ADEntryDb, one lookup per row.
		/// </summary>
		public int[] GetIdentitiesWithPolicy(ADTypeFilter filter)
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT mgp.MobilityADEntryData_Idn FROM MobilityADEntryPolicies mgp";
				DataTable rawDataTable = db.ExecuteDataTable(sql);
				List<int> ids = new List<int>();
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					int id = data.GetInt("MobilityADEntryData_Idn", 0);
					if (filter == ADTypeFilter.All)
						ids.Add(id);
					else
					{
						IADEntryDb adEntryDb = Mobile.Business.Database.ADEntryDb.GetInstance();
						ADEntry entry = adEntryDb.Get(id);
						// Any EntryType other than user is treated as a group. For example, with
						// filter Users a group entry gives filter & Groups equal to 0, which differs
						// from Groups, so that entry is skipped.
						if (entry.EntryType == "user")
						{
							//mask off user bits
							int mask = (int)(filter & ADTypeFilter.Users);
							//add if we are filtering user
							if (mask == (int)ADTypeFilter.Users)
								ids.Add(id);
						}
						else
						{
							//mask off group bits
							int mask = (int)(filter & ADTypeFilter.Groups);
							//add if we are filtering group
							if (mask == (int)ADTypeFilter.Groups)
								ids.Add(id);
						}
					}
				}
				return ids.ToArray();
			}
		}

		public void DeletePolicy(int identity)
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "DELETE FROM MobilityADEntryPolicies WHERE MobilityADEntryData_Idn = ?";
				db.ExecuteNonQuery(sql, identity);
			}
		}

		/// <summary>
		/// All ids are collected before anything is deleted, and DeletePolicy opens its own
		/// database instance for each id. Because it deletes by entry, every row of each matched
		/// entry is removed.
		/// </summary>
		public void DeleteAllWithPolicyID(int policyID)
		{
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				string sql = "SELECT mgp.MobilityADEntryData_Idn FROM MobilityADEntryPolicies mgp WHERE mgp.MobileDevicePolicySettings_Idn = ?";
				DataTable rawDataTable = db.ExecuteDataTable(sql, policyID);
				List<int> ids = new List<int>();
				foreach (DataRow rawData in rawDataTable.Rows)
				{
					DataRowHelper data = new DataRowHelper(rawData);
					ids.Add(data.GetInt("MobilityADEntryData_Idn", 0));
				}

				foreach (int id in ids)
				{
					DeletePolicy(id);
				}
			}
		}

		/// <summary>
		/// Called only when the entry has no row yet. The default policy id is not inserted, so
		/// entries on the default policy stay without a row.
		/// </summary>
		private void AddPolicy(int identity, int policyID)
		{
			if (policyID != DevicePolicySettingsDb.GetInstance().GetDefaultPolicyID())
			{
				using (IDatabase db = DBProvider.GetDatabaseInstance())
				{
					string[] columns = { "MobilityADEntryData_Idn", "MobileDevicePolicySettings_Idn" };
					object[] values = { identity, policyID };
					db.ExecuteInsert("MobilityADEntryPolicies", columns, values);
				}
			}
		}

		private void OverwritePolicy(int identity, int policyID)
		{
			//if the new id is the same as the default id then delete the row
			if (policyID == DevicePolicySettingsDb.GetInstance().GetDefaultPolicyID())
			{
				DeletePolicy(identity);
				return;
			}

			string[] columns = { "MobileDevicePolicySettings_Idn" };
			object[] values = { policyID };
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				// Builds one UPDATE per name in columns; the names come from the fixed array
				// above, not from the method's arguments.
				for (int i = 0; i < columns.Count(); i++)
				{
					string sql = String.Format("UPDATE MobilityADEntryPolicies SET {0} = ? WHERE MobilityADEntryData_Idn = ?", columns[i]);
					db.ExecuteNonQuery(sql, values[i], identity);
				}
			}
		}

		/// <summary>
		/// Returns false and leaves policyID untouched when the entry has no row; when a row
		/// exists, GetInt's fallback for the column is 0.
		/// </summary>
		public bool FindPolicy(int identity, ref int policyID)
		{
			string sql = "select mgp.MobileDevicePolicySettings_Idn " +
				"from MobilityADEntryPolicies mgp where mgp.MobilityADEntryData_Idn = ?";
			using (IDatabase db = DBProvider.GetDatabaseInstance())
			{
				DataRow rawRow = db.ExecuteRow(sql, identity);
				if (rawRow == null) return false;
				DataRowHelper row = new DataRowHelper(rawRow);
				policyID = row.GetInt("MobileDevicePolicySettings_Idn", 0);
				return true;
			}
		}

		/// <summary>
		/// Chooses update or insert by whether a row exists, and the id found in poID is not used.
		/// On either path, assigning the default policy id leaves the entry with no row.
		/// </summary>
		public void SetPolicy(int identity, int policyID)
		{
			int poID = 0;
			if (FindPolicy(identity, ref poID))
			{
				OverwritePolicy(identity, policyID);
			}
			else
			{
				AddPolicy(identity, policyID);
			}
		}
	}
}
