/*
 * Builds or validates the command that removes a provisioning profile, identified by the UUID in
 * its command dictionary. Each constructor fills in the RemoveProvisioningProfile request type
 * when none is present. The XML and Command constructors then reject any other request type with
 * CommandTypeMismatch.
 */
using System;

namespace EvdeVio.Command
{
    [Serializable]
    public class RemoveProvisioningProfileCommand : EvdeVio.Command.Command, System.Runtime.Serialization.ISerializable
    {
        #region Constructors
        /// <summary>
        /// Constructs a Request for removing a provisioning profile from the device
        /// </summary>
        public RemoveProvisioningProfileCommand()
            : base(string.Empty)
        {
            // Starts from empty XML, so RequestType is set here when absent. The KeyPresent check
            // keeps any value that is already present.
            if (!KeyPresent("RequestType")) { this.RequestType = Command.CommandType.RemoveProvisioningProfile; }
        }

        /// <summary>
        /// Constructs a RemoveProvisioningProfileCommand from a string XML representation of a CommandDictionary element
        /// </summary>
        /// <param name="xmlCommandNode">The XML contained in a CommandDictionary element</param>
        public RemoveProvisioningProfileCommand(string xmlCommandNode) : base(xmlCommandNode) 
        {
            // A missing RequestType is filled in before the check, so XML without one is accepted
            // as this command. XML that names another request type throws.
            if (!KeyPresent("RequestType")) { this.RequestType = Command.CommandType.RemoveProvisioningProfile; }
            if (RequestType != Command.CommandType.RemoveProvisioningProfile) 
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted RemoveProvisioningProfileCommand"); 
            }
        }

        /// <summary>
        /// Constructs a RemoveProvisioningProfileCommand subclass from the general Command passed in
        /// </summary>
        /// <param name="c">A base class of Command defining a valid RemoveProvisioningProfileCommand</param>
        public RemoveProvisioningProfileCommand(EvdeVio.Command.Command c) : base(c.GetXmlString()) 
        {
            // Applies the same defaulting and check to a Command passed as an object, rebuilt from
            // its XML text.
            if (!KeyPresent("RequestType")) { this.RequestType = Command.CommandType.RemoveProvisioningProfile; }
            if (RequestType != Command.CommandType.RemoveProvisioningProfile) 
            {
                throw new CommandTypeMismatch("Given Command does not represent a valid RemoveProvisioningProfileCommand"); 
            }
        }

        /// <summary>
        /// Reconstructs a RemoveProvisioningProfileCommand from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param><param name="ctxt">Ignored</param>
        public RemoveProvisioningProfileCommand(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion

        #region Properties
        public string UUID
        {
            // There is no try/catch here, unlike the response getters, so a failure in
            // GetStringValue reaches the caller.
            get { return CommandDictionary.GetStringValue("UUID"); }
            // The dictionary is fetched, changed and assigned back through the CommandDictionary
            // setter, which stores the updated dictionary on the command; keep the assignment
            // after the change.
            set { SolraNor.Payload.InternalPayload internalCopy = CommandDictionary; internalCopy.SetStringValue("UUID", value);
                CommandDictionary = internalCopy; }
        }
        #endregion
    }
}
