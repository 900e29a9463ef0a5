/*
 * Implements IExchange2007Handler by running every request in a separate helper service process.
 * Each operation builds a MobileDeviceHandler in a using block: its MobileHandlerServiceLauncher
 * starts the service, under the given credentials when they are valid, and waits on a named ready
 * event; a WCF client then reaches the service over a local named pipe whose address carries the
 * service's process id, calls Initialize and the one requested operation. Disposal closes or
 * aborts the channel and then sets a named quit event so the service exits. Faults from the pipe
 * surface as FaultInfoException or plain Exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using Microsoft.Win32.SafeHandles;

using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handlers;
using Mobile.Public;

namespace Mobile.Handler
{
	public partial class Exchange2007Handler : IExchange2007Handler
	{
		#region IHandler Members

		/// <summary>
		/// Nothing to set up here: each operation below starts its own service and pipe and tears
		/// them down when its using block ends.
		/// </summary>
		void IHandler.Initialize()
		{
		}

		void IHandler.Uninitialize()
		{
		}

		public ServerTypes Name
		{
			get { return ServerTypes.Exchange2007; }
		}

		string IHandler.Version
		{
			get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		void IHandler.QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices)
		{
			{
				// Only the first entry of Creds decides which account the service runs under for
				// this query.
				var cred = data.Creds[0];
				using (var client = new MobileDeviceHandler(cred))
				{
					client.QueryForDevices(data, out presentDevices);
				}
			}
		}

		Device IHandler.WipeDevice(WipeDeviceCommandData data)
		{
			// The using block disposes the client after the return value is taken, so the service
			// is told to quit only once the device record has crossed the pipe.
			using (var client = new MobileDeviceHandler(data.Creds))
			{
				return client.WipeDevice(data);
			}
		}

		Device IHandler.CancelWipeDevice(WipeDeviceCommandData data)
		{
			using (var client = new MobileDeviceHandler(data.Creds))
			{
				return client.CancelWipeDevice(data);
			}
		}

		void IHandler.QueryForUsers(GetUsersCommandData data, out IEnumerable<User> users)
		{
			{
				var cred = data.Creds[0];
				using (var client = new MobileDeviceHandler(cred))
				{
					client.QueryForUsers(data, out users);
				}
			}
		}

		void IHandler.QueryForGroups(GetGroupsCommandData data, out IEnumerable<ADEntry> groups)
		{
			{
				var cred = data.Creds[0];
				using (var client = new MobileDeviceHandler(cred))
				{
					client.QueryForGroups(data, out groups);
				}
			}
		}

		#endregion

		#region IExchange2007Handler Members

		Device IExchange2007Handler.RemovePartnership(RemovePartnershipCommandData data)
		{
			{
				using (var client = new MobileDeviceHandler(data.Creds))
				{
					return client.RemovePartnership(data);
				}
			}
		}

		bool IExchange2007Handler.GetMailboxActiveSyncPermission(MailboxData data)
		{
			{
				using (var client = new MobileDeviceHandler(data.Creds))
				{
					return client.GetMailboxActiveSyncPermission(data);
				}
			}
		}

		void IExchange2007Handler.SetMailboxActiveSyncPermission(ActiveSyncAllowedData data)
		{
			{
				// Credentials come from MailboxInfo here, not from the data object itself.
				using (var client = new MobileDeviceHandler(data.MailboxInfo.Creds))
				{
					client.SetMailboxActiveSyncPermission(data);
				}
			}
		}

		string[] IExchange2007Handler.GetMailboxActiveSyncDeviceWhiteList(MailboxData data)
		{
			{
				using (var client = new MobileDeviceHandler(data.Creds))
				{
					return client.GetMailboxActiveSyncDeviceWhiteList(data);
				}
			}
		}

		void IExchange2007Handler.SetMailboxActiveSyncDeviceWhiteList(DeviceListData allowedDeviceIDs)
		{
			{
				using (var client = new MobileDeviceHandler(allowedDeviceIDs.MailboxInfo.Creds))
				{
					client.SetMailboxActiveSyncDeviceWhiteList(allowedDeviceIDs);
				}
			}
		}

		void IExchange2007Handler.AddActiveSyncDevicesToWhiteList(AddToWhiteListData data)
		{
			{
				using (var client = new MobileDeviceHandler(data.Creds))
				{
					client.AddActiveSyncDevicesToWhiteList(data);
				}
			}
		}

		void IExchange2007Handler.AddActiveSyncDevicesToWhiteList(DeviceListData data)
		{
		}

		void IExchange2007Handler.AllowAllActiveSyncDevices(Credentials creds)
		{
			using (var client = new MobileDeviceHandler(creds))
			{
				client.AllowAllActiveSyncDevices(creds);
			}
		}

		#endregion

		/// <summary>
		/// Starts Mobile.HandlerService.exe from this assembly's folder and shares two named
		/// auto-reset events with it: a ready event the constructor waits on and a quit event
		/// Dispose sets. Both names end in the service's process id, so several launchers can run
		/// side by side.
		/// </summary>
		internal class MobileHandlerServiceLauncher : IDisposable
		{
			#region Construction / Destruction

			public MobileHandlerServiceLauncher(Credentials credentials)
			{
				var dllLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				var serviceLocation = Path.Combine(dllLocation, "Mobile.HandlerService.exe");

				// Without valid credentials the service starts as the current account through
				// Process.Start; with them it is started for the given user through the Win32
				// helper.
				if (!credentials.AreValid())
				{
					var process = new Process();
					process.StartInfo.FileName = serviceLocation;
					process.StartInfo.UseShellExecute = false;
					process.Start();

					// The events can be named only once the process exists, since the suffix is
					// its id: process id 4312 gives names ending in -4312.
					_eventSuffix = process.Id.ToString();
					// The Global\ prefix places both names in the machine-wide kernel namespace,
					// so a process in another session can open them.
					var readyEvent = CreatePermissionedEvent("Global\\CyviVia-Mobility-HandlerServiceReadyEvent-" + _eventSuffix, credentials);
					var quitEvent = CreatePermissionedEvent("Global\\CyviVia-Mobility-HandlerServiceQuitEvent-" + _eventSuffix, credentials);
					// The wait ends when the service signals ready or when it exits without doing so.
					if (WaitHandle.WaitAny(new WaitHandle[] { readyEvent, new ManualResetEvent(false) { SafeWaitHandle = new SafeWaitHandle(process.Handle, false) } }) != 0)
					{
						throw new Exception("Mobile.HandlerService.exe exited before it was ready");
					}
					readyEvent.Dispose();
					quitEvent.Dispose();
				}
				else
				{
					Win32.AddPrivileges();

					EventWaitHandle readyEvent = null;
					EventWaitHandle quitEvent = null;
					// The path is quoted so a folder with spaces stays one argument. The callback
					// receives the new process id and creates both events; readyEvent is assigned
					// only there, so the callback must have run before CreateProcessForUser
					// returns or the WaitOne below dereferences null.
					Win32.CreateProcessForUser(credentials, "\"" + serviceLocation + "\"", processId =>
					{
						_eventSuffix = processId.ToString();
						quitEvent = CreatePermissionedEvent("Global\\CyviVia-Mobility-HandlerServiceQuitEvent-" + _eventSuffix, credentials);
						readyEvent = CreatePermissionedEvent("Global\\CyviVia-Mobility-HandlerServiceReadyEvent-" + _eventSuffix, credentials);
					});
					readyEvent.WaitOne();
					readyEvent.Dispose();
					quitEvent.Dispose();
				}
			}

			/// <summary>
			/// The event starts unsignaled and auto-resets, so one Set releases one wait; with
			/// invalid credentials default security is kept, because the service then runs as the
			/// current account.
			/// </summary>
			private EventWaitHandle CreatePermissionedEvent(String eventName, Credentials credentials)
			{
				// Create a permissions set for this event for the current user and the user our process will run as.
				var retValue = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
				if (credentials.AreValid())
				{
					var ewhSec = new EventWaitHandleSecurity();
					var users = new[] { credentials.CombinedUserName, WindowsIdentity.GetCurrent().Name };
					foreach (var user in users)
					{
						var rule = new EventWaitHandleAccessRule(user, EventWaitHandleRights.FullControl, AccessControlType.Allow);
						ewhSec.SetAccessRule(rule);
					}
					retValue.SetAccessControl(ewhSec);
				}
				return retValue;
			}

			/// <summary>
			/// The finalizer also sets the quit event, so a launcher never disposed still stops its
			/// service when collected.
			/// </summary>
			~MobileHandlerServiceLauncher()
			{
				Dispose(false);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			#endregion

			#region Public properties

			/// <summary>
			/// The service's process id as text, set once in the constructor; MobileDeviceHandler
			/// builds its pipe address from it.
			/// </summary>
			public string EventSuffix
			{
				get
				{
					return _eventSuffix;
				}
			}

			#endregion

			#region Private methods

			private void Dispose(bool disposing)
			{
				// Opening the event by name gives a new handle to the same kernel event, and
				// setting it tells the service to quit; _disposed stops a second Dispose from
				// signaling again.
				if (!_disposed)
				{
					var quitEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\CyviVia-Mobility-HandlerServiceQuitEvent-" + _eventSuffix);
					quitEvent.Set();
					quitEvent.Dispose();
					_disposed = true;
				}
			}

			#endregion

			#region Private data

			private Boolean _disposed;
			private string _eventSuffix;

			#endregion
		}

		/// <summary>
		/// Wraps one MobileDeviceHandlerClient pipe proxy together with the launcher that started
		/// its service; each public method forwards one call and translates faults, and Dispose
		/// closes the channel before the service is told to quit.
		/// </summary>
		internal class MobileDeviceHandler : IDisposable
		{
			#region Construction / Destruction

			public MobileDeviceHandler(Credentials credentials)
			{
				// The launcher must run first, because the pipe address needs its EventSuffix and
				// it returns only once the service is ready.
				_serviceLauncher = new MobileHandlerServiceLauncher(credentials);

				// No transport security, unlimited timeouts and every size quota at Int32.MaxValue
				// (2147483647 for MaxReceivedMessageSize), so large device or user lists are not
				// rejected by default limits.
				var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
				{
					ReceiveTimeout = TimeSpan.MaxValue,
					SendTimeout = TimeSpan.MaxValue,
					MaxReceivedMessageSize = 2147483647,
					ReaderQuotas =
					{
						MaxNameTableCharCount = Int32.MaxValue,
						MaxBytesPerRead = Int32.MaxValue,
						MaxDepth = Int32.MaxValue,
						MaxStringContentLength = Int32.MaxValue
					}
				};

				// The address ends in the same suffix as the event names, so this client reaches
				// only the service its own launcher started.
				_client = new MobileDeviceHandlerClient(binding, new EndpointAddress("net.pipe://Global/CyviVia/Mobility/HandlerService-" + _serviceLauncher.EventSuffix));
				// The object-graph item limit lives on each operation's
				// DataContractSerializerOperationBehavior, not on the binding, so it is raised per
				// operation.
				foreach (var op in _client.ChannelFactory.Endpoint.Contract.Operations)
				{
					var dataContractBehavior = op.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>() as System.ServiceModel.Description.DataContractSerializerOperationBehavior;
					if (dataContractBehavior != null)
					{
						dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
					}
				}


				try
				{
					// Initialize is the first call over the pipe; any failure nulls _client so
					// Dispose will not uninitialize or close a proxy that never came up, and
					// FaultInfo and ExceptionDetail faults are rethrown in the same forms the
					// methods use.
					_client.Initialize();
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					_serviceLauncher.Dispose();
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					_client = null;
					_serviceLauncher.Dispose();
					throw new Exception(ex.Detail.Message);
				}
				catch
				{
					_client = null;
					_serviceLauncher.Dispose();
					throw;
				}
			}

			~MobileDeviceHandler()
			{
				Dispose(false);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Every method follows this pattern: unlimited operation timeout, one forwarded call,
			/// and on a FaultInfo fault _client is dropped before rethrowing as FaultInfoException,
			/// so Dispose then only signals the service; an ExceptionDetail fault keeps _client and
			/// surfaces just the detail message.
			/// </summary>
			public void QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices)
			{
				try
				{
					IncreaseTimeout();
					presentDevices = _client.QueryForDevices(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public Device WipeDevice(WipeDeviceCommandData data)
			{
				try
				{
					IncreaseTimeout();
					return _client.WipeDevice(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public Device CancelWipeDevice(WipeDeviceCommandData data)
			{
				try
				{
					IncreaseTimeout();
					return _client.CancelWipeDevice(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void QueryForUsers(GetUsersCommandData data, out IEnumerable<User> users)
			{
				try
				{
					IncreaseTimeout();
					users = _client.QueryForUsers(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void QueryForGroups(GetGroupsCommandData data, out IEnumerable<ADEntry> groups)
			{
				try
				{
					IncreaseTimeout();
					groups = _client.QueryForGroups(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public Device RemovePartnership(RemovePartnershipCommandData data)
			{
				try
				{
					IncreaseTimeout();
					return _client.RemovePartnership(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public bool GetMailboxActiveSyncPermission(MailboxData data)
			{
				try
				{
					IncreaseTimeout();
					return _client.GetMailboxActiveSyncPermission(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void SetMailboxActiveSyncPermission(ActiveSyncAllowedData data)
			{
				try
				{
					IncreaseTimeout();
					_client.SetMailboxActiveSyncPermission(data.MailboxInfo, data.ActiveSyncAllowed);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public string[] GetMailboxActiveSyncDeviceWhiteList(MailboxData data)
			{
				try
				{
					IncreaseTimeout();
					return _client.GetMailboxActiveSyncDeviceWhiteList(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void SetMailboxActiveSyncDeviceWhiteList(DeviceListData allowedDeviceIDs)
			{
				try
				{
					IncreaseTimeout();
					_client.SetMailboxActiveSyncDeviceWhiteList(allowedDeviceIDs.MailboxInfo, allowedDeviceIDs);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void AddActiveSyncDevicesToWhiteList(AddToWhiteListData data)
			{
				try
				{
					IncreaseTimeout();
					_client.AddActiveSyncDevicesToWhiteList(data);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			public void AllowAllActiveSyncDevices(Credentials creds)
			{
				try
				{
					IncreaseTimeout();
					_client.AllowAllActiveSyncDevices(creds);
				}
				catch (FaultException<FaultInfo> ex)
				{
					_client = null;
					throw new FaultInfoException(ex.Detail);
				}
				catch (FaultException<ExceptionDetail> ex)
				{
					throw new Exception(ex.Detail.Message);
				}
			}

			#endregion

			#region Private methods

			/// <summary>
			/// A faulted channel can only be aborted, since Close on it throws; otherwise the
			/// service is told to Uninitialize and the channel closed before the launcher sets the
			/// quit event, so that last call still reaches a running service.
			/// </summary>
			private void Dispose(bool disposing)
			{
				if (!_disposed)
				{
					if (_client != null)
					{
						if (_client.State == System.ServiceModel.CommunicationState.Faulted)
						{
							_client.Abort();
						}
						else
						{
							_client.Uninitialize();
							_client.Close();
						}
					}

					if (_serviceLauncher != null)
					{
						_serviceLauncher.Dispose();
					}
					_disposed = true;
				}
			}

			/// <summary>
			/// Requires a live _client: after a FaultInfo fault has nulled it, no further call can
			/// be made on this instance.
			/// </summary>
			private void IncreaseTimeout()
			{
				_client.InnerChannel.OperationTimeout = TimeSpan.MaxValue;
			}

			#endregion

			#region Private data

			private MobileHandlerServiceLauncher _serviceLauncher;
			/// <summary>
			/// Null after a failed Initialize or any FaultInfo fault, which Dispose treats as
			/// nothing to close.
			/// </summary>
			private MobileDeviceHandlerClient _client;
			private Boolean _disposed;

			#endregion
		}

		/// <summary>
		/// Mirrors the Win32 STARTUPINFOW layout field for field; the Unicode char set marshals the
		/// strings as wide strings, and cb must hold the structure's size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct STARTUPINFO
		{
			public Int32 cb;
			public string lpReserved;
			public string lpDesktop;
			public string lpTitle;
			public Int32 dwX;
			public Int32 dwY;
			public Int32 dwXSize;
			public Int32 dwYSize;
			public Int32 dwXCountChars;
			public Int32 dwYCountChars;
			public Int32 dwFillAttribute;
			public Int32 dwFlags;
			public Int16 wShowWindow;
			public Int16 cbReserved2;
			public IntPtr lpReserved2;
			public IntPtr hStdInput;
			public IntPtr hStdOutput;
			public IntPtr hStdError;
		}

		/// <summary>
		/// Receives the handles and ids of a new process and its primary thread; both handles
		/// belong to the caller and are released with CloseHandle.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public int dwProcessId;
			public int dwThreadId;
		}

		/// <summary>
		/// Values match the Win32 logon options: LOGON_WITH_PROFILE loads the user's profile,
		/// LOGON_NETCREDENTIALS_ONLY uses the credentials for network access only.
		/// </summary>
		[Flags]
		enum LogonFlags
		{
			LOGON_WITH_PROFILE = 0x00000001,
			LOGON_NETCREDENTIALS_ONLY = 0x00000002
		}

		/// <summary>
		/// Values match the Win32 process creation flags and combine bitwise.
		/// </summary>
		[Flags]
		enum CreationFlags
		{
			NONE = 0x00000000,
			CREATE_SUSPENDED = 0x00000004,
			CREATE_NEW_CONSOLE = 0x00000010,
			CREATE_NEW_PROCESS_GROUP = 0x00000200,
			CREATE_UNICODE_ENVIRONMENT = 0x00000400,
			CREATE_SEPARATE_WOW_VDM = 0x00000800,
			CREATE_DEFAULT_ERROR_MODE = 0x04000000
		}

		/// <summary>
		/// Starts a program under another user's logon; SetLastError lets Marshal.GetLastWin32Error
		/// report why it returned false.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		static extern bool CreateProcessWithLogonW(
			string userName,
			string domain,
			string password,
			LogonFlags logonFlags,
			string applicationName,
			string commandLine,
			CreationFlags creationFlags,
			uint environment,
			string currentDirectory,
			ref STARTUPINFO startupInfo,
			out PROCESS_INFORMATION processInformation);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr hHandle);
	}
}
