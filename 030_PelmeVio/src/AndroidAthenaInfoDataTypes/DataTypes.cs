/*
 * Defines plain data records for a managed Android device: the enrolment record kept in the local
 * database, the inventory parsed from its stored XML, and the sample envelopes that wrap app
 * lists, collector status, config settings, log events, system information, policy status and
 * accounts. Every class has only public fields and is marked Serializable. Each sample type also
 * has a SoapType name in the urn:Recorder namespace, so a SOAP-encoded XmlSerializer writes fixed
 * type names. All the sample envelopes share the same header fields and differ only in the type of
 * SampleData, so code that handles one can handle the others the same way.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Web;

namespace PelmeVio.AndroidAthenaInfoDataTypes
{   
    /// <summary>
    /// One row of the Device table as built by ReadSerialized.ReadFileInfo. The inventory is held
    /// as a nested object, so serializing a record writes both together.
    /// </summary>
    [Serializable()]
	public class AndroidAthenaDeviceRecord
	{
		public string DeviceID;
		public string UDID;
   	    public string UserID;
        public string Domain;
		public string Email;
		public int PlatformType;
		public string ManagementServer;
		/// <summary>
		/// ReadFileInfo stores 0 here when the Enrolled column is DBNull, so 0 covers both a stored
		/// zero and a missing value.
		/// </summary>
		public int Enrolled;
		public bool Managed;
		public bool Registered;
		/// <summary>
		/// ReadFileInfo sets this to an empty string, not null, when the column is DBNull.
		/// AuthToken below gets the same substitution.
		/// </summary>
		public string AgentToken;
        public string AuthToken;
        public string MDMToken;
        public string MDMMagic;
        public string UnlockToken;
        /// <summary>
        /// ReadFileInfo leaves this null when LoadInventory fails, but it still returns the rest of
        /// the record. Check it before use.
        /// </summary>
        public AndroidAthenaInventory InventoryData;
    }
    
    /// <summary>
    /// LoadInventory fills these fields from the first XML element with the matching name. The
    /// lower-case field names mirror those element names, except isManaged and isRegistered, which
    /// come from the elements managed and registered. An absent element leaves its field at the
    /// type default: null, false or 0.
    /// </summary>
    [Serializable()]
    public class AndroidAthenaInventory
    {
        public string app_name;
        public string app_version;
        public string device_id;
        public string device_phone;
        public string device_serial;
        public string device_cpu;
        public string device_build;
        public string device_level;
        public string device_model;
        public string device_version;
        public string device_flags;
        public string android_id;
        public string user_locale;
        public string user_email;
        public string inet_addresses;
        public bool jailbreakFlag;
        public bool eulaFlag;
        public bool validDevice;
        public bool validOS;
        public bool validUser;
        /// <summary>
        /// LoadInventory parses this with Convert.ToInt16, so the int field only ever receives
        /// values from -32768 to 32767. Larger text makes the whole inventory load return null.
        /// </summary>
        public int agentStatus;
        public bool isManaged;
        public bool isRegistered;
    }

    /// <summary>
    /// SoapType fixes the SOAP type name and namespace independently of the CLR class name, so
    /// renaming the class leaves the serialized name unchanged but editing the attribute changes
    /// it.
    /// </summary>
    [Serializable()]
    [SoapType("AppInfo", "urn:Recorder")]
    public class AppInfo
    {
        public string PackageName;
        public int VersionCode;
        public string VersionName;
        public DateTime FirstInstall;
        public DateTime LastUpdate;
        public string AppName;
        public string DataPath;
        public string SourcePath;
        public string PublicPath;
        public int TargetLevel;
        public string[] Permissions;
        public int CodeSize;
        public int DataSize;
        public int CacheSize;
    }
    
    /// <summary>
    /// Every Sample class has this same layout: SampleTime, the three device identifiers and
    /// ErrorType/ErrorText form the header, and SampleData holds the payload. Here the payload is
    /// one AppInfo per application.
    /// </summary>
    [Serializable()]
    [SoapType("AppListSample", "urn:Recorder")]
    public class AppListSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public AppInfo[] SampleData;
    }

    /// <summary>
    /// A snapshot of the collector itself. Operations holds one OperationStatus entry per sampling
    /// operation it reports.
    /// </summary>
    [Serializable()]
    [SoapType("CollectorStatus", "urn:Recorder")]
    public class CollectorStatus
    {
        public DateTime LocalTime;
        public long StoreSize;
        public OperationStatus[] Operations;
    }

    /// <summary>
    /// Describes one sampling operation's schedule (SampleInterval, UploadInterval) and its upload
    /// bookkeeping. LastUploadAttempt and LastUploadSuccess are separate times, so the two can
    /// differ.
    /// </summary>
    [Serializable()]
    [SoapType("OperationStatus", "urn:Recorder")]
    public class OperationStatus
    {
        public string OperationID;
        public string SampleSource;
        public string SampleParams;
        public long SampleInterval;
        public long UploadInterval;
        public DateTime LastSampleTime;
        public DateTime LastUploadAttempt;
        public string LastUploadResult;
        public DateTime LastUploadSuccess;
        public int QueuedSampleCount;
    }

    [Serializable()]
    [SoapType("CollectorStatusSample", "urn:Recorder")]
    public class CollectorStatusSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public CollectorStatus SampleData;
    }

    /// <summary>
    /// A single key/value pair. ConfigSettingsSample carries an array of these, and nothing here
    /// stops two entries from sharing the same Key.
    /// </summary>
    [Serializable()]
    [SoapType("ConfigSetting", "urn:Recorder")]
    public class ConfigSetting
    {
        public string Key;
        public string Value;
    }
	
    [Serializable()]
    [SoapType("ConfigSettingsSample", "urn:Recorder")]
    public class ConfigSettingsSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public ConfigSetting[] SampleData;
    }

    /// <summary>
    /// Level is a plain int, and this type enforces no range on it.
    /// </summary>
    [Serializable()]
    [SoapType("LogEvent", "urn:Recorder")]
    public class LogEvent
    {
        public DateTime Time;
        public int Level;
        public string Source;
        public string Message;
    }

    [Serializable()]
    [SoapType("LogEventsSample", "urn:Recorder")]
    public class LogEventsSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public LogEvent[] SampleData;
    }

    /// <summary>
    /// Many of these fields repeat the device_* values of AndroidAthenaInventory under PascalCase
    /// names (DeviceCPU, DeviceBuild, AndroidID and so on). The two are separate types, and nothing
    /// in these records copies one into the other.
    /// </summary>
    [Serializable()]
    [SoapType("SystemInformation", "urn:Recorder")]
    public class SystemInformation
    {
        public string HostName;
        public string HostVersion;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string DeviceCPU;
        public string DeviceBuild;
        public string DeviceLevel;
        public string DeviceModel;
        public string DeviceVersion;
        public string DeviceFlags;
        public string AndroidID;
        public DateTime DeviceTime;
        public string TimeZoneID;
        public string TimeZoneName;
        public int TimeZoneOffset;
        public long AwakeTime;
        public long ElapsedTime;
        public string LocaleID;
        public string LocaleLanguage;
        public string LocaleCountry;
        public string LocaleVariant;
        public string LocaleLanguageName;
        public string LocaleCountryName;
        public string LocaleVariantName;
        public int ScreenWidth;
        public int ScreenHeight;
        public int ScreenDensity;
        /// <summary>
        /// Storage appears as free/total pairs for internal and external storage, each stored as a
        /// long.
        /// </summary>
        public long InternalStorageFree;
        public long InternalStorageTotal;
        public long ExternalStorageFree;
        public long ExternalStorageTotal;
        public int BatteryLevel;
        public int BatteryVoltage;
        public int BatteryTemperature;
        public string BatteryType;
        public string BatteryStatus;
        public string BatteryHealth;
        public string ExternalPower;
        public string MobilePhoneType;
        public string MobileEquipmentID;
        public string MobileSubscriberID;
        public string MobileOperatorCode;
        public string MobileOperatorName;
        public string MobileNetworkType;
        public string MobileNetworkState;
        public string MobileServiceState;
        public bool MobileServiceRoaming;
        public int MobileSignalStrength;
        public string WifiState;
        public string WifiAdapterID;
        public string WifiNetworkID;
        public string WifiNetworkName;
        public int WifiLinkSpeed;
        public int WifiSignalStrength;
    }

    [Serializable()]
    [SoapType("SystemInformationSample", "urn:Recorder")]
    public class SystemInformationSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public SystemInformation SampleData;
    }

    /// <summary>
    /// Same envelope layout as the other samples. The payload is a single PolicyStatus, not an
    /// array.
    /// </summary>
    [Serializable()]
    [SoapType("PolicyStatusSample", "urn:Recorder")]
    public class PolicyStatusSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public PolicyStatus SampleData;
    }
    
    /// <summary>
    /// Settings come in Effective/Requested pairs with matching suffixes, from
    /// MinimumPasswordQuality through DeviceCamerasDisabled. When adding a setting to one group,
    /// add its partner to the other to keep the one-to-one pairing.
    /// </summary>
    [Serializable()]
    [SoapType("PolicyStatus", "urn:Recorder")]
    public class PolicyStatus
    {
        public DateTime CurrentTime;
        public bool IsAdminActive;
        public bool IsPasswordSufficient;
        public int FailedPasswordAttempts;
        public DateTime PasswordExpirationTime;
        public int StorageEncryptionStatus;
        public int EffectiveMinimumPasswordQuality;
        public int EffectiveMinimumPasswordLength;
        public long EffectiveMaximumInactivityTime;
        public int EffectiveMaximumFailedPasswords;
        public long EffectiveMaximumPasswordAge;
        public int EffectivePasswordHistoryLength;
        public int EffectiveStorageEncryptionLevel;
        public int EffectiveMinimumPasswordLetters;
        public int EffectiveMinimumPasswordNumbers;
        public int EffectiveMinimumPasswordSymbols;
        public int EffectiveMinimumPasswordNonLetter;
        public int EffectiveMinimumPasswordUpperCase;
        public int EffectiveMinimumPasswordLowerCase;
        public int EffectiveDeviceCamerasDisabled;
        public int RequestedMinimumPasswordQuality;
        public int RequestedMinimumPasswordLength;
        public long RequestedMaximumInactivityTime;
        public int RequestedMaximumFailedPasswords;
        public long RequestedMaximumPasswordAge;
        public int RequestedPasswordHistoryLength;
        public int RequestedStorageEncryptionLevel;
        public int RequestedMinimumPasswordLetters;
        public int RequestedMinimumPasswordNumbers;
        public int RequestedMinimumPasswordSymbols;
        public int RequestedMinimumPasswordNonLetter;
        public int RequestedMinimumPasswordUpperCase;
        public int RequestedMinimumPasswordLowerCase;
        public int RequestedDeviceCamerasDisabled;
        /// <summary>
        /// An array of strings, independent of the paired settings above.
        /// </summary>
        public string[] ActiveAdmins;
    }

    /// <summary>
    /// The payload is an array with one AuthenticatorInfo per Type/Name pair.
    /// </summary>
    [Serializable()]
    [SoapType("AuthenticatorListSample", "urn:Recorder")]
    public class AuthenticatorListSample
    {
        public DateTime SampleTime;
        public string DeviceID;
        public string DevicePhone;
        public string DeviceSerial;
        public string ErrorType;
        public string ErrorText;
        public AuthenticatorInfo[] SampleData;
    }

    /// <summary>
    /// Groups account strings under one authenticator Type and Name, so accounts are reached
    /// through their authenticator rather than as one flat list.
    /// </summary>
    [Serializable()]
    [SoapType("AuthenticatorInfo", "urn:Recorder")]
    public class AuthenticatorInfo
    {
        public string Type;
        public string Name;
        public string[] Accounts;
    }
}
