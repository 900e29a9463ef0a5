/*
 * Records a device's security-policy state: admin and password status first, then each limit
 * twice, once as an Effective value and once as a Requested value in the same order, and finally
 * the list of active admins. The paired fields are independent, and nothing in this type compares
 * or reconciles them.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("PolicyStatus", "urn:Recorder")]
    public class PolicyStatus
    {
        public DateTime CurrentTime;
        public Boolean IsAdminActive;
        public Boolean IsPasswordSufficient;
        public Int32 FailedPasswordAttempts;
        /// <summary>
        /// An unset expiration time stays DateTime.MinValue, so that value cannot be told apart
        /// from one that was never reported.
        /// </summary>
        public DateTime PasswordExpirationTime;
        public Int32 StorageEncryptionStatus;
        /// <summary>
        /// The Effective block starts here, and the Requested block below mirrors it field for
        /// field with the same types, so a limit added to one needs its twin in the other to keep
        /// the pairs aligned.
        /// </summary>
        public Int32 EffectiveMinimumPasswordQuality;
        public Int32 EffectiveMinimumPasswordLength;
        public Int64 EffectiveMaximumInactivityTime;
        public Int32 EffectiveMaximumFailedPasswords;
        public Int64 EffectiveMaximumPasswordAge;
        public Int32 EffectivePasswordHistoryLength;
        public Int32 EffectiveStorageEncryptionLevel;
        public Int32 EffectiveMinimumPasswordLetters;
        public Int32 EffectiveMinimumPasswordNumbers;
        public Int32 EffectiveMinimumPasswordSymbols;
        public Int32 EffectiveMinimumPasswordNonLetter;
        public Int32 EffectiveMinimumPasswordUpperCase;
        public Int32 EffectiveMinimumPasswordLowerCase;
        public Int32 EffectiveDeviceCamerasDisabled;
        public Int32 RequestedMinimumPasswordQuality;
        public Int32 RequestedMinimumPasswordLength;
        public Int64 RequestedMaximumInactivityTime;
        public Int32 RequestedMaximumFailedPasswords;
        public Int64 RequestedMaximumPasswordAge;
        public Int32 RequestedPasswordHistoryLength;
        public Int32 RequestedStorageEncryptionLevel;
        public Int32 RequestedMinimumPasswordLetters;
        public Int32 RequestedMinimumPasswordNumbers;
        public Int32 RequestedMinimumPasswordSymbols;
        public Int32 RequestedMinimumPasswordNonLetter;
        public Int32 RequestedMinimumPasswordUpperCase;
        public Int32 RequestedMinimumPasswordLowerCase;
        public Int32 RequestedDeviceCamerasDisabled;
        public String[] ActiveAdmins;
    }
}
