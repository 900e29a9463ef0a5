/*
 * Base of every message a device sends: a command result or a check-in. It takes the dict itself
 * or a whole plist document, whose dict is then used. A device does not name the command it
 * answers, so Type is worked out from the keys: MessageType marks a check-in, and each list or
 * query result has its own key.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using SolraNor;

namespace EvdeVio.Response
{
    /// <summary>
    /// Thrown when a message is not of the kind the class stands for.
    /// </summary>
    [Serializable]
    public class ResponseTypeMismatch : Exception, ISerializable
    {
        public ResponseTypeMismatch(string message) : base(message) { }

        protected ResponseTypeMismatch(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class Response : Payload, ISerializable
    {
        public enum ResponseType
        {
            Unknown,
            CheckIn,
            CertificateList,
            DeviceInformation,
            InstalledApplicationList,
            ProfileList,
            ProvisioningProfileList,
            Restrictions,
            SecurityInfo
        }

        public Response(string xmlCommandNode) : base(GetDict(xmlCommandNode)) { }

        public Response(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

        /// <summary>
        /// Returns the dict of a plist document; anything else is passed on unchanged.
        /// </summary>
        private static string GetDict(string xml)
        {
            if (xml == null || xml.IndexOf("<plist", StringComparison.Ordinal) < 0)
            {
                return xml;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNode dict = doc.SelectSingleNode("/plist/dict");
            return dict == null ? xml : dict.OuterXml;
        }

        public ResponseType Type
        {
            get
            {
                if (KeyPresent("MessageType")) { return ResponseType.CheckIn; }
                if (KeyPresent("QueryResponses")) { return ResponseType.DeviceInformation; }
                if (KeyPresent("CertificateList")) { return ResponseType.CertificateList; }
                if (KeyPresent("InstalledApplicationList")) { return ResponseType.InstalledApplicationList; }
                if (KeyPresent("ProfileList")) { return ResponseType.ProfileList; }
                if (KeyPresent("ProvisioningProfileList")) { return ResponseType.ProvisioningProfileList; }
                if (KeyPresent("SecurityInfo")) { return ResponseType.SecurityInfo; }
                if (KeyPresent("GlobalRestrictions") || KeyPresent("ProfileRestrictions")) { return ResponseType.Restrictions; }
                return ResponseType.Unknown;
            }
        }

        /// <summary>
        /// The device's UDID; empty when the message carries none.
        /// </summary>
        public string UDID
        {
            get { try { return GetStringValue("UDID"); } catch { return string.Empty; } }
        }
    }
}
