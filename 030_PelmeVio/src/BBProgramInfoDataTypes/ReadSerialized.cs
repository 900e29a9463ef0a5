/*
 * Deserializes a stream into a ProgramInformationSample array. On any failure it logs warning 105
 * with UNKNOWN device fields and returns null, so callers must check for null and cast the object
 * result.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PelmeVio.BBProgramInfoDataTypes
{
    public static class ReadSerialized
    {
        /// <summary>
        /// This proc parses a stream into an array of ProgramInformationSample
        /// if it is of that type.
        /// </summary>
        /// <param name="filedata"></param>
        /// <returns></returns>
        public static object ReadProgramInfo(Stream filedata)
        {
            
            try
            {
                ProgramInformationSample[] sampleList;
                XmlSerializer xse = new XmlSerializer(typeof(ProgramInformationSample[]));
                // Prohibiting DTDs makes any document with a DOCTYPE throw, and the null resolver
                // keeps external resources from being fetched; both failures go to the catch.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                sampleList = (ProgramInformationSample[])xse.Deserialize(XmlReader.Create(filedata, readerSettings));
                return sampleList;
            }
            catch (Exception e)
            {
                // The device identity is unknown because parsing failed before any sample could be
                // read.
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "BBProgramInfo Sample Extraction error: " + e.Message,
                    "UNKNOWN", "UNKNOWN", "PROGRAMINFO");
                return null;
            }
        }


    }

}
