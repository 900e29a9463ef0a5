/*
 * Answers the folders the suite works in. SetupPath is the install folder named by LdmainPath
 * under HKLM\SOFTWARE\CyviVia\ManagementSuite\Setup, or the program's own folder when that value
 * is absent. GetLogPath is the folder whose log subfolder holds the logs: the CYVIVIA_LOG_PATH
 * environment variable when set, else SetupPath.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.Diagnostics
{
	public static class Utility
	{
		private static string _setupPath;

		public static string SetupPath
		{
			get
			{
				if (_setupPath == null)
				{
					string path = null;
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
					{
						if (key != null)
							path = key.GetValue("LdmainPath") as string;
					}
					_setupPath = string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
				}
				return _setupPath;
			}
		}

		public static string GetLogPath()
		{
			string path = Environment.GetEnvironmentVariable("CYVIVIA_LOG_PATH");
			return string.IsNullOrEmpty(path) ? SetupPath : path;
		}

		public static string GetAssemblyPath(Assembly assembly)
		{
			return Path.GetDirectoryName(assembly.Location);
		}
	}
}
