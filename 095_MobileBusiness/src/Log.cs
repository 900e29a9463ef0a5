/*
 * Serializes any object to XML with XmlSerializer and writes the UTF-8 text as one rolling-log
 * entry. Exceptions raised along the way are caught, and the message of each exception in the
 * chain is logged in their place.
 */
namespace Mobile.Business {
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    using Mobile.Diagnostics;

    public static class Log<T> {
        /// <summary>
        /// Returns null for a null array, otherwise decodes the whole buffer as UTF-8.
        /// </summary>
        private static string GetStringFromUTF8(byte[] UTF8) {
            string ret = null;
            if (UTF8 != null) {
                UTF8Encoding enc = new UTF8Encoding();
                ret = enc.GetString(UTF8);
            }
            return ret;
        }

        /// <summary>
        /// Recursion reaches the innermost exception first, so messages come out innermost to
        /// outermost. For example, an outer error wrapping one cause logs the cause's message, then
        /// the outer one.
        /// </summary>
        private static void LogExceptionStack(Exception e) {
            if (e.InnerException != null) {
                LogExceptionStack(e.InnerException);
            }
            RollingLog.Log(e.Message);
        }

        public static void LogObject(T objectToLog) {
            try {
                string responseString = null;
                MemoryStream inputStream = new MemoryStream();
                // The serializer is built from the runtime type rather than T, so a subclass
                // instance is written with its own members.
                XmlSerializer lSerializer = new XmlSerializer(objectToLog.GetType());
                XmlTextWriter lTextWriter = new XmlTextWriter(inputStream, Encoding.UTF8);
                lSerializer.Serialize(lTextWriter, objectToLog);
                inputStream = (MemoryStream)lTextWriter.BaseStream;
                if (inputStream != null) {
                    responseString = GetStringFromUTF8(inputStream.ToArray());
                    if (responseString != null) {
                        RollingLog.Log(responseString);
                    }
                }
            } catch (Exception e) {
                LogExceptionStack(e);
            }
        }
    }
}
