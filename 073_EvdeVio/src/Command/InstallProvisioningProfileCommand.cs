/*
 * Builds the command that asks a device to install a provisioning profile. The constructors set
 * RequestType when it is absent, and the XML constructor rejects any other type.
 * SetProvisioningProfile then stores the signed profile bytes as a base64 data value in the
 * command dictionary.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for InstallProvisioningProfileCommand commands
    /// </summary>
    [Serializable]
    public class InstallProvisioningProfileCommand : Command, ISerializable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InstallProvisioningProfileCommand() : base(string.Empty)
        {
            // An empty document has no RequestType, so a new command always gets this type here.
            if(!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.InstallProvisioningProfile;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public InstallProvisioningProfileCommand(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.InstallProvisioningProfile;
            }
            // The type is filled in before the check, so XML without RequestType is accepted and
            // becomes this command; only an explicit different type throws.
            if (this.RequestType != CommandType.InstallProvisioningProfile) 
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted InstallProvisioningProfileCommand");
            };
        }

        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public InstallProvisioningProfileCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion

        public void SetProvisioningProfile(byte[] signedProvisioningProfile)
        {

            // pl is assigned back through the CommandDictionary setter, so the change is stored
            // whether or not the getter hands out a copy.
            Payload.InternalPayload pl = CommandDictionary;
            // MakeBase64 turns the bytes into base64 text, which is stored under
            // ProvisioningProfile with the data type.
            pl.SetCustomValue("ProvisioningProfile", "data", MakeBase64(signedProvisioningProfile, 2, 68), true);
            CommandDictionary = pl;
        }
    }
}
