/*
 * Holds the target address, OID, port, timeout and retry fields shared by the SNMP v2 and v3
 * parameter classes, with defaults of 161, 1000 and 1.
 */
namespace INIReaderAPI
{
	public class SNMPCommon:Common
	{
		#region SNMP Default Setting

		protected const int SNMP_DEFAULT_PORT = 161;

		protected const int SNMP_DEFAULT_TIMEOUT = 1000;

		protected const int SNMP_DEFAULT_RETRIES = 1;

		#endregion

        public string ipAddress;//4 bytes with "."

        public string oid;//1.3.6.1.2.1.1.1.0 string 

        public int port;

        public int timeOut;

        public int retries;
	}
}
