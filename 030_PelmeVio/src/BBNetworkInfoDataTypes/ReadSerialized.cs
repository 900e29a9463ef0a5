/*
 * Deserializes a stream into a NetworkInformationSample array. Any failure logs warning 105 with
 * UNKNOWN device fields and returns null, so callers must check for null before casting the object
 * result.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PelmeVio.BBNetworkInfoDataTypes
{
    public static class ReadSerialized
    {
        /// <summary>
        /// This proc parses a stream into an array of NetworkInformationSample
        /// if it is of that type.
        /// </summary>
        /// <param name="filedata"></param>
        /// <returns></returns>
        public static object ReadNetworkInfo(Stream filedata)
        {
            
            try
            {
                NetworkInformationSample[] sampleList;
                XmlSerializer xse = new XmlSerializer(typeof(NetworkInformationSample[]));
                // Prohibiting DTDs makes any document with a DOCTYPE throw, and the null resolver
                // keeps external resources from being fetched.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                sampleList = (NetworkInformationSample[])xse.Deserialize(XmlReader.Create(filedata, readerSettings));
                return sampleList;
            }
            catch (Exception e)
            {
                // The device identity is unknown because the stream could not be parsed into
                // samples.
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "BBNetworkInfo Sample Extraction error: " + e.Message,
                    "UNKNOWN", "UNKNOWN", "NETWORKINFO");
                return null;
            }
        }


    }

}
