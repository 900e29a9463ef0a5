/*
 * Stores the device allow and block lists for each mailbox exception in MobileMailboxRuleList.
 * Each row holds one device ID and a Permission stored as the text name of an EnumPermission
 * value. Reading returns both lists, and writing replaces the whole set for one exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.DataServices;
using System.Data;


namespace Mobile.Business.Database
{
	public class MailboxRuleListDb : IMailboxRuleListDb
	{
		#region IMailboxRuleListDb Members

		public static IMailboxRuleListDb GetInstance()
		{
			return new MailboxRuleListDb();
		}

        /// <summary>
        /// Runs the same query twice, first for Allow and then for Block, and returns the device
        /// IDs in two arrays. Rows with any other Permission text appear in neither array.
        /// </summary>
        public Mobile.Public.ActiveSyncDevicePermissionData GetMailboxRuleList(int exceptionIdn)
        {
            Mobile.Public.ActiveSyncDevicePermissionData data = new Mobile.Public.ActiveSyncDevicePermissionData();
            List<String> allowedIds = new List<String>();
            List<String> deniedIds = new List<String>();

            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                String query = @"select DeviceID from MobileMailboxRuleList where MobileMailboxException_Idn = ? and Permission = ?";
                DataTable table = database.ExecuteDataTable(query, exceptionIdn, EnumPermission.Allow.ToString());
                foreach (DataRow row in table.Rows)
                {
                    DataRowHelper helper = new DataRowHelper(row);
                    allowedIds.Add(helper.GetString("DeviceID"));
                }
                table = database.ExecuteDataTable(query, exceptionIdn, EnumPermission.Block.ToString());
                foreach (DataRow row in table.Rows)
                {
                    DataRowHelper helper = new DataRowHelper(row);
                    deniedIds.Add(helper.GetString("DeviceID"));
                }
            }

            data.AllowedDeviceIDs = allowedIds.ToArray();
            data.DeniedDeviceIDs = deniedIds.ToArray();

            return data;
        }

        /// <summary>
        /// Removes every rule for the exception. MailboxExceptionDb calls this before deleting an
        /// exception row.
        /// </summary>
        public void ClearMailboxRuleList(int exceptionIdn)
        {
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                database.ExecuteNonQuery(@"DELETE FROM MobileMailboxRuleList where MobileMailboxException_Idn = ?", exceptionIdn);
            }
        }

        /// <summary>
        /// Replaces the list by clearing it and then inserting one row per ID. The clear runs on
        /// its own database instance, so if an insert fails the old rules are already gone and only
        /// some new rows exist. A device listed in both arrays gets an Allow row and a Block row.
        /// Both arrays must be non-null for the foreach loops.
        /// </summary>
        public void UpdateMailboxRuleList(int exceptionIdn, Mobile.Public.ActiveSyncDevicePermissionData data)
        {
            String sqlInsert = @"insert into MobileMailboxRuleList (MobileMailboxException_Idn, DeviceID, Permission) values (?, ? , ?)";
            // first clear old list
            ClearMailboxRuleList(exceptionIdn);
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                foreach (String id in data.AllowedDeviceIDs)
                {
                    database.ExecuteNonQuery(sqlInsert, exceptionIdn, id, EnumPermission.Allow.ToString());
                }

                foreach (String id in data.DeniedDeviceIDs)
                {
                    database.ExecuteNonQuery(sqlInsert, exceptionIdn, id, EnumPermission.Block.ToString());
                }
            }
        }

        #endregion
    }
}
