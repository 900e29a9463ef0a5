/*
 * Describes one device pattern, made of the OS and type to report plus optional regular
 * expressions for each raw device field, and reads or writes whole lists of these patterns as XML.
 * Save and load both use a List<DeviceDefinition> serializer, so a file written by one can be read
 * by the other and by DeviceInfoScraper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Mobile.Public;

namespace Mobile.Handler
{
    public class DeviceDefinition
    {
        public Device.OperatingSystems OS { get; set;}
        public Device.Types Type { get; set; }
        /// <summary>
        /// A public field rather than a property, but XmlSerializer writes public fields too, so
        /// Model is kept in the file.
        /// </summary>
        public string Model = null;
        
        public string TypeRegex { get; set; }
        public string OSRegex { get; set; }
        public string DeviceIDRegex { get; set; }
        public string ModelRegex { get; set; }
        public string UserAgentRegex { get; set; }
        public string FriendlyNameRegex { get; set; }
          
        public static void SaveDeviceDefinitions(StreamWriter writer, List<DeviceDefinition> definitions)
        {
            XmlSerializer serializer = new XmlSerializer(definitions.GetType());

            serializer.Serialize(writer, definitions);

            // The caller's writer is closed here, so it cannot be written to after the call.
            writer.Close();
        }

        public static List<DeviceDefinition> LoadServiceDefinitions(StreamReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<DeviceDefinition>));
            // Deserialize throws InvalidOperationException on malformed XML; the reader is closed
            // only after a successful read.
            List<DeviceDefinition> deviceDefinitions = serializer.Deserialize(reader) as List<DeviceDefinition>;
            reader.Close();
            return deviceDefinitions;
        }
    } // public class DeviceDefinition
} // namespace Mobile.Handler
