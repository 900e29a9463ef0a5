/*
 * Holds password rules for a device policy: failure and lock limits, expiry, history, minimum
 * counts of each character kind, and a minimum quality. Only one may appear in a policy. Every
 * rule starts at zero or Unspecified, and the setters accept any int, since nothing here checks
 * ranges.
 */
using System;
using System.Runtime.Serialization;
using Mobile.Public.Configurations;
using Mobile.Public;
using System.Xml.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class PasswordConfig : DeviceConfig
    {
        public const String ConfigName = "ConfigType_Password";
        public const bool MultipleAllowedPerPolicy = false;
        /// <summary>
        /// Not a DataMember, so WCF messages omit it, but XmlSerializer still writes it because it
        /// is a public field.
        /// </summary>
        public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;

        /// <summary>
        /// XmlSerializer runs this before reading, so an element missing from stored XML keeps the
        /// value set here. DataContractSerializer skips this constructor.
        /// </summary>
        public PasswordConfig()
        {
            // user friendly defaults
            MaxFailuresForWipe = 0;
            MaxSecondsToLock = 0;
            ExpirationTimeout = 0;
            HistoryLength = 0;
            MinLength = 0;
            MinLetters = 0;
            MinLowerCase = 0;
            MinNonLetters = 0;
            MinNumeric = 0;
            MinSymbols = 0;
            MinUpperCase = 0;
            MinQuality = PasswordQuality.Unspecified;
        }

        /// <summary>
        /// Name and Description hold resource keys in the DeviceConfigProperties table, the same
        /// pattern every property here follows.
        /// </summary>
        [GlobalizedProperty("PasswordConfig_MaxFailuresForWipe_Name", Description = "PasswordConfig_MaxFailuresForWipe_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MaxFailuresForWipe { get; set; }

        /// <summary>
        /// The key says MaxTimeToLock while the property is MaxSecondsToLock. The attribute carries
        /// the key separately from the property name, so renaming one leaves the other unchanged.
        /// </summary>
        [GlobalizedProperty("PasswordConfig_MaxTimeToLock_Name", Description = "PasswordConfig_MaxTimeToLock_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MaxSecondsToLock { get; set; }

        [GlobalizedProperty("PasswordConfig_ExpirationTimeout_Name", Description = "PasswordConfig_ExpirationTimeout_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int ExpirationTimeout { get; set; }

        [GlobalizedProperty("PasswordConfig_HistoryLength_Name", Description = "PasswordConfig_HistoryLength_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int HistoryLength { get; set; }

        [GlobalizedProperty("PasswordConfig_MinLength_Name", Description = "PasswordConfig_MinLength_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinLength { get; set; }


        [GlobalizedProperty("PasswordConfig_MinLetters_Name", Description = "PasswordConfig_MinLetters_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinLetters { get; set; }

        [GlobalizedProperty("PasswordConfig_MinLowerCase_Name", Description = "PasswordConfig_MinLowerCase_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinLowerCase { get; set; }

        [GlobalizedProperty("PasswordConfig_MinNonLetters_Name", Description = "PasswordConfig_MinNonLetters_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinNonLetters { get; set; }


        [GlobalizedProperty("PasswordConfig_MinNumeric_Name", Description = "PasswordConfig_MinNumeric_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinNumeric { get; set; }
 
        [GlobalizedProperty("PasswordConfig_MinSymbols_Name", Description = "PasswordConfig_MinSymbols_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinSymbols { get; set; }

        [GlobalizedProperty("PasswordConfig_MinUpperCase_Name", Description = "PasswordConfig_MinUpperCase_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public int MinUpperCase { get; set; }

        /// <summary>
        /// The one rule that is not an integer; its default is Unspecified rather than zero.
        /// </summary>
        [GlobalizedProperty("PasswordConfig_MinQuality_Name", Description = "PasswordConfig_MinQuality_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public PasswordQuality MinQuality { get; set; }

        #region implement DeviceConfig
        public override string ConfigTypeName()
        {
            return ConfigName;
        }
        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }
        /// <summary>
        /// Returns the TargetedDevice field as it stands; no constructor here assigns it.
        /// </summary>
        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return TargetedDevice;
        }
        #endregion

    }
}
