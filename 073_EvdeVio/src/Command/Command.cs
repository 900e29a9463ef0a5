/*
 * Base of every MDM command. The XML is the dict the device is sent: a CommandUUID string and a
 * Command dict that holds RequestType and the command's own settings. Both are created when the
 * XML lacks them, so a new command gets a fresh UUID. CommandDictionary hands out a copy of the
 * Command dict, which is stored again by assigning it back; KeyPresent looks inside that dict, so
 * the subclasses' RequestType checks see the type the XML carries.
 */
using System;
using System.Runtime.Serialization;
using SolraNor;

namespace EvdeVio.Command
{
    /// <summary>
    /// Thrown when XML or a command names a RequestType other than the one the class stands for.
    /// </summary>
    [Serializable]
    public class CommandTypeMismatch : Exception, ISerializable
    {
        public CommandTypeMismatch(string message) : base(message) { }

        protected CommandTypeMismatch(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class Command : Payload, ISerializable
    {
        /// <summary>
        /// RequestType values; each name is the string written to and read from the XML.
        /// </summary>
        public enum CommandType
        {
            CertificateList,
            ClearPasscode,
            DeviceInformation,
            DeviceLock,
            EraseDevice,
            InstallProfile,
            InstallProvisioningProfile,
            InstalledApplicationList,
            ProfileList,
            ProvisioningProfileList,
            RemoveProfile,
            RemoveProvisioningProfile,
            Restrictions,
            SecurityInfo
        }

        /// <summary>
        /// Takes the whole command dict, as GetXmlString gives it; an empty string starts a new
        /// command.
        /// </summary>
        public Command(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!base.KeyPresent("Command"))
            {
                SetInternalPayload("Command", new InternalPayload());
            }
            if (!base.KeyPresent("CommandUUID"))
            {
                SetStringValue("CommandUUID", Guid.NewGuid().ToString());
            }
        }

        public Command(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

        public string CommandUUID
        {
            get { return GetStringValue("CommandUUID"); }
        }

        /// <summary>
        /// A copy of the Command dict; changes are kept only when it is assigned back.
        /// </summary>
        protected InternalPayload CommandDictionary
        {
            get { return GetInternalPayload("Command"); }
            set { SetInternalPayload("Command", value); }
        }

        /// <summary>
        /// Looks for the key in the Command dict, where RequestType and the settings live.
        /// </summary>
        public new bool KeyPresent(string key)
        {
            return CommandDictionary.KeyPresent(key);
        }

        public CommandType RequestType
        {
            get { return (CommandType)Enum.Parse(typeof(CommandType), CommandDictionary.GetStringValue("RequestType")); }
            set
            {
                InternalPayload pl = CommandDictionary;
                pl.SetStringValue("RequestType", value.ToString());
                CommandDictionary = pl;
            }
        }
    }
}
