/*
 * Example of the scheduler's task host: `mono ScheduledTaskHandler.exe <task id>` reads the scheduled task and its
 * targets from the database, creates the handler class whose class id the task's snap-in registers (looked up in the
 * assemblies beside the host), and runs it as the host does: a global-scheduler handler first marshals the task's
 * work on the server side (ProcessMachines with the host's IGSProxy), then each requested piece of work runs on the
 * client side (Initialize with the marshalled work, ProcessMachines, Terminate); a plain handler is initialized,
 * processes the machines and is terminated. The answered status becomes the task's; each target's status, return
 * code and machine log are printed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.TaskHandler.GlobalScheduler;

namespace ScheduledTaskHandler
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int taskId;
			if (args.Length != 1 || !int.TryParse(args[0], out taskId))
			{
				Console.Error.WriteLine("usage: ScheduledTaskHandler.exe <task id>");
				return 2;
			}
			return Run(taskId, Console.Out) < 0 ? 1 : 0;
		}

		/// <summary>Runs the task; answers the status the handler gave it, or -1 when none could run it.</summary>
		public static int Run(int taskId, TextWriter output)
		{
			CyviViaDatabase database = CyviViaDatabase.Get();
			TaskApi api = new TaskApi();
			string connectionString;
			api.GetConnectionString(out connectionString);

			TASK_DATA task = Task.Find(database, taskId);
			Type handlerType = FindHandler(task.clsid);
			if (null == handlerType)
			{
				output.WriteLine("task " + taskId + ": no handler registered as " + task.clsid);
				return -1;
			}
			HostTarget[] targets = HostTarget.Load(database, taskId);
			HostProcessor processor = new HostProcessor(taskId, output);
			output.WriteLine("task " + taskId + " (" + task.taskName + "): " + handlerType.FullName + ", " + targets.Length + " target(s)");

			int status = -1;
			object handler = Activator.CreateInstance(handlerType);
			if (handler is IGlobalSchedulerTaskHandlerServer)
			{
				HostProxy proxy = new HostProxy(handlerType, taskId, processor, connectionString);
				((IGlobalSchedulerTaskHandlerServer)handler).ProcessMachines(proxy, processor, connectionString, taskId, targets, "");
				status = proxy.Status;
			}
			else
			{
				ITaskHandler plain = (ITaskHandler)handler;
				processor.Handler = plain;
				if (plain.Initialize(taskId, processor, targets))
					status = plain.ProcessMachines(targets);
				plain.Terminate();
			}
			if (status >= 0)
				api.SetTaskStatus(taskId, (STATUS)status);

			output.WriteLine("task status: " + (status >= 0 ? ((STATUS)status).ToString() : "not run"));
			foreach (HostTarget target in targets)
			{
				// Each target's machine log is kept where the console's View log file reads it.
				if (target.MachineLog().Length > 0)
					new CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskLog().SaveLog(connectionString, taskId, target.Id(), target.MachineLog());
				output.WriteLine(target.Name() + ": status " + target.Status() + ", return code 0x" + target.RetCode().ToString("X8") +
					(target.MachineLog().Length > 0 ? ", log: " + target.MachineLog().Trim() : ""));
			}
			return status;
		}

		/// <summary>The class whose Guid is the class id, in the assemblies beside the host.</summary>
		private static Type FindHandler(string clsid)
		{
			Guid wanted = new Guid(clsid);
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(file).GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				catch (BadImageFormatException)
				{
					continue;
				}
				foreach (Type type in types)
				{
					bool handler;
					try
					{
						handler = null != type && typeof(ITaskHandler).IsAssignableFrom(type);
					}
					catch (TypeLoadException)
					{
						// a type whose own references are absent here (031's WPF view under Mono)
						continue;
					}
					if (!handler)
						continue;
					GuidAttribute id = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute));
					if (null != id && new Guid(id.Value) == wanted)
						return type;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The global scheduler's side for a task run on this core: the work the server side requests for some of the
	/// machines is run at once by a new instance of the handler, as the client core runs it.
	/// </summary>
	internal class HostProxy : IGSProxy
	{
		private readonly Type _handlerType;
		private readonly int _taskId;
		private readonly HostProcessor _processor;
		private readonly string _connectionString;

		public int Status = -1;

		public HostProxy(Type handlerType, int taskId, HostProcessor processor, string connectionString)
		{
			_handlerType = handlerType;
			_taskId = taskId;
			_processor = processor;
			_connectionString = connectionString;
		}

		public void RequestRemoteWork(ITargetMachine[] machines, int[] allowedMachineIds, string instanceData, string handlerName, bool bSetPullComplete)
		{
			object handler = Activator.CreateInstance(_handlerType);
			ITaskHandler client = (ITaskHandler)handler;
			_processor.Handler = client;
			if (((IGlobalSchedulerTaskHandlerClient)handler).Initialize(_taskId, _processor, _connectionString, machines, instanceData))
				Status = client.ProcessMachines(machines);
			else
				_processor.LogMessage(handlerName + ": the work could not be initialized");
			client.Terminate();
		}

		public void Abort()
		{
			_processor.LogMessage("the task was aborted");
			Status = (int)STATUS.FAILED;
		}
	}

	/// <summary>A target device as the host loads it: its inventory name, operating system and address.</summary>
	internal class HostTarget : ITargetMachine
	{
		private readonly int _id;
		private readonly string _name;
		private readonly TargetOS _os;
		private string _log = "";
		internal readonly string Address;
		internal int CurrentStatus;
		internal int CurrentRetCode;

		private HostTarget(int id, string name, string osType, string address)
		{
			_id = id;
			_name = name;
			Address = address;
			string os = osType.ToLower();
			_os = os.Contains("linux") ? TargetOS.Linux : os.Contains("mac os x") ? TargetOS.MacOSX : os.Contains("mac") ? TargetOS.Mac :
				os.Contains("windows") ? TargetOS.Windows : TargetOS.Invalid;
		}

		internal static HostTarget[] Load(CyviViaDatabase database, int taskId)
		{
			DataTable table = database.ExecuteDataTableP(
				"SELECT m.COMPUTER_IDN, c.DISPLAYNAME, o.OSTYPE, t.ADDRESS FROM LD_TASK_MACHINE m INNER JOIN COMPUTER c ON c.COMPUTER_IDN = m.COMPUTER_IDN " +
				"LEFT OUTER JOIN OPERATING_SYSTEM o ON o.COMPUTER_IDN = m.COMPUTER_IDN LEFT OUTER JOIN TCP t ON t.COMPUTER_IDN = m.COMPUTER_IDN " +
				"WHERE m.LD_TASK_IDN = ? ORDER BY m.COMPUTER_IDN", taskId);
			List<HostTarget> targets = new List<HostTarget>();
			foreach (DataRow row in table.Rows)
				targets.Add(new HostTarget(Convert.ToInt32(row[0]), Convert.ToString(row[1]), Convert.ToString(row[2]), Convert.ToString(row[3])));
			return targets.ToArray();
		}

		public string Name() { return _name; }
		public int Id() { return _id; }
		public TargetOS OS() { return _os; }
		public int Status() { return CurrentStatus; }
		public int RetCode() { return CurrentRetCode; }
		public string ClientDir() { return ""; }
		public bool UpdateIPAddress() { return false; }
		public bool WasMulticastSuccessful() { return false; }
		public bool AppendToMachineLog(string message) { lock (this) _log += message; return true; }
		public void ClearMachineLog() { lock (this) _log = ""; }
		public string MachineLog() { return _log; }
	}
}
