/*
 * Turns each network sample into up to six inventory messages and hands them one at a time to
 * Exporting.HttpPostEvent. LogNetworkInfo walks the sample array. For each sample it calls
 * SaveInformation and then records a success status through Exporting.LogStatus. SaveInformation
 * reuses one StringBuilder, clearing it before each message, and every free-text value placed in
 * an attribute goes through XmlAttr. The adapter support and active flags on each sample decide
 * which messages are built and which fields fill them; a failure anywhere stops the remaining
 * messages and samples, is logged once, and is rethrown to the caller.
 */
using System;
using PelmeVio.BBNetworkInfoDataTypes;

namespace PelmeVio.BBNetworkInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Exports every sample in array order under the device id of the first element. A null or
        /// empty array returns at once with nothing posted and nothing logged.
        /// </summary>
        public static void LogNetworkInfo(NetworkInformationSample[] logData)
        {
            string sPin = String.Empty;
            System.Text.StringBuilder sXML = new System.Text.StringBuilder();
            if (logData != null && logData.Length > 0)
            {
                // The id is read once from element 0 and passed to every SaveInformation call, so
                // the DeviceId values of later samples are never used.
                String sUUID = logData[0].DeviceId; //uuid
                try
                {
                    foreach (NetworkInformationSample info in logData)
                    {
                        // Rebuilt for each sample before the save, so if the save throws, the
                        // catch block below reports the PIN label of the sample that was being
                        // processed at that moment.
                        sPin = "BlackBerry Pin:" + info.DevicePin;
                        SaveInformation(info, sUUID);

                        // Runs once per sample and only after all of that sample's messages were
                        // handed off without an exception, so a batch of three samples that all
                        // succeed writes three success entries.
                        Exporting.LogStatus(sUUID, "Information", "100", "Success BB-NetworkInfo", info.DevicePin, sPin, "NETWORKINFO");
                    }
                }
                catch (Exception ex2)
                {
                    // Exceptions from SaveInformation or from the status call above both land
                    // here. After logging, the bare throw rethrows with the original stack trace,
                    // and no sample after the failing one is exported.
                    Exporting.LogException(ex2,sUUID,"Warning", "101", "Log Data Missing BB-NetworkInfo", logData[0].DevicePin, sPin, "NETWORKINFO");
                    throw;
                }
            }
        }

        /// <summary>
        /// Converts any value to text with Convert.ToString, which gives an empty string for null.
        /// It then replaces the five XML-reserved characters with entities, so a carrier written as
        /// A&amp;B "X" becomes A&amp;amp;B &amp;quot;X&amp;quot; and cannot close the attribute
        /// early. Booleans, integers and formatted times are appended without it, because their
        /// text holds none of those characters.
        /// </summary>
        private static string XmlAttr(object value)
        {
            return System.Security.SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Builds and posts the adapter summary, the TCP/IP row, the WLAN detail, the WWAN detail
        /// and two phone messages, in that fixed order. Each is a complete XML document with the
        /// same header: destination, a subject naming the data, the device id as the sender key,
        /// and UTC creation and send times. The sample's support flags decide which are sent; only
        /// the TCP/IP message goes out for every sample.
        /// </summary>
        private static void SaveInformation(NetworkInformationSample sample, string uuid)
        {
            string _applicationDirectory = String.Empty;
            System.Text.StringBuilder sXML = new System.Text.StringBuilder();
            string sPin = string.Empty;
            // This label travels with every post below, alongside the raw PIN, the device id and
            // the NETWORKINFO tag.
            sPin = "BlackBerry Pin:" + sample.DevicePin;
            bool bTestXML = true;

            if (bTestXML)
            {
                // The summary message is skipped when the sample reports no WLAN, GSM or CDMA
                // support, because it would then hold no adapter rows.
                if (sample.SampleData.WLAN_Supported || sample.SampleData.GSM_Supported || sample.SampleData.CDMA_Supported)
                {
                    // Clears the shared builder. Every later message does the same; without the
                    // reset, each document would be appended to the previous one and a post would
                    // carry several XML declarations.
                    sXML.Length = 0;
                    sXML.Append(@"<?xml version=""1.0"" ?>");
                    sXML.Append("<message>");
                    sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                    sXML.Append("<subject>Mobile Device Network Adapters</subject>");
                    sXML.Append("<from>");
                    sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                    sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                    sXML.Append("</resource>");
                    sXML.Append("</from>");
                    // Header times are taken from the clock, converted to UTC, and written in the
                    // sortable "s" pattern yyyy-MM-ddTHH:mm:ss with no zone suffix.
                    sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sXML.Append("<body>"); //end header
                    sXML.Append("<inventory>");
                    sXML.Append(@"<dataClass guid=""e0655fab-10fc-493f-8020-b37f2755cef4"" >"); //Mobile Device Network Adapters
                    sXML.Append("<data>");
                    // Each supported adapter adds its own resource row, numbered by the fixed
                    // Index values used throughout the method: 1 for WLAN, 2 for GSM, 3 for CDMA.
                    // A device supporting WLAN and GSM but not CDMA gets two rows, Index 1 and
                    // Index 2.
                    if (sample.SampleData.WLAN_Supported)
                    {
                        sXML.Append("<resource partialUpdate=\"false\" >");
                        sXML.Append(@"<row DeviceId=""" + XmlAttr(uuid) + @""" ");
                        // The sample time uses the same "s" pattern but is written as stored on
                        // the sample, without the UTC conversion applied to the header times.
                        sXML.Append(@"Sample=""" + sample.SampleTime.ToString("s") + @""" ");
                        // The WLAN address fills both Adapter and IpAddr, so this row's adapter is
                        // identified by its address.
                        sXML.Append(@"Adapter=""" + XmlAttr(sample.SampleData.WLAN_Address) + @""" ");//Adapter -1
                        sXML.Append(@"Index=""" + Convert.ToString(1) + @""" ");
                        sXML.Append(@"Desc=""WLAN (Profile: " + XmlAttr(sample.SampleData.WLAN_Profile) + @")"" ");
                        sXML.Append(@"Type=""Ethernet"" ");
                        sXML.Append("IpAddr=\"" + XmlAttr(sample.SampleData.WLAN_Address) + "\" ");
                        // Numbers and booleans go through Convert.ToString without escaping; a
                        // bool comes out as True or False.
                        sXML.Append(@"Rate=""" + Convert.ToString(sample.SampleData.WLAN_Rate) + @""" "); //wlan_rate
                        sXML.Append(@"ByteRecv=""" + Convert.ToString(sample.SampleData.IncomingBytes) + @""" ");
                        sXML.Append(@"ByteSent=""" + Convert.ToString(sample.SampleData.OutgoingBytes) + @""" ");
                        sXML.Append(@"Wlan=""" + Convert.ToString(sample.SampleData.WLAN_Active) + @""" ");
                        sXML.Append("/>");
                        sXML.Append("</resource>");
                    }
                    // GSM and CDMA rows carry only identity fields, a fixed PPP type and Wlan set
                    // to F. Rate and byte counters appear only on the WLAN row.
                    if (sample.SampleData.GSM_Supported)
                    {
                        sXML.Append("<resource partialUpdate=\"false\" >");
                        sXML.Append(@"<row DeviceId=""" + XmlAttr(uuid) + @""" ");
                        sXML.Append(@"Sample=""" + sample.SampleTime.ToString("s") + @""" ");
                        sXML.Append(@"Adapter=""" + XmlAttr(sample.SampleData.GSM_Address) + @""" ");//Adapter -2
                        sXML.Append(@"Index=""" + Convert.ToString(2) + @""" ");
                        sXML.Append(@"Desc=""GSM (" + XmlAttr(sample.SampleData.GSM_Service) + @")"" ");
                        sXML.Append(@"Type=""PPP"" ");
                        sXML.Append(@"IpAddr=""" + XmlAttr(sample.SampleData.GSM_Address) + @""" ");// gsm_address
                        sXML.Append(@"Wlan=""" + Convert.ToString("F") + @""" ");

                        sXML.Append("/>");
                        sXML.Append("</resource>");
                    }
                    if (sample.SampleData.CDMA_Supported)
                    {
                        sXML.Append("<resource partialUpdate=\"false\" >");
                        sXML.Append(@"<row DeviceId=""" + XmlAttr(uuid) + @""" ");
                        sXML.Append(@"Sample=""" + sample.SampleTime.ToString("s") + @""" ");
                        sXML.Append(@"Adapter=""" + XmlAttr(sample.SampleData.CDMA_Address) + @""" ");//Adapter -3
                        sXML.Append(@"Index=""" + Convert.ToString(3) + @""" ");
                        sXML.Append(@"Desc=""CDMA (" + XmlAttr(sample.SampleData.CDMA_Service) + @")"" ");
                        sXML.Append(@"Type=""PPP"" ");
                        sXML.Append(@"IpAddr=""" + XmlAttr(sample.SampleData.CDMA_Address) + @""" ");// cdma_address
                        sXML.Append(@"Wlan=""" + Convert.ToString("F") + @""" ");

                        sXML.Append("/>");
                        sXML.Append("</resource>");
                    }
                    sXML.Append("</data>"); //end data class
                    sXML.Append("</dataClass>"); //end class
                    sXML.Append("</inventory>"); //end group
                    sXML.Append("</body>");
                    sXML.Append("</message>");
                    // Posted as soon as it is built. If this call throws, none of the later
                    // messages for this sample are built and the exception reaches
                    // LogNetworkInfo's catch.
                    Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device Network Adapters mobile.network_inexch.wql
                }

                // This TCP/IP message is built for every sample, even one with no supported
                // adapter. In that case its fields hold whatever WLAN_Address contains, escaped,
                // or an empty string for null.
                sXML.Length = 0;
                sXML.Append(@"<?xml version=""1.0"" ?>");
                sXML.Append("<message>");
                sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                sXML.Append("<subject>AeX AC TCPIP</subject>");
                sXML.Append("<from>");
                sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                sXML.Append("</resource>");
                sXML.Append("</from>");
                sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sXML.Append("<body>"); //end header
                sXML.Append("<inventory>");
                sXML.Append(@"<dataClass guid=""37974fb9-e60e-4027-b72d-19e3f088a6a5"" >"); //AeX TCPIP
                sXML.Append("<data>");
                sXML.Append("<resource partialUpdate=\"false\" >");
                // c6 is the WLAN address with -1 appended, so an address X gives c1="X" and
                // c6="X-1". Escaping happens before the suffix is added, and the suffix itself
                // needs none.
                sXML.Append("<row c1=\"" + XmlAttr(sample.SampleData.WLAN_Address) + "\" ");
                sXML.Append("c6=\"" + XmlAttr(sample.SampleData.WLAN_Address) + "-1\" ");
                sXML.Append("c9=\"Ethernet\" ");
                sXML.Append("/>");
                sXML.Append("</resource>");
                sXML.Append("</data>"); //end data class
                sXML.Append("</dataClass>"); //end class
                sXML.Append("</inventory>"); //end group
                sXML.Append("</body>");
                sXML.Append("</message>");
                Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device Network Adapters mobile.network_adapters.wql

                // Comparing the converted flag with True is the same test as the flag itself,
                // because a bool converts to exactly True or False.
                if (Convert.ToString(sample.SampleData.WLAN_Supported) == "True")
                {
                    sXML.Length = 0;
                    sXML.Append(@"<?xml version=""1.0"" ?>");
                    sXML.Append("<message>");
                    sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                    sXML.Append("<subject>Mobile Device Network WIFI Adapters</subject>");
                    sXML.Append("<from>");
                    sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                    sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                    sXML.Append("</resource>");
                    sXML.Append("</from>");
                    sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sXML.Append("<body>"); //end header
                    sXML.Append("<inventory>");
                    sXML.Append("<dataClass guid=\"d3621cd2-49cd-4db4-aca0-ca723f76613d\" >"); //Mobile Device Network WIFI Adapters
                    sXML.Append("<data>");
                    sXML.Append("<resource partialUpdate=\"false\" >");
                    sXML.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                    sXML.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    sXML.Append("Adapter=\"" + XmlAttr(sample.SampleData.WLAN_Address) + "\" ");//Adapter
                    sXML.Append("Index=\"" + Convert.ToString(1) + "\" ");//Adapter index
                    sXML.Append("Desc=\"WLAN (Profile: " + XmlAttr(sample.SampleData.WLAN_Profile) + ")\" ");
                    // Unlike the summary row, Wlan here holds the enabled flag, and Assoc carries
                    // the active flag.
                    sXML.Append("Wlan=\"" + Convert.ToString(sample.SampleData.WLAN_Enabled) + "\" ");

                    sXML.Append("Assoc=\"" + Convert.ToString(sample.SampleData.WLAN_Active) + "\" ");
                    // Convert.ToInt32 turns the signal into a whole number before it is written. A
                    // value it cannot convert throws, which stops the export of this sample and
                    // the rest of the batch.
                    sXML.Append("Rssi=\"" + Convert.ToInt32(sample.SampleData.WLAN_Signal) + "\" ");
                    sXML.Append("ApMac=\"" + XmlAttr(sample.SampleData.WLAN_BSSID) + "\" ");
                    sXML.Append("Ssid=\"" + XmlAttr(sample.SampleData.WLAN_SSID) + "\" ");
                    sXML.Append("NetType=\"" + XmlAttr(sample.SampleData.WLAN_Band) + "\" ");
                    sXML.Append("/>");
                    sXML.Append("</resource>");
                    sXML.Append("</data>"); //end data class
                    sXML.Append("</dataClass>"); //end class
                    sXML.Append("</inventory>"); //end group
                    sXML.Append("</body>");
                    sXML.Append("</message>");
                    Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device Network WLAN mobile.network_wlanadap.wql
                }

                // One WWAN row serves both radios. It is sent when either GSM or CDMA is
                // supported, Wwan is always T, and the fields come from whichever radio is active.
                if (sample.SampleData.GSM_Supported || sample.SampleData.CDMA_Supported)
                {
                    sXML.Length = 0;
                    sXML.Append(@"<?xml version=""1.0"" ?>");
                    sXML.Append("<message>");
                    sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                    sXML.Append("<subject>Mobile Device Network WWAN Adapters</subject>");
                    sXML.Append("<from>");
                    sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                    sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                    sXML.Append("</resource>");
                    sXML.Append("</from>");
                    sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sXML.Append("<body>"); //end header
                    sXML.Append("<inventory>");
                    sXML.Append("<dataClass guid=\"ae3e17df-477a-41b4-80a6-9770b504b6a1\" >"); //Mobile Device Network WWAN Adapters
                    sXML.Append("<data>");
                    sXML.Append("<resource partialUpdate=\"false\" >");
                    sXML.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                    sXML.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    sXML.Append("Wwan=\"T\" ");
                    // GSM takes precedence when both radios are active. If neither is active, the
                    // row holds only DeviceId, Sample and Wwan.
                    if (sample.SampleData.GSM_Active)
                    {
                        sXML.Append("Index=\"" + Convert.ToString(2) + "\" ");
                        sXML.Append("Adapter=\"" + XmlAttr(sample.SampleData.GSM_Address) + "\" "); // GSM_Address
                        sXML.Append("Desc=\"GSM (" + XmlAttr(sample.SampleData.GSM_Service) + ")\" ");
                        sXML.Append("GprsAtt=\"" + Convert.ToString(sample.SampleData.GSM_Active) + "\" ");
                        sXML.Append("PwrState=\"" + XmlAttr(sample.SampleData.GSM_State) + "\" ");
                        sXML.Append("RawSig=\"" + XmlAttr(sample.SampleData.GSM_Signal) + "\" ");
                        sXML.Append("SysType=\"GSM (" + XmlAttr(sample.SampleData.GSM_Service) + ")\" ");
                        // The carrier text goes through Exporting.RemoveQuotes first, and XmlAttr
                        // then escapes whatever that returns.
                        sXML.Append("CurrOpr=\"" + XmlAttr(Exporting.RemoveQuotes(Convert.ToString(sample.SampleData.GSM_Carrier))) + "\" ");
                        sXML.Append("SID=\"" + XmlAttr(sample.SampleData.GSM_IMSI) + "\" "); // IMSI
                        sXML.Append("EID=\"" + XmlAttr(sample.SampleData.GSM_IMEI) + "\" "); // IMEI
                    }
                    else if (sample.SampleData.CDMA_Active)
                    {
                        sXML.Append("Index=\"" + Convert.ToString(3) + "\" ");
                        sXML.Append("Adapter=\"" + XmlAttr(sample.SampleData.CDMA_Address) + "\" "); // CDMA_Address
                        sXML.Append("Desc=\"CDMA (" + XmlAttr(sample.SampleData.CDMA_Service) + ")\" ");
                        // The CDMA branch reuses GprsAtt for its active flag, fills EID from the
                        // ESN instead of an IMEI, and writes no PwrState.
                        sXML.Append("GprsAtt=\"" + Convert.ToString(sample.SampleData.CDMA_Active) + "\" ");
                        sXML.Append("RawSig=\"" + XmlAttr(sample.SampleData.CDMA_Signal) + "\" ");
                        sXML.Append("SysType=\"CDMA (" + XmlAttr(sample.SampleData.CDMA_Service) + ")\" ");
                        sXML.Append("CurrOpr=\"" + XmlAttr(Exporting.RemoveQuotes(Convert.ToString(sample.SampleData.CDMA_Carrier))) + "\" ");
                        sXML.Append("SID=\"" + XmlAttr(sample.SampleData.CDMA_IMSI) + "\" "); // IMSI
                        sXML.Append("EID=\"" + XmlAttr(sample.SampleData.CDMA_ESN) + "\" "); // ESN
                    }
                    sXML.Append("/>");
                    sXML.Append("</resource>");
                    sXML.Append("</data>"); //end data class
                    sXML.Append("</dataClass>"); //end class
                    sXML.Append("</inventory>"); //end group
                    sXML.Append("</body>");
                    sXML.Append("</message>");
                    Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device WWAN mobile.network_wwanwin.wql
                }

                // Same gate and same GSM-over-CDMA choice as the WWAN message. The GSM branch here
                // also adds the cell fields MCC, MNC, LAC, CellID and BID.
                if (sample.SampleData.GSM_Supported || sample.SampleData.CDMA_Supported)
                {
                    sXML.Length = 0;
                    sXML.Append(@"<?xml version=""1.0"" ?>");
                    sXML.Append("<message>");
                    sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                    sXML.Append("<subject>Mobile Phone</subject>");
                    sXML.Append("<from>");
                    sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                    sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                    sXML.Append("</resource>");
                    sXML.Append("</from>");
                    sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sXML.Append("<body>"); //end header
                    sXML.Append("<inventory>");
                    sXML.Append("<dataClass guid=\"9d0e794f-77b8-404a-ae53-1ef1dc0b9b54\" >"); //Phone
                    sXML.Append("<data>");
                    sXML.Append("<resource partialUpdate=\"false\" >");
                    sXML.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                    sXML.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    // When neither radio is active, the row ends right after Sample, with only
                    // DeviceId and the sample time.
                    if (sample.SampleData.GSM_Active)
                    {
                        sXML.Append("GprsAtt=\"" + Convert.ToString(sample.SampleData.GSM_Active) + "\" ");
                        sXML.Append("PwrState=\"" + XmlAttr(sample.SampleData.GSM_State) + "\" ");
                        sXML.Append("RawSig=\"" + XmlAttr(sample.SampleData.GSM_Signal) + "\" ");
                        sXML.Append("SysType=\"GSM (" + XmlAttr(sample.SampleData.GSM_Service) + ")\" ");
                        sXML.Append("CurrOpr=\"" + XmlAttr(Exporting.RemoveQuotes(Convert.ToString(sample.SampleData.GSM_Carrier))) + "\" ");
                        sXML.Append("SID=\"" + XmlAttr(sample.SampleData.GSM_IMSI) + "\" "); // IMSI
                        sXML.Append("EID=\"" + XmlAttr(sample.SampleData.GSM_IMEI) + "\" "); // IMEI
                        sXML.Append("MCC=\"" + XmlAttr(sample.SampleData.GSM_MCC) + "\" ");
                        sXML.Append("MNC=\"" + XmlAttr(sample.SampleData.GSM_MNC) + "\" ");
                        sXML.Append("LAC=\"" + XmlAttr(sample.SampleData.GSM_LAC) + "\" ");
                        sXML.Append("CellID=\"" + XmlAttr(sample.SampleData.GSM_CID) + "\" ");
                        sXML.Append("BID=\"" + XmlAttr(sample.SampleData.GSM_BSIC) + "\" ");
                    }
                    else if (sample.SampleData.CDMA_Active)
                    {
                        sXML.Append("GprsAtt=\"" + Convert.ToString(sample.SampleData.CDMA_Active) + "\" ");
                        sXML.Append("RawSig=\"" + XmlAttr(sample.SampleData.CDMA_Signal) + "\" ");
                        sXML.Append("SysType=\"CDMA (" + XmlAttr(sample.SampleData.CDMA_Service) + ")\" ");
                        sXML.Append("CurrOpr=\"" + XmlAttr(Exporting.RemoveQuotes(Convert.ToString(sample.SampleData.CDMA_Carrier))) + "\" ");
                        sXML.Append("SID=\"" + XmlAttr(sample.SampleData.CDMA_IMSI) + "\" "); // IMSI
                        sXML.Append("EID=\"" + XmlAttr(sample.SampleData.CDMA_ESN) + "\" "); // ESN
                    }
                    sXML.Append("/>");
                    sXML.Append("</resource>");
                    sXML.Append("</data>"); //end data class
                    sXML.Append("</dataClass>"); //end class
                    sXML.Append("</inventory>"); //end group
                    sXML.Append("</body>");
                    sXML.Append("</message>");
                    Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device Phone mobile.network_gsmcurrtime.wql
                }

                // This last message writes all six GSM and CDMA flags unconditionally, then adds
                // radio-specific detail only for the active radio, again preferring GSM.
                if (sample.SampleData.GSM_Supported || sample.SampleData.CDMA_Supported)
                {
                    sXML.Length = 0;
                    sXML.Append(@"<?xml version=""1.0"" ?>");
                    sXML.Append("<message>");
                    sXML.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); //repserver
                    sXML.Append("<subject>Mobile Phone BlackBerry</subject>");
                    sXML.Append("<from>");
                    sXML.Append(@"<resource typeGuid=""{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}"">");
                    sXML.Append(@"<key name=""mobile.deviceid"" value=""" + XmlAttr(uuid) + @""" />");
                    sXML.Append("</resource>");
                    sXML.Append("</from>");
                    sXML.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sXML.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sXML.Append("<body>"); //end header
                    sXML.Append("<inventory>");
                    sXML.Append("<dataClass guid=\"7129473c-830d-4870-a5d2-0b84fab66aca\" >"); // BB Phone
                    sXML.Append("<data>");
                    sXML.Append("<resource partialUpdate=\"false\" >");
                    sXML.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                    sXML.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    sXML.Append("GActive=\"" + Convert.ToString(sample.SampleData.GSM_Active) + "\" ");
                    sXML.Append("GEnabl=\"" + Convert.ToString(sample.SampleData.GSM_Enabled) + "\" ");
                    sXML.Append("GSupp=\"" + Convert.ToString(sample.SampleData.GSM_Supported) + "\" ");
                    sXML.Append("CActive=\"" + Convert.ToString(sample.SampleData.CDMA_Active) + "\" ");
                    sXML.Append("CEnabl=\"" + Convert.ToString(sample.SampleData.CDMA_Enabled) + "\" ");
                    sXML.Append("CSupp=\"" + Convert.ToString(sample.SampleData.CDMA_Supported) + "\" ");
                    if (sample.SampleData.GSM_Active)
                    {
                        sXML.Append("GIMEISV=\"" + XmlAttr(sample.SampleData.GSM_IMEISV) + "\" ");
                        sXML.Append("GHMCC=\"" + XmlAttr(sample.SampleData.GSM_HomeMCC) + "\" ");
                        sXML.Append("GHMNC=\"" + XmlAttr(sample.SampleData.GSM_HomeMNC) + "\" ");
                        sXML.Append("GSvr=\"" + XmlAttr(sample.SampleData.GSM_Service) + "\" ");
                        sXML.Append("GRoam=\"" + XmlAttr(sample.SampleData.GSM_Roaming) + "\" ");
                        sXML.Append("GState=\"" + XmlAttr(sample.SampleData.GSM_State) + "\" ");
                        sXML.Append("GRAC=\"" + XmlAttr(sample.SampleData.GSM_RAC) + "\" ");
                        sXML.Append("GARFCN=\"" + XmlAttr(sample.SampleData.GSM_ARFCN) + "\" ");
                    }
                    else if (sample.SampleData.CDMA_Active)
                    {
                        // The CDMA branch writes its home system id, service, roaming and the SID,
                        // NID and BID cell values, but no home network codes such as the GSM
                        // branch sends.
                        sXML.Append("CHSID=\"" + XmlAttr(sample.SampleData.CDMA_HomeSID) + "\" ");
                        sXML.Append("CSrv=\"" + XmlAttr(sample.SampleData.CDMA_Service) + "\" ");
                        sXML.Append("CRoam=\"" + XmlAttr(sample.SampleData.CDMA_Roaming) + "\" ");
                        sXML.Append("CSID=\"" + XmlAttr(sample.SampleData.CDMA_SID) + "\" ");
                        sXML.Append("CNID=\"" + XmlAttr(sample.SampleData.CDMA_NID) + "\" ");
                        sXML.Append("CBID=\"" + XmlAttr(sample.SampleData.CDMA_BID) + "\" ");
                    }
                    sXML.Append("/>");
                    sXML.Append("</resource>");
                    sXML.Append("</data>"); //end data class
                    sXML.Append("</dataClass>"); //end class
                    sXML.Append("</inventory>"); //end group
                    sXML.Append("</body>");
                    sXML.Append("</message>");
                    // This is the last post for the sample. Control then returns to
                    // LogNetworkInfo, which logs this sample's success before moving to the next
                    // one.
                    Exporting.HttpPostEvent(sXML.ToString(), uuid, sample.DevicePin, sPin, "NETWORKINFO");//Mobile Device BB Phone mobile.network_ccgsmphone.wql
                }
            }
        }
    }
}
