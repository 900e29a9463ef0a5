/*
 * Base of the check-in messages a device sends on its own (Authenticate, TokenUpdate, CheckOut).
 * CheckInType is read from the MessageType key; the subclasses check that the message is a
 * check-in of their kind.
 */
using System;
using System.Runtime.Serialization;

namespace EvdeVio.Response.CheckIn
{
    [Serializable]
    public class CheckInResponse : EvdeVio.Response.Response, ISerializable
    {
        public enum CheckInResponseType
        {
            Authenticate,
            TokenUpdate,
            CheckOut
        }

        public CheckInResponse(string xmlCommandNode) : base(xmlCommandNode) { }

        public CheckInResponse(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

        public CheckInResponseType CheckInType
        {
            get { return (CheckInResponseType)Enum.Parse(typeof(CheckInResponseType), GetStringValue("MessageType")); }
        }
    }
}
