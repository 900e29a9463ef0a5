/*
 * Deserializes a stream into the adapter Sample array with XmlSerializer, expecting an
 * ArrayOfSample root. Any failure is logged as code 105 with group NETWORKING and returns null,
 * which LogAdapterInfo skips.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelmeVio.AdapterInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadAdapterInfo(Stream filedata)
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
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "AdapterInfo Sample Extraction error: " + e.Message, "UNKNOWN", "UNKNOWN", "NETWORKING");
                return null;
            }
        }
    }
}
