/*
 * Deserializes an XML stream into an array of program-info samples and returns it as object; any
 * read or parse failure is logged as warning 105 and returns null.
 */
using System;

namespace PelmeVio.ProgramInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadProgramInfo(System.IO.Stream filedata)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(Sample[]));
                Sample[] sampleInfo = (Sample[])x.Deserialize(filedata);

                return sampleInfo;
            }
            catch (Exception ex)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "ProgramInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "PROGRAMINFO");
                // LogProgramInfo skips a null array, so nothing is posted for an unreadable input.
                return null;
            }
        }
    }
}
