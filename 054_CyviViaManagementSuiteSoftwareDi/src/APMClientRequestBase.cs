/*
 * The APM client-request layer that 054's request handlers derive from (namespace
 * SoftwareDistribution.APMClientRequest): the response a client receives per policy, its category,
 * the task and task-machine codes the handlers write, and the base class with the task API, the
 * pull-available and allowed-status clauses, the command-line lookup (ApmCommandLine with a
 * CommandLineGetter) and the client version checks.
 */
using System;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.ApmService;

namespace CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest
{
	/// <summary>How a policy applies to the asking client; ERROR marks a reply with no policies.</summary>
	public enum ApmCategory
	{
		ERROR = 0,
		MACHINE = 1,
		USER = 2,
		NotApplicable = 3,
		Enabled = 4
	}

	/// <summary>One policy sent to a client.</summary>
	public struct ClientResponse
	{
		public ApmCategory category;
		public int type;
		public int frequency;
		public int interval;
		public string guid;
		public string name;
		public string Description;
		public string commandline;
	}

	/// <summary>LD_TASK.TASK_STATUS values of the policy queries.</summary>
	public enum TASKAPI_TASKSTATUS_ENUM
	{
		TASK_SCHEDULED = 0,
		TASK_DONE = 2,
		TASK_WAITING = 4,
		TASK_READY = 12
	}

	/// <summary>Return codes a policy request writes for a task machine it settles itself.</summary>
	public enum TASKAPI_TASKMACHINESTATUS_ENUM
	{
		TASKAPI_MACHINESTATUS_SUCCEEDED = 0
	}

	public enum TASKAPI_TASKMACHINEFAILUREMESSAGE_ENUM
	{
		MACHINEFAILURE_NO_COMMAND_LINE = 1201,
		MACHINEFAILURE_PREREQ_QUERY = 1202
	}

	/// <summary>LD_TASK_MACHINE.SOURCE_TYPE: how a machine came into a task (see 091's TaskMachine).</summary>
	public enum LINK_SOURCE_TYPE
	{
		SOURCE_TYPE_QUERY = 1,
		SOURCE_TYPE_LDAP = 2,
		SOURCE_TYPE_GROUP = 3
	}

	/// <summary>The getter for a task's own command lines (ApmCommandLines).</summary>
	public class CmdLineGetter : CommandLineGetter
	{
	}

	/// <summary>The getter for a delegated task's command lines, given the delegated task's own id.</summary>
	public class DelegatedCmdLineGetter : CmdLineGetter
	{
		public override string GetCommandLineByVersion(CyviVia.ManagementSuite.Database.Database database, int taskId, SWDVersions version)
		{
			return base.GetCommandLineByVersion(database, TaskDelegation.TaskIdForDelegatedTask(taskId), version);
		}
	}

	public class APMClientRequest
	{
		public TaskApi _taskapi = new TaskApi();

		/// <summary>Task-machine statuses under which a task stays available to pull.</summary>
		protected string AllowedStatusForPull
		{
			get { return (int)MACSTATUS.WAITING + "," + (int)MACSTATUS.WORKING + "," + (int)MACSTATUS.ACTIVE; }
		}

		/// <summary>Return code for a machine that a task's limits shut out.</summary>
		protected int FailedPrereqQuery
		{
			get { return (int)TASKAPI_TASKMACHINEFAILUREMESSAGE_ENUM.MACHINEFAILURE_PREREQ_QUERY; }
		}

		/// <summary>Where clause on the task alias for a task available to pull.</summary>
		protected string PullAvailableSqlClause(string alias)
		{
			return alias + ".TASK_STATUS = " + (int)TASKAPI_TASKSTATUS_ENUM.TASK_READY;
		}

		public static string GetCommandLine(CyviViaDatabase database, PolicyData policyInfo, CmdLineGetter cmdLineGetter, ClientVersion version, ref ClientVersion cmdLineVersion)
		{
			return ApmCommandLine.GetCommandLine(database, policyInfo, cmdLineGetter, version, ref cmdLineVersion);
		}

		/// <summary>A Macintosh package (type 1) for a command line older than 8.5, which takes the description instead.</summary>
		protected bool IsLegacyMacintosh(int packageType, ClientVersion version)
		{
			return 1 == packageType && !IsDALSALOR85OrLater(version);
		}

		protected bool IsDALSALOR85OrLater(ClientVersion version)
		{
			return version.major > 8 || (8 == version.major && version.minor >= 5);
		}
	}
}
