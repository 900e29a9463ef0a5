/*
 * Serves mobile device and iOS profile inventory as ASMX web methods, plus one write that marks a
 * device unmanaged. Every call builds its own DataServices, whose constructor fetches a database
 * instance from DBProvider. It then runs one query, with values passed as separate arguments to
 * ExecuteDataTable or ExecuteNonQuery, and copies the rows into a count, DeviceInfo,
 * InventoryProfileInfo or strings. No state survives between calls, so the methods can be invoked
 * in any order. Query and parse failures are rethrown unchanged, while an empty result yields
 * zero, an empty list or a blank DeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.ComponentModel;

using CyviVia.DataServices;
using System.Data;

namespace SyvoNix
{
    [ToolboxItem(false)]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [WebService(Namespace = "http://tempuri.org/")]
    public class LDData : System.Web.Services.WebService
    {
        #region selected methods
        /// <summary>
        /// Counts identity rows for one platform type; zero comes back when the table is null or
        /// empty.
        /// </summary>
        [WebMethod]
        public int GetDeviceCount(int platformtype)
        {
            int deviceCount = 0;
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                // The platform type travels as an argument, not as text inside the SQL.
                dtable = ds.DB.ExecuteDataTable("SELECT Count(*) AS Count FROM O_MobileIdentity WHERE PlatformType=?", platformtype);
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace, and the caller receives the
                // exception since nothing here recovers from it.
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    DataRow row = dtable.Rows[i];
                    // Unboxing with (int) needs the provider to return the count as a 32-bit
                    // integer; any other numeric type throws InvalidCastException.
                    deviceCount = (int)row["Count"];
                }
            }
            return deviceCount;
        }

        /// <summary>
        /// Pages in memory: every row for the platform is fetched, then only the slice from start
        /// up to start+count is converted.
        /// </summary>
        [WebMethod]
        public List<DeviceInfo> GetDevices(int platformtype, int start, int count)
        {
            List<DeviceInfo> deviceList = new List<DeviceInfo>();
            DeviceInfo deviceInfo = null;
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                dtable = ds.DB.ExecuteDataTable("SELECT Computer_Idn,DeviceID,PlatformType,UDID,UserID,MdmMagic,MdmDeviceToken FROM O_MobileIdentity WHERE PlatformType=?", platformtype);
            }
            catch (Exception ex)
            {
                throw;
            }

            // A start at or past the row count skips the loop and returns an empty list instead of
            // indexing out of range.
            if (dtable != null && dtable.Rows.Count > 0 && start < dtable.Rows.Count)
            {
                // Example: 25 rows, start 20, count 10 gives maxrows = min(25, 30) = 25, so rows
                // 20 to 24 come back (five devices); count 0 returns nothing.
                for (Int32 i = start, maxrows = (int)Math.Min(dtable.Rows.Count, start+count); i < maxrows; i++)
                {
                    deviceInfo = new DeviceInfo();

                    DataRow row = dtable.Rows[i];

                    // PlatformType is unboxed directly and needs an int column, while the string
                    // fields use ToString, so a DBNull becomes an empty string.
                    deviceInfo.PlatformType = (int)row["PlatformType"];
                    deviceInfo.ComputerId = row["Computer_Idn"].ToString();
                    deviceInfo.DeviceId = row["DeviceID"].ToString();
                    deviceInfo.Udid = row["UDID"].ToString();
                    deviceInfo.UserId = row["UserID"].ToString();
                    deviceInfo.Magic = row["MdmMagic"].ToString();
                    deviceInfo.Token = row["MdmDeviceToken"].ToString();

                    deviceList.Add(deviceInfo);
                }
            }
            return deviceList;
        }

        /// <summary>
        /// Looks up one iOS device by DeviceID. When nothing matches, the same pre-built DeviceInfo
        /// is returned with null fields and PlatformType 0, which is how callers can tell "not
        /// found".
        /// </summary>
        [WebMethod]
        public DeviceInfo GetDeviceByDeviceId(String deviceId)
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                dtable = ds.DB.ExecuteDataTable("SELECT Computer_Idn,DeviceID,PlatformType,UDID,UserID,MdmMagic,MdmDeviceToken FROM O_MobileIdentity WHERE DeviceID=? AND PlatformType=?", deviceId, 4); //4 is iPad. IOS 
            }
            catch (Exception ex)
            {
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                // Each matching row overwrites the same object, so if several rows share the id,
                // the last one returned wins.
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    DataRow row = dtable.Rows[i];

                    // Set from the constant rather than the row, since the query already restricts
                    // rows to that platform.
                    deviceInfo.PlatformType = 4;
                    deviceInfo.ComputerId = row["Computer_Idn"].ToString();
                    // Echoes the argument instead of reading the DeviceID column.
                    deviceInfo.DeviceId = deviceId;
                    deviceInfo.Udid = row["UDID"].ToString();
                    deviceInfo.UserId = row["UserID"].ToString();
                    deviceInfo.Magic = row["MdmMagic"].ToString();
                    deviceInfo.Token = row["MdmDeviceToken"].ToString();
                }
            }
            return deviceInfo;
        }

        /// <summary>
        /// Same lookup as GetDeviceByDeviceId but keyed on UDID, with the same blank result when no
        /// row matches.
        /// </summary>
        [WebMethod]
        public DeviceInfo GetDeviceByUdId(String udId)
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                dtable = ds.DB.ExecuteDataTable("SELECT Computer_Idn,DeviceID,PlatformType,UDID,UserID,MdmMagic,MdmDeviceToken FROM O_MobileIdentity WHERE UDID=? AND PlatformType=?", udId, 4); //4 is iPad. IOS 
            }
            catch (Exception ex)
            {
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    DataRow row = dtable.Rows[i];

                    deviceInfo.PlatformType = 4;
                    deviceInfo.ComputerId = row["Computer_Idn"].ToString();
                    deviceInfo.DeviceId = row["DeviceID"].ToString();
                    // Echoes the caller's udId rather than the stored UDID value.
                    deviceInfo.Udid = udId;
                    deviceInfo.UserId = row["UserID"].ToString();
                    deviceInfo.Magic = row["MdmMagic"].ToString();
                    deviceInfo.Token = row["MdmDeviceToken"].ToString();
                }
            }
            return deviceInfo;
        }
        
        /// <summary>
        /// Same lookup keyed on the numeric Computer_Idn, which callers pass as text.
        /// </summary>
        [WebMethod]
        public DeviceInfo GetDeviceByComputerId(String computerId)
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                // Inside the try, so a null, non-numeric or out-of-range id surfaces as the parse
                // exception rethrown below.
                int c_id = int.Parse(computerId);

                dtable = ds.DB.ExecuteDataTable("SELECT Computer_Idn,DeviceID,PlatformType,UDID,UserID,MdmMagic,MdmDeviceToken FROM O_MobileIdentity WHERE Computer_Idn=? AND PlatformType=?", c_id, 4); //4 is iPad. IOS 
            }
            catch (Exception ex)
            {
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    DataRow row = dtable.Rows[i];

                    deviceInfo.PlatformType = 4;
                    // Keeps the caller's string as given: "0042" parses to 42 and matches that
                    // row, but ComputerId still reads "0042".
                    deviceInfo.ComputerId = computerId;
                    deviceInfo.DeviceId = row["DeviceID"].ToString();
                    deviceInfo.Udid = row["UDID"].ToString();
                    deviceInfo.UserId = row["UserID"].ToString();
                    deviceInfo.Magic = row["MdmMagic"].ToString();
                    deviceInfo.Token = row["MdmDeviceToken"].ToString();
                }
            }
            return deviceInfo;
        }
        
        /// <summary>
        /// Lists the profiles on one computer whose ProfileUUID matches the LIKE prefix pattern (%
        /// matches any tail), each flagged Signed or not.
        /// </summary>
        [WebMethod]
        public List<InventoryProfileInfo> GetInventoryProfileList(String computerId)
        {
            List<InventoryProfileInfo> profileList = new List<InventoryProfileInfo>();
            InventoryProfileInfo profileInfo = null;

            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                int c_id = int.Parse(computerId);

                dtable = ds.DB.ExecuteDataTable("SELECT PayloadIdentifier,PayloadUUID FROM O_MobileIosProfile WHERE Computer_Idn=? AND ProfileUUID LIKE 'Athena+LD+%'", c_id);
            }
            catch (Exception ex)
            {
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    profileInfo = new InventoryProfileInfo();

                    DataRow row = dtable.Rows[i];

                    profileInfo.ProfileIdentifier = row["PayloadIdentifier"].ToString();
                    profileInfo.ProfileUUID = row["PayloadUUID"].ToString();
                    // Signed is true only when the UUID starts with the longer prefix that carries
                    // the extra S+ segment after the filtered prefix.
                    profileInfo.Signed = profileInfo.ProfileUUID.StartsWith("Athena+LD+S+");
                    profileList.Add(profileInfo);
                }
            }
            return profileList;
        }
        
        /// <summary>
        /// Returns the provisioning profile UUIDs of one computer that also appear as a PayloadUUID
        /// in O_ProfileConfigItem.
        /// </summary>
        [WebMethod]
        public List<String> GetInventoryProvisionProfiles(String computerId)
        {
            List<String> pps = new List<String>();
            DataServices ds = new DataServices();

            DataTable dtable = null;

            try
            {
                int c_id = int.Parse(computerId);

                // The comma join yields one row per matching config item, so a UUID present in
                // several config items is listed more than once.
                dtable = ds.DB.ExecuteDataTable("SELECT IPP.ProfileUUID FROM O_MobileIosProvisioningProfile AS IPP, O_ProfileConfigItem AS CPP WHERE IPP.Computer_Idn=? AND IPP.ProfileUUID=CPP.PayloadUUID", c_id);
            }
            catch (Exception ex)
            {
                throw;
            }

            if (dtable != null && dtable.Rows.Count > 0)
            {
                for (Int32 i = 0; i < dtable.Rows.Count; i++)
                {
                    DataRow row = dtable.Rows[i];

                    // Only the UUID is returned; no other column is read.
                    pps.Add(row["ProfileUUID"].ToString());
                }
            }
            return pps;
        }
        #endregion
        #region 
        
        [WebMethod]
        public int SetDeviceUnmanaged(string token)
        {
            // The device holding the MDM token is no longer managed nor registered; answers the
            // number of devices changed.
            DataServices ds = new DataServices();
            // Both flags are cleared in a single UPDATE. No try block wraps it, so database errors
            // reach the caller directly, and a token matching no row returns 0.
            return ds.DB.ExecuteNonQuery("UPDATE O_MobileIdentity SET Managed=0, Registered=0 WHERE MdmDeviceToken=?", token);
        }
        #endregion
    }
}
