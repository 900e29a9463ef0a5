/*
 * Defines the installed-application-list request. It carries no settings of its own: the
 * constructors fill in the InstalledApplicationList RequestType when it is missing and reject XML
 * that names another type.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class InstalledApplicationListCommand : Command, ISerializable {
        public InstalledApplicationListCommand() :
            base(string.Empty) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.InstalledApplicationList;
            }
        }
        public InstalledApplicationListCommand(string xmlCommandNode) : base(xmlCommandNode) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.InstalledApplicationList;
            }
            if (RequestType != CommandType.InstalledApplicationList) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted InstalledApplicationListCommand");
            }
        }
        public InstalledApplicationListCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }
    }
}
