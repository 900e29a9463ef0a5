/*
 * Base of the per-platform machine handlers: the task handler and the target machine one machine's
 * delivery works with, the machine's log (kept on the machine, which the host stores as the machine's
 * task message), and the agent command line for the client version found on the machine. The command
 * lines come marshalled with the task's work (push command lines, one per client version, with the
 * result code of building each).
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.TaskHandler;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public abstract class MachineHandler
	{
		protected SoftwareDistributionTaskHandler _handler;
		protected ITargetMachine _machine;

		protected MachineHandler(SoftwareDistributionTaskHandler handler, ITargetMachine machine)
		{
			_handler = handler;
			_machine = machine;
		}

		protected void AppendToLog(string message)
		{
			_machine.AppendToMachineLog(message);
		}

		protected void ClearLog()
		{
			_machine.ClearMachineLog();
		}

		/// <summary>
		/// 0 and the command line for that client version, else the result code that building it
		/// gave (SWD_RET_INVALID_RESP when there is none for the version).
		/// </summary>
		protected int GetCommandByVersion(SWDVersions version, ref string cmdLine)
		{
			PushCommandLines commands = _handler.CommandParameters;
			if (null == commands || !commands.Contains(version) || !commands.RetCodes.Contains(version))
			{
				return (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP;
			}
			int retCode = commands.RetCodes[version];
			if (0 != retCode)
			{
				return retCode;
			}
			cmdLine = commands[version];
			return 0;
		}
	}
}
