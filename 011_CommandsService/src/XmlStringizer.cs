/*
 * Converts objects to and from XML strings with XmlSerializer; used for command data, returned
 * data and whole commands passed to child processes.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Commands.Service
{
    class XmlStringizer
    {
        public static T Deserialize<T>(string data) where T : class
        {
            // Null or empty input gives null instead of a parse error.
            if (String.IsNullOrEmpty(data))
                return null;

            XmlSerializer ser = new XmlSerializer(typeof(T));
            StringReader reader = new StringReader(data);
            T obj = ser.Deserialize(reader) as T;
            return obj;
        }

        public static string Serialize<T>(T data)
            where T : class
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            StringWriter str = new StringWriter();
            ser.Serialize(str, data);
            return str.ToString();
        }
    }
}
