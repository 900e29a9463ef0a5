/*
 * Wraps XML-serialized objects in a GlobalSchedulerData element tagged with the object's full type
 * name. This lets several typed blocks be appended to one instance data string and pulled out
 * later by type. BuildXmlSnippet serializes an object without an XML declaration and puts the
 * header and trailer around it. ExtractXmlSnippet finds the header for the requested type, takes
 * the text up to the next trailer and deserializes it. The extracting type must match the runtime
 * type used when building, and the same additional types must be given on both sides.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    /// <summary>
    /// A class that contains static methods to build and consume the xml snippets that can be
    /// appended to instance data.
    /// </summary>
    public class GlobalSchedulerData
    {
        protected static string DataHeader(Type type)
        {
            // Type.ToString gives the namespace-qualified name, so TaskFileInfo yields
            // <GlobalSchedulerData
            // Type="CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.TaskFileInfo">.
            return string.Format(@"<{0} Type=""{1}"">", "GlobalSchedulerData", type.ToString());
        }

        protected static string DataTrailer()
        {
            return string.Format(@"</{0}>", "GlobalSchedulerData");
        }

        private static readonly Hashtable serializerCache = new Hashtable();

        private static XmlSerializer GetSerializer(Type type, Type[] additionalTypes)
        {
            string key = type.AssemblyQualifiedName;
            foreach (Type additionalType in additionalTypes)
            {
                key += "|" + additionalType.AssemblyQualifiedName;
            }
            lock (serializerCache)
            {
                XmlSerializer serializer = (XmlSerializer)serializerCache[key];
                if (serializer == null)
                {
                    serializer = new XmlSerializer(type, additionalTypes);
                    serializerCache[key] = serializer;
                }
                return serializer;
            }
        }


        /// <summary>
        /// Takes a snippet of xml data, and extracts a strongly typed data instance.
        /// If the snippet passed in doesn't contain the data for the specified type,
        /// this method returns null.
        /// </summary>
        /// <param name="xmlSnippet">Snippet of xml data.</param>
        /// <param name="type">The Type of data contained in the xml snippet.</param>
        /// <returns></returns>
        public static object     ExtractXmlSnippet(string xmlSnippet, Type type)
        {
            return ExtractXmlSnippet(xmlSnippet, type, null);
        }

        /// <summary>
        /// Takes a snippet of xml data, and extracts a strongly typed data instance.
        /// If the snippet passed in doesn't contain the data for the specified type,
        /// this method returns null.
        /// </summary>
        /// <param name="xmlSnippet">Snippet of xml data.</param>
        /// <param name="type">The Type of data contained in the xml snippet.</param>
        /// <param name="additionalTypes">Additional types contained with the</param>
        /// memebers of this data instance.
        /// <returns></returns>
        public static object    ExtractXmlSnippet(string xmlSnippet, Type type, Type[] additionalTypes)
        {
            // First look for the data header.
            string dataHeader = DataHeader(type);
            // The match is on exact header text, quotes and spacing included, so only blocks
            // written by BuildXmlSnippet for this exact type are found.
            int index = xmlSnippet.IndexOf(dataHeader);
            if (index < 0)
            {
                return null;
            }
            // Now determine the range in the string to deserialize.
            int startIndex = index + dataHeader.Length;
            string dataTrailer = DataTrailer();
            // The search starts after the header, so it finds the closing tag that belongs to this
            // block even when other blocks come before it.
            index = xmlSnippet.IndexOf(dataTrailer, startIndex);
            if (index < 0)
            {
                return null;
            }
            // This is a length, not an index: a header ending at 40 with the trailer at 100 gives
            // Substring(40, 60).
            int endIndex = index - startIndex;
            string serializationData = xmlSnippet.Substring(startIndex, endIndex);

            StringReader stringReader = new StringReader(serializationData);
            XmlSerializer xmlSerializer = null;
            if (additionalTypes == null)
            {
                xmlSerializer = new XmlSerializer(type);
            }
            else
            {
                xmlSerializer = GetSerializer(type, additionalTypes);
            }

            // Content that does not fit the type makes Deserialize throw
            // InvalidOperationException, which is not caught here, unlike a missing header or
            // trailer.
            return xmlSerializer.Deserialize(stringReader);
        }

        /// <summary>
        /// Build an xml snippet to append to existing instance data.
        /// </summary>
        /// <param name="data">An object containing the data to be
        /// serialized to xml.</param>
        /// <returns>A string containing the xml data.</returns>
        public static string    BuildXmlSnippet(object data)
        {
            return BuildXmlSnippet(data, null);
        }
        
        /// <summary>
        /// Build an xml snippet to append to existing instance data.
        /// </summary>
        /// <param name="data">An object containing the data to be
        /// serialized to xml.</param>
        /// <param name="includedTypes">An array of additional types to include
        /// when serializing the data.</param>
        /// <returns>A string containing the xml data.</returns>
        public static string    BuildXmlSnippet(object data, Type[] includedTypes)
        {
            // A null object yields an empty string, so appending it to instance data adds nothing.
            if (data == null)
            {
                return string.Empty;
            }
            
            string dataHeader = DataHeader(data.GetType());

            // Build the data string.
            StringWriter stringWriter = new StringWriter();
            // This writer drops the <?xml ...?> declaration, which would otherwise end up in the
            // middle of the instance data once snippets are concatenated.
            NoHeaderXmlTextWriter writer = new NoHeaderXmlTextWriter(stringWriter);

            XmlSerializer xmlSerializer = null;
            if (includedTypes == null)
            {
                xmlSerializer = new XmlSerializer(data.GetType());
            }
            else
            {
                xmlSerializer = GetSerializer(data.GetType(), includedTypes);
            }
            xmlSerializer.Serialize(writer, data);

            // The header uses data.GetType(), so extraction must ask for the runtime type, not a
            // base type.
            return dataHeader + stringWriter.ToString() + DataTrailer();
        }
    }
}
