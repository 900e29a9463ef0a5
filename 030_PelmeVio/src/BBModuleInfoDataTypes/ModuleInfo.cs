/*
 * Describes module-information samples as plain serializable classes and reads an array of them
 * from an XML stream with XmlSerializer. Any parse failure is logged and turned into a null
 * result.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelmeVio.BBModuleInfoDataTypes
{
    [System.Xml.Serialization.SoapType("ModuleInformation", @"urn:OSI-SCCM")]
    [System.SerializableAttribute()]
    public class ModuleInformation
    {
        public string Name;
        public string Type;
        public string Size;
        public string Vendor;
        public string Version;
        public DateTime Created;
        public DateTime Installed;
        public string Description;
    }

    /// <summary>
    /// One sample holds a timestamp, device identifiers, optional error fields and the modules
    /// found on the device.
    /// </summary>
    [System.Xml.Serialization.SoapType("ModuleInformationSample", Namespace = "urn:OSI-SCCM")]
    [System.SerializableAttribute()]
    public class ModuleInformationSample
    {
        public DateTime SampleTime;
        public string DeviceId;
        public string DevicePin;
        public string ErrorName;
        public string ErrorText;
        public ModuleInformation[] SampleData;
    }

    public static class ReadSerialized
    {
        /// <summary>
        /// The result is a ModuleInformationSample[] typed as object, so callers must cast it. The
        /// method does not close the stream, which stays the caller's to dispose.
        /// </summary>
        public static object ReadModuleInfo(Stream filedata)
        {
            try
            {
                ModuleInformationSample[] oModuleInfoST;
                XmlSerializer xSerializer = new XmlSerializer(typeof(ModuleInformationSample[]));
                oModuleInfoST = (ModuleInformationSample[])xSerializer.Deserialize(filedata);
                return oModuleInfoST;
            }
            catch (Exception sampleError)
            {
                // No device is known when parsing fails, so "UNKNOWN" fills the id, PIN and name
                // slots, and the exception message is added to the status text.
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "BBModuleInfo Sample Extraction error: " + sampleError.Message, "UNKNOWN", "UNKNOWN", "MODULEINFO");
                return null;
            }
        }
    }
}
