using System;
using CyviVia.DataServices;

namespace Tests.MobileBusinessDatabasePart
{
    /// <summary>
    /// Devices made in the inventory tables the mobility data layer reads (Computer,
    /// Operating_System, MobileDeviceAttributes, O_MobileIdentity), in the database of
    /// db/start-database.sh; the mobility parts' tests share it.
    /// </summary>
    public static class MobileDb
    {
        public static int AddDevice(string deviceId, string os, string owner, string ownership = null, string scanType = "Agentless Mobile",
            string serverType = "Exchange2010", string easId = null, string wipeState = null, string phone = null, string mdmToken = null)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                int idn = Insert(db, "Computer", new[] { "DeviceName", "DisplayName", "Type", "DeviceID", "ScanType", "PrimaryOwner", "RecordDate", "LastUpdInvSvr", "Model" },
                    new object[] { deviceId, deviceId, "Phone", deviceId, scanType, owner, DateTime.UtcNow, DateTime.UtcNow, "Model-" + deviceId });
                Insert(db, "Operating_System", new[] { "Computer_Idn", "OSType" }, new object[] { idn, os });
                Insert(db, "MobileDeviceAttributes",
                    new[] { "Computer_Idn", "MobileIdentity", "DeviceID", "SMTPAddress", "ServerType", "Ownership", "WipeState", "PhoneNumber", "Carrier", "Managed" },
                    new object[] { idn, "identity-" + deviceId, easId ?? deviceId, owner, serverType, ownership, wipeState, phone, "carrier1", 0 });
                Insert(db, "O_MobileIdentity", new[] { "Computer_Idn", "DeviceID", "EASID", "PhoneNumber", "MdmDeviceToken", "Managed" },
                    new object[] { idn, deviceId, easId ?? deviceId, phone, mdmToken, mdmToken != null ? 1 : 0 });
                return idn;
            }
        }

        /// <summary>
        /// An INSERT with null values written as NULL, returning the new Computer_Idn for the
        /// Computer table. IDatabase.ExecuteInsert is not used: each call leaves one connection
        /// open (the Database's Schema helper is never disposed), and the database has 100.
        /// </summary>
        static int Insert(IDatabase db, string table, string[] columns, object[] values)
        {
            var args = new System.Collections.Generic.List<object>();
            var marks = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                marks[i] = values[i] == null ? "NULL" : "?";
                if (values[i] != null)
                    args.Add(values[i]);
            }
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", marks) + ")";
            if (table == "Computer")
                return Convert.ToInt32(db.ExecuteScalar(sql + " RETURNING Computer_Idn", args.ToArray()));
            db.ExecuteNonQuery(sql, args.ToArray());
            return 0;
        }

        public static void DeleteDevice(int idn)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                foreach (string table in new[] { "Computer", "Operating_System", "MobileDeviceAttributes", "O_MobileIdentity" })
                    db.ExecuteNonQuery("DELETE FROM " + table + " WHERE Computer_Idn = ?", idn);
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
                return db.ExecuteScalar(sql, args);
        }

        public static void Execute(string sql, params object[] args)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
                db.ExecuteNonQuery(sql, args);
        }
    }
}
