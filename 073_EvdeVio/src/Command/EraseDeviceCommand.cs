/*
 * Builds or reads an EraseDevice command, which carries no settings beyond its type. Each
 * constructor sets RequestType when it is absent and throws CommandTypeMismatch when the XML or
 * source command names another type, so an instance always holds the EraseDevice type.
 */
using System;
using System.Text;
using SolraNor;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace EvdeVio.Command
{
    /// <summary>
    /// Wrapper response class for EraseDevice commands
    /// </summary>
    [Serializable]
    public class EraseDeviceCommand : Command, ISerializable
    {


        /// <summary>
        /// Default constructor
        /// </summary>
        public EraseDeviceCommand() : base(string.Empty)
        {
            // Empty XML has no RequestType, so the default constructor always sets it.
            if(!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.EraseDevice;
            }
        }

        /// <summary>
        /// Base Constructor accepting the inner node of the command XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public EraseDeviceCommand(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.EraseDevice;
            }
            // A missing type has already been filled in, so only an explicit different type is
            // rejected.
            if (this.RequestType != CommandType.EraseDevice)
            {
                throw new CommandTypeMismatch("XML passed does not represent a properly-formatted EraseDeviceCommand");
            };
        }

        /// <summary>
        /// Constructor accepting a Command object and cloning it into an EraseDeviceCommand object
        /// </summary>
        /// <param name="c">Source Command object</param>
        public EraseDeviceCommand(Command c) : base(c.GetXmlString())
        {
            // The source command is copied through its XML string and checked like the string
            // constructor, letting a generic Command be narrowed to this type.
            if (!(this.KeyPresent("RequestType")))
            {
                this.RequestType = CommandType.EraseDevice;
            }
            if (this.RequestType != CommandType.EraseDevice)
            {
                throw new CommandTypeMismatch("Given Command does not represent a valid EraseDeviceCommand");
            }
        }

        #region ISerialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public EraseDeviceCommand(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
        #endregion


    }
}
