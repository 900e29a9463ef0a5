/*
 * Defines the memory and storage-volume sample shapes that XmlSerializer fills from an uploaded
 * sample file. A Sample holds one device's identifiers and network details, plus the results of
 * two calls. Each result is wrapped in a method object whose ErrorCode tells the exporter whether
 * its Results can be used.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using System.Runtime.ConstrainedExecution;
using System.Configuration.Install;
using System.IO.Compression;
using VistaDB;
using VistaDB.Provider;


namespace PelmeVio.MemoryInfoDataTypes
{
   // Documentation from msdn - http://msdn.microsoft.com/en-us/library/aa908634.aspx - relies on the default constructor
   [Serializable()]
   public abstract class SystemManagerMethod
   {
       public string MethodName;
       /// <summary>
       /// The memory exporter treats 0 as success; any other value skips the sample and logs a
       /// sampling warning.
       /// </summary>
       public int ErrorCode;
       public string ErrorMessage;
   }


   /// <summary>
   /// Every byte count is an Int32, so no value above 2,147,483,647 can be held. Each paired String
   /// field is deserialized separately and sent as given.
   /// </summary>
   [Serializable()]
   public class Memory
   {
      public Int32 MemoryLoad;          // percent of physical memory being used (0-100)
      public string MemoryLoadString;
      public Int32 TotalPhysicalMemory; // Int32 = total bytes of physical memory (256mb-1.74gb (251 bytes-1702711296))
      public string TotalPhysicalMemoryString;
      public Int32 AvailablePhysicalMemory; // Int32 = Unallocated bytes of physical memory
      public string AvailablePhysicalMemoryString;
      public Int32 TotalPageFile;       // Total bytes that can be stored in the PageFile (0)
      public string TotalPageFileString;
      public Int32 AvailablePageFile;   // Unallocated bytes of PageFile storage possible (0)
      public string AvailablePageFileString;
      public Int32 TotalVirtualMemory;  // total user address space
      public string TotalVirtualMemoryString;
      public Int32 AvailableVirtualMemory; // total Int32s in from user address space
      public string AvailableVirtualMemoryString;
      public Int32 TotalStorageMemory;  // Disk space storeage is defined as disk space less root system - root system limit is app dependent
      public string TotalStorageMemoryString;
      public Int32 AvailableStorageMemory;// This is actually the available space on the first LocalStorageVolume reported by SystemManager.VolumeManager
      public string AvailableStorageMemoryString;
      public Int32 TotalMemory;          // The sum of TotalPhysicalMemory, TotalPageFile, TotalVirtualMemory, TotalStorageMemory.
      public string TotalMemoryString;

      /// <summary>
      /// XmlSerializer needs a public parameterless constructor to create each type; these empty
      /// constructors provide it.
      /// </summary>
      public Memory()
      {
      }
   }

   [Serializable()]
   public class GetMemoryMethod : SystemManagerMethod
   {
      public Memory Results;

      public GetMemoryMethod()
      {
      }
   }

   /// <summary>
   /// Holds a 64-bit byte count split into two signed 32-bit halves. CalcVolumeSize in the memory
   /// exporter recombines them and reads a negative LowPart as its unsigned value.
   /// </summary>
   [Serializable()]
   public class LargeInteger
   {
      public Int32 LowPart;                        // Lower Int32 of the number
      public Int32 HighPart;                         // Upper Int32 of the number

      public LargeInteger()
      {
      }

   }

   [Serializable()]
   public class Volume
   {
      /// <summary>
      /// A path that is exactly one backslash is exported as Root.
      /// </summary>
      public string Path;                // Must have a trailing slash
      public LargeInteger Size;          // Size, in bytes, of the volume
      public LargeInteger Space;         // Amount of available (free) space, in bytes, on the volume

      public Volume()
      {
      }
   }

   [Serializable()]
   public class EnumerateVolumesMethod : SystemManagerMethod
   {
      /// <summary>
      /// May be empty, in which case the exporter posts a volume message with no rows.
      /// </summary>
      public Volume[] Results;

      public EnumerateVolumesMethod()
      {
      }
   }

   /// <summary>
   /// Holds one device snapshot. Only the first Sample of a batch supplies the identifier, MAC, IP
   /// and group used in status lines, while each Sample's own IP, MAC and group go with its posts.
   /// </summary>
   [Serializable()]
   public class Sample
   {
      public string DeviceID;             // uuid
      public string OEMID;
      public string AlternateID;
      public string MacAddress;
      public string IpAddress;
      public string LicenseeName;
      public string GroupName;
      public DateTime SampleTime;
      /// <summary>
      /// GetMemory's ErrorCode alone decides whether the sample, volumes included, is exported.
      /// </summary>
      public GetMemoryMethod GetMemory;
      public EnumerateVolumesMethod EnumerateVolumes;

      public Sample() { }
   }
}
