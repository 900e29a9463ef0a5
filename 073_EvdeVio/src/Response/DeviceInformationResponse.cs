/*
 * Parses a device information reply. The constructor requires the DeviceInformation response type,
 * and QueryResponse wraps the raw QueryResponses fragment in a <dict> root and hands it to a
 * QueryResponses payload. That payload's getters each read one key and never throw: strings fall
 * back to an empty string, booleans to false, capacities to Double.MinValue and the cellular type
 * to None. A new QueryResponses is parsed on every read of QueryResponse.
 */
using SolraNor;
using System;
using System.Xml;

namespace EvdeVio.Response
{
    [Serializable]
    public class DeviceInformationResponse : EvdeVio.Response.Response, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private DeviceInformationResponse() : base(String.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a Response from the supplied XML fragment found within a plist
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within another parent plist, corresponding to this Response</param>
        public DeviceInformationResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            // Type is read after the base constructor has parsed the XML. Any other reply kind
            // throws ResponseTypeMismatch.
            if (this.Type != ResponseType.DeviceInformation)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid DeviceInformation Response");
            }
        }

        /// <summary>
        /// Constructs a DeviceInformationResponse subclass from the general Response passed in
        /// </summary>
        /// <param name="r">A base class of Response defining a valid DeviceInformationResponse</param>
        public DeviceInformationResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            // The object is rebuilt from the XML text of r and checked the same way;
            // deserialization also reaches this check through the string constructor.
            if (this.Type != ResponseType.DeviceInformation)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid DeviceInformation Response");
            }
        }

        /// <summary>
        /// Reconstructs a DeviceInformationResponse from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public DeviceInformationResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion

        #region QueryResponses
        /// <summary>
        /// Raw XML fragment from the /dict/dict element of the Response
        /// representing the QueryResponse's for this DeviceInformationResponse
        /// </summary>
        protected string QueryResponsesXML
        {
            // Returns an empty string when QueryResponses is absent, so QueryResponse still
            // returns an object whose getters all return their fallbacks.
            get { if (!KeyPresent("QueryResponses")) { return String.Empty; } return GetCustomValue("QueryResponses", true); }
        }

        /// <summary>
        /// The DeviceInformationResponse.QueryResponses object representing the QueryResponse's
        /// within this DeviceInformationResponse
        /// </summary>
        public QueryResponses QueryResponse
        {
            get
            {
                // A new document is parsed on every read. Callers that read many fields should
                // keep the returned QueryResponses.
                XmlDocument doc = new XmlDocument();
                // The fragment holds only the dictionary's children, so it is wrapped in a <dict>
                // root. Malformed text makes LoadXml throw an XmlException, which is not caught.
                doc.LoadXml("<dict>" + QueryResponsesXML + "</dict>");
                XmlNodeList list = doc.SelectNodes("/dict");
                // The /dict query always matches the single root element, so list[0] exists.
                return new QueryResponses(list[0].OuterXml);
            }
        }
        #endregion

        #region Structures
        /// <summary>
        /// Represents the QueryResponses set of information
        /// </summary>
        public class QueryResponses : SolraNor.Payload
        {
            #region Private Constructors
            // No default constructor without parameters, obviously
            private QueryResponses() : base(String.Empty) { }
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs a QueryResponses from the supplied XML fragment found within a QueryResponse dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within another QueryResponse dictionary, corresponding to this QueryResponses</param>
            public QueryResponses(string xmlCommandNode) : base(xmlCommandNode) { }
            #endregion

            #region UDID
            /// <summary>
            /// Represents the udid of the device.  The one thing that should be present in a CheckOut
            /// </summary>
            public string UDID
            {
                // UDID, like every string field here, comes back empty rather than null when
                // missing or unreadable. Test for an empty string to detect absence.
                get { try { return GetStringValue("UDID"); } catch { return string.Empty; } }
            }
            #endregion

            #region DeviceName
            /// <summary>
            /// Represents the device name as specified by the user
            /// </summary>
            public string DeviceName
            {
                // Returns an empty string when DeviceName is missing.
                get { try { return GetStringValue("DeviceName"); } catch { return string.Empty; } }
            }
            #endregion

            #region OSVersion
            /// <summary>
            /// Represents the OS version the device is running
            /// </summary>
            public string OSVersion
            {
                // Returns the version as stored text, not as a parsed version, so it must be
                // parsed before any ordering comparison.
                get { try { return GetStringValue("OSVersion"); } catch { return string.Empty; } }
            }
            #endregion

            #region BuildVersion
            /// <summary>
            /// Represents the OS build version the device is running
            /// </summary>
            public string BuildVersion
            {
                // Returns an empty string when BuildVersion is missing.
                get { try { return GetStringValue("BuildVersion"); } catch { return string.Empty; } }
            }
            #endregion

            #region ModelName
            /// <summary>
            /// Represents the user-friendly device model the device is running
            /// </summary>
            public string ModelName
            {
                // ModelName and Model are separate keys, and each falls back to an empty string on
                // its own.
                get { try { return GetStringValue("ModelName"); } catch { return string.Empty; } }
            }
            #endregion

            #region Model
            /// <summary>
            /// Represents the logical device model the device is running
            /// </summary>
            public string Model
            {
                // Returns an empty string when Model is missing, even if ModelName is present.
                get { try { return GetStringValue("Model"); } catch { return string.Empty; } }
            }
            #endregion

            #region ProductName
            /// <summary>
            /// Represents the device's product name
            /// </summary>
            public string ProductName
            {
                // Returns an empty string when ProductName is missing.
                get { try { return GetStringValue("ProductName"); } catch { return string.Empty; } }
            }
            #endregion

            #region SerialNumber
            /// <summary>
            /// Represents the device's serial number
            /// </summary>
            public string SerialNumber
            {
                // Returns an empty string when SerialNumber is missing or not a string.
                get { try { return GetStringValue("SerialNumber"); } catch { return string.Empty; } }
            }
            #endregion

            #region DeviceCapacity
            /// <summary>
            /// Represents the device's capacity in gigabytes
            /// </summary>
            public double DeviceCapacity
            {
                // Double.MinValue marks a missing or non-numeric capacity. It is the most negative
                // double, so check for it before summing or comparing capacities.
                get { try { return GetDoubleValue("DeviceCapacity"); } catch { return Double.MinValue; } }
            }
            #endregion

            #region AvailableDeviceCapacity
            /// <summary>
            /// Represents the device's available capacity in gigabytes
            /// </summary>
            public double AvailableDeviceCapacity
            {
                // Uses the same sentinel, so a used-space figure computed as DeviceCapacity minus
                // AvailableDeviceCapacity is meaningful only when neither value is
                // Double.MinValue.
                get { try { return GetDoubleValue("AvailableDeviceCapacity"); } catch { return Double.MinValue; } }
            }
            #endregion
            
            #region CellularTechnology
            /// <summary>
            /// Represents the device's main cellular technology
            /// </summary>
            public CellularTechnologies CellularTechnology
            {
                get
                {
                    try
                    {
                        // Maps 1 to GSM and 2 to CDMA. A stored 0, any other number, a missing key
                        // or a non-integer all give None, so None does not separate absent data
                        // from no cellular technology.
                        switch (GetIntValue("CellularTechnology"))
                        {
                            case 2: return CellularTechnologies.CDMA;
                            case 1: return CellularTechnologies.GSM;
                            default: return CellularTechnologies.None;
                        }
                    }
                    catch { return CellularTechnologies.None; }
                }
            }

            /// <summary>
            /// Available Cellular Technology types
            /// </summary>
            public enum CellularTechnologies { None, GSM, CDMA }
            #endregion

            #region IMEI
            /// <summary>
            /// Represents the device's IMEI
            /// </summary>
            public string IMEI
            {
                // Returns an empty string when IMEI is missing.
                get { try { return GetStringValue("IMEI"); } catch { return string.Empty; } }
            }
            #endregion

            #region MEID
            /// <summary>
            /// Represents the device's MEID
            /// </summary>
            public string MEID
            {
                // Returns an empty string when MEID is missing, independently of IMEI.
                get { try { return GetStringValue("MEID"); } catch { return string.Empty; } }
            }
            #endregion

            #region ModemFirmwareVersion
            /// <summary>
            /// Represents the device's current modem firmware version
            /// </summary>
            public string ModemFirmwareVersion
            {
                // Returns the firmware version as stored text, or an empty string when it is
                // missing.
                get { try { return GetStringValue("ModemFirmwareVersion"); } catch { return string.Empty; } }
            }
            #endregion

            #region ICCID
            /// <summary>
            /// Represents the device's ICCID
            /// </summary>
            public string ICCID
            {
                // Returns an empty string when ICCID is missing.
                get { try { return GetStringValue("ICCID"); } catch { return string.Empty; } }
            }
            #endregion

            #region BluetoothMAC
            /// <summary>
            /// Represents the device's Bluetooth MAC address
            /// </summary>
            public string BluetoothMAC
            {
                // Returns the address as stored text with no format check, or an empty string when
                // it is missing.
                get { try { return GetStringValue("BluetoothMAC"); } catch { return string.Empty; } }
            }
            #endregion

            #region WiFiMAC
            /// <summary>
            /// Represents the device's Wi-Fi MAC address
            /// </summary>
            public string WiFiMAC
            {
                // Returns the address as stored text with no format check, or an empty string when
                // it is missing.
                get { try { return GetStringValue("WiFiMAC"); } catch { return string.Empty; } }
            }
            #endregion

            #region CurrentCarrierNetwork
            /// <summary>
            /// Represents the device's current carrier
            /// </summary>
            public string CurrentCarrierNetwork
            {
                // Returns an empty string when CurrentCarrierNetwork is missing.
                get { try { return GetStringValue("CurrentCarrierNetwork"); } catch { return string.Empty; } }
            }
            #endregion

            #region SIMCarrierNetwork
            /// <summary>
            /// Represents the device's SIM carrier
            /// </summary>
            public string SIMCarrierNetwork
            {
                // Returns an empty string when SIMCarrierNetwork is missing, independently of the
                // current carrier.
                get { try { return GetStringValue("SIMCarrierNetwork"); } catch { return string.Empty; } }
            }
            #endregion

            #region CarrierSettingsVersion
            /// <summary>
            /// Represents the device's current carrier settings version
            /// </summary>
            public string CarrierSettingsVersion
            {
                // Returns an empty string when CarrierSettingsVersion is missing.
                get { try { return GetStringValue("CarrierSettingsVersion"); } catch { return string.Empty; } }
            }
            #endregion

            #region PhoneNumber
            /// <summary>
            /// Represents the device's current phone number, if available
            /// </summary>
            public string PhoneNumber
            {
                // Returns an empty string when no phone number is stored.
                get { try { return GetStringValue("PhoneNumber"); } catch { return string.Empty; } }
            }
            #endregion

            #region DataRoamingEnabled
            /// <summary>
            /// Represents the device's status of DataRoamingEnabled
            /// </summary>
            public bool DataRoamingEnabled
            {
                // Returns false both when DataRoamingEnabled is false and when it is missing or
                // not a boolean.
                get { try { return GetBoolValue("DataRoamingEnabled"); } catch { return false; } }
            }
            #endregion

            #region isRoaming
            /// <summary>
            /// Represents the device's status of Roaming
            /// </summary>
            public bool isRoaming
            {
                // Returns false both when isRoaming is false and when it is missing or not a
                // boolean.
                get { try { return GetBoolValue("isRoaming"); } catch { return false; } }
            }
            #endregion

            #region SubscriberMCC
            /// <summary>
            /// Represents the device's subscriber mobile country code
            /// </summary>
            public string SubscriberMCC
            {
                // Mobile country and network codes are kept as the stored text, so leading zeros
                // survive; the value is empty when the key is missing.
                get { try { return GetStringValue("SubscriberMCC"); } catch { return String.Empty; } }
            }
            #endregion

            #region SubscriberMNC
            /// <summary>
            /// Represents the device's subscriber mobile network code
            /// </summary>
            public string SubscriberMNC
            {
                // Returns the network code as stored text, or an empty string when it is missing.
                get { try { return GetStringValue("SubscriberMNC"); } catch { return String.Empty; } }
            }
            #endregion

            #region SIMMCC
            /// <summary>
            /// Represents the device's sim's mobile country code
            /// </summary>
            public string SIMMCC
            {
                // Returns the SIM's country code as stored text, or an empty string when it is
                // missing.
                get { try { return GetStringValue("SIMMCC"); } catch { return String.Empty;  } }
            }
            #endregion

            #region SIMMNC
            /// <summary>
            /// Represents the device's sim's mobile network code
            /// </summary>
            public string SIMMNC
            {
                // Returns the SIM's network code as stored text, or an empty string when it is
                // missing.
                get { try { return GetStringValue("SIMMNC"); } catch { return String.Empty; } }
            }
            #endregion

            #region CurrentMCC
            /// <summary>
            /// Represents the device's current mobile country code
            /// </summary>
            public string CurrentMCC
            {
                // Returns the current country code as stored text, or an empty string when it is
                // missing.
                get { try { return GetStringValue("CurrentMCC"); } catch { return String.Empty; } }
            }
            #endregion

            #region CurrentMNC
            /// <summary>
            /// Represents the device's current mobile network code
            /// </summary>
            public string CurrentMNC
            {
                // Returns the current network code as stored text, or an empty string when it is
                // missing.
                get { try { return GetStringValue("CurrentMNC"); } catch { return String.Empty; } }
            }
            #endregion
        }
        #endregion

    }
}
