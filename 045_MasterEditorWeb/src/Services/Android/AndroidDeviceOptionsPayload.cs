/*
 * Android device-options payload. The constructor tags new instances with its payload type, and
 * two MPEInt settings are serialized. EncryptionLevel's documented 0 to 100 range and -1 off value
 * are not checked here.
 */
using MasterPolicyEditorLib;
using System.Runtime.Serialization;

namespace MasterEditor.Web.Services.Android
{
    /// <summary>
    ///  Class used to represent a Android DeviceOptions Payload that conforms
    ///  to the IME_AndroidDeviceOptionsService interface.
    /// </summary>
    [DataContract]
    public class AndroidDeviceOptionsPayload : BasicPayload
    {
        /// <summary>
        /// Payload type string, copied into PayloadType by the constructor.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.android.deviceoptions";

        /// <summary>
        /// Constructor used to instantiate a new Android DeviceOptionsPayload class.
        /// </summary>
        public AndroidDeviceOptionsPayload()
        {
            // Runs only for code-created instances, not deserialized ones.
            PayloadType = PAYLOAD_TYPE;
        }

        /// <summary>
        /// Get or Set the EncryptionLevel number
        /// valid values are 0 to 100
        /// -1 disables the field
        /// </summary>
        [DataMember]
        public MPEInt EncryptionLevel { get; set; }

        /// <summary>
        /// Get or set the Disable camera flag.
        /// </summary>
        [DataMember]
        public MPEInt DisableCamera { get; set; }

    }
}
