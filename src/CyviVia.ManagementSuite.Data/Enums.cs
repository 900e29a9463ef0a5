/*
 * Values shared by the suite's records: whether a record syncs between cores, the kinds of
 * custom-group members, and the kinds of agent behaviors. Each name the callers use is kept.
 */
namespace CyviVia.ManagementSuite.Data
{
	public enum SyncEnabledEnum
	{
		Unknown = -1,
		unspecified = Unknown,
		No = 0,
		NotEnabled = No,
		DoNotSync = No,
		Yes = 1,
		// 036's state of a copy another core's synchronization wrote (read-only here).
		GS = 2
	}

	public enum GroupMemberType
	{
		Unknown = 0,
		Package = 10,
		PACKAGE = Package,
		TaskUser = 2,
		GroupTasks = 3,
		GroupMyTasksRoot = 4,
		PublicTasksGroup = 5,
		ClientSettingGroup = 6,
		VulnerabilityGroup = 7
	}

	public enum BehaviorTypeEnum
	{
		Invalid = -1,
		Unknown = 0,
		Agent = 1,
		Policy = 2,
		AntiVirus = 3,
		Antivirus = AntiVirus,
		IsAV = AntiVirus,
		FullAntiVirusClient = 4,
		VirusWipe = 5,
		VulScan = 6,
		Compliance = 9,
		CustomVariable = 10,
		CV = CustomVariable,
		Firewall = 11,
		WindowsFirewall = 12,
		Windows_Firewall_Behavior = WindowsFirewall,
		LdFirewall = 13,
		LdfBehavior = LdFirewall,
		CyviViaFirewall = 23,
		HIPS = 15,
		Hips = HIPS,
		BehaviorTypeHIPS = HIPS,
		HipsIps = 16,
		HipsPopUpManager = 17,
		DeviceControl = 18,
		TrustedFileList = 19,
		BehaviorTypeTrustedFileList = TrustedFileList,
		EndpointSecurity = 20,
		IntelligentUpdate = EndpointSecurity,
		// Aliases come after the names they stand for; Mono still writes some values under an alias (20 as
		// IntelligentUpdate, 100 as Unicast, the key DataResources names the push type by).
		// The default behavior of each product area (patch scanning, spyware, antivirus, security)
		// is one of the behavior types that have a default profile.
		IsPatch = Agent,
		IsSpyware = Compliance,
		IsSecurity = EndpointSecurity,
		DesktopManager = 22,
		// 14: the number 003's replicator list selects replication behaviors by.
		ReplicationBehavior = 14,
		Agent8021x = 24,
		DM_Push = 100,
		Unicast = DM_Push,
		DM_Pull = 101,
		DM_PushPull = 102,
		DM_Multicast = 103
	}
}
