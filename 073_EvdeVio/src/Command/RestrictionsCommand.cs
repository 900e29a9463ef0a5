/*
 * Builds or reads a Restrictions command. Each constructor sets RequestType when it is absent and
 * throws CommandTypeMismatch when the XML or source command carries another type. The
 * ProfileRestrictions flag is kept in the command dictionary and changed by reading the
 * dictionary, editing it and assigning it back.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for Restrictions commands
    /// </summary>
    [Serializable]
    public class RestrictionsCommand : Command, ISerializable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RestrictionsCommand() : base(string.Empty)
        {
            // A command built from nothing has no RequestType yet, so it is always set here.
            if(!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.Restrictions;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public RestrictionsCommand(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.Restrictions;
            }
            // Filling the type in before checking means XML without RequestType is taken as a
            // Restrictions command; only an explicit other type is rejected.
            if (this.RequestType != CommandType.Restrictions)
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted RestrictionsCommand");
            };
        }

        /// <summary>
        /// Constructor accepting a Command object and cloning it into a RestrictionCommand object
        /// </summary>
        /// <param name="c">Source Command object</param>
        public RestrictionsCommand(Command c) : base(c.GetXmlString())
        {
            // The source command is copied through its XML string, and the result goes through the
            // same fill-in and check as the string constructor.
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.Restrictions;
            }
            if (this.RequestType != CommandType.Restrictions)
            {
                throw new CommandTypeMismatch("Given Command does not represent a valid RestrictionsCommand");
            }
        }



        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public RestrictionsCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion


        public bool ProfileRestrictions
        {
            get
            {
                // Unlike the Profile getters, nothing catches errors here, so any failure of the
                // lookup reaches the caller.
                return CommandDictionary.GetBoolValue("ProfileRestrictions");
            }
            set
            {
                // Writing pl back through the setter stores the change regardless of whether the
                // getter returned a copy.
                Payload.InternalPayload pl = CommandDictionary;
                pl.SetBoolValue("ProfileRestrictions", value);
                CommandDictionary = pl;
            }
        }
    }
}
