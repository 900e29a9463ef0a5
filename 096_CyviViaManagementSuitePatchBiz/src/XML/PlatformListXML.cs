/*
 * Holds a list of platform definitions that round-trips through XML under a PlatformList root,
 * with each entry written as a P element inside Platforms. It pushes every entry to the database
 * through PlatformXML.SaveToDB. Deserialize reports failures as a progress error event and returns
 * null, while Serialize reports failure only through its return value.
 */
#region

using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// Summary description for PlatformListXML.
    /// </summary>
    [XmlRoot("PlatformList")]
    public class PlatformListXML
    {        

        /// <summary>
        /// The ArrayList is untyped, so the XmlArrayItem type tells the serializer to treat each
        /// element as PlatformXML. An element of any other type makes serialization throw, and
        /// Serialize then returns false.
        /// </summary>
        [XmlArray("Platforms"), XmlArrayItem("P", typeof(PlatformXML))]
        public ArrayList Platforms = new ArrayList();

        public PlatformListXML()
        {
        }

        #region database methods

        /// <summary>
        /// Saves the platformlist into the database.
        /// </summary>
        /// <returns></returns>
        public bool SaveToDB()
        {
            // A null list reports failure. An empty list saves nothing and still returns true.
            if (Platforms == null)
            {
                return false;
            }
            // The foreach cast throws if an element is not a PlatformXML.
            foreach (PlatformXML px in Platforms)
            {
                // Save the platform
                px.SaveToDB();
            }
            return true;
        }

        /// <summary>
        /// Deserializes the a platformlist from a xmlfile (uses the inner xml).
        /// 
        /// </summary>
        /// <param name="path"></param>
        /// <returns>The platformlist or null</returns>
        public static PlatformListXML Deserialize(string path)
        {
            try
            {
                var deserializer = new XmlSerializer(typeof (PlatformListXML));
                using (Stream inStream = StreamHelper.GetStreamForPath(path))
                {
                    if (inStream != null)
                    {
                        using (var ms = StreamHelper.SuckIntoSeekableMemoryStream(inStream))
                        {
                            StreamHelper.CopyFile(path, ms);
                            // Rewinds to the start so the serializer reads the whole document.
                            ms.Seek(0, SeekOrigin.Begin);
                            return deserializer.Deserialize(ms) as PlatformListXML;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while opening, copying or parsing becomes a localized progress error
                // that names the file and gives the exception message; the method then returns
                // null.
                ProgressEvent.TriggerEvent(ProgressEventTypes.ProgressError,
                                           string.Format(PatchResources.GetString("Patch.InvalidXML"),
                                                         StreamHelper.GetFilename(path), e.Message));
            }
            // Also reached when no stream could be opened for the path.
            return null;
        }

        /// <summary>
        /// Serializes the platformlist to a file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>True if successful, false otherwise</returns>
        public bool Serialize(string path)
        {
            try
            {
                var serializer = new XmlSerializer(typeof (PlatformListXML));
                using (var w = new StreamWriter(path))
                {
                    serializer.Serialize(w, this);
                    w.Close();
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including an unwritable path, is reduced to false with no
                // message.
                return false;
            }
        }

        #endregion
    }
}
