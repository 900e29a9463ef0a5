/*
 * Starts the handler service under the account of the Exchange 2007 credentials, with the
 * CreateProcessWithLogonW declaration and structures of Exchange2007Handler.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

using Mobile.Public;

namespace Mobile.Handler
{
	public partial class Exchange2007Handler
	{
		internal static class Win32
		{
			/// <summary>
			/// CreateProcessWithLogonW asks no privilege of its caller (unlike CreateProcessAsUser),
			/// so there is none to enable.
			/// </summary>
			public static void AddPrivileges()
			{
			}

			/// <summary>
			/// Logs the account on with its profile and starts the command line in the program's
			/// folder; processStarted gets the new process id before the handles are closed. A refused
			/// logon or start throws Win32Exception with the error code.
			/// </summary>
			public static void CreateProcessForUser(Credentials credentials, string commandLine, Action<int> processStarted)
			{
				var startupInfo = new STARTUPINFO();
				startupInfo.cb = Marshal.SizeOf(startupInfo);
				PROCESS_INFORMATION processInformation;
				string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				if (!CreateProcessWithLogonW(credentials.UserName, credentials.Domain, credentials.Password, LogonFlags.LOGON_WITH_PROFILE,
					null, commandLine, CreationFlags.NONE, 0, folder, ref startupInfo, out processInformation))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				try
				{
					processStarted(processInformation.dwProcessId);
				}
				finally
				{
					CloseHandle(processInformation.hThread);
					CloseHandle(processInformation.hProcess);
				}
			}
		}
	}
}
