/*
 * File-based XmlSerializer helpers, used by DebugModes to write router files. Serialize creates or
 * overwrites the target file, and Deserialize returns null when the root object is not a T.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Commands.Service.XML
{
    public class XmlHelper
    {
        public static void Serialize<T>(T objectToSave, String toFile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StreamWriter writer = System.IO.File.CreateText(toFile))
            {
                serializer.Serialize(writer, objectToSave);
            }
        }

        public static T Deserialize<T>(String fromFile) where T : class
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StreamReader reader = System.IO.File.OpenText(fromFile))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
    }
}
