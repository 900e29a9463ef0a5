/*
 * Handles the patch schedule settings. ComponentName returns patch, so the inherited schedule
 * logic reads and writes the component element of that name. Both overrides only delegate to the
 * base and return its result.
 */
using System.Xml;
using ClientConfig;

namespace ClientConfig
{
    /// <summary>
    /// Represents a data object in the system with respect to a client configuration server setting.
    /// </summary>
    public class ServerSoftwareUpdatesDataObject : ServerScheduledDataObject
    {
        /// <summary>
        /// This is the element name the base OnLoad and OnOk search for, compared without regard to
        /// case.
        /// </summary>
        public const string csSoftwareUpdates = "patch";  
        /// <summary>
        /// The component name.
        /// </summary>
        public override string ComponentName
        {
            get
            {
                return csSoftwareUpdates;
            }
        }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnLoad(XmlDocument settings)
        {
           return base.OnLoad(settings);
        }

        /// <summary>
        /// Persists data.
        /// </summary>
        /// <returns>Returns true if behavoir was successful.</returns>
        public override bool OnOk(XmlDocument settings)
        {
            return base.OnOk(settings);
        }

    }
}
