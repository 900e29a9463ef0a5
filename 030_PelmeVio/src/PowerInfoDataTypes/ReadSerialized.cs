/*
 * Deserializes a power sample file into an array of this namespace's Sample type. Any failure is
 * logged with code 105 and group POWERINFO, and null is returned instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using VistaDB;
using VistaDB.Provider;
using PelmeVio.SystemInfoDataTypes;

namespace PelmeVio.PowerInfoDataTypes
{
   public static class ReadSerialized
   {
      public static object ReadPowerInfo(Stream filedata)
      {
         try
         {
            // Sample resolves to PelmeVio.PowerInfoDataTypes.Sample, because the enclosing
            // namespace is searched before the using directive for SystemInfoDataTypes.
            XmlSerializer serializer = new XmlSerializer(typeof(Sample[]));
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            Sample[] samples = (Sample[])serializer.Deserialize(XmlReader.Create(filedata, settings));
            return samples;
         }
         catch (Exception ex)
         {
            Exporting.LogStatus("UNKNOWN", "Warning", "105", "PowerInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "POWERINFO");
            return null;
         }

      }
   }
}
