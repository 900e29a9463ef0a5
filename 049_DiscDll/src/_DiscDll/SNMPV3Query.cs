/*
 * Carries out SNMP version 3 get requests. Each query object holds one parameter set with its null
 * fields replaced by empty strings. It registers that set's user with the shared invoker before
 * querying, then sends one get per OID. A single static record of the last registered user is kept
 * across all instances. SnmpV3AddUsmUser compares against it, deletes the old user and registers
 * the new one when the credentials differ, and skips the call when they match, so queries for
 * different users displace each other's registration.
 */
using System;

namespace _DiscDll
{
	

	/// <summary>
	/// SNMP operations with V3 support: get
	/// </summary>
	public class SNMPV3Query : SNMPQuery
	{
        /// <summary>
        /// SNMP V3 parameters of this query
        /// </summary>
        private SNMPV3ParamStructure Snmpv3param;

        /// <summary>
        /// To record the current SNMP v3 user parameters
        /// </summary>
        private static SNMPV3ParamStructure currentSnmpParam = new SNMPV3ParamStructure();

        /// <summary>
        /// used otherwhere
        /// </summary>
        public SNMPV3Query()
        {
        }

        /// <summary>
        /// add params
        /// </summary>
        /// <param name="passInSnmpv3para"></param>
        public SNMPV3Query(SNMPV3ParamStructure passInSnmpv3para)
        {
            // Results start as empty strings, so the properties return "" rather than null for
            // items never fetched.
            _hostname = "";
            _subnetmask = "";
            _osdescription = "";
            _macaddress = "";
            _deviceType = "";

            SetSnmpv3QueryParameter(passInSnmpv3para);
            // Read after SetSnmpv3QueryParameter, so it holds whatever DnsResolve returned rather
            // than the string passed in.
            this.hostIPAddress = Snmpv3param.ipAddress;
        }

        
       
        /// <summary>
        /// Replaces every null string field with "", passes ipAddress through
        /// DnsResolve.GetIPAddressByHostName, stores what that returns, and keeps the result as
        /// this query's parameter set.
        /// </summary>
        private void SetSnmpv3QueryParameter(SNMPV3ParamStructure passInSnmpv3para)
        {
            passInSnmpv3para.userName = passInSnmpv3para.userName == null ? "" : passInSnmpv3para.userName;
            passInSnmpv3para.ipAddress = passInSnmpv3para.ipAddress == null ? "" : passInSnmpv3para.ipAddress;
            passInSnmpv3para.oid = passInSnmpv3para.oid == null ? "" : passInSnmpv3para.oid;
            passInSnmpv3para.authPassword = passInSnmpv3para.authPassword == null ? "" : passInSnmpv3para.authPassword;
            passInSnmpv3para.authType = passInSnmpv3para.authType == null ? "" : passInSnmpv3para.authType;
            passInSnmpv3para.privPassword = passInSnmpv3para.privPassword == null ? "" : passInSnmpv3para.privPassword;
            passInSnmpv3para.privType = passInSnmpv3para.privType == null ? "" : passInSnmpv3para.privType;
            passInSnmpv3para.ipAddress = DnsResolve.GetIPAddressByHostName(passInSnmpv3para.ipAddress);
            this.Snmpv3param = passInSnmpv3para;
        }

        #region override SNMPQuery API

        public override errorList QuerySpecifiedInfo(string queriedOID, ref string retInfo)
        {
            errorList result = errorList.UnKnown;
            try
            {
                // The parameter set carries the target OID, so it is overwritten before each get;
                // an exception leaves the result at UnKnown.
                Snmpv3param.oid = queriedOID;
                result = _cyviviasnmpapiinvoker.csSnmpV3Get(Snmpv3param, out retInfo);

            }
            catch
            {
            }
            return result;
        }

        public override bool SNMPQueryPrehandler()
        {

            // An empty user name fails the prehandler, which stops QueryInfomationBySnmp before
            // any request is sent.
            if (Snmpv3param.userName == null || Snmpv3param.userName == "")
            {
                return false;
            }
            return errorList.Success == SnmpV3AddUsmUser(Snmpv3param);
        }

        #endregion


        // ---- SNMPV3 Special ----
        /// <summary>
        /// Compares with the SNMP V3 user cached last time
        /// </summary>
        /// <param name="newSnmpParam"></param>
        public static bool IsSameUser(SNMPV3ParamStructure newSnmpParam)
        {
            INIReaderAPI.SNMPV3Param snmpV3Param = new INIReaderAPI.SNMPV3Param();
            // When neither the new set nor the cached set uses authentication, only the user names
            // are compared.
            if (snmpV3Param.IsAuthenTypeNone(newSnmpParam.authType) && snmpV3Param.IsAuthenTypeNone(currentSnmpParam.authType))
            {
                return (newSnmpParam.userName == currentSnmpParam.userName);
            }

            // Otherwise the name, the auth type and the auth password must all match, and the
            // privacy settings must either both be none or match in type and password.
            return (currentSnmpParam.userName == newSnmpParam.userName
                && currentSnmpParam.authType == newSnmpParam.authType
                && currentSnmpParam.authPassword == newSnmpParam.authPassword//auth proto
                && ((snmpV3Param.IsPrivacyTypeNone(newSnmpParam.privType) && snmpV3Param.IsPrivacyTypeNone(currentSnmpParam.privType)) || (currentSnmpParam.privType == newSnmpParam.privType && currentSnmpParam.privPassword == newSnmpParam.privPassword)) //priv proto
               );

        }

        /// <summary>
        /// Replaces the cached user record without registering or deleting anything through the
        /// invoker.
        /// </summary>
        public static void SetCurrentSnmpParam(SNMPV3ParamStructure snmpParam)
        {
            SNMPV3Query.currentSnmpParam = snmpParam;
        }

        /// <summary>
        /// add params
        /// </summary>
        /// <param name="snmpParam"></param>
        /// <returns></returns>
        public static errorList SnmpV3AddUsmUser(SNMPV3ParamStructure snmpParam)
        {
            // The invoker is called only when the user differs from the cached one; a matching
            // user reports Success at once.
            if (!SNMPV3Query.IsSameUser(snmpParam))
            {
                // A blank cached name means no user is registered, so there is nothing to delete.
                if (currentSnmpParam.userName!=null && 0 < currentSnmpParam.userName.Trim().Length)
                {
                    //delete last user
                    SnmpV3DeleteUsmUser(currentSnmpParam.userName);
                }
                errorList addResult = _cyviviasnmpapiinvoker.csSnmpV3AddUsmUser(snmpParam);
                if (errorList.Success == addResult)
                {
                    SNMPV3Query.currentSnmpParam = snmpParam;
                }
                return addResult;
            }
            else
            {
                return errorList.Success;
            }
        }

        public static errorList SnmpV3DeleteUsmUser(string securityName)
        {
            errorList result = errorList.UnKnown;
            // An empty name returns UnKnown without calling the invoker; otherwise the cache is
            // reset to an empty parameter set whatever the delete returned.
            if (0 < securityName.Length)
            {
                result = _cyviviasnmpapiinvoker.csSnmpV3DeleteUsmUser(securityName);
                SNMPV3Query.currentSnmpParam = new SNMPV3ParamStructure();
            }
            return result;
        }
	}
}
