/*
 * Builds the device-information request as an XML payload whose Queries entry is a list of string
 * elements, one per item the device should report. Each boolean property reads its state by
 * parsing that list with GetQueries. It writes by adding or removing its own exact name and
 * storing the whole list back through SetQueries and the Queries property. The payload is
 * therefore the only state, and nothing is cached between calls. AllQueries, AllDeviceQueries and
 * AllNetworkQueries only combine or fan out to the single flags. The constructors make sure a
 * RequestType is present and reject XML tagged with any other command type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;

namespace EvdeVio.Command {
    [Serializable]
    public class DeviceInformationCommand : Command, ISerializable {
        /// <summary>
        /// Starts from an empty payload and writes the RequestType key only when it is absent, so a
        /// value the base already placed there is kept. Unlike the other constructors, no type
        /// check runs here.
        /// </summary>
        public DeviceInformationCommand() : 
        base(string.Empty) {
            // if for some reason the request type was overwritten, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.DeviceInformation;
            }
        }
        /// <summary>
        /// A missing RequestType is filled in before the check, so XML with no type at all is
        /// accepted and tagged as DeviceInformation. Only XML that carries a different type throws
        /// CommandTypeMismatch.
        /// </summary>
        public DeviceInformationCommand(string xmlCommandNode) : base(xmlCommandNode) {
            // if for some reason the request type was removed, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.DeviceInformation;
            }
            // By this point RequestType is always present, because the block above supplies it, so
            // this test only fails for an explicitly different type.
            if (base.RequestType != CommandType.DeviceInformation){
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted DeviceInformationCommand");
            }
        }
        /// <summary>
        /// Rebuilds the command from the other command's XML string, then applies the same
        /// fill-then-check as the string constructor. A command of another type throws, and one
        /// with no type becomes a DeviceInformation request.
        /// </summary>
        public DeviceInformationCommand(Command c) :
        base(c.GetXmlString()) {
            // if for some reason the request type was removed, it is corrected by this constructor
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.DeviceInformation;
            }
            if (RequestType != CommandType.DeviceInformation) {
                throw new CommandTypeMismatch(
                    "Given Command does not represent a valid DeviceInformationCommandCommand");
            }
        }
        // this is required to maintain backwards compatibility with various interfaces/APIs
        public DeviceInformationCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }

        #region IsRelevant DeviceInformationCommand Items
        /// <summary>
        /// Umbrella flag over all 29 queries: UDID, 13 device items and 15 network items.
        /// </summary>
        public bool AllQueries {
            get {
                // True only when every single flag is set, so one missing name, such as no
                // WiFiMAC, makes this false even if the other 28 are present.
                return (UDID && AllDeviceQueries && AllNetworkQueries);
            }
            // Fans out through UDID and the two group setters. Each of the 29 single setters
            // reparses and rewrites the Queries list, so one assignment here does 29 full
            // read-write round trips. Setting false clears only these known names and leaves any
            // other string in the list untouched.
            set {
                UDID = value;
                AllDeviceQueries = value;
                AllNetworkQueries = value;
            }
        }
        
        /// <summary>
        /// Pattern shared by every single flag below. The getter parses the stored list and tests
        /// for the exact, case-sensitive name. The setter adds the name at the end when it is
        /// turned on and absent, and removes it when it is turned off and present.
        /// </summary>
        public bool UDID { 
            get {
                // The list is parsed fresh on every read, so the result always reflects the
                // current payload, including edits made through any other flag.
                List<string> udidQuery = GetQueries();
                return udidQuery.Contains("UDID");
            }
            set {
                List<string> udidQuery = GetQueries();
                // The presence test keeps repeated true assignments from adding the name twice.
                // For example, [UDID, Model] stays [UDID, Model] when UDID is set to true again.
                if (value && !udidQuery.Contains("UDID")) {
                    udidQuery.Add("UDID");
                }
                // List.Remove drops only the first match. If loaded XML listed a name twice, one
                // copy is left and the getter still reports true.
                if (!value && udidQuery.Contains("UDID")){
                    udidQuery.Remove("UDID");
                }
                // Runs even when nothing changed, so every assignment rewrites the stored Queries
                // value in the same string-element form.
                SetQueries(udidQuery);
            }
        }
        
        #region All Queries
        /// <summary>
        /// Groups the 13 device items. The getter is true only if all 13 names are present.
        /// </summary>
        public bool AllDeviceQueries {
            get{
                return (DeviceName && OSVersion && BuildVersion && ModelName && Model && ProductName && 
                        SerialNumber && DeviceCapacity && AvailableDeviceCapacity && CellularTechnology && 
                        IMEI && MEID && ModemFirmwareVersion);
            }
            // Each line is a separate read-modify-write of the Queries list. Names that get added
            // are appended in this order after whatever is already stored.
            set {
                this.DeviceName = value;
                this.OSVersion = value;
                this.BuildVersion = value;
                this.ModelName = value;
                this.Model = value;
                this.ProductName = value;
                this.SerialNumber = value;
                this.DeviceCapacity = value;
                this.AvailableDeviceCapacity = value;
                this.CellularTechnology = value;
                this.IMEI = value;
                this.MEID = value;
                this.ModemFirmwareVersion = value;
            }
        }
        #endregion
        // all the different queries
        public bool DeviceName {
            // List.Contains compares whole strings, so DeviceName is not matched by partial names
            // and each flag tests only its own entry.
            get {
                List<string> deviceNameQuery = GetQueries();
                return deviceNameQuery.Contains("DeviceName");
            }
            set {
                List<string> deviceNameQuery = GetQueries();
                if (value && !deviceNameQuery.Contains("DeviceName")) {
                    deviceNameQuery.Add("DeviceName");
                }
                if (!value && deviceNameQuery.Contains("DeviceName")) {
                    deviceNameQuery.Remove("DeviceName");
                }
                SetQueries(deviceNameQuery);
            }
        }
        public bool OSVersion {
            get {
                List<string> osVersionQuery = GetQueries();
                return osVersionQuery.Contains("OSVersion");
            }
            set {
                List<string> osVersionQuery = GetQueries();
                if (value && !osVersionQuery.Contains("OSVersion")) {
                    osVersionQuery.Add("OSVersion");
                }
                if (!value && osVersionQuery.Contains("OSVersion")) {
                    osVersionQuery.Remove("OSVersion");
                }
                SetQueries(osVersionQuery);
            }
        }
        public bool BuildVersion {
            get {
                List<string> buildVersionQuery = GetQueries();
                return buildVersionQuery.Contains("BuildVersion");
            }
            set {
                List<string> buildVersionQuery = GetQueries();
                if (value && !buildVersionQuery.Contains("BuildVersion")) {
                    buildVersionQuery.Add("BuildVersion");
                }
                if (!value && buildVersionQuery.Contains("BuildVersion")) {
                    buildVersionQuery.Remove("BuildVersion");
                }
                SetQueries(buildVersionQuery);
            }
        }
        public bool ModelName {
            get {
                List<string> modelNameQuery = GetQueries();
                return modelNameQuery.Contains("ModelName");
            }
            set {
                List<string> modelNameQuery = GetQueries();
                if (value && !modelNameQuery.Contains("ModelName")) {
                    modelNameQuery.Add("ModelName");
                }
                if (!value && modelNameQuery.Contains("ModelName")) {
                    modelNameQuery.Remove("ModelName");
                }
                SetQueries(modelNameQuery);
            }
        }
        /// <summary>
        /// Model and ModelName are distinct entries. Since Contains needs an exact match, a stored
        /// ModelName does not make Model true, and clearing Model leaves ModelName in place.
        /// </summary>
        public bool Model {
            get {
                List<string> modelQuery = GetQueries();
                return modelQuery.Contains("Model");
            }
            set {
                List<string> modelQuery = GetQueries();
                if (value && !modelQuery.Contains("Model")) {
                    modelQuery.Add("Model");
                }
                if (!value && modelQuery.Contains("Model")) {
                    modelQuery.Remove("Model");
                }
                SetQueries(modelQuery);
            }
        }
        public bool ProductName {
            get {
                List<string> productNameQuery = GetQueries();
                return productNameQuery.Contains("ProductName");
            }
            set {
                List<string> productNameQuery = GetQueries();
                if (value && !productNameQuery.Contains("ProductName")) {
                    productNameQuery.Add("ProductName");
                }
                if (!value && productNameQuery.Contains("ProductName")) {
                    productNameQuery.Remove("ProductName");
                }
                SetQueries(productNameQuery);
            }
        }
        public bool SerialNumber {
            get {
                List<string> serialNumberQuery = GetQueries();
                return serialNumberQuery.Contains("SerialNumber");
            }
            set {
                List<string> serialNumberQuery = GetQueries();
                if (value && !serialNumberQuery.Contains("SerialNumber")) {
                    serialNumberQuery.Add("SerialNumber");
                }
                if (!value && serialNumberQuery.Contains("SerialNumber")) {
                    serialNumberQuery.Remove("SerialNumber");
                }
                SetQueries(serialNumberQuery);
            }
        }
        public bool DeviceCapacity {
            get {
                List<string> deviceCapacityQuery = GetQueries();
                return deviceCapacityQuery.Contains("DeviceCapacity");
            }
            set {
                List<string> deviceCapacityQuery = GetQueries();
                if (value && !deviceCapacityQuery.Contains("DeviceCapacity")) {
                    deviceCapacityQuery.Add("DeviceCapacity");
                }
                if (!value && deviceCapacityQuery.Contains("DeviceCapacity")) {
                    deviceCapacityQuery.Remove("DeviceCapacity");
                }
                SetQueries(deviceCapacityQuery);
            }
        }
        public bool AvailableDeviceCapacity {
            get {
                List<string> availDevCapacityQuery = GetQueries();
                return availDevCapacityQuery.Contains("AvailableDeviceCapacity");
            }
            set {
                List<string> availDevCapacityQuery = GetQueries();
                if (value && !availDevCapacityQuery.Contains("AvailableDeviceCapacity")) {
                    availDevCapacityQuery.Add("AvailableDeviceCapacity");
                }
                if (!value && availDevCapacityQuery.Contains("AvailableDeviceCapacity")) {
                    availDevCapacityQuery.Remove("AvailableDeviceCapacity");
                }
                SetQueries(availDevCapacityQuery);
            }
        }
        public bool CellularTechnology {
            get {
                List<string> cellularTechQuery = GetQueries();
                return cellularTechQuery.Contains("CellularTechnology");
            }
            set {
                List<string> cellularTechQuery = GetQueries();
                if (value && !cellularTechQuery.Contains("CellularTechnology")) {
                    cellularTechQuery.Add("CellularTechnology");
                }
                if (!value && cellularTechQuery.Contains("CellularTechnology")) {
                    cellularTechQuery.Remove("CellularTechnology");
                }
                SetQueries(cellularTechQuery);
            }
        }
        public bool IMEI {
            get {
                List<string> iMeiQuery = GetQueries();
                return iMeiQuery.Contains("IMEI");
            }
            set {
                List<string> iMeiQuery = GetQueries();
                if (value && !iMeiQuery.Contains("IMEI")) {
                    iMeiQuery.Add("IMEI");
                }
                if (!value && iMeiQuery.Contains("IMEI")) {
                    iMeiQuery.Remove("IMEI");
                }
                SetQueries(iMeiQuery);
            }
        }
        public bool MEID {
            get {
                List<string> mEidQuery = GetQueries();
                return mEidQuery.Contains("MEID");
            }
            set {
                List<string> mEidQuery = GetQueries();
                if (value && !mEidQuery.Contains("MEID")) {
                    mEidQuery.Add("MEID");
                }
                if (!value && mEidQuery.Contains("MEID")) {
                    mEidQuery.Remove("MEID");
                }
                SetQueries(mEidQuery);
            }
        }
        public bool ModemFirmwareVersion {
            get {
                List<string> modemFirmwareVersionQuery = GetQueries();
                return modemFirmwareVersionQuery.Contains("ModemFirmwareVersion");
            }
            set {
                List<string> modemFirmwareVersionQuery = GetQueries();
                if (value && !modemFirmwareVersionQuery.Contains("ModemFirmwareVersion")) {
                    modemFirmwareVersionQuery.Add("ModemFirmwareVersion");
                }
                if (!value && modemFirmwareVersionQuery.Contains("ModemFirmwareVersion")){
                    modemFirmwareVersionQuery.Remove("ModemFirmwareVersion");
                }
                SetQueries(modemFirmwareVersionQuery);
            }
        }
        #region All Network Queries
        /// <summary>
        /// Groups the 15 network items, with the same all-or-nothing getter as the device group.
        /// </summary>
        public bool AllNetworkQueries {
            get {
                return (ICCID && BluetoothMAC && WiFiMAC && CurrentCarrierNetwork && SIMCarrierNetwork && 
                        CarrierSettingsVersion && PhoneNumber && DataRoamingEnabled && isRoaming && 
                        SubscriberMCC && SubscriberMNC && SIMMCC && SIMMNC && CurrentMCC && CurrentMNC);
            }
            // Setting true appends any missing names in this order. For example, a list holding
            // only UDID becomes UDID followed by the 15 network names.
            set {
                this.ICCID = value;
                this.BluetoothMAC = value; 
                this.WiFiMAC = value; 
                this.CurrentCarrierNetwork = value; 
                this.SIMCarrierNetwork = value; 
                this.CarrierSettingsVersion = value; 
                this.PhoneNumber = value; 
                this.DataRoamingEnabled = value; 
                this.isRoaming = value; 
                this.SubscriberMCC = value; 
                this.SubscriberMNC = value; 
                this.SIMMCC = value;
                this.SIMMNC = value; 
                this.CurrentMCC = value; 
                this.CurrentMNC = value;
            }
        }
        #endregion
        // all the different network queries
        public bool ICCID {
            // Same add-if-absent, remove-if-present toggling as UDID, keyed on the exact string
            // ICCID.
            get {
                List<string> iccidQuery = GetQueries();
                return iccidQuery.Contains("ICCID");
            }
            set {
                List<string> iccidQuery = GetQueries();
                if (value && !iccidQuery.Contains("ICCID")) {
                    iccidQuery.Add("ICCID");
                }
                if (!value && iccidQuery.Contains("ICCID")) {
                    iccidQuery.Remove("ICCID");
                }
                SetQueries(iccidQuery);
            }
        }
        public bool BluetoothMAC {
            get {
                List<string> bluetoothMacQuery = GetQueries();
                return bluetoothMacQuery.Contains("BluetoothMAC");
            }
            set {
                List<string> bluetoothMacQuery = GetQueries();
                if (value && !bluetoothMacQuery.Contains("BluetoothMAC")) {
                    bluetoothMacQuery.Add("BluetoothMAC");
                }
                if (!value && bluetoothMacQuery.Contains("BluetoothMAC")) {
                    bluetoothMacQuery.Remove("BluetoothMAC");
                }
                SetQueries(bluetoothMacQuery);
            }
        }
        public bool WiFiMAC {
            get {
                List<string> wifiMacQuery = GetQueries();
                return wifiMacQuery.Contains("WiFiMAC");
            }
            set {
                List<string> wifiMacQuery = GetQueries();
                if (value && !wifiMacQuery.Contains("WiFiMAC")) {
                    wifiMacQuery.Add("WiFiMAC");
                }
                if (!value && wifiMacQuery.Contains("WiFiMAC")) {
                    wifiMacQuery.Remove("WiFiMAC");
                }
                SetQueries(wifiMacQuery);
            }
        }
        public bool CurrentCarrierNetwork {
            get {
                List<string> currentCarrierNetworkQuery = GetQueries();
                return currentCarrierNetworkQuery.Contains("CurrentCarrierNetwork");
            }
            set {
                List<string> currentCarrierNetworkQuery = GetQueries();
                if (value && !currentCarrierNetworkQuery.Contains("CurrentCarrierNetwork")) {
                    currentCarrierNetworkQuery.Add("CurrentCarrierNetwork");
                }
                if (!value && currentCarrierNetworkQuery.Contains("CurrentCarrierNetwork")) {
                    currentCarrierNetworkQuery.Remove("CurrentCarrierNetwork");
                }
                SetQueries(currentCarrierNetworkQuery);
            }
        }
        public bool SIMCarrierNetwork {
            get {
                List<string> simCarrierNetworkQuery = GetQueries();
                return simCarrierNetworkQuery.Contains("SIMCarrierNetwork");
            }
            set {
                List<string> simCarrierNetworkQuery = GetQueries();
                if (value && !simCarrierNetworkQuery.Contains("SIMCarrierNetwork")) {
                    simCarrierNetworkQuery.Add("SIMCarrierNetwork");
                }
                if (!value && simCarrierNetworkQuery.Contains("SIMCarrierNetwork")) {
                    simCarrierNetworkQuery.Remove("SIMCarrierNetwork");
                }
                SetQueries(simCarrierNetworkQuery);
            }
        }
        public bool CarrierSettingsVersion {
            get {
                List<string> carrierSettingsVersionQuery = GetQueries();
                return carrierSettingsVersionQuery.Contains("CarrierSettingsVersion");
            }
            set {
                List<string> carrierSettingsVersionQuery = GetQueries();
                if (value && !carrierSettingsVersionQuery.Contains("CarrierSettingsVersion")) {
                    carrierSettingsVersionQuery.Add("CarrierSettingsVersion");
                }
                if (!value && carrierSettingsVersionQuery.Contains("CarrierSettingsVersion")) {
                    carrierSettingsVersionQuery.Remove("CarrierSettingsVersion");
                }
                SetQueries(carrierSettingsVersionQuery);
            }
        }
        public bool PhoneNumber {
            get {
                List<string> phoneNumberQuery = GetQueries();
                return phoneNumberQuery.Contains("PhoneNumber");
            }
            set {
                List<string> phoneNumberQuery = GetQueries();
                if (value && !phoneNumberQuery.Contains("PhoneNumber")) {
                    phoneNumberQuery.Add("PhoneNumber");
                }
                if (!value && phoneNumberQuery.Contains("PhoneNumber")) {
                    phoneNumberQuery.Remove("PhoneNumber");
                }
                SetQueries(phoneNumberQuery);
            }
        }
        public bool DataRoamingEnabled {
            get {
                List<string> dataRoamingEnabledQuery = GetQueries();
                return dataRoamingEnabledQuery.Contains("DataRoamingEnabled");
            }
            set {
                List<string> dataRoamingEnabledQuery = GetQueries();
                if (value && !dataRoamingEnabledQuery.Contains("DataRoamingEnabled")) {
                    dataRoamingEnabledQuery.Add("DataRoamingEnabled");
                }
                if (!value && dataRoamingEnabledQuery.Contains("DataRoamingEnabled")) {
                    dataRoamingEnabledQuery.Remove("DataRoamingEnabled");
                }
                SetQueries(dataRoamingEnabledQuery);
            }
        }
        /// <summary>
        /// The stored name is exactly isRoaming with a lower-case first letter. Any other spelling
        /// in loaded XML is not recognised by this flag.
        /// </summary>
        public bool isRoaming {
            get {
                List<string> isRoamingQuery = GetQueries();
                return isRoamingQuery.Contains("isRoaming");
            }
            set {
                List<string> isRoamingQuery = GetQueries();
                if (value && !isRoamingQuery.Contains("isRoaming")) {
                    isRoamingQuery.Add("isRoaming");
                }
                if (!value && isRoamingQuery.Contains("isRoaming")) {
                    isRoamingQuery.Remove("isRoaming");
                }
                SetQueries(isRoamingQuery);
            }
        }
        public bool SubscriberMCC {
            get {
                List<string> subscriberMccQuery = GetQueries();
                return subscriberMccQuery.Contains("SubscriberMCC");
            }
            set {
                List<string> subscriberMccQuery = GetQueries();
                if (value && !subscriberMccQuery.Contains("SubscriberMCC")) {
                    subscriberMccQuery.Add("SubscriberMCC");
                }
                if (!value && subscriberMccQuery.Contains("SubscriberMCC")) {
                    subscriberMccQuery.Remove("SubscriberMCC");
                }
                SetQueries(subscriberMccQuery);
            }
        }
        public bool SubscriberMNC {
            get {
                List<string> subscriberMncQuery = GetQueries();
                return subscriberMncQuery.Contains("SubscriberMNC");
            }
            set {
                List<string> subscriberMncQuery = GetQueries();
                if (value && !subscriberMncQuery.Contains("SubscriberMNC")) {
                    subscriberMncQuery.Add("SubscriberMNC");
                }
                if (!value && subscriberMncQuery.Contains("SubscriberMNC")) {
                    subscriberMncQuery.Remove("SubscriberMNC");
                }
                SetQueries(subscriberMncQuery);
            }
        }
        public bool SIMMCC {
            get {
                List<string> simMccQuery = GetQueries();
                return simMccQuery.Contains("SIMMCC");
            }
            set {
                List<string> simMccQuery = GetQueries();
                if (value && !simMccQuery.Contains("SIMMCC")) {
                    simMccQuery.Add("SIMMCC");
                }
                if (!value && simMccQuery.Contains("SIMMCC")) {
                    simMccQuery.Remove("SIMMCC");
                }
                SetQueries(simMccQuery);
            }
        }
        public bool SIMMNC {
            get {
                List<string> simMncQuery = GetQueries();
                return simMncQuery.Contains("SIMMNC");
            }
            set {
                List<string> simMncQuery = GetQueries();
                if (value && !simMncQuery.Contains("SIMMNC")) {
                    simMncQuery.Add("SIMMNC");
                }
                if (!value && simMncQuery.Contains("SIMMNC")) {
                    simMncQuery.Remove("SIMMNC");
                }
                SetQueries(simMncQuery);
            }
        }
        public bool CurrentMCC {
            get {
                List<string> currentMccQuery = GetQueries();
                return currentMccQuery.Contains("CurrentMCC");
            }
            set {
                List<string> currentMccQuery = GetQueries();
                if (value && !currentMccQuery.Contains("CurrentMCC")) {
                    currentMccQuery.Add("CurrentMCC");
                }
                if (!value && currentMccQuery.Contains("CurrentMCC")) {
                    currentMccQuery.Remove("CurrentMCC");
                }
                SetQueries(currentMccQuery);
            }
        }
        public bool CurrentMNC {
            get {
                List<string> currentMncQuery = GetQueries();
                return currentMncQuery.Contains("CurrentMNC");
            }
            set {
                List<string> currentMncQuery = GetQueries();
                if (value && !currentMncQuery.Contains("CurrentMNC")) {
                    currentMncQuery.Add("CurrentMNC");
                }
                if (!value && currentMncQuery.Contains("CurrentMNC")) {
                    currentMncQuery.Remove("CurrentMNC");
                }
                SetQueries(currentMncQuery);
            }
        }
        #endregion
        /// <summary>
        /// Raw stored form of the query list: the inner XML of an array element, a run of string
        /// elements without the surrounding array tag.
        /// </summary>
        protected string Queries {
            get {
                // Reading has a side effect: when the Queries key is missing, it is first created
                // with an empty value through the setter below. After the first read, the key is
                // always present.
                if (!CommandDictionary.KeyPresent("Queries")) {
                    Queries = string.Empty;
                }
                // GetQueries wraps whatever this returns in array tags, so the text must be a
                // fragment of string elements, not a complete array element.
                return CommandDictionary.GetCustomValue("Queries", true);
            }
            set {
                // Works on the dictionary obtained from CommandDictionary and assigns it back
                // after SetCustomValue, so the change is stored through the property setter. The
                // value is tagged with the type name array.
                InternalPayload thisDict = CommandDictionary;
                thisDict.SetCustomValue("Queries", "array", value, true);
                CommandDictionary = thisDict;
            }
        }
        /// <summary>
        /// Turns a list of names into the fragment Queries expects. For example, [UDID, IMEI]
        /// becomes &lt;string&gt;UDID&lt;/string&gt;&lt;string&gt;IMEI&lt;/string&gt;, and an empty
        /// list becomes an empty string.
        /// </summary>
        protected void SetQueries(List<string> queries) {
            XmlDocument doc = new XmlDocument();
            // A temporary array root holds the children so that InnerXml can later give just the
            // string elements. The document is used only to build text and is thrown away.
            XmlNode root = doc.CreateNode(XmlNodeType.Element, "array", null);
            foreach (string query in queries) {
                XmlNode child = doc.CreateNode(XmlNodeType.Element, "string", null);
                // Setting InnerText escapes XML-special characters, so a name with an angle
                // bracket or ampersand is stored as escaped text and read back unchanged by
                // GetQueries.
                child.InnerText = query;
                root.AppendChild(child);   
            }
            doc.AppendChild(root);
            // Takes InnerXml, not OuterXml, which drops the array wrapper and keeps the format
            // symmetric with GetQueries re-adding it.
            Queries = doc.DocumentElement.InnerXml;
        }
        /// <summary>
        /// Reverse of SetQueries. It returns the names in stored order, with any duplicates present
        /// in the payload.
        /// </summary>
        protected List<string> GetQueries() {
            XmlDocument doc = new XmlDocument();
            List<string> queries = new List<string>();
            try {
                // Rewraps the stored fragment in array tags so it parses as one document. An empty
                // Queries value gives an empty array and an empty list.
                doc.LoadXml("<array>" + Queries + "</array>");
                // Only string elements directly under the root are taken. Other elements in the
                // fragment are ignored.
                XmlNodeList rootNode = doc.SelectNodes("/array/string");
                for (int index = 0; index < rootNode.Count; index++) {
                    queries.Add(rootNode[index].InnerText);
                }
            } catch (XmlException) {
                // most likely, Queries just hasn't been initialized yet, instead of using
                //   an initializer, we're going to just send back an empty List
                //   and not throw an exception
                
                return queries;
            }
            // When the stored text is not well-formed, the catch above returns an empty list
            // instead. The next setter then overwrites the stored value with only its own name, so
            // setting UDID true on unreadable Queries leaves just UDID.
            return queries;
        }
    }
}
