/*
 * Builds or reads a SecurityInfo command, which carries no settings beyond its type. Each
 * constructor sets RequestType when absent and throws CommandTypeMismatch when it names another
 * type, so every instance is known to be a SecurityInfo command.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for Security Info commands
    /// </summary>
    [Serializable]
    public class SecurityInfoCommand : Command, ISerializable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SecurityInfoCommand() : base(string.Empty)
        {
            // An empty document never contains RequestType, so the default constructor always
            // assigns it.
            if(!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.SecurityInfo;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public SecurityInfoCommand(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.SecurityInfo;
            }
            // The type is filled in before the comparison, so only XML that explicitly names a
            // different type throws.
            if (this.RequestType != CommandType.SecurityInfo)
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted SecurityInfoCommand");
            };
        }

        /// <summary>
        /// Constructor accepting a Command object and cloning it into a SecurityInfoCommand object
        /// </summary>
        /// <param name="c">Source Command object</param>
        public SecurityInfoCommand(Command c) : base(c.GetXmlString())
        {
            // Copies the source command through its XML string and applies the same fill-in and
            // check, so a generic Command can be narrowed to this type.
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.SecurityInfo;
            }
            if (this.RequestType != CommandType.SecurityInfo)
            {
                throw new CommandTypeMismatch("Given Command does not represent a valid SecurityInfoCommand");
            }
        }


        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public SecurityInfoCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion
    }
}
