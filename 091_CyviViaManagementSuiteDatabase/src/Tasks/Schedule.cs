/*
 * Reads the scheduled executables (snap-ins) of LD_SCHEDULE_EXE: by id, or by name.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database.Tasks
{
    public class Schedule
    {
        /// <summary>
        /// Throws NotFoundException when no executable has that id.
        /// </summary>
        public static void FindSnapinWithExeId(CyviViaDatabase database, int exeId, out SNAPIN_DATA snapinData)
        {
            DataRow row = database.ExecuteRow("LD_SCHEDULE_EXE", exeId);
            if (row == null)
            {
                throw new NotFoundException("LD_SCHEDULE_EXE", exeId);
            }
            snapinData = GetSnapinDataFromRow(row);
        }

        /// <summary>
        /// The executable of that name; exeid stays 0 when there is none.
        /// </summary>
        public static SNAPIN_DATA FindSnapin(CyviViaDatabase database, string snapinName)
        {
            DataRow row = database.ExecuteRowP("SELECT * FROM LD_SCHEDULE_EXE WHERE EXE_NAME = ?", snapinName);
            return row == null ? new SNAPIN_DATA() : GetSnapinDataFromRow(row);
        }

        /// <summary>
        /// Adds the executable of that name, or points the one there at exeUNC and clsID.
        /// </summary>
        public static void RegisterTaskSnapin(CyviViaDatabase database, string snapinName, string exeUNC, string clsID)
        {
            if (database.ExecuteNonQueryP("UPDATE LD_SCHEDULE_EXE SET EXE_UNC = ?, EXE_CLSID = ? WHERE EXE_NAME = ?", exeUNC, clsID, snapinName) == 0)
                database.ExecuteInsertP("LD_SCHEDULE_EXE", new string[] { "EXE_NAME", "EXE_UNC", "EXE_CLSID" }, new object[] { snapinName, exeUNC, clsID });
        }

        private static SNAPIN_DATA GetSnapinDataFromRow(DataRow row)
        {
            SNAPIN_DATA snapinData = new SNAPIN_DATA();
            snapinData.exeid = Convert.ToInt32(row["LD_SCHEDULE_EXE_IDN"]);
            snapinData.szSnapinName = row["EXE_NAME"].ToString().Trim();
            snapinData.szExeUNC = row["EXE_UNC"].ToString().Trim();
            snapinData.szClsID = row["EXE_CLSID"].ToString().Trim();
            return snapinData;
        }
    }
}
