/*
 * Builds an agent installer from the core's agent template (cba8inst.in_ in the logon folder): Load
 * copies the template to the MSI being made, and each call adds rows to its tables (Registry,
 * Property, CustomAction with its InstallExecuteSequence entry, Shortcut, IniFile, ServiceControl,
 * RemoveRegistry, File, Component, Media). The rows are written when a cabinet is added or the object
 * is disposed, each table exported, extended and imported again with Debian's msitools (msiinfo,
 * msibuild); a cabinet is made with gcab and stored in the package as a stream. Entries go into the
 * template's component AgentSettings of feature Agent in folder LDCLIENT; an entry for one Windows
 * family gets a component under that condition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SimpleMsi
{
	public class SimpleMsi : IDisposable
	{
		private const string BaseComponent = "AgentSettings";
		private const string BaseFeature = "Agent";
		private const string InstallDir = "LDCLIENT";
		private const string Uninstalling = "REMOVE~=\"ALL\"";

		/// <summary>Headers of the tables the template may lack.</summary>
		private static readonly Dictionary<string, string> NewTables = new Dictionary<string, string>
		{
			{ "IniFile", "IniFile\tFileName\tDirProperty\tSection\tKey\tValue\tAction\tComponent_\r\ns72\tl255\tS72\tl96\tl128\tl255\ti2\ts72\r\nIniFile\tIniFile" },
			{ "RemoveRegistry", "RemoveRegistry\tRoot\tKey\tName\tComponent_\r\ns72\ti2\tl255\tL255\ts72\r\nRemoveRegistry\tRemoveRegistry" },
		};

		/// <summary>Standard actions the rows of a table need in the install sequence.</summary>
		private static readonly Dictionary<string, string[]> TableActions = new Dictionary<string, string[]>
		{
			{ "IniFile", new[] { "RemoveIniValues", "3100", "WriteIniValues", "5100" } },
			{ "Shortcut", new[] { "RemoveShortcuts", "3200", "CreateShortcuts", "4500" } },
			{ "ServiceControl", new[] { "StopServices", "1900" } },
			{ "RemoveRegistry", new[] { "RemoveRegistryValues", "2600" } },
			{ "File", new[] { "RemoveFiles", "3500", "InstallFiles", "4000" } },
		};

		private string _path;
		private readonly Dictionary<string, List<string[]>> _rows = new Dictionary<string, List<string[]>>();
		private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
		private readonly Dictionary<string, string> _streams = new Dictionary<string, string>();
		private readonly HashSet<string> _directories = new HashSet<string>();
		private readonly HashSet<string> _components = new HashSet<string>();
		private int _counter;
		private int _immediateSequence = 6600;
		private int _deferredSequence = 6400;
		private int _fileSequence;
		private int _diskId = 1;

		/// <summary>The core's agent template.</summary>
		public static string TemplatePath
		{
			get { return Path.Combine(DB.LDLogonPath, "cba8inst.in_"); }
		}

		public static string MakeNewGuid()
		{
			return Guid.NewGuid().ToString("B").ToUpperInvariant();
		}

		/// <summary>
		/// Opens the installer at path, made from the template when it does not exist yet; false when
		/// neither can be read.
		/// </summary>
		public bool Load(string path)
		{
			try
			{
				path = path.Replace('\\', Path.DirectorySeparatorChar);
				if (!File.Exists(path))
				{
					if (!File.Exists(TemplatePath))
					{
						RollingLog.Log("SimpleMsi: no agent template at {0}", TemplatePath);
						return false;
					}
					File.Copy(TemplatePath, path, true);
				}
				_path = path;
				foreach (string[] row in ReadRows("Directory"))
					_directories.Add(row[0]);
				foreach (string[] row in ReadRows("Component"))
					_components.Add(row[0]);
				foreach (string[] row in ReadRows("File"))
					_fileSequence = Math.Max(_fileSequence, Convert.ToInt32(row[7]));
				foreach (string[] row in ReadRows("Media"))
					_diskId = Math.Max(_diskId, Convert.ToInt32(row[0]));
				return ReadRows("Property").Count > 0;
			}
			catch (Exception ex)
			{
				RollingLog.Log("SimpleMsi.Load {0}: {1}", path, ex.Message);
				return false;
			}
		}

		public string ProductName
		{
			get { return GetProperty("ProductName"); }
			set { _properties["ProductName"] = value; }
		}

		public string ProductCode
		{
			get { return GetProperty("ProductCode"); }
			set { _properties["ProductCode"] = value; }
		}

		/// <summary>Sets REBOOT=ReallySuppress.</summary>
		public bool SuppressReboot
		{
			get { return GetProperty("REBOOT") == "ReallySuppress"; }
			set { _properties["REBOOT"] = value ? "ReallySuppress" : ""; }
		}

		/// <summary>
		/// Sets a property of the installer (program is the program its value starts, which the value
		/// already names).
		/// </summary>
		public bool AddProperty(string name, string value, string program)
		{
			_properties[name] = value;
			return true;
		}

		public bool AddRegistryValue(string key, string name, string value)
		{
			return AddRegistryValue(key, name, value, OSType.All);
		}

		public bool AddRegistryValue(string key, string name, int value)
		{
			return AddRegistryValue(key, name, value, OSType.All);
		}

		public bool AddRegistryValue(string key, string name, int value, Enum osType)
		{
			return AddRegistryRow(key, name, "#" + value, osType);
		}

		public bool AddRegistryValue(string key, string name, string value, Enum osType)
		{
			value = value ?? "";
			return AddRegistryRow(key, name, value.StartsWith("#") ? "#" + value : value, osType);
		}

		/// <summary>A REG_EXPAND_SZ value.</summary>
		public bool AddExpandableRegistryValue(string key, string name, string value, Enum osType)
		{
			return AddRegistryRow(key, name, "#%" + value, osType);
		}

		public bool DeleteRegistryValue(string key, string name)
		{
			AddRow("RemoveRegistry", NextKey("RemReg"), "2", key, name, BaseComponent);
			return true;
		}

		private bool AddRegistryRow(string key, string name, string value, Enum osType)
		{
			AddRow("Registry", NextKey("Reg"), "2", key, name, value, ComponentFor(osType));
			return true;
		}

		public bool RunApplication(string program, string arguments, RunType runType, bool wait)
		{
			return RunApplication(program, arguments, OSType.All, runType, wait, false);
		}

		public bool RunApplication(string program, string arguments, Enum osType, RunType runType, bool wait)
		{
			return RunApplication(program, arguments, osType, runType, wait, false);
		}

		/// <summary>
		/// Runs a program during the install (a custom action with its command line and the folder
		/// LDCLIENT to run in): at install, at first install only (New) or at uninstall (Remove), in
		/// the system account (Elevated) or as the user, waiting for it or not. inInstallFolder puts a
		/// bare program name in the install folder.
		/// </summary>
		public bool RunApplication(string program, string arguments, Enum osType, RunType runType, bool wait, bool inInstallFolder)
		{
			if (inInstallFolder && program.IndexOf('\\') < 0 && !program.StartsWith("["))
				program = "[" + InstallDir + "]\\" + program;
			string commandLine = "\"" + program + "\"" + (String.IsNullOrEmpty(arguments) ? "" : " " + arguments);
			int type = 34;
			if (!wait)
				type |= 192;
			bool deferred = (runType & (RunType.Elevated | RunType.RunSystemAccountAtUser)) != 0;
			if (deferred)
				type |= 1024;
			if ((runType & RunType.Elevated) != 0)
				type |= 2048;
			string action = NextKey("Run");
			AddRow("CustomAction", action, type.ToString(), InstallDir, commandLine, "");

			string when;
			if ((runType & RunType.Both) == RunType.Both)
				when = "";
			else if ((runType & RunType.Remove) != 0)
				when = Uninstalling;
			else if ((runType & RunType.New) != 0)
				when = "NOT Installed";
			else
				when = "NOT " + Uninstalling;
			int sequence = deferred ? ++_deferredSequence : ++_immediateSequence;
			AddRow("InstallExecuteSequence", action, Join(when, Condition(osType)), sequence.ToString());
			return true;
		}

		/// <summary>Registers a service for the program, and removes it at uninstall.</summary>
		public bool InstallService(string displayName, string serviceName, string program, bool autoStart, Enum osType)
		{
			string create = String.Format("create \"{0}\" binPath= \"{1}\" DisplayName= \"{2}\" start= {3}", serviceName, program, displayName, autoStart ? "auto" : "demand");
			return RunApplication("sc.exe", create, osType, RunType.Initialize | RunType.Elevated, true)
				&& RunApplication("sc.exe", String.Format("delete \"{0}\"", serviceName), osType, RunType.Remove | RunType.Elevated, true);
		}

		/// <summary>Stops the service before install and uninstall, and waits for it.</summary>
		public bool StopService(string serviceName)
		{
			AddRow("ServiceControl", NextKey("Stop"), serviceName, (0x2 | 0x20).ToString(), "", "1", BaseComponent);
			return true;
		}

		/// <summary>Creates the local group at install and adds the account, when one is given, to it.</summary>
		public bool InstallLocalGroup(string group, string account)
		{
			bool ok = RunApplication("net.exe", String.Format("localgroup \"{0}\" /add", group), OSType.WinNT, RunType.Initialize | RunType.Elevated, true);
			if (!String.IsNullOrEmpty(account))
				ok &= RunApplication("net.exe", String.Format("localgroup \"{0}\" \"{1}\" /add", group, account), OSType.WinNT, RunType.Initialize | RunType.Elevated, true);
			return ok;
		}

		/// <summary>Deletes the local group at uninstall.</summary>
		public bool RemoveLocalGroup(string group)
		{
			return RunApplication("net.exe", String.Format("localgroup \"{0}\" /delete", group), OSType.WinNT, RunType.Remove | RunType.Elevated, false);
		}

		/// <summary>A shortcut in a folder such as [DesktopFolder] or [ProgramMenuFolder][PROGRAM_GROUP].</summary>
		public bool InstallShortcut(string folder, string name, string target, string arguments)
		{
			return InstallShortcut(folder, name, target, arguments, "");
		}

		/// <summary>icon is shown by the target's own icon here (the package holds no icon files).</summary>
		public bool InstallShortcut(string folder, string name, string target, string arguments, string icon)
		{
			string directory = "TARGETDIR";
			foreach (string part in folder.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries))
			{
				AddDirectory(part, directory);
				directory = part;
			}
			AddRow("Shortcut", NextKey("Shortcut"), directory, name, BaseComponent, target, arguments, "", "", "", "", "", "", "", "", "", "");
			return true;
		}

		public bool AddIniFileEntry(string fileName, string directoryProperty, string section, string key, string value)
		{
			AddRow("IniFile", NextKey("Ini"), fileName, directoryProperty, section, key, value, "0", BaseComponent);
			return true;
		}

		/// <summary>A folder whose location the installer sets to path (a formatted text).</summary>
		public bool AddDirectoryProperty(string name, string path)
		{
			AddDirectory(name, "TARGETDIR");
			AddRow("CustomAction", "Set" + name, "35", name, path, "");
			AddRow("InstallExecuteSequence", "Set" + name, "", "1001");
			return true;
		}

		/// <summary>
		/// Adds the cabinet's files to the install folder: File rows in a new component, a Media row
		/// and the cabinet as a stream of the package. Writes every pending row.
		/// </summary>
		public bool AddCab(CabFile cab)
		{
			string component = NextKey("AgentFiles");
			CabFile named = new CabFile();
			string keyFile = null;
			foreach (KeyValuePair<string, string> file in cab.Files)
			{
				string source = file.Key.Replace('\\', Path.DirectorySeparatorChar);
				if (!File.Exists(source))
				{
					RollingLog.Log("SimpleMsi.AddCab: {0} missing", source);
					return false;
				}
				string key = NextKey("File");
				keyFile = keyFile ?? key;
				named.AddFile(source, key);
				AddRow("File", key, component, FileName(file.Value, _counter), new FileInfo(source).Length.ToString(), "", "", "0", (++_fileSequence).ToString());
			}
			AddRow("Component", component, MakeNewGuid(), InstallDir, "0", "", keyFile);
			AddRow("FeatureComponents", BaseFeature, component);
			string cabName = "agent" + (++_diskId) + ".cab";
			string cabPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cab");
			if (!named.Create(cabPath))
				return false;
			AddRow("Media", _diskId.ToString(), _fileSequence.ToString(), "", "#" + cabName, "", "");
			_streams[cabName] = cabPath;
			bool ok = Commit();
			File.Delete(cabPath);
			return ok;
		}

		/// <summary>Writes the pending rows, properties and streams into the package.</summary>
		public bool Commit()
		{
			if (_path == null)
				return false;
			string dir = Path.Combine(Path.GetTempPath(), "msi" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				foreach (string table in new List<string>(_rows.Keys))
				{
					if (TableActions.ContainsKey(table))
					{
						string[] actions = TableActions[table];
						for (int i = 0; i < actions.Length; i += 2)
							AddSequenceAction(actions[i], actions[i + 1]);
					}
				}
				if (_properties.Count > 0)
					_rows["Property"] = _rows.ContainsKey("Property") ? _rows["Property"] : new List<string[]>();
				StringBuilder args = new StringBuilder("\"" + _path + "\"");
				foreach (KeyValuePair<string, List<string[]>> table in _rows)
				{
					List<string> lines = Export(table.Key);
					if (table.Key == "Property")
						MergeProperties(lines);
					foreach (string[] row in table.Value)
						lines.Add(String.Join("\t", Array.ConvertAll(row, Escape)));
					string idt = Path.Combine(dir, table.Key + ".idt");
					File.WriteAllText(idt, String.Join("\r\n", lines.ToArray()) + "\r\n", new UTF8Encoding(false));
					args.Append(" -i \"" + idt + "\"");
				}
				foreach (KeyValuePair<string, string> stream in _streams)
					args.Append(" -a \"" + stream.Key + "\" \"" + stream.Value + "\"");
				bool ok = _rows.Count == 0 && _streams.Count == 0 || RunTool("msibuild", args.ToString()) == 0;
				_rows.Clear();
				_properties.Clear();
				_streams.Clear();
				return ok;
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		public void Dispose()
		{
			try
			{
				Commit();
			}
			catch (Exception ex)
			{
				RollingLog.Log("SimpleMsi: writing {0} failed: {1}", _path, ex.Message);
			}
			_path = null;
		}

		private void MergeProperties(List<string> lines)
		{
			for (int i = 3; i < lines.Count; i++)
			{
				string name = lines[i].Split('\t')[0];
				if (_properties.ContainsKey(name))
					lines.RemoveAt(i--);
			}
			foreach (KeyValuePair<string, string> property in _properties)
			{
				if (property.Value.Length > 0)
					lines.Add(property.Key + "\t" + Escape(property.Value));
			}
		}

		private void AddSequenceAction(string action, string sequence)
		{
			foreach (string[] row in ReadRows("InstallExecuteSequence"))
				if (row[0] == action)
					return;
			List<string[]> pending;
			if (_rows.TryGetValue("InstallExecuteSequence", out pending) && pending.Exists(r => r[0] == action))
				return;
			AddRow("InstallExecuteSequence", action, "", sequence);
		}

		private void AddDirectory(string name, string parent)
		{
			if (_directories.Add(name))
				AddRow("Directory", name, parent, ".");
		}

		/// <summary>AgentSettings, or a component of the same folder under the family's condition.</summary>
		private string ComponentFor(Enum osType)
		{
			string condition = Condition(osType);
			if (condition.Length == 0)
				return BaseComponent;
			string component = BaseComponent + "_" + ToMsiOSType(osType);
			if (_components.Add(component))
			{
				AddRow("Component", component, MakeNewGuid(), InstallDir, "4", condition, "");
				AddRow("FeatureComponents", BaseFeature, component);
			}
			return component;
		}

		/// <summary>
		/// The installer's OS family of an OS type: its own, or the agent configuration's by name (a
		/// server configuration installs on NT).
		/// </summary>
		private static OSType ToMsiOSType(Enum osType)
		{
			if (osType is OSType)
				return (OSType)osType;
			string name = osType.ToString();
			OSType value;
			if (Enum.TryParse(name, out value))
				return value;
			return name == "WinServer" || name == "genericServerClientOS" || name == "DALSALOR_SERVER_CONSOLE" ? OSType.WinNT : OSType.All;
		}

		private static string Condition(Enum osType)
		{
			switch (ToMsiOSType(osType))
			{
				case OSType.WinNT: return "VersionNT";
				case OSType.Win9x: return "Version9X";
				default: return "";
			}
		}

		private static string Join(string a, string b)
		{
			if (a.Length == 0) return b;
			if (b.Length == 0) return a;
			return "(" + a + ") AND (" + b + ")";
		}

		/// <summary>An MSI file name: an 8.3 name and the long name.</summary>
		private static string FileName(string name, int number)
		{
			string stem = Path.GetFileNameWithoutExtension(name);
			string ext = Path.GetExtension(name);
			if (stem.Length <= 8 && ext.Length <= 4 && name.IndexOf(' ') < 0)
				return name;
			string shortStem = stem.Replace(" ", "").ToUpperInvariant();
			shortStem = shortStem.Substring(0, Math.Min(shortStem.Length, 5)) + "~" + (number % 100);
			return shortStem + ext.Substring(0, Math.Min(ext.Length, 4)).ToUpperInvariant() + "|" + name;
		}

		private string NextKey(string prefix)
		{
			return prefix + (++_counter);
		}

		private void AddRow(string table, params string[] values)
		{
			List<string[]> rows;
			if (!_rows.TryGetValue(table, out rows))
				_rows[table] = rows = new List<string[]>();
			rows.Add(values);
		}

		private string GetProperty(string name)
		{
			string value;
			if (_properties.TryGetValue(name, out value))
				return value;
			foreach (string[] row in ReadRows("Property"))
				if (row[0] == name)
					return row[1];
			return null;
		}

		/// <summary>The rows of a table of the package (none when it has no such table).</summary>
		private List<string[]> ReadRows(string table)
		{
			List<string[]> rows = new List<string[]>();
			List<string> lines = Export(table);
			for (int i = 3; i < lines.Count; i++)
				rows.Add(Array.ConvertAll(lines[i].Split('\t'), Unescape));
			return rows;
		}

		/// <summary>The table as IDT lines (its header alone for a table the package lacks).</summary>
		private List<string> Export(string table)
		{
			string output;
			List<string> lines = new List<string>();
			if (_path != null && RunTool("msiinfo", "export \"" + _path + "\" " + table, out output) == 0)
			{
				foreach (string line in output.Split('\n'))
					if (line.TrimEnd('\r').Length > 0)
						lines.Add(line.TrimEnd('\r'));
			}
			if (lines.Count < 3)
			{
				lines.Clear();
				if (NewTables.ContainsKey(table))
					lines.AddRange(NewTables[table].Split(new[] { "\r\n" }, StringSplitOptions.None));
			}
			return lines;
		}

		private static string Escape(string value)
		{
			return (value ?? "").Replace("\t", "\x10").Replace("\r", "\x11").Replace("\n", "\x19");
		}

		private static string Unescape(string value)
		{
			return value.Replace("\x10", "\t").Replace("\x11", "\r").Replace("\x19", "\n");
		}

		internal static int RunTool(string tool, string arguments)
		{
			string output;
			return RunTool(tool, arguments, out output);
		}

		internal static int RunTool(string tool, string arguments, out string output)
		{
			ProcessStartInfo info = new ProcessStartInfo(tool, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					RollingLog.Log("SimpleMsi: {0} {1} ended with {2}: {3}", tool, arguments, process.ExitCode, error.Result);
				return process.ExitCode;
			}
		}
	}
}
