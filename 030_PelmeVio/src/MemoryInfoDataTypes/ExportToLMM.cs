/*
 * Exports memory samples in the same pattern as system samples: one identifier is chosen per batch
 * from settings and the first sample. Each sample is gated on GetMemory's ErrorCode, then gets two
 * posted messages and a status line. The first message carries one memory row. The second carries
 * one row per storage volume, with sizes rebuilt by CalcVolumeSize and also shown in megabytes.
 * Failures are logged with code 101 and rethrown, ending the batch.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using System.Text;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Configuration.Install;
using VistaDB;
using VistaDB.Provider;

namespace PelmeVio.MemoryInfoDataTypes
{
   public static class ExportToLMM
   {
      /// <summary>
      /// A null or empty array returns silently. Element 0 supplies the identifier and the
      /// status-line details.
      /// </summary>
      public static void LogMemoryInfo(Sample[] logData)
      {
         if (logData != null && logData.Length > 0)
         {
            string sampledeviceuuid = logData[0].DeviceID;
            try
            {
               // The OEM setting takes precedence. If it is true but OEMID is empty, DeviceID is
               // kept even when AlternateID is set.
               if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromOemId")))
               {
                  if ((logData[0].OEMID ?? "") != "")
                  {
                     sampledeviceuuid = logData[0].OEMID;
                  }
               }
               else if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromAltId")))
               {
                  if ((logData[0].AlternateID ?? "") != "")
                  {
                     sampledeviceuuid = logData[0].AlternateID;
                  }
               }
               else
               {
                  sampledeviceuuid = logData[0].DeviceID;
               }
            }
            catch
            {
               // A setting that cannot be read or parsed leaves the identifier at DeviceID.
               sampledeviceuuid = logData[0].DeviceID;
            }
            try
            { 
               foreach (Sample sample in logData)
               {
                  // Only GetMemory's ErrorCode is consulted; EnumerateVolumes is read in
                  // SaveInformation without looking at its own ErrorCode.
                  if (sample.GetMemory.ErrorCode == 0)
                  {
                     SaveInformation(sample, sampledeviceuuid);
                     // Every status line uses element 0's MAC, IP and group, whichever sample is
                     // being logged.
                     Exporting.LogStatus(sampledeviceuuid, "Information", "100", "Success MemoryInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                  }
                  else
                  {
                     Exporting.LogStatus(sampledeviceuuid, "Warning", "101", "Sampling error MemoryInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                  }
               }
            }
            catch (Exception ex)
            {
               // A null GetMemory, Results or EnumerateVolumes in a sample lands here, and samples
               // after it are not processed.
               Exporting.LogException(ex, sampledeviceuuid, "Warning", "101", "Log Data Missing MemoryInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
               throw;
            }
         }
      }

      /// <summary>
      /// Posts the memory message first, then the volume message. If the first post throws, the
      /// volumes are not sent.
      /// </summary>
      private static void SaveInformation(Sample sample, string uuid)
      {
         StringBuilder sb = new StringBuilder();

         sb.Append("<?xml version=\"1.0\" ?>");
         sb.Append("<message>");
         sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
         sb.Append("<subject>Mobile Device Memory</subject>");
         sb.Append("<from>");
         sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
         sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
         sb.Append("</resource>");
         sb.Append("</from>");
         sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
         sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
         sb.Append("<body>");
         sb.Append("<inventory>");
         
         // MobileDeviceMemory
         sb.Append("<dataClass guid=\"57ebfe2b-42a2-43c9-9dc8-b950c7b7bdd2\" >");
         sb.Append("<data>");
         sb.Append("<resource partialUpdate=\"false\" >");
         sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
         sb.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
         // Int32 fields are appended directly; they format as digits with an optional minus sign,
         // so they need no escaping.
         sb.Append("MemoryLoad=\"" + sample.GetMemory.Results.MemoryLoad + "\" ");
         sb.Append("MemoryLoadString=\"" + EscapeXml(sample.GetMemory.Results.MemoryLoadString) + "\" ");
         sb.Append("TotalPhysicalMemory=\"" + sample.GetMemory.Results.TotalPhysicalMemory + "\" ");
         sb.Append("TotalPhysicalMemoryString=\"" + EscapeXml(sample.GetMemory.Results.TotalPhysicalMemoryString) + "\" ");
         sb.Append("AvailablePhysicalMemory=\"" + sample.GetMemory.Results.AvailablePhysicalMemory + "\" ");
         sb.Append("AvailablePhysicalMemoryString=\"" + EscapeXml(sample.GetMemory.Results.AvailablePhysicalMemoryString) + "\" ");
         sb.Append("TotalPageFile=\"" + sample.GetMemory.Results.TotalPageFile + "\" ");
         sb.Append("TotalPageFileString=\"" + EscapeXml(sample.GetMemory.Results.TotalPageFileString) + "\" ");
         sb.Append("AvailablePageFile=\"" + sample.GetMemory.Results.AvailablePageFile + "\" ");
         sb.Append("AvailablePageFileString=\"" + EscapeXml(sample.GetMemory.Results.AvailablePageFileString) + "\" ");
         sb.Append("TotalVirtualMemory=\"" + sample.GetMemory.Results.TotalVirtualMemory + "\" ");
         sb.Append("TotalVirtualMemoryString=\"" + EscapeXml(sample.GetMemory.Results.TotalVirtualMemoryString) + "\" ");
         sb.Append("AvailableVirtualMemory=\"" + sample.GetMemory.Results.AvailableVirtualMemory + "\" ");
         sb.Append("AvailableVirtualMemoryString=\"" + EscapeXml(sample.GetMemory.Results.AvailableVirtualMemoryString) + "\" ");
         sb.Append("TotalStorageMemory=\"" + sample.GetMemory.Results.TotalStorageMemory + "\" ");
         sb.Append("TotalStorageMemoryString=\"" + EscapeXml(sample.GetMemory.Results.TotalStorageMemoryString) + "\" ");
         sb.Append("AvailableStorageMemory=\"" + sample.GetMemory.Results.AvailableStorageMemory + "\" ");
         sb.Append("AvailableStorageMemoryString=\"" + EscapeXml(sample.GetMemory.Results.AvailableStorageMemoryString) + "\" ");
         sb.Append("TotalMemory=\"" + sample.GetMemory.Results.TotalMemory + "\" ");
         sb.Append("TotalMemoryString=\"" + EscapeXml(sample.GetMemory.Results.TotalMemoryString) + "\" ");
         sb.Append("/>");
         sb.Append("</resource>");
         sb.Append("</data>");
         sb.Append("</dataClass>");

         sb.Append("</inventory>");
         sb.Append("</body>");
         sb.Append("</message>");
         Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post

         sb.Length = 0; // Reset the string                
         sb.Append("<?xml version=\"1.0\" ?>");
         sb.Append("<message>");
         sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
         sb.Append("<subject>Mobile Device Volume</subject>");
         sb.Append("<from>");
         sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
         sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
         sb.Append("</resource>");
         sb.Append("</from>");
         sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
         sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
         sb.Append("<body>");
         sb.Append("<inventory>");

         
         // MobileDeviceVolume
         sb.Append("<dataClass guid=\"2198951e-ce40-4625-a779-54e9d1ed01d6\" >");
         sb.Append("<data>");
         // All volumes go into one message, each in its own resource element. An empty Results
         // array yields a data element with no rows.
         foreach (Volume volume in sample.EnumerateVolumes.Results)
         {
            sb.Append("<resource partialUpdate=\"false\" >");
            sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
            // Volume rows carry the sample time in an attribute named Sample, not SampleDateTime
            // as in the memory row.
            sb.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
            // Only a path that is exactly a single backslash becomes Root; every other path is
            // escaped and sent as given.
            if (volume.Path == "\\")
            {
               sb.Append("Path=\"Root\" ");
            }
            else
            {
               sb.Append("Path=\"" + EscapeXml(volume.Path) + "\" ");
            }
            // The full byte count as a double in its default ToString form. CalcVolumeSize is
            // called again for each megabyte string.
            sb.Append("Size=\"" + CalcVolumeSize(volume.Size) + "\" ");
            // Double division by 1024 twice turns bytes into megabytes, formatted with two
            // decimals in the current culture; e.g. 6442450944 bytes gives 6144.00 MB.
            sb.Append("SizeStr=\"" + (CalcVolumeSize(volume.Size) / 1024 / 1024).ToString("F2") + " MB\" ");
            sb.Append("Space=\"" + CalcVolumeSize(volume.Space) + "\" ");
            sb.Append("SpaceStr=\"" + (CalcVolumeSize(volume.Space) / 1024 / 1024).ToString("F2") + " MB\" ");
            sb.Append("/>");
            sb.Append("</resource>");
         }
         sb.Append("</data>");
         sb.Append("</dataClass>");

         sb.Append("</inventory>");
         sb.Append("</body>");
         sb.Append("</message>");
         Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post
      }

      private static string EscapeXml(object value)
      {
          // SecurityElement.Escape replaces &, <, >, " and '. A null value returns null, which
          // concatenates as an empty attribute.
          return value == null ? null : SecurityElement.Escape(value.ToString());
      }

      /// <summary>
      /// Rebuilds an unsigned 64-bit byte count from two signed halves: HighPart counts units of
      /// 4294967296 (2^32), and LowPart is read as unsigned.
      /// </summary>
      private static double CalcVolumeSize(LargeInteger size)
      {
          double result = 0;
          if (size.HighPart == 0 && size.LowPart >= 0)
          {
              // The common case below 2^31 bytes returns LowPart directly.
              return size.LowPart;
          }
          else if(size.LowPart >= 0)
          {
              // Example: HighPart 1 and LowPart 5 give 4294967296 + 5 = 4294967301.
              result = 4294967296 * size.HighPart + size.LowPart;
              return result;
          }
          else if(size.LowPart < 0)
          {
              // A negative LowPart stands for LowPart + 4294967296 as unsigned, so one extra unit
              // goes onto HighPart. Example: HighPart 1 and LowPart -2147483648 give 2 ×
              // 4294967296 − 2147483648 = 6442450944.
              result = 4294967296 * (size.HighPart + 1) + size.LowPart;
              return result;
          }
          return 0;
      }
   }
}
