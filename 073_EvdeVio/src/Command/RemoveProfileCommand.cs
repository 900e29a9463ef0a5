/*
 * Builds the command that removes a configuration profile, named by its PayloadIdentifier in the
 * Identifier key of the command dictionary. The constructors fill in the RemoveProfile request
 * type when none is present and reject XML that names another type.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class RemoveProfileCommand : Command, ISerializable {
        public RemoveProfileCommand() :
            base(string.Empty) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.RemoveProfile;
            }
        }
        public RemoveProfileCommand(string xmlCommandNode) : base(xmlCommandNode) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.RemoveProfile;
            }
            if (RequestType != CommandType.RemoveProfile) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted RemoveProfileCommand");
            }
        }
        public RemoveProfileCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }

        public string Identifier {
            get { return CommandDictionary.GetStringValue("Identifier"); }
            set {
                InternalPayload pl = CommandDictionary;
                pl.SetStringValue("Identifier", value);
                CommandDictionary = pl;
            }
        }
    }
}
