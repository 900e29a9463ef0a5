/*
 * createclientconfiguration.exe /rebuild /name="<configuration>": rebuilds the files of the named agent
 * configuration (the agent's INI and MSI, or a Linux, Mac or Unix configuration's files) from its stored
 * settings, as saving it in the console does, through 010's EClientConfig. Exit code 0 when rebuilt, else 1.
 */
using System;
using ClientConfig;

namespace CreateClientConfiguration
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			bool rebuild = false;
			string name = null;
			foreach (string arg in args)
			{
				if (string.Equals(arg, "/rebuild", StringComparison.OrdinalIgnoreCase))
					rebuild = true;
				else if (arg.StartsWith("/name=", StringComparison.OrdinalIgnoreCase))
					name = arg.Substring(6).Trim('"');
			}
			if (!rebuild || string.IsNullOrEmpty(name))
			{
				Console.Error.WriteLine("usage: createclientconfiguration /rebuild /name=<configuration>");
				return 1;
			}
			return EClientConfig.RebuildConfigsForNtStaCfgChange(name, false) ? 0 : 1;
		}
	}
}
