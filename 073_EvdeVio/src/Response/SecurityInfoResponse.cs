/*
 * Reads a security-info reply. The constructors accept XML or another response and throw
 * ResponseTypeMismatch unless its type is SecurityInfo. SecurityInformation lifts the nested
 * SecurityInfo entry into a SecurityInfo payload. That payload's passcode and encryption readers
 * never throw, and they turn a missing or unreadable value into false or None.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using SolraNor;
namespace EvdeVio.Response {
    [Serializable]
    public class SecurityInfoResponse : Response, ISerializable {

        // prevent the default parameterless constructor
        private SecurityInfoResponse() :
            base(string.Empty) {
        }
        public SecurityInfoResponse(string xmlCommandNode) :
            base(xmlCommandNode) {
            if (Type != ResponseType.SecurityInfo) {
                throw new ResponseTypeMismatch(
                    "Given XML does not represent a valid SecurityInfo Response");
            } 
        }
        /// <summary>
        /// Rebuilds the response from the other response's XML string and applies the same
        /// SecurityInfo type check as the string constructor.
        /// </summary>
        public SecurityInfoResponse(Response r) : 
            base(r.GetXmlString()) {
            if (Type != ResponseType.SecurityInfo) {
                throw new ResponseTypeMismatch(
                    "Given Response does not represent a valid SecurityInfo Response");
            }
        }
        // this is required to maintain backwards compatibility with various interfaces/APIs
        public SecurityInfoResponse(SerializationInfo info, StreamingContext ctxt) :
            this(info.GetString("XML")) {
        }
        // the "normal approach" to know if a key is here or not will throw a misleading error if the key is present but not in the 
        //   proper node/type format and there was not chance for us to check the node type, so we will use this instead
        protected string SecurityInfoXML {
            // A missing key yields an empty string, which SecurityInformation turns into an empty
            // dict. Every reader on the result then returns its default.
            get {
                if (!KeyPresent("SecurityInfo")) {
                    return string.Empty;
                }
                return GetCustomValue("SecurityInfo", true);
            }
        }
        // to get the contents of the SecurityInfo dictionary, preform the following
        public SecurityInfo SecurityInformation {
            get {
                XmlDocument doc = new XmlDocument();
                // The stored text is wrapped in dict tags before loading, so /dict is the root and
                // rootNode[0] always exists once LoadXml succeeds. Content that is not well-formed
                // makes LoadXml throw XmlException out of this getter. A new SecurityInfo is built
                // on every access.
                doc.LoadXml("<dict>" + SecurityInfoXML + "</dict>");
                XmlNodeList rootNode = doc.SelectNodes("/dict");
                return new SecurityInfo(rootNode[0].OuterXml);
            }
        }
        [Serializable]
        public class SecurityInfo : Payload, ISerializable {
            // prevent the default parameterless constructor
            private SecurityInfo() : 
                base(string.Empty) {
            }
            public SecurityInfo(string xmlCommandNode) :
                base(xmlCommandNode) {
            }
            // this is required to maintain backwards compatibility with various interfaces/APIs
            public SecurityInfo(SerializationInfo info, StreamingContext ctxt) :
                this(info.GetString("XML")) {
            }
            public bool PasscodePresent {
                get {
                    try {
                        // The bare catch turns any failure of GetBoolValue, such as a missing key,
                        // into false, so a missing entry cannot be told apart from a stored false.
                        return GetBoolValue("PasscodePresent");
                    } catch {
                        return false;
                    }
                }
            }
            public bool PasscodeIsCompliant {
                get {
                    try {
                        // Reads the key PasscodeCompliant, not the property name, and falls back
                        // to false on any read failure.
                        return GetBoolValue("PasscodeCompliant");
                    } catch {
                        return false;
                    }
                }
            }
            public bool PasscodeIsCompliantWithProfiles {
                get {
                    try {
                        return GetBoolValue("PasscodeCompliantWithProfiles");
                    } catch {
                        return false;
                    }
                }
            }
            public HardwareEncryptionLevel HardwareEncryptionCaps {
                get {
                    try {
                        // Only 1, 2 and 3 map to a level. Any other integer, 0 included, reaches
                        // the default case, and its FormatException is caught below together with
                        // read failures. So a stored 4 and a missing key both give None.
                        switch (GetIntValue("HardwareEncryptionCaps")) {
                            case 1:
                                // this gets 0001
                                return HardwareEncryptionLevel.BlockLevelEncryption;
                            case 2:
                                // this gets 0010
                                return HardwareEncryptionLevel.FileLevelEncryption;
                            case 3:
                                // this gets 0011
                                return HardwareEncryptionLevel.BlockAndFileLevelEncryption;
                            default:
                                throw new FormatException(
                                    "HardwareEncryptionCaps contains an invalid value");
                        }
                    } catch {
                        // missing node/bad format, not compliant
                        return HardwareEncryptionLevel.None;
                    }
                }
            }
            /// <summary>
            /// Values follow bits: 3 equals 1 | 2, meaning block and file together, and None is 0.
            /// </summary>
            public enum HardwareEncryptionLevel {
                BlockLevelEncryption = 1,
                FileLevelEncryption = 2,
                BlockAndFileLevelEncryption = 3,
                None = 0
            }
        }
        
    }
}
