/*
 * Defines the provisioning-profile-list request. It carries no settings of its own: the
 * constructors fill in the ProvisioningProfileList RequestType when it is missing and reject XML
 * that names another type.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class ProvisioningProfileListCommand : Command, ISerializable {
        public ProvisioningProfileListCommand() :
            base(string.Empty) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.ProvisioningProfileList;
            }
        }
        public ProvisioningProfileListCommand(string xmlCommandNode) : base(xmlCommandNode) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.ProvisioningProfileList;
            }
            if (RequestType != CommandType.ProvisioningProfileList) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted ProvisioningProfileListCommand");
            }
        }
        public ProvisioningProfileListCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }
    }
}
