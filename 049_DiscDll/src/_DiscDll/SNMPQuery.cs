/*
 * Fetches a device's host name, subnet mask, OS description, MAC address and device type through
 * SNMP get requests. Subclasses supply the transport and the setup for their protocol. run stores
 * the caller's SNMPItemsGetted flags and calls QueryInfomationBySnmp. That method first calls
 * SNMPQueryPrehandler, then calls QuerySpecifiedInfo for each item whose flag is still false and
 * writes the outcome back into that flag. Results sit in protected fields read through the
 * properties, and because an item is skipped once its flag is set, a later pass over the same
 * flags only retries the items still missing.
 */
using System;

namespace _DiscDll
{
	

	/// <summary>
	/// virtual base class for SNMP operation
	/// supported SNMP operation include: get
	/// </summary>
	public abstract class SNMPQuery
	{
        // The following oids is used to get specified info
        // host name and OS description
        public string OID_MacAddress = "1.3.6.1.2.1.2.2.1.6.{0}";

        public string OID_SubnetMask = "1.3.6.1.2.1.4.20.1.3.{0}";

        /// <summary>
        /// Also indexed by the IP address; GetMACAddress reads an interface index from it and puts
        /// that index into OID_MacAddress.
        /// </summary>
        public string OID_MACAddressInstance = "1.3.6.1.2.1.4.20.1.2.{0}";

        /// <summary>
        /// Upper bound, in characters, on the MAC string that TrimMACAddressGarbageChar returns
        /// after it removes spaces.
        /// </summary>
        public const int MACADDRESS_LEN = 12;
		public const string OID_HostName="1.3.6.1.2.1.1.5.0";
		public const string OID_OSDiscription="1.3.6.1.2.1.1.1.0";
        public const string OID_DeviceType = "1.3.6.1.2.1.1.7.0";
		private const string SCANT_IMEOUT_PATH = "Software\\CyviVia\\ManagementSuite\\UDD\\";
		private const string SCAN_TIMEOUT_KEYNAME = "ScanTimeout";
		/// <summary>
		/// Timeout in milliseconds returned when the registry value is absent or unreadable; a
		/// value that is read is clamped between MIN_TIMEOUT_VALUE and MAX_TIMEOUT_VALUE.
		/// </summary>
		private const int DEF_TIMEOUT_VALUE = 1500;
		private const int MIN_TIMEOUT_VALUE = 500;
		private const int MAX_TIMEOUT_VALUE = 6000;
		


		protected string _hostname; //the host name receiped from SNMP
		protected string _subnetmask; //subnetmask (stored as a string) applied when constructing the IPAddress
		protected string _osdescription; //operation system description receiped from SNMP
		protected string _macaddress; //MAC address receiped from SNMP
        protected string _deviceType;//Device type define in general information in Management Suite,one of follow values:000000;000002
        /// <summary>
        /// Static, so every query object in the process sends its requests through this one shared
        /// invoker.
        /// </summary>
        protected static CyviViaSNMPInvoker _cyviviasnmpapiinvoker = new CyviViaSNMPInvoker();
        /// <summary>
        /// Per-item success flags, assigned by run and both read and updated by
        /// QueryInfomationBySnmp and the helper queries.
        /// </summary>
        public SNMPItemsGetted snmpItemsGetted;
        /// <summary>
        /// Address that indexes the subnet mask and MAC address OIDs.
        /// </summary>
        public string hostIPAddress;

        /// <summary>
        /// Called before any query; a false result makes QueryInfomationBySnmp return -1 without
        /// sending any request.
        /// </summary>
        public abstract bool SNMPQueryPrehandler();

        // Used to Query special SNMP Info
        public abstract errorList QuerySpecifiedInfo(string queriedOID, ref string retInfo);
        public string HostName
		{
			get
			{
                return this._hostname;
			}
        }
		public string SubnetMask
		{
			get
			{
				return this._subnetmask;
			}
        }
        public string OSDescription
        {
            get
            {
                return this._osdescription;
            }
            set
            {
                this._osdescription = value;
            }
        }
        public string MACAddress
        {
            get
            {
                return this._macaddress;
            }
        }
        public string DeviceType
        {
            get
            {
                return this._deviceType;
            }
        }

        /// <summary>
        /// True when at least one of the five items was fetched, so a partial result still counts
        /// as success.
        /// </summary>
        public bool SNMPOperationSucceed
        {
            get
            {
                return this.snmpItemsGetted.bHostNameGetted
                       || this.snmpItemsGetted.bMACAddressGetted
                       || this.snmpItemsGetted.bOSDescriptionGetted
                       || this.snmpItemsGetted.bSubnetMaskGetted
                       || this.snmpItemsGetted.bDeviceTypeGetted;
            }
        }

        public string GetSubnetmaskOID(string ipAddress)
        {
            return String.Format(OID_SubnetMask, ipAddress);
        }

