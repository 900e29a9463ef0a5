/*
 * The configuration files of a Linux, Solaris or HP-UX agent. ConfigSettings holds the values by
 * key; ConfigWriter.Write writes, into ScriptsDirectory, <OutputBaseFilename>.ini (the OS's
 * template INI found there, its [AgentConfig] section replaced by every setting) and
 * <OutputBaseFilename>.sh (the install script's variables, one per setting, upper case, then the
 * call of the OS's installer).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CyviVia.AgentConfig
{
	public class ConfigSettings : Dictionary<string, string>
	{
		public ConfigSettings()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public static class KeyNameConstants
		{
			public const string CoreHostname = "CoreHostname";
			public const string CoreFQDN = "CoreFQDN";
			public const string OutputBaseFilename = "OutputBaseFilename";
			public const string ScriptsDirectory = "ScriptsDirectory";
			public const string CertFileList = "CertFileList";
			public const string IniTemplateFilename = "IniTemplateFilename";
			public const string InventoryScanFrequency = "InventoryScanFrequency";
			public const string InventoryScanStartTime = "InventoryScanStartTime";
			public const string Install64BitAgent = "Install64BitAgent";
			public const string InstallBaseClientAgentry = "InstallBaseClientAgentry";
			public const string InstallBaseScannerAgentry = "InstallBaseScannerAgentry";
			public const string InstallMonitoringAgentry = "InstallMonitoringAgentry";
			public const string InstallSoftwareManagementAgentry = "InstallSoftwareManagementAgentry";
			public const string InstallVulnerabilityReporterAgentry = "InstallVulnerabilityReporterAgentry";
		}

		public static class ValueConstants
		{
			public const string True = "true";
			public const string False = "false";
			public const string Yes = "yes";
			public const string No = "no";
		}

		public string Get(string key)
		{
			string value;
			return TryGetValue(key, out value) && value != null ? value : "";
		}
	}

	public abstract class ConfigWriter
	{
		private const string Section = "AgentConfig";

		public ConfigSettings Settings { get; set; }

		/// <summary>The installer the script calls (from the core's ldlogon share).</summary>
		protected abstract string Installer { get; }

		public void Write()
		{
			if (Settings == null)
				throw new InvalidOperationException("No settings to write.");
			string dir = Settings.Get(ConfigSettings.KeyNameConstants.ScriptsDirectory);
			string name = Settings.Get(ConfigSettings.KeyNameConstants.OutputBaseFilename);
			if (dir.Length == 0 || name.Length == 0)
				throw new ArgumentException("ScriptsDirectory and OutputBaseFilename are needed.");

			StringBuilder ini = new StringBuilder();
			string template = FindFile(dir, Settings.Get(ConfigSettings.KeyNameConstants.IniTemplateFilename));
			bool skip = false;
			if (template != null)
			{
				foreach (string line in File.ReadAllLines(template))
				{
					string trimmed = line.Trim();
					if (trimmed.StartsWith("["))
						skip = string.Equals(trimmed, "[" + Section + "]", StringComparison.OrdinalIgnoreCase);
					if (!skip)
						ini.AppendLine(line);
				}
			}
			ini.AppendLine("[" + Section + "]");
			foreach (KeyValuePair<string, string> setting in Settings.OrderBy(s => s.Key, StringComparer.OrdinalIgnoreCase))
				ini.AppendLine(setting.Key + "=" + setting.Value);
			File.WriteAllText(Path.Combine(dir, name + ".ini"), ini.ToString());

			StringBuilder sh = new StringBuilder("#!/bin/sh\n");
			foreach (KeyValuePair<string, string> setting in Settings.OrderBy(s => s.Key, StringComparer.OrdinalIgnoreCase))
				sh.AppendFormat("{0}='{1}'\n", setting.Key.ToUpperInvariant(), (setting.Value ?? "").Replace("'", "'\\''"));
			sh.AppendFormat("export {0}\n", string.Join(" ", Settings.Keys.Select(k => k.ToUpperInvariant()).OrderBy(k => k)));
			sh.AppendFormat("exec sh ./{0} \"{1}.ini\" \"$@\"\n", Installer, name);
			File.WriteAllText(Path.Combine(dir, name + ".sh"), sh.ToString());
		}

		/// <summary>The file of that name in dir, whatever its case; null when none.</summary>
		private static string FindFile(string dir, string fileName)
		{
			if (fileName.Length == 0 || !Directory.Exists(dir))
				return null;
			return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), fileName, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class LinuxConfigWriter : ConfigWriter
	{
		protected override string Installer { get { return "linuxpull.sh"; } }
	}

	public class SolarisConfigWriter : ConfigWriter
	{
		protected override string Installer { get { return "solarispull.sh"; } }
	}

	public class HpuxConfigWriter : ConfigWriter
	{
		protected override string Installer { get { return "hpuxpull.sh"; } }
	}
}
