/*
 * Deserializes an XML stream into an array of service-info samples. Any failure, such as malformed
 * XML or a root element that does not match Sample[], is logged as warning 105 and returns null,
 * which LogServiceInfo ignores.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PelmeVio.ServiceInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadServiceInfo(System.IO.Stream filedata)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(Sample[]));
                Sample[] sampleInfo = (Sample[])x.Deserialize(filedata);

                return sampleInfo;
            }
            catch (Exception ex)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "ServiceInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "SERIVCEINFO");
                return null;
            }
        }
    }
}
