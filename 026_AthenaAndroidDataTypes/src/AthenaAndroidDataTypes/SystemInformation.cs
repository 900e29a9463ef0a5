/*
 * Gathers a snapshot of one device's host, hardware, clock, locale, screen, storage, battery,
 * mobile and Wi-Fi state into flat public fields, grouped by the blank lines below.
 * SystemInformationSample carries exactly one of these. Value-type fields keep their defaults,
 * zero or DateTime.MinValue, when nothing assigns them, so a zero cannot mark a missing reading.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("SystemInformation", "urn:Recorder")]
    public class SystemInformation
    {
        public String HostName;
        public String HostVersion;
        
        /// <summary>
        /// These repeat the DeviceID, DevicePhone and DeviceSerial fields of the sample wrapper,
        /// and nothing here keeps the two copies equal.
        /// </summary>
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String DeviceCPU;
        public String DeviceBuild;
        public String DeviceLevel;
        public String DeviceModel;
        public String DeviceVersion;
        public String DeviceFlags;
        public String AndroidID;
        
        public DateTime DeviceTime;
        public String TimeZoneID;
        public String TimeZoneName;
        public Int32 TimeZoneOffset;
        public Int64 AwakeTime;
        public Int64 ElapsedTime;
        
        public String LocaleID;
        public String LocaleLanguage;
        public String LocaleCountry;
        public String LocaleVariant;
        public String LocaleLanguageName;
        public String LocaleCountryName;
        public String LocaleVariantName;
        
        public Int32 ScreenWidth;
        public Int32 ScreenHeight;
        public Int32 ScreenDensity;
        
        /// <summary>
        /// Storage figures are Int64, wider than the Int32 screen and battery fields, so values
        /// past the Int32 range still fit.
        /// </summary>
        public Int64 InternalStorageFree;
        public Int64 InternalStorageTotal;
        public Int64 ExternalStorageFree;
        public Int64 ExternalStorageTotal;
        
        public Int32 BatteryLevel;
        public Int32 BatteryVoltage;
        public Int32 BatteryTemperature;
        public String BatteryType;
        public String BatteryStatus;
        public String BatteryHealth;
        public String ExternalPower;
        
        public String MobilePhoneType;
        public String MobileEquipmentID;
        public String MobileSubscriberID;
        public String MobileOperatorCode;
        public String MobileOperatorName;
        public String MobileNetworkType;
        public String MobileNetworkState;
        public String MobileServiceState;
        /// <summary>
        /// The only Boolean here; its default is false, so false also stands for a value that was
        /// never set.
        /// </summary>
        public Boolean MobileServiceRoaming;
        public Int32 MobileSignalStrength;
        
        public String WifiState;
        public String WifiAdapterID;
        public String WifiNetworkID;
        public String WifiNetworkName;
        public Int32 WifiLinkSpeed;
        public Int32 WifiSignalStrength;
    }
}
