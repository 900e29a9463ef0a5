/*
 * Defines the device-lock request, which locks the screen at once. It carries no settings of its
 * own: the constructors fill in the DeviceLock RequestType when it is missing and reject XML that
 * names another type.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class DeviceLockCommand : Command, ISerializable {
        public DeviceLockCommand() :
            base(string.Empty) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.DeviceLock;
            }
        }
        public DeviceLockCommand(string xmlCommandNode) : base(xmlCommandNode) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.DeviceLock;
            }
            if (RequestType != CommandType.DeviceLock) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted DeviceLockCommand");
            }
        }
        public DeviceLockCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }
    }
}
