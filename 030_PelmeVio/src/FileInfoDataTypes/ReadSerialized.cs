/*
 * Deserializes a stream into the file-info Sample array with XmlSerializer, whose default root for
 * Sample[] is ArrayOfSample. On any failure it logs code 105 with group FILEINFO and returns null,
 * which LogFileInfo then skips.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelmeVio.FileInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadFileInfo(Stream filedata)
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
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "FileInfo Sample Extraction error: " + e.Message, "UNKNOWN", "UNKNOWN", "FILEINFO");
                return null;
            }
        }
    }
}
