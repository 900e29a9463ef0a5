/*
 * Static pass-throughs for iOS enrollment settings and payload lists: every method fetches the
 * DevicePolicySettingsDb instance and forwards its argument unchanged, returning the result as is,
 * so the class holds no state of its own.
 */
using System.Collections.Generic;

using Mobile.Business.Database;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.Profiles;

namespace Mobile.Business
{
    #region View::View Helper Class Library

    #region Class::IOSEnrollmentProfileSettings

    /// <summary>
    /// Class::IOSEnrollmentProfileSettings
    /// </summary>
    public class IOSEnrollmentProfileSettings
    {
        /// <summary>
        /// Settings are read by identity, while the update takes the settings object alone.
        /// </summary>
        public static iOSEnrollmentSettings GetIOSEnrollmentSettings(int identity)
        {
            return DevicePolicySettingsDb.GetInstance().GetIOSEnrollmentSettings(identity);
        }

        public static void UpdateIOSEnrollmentSettings(iOSEnrollmentSettings settings)
        {
            DevicePolicySettingsDb.GetInstance().UpdateIOSEnrollmentSettings(settings);
        }

        
        #region Payloads

        public static List<GeneralDeviceConfigInfo> GetCertificatePayloads(CertificatePayloadTypes.PayloadType type)
        {
            return DevicePolicySettingsDb.GetInstance().GetCertificatePayloads(type);
        }

        /// <summary>
        /// filtered is passed straight through; its effect lies in the database method.
        /// </summary>
        public static List<GeneralDeviceConfigInfo> GetiOSPayloads(bool filtered)
        {
            return DevicePolicySettingsDb.GetInstance().GetiOSPayloads(filtered);
        }

        /// <summary>
        /// Reads the enrollment payload names for an identity; UpdateEnrollmentPayloads takes only
        /// the list, with no identity.
        /// </summary>
        public static List<string> GetEnrollmentPayloads(int identity)
        {
            return DevicePolicySettingsDb.GetInstance().GetEnrollmentPayloads(identity);
        }

        public static void UpdateEnrollmentPayloads(List<string> payloads)
        {
            DevicePolicySettingsDb.GetInstance().UpdateEnrollmentPayloads(payloads);
        }

        #endregion
    }

    #endregion

    #endregion
}
