// The web methods' result types that the part's files use and don't hold (the others are at the end of
// MBSDK.ProvisioningAndUsers.asmx.cs), with the fields the web methods fill, in the same form (nested structs).
global using IContainer = System.ComponentModel.IContainer;

namespace CyviVia.ManagementSuite.MBSDK
{
	public partial class MBSDK
	{
		public struct Version
		{
			public string VersionString;
		}

		public struct ValuePair
		{
			public string Column;
			public string Value;
		}

		public struct ScheduledData
		{
			public int TaskID;
			public string ReturnVal;
			public int ExitCode;
			public string Msg;
		}

		public struct Vulnerability
		{
			public string ID;
			public string VulId;
			public string Name;
			public string Severity;
			public int SeverityCode;
			public string DatePublished;
			public string Language;
			public string Repairable;
			public string SilentInstall;
			public string Reboot;
			public bool AutoFix;
		}

		public struct VulnerabilityList
		{
			public int Count;
			public Vulnerability[] Vulnerability;
		}

		public struct Script
		{
			public string ScriptName;
			public string ScriptType;
		}

		public struct ScriptList
		{
			public int count;
			public Script[] Scripts;
		}

		public struct ScheduledTask
		{
			public int TaskID;
			public string TaskName;
			public string ScriptName;
			public string PackageName;
			public string DeliveryMethodName;
			public string Status;
			public string Recurring;
			public string StartTime;
			public int AllTargetCount;
			public int CompletedTargetCount;
			public int FailedTargetCount;
		}

		public struct ScheduledTaskList
		{
			public int count;
			public ScheduledTask[] ScheduledTasks;
		}

		public struct TaskMachineData
		{
			public string GUID;
			public string Name;
			public string Status;
		}

		public struct TaskMachineDataList
		{
			public int DeviceCount;
			public TaskMachineData[] DeviceData;
			public ScheduledTask TaskInfo;
		}

		public struct TaskTypeExternal
		{
			public bool All;
			public bool SoftwareDistribution;
			public bool AdvancedAgent;
			public bool ClientConfig;
			public bool CustJob;
			public bool RestoreClientRecords;
			public bool SecurityAndPatchManager;
			public bool ServerProvisioning;
			public bool UDD;
			public bool Vulscan;
		}
	}
}
