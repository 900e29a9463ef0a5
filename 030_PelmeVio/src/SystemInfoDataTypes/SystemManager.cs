/*
 * Defines the XML-serializable shapes of a device system-information sample and reads an array of
 * them from a stream. ReadSystemInfo deserializes the whole stream as Sample[]. Each Sample
 * carries identity fields plus a GetSystemInfoMethod whose Results is a SystemInfo and a
 * GetValueMethod whose Results is a Value. Both method classes inherit a method name, an error
 * code and an error message from SystemManagerMethod. Public fields map to XML elements of the
 * same name, and an element absent from the input leaves its field at the default value.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using PelmeVio;

namespace PelmeVio.SystemInfoDataTypes
{
    /// <summary>
    /// Shared fields for the per-method results inside a Sample. Being abstract, it is only ever
    /// filled through GetSystemInfoMethod or GetValueMethod.
    /// </summary>
    [System.Serializable()]
    public abstract class SystemManagerMethod
    {
        public string MethodName;

        public int ErrorCode;
        public string ErrorMessage;
    }

    /// <summary>
    /// Flat record of device readings. Most numeric fields have a String twin that deserialization
    /// fills from its own element, so neither is derived from the other and they can disagree.
    /// </summary>
    [System.Serializable()]
    public class SystemInfo
    {

        public string OEMInfo;
        public string PlatformType;

        public int ProcessorArchitecture;
        public string ProcessorArchitectureString;

        public int ProcessorType;
        public string ProcessorTypeString;

        public int ProcessorLevel;
        public int ProcessorRevision;

        public int OsMajorVersion;
        public int OsMinorVersion;
        public int OsBuildNumber;
        public string OsVersionString;

        public int OsPlatformId;
        public string OsPlatformIdString;

        public string OsCsdVersion;

        public int AthenaMajorVersion;
        public int AthenaMinorVersion;
        public int AthenaBuildNumber;
        public string AthenaVersionString;

        public int ACLineStatus;
        public string ACLineStatusString;

        public int BatteryFlag;
        public string BatteryFlagString;

        public int BatteryLifePercent;
        public string BatteryLifePercentString;

        public int BatteryLifeTime;
        public string BatteryLifeTimeString;

        public int BatteryFullLifeTime;
        public string BatteryFullLifeTimeString;

        public int BackupBatteryFlag;
        public string BackupBatteryFlagString;

        public int BackupBatteryLifePercent;
        public string BackupBatteryLifePercentString;

        public int BackupBatteryLifeTime;
        public string BackupBatteryLifeTimeString;

        public int BackupBatteryFullLifeTime;
        public string BackupBatteryFullLifeTimeString;

        public int BatteryVoltage;
        public string BatteryVoltageString;

        public int BatteryCurrent;
        public string BatteryCurrentString;

        public int BatteryAverageCurrent;
        public string BatteryAverageCurrentString;

        public int BatteryAverageInterval;
        public string BatteryAverageIntervalString;

        public int BatterymAHourConsumed;
        public string BatterymAHourConsumedString;

        public int BatteryTemperature;
        public string BatteryTemperatureString;

        public int BackupBatteryVoltage;
        public string BackupBatteryVoltageString;

        public int BatteryChemistry;
        public string BatteryChemistryString;

        // memory elements
        public int MemoryLoad;
        public string MemoryLoadString;

        public int TotalPhysicalMemory;
        public string TotalPhysicalMemoryString;

        public int AvailablePhysicalMemory;
        public string AvailablePhysicalMemoryString;

        public int TotalPageFile;
        public string TotalPageFileString;

        public int AvailablePageFile;
        public string AvailablePageFileString;

        public int TotalVirtualMemory;
        public string TotalVirtualMemoryString;

        public int AvailableVirtualMemory;
        public string AvailableVirtualMemoryString;

        //Date Time
        public DateTime CurrentTime;
        public string CurrentTimeString;

        /// <summary>
        /// DateTime fields need xs:dateTime text. A malformed value makes Deserialize throw, which
        /// ReadSystemInfo turns into a null result.
        /// </summary>
        public DateTime LastTimeSync;
        public string LastTimeSyncString;


        // Platform
        public string DeviceName;
        public string DeviceDescription;
        public string OwnerName;
        public string DeviceID;
        public string OEMID;
        public string LicenseeName;
        public int HorizontalResolution;
        public int VerticalResolution;
        public int DisplayColors;
        public string ProcessorName;
        public int ProcessorNameRevision;
        public string ProcessorCore;
        public int ProcessorCoreRevision;
        public string ProcessorVendor;
        public string ProcessorCatalogNumber;
        public int ProcessorInstructionSet;
        public string ProcessorInstructionSetString;
        public int ProcessorClockSpeed;

        // Locale elements
        public int LocaleID;
        public string LocaleDescription;
        public int OemCodePage;
        public int AnsiCodePage;

        // Storage info
        public int TotalStorageMemory;
        public string TotalStorageMemoryString;

        public int AvailableStorageMemory;
        public string AvailableStorageMemoryString;

        public int TotalMemory;
        public string TotalMemoryString;

        public string PhoneNumber;
        public string AlternateID;

        public string TimeZone;
    }

    [System.Serializable()]
    public class GetSystemInfoMethod : SystemManagerMethod
    {
        public SystemInfo Results;
    }

    /// <summary>
    /// SoapType only affects SOAP-encoded serialization. The plain XmlSerializer in ReadSystemInfo
    /// ignores it and reads the elements by their field names.
    /// </summary>
    [System.Serializable()]
    [SoapType("Value", "urn:Registry")]
    public class Value
    {
        public string Key;
        public string Name;
        public string Type;
        public bool IsText;
        /// <summary>
        /// Because Data is typed object, XmlSerializer chooses its type from the element's
        /// xsi:type. Without one, it yields an array of XML nodes.
        /// </summary>
        public object Data;
    }

    [System.Serializable()]
    public class GetValueMethod : SystemManagerMethod
    {
        public Value Results;
    }


    [System.Serializable()]
    public class Sample
    {
        //Merge Fields
        public string DeviceID;
        public string OEMID;
        public string AlternateID;
        public string MacAddress;
        public string IpAddress;
        public string LicenseeName;

        public string GroupName;

        //Sample Elements
        public DateTime SampleTime;
        public GetSystemInfoMethod GetSystemInfo;
        public GetValueMethod GetValue;
    }

    //Deserialization object
    static public class ReadSerialized
    {
        /// <summary>
        /// Deserializes XML into device info attributes
        /// </summary>
        /// <param name="filedata"></param>
        public static object ReadSystemInfo(Stream filedata)
        {
            // Returns the samples typed as object, so callers must cast to Sample[]. Any failure
            // is passed to LogStatus with UNKNOWN identity fields, warning type and event id 105,
            // and null is returned.
            try
            {
                // The root element must be the serializer's default for Sample[], ArrayOfSample,
                // with one Sample element per entry.
                System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(Sample[]));

                // Read the XML file.
                Sample[] samples = (Sample[])reader.Deserialize(filedata);

                return samples;
            }
            catch (Exception e)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "SystemInfo Sample Extraction error: " + e.Message, "UNKNOWN", "UNKNOWN", "SYSTEMINFO");
                return null;
            }
        }

    }

}
