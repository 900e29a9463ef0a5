/*
 * SNMP get requests for the v2 and v3 queries, handed on to net-snmp's snmpget (Debian's snmp
 * package): one get per OID at address:port, with the query's timeout (ms) and retries. A value
 * comes back as the agent gave it: strings without their quotes, numbers and addresses as text,
 * octet strings that are not text as hex bytes ("96 C7 A1 80 CE 33"). A v3 user is passed with
 * each request, so registering and deleting one keeps no state of its own.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace _DiscDll
{
    public enum errorList { Success, UnKnown }

    /// <summary>Which items an SNMP pass has already got; a later pass asks only for the others.</summary>
    public struct SNMPItemsGetted
    {
        public bool bHostNameGetted;
        public bool bSubnetMaskGetted;
        public bool bOSDescriptionGetted;
        public bool bMACAddressGetted;
        public bool bDeviceTypeGetted;
    }

    public struct SNMPV2ParamStructure
    {
        public string ipAddress;
        public string oid;
        public string community;
        public int port;
        public int timeOut;
        public int retries;
    }

    public struct SNMPV3ParamStructure
    {
        public string ipAddress;
        public string oid;
        public string userName;
        public string authType;
        public string authPassword;
        public string privType;
        public string privPassword;
        public int port;
        public int timeOut;
        public int retries;
    }

    public class CyviViaSNMPInvoker
    {
        public errorList csSnmpV2Get(SNMPV2ParamStructure param, out string value)
        {
            return Get(string.Format("-v2c -c {0}", Quote(param.community)), param.ipAddress, param.port, param.timeOut, param.retries, param.oid, out value);
        }

        public errorList csSnmpV3Get(SNMPV3ParamStructure param, out string value)
        {
            INIReaderAPI.SNMPV3Param names = new INIReaderAPI.SNMPV3Param();
            StringBuilder args = new StringBuilder("-v3 -u " + Quote(param.userName));
            if (names.IsAuthenTypeNone(param.authType))
                args.Append(" -l noAuthNoPriv");
            else
            {
                args.AppendFormat(" -a {0} -A {1}", param.authType, Quote(param.authPassword));
                if (names.IsPrivacyTypeNone(param.privType))
                    args.Append(" -l authNoPriv");
                else
                    args.AppendFormat(" -l authPriv -x {0} -X {1}", param.privType == "AES128" ? "AES" : param.privType, Quote(param.privPassword));
            }
            return Get(args.ToString(), param.ipAddress, param.port, param.timeOut, param.retries, param.oid, out value);
        }

        public errorList csSnmpV3AddUsmUser(SNMPV3ParamStructure param)
        {
            return string.IsNullOrEmpty(param.userName) ? errorList.UnKnown : errorList.Success;
        }

        public errorList csSnmpV3DeleteUsmUser(string securityName)
        {
            return errorList.Success;
        }

        private static errorList Get(string version, string ip, int port, int timeoutMs, int retries, string oid, out string value)
        {
            value = "";
            ProcessStartInfo start = new ProcessStartInfo("snmpget", string.Format(CultureInfo.InvariantCulture,
                "{0} -Ov -t {1} -r {2} {3}:{4} {5}", version, Math.Max(timeoutMs, 100) / 1000.0, Math.Max(retries, 0), ip, port, oid));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            try
            {
                using (Process snmpget = Process.Start(start))
                {
                    snmpget.StandardError.ReadToEndAsync();
                    string output = snmpget.StandardOutput.ReadToEnd().Trim();
                    snmpget.WaitForExit();
                    // "TYPE: value"; a missing object or a failure prints text without a type
                    int colon = output.IndexOf(": ", StringComparison.Ordinal);
                    if (snmpget.ExitCode != 0 || colon < 0)
                        return errorList.UnKnown;
                    value = output.Substring(colon + 2).Trim();
                    if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                        value = value.Substring(1, value.Length - 2);
                    return errorList.Success;
                }
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Database.RollingLog.Log("snmpget could not run: {0}", ex.Message);
                return errorList.UnKnown;
            }
        }

        private static string Quote(string text)
        {
            return "'" + (text ?? "").Replace("'", "'\\''") + "'";
        }
    }
}
