/*
 * Enumerations shared across the client configuration code. EAgentWatcher saves IntervalTypes
 * values as ints, so those numbers must stay as they are.
 */
namespace ClientConfig
{
	internal enum BUFFER_FOR_FUNC
	{
		GET_SECTIONNAMES,
		GET_KEYVALUEINSECTION,
		GET_VALUE_BYKEY,
	}

	/// <summary>
	/// Managed client components that can be inventoried
	/// </summary>
	public enum ComponentType 
	{
		AppHeal,
		SoftwareDistribution,
		CustomDataForms,
		RemoteControl,
		ProfileMigration,
		TrustAgent,
		AntiVirus,
		XDDAgent,
		Radius,
		LtaEap,
		EndpointSecurity,
		Firewall,
		RTBase,
		RTPlus,
		PowerManagement,
		HardwarePasswordManager,
		DesktopManager,
		None
	}

	/// <summary>
	/// Units in which an interval is given
	/// </summary>
	public enum IntervalTypes
	{
		/// <summary>
		/// These numbers are what the store holds for CheckIntervalType and PullIntervalType, and
		/// they pick the seconds conversion; renumbering them would change the intervals of loaded
		/// configurations.
		/// </summary>
		Seconds = 0,
		Minutes = 1,
		Hours = 2,
		Days = 3
	}

	public enum LTA_802_1x_Status
	{
		NONE,
		FUNCTION_ALLOWED,
		CORE_802_1X_ENABLED,
	}

	/// <summary>
	/// Which IP discovery mechanism is being worked with
	/// </summary>
	public enum XDDTypeEnum 
	{
		ARPDiscovery = 0, 
		WAPDiscovery = 1
	}

	public enum OSType
	{
		Unknown = 0,
		Windows = 1,
		Macintosh = 2,
		Linux = 3,
		AIX = 4,
		HPUX = 5,
		WinServer = 6,
		Solaris = 7
	}
}
