/*
 * Implements the WCF contract. The enrollment checks take one of two paths: string device IDs are
 * first turned into a computer IDN through ComputersDb, and IDNs are passed to a new
 * MobileWebService. The profile, payload and enrollment-settings operations each create a new
 * UserPolicyLookup and return its result unchanged. UnManage first writes the Managed column in
 * O_MobileIdentity for the token's rows. It then reads the device ID for the same token and posts
 * the token to that device's command server. No instance state is kept, and each database helper
 * opens and disposes its own instance.
 */
namespace Mobile.MDMSecure
{
    using Mobile.Business.Database;
    using Mobile.Business;
    using Mobile.Diagnostics;
    using RollingLog = Mobile.Diagnostics.RollingLog;
    using Mobile.Public.Profiles;
    using Mobile.Public.Configurations;
    using Mobile.WcfService;

    using CyviVia.DataServices;

    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.Web;
    using System.Data;
    using System.Net;

    /// <summary>
    /// MDMSecure: MDM management benefits available as a Core feature.
    /// </summary>
    public class MDMSecureWebService : IMDMSecureWebService
    {
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Sets the management flag on/off for device with specified MDM token
        /// </summary>
        /// <param name="flag"/>
        /// <param name="mdmToken"/>
        private void SetManagedFlag(int flag, string mdmToken)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // The arguments bind to the ? placeholders in order. Every row with this
                // MdmDeviceToken is updated, and none are when the token has no match.
                db.ExecuteNonQuery("UPDATE O_MobileIdentity SET Managed = ? WHERE MdmDeviceToken = ?", 0, mdmToken);
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Get device id from the MDM registration token
        /// </summary>
        /// <param name="mdmToken"/>
        private string GetDeviceIDFromMDMToken(string mdmToken)
        {
            // Stays null when the query returns no table or no rows, so callers can receive null.
            string strDeviceId = null;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataTable dt = db.ExecuteDataTable("SELECT * from O_MobileIdentity WHERE MdmDeviceToken = ?", mdmToken);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // When several rows share the token, only the first row returned is used.
                    DataRow row = dt.Rows[0];
                    if (row != null)
                    {
                        // Convert.ToString turns a DBNull column into an empty string, not null.
                        strDeviceId = System.Convert.ToString(row["DeviceID"]);
                    }
                }
            }
            return strDeviceId;
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Servicing for enrollment
        ///
        /// </summary>
        /// <returns>
        /// Boolean
        /// </returns>
        public bool DeviceHasEnrolled(string deviceId)
        {
            bool bHasEnrolled = false;
            RollingLog.Log("MDMSecure:DeviceHasEnrolled Enter");

            // If the factory yields no ComputersDb, the method returns false without logging an
            // error.
            IComputersDb computersDB = MobileFactory.Get().ComputersDb;
            if (computersDB != null)
            {
                try
                {
                    // A result of -1 means no computer matched, and the answer stays false.
                    int idn = computersDB.GetComputerIdnForMobileAgentDevice(deviceId);
                    if (idn != -1)
                    {
                        bHasEnrolled = DeviceHasEnrolledIdn(idn);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the IDN lookup or the delegated check are logged and
                    // swallowed, so the caller sees false.
                    RollingLog.Log(ex.Message);
                    Console.WriteLine(ex.Message);
                }
            }

            RollingLog.Log("MDMSecure:DeviceHasEnrolled Exit");

            return bHasEnrolled;
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Servicing for enrollment
        ///
        /// </summary>
        /// <returns>
        /// Boolean
        /// </returns>
        public bool DeviceHasEnrolledIdn(int computerIdn)
        {
            bool bHasEnrolled = false;
            RollingLog.Log("MDMSecure:DeviceHasEnrolledIdn Enter");

            MobileWebService oMobileWebService = new MobileWebService();
            // There is no try here. Called directly as an operation, any exception from
            // MobileWebService reaches the WCF caller; called through DeviceHasEnrolled, it is
            // caught there. Only Enter is logged.
            bHasEnrolled = oMobileWebService.DeviceHasEnrolled(computerIdn);

            return bHasEnrolled;
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Servicing for enrollment
        ///
        /// </summary>
        /// <returns>
        /// Boolean
        /// </returns>
        public bool DeviceHasUnEnrolled(string deviceId)
        {
            bool bHasBeenUnEnrolled = false;
            RollingLog.Log("MDMSecure:DeviceHasUnEnrolled Enter");

            IComputersDb computersDB = MobileFactory.Get().ComputersDb;
            if (computersDB != null)
            {
                try
                {
                    // Resolves the IDN with GetComputerIdnForDevice, not the mobile-agent lookup
                    // used by DeviceHasEnrolled. A result of -1 leaves the answer false.
                    int idn = computersDB.GetComputerIdnForDevice(deviceId);
                    if (idn != -1)
                    {
                        bHasBeenUnEnrolled = DeviceHasUnEnrolledIdn(idn);
                    }
                }
                catch (Exception ex)
                {
                    RollingLog.Log(ex.Message);
                    Console.WriteLine(ex.Message);
                }
            }

            RollingLog.Log("MDMSecure:DeviceHasUnEnrolled Exit");

            return bHasBeenUnEnrolled;
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Servicing for enrollment
        ///
        /// </summary>
        /// <returns>
        /// Boolean
        /// </returns>
        public bool DeviceHasUnEnrolledIdn(int computerIdn)
        {
            bool bHasBeenUnEnrolled = false;
            RollingLog.Log("MDMSecure:DeviceHasUnEnrolledIdn Enter");

            MobileWebService oMobileWebService = new MobileWebService();
            // As with the enrolled check, this has no try and logs no Exit.
            bHasBeenUnEnrolled = oMobileWebService.DeviceHasUnEnrolled(computerIdn);

            return bHasBeenUnEnrolled;
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Servicing for enrollment
        ///
        /// </summary>
        public void DeviceEnrolled(string deviceIdentity)
        {
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Unmanage the device, no longer allow management, we need to inform the MDM Agent to take actions accordingly via push
        /// </summary>
        public void UnManage(string mdmToken)
        {
            // Unmanage the device in the database
            SetManagedFlag(0, mdmToken);

            // Notify the MDM command server, which informs the MdmAgent to take further actions
            //
            string deviceId = GetDeviceIDFromMDMToken(mdmToken);
            // The Managed update does not touch MdmDeviceToken, so running it first does not
            // affect this device ID lookup. The URL is the command-server base for the device plus
            // "/UnmanageDevice": a base B gives B/UnmanageDevice.
            string posturl = string.Format("{0}/UnmanageDevice", MDMDeviceCommandServer.GetMDMCommandServer(deviceId));
            WebClient webclient = new WebClient();
            // UploadStringAsync returns before the post completes, and no completion handler is
            // attached. The operation therefore returns without learning whether the command
            // server received the token.
            webclient.UploadStringAsync(new Uri(posturl), mdmToken);
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Get all device configuration profile IDs
        ///
        /// </summary>
        /// <returns>
        /// GeneralDeviceProfileIDs
        /// </returns>
        public GeneralDeviceProfileIDs MDMDeviceProfileIDs(string deviceIdentity)
        {
            // A new lookup is created per request, so nothing is carried between calls.
            UserPolicyLookup lookup = new UserPolicyLookup();
            RollingLog.Log("MDMSecure:MDMDeviceProfileIDs Enter");

            // Whatever the lookup returns, including null, is serialized back as JSON.
            return lookup.LookupPolicyIDsByDevice(deviceIdentity);
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Get a specific device configuration profile
        /// 
        /// </summary>
        /// <returns>
        /// GeneralDeviceProfile
        /// </returns>
        public GeneralDeviceProfile MDMDeviceProfile(int profileIdentity)
        {
            UserPolicyLookup lookup = new UserPolicyLookup();
            RollingLog.Log("MDMSecure:MDMDeviceProfile Enter");
            
            // The integer profile identity is passed straight through with no range check.
            return lookup.GetPolicy(profileIdentity);
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Get all device configuration profiles
        /// 
        /// </summary>
        /// <returns>
        /// GeneralDeviceProfiles
        /// </returns>
        public GeneralDeviceProfiles MDMDeviceProfiles(string deviceIdentity)
        {
            UserPolicyLookup lookup = new UserPolicyLookup();
            RollingLog.Log("MDMSecure:MDMDeviceProfiles Enter");

            // Returns the full profiles for the device, where MDMDeviceProfileIDs returns only
            // their IDs.
            return lookup.LookupPoliciesByDevice(deviceIdentity);
        }


        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Get the enrollment settings
        /// 
        /// </summary>
        /// <returns>
        /// iOSEnrollmentSettings
        /// </returns>
        public iOSEnrollmentSettings MDMEnrollmentSettings(int enrollmentIdentity)
        {
            UserPolicyLookup lookup = new UserPolicyLookup();
            RollingLog.Log("MDMSecure:MDMEnrollmentSettings Enter");

            // The enrollment identity is passed through unchanged.
            return lookup.GetEnrollmentProfileSettings(enrollmentIdentity);
        }

        //////////////////////////////////////////////////////////////////////////////
        ///
        /// <summary>
        /// Get the general payload
        /// 
        /// </summary>
        /// <returns>
        /// GeneralDeviceConfigInfo
        /// </returns>
        public GeneralDeviceConfigInfo MDMGeneralPayload(string payloadIdentity)
        {
            UserPolicyLookup lookup = new UserPolicyLookup();
            RollingLog.Log("MDMSecure:MDMGeneralPayload Enter");

            // The payload identity string is passed through unchanged, and the lookup's result is
            // returned as is.
            return lookup.GetGeneralPayload(payloadIdentity);
        }
    }
}
