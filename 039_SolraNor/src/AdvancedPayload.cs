/*
 * Builds a three-level nested carrier-settings payload. The outer PayloadContent array holds one
 * DefaultsDataSetting dictionary, whose DefaultsData dictionary holds an APNSettingsPayload, whose
 * apns array holds APNSetting dictionaries. Each level stores its child as raw XML text through
 * SetCustomValue and rebuilds a new typed child on every read by parsing that text with
 * XmlDocument. Children are stored as string snapshots, so editing a child object after setting it
 * has no effect until its Set method is called again. Build from the innermost level outward.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile for setting up advanced APN options on iOS devices.
    /// </summary>
    [Serializable]
    public class AdvancedPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "com.apple.apn.managed").
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.apn.managed";

        /// <summary>
        /// Create a new AdvancedPayload with an empty data set.
        /// </summary>
        public AdvancedPayload() : base() { }

        /// <summary>
        /// Constructs a AdvancedPayload from serialized information about a Profile.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
        /// <param name="ctxt">The context information about the source or destination of serialization.</param>
        public AdvancedPayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }


        /// <summary>
        /// Create a AdvancedPayload from an existing BasicPayload.
        /// </summary>
        /// <param name="bp">The BasicPayload to cast to a AdvancedPayload.</param>
        public AdvancedPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // This runs after bp's XML has been copied into this instance. Only the source's type
            // is tested, because PayloadType here always returns the constant.
            if (bp.PayloadType != PayloadType)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        /// <summary>
        /// Always returns AdvancedPayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; } //set accessor must be protected or internal because we override properties that have internal/protected set accessors already, so we must mirror that functionality here. Otherwise, the compiler will throw an error.
        }

        /// <summary>
        /// A string representation of the DefaultsDataSettings's Dictionary.
        /// </summary>
        protected string PayloadContent
        {
            get
            {
                // If the key is absent, an empty array is written first, so even a read adds
                // PayloadContent to the dictionary before GetCustomValue looks it up.
                if (!KeyPresent("PayloadContent"))
                {
                    PayloadContent = String.Empty;
                }

                return GetCustomValue("PayloadContent", true);
            }
            set
            {
                SetCustomValue("PayloadContent", "array", value, true);
            }
        }

        /// <summary>
        /// Sets the APN settings.
        /// </summary>
        /// <param name="ds">The APN settings to us.</param>
        public void SetPayloadContent(DefaultsDataSetting ds)
        {
            // Stores a snapshot of ds as XML text; later changes to ds are not seen here until
            // this is called again.
            PayloadContent = ds.GetXmlString();
        }

        /// <summary>
        /// Get the DefaultsDataSetting value. 
        /// </summary>
        /// <returns>The stored DefaultsDataSetting value.</returns>
        public DefaultsDataSetting GetPayloadContent()
        {
            //Load payload content into an XmlDocument.
            XmlDocument xd = new XmlDocument();
            // The stored content is parsed as it is, with no wrapper element, so it must form a
            // single root element. If it is empty, as after the lazy initialisation in the getter,
            // LoadXml throws XmlException.
            xd.LoadXml(PayloadContent);

            //Get all nodes.
            XmlNodeList xnl = xd.SelectNodes("/");

            // Selecting "/" returns the document node, so its InnerXml is the full element markup
            // passed to the DefaultsDataSetting constructor.
            return new DefaultsDataSetting(xnl[0].InnerXml);
        }

        #region DefaultsDataSetting SubPayload
        /// <summary>
        /// The single dictionary inside PayloadContent. It names a defaults domain and carries the
        /// APN settings in its DefaultsData key.
        /// </summary>
        [Serializable]
        public class DefaultsDataSetting : Payload, ISerializable
        {
            /// <summary>
            /// Create a new DefaultsDataSetting with an empty dictionary.
            /// </summary>
            public DefaultsDataSetting() : this(String.Empty) 
            {

                // The chained string constructor has already run its own copy of this check, so
                // the domain is already in place when this body starts.
                if (!KeyPresent("DefaultsDomainName"))
                {
                    DefaultsDomainName = "com.apple.managedCarrier";
                }
            }

            /// <summary>
            /// Create a DefaultsDataSetting with the XML data passed.
            /// </summary>
            public DefaultsDataSetting(string xmlPayloadNode) : base(xmlPayloadNode) 
            {

                // Any dictionary parsed without a DefaultsDomainName key gets the managed-carrier
                // domain, so even loading existing XML can add this key.
                if (!KeyPresent("DefaultsDomainName")) 
                {
                    DefaultsDomainName = "com.apple.managedCarrier";
                }
            }

            /// <summary>
            /// Create a new DefaultsDataSetting from serialized information about a Profile.
            /// </summary>
            /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
            /// <param name="ctxt">The context information about the source or destination of serialization.</param>
            public DefaultsDataSetting(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }
            

            /// <summary>
            /// The value for the DefaultsDomainName key.
            /// </summary>
            protected string DefaultsDomainName
            {
                // DefaultsDomainName is protected, so outside code cannot change the domain; only
                // the constructors set it.
                get { return GetStringValue("DefaultsDomainName"); }
                set { SetStringValue("DefaultsDomainName",value); }
            }

            /// <summary>
            /// A string representation of the APN settings dictionary.
            /// </summary>
            protected string DefaultsData
            {
                get
                {
                    // Same lazy pattern as PayloadContent: an absent key is first written as an
                    // empty dict, so reading has a side effect.
                    if (!KeyPresent("DefaultsData"))
                    {
                        DefaultsData = String.Empty;
                    }

                    return GetCustomValue("DefaultsData", true);
                }
                set
                {
                    SetCustomValue("DefaultsData", "dict", value, true);
                }
            }

            /// <summary>
            /// Sets the APN settings.
            /// </summary>
            /// <param name="aps">The APN settings to us.</param>
            public void SetAPNSettingsPayload(APNSettingsPayload aps)
            {
                // Only the inner markup of the APN settings is stored, because the key itself is
                // written as a dict. GetAPNSettingsPayload adds the dict wrapper back.
                DefaultsData = aps.GetInnerXmlString();
            }

            /// <summary>
            /// Get the APNSettings dictionary. 
            /// </summary>
            /// <returns>The stored APNSettings dictionary.</returns>
            public APNSettingsPayload GetAPNSettingsPayload()
            {
                //Load DefaultsData content into an XmlDocument.
                XmlDocument xd = new XmlDocument();
                // The dict tags restore the element that SetAPNSettingsPayload stripped, and an
                // empty DefaultsData still parses as an empty dict.
                xd.LoadXml("<dict>" + DefaultsData + "</dict>");

                //Get all nodes.
                XmlNodeList xnl = xd.SelectNodes("/");

                // The InnerXml of the document node is the whole dict element, so the new
                // APNSettingsPayload receives the wrapper and its children.
                return new APNSettingsPayload(xnl[0].InnerXml);
            }

            #region APNSettingsPayload Sub-SubPayload
            /// <summary>
            /// Holds the apns array of access point entries, kept as concatenated dict elements in
            /// one string.
            /// </summary>
            [Serializable]
            public class APNSettingsPayload : Payload
            {

                /// <summary>
                /// Create a new APNSettingsPayload with an empty dictionary.
                /// </summary>
                public APNSettingsPayload() : this(String.Empty) { }

                /// <summary>
                /// Create a APNSettingsPayload with the XML data passed.
                /// </summary>
                public APNSettingsPayload(string xmlPayloadNode) : base(xmlPayloadNode) { }

                /// <summary>
                /// Create a new APNSettingsPayload from serialized information about a Profile.
                /// </summary>
                /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
                /// <param name="ctxt">The context information about the source or destination of serialization.</param>
                public APNSettingsPayload(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

                /// <summary>
                /// A string representation of the 'apns' array of APN settings.
                /// </summary>
                protected string APNSettings
                {
                    get
                    {
                        // An absent key is first written as an empty array, so reading APNSettings
                        // always leaves an apns key behind.
                        if (!KeyPresent("apns"))
                        {
                            APNSettings = String.Empty;
                        }

                        return GetCustomValue("apns", true);
                    }
                    set
                    {
                        SetCustomValue("apns", "array", value, true);
                    }
                }

                /// <summary>
                /// Sets the APN search settings.
                /// </summary>
                /// <param name="apns">The APN settings to use.</param>
                public void SetSearchSettings(List<APNSetting> apns)
                {
                    // Clearing first makes the list replace any earlier settings instead of adding
                    // to them; an empty list leaves an empty apns array.
                    APNSettings = String.Empty;
                    foreach (APNSetting apn in apns)
                    {
                        // Each += goes through the getter and then the setter, so the stored text
                        // is read back and rewritten with one more full element appended. Two
                        // entries become "<dict>…</dict><dict>…</dict>".
                        APNSettings += apn.GetXmlString();
                    }
                }

                /// <summary>
                /// Gets the APN search settings.
                /// </summary>
                /// <returns>The APN settings stored.</returns>
                public List<APNSetting> GetAPNSettings()
                {
                    //Load APNSettings into an XmlDocument.
                    XmlDocument xd = new XmlDocument();
                    // The array wrapper gives LoadXml the single root element it needs, since the
                    // stored text may hold several sibling dict elements or none.
                    xd.LoadXml("<array>" + APNSettings + "</array>");

                    //Get all 'dict' nodes.
                    XmlNodeList xnl = xd.SelectNodes("/array/dict");

                    List<APNSetting> apns = new List<APNSetting>();

                    //Create all APN settings objects.
                    foreach (XmlNode xn in xnl)
                    {
                        // OuterXml keeps each dict element whole, matching the full-element form
                        // SetSearchSettings stored. The XPath skips any node that is not a dict.
                        apns.Add(new APNSetting(xn.OuterXml));
                    }

                    // An empty apns array gives an empty list, not null.
                    return apns;
                }

                /// <summary>
                /// One access point entry: the plain string keys apn, username, password and proxy,
                /// plus the integer proxyPort.
                /// </summary>
                [Serializable]
                public class APNSetting : Payload
                {
                    /// <summary>
                    /// Create a new APNSetting with an empty data set.
                    /// </summary>
                    public APNSetting() : this(String.Empty) { }

                    /// <summary>
                    /// Create a APNSetting with the XML data passed.
                    /// </summary>
                    public APNSetting(string xmlPayloadNode) : base(xmlPayloadNode) { }

                    /// <summary>
                    /// Create a new APNSetting from serialized information about a Profile.
                    /// </summary>
                    /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
                    /// <param name="ctxt">The context information about the source or destination of serialization.</param>
                    public APNSetting(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

                    /// <summary>
                    /// The access point name to which to connect.
                    /// </summary>
                    public string AccessPointName
                    {
                        // Property names differ from the keys written: AccessPointName uses apn,
                        // and the credential and proxy properties use the short keys username,
                        // password and proxy.
                        get { return GetStringValue("apn"); }
                        set { SetStringValue("apn", value); }
                    }

                    /// <summary>
                    /// The access point password used to connect.
                    /// </summary>
                    public string AccessPointPassword
                    {
                        get { return GetStringValue("password"); }
                        set { SetStringValue("password", value); }
                    }

                    /// <summary>
                    /// The access point username used to connect.
                    /// </summary>
                    public string AccessPointUserName
                    {
                        get { return GetStringValue("username"); }
                        set { SetStringValue("username", value); }
                    }

                    /// <summary>
                    /// The proxy server url used to connect. If used, do not include a port in the url.
                    /// </summary>
                    public string ProxyServerURL
                    {
                        // Stored as a string under proxy; the port goes in its own proxyPort key.
                        get { return GetStringValue("proxy"); }
                        set { SetStringValue("proxy", value); }
                    }

                    /// <summary>
                    /// The proxy server port to use when connecting. If used, you must also set a proxy server url.
                    /// </summary>
                    public UInt16 ProxyServerPort
                    {
                        get
                        {
                            // Narrowing happens before the range check, so a negative stored value
                            // makes Convert.ToUInt16 throw OverflowException rather than the
                            // FormatException below.
                            UInt16 num = Convert.ToUInt16(GetIntValue("proxyPort"));

                            if (num < 0 || num > 65536)
                            {
                                throw new FormatException("Port number must be between 1 and 65535, inclusive.");
                            }
                            return num;
                        }
                        set
                        {
                            if (value < 0 || value > 65536)
                            {
                                throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535, inclusive.");
                            }
                            // The UInt16 widens to int for SetIntValue, so proxyPort is stored as
                            // an ordinary integer.
                            SetIntValue("proxyPort", value);
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
