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
		None,
		// The pages' names of the same components; a page with no switch of its own counts as None (always active).
		Antivirus = AntiVirus,
		CUSTOMDATA = CustomDataForms,
		CustomFormSent = CustomDataForms,
		DESKTOPMANAGER = DesktopManager,
		DESKTOPMANAGEMENT = DesktopManager,
		remoteControl = RemoteControl,
		RC_AgentSecure = RemoteControl,
		PatchManagement = None,
		Launchpad = None,
		ApmPortalConfig = None,
		ServerComponent = None,
		MacAppleBaseAgent = None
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
		// The page's names: no licence (no agent part to install), licensed while the core has it off.
		NO_LTA_INSTALLED = NONE,
		SUPPORTED = FUNCTION_ALLOWED,
	}

	/// <summary>EAP methods of the 802.1x agent (IANA numbers).</summary>
	public enum EapTypes
	{
		eapPeap = 25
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
		Solaris = 7,
		// The installer's OS conditions and the server configuration's other names, as the pages pass them.
		genericServerClientOS = WinServer,
		DALSALOR_SERVER_CONSOLE = WinServer,
		AllPlatforms = 8,
		Independent = AllPlatforms,
		winAll = 9,
		WinNT = 10
	}
}
