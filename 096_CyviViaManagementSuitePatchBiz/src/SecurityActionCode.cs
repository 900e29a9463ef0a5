/*
 * Numbers the kinds of security alert: file, registry, process, library, hook and executable
 * breaches; network connect, bind and mail attempts; blocked storage, volumes, devices and optical
 * drives; shadow copy events; and configuration refresh. Every value is an explicit int from 100
 * to 125; 101 is the whitelist agent's unknown-file alert. Casting 0 gives an unnamed value:
 * Enum.IsDefined rejects it and ToString prints a bare number. default(SecurityActionCode) is 0, so
 * it matches no member.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// ActionCode
	/// </summary>
	public enum SecurityActionCode
	{
		/// <summary>
		/// file breach
		/// </summary>
		VIGMODE_ALERT_FILE_BREACH = 100,
		WhiteListAgentUnknownFile = 101,
		/// <summary>
		/// net connect
		/// </summary>
		VIGMODE_ALERT_NET_CONNECT = 102,
		/// <summary>
		/// net bind
		/// </summary>
		VIGMODE_ALERT_NET_BIND = 103,
		/// <summary>
		/// process breach
		/// </summary>
		VIGMODE_ALERT_PROCESS_BREACH = 104,
		/// <summary>
		/// Process setup
		/// </summary>
		VIGMODE_ALERT_PROCESS_SETUP = 105,
		/// <summary>
		/// reg breach
		/// </summary>
		VIGMODE_ALERT_REG_BREACH = 106,
		/// <summary>
		/// load library
		/// </summary>
		VIGMODE_ALERT_LOAD_LIBRARY = 107,
		/// <summary>
		/// global hook
		/// </summary>
		VIGMODE_ALERT_GLOBAL_HOOK = 108,
		/// <summary>
		/// Exe modif
		/// </summary>
		VIGMODE_ALERT_EXE_MODIF = 109,
		/// <summary>
		/// new startup module
		/// </summary>
		VIGMODE_ALERT_NEW_STARTUP_MODULE = 110,
		/// <summary>
		/// buffer overflow
		/// </summary>
		VIGMODE_ALERT_BUFFER_OVERFLOW = 111,
		/// <summary>
		/// storage write blocked
		/// </summary>
		VIGMODE_ALERT_STORAGE_WRITE_BLOCKED = 112,
		/// <summary>
		/// unauthorized execution
		/// </summary>
		VIGMODE_ALERT_UNAUTHORIZED_EXECUTION = 113,
		/// <summary>
		/// net smtp
		/// </summary>
		VIGMODE_ALERT_NET_SMTP = 114,
		/// <summary>
		/// volume blocked
		/// </summary>
		VIGMODE_ALERT_VOLUME_BLOCKED = 115,
		/// <summary>
		/// device blocked
		/// </summary>
		VIGMODE_ALERT_DEVICE_BLOCKED = 116,
		/// <summary>
		/// Cddvd blocked
		/// </summary>
		VIGMODE_ALERT_CDDVD_BLOCKED = 117,
		/// <summary>
		/// shadowcopy
		/// </summary>
		VIGMODE_ALERT_SHADOWCOPY = 118,
		/// <summary>
		/// shadowcopy oversize file
		/// </summary>
		VIGMODE_ALERT_SHADOWCOPY_OVERSIZE_FILE = 119,
		/// <summary>
		/// shadowcopy error
		/// </summary>
		VIGMODE_ALERT_SHADOWCOPY_ERROR = 120,
		/// <summary>
		/// dcm temp bypass
		/// </summary>
		VIGMODE_ALERT_DCM_TEMP_BYPASS = 121,
		/// <summary>
		/// Value 122 is the only member without a summary. Like the others it is set explicitly, so
		/// reordering these lines leaves every number unchanged.
		/// </summary>
		VIGMODE_ALERT_LOCATIONAWARENESS_UNDEFINED_LOCATION_FOUND = 122,
		/// <summary>
		/// hardware keylog alert
		/// </summary>
		VIGMODE_ALERT_HARDWARE_KEYLOGGER = 123,
		/// <summary>
		/// config refresh alert
		/// </summary>
		VIGMODE_ALERT_CONFIG_REFRESH = 124,
		/// <summary>
		/// Shadowcopy encrypted
		/// </summary>
		VIGMODE_ALERT_SHADOWCOPY_ENCRYPTED = 125
	}
}
