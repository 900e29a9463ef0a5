/*
 * Deserializes a memory sample file into an array of this namespace's Sample type. On any failure
 * it logs code 105 and returns null, which LogMemoryInfo treats as nothing to export.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using VistaDB;
using VistaDB.Provider;
using PelmeVio.SystemInfoDataTypes;

namespace PelmeVio.MemoryInfoDataTypes
{
   public static class ReadSerialized
   {
      public static object ReadMemoryInfo(Stream filedata)
      {
         try
         {
            // Sample resolves to PelmeVio.MemoryInfoDataTypes.Sample, because the enclosing
            // namespace is searched before using directives.
            XmlSerializer serializer = new XmlSerializer(typeof(Sample[]));
            Sample[] samples = (Sample[])serializer.Deserialize(filedata);
            return samples;
         }
         catch (Exception ex)
         {
            Exporting.LogStatus("UNKNOWN", "Warning", "105", "MemoryInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "MEMORYINFO");
            return null;
         }

      }
   }
}