        // Query For Device Type Through SNMP
        // Make It Protected Because We Only Use It in QueryInfomationBySnmp
        protected string GetDeviceType()
        {
            new IPUtil._MachineInfo();
            //Query For Device Type Through SNMP :
            //values above 7 are mapped to 000000, all others to 000002
            try
            {
                string retDeviceType = "";
                snmpItemsGetted.bDeviceTypeGetted = (errorList.Success == QuerySpecifiedInfo(OID_DeviceType, ref retDeviceType));
                if (snmpItemsGetted.bDeviceTypeGetted)
                {
                    // The reply must be a decimal integer string: "72" gives 72 and returns
                    // "000000", "4" returns "000002", and "abc" makes Convert.ToInt32 throw, so
                    // the catch returns an empty string.
                    int ret = Convert.ToInt32(retDeviceType);
                    if (ret > 7)
                    {
                        return "000000";
                    }
                    else
                    {
                        return "000002";
                    }
                }
            }
            catch
            {
                return "";
            }
            return "";
        }
        // will get mac address again with suffix, 1st. level tag
        public string GetMACAddress(string ipAddress)
        {
            // Receives the interface index from the first request, then the MAC itself from the
            // second.
            string interfaceIndex = "";
            try
            {
                string oidIndex = "";
                oidIndex = String.Format(OID_MACAddressInstance, ipAddress);

                // This first request answers with the interface index bound to the address, not
                // with the MAC.
                snmpItemsGetted.bMACAddressGetted = (errorList.Success == QuerySpecifiedInfo(oidIndex, ref interfaceIndex));

                if (!snmpItemsGetted.bMACAddressGetted)
                {
                    return "";
                }
                string oidMacAddress = String.Format(this.OID_MacAddress, interfaceIndex);
                // The same variable receives the MAC, so it is cleared before the second request.
                interfaceIndex = "";
                snmpItemsGetted.bMACAddressGetted = (errorList.Success == QuerySpecifiedInfo(oidMacAddress, ref interfaceIndex));
            }
            catch
            {
            }
            return TrimMACAddressGarbageChar(interfaceIndex);

        }

        /// <summary>
        /// Returns -1 only when the prehandler fails and 0 otherwise, even if every single query
        /// failed, so callers read the outcome from SNMPOperationSucceed.
        /// </summary>
        public int QueryInfomationBySnmp()
        {

            if (!SNMPQueryPrehandler())
            {
                return -1;
            }
            
            
            if (!snmpItemsGetted.bHostNameGetted)
            {
                snmpItemsGetted.bHostNameGetted = (errorList.Success == QuerySpecifiedInfo(OID_HostName, ref _hostname)); 
                
            }

            if (!snmpItemsGetted.bSubnetMaskGetted)
            {


                snmpItemsGetted.bSubnetMaskGetted = (errorList.Success == QuerySpecifiedInfo(GetSubnetmaskOID(this.hostIPAddress), ref this._subnetmask));

            }

            if (!snmpItemsGetted.bOSDescriptionGetted)
            {
                snmpItemsGetted.bOSDescriptionGetted = (errorList.Success == QuerySpecifiedInfo(OID_OSDiscription, ref _osdescription));
                 
            }

            // GetMACAddress sets bMACAddressGetted itself, from the outcome of its second request.
            if (!snmpItemsGetted.bMACAddressGetted)
            {
                this._macaddress = GetMACAddress(this.hostIPAddress);
            }

            if (!snmpItemsGetted.bDeviceTypeGetted)
            {
                this._deviceType = GetDeviceType();
            }


         

            return 0;
           
        }

        public void run(SNMPItemsGetted itemsGetted)
        {
            // QueryInfomationBySnmp reads and updates these flags, so they must be assigned before
            // it runs.
            this.snmpItemsGetted = itemsGetted;
            QueryInfomationBySnmp();
        }

        // remove the useless character in origin mac address string
        // '\x01', ' ' ,'\x01'
        private string TrimMACAddressGarbageChar(string macaddress)
        {
            macaddress = macaddress.Replace(" ", "");
            if (MACADDRESS_LEN >= macaddress.Length)
            {
                return macaddress;
            }
            else
            {
                return macaddress.Substring(0, MACADDRESS_LEN);
            }
        }

        /// <summary>
        /// get timeout value from system registry
        /// @return int timeout value( default value = 1500ms, min value = 500ms, max value = 6000ms)
        /// </summary>
        /// <returns></returns>
        public static int GetTimeoutValueFromRegistry()
        {
            int timeoutValue = DEF_TIMEOUT_VALUE;
            try
            {
                // An empty machine name makes this open HKEY_LOCAL_MACHINE on the local machine.
                Microsoft.Win32.RegistryKey localRegKey = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, String.Empty);

                if (null != localRegKey)
                {
                    try
                    {
                    Microsoft.Win32.RegistryKey UDDScanTimeoutValue = localRegKey.OpenSubKey(SCANT_IMEOUT_PATH);
                    if (null != UDDScanTimeoutValue)
                    {
                        try
                        {
                        object timeout = UDDScanTimeoutValue.GetValue(SCAN_TIMEOUT_KEYNAME);
                        if (null != timeout)
                        {
                            // The value is converted through its string form and then clamped: 300
                            // becomes 500, 9000 becomes 6000, and 2000 is kept. A non-numeric
                            // value throws before assignment, so the catch leaves 1500.
                            timeoutValue = Convert.ToInt32(timeout.ToString());

                            if (timeoutValue < MIN_TIMEOUT_VALUE)
                            {
                                timeoutValue = MIN_TIMEOUT_VALUE;
                            }
                            else if (timeoutValue > MAX_TIMEOUT_VALUE)
                            {
                                timeoutValue = MAX_TIMEOUT_VALUE;
                            }
                        }

                        }
                        finally
                        {
                            UDDScanTimeoutValue.Close();
                        }
                    }
                    }
                    finally
                    {
                        localRegKey.Close();
                    }
                }
            }
            catch
            {
            }

            return timeoutValue;
        }

	}
}
