/*
 * Runs SNMPv2 get requests against one host. The constructor clears the inherited result strings,
 * turns null parameters into empty strings and resolves the address once. Each QuerySpecifiedInfo
 * call writes the requested OID into the stored parameter and passes it to the invoker's
 * csSnmpV2Get. SNMPQueryPrehandler gates queries on a non-empty community.
 */
namespace _DiscDll
{
	/// <summary>
	/// SNMPv2 query class.  Given an IP address, community name, 
	/// and an OID, this is the starting point for the various 
	/// potentially synchronous or asynchronous queries 
	/// of various descriptions, types, and status levels 
	/// that it can return.  
	/// </summary>
	public class SNMPV2Query : SNMPQuery
	{

        #region memeber variables and constants
		private SNMPV2ParamStructure Snmpv2param;
        #endregion

        public SNMPV2Query(SNMPV2ParamStructure passedInSnmpV2Param)
		{
			_hostname = "";
			_subnetmask = "";
			_osdescription = "";
			_macaddress = "";
			_deviceType = "";

			// set the passed values for further snmpv2 query
			SetSnmpv1v2QueryParameter(passedInSnmpV2Param);
            
			// This is read after the parameter step, so the base gets the address that step
			// produced rather than the raw input.
			hostIPAddress=Snmpv2param.ipAddress;
		}

        #region private helpers
		// replace missing values with empty strings and resolve the host name
		private void SetSnmpv1v2QueryParameter(SNMPV2ParamStructure passedInSnmpV2Param)
		{
			// validate the parameter
			// left the error handling to the Query.
			passedInSnmpV2Param.community = (passedInSnmpV2Param.community == null) ? "" : passedInSnmpV2Param.community;
			// Null fields become empty strings, so later checks such as the community comparison
			// never meet null.
			passedInSnmpV2Param.ipAddress = (passedInSnmpV2Param.ipAddress == null) ? "" : passedInSnmpV2Param.ipAddress;
			passedInSnmpV2Param.oid = (passedInSnmpV2Param.oid == null) ? "" : passedInSnmpV2Param.oid;

			// update the IP address when host name is resolvable
			passedInSnmpV2Param.ipAddress = DnsResolve.GetIPAddressByHostName(passedInSnmpV2Param.ipAddress);

			// update the Parameter structure
			this.Snmpv2param=passedInSnmpV2Param;
		}
        #endregion

        #region interface implementation
		/// <summary>
		/// The querying member function. 
		/// It overrides the protected virtual SNMPQuery::QuerySpecifiedInfo();
		/// </summary>
		/// <param name="queriedOID">required OID to query</param>
		/// <param name="retInfo">the queired returned string containing the info</param>
		/// <returns>the error code of the query</returns>
		public override errorList QuerySpecifiedInfo(string queriedOID, ref string retInfo)
		{
			errorList theErrorCode=errorList.UnKnown;
			
			try
			{    
				// The OID is stored in the shared parameter, so it stays set to the last queried
				// OID until the next call.
				Snmpv2param.oid=queriedOID;
				theErrorCode=_cyviviasnmpapiinvoker.csSnmpV2Get(Snmpv2param, out retInfo);
			}
			catch 
			{
				// any exception leaves the error code unknown
			}

			return theErrorCode;
		}


		/// <summary>
		/// To check whether the community is not empty
		/// </summary>
		/// <returns>true for passing the global criaterions check</returns>
		public override bool SNMPQueryPrehandler()
		{
			// Let's just do the check here. 
			return (Snmpv2param.community!="");
		}
        #endregion
	}
}
