/*
 * Deserializes a stream into the access-point Sample array with XmlSerializer, expecting an
 * ArrayOfSample root. Any failure is logged as code 105 with group ACCESSPOINT and returns null,
 * which LogAccessPointInfo skips.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelmeVio.AccessPointInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadAccessPointInfo(Stream filedata)
        {
            try
            {
                Sample[] sampleClass;
                var serializer = new XmlSerializer(typeof(Sample[]));

                sampleClass = (Sample[])serializer.Deserialize(filedata);
                return sampleClass;
            }
            catch (Exception e)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "AccessPointInfo Sample Extraction error: " + e.Message, "UNKNOWN", "UNKNOWN", "ACCESSPOINT");
                return null;
            }
        }
    }
}
