/*
 * Defines the battery sample shapes that XmlSerializer fills from an uploaded power sample file. A
 * Sample holds one device's identifiers, network details and a GetBattery call result, in the same
 * method-and-Results pattern as the memory types. These types live in their own namespace, so
 * SystemManagerMethod and Sample here are distinct from the same-named memory types and are not
 * interchangeable during deserialization.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using System.Runtime.ConstrainedExecution;
using System.Configuration.Install;
using System.IO.Compression;
using VistaDB;
using VistaDB.Provider;


namespace PelmeVio.PowerInfoDataTypes
{
   // Documentation from msdn - http://msdn.microsoft.com/en-us/library/aa908634.aspx - relies on the default constructor
   [Serializable()]
   public abstract class SystemManagerMethod
   {
       public string MethodName;
       /// <summary>
       /// Uses the same ErrorCode convention as the memory types, where the exporter treats 0 as
       /// success.
       /// </summary>
       public int ErrorCode;
       public string ErrorMessage;
   }


   [Serializable()]
   public class Battery
   {
      /// <summary>
      /// Each numeric reading is paired with a String field carrying a text form. The serializer
      /// fills both separately from the file, and nothing here keeps them consistent.
      /// </summary>
      public int ACLineStatus;            // Valid values are either 0 (offline) or 1 (online)
      public string ACLineStatusString;
      public int BatteryFlag;             // 1 = high 2 = low 4 = critical 8 = charging 128 = no battery 255 = unknown battery status
      public string BatteryFlagString;
      public int BatteryLifePercent;      // 0-100 or 255 if status is unknown
      public string BatteryLifePercentString;
      public int BatteryLifeTime;         // Int32 = seconds of use remaining or 0HEX (hex) if the device is runningon AC power.
      public string BatteryLifeTimeString;
      public int BatteryFullLifeTime;     // Int32 = seconds of use with the battery fully charged or -1HEX if battery status is unknown.
      public string BatteryFullLifeTimeString;
      public int BackupBatteryFlag;       // 1 = high 2 = low 4 = critical 8 = charging 128 = no battery 255 =unknown battery status
      public string BackupBatteryFlagString;
      public int BackupBatteryLifePercent; // Maximum percentage of power left in the battery.
      public string BackupBatteryLifePercentString;
      public int BackupBatteryLifeTime;   // Int32 = seconds of use remaining or 0HEX if on AC adapter.
      public string BackupBatteryLifeTimeString;
      public int BackupBatteryFullLifeTime; // Int32 = seconds of use with the battery fully charged or -1HEX if battery status is unknown.
      public string BackupBatteryFullLifeTimeString;
      public int BatteryVoltage;          // Current battery voltage
      public string BatteryVoltageString;
      public int BatteryCurrent;          // The current battery current in milliamperes (mA)
      public string BatteryCurrentString;
      public int BatteryAverageCurrent;   // The average of the current updated at a 1-second interval.
      public string BatteryAverageCurrentString;
      public int BatteryAverageInterval;  // How often the battery current is looked at to be used for average currentcalculation.
      public string BatteryAverageIntervalString;
      public int BatterymAHourConsumed;   // Int32mAhours of consumed battery capacity since last full charge.
      public string BatterymAHourConsumedString;
      public int BatteryTemperature;      // Battery temperature  = actual temperature in degrees kelvin_250.15 = degrees celcius
      public string BatteryTemperatureString;
      public int BackupBatteryVoltage;    // Current battery voltage
      public string BackupBatteryVoltageString;
      public int BatteryChemistry;        // Battery technology 9053HEX = Nickel Metal Hydride 4C4FHEX = Lithium Ion 5046HEX = Lithium Polymer(PLION) 434ED1EHEX = Alkaline
      public string BatteryChemistryString;

      /// <summary>
      /// XmlSerializer requires a public parameterless constructor, which this empty one provides;
      /// the same holds for the types below.
      /// </summary>
      public Battery()
      {
      }
   }

   [Serializable()]
   public class GetBatteryMethod : SystemManagerMethod
   {
      /// <summary>
      /// Stays null when the file has no element for it, since XmlSerializer only sets fields that
      /// appear.
      /// </summary>
      public Battery Results;

      public GetBatteryMethod()
      {
      }
   }

   [Serializable()]
   public class Sample
   {
      /// <summary>
      /// Carries the same identifier and network fields as the memory Sample, with the battery
      /// result in place of the memory and volume results.
      /// </summary>
      public string DeviceID;             // uuid
      public string OEMID;
      public string AlternateID;
      public string MacAddress;
      public string IpAddress;
      public string LicenseeName;
      public string GroupName;
      public DateTime SampleTime;
      public GetBatteryMethod GetBattery;

      public Sample() { }
   }
}
