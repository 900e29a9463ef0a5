using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Mobile.Business
{
    /// <summary>
    /// Class to do a uniform XML deserialization
    /// </summary>
    public class XmlStringizer
    {
        /// <summary>
        /// The method for de-serializing an XML string
        /// </summary>
        /// <typeparam name="T">The type we expect out of this operation</typeparam>
        /// <param name="data">The XML data</param>
        /// <returns>The de-serialized object or null</returns>
        public static T Deserialize<T>(string data) where T : class
        {
            if (string.IsNullOrEmpty(data))            
                return null;
            
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringReader input = new StringReader(data);
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            return serializer.Deserialize(XmlReader.Create(input, settings)) as T;
        }

        /// <summary>
        /// The method for serializing an object to XML data
        /// </summary>
        /// <typeparam name="T">The type we expect in</typeparam>
        /// <param name="data">The data to serialize</param>
        /// <returns>The serialized object</returns>
        public static string Serialize<T>(T data) where T : class
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, data);
            return writer.ToString();            
        }
    }
}
