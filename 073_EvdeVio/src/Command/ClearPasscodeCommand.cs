/*
 * Builds or reads a ClearPasscode command. Constructors set RequestType when it is absent and
 * throw CommandTypeMismatch when it names another type. UnlockToken is kept in the command
 * dictionary as a data value, read back as a string and written by reading the dictionary, editing
 * it and assigning it back.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for ClearPasscode commands
    /// </summary>
    [Serializable]
    public class ClearPasscodeCommand : Command, ISerializable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ClearPasscodeCommand() : base(string.Empty)
        {
            // Empty XML has no RequestType, so the default constructor always assigns it.
            if(!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.ClearPasscode;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public ClearPasscodeCommand(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.ClearPasscode;
            }
            // The type was filled in when missing, so only XML that explicitly names another type
            // throws.
            if (this.RequestType != CommandType.ClearPasscode)
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted ClearPasscodeCommand");
            };
        }

        /// <summary>
        /// Constructor accepting a Command object and cloning it into a ClearPasscodeCommand object
        /// </summary>
        /// <param name="c">Source Command object</param>
        public ClearPasscodeCommand(Command c) : base(c.GetXmlString())
        {
            // Copies the source command through its XML string, then applies the same fill-in and
            // check as the string constructor.
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.ClearPasscode;
            }
            if (this.RequestType != CommandType.ClearPasscode)
            {
                throw new CommandTypeMismatch("Given Command does not represent a valid ClearPasscodeCommand");
            }
        }

        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public ClearPasscodeCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion

        public string UnlockToken
        {
            get
            {
                // No error handling here, so a failed lookup reaches the caller.
                return CommandDictionary.GetStringValue("UnlockToken");
            }
            set
            {
                Payload.InternalPayload pl = CommandDictionary;
                // The value is stored as given under the data type, with no MakeBase64 step as in
                // SetProvisioningProfile, and pl is assigned back so the setter records the
                // change.
                pl.SetCustomValue("UnlockToken", "data", value);
                CommandDictionary = pl;
            }
        }
    }
}
