/*
 * Builds or reads a ProfileList command, which carries only its type. Constructors set RequestType
 * when absent and reject XML that names another type.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for ProfileList commands
    /// </summary>
    [Serializable]
    public class ProfileListCommand : Command, ISerializable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ProfileListCommand() : base(string.Empty)
        {
            // A new command starts with no RequestType, so it is assigned here.
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.ProfileList;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public ProfileListCommand(string xmlCommandNode)
            : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.ProfileList;
            }
            // Because a missing type was just filled in, only XML that explicitly names a
            // different type reaches the throw.
            if (this.RequestType != CommandType.ProfileList)
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted ProfileListCommand");
            };
        }


        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public ProfileListCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion
    }
}
