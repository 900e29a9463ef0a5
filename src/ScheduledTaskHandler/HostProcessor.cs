/*
 * The host's side of a handler (ITaskProcessor): a pool of threads running the handler's ThreadWorkCallback for
 * each machine, the machines' agents reached through the remote agent transfer (023's RAXfer: discovery by its
 * ping, remote execution, file copy both ways), each machine's status written to the task's machine rows, and
 * the task log on the host's output; a machine that fails discovery is failed when the handler asks so. There is no multicast here (it answers failed).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.Shared.RAXfer;

namespace ScheduledTaskHandler
{
	internal class HostProcessor : ITaskProcessor
	{
		private readonly int _taskId;
		private readonly TextWriter _output;
		private readonly List<Thread> _threads = new List<Thread>();
		private readonly Dictionary<int, int> _lastErrors = new Dictionary<int, int>();
		private SemaphoreSlim _pool = new SemaphoreSlim(1);
		private CBADiscoveryOptions _discovery;

		internal ITaskHandler Handler;

		internal HostProcessor(int taskId, TextWriter output)
		{
			_taskId = taskId;
			_output = output;
		}

		public void ConfigureThreadPool(int threads)
		{
			_pool = new SemaphoreSlim(Math.Max(1, threads));
		}

		public bool ConfigureCBADiscovery(CBADiscoveryOptions options)
		{
			_discovery = options;
			return true;
		}

		public bool ConfigureMulticast(MulticastOptions options) { return true; }

		public void ConfigureRemoteOperations(int timeoutSeconds, bool enabled)
		{
			RAXfer.ExecuteTimeout = timeoutSeconds;
		}

		public void DoThreadWork(ITargetMachine machine)
		{
			ITaskHandler handler = Handler;
			Thread thread = new Thread(() =>
			{
				_pool.Wait();
				try
				{
					handler.ThreadWorkCallback(machine);
				}
				catch (Exception e)
				{
					LogMessage(machine.Name() + ": " + e.Message);
				}
				finally
				{
					_pool.Release();
				}
			});
			lock (_threads)
				_threads.Add(thread);
			thread.Start();
		}

		public void WaitForAllMachines()
		{
			Thread[] threads;
			lock (_threads)
				threads = _threads.ToArray();
			foreach (Thread thread in threads)
				thread.Join();
		}

		public void ResetWaitForAllMachines()
		{
			lock (_threads)
				_threads.Clear();
		}

		/// <summary>A machine whose agent does not answer is failed with the transfer's error when the handler asked so.</summary>
		public bool CBADiscovery(ITargetMachine machine)
		{
			if (null != HTTPPing(machine))
				return true;
			if (_discovery.bSetStatusOnFailure)
			{
				int error;
				lock (_lastErrors)
					error = _lastErrors[machine.Id()];
				SetMachineStatus(machine, (int)LDTaskStatus.LDTASK_FAILED, error);
				machine.AppendToMachineLog("The agent did not answer: " + RAXferStatus.GetStatusString(error) + Environment.NewLine);
			}
			return false;
		}

		public string HTTPPing(ITargetMachine machine)
		{
			string pong;
			return Result(machine, RAXfer.HTTPPing(Address(machine), machine.Name(), out pong)) ? pong : null;
		}

		public int RemoteExecute(ITargetMachine machine, string program, string arguments, out int exitCode, out string output)
		{
			int result = RAXfer.RemoteExeucte(Address(machine), machine.Name(), program, arguments, true, out exitCode, out output);
			Result(machine, result);
			return result;
		}

		public int RemoteCopy(ITargetMachine machine, string sourceFile, string targetFile)
		{
			int result = RAXfer.PutFile(Address(machine), machine.Name(), sourceFile, targetFile);
			Result(machine, result);
			return result;
		}

		public int RemoteGetFile(ITargetMachine machine, string remoteFile, string localFile)
		{
			int result = RAXfer.GetFile(Address(machine), machine.Name(), remoteFile, localFile);
			Result(machine, result);
			return result;
		}

		public string GetErrorInfo(ITargetMachine machine)
		{
			int error;
			lock (_lastErrors)
				_lastErrors.TryGetValue(machine.Id(), out error);
			return 0 == error ? "" : RAXferStatus.GetStatusString(error);
		}

		public bool Multicast(string[] files, ITargetMachine[] machines)
		{
			LogMessage("multicast is not available on this host");
			return false;
		}

		public bool SetMachineStatus(ITargetMachine machine, int status, int retCode)
		{
			HostTarget target = machine as HostTarget;
			if (null != target)
			{
				target.CurrentStatus = status;
				target.CurrentRetCode = retCode;
			}
			return new TaskCompletion().SetTaskMachineStatusWithObjid(_taskId, machine.Id(), status, retCode, 0);
		}

		public void LogMessage(string message)
		{
			lock (_output)
				_output.WriteLine(message);
		}

		private static string Address(ITargetMachine machine)
		{
			HostTarget target = machine as HostTarget;
			return null == target ? "" : target.Address;
		}

		private bool Result(ITargetMachine machine, int result)
		{
			lock (_lastErrors)
				_lastErrors[machine.Id()] = result;
			return 0 == result;
		}
	}
}
