/*
 * Keeps one watchdog configuration in two forms: typed values under a per-configuration key in the
 * key-value store, and an ini file under the logon path that clients read. Saving writes the ini
 * first and the store second, and deletes the ini again if the store write fails. Deleting clears
 * the store entries and then the file. A shared SavedSettings list names every stored
 * configuration, and each save or delete keeps it in step. Intervals are kept in the store as a
 * number plus a unit, but written to the ini as plain seconds. A hidden configuration that stops
 * clients is created on demand and left out of the visible list.
 */
namespace ClientConfig
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;
	using CyviVia.ManagementSuite.Database;
	using CyviVia.ManagementSuite.Data;
	using CyviVia.ManagementSuite.KeyValue;

	/// <summary>
	/// Represents a saved Agent Watcher configuration.
	/// </summary>
	public class EAgentWatcher : Exportable
	{
#region members variables
		/// <summary>
		/// Key-value application under which the SavedSettings list of all configuration names is
		/// kept.
		/// </summary>
		static private string keyValueApplicationName = "AgentWatcher";
		/// <summary>
		/// Prefix of each configuration's own key: Config99 is stored under
		/// AgentWatcherSettings_Config99, and the ini file name starts with the same text.
		/// </summary>
		static private string keyValueRootName = "AgentWatcherSettings_";
		/// <summary>
		/// Path is left out of XML serialization; it only seeds Name, and the save methods here
		/// never write it.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] 
		public string Path;
		private string _name;
		private ArrayList _serviceList = new ArrayList();
		private ArrayList _fileList = new ArrayList();
		public int CheckInterval=-1; 			// person scale
		public IntervalTypes CheckIntervalType = IntervalTypes.Minutes;	// seconds, minutes, hours, days
		/// <summary>
		/// Stored as StayResident: 0 or 1 in the store, True or False in the ini.
		/// </summary>
		public bool Resident;
		/// <summary>
		/// Determines if the agent watcher will be forcefully downloaded intermittently
		/// </summary>
		public bool UsePullInterval = true;
		
		/// <summary>
		/// [Number] x [IntervalType] = ForceScriptIntervalSeconds
		/// </summary>
		public int PullInterval = -1;					// person scale
		/// <summary>
		/// Seconds, minutes, hours, days
		/// </summary>
		public IntervalTypes PullIntervalType = IntervalTypes.Hours;
		/// <summary>
		/// Written to both the store and the ini; the hidden turn-off configuration is the one that
		/// sets it to false.
		/// </summary>
		public bool ShouldRun = true;
		/// <summary>
		/// Name of the hidden configuration that CreateTurnOffClientSetting builds and that
		/// ConfigurationNames removes.
		/// </summary>
		static private string turnOffClientHiddenScriptName = "turnoffclient";
#endregion
		/// <summary>
		/// Both constructors run this one, so the -1 field initializers are always replaced: pulls
		/// default to every 8 hours and checks to every 10 minutes, which is 28800 and 600 seconds.
		/// </summary>
		public EAgentWatcher()
		{
			PullInterval = 8;
			PullIntervalType = IntervalTypes.Hours;
			CheckInterval = 10;
			CheckIntervalType = IntervalTypes.Minutes;
			Guid = "fake";
			MustSaveAtCore = true;
		}

		/// <summary>
		/// Name is parsed from the file name, so the path must contain .ini or GetConfigName
		/// throws.
		/// </summary>
		public EAgentWatcher(string path) : this()
		{
			Path = path;
			Name = EAgentWatcher.GetConfigName(path);
		}
		
		/// <summary>
		/// Trims the ini file name down to <p>AgentWatcherSettings_Config99.ini</p> to just <p>Config99</p>
		/// </summary>
		/// <param name="path">the complete path</param>
		/// <returns>just the configuration name</returns>
		public static string GetConfigName(string path)
		{
			// Only the file name is used, so any directory part of the path is dropped first.
			string fileOnlyPathName = System.IO.Path.GetFileName(path);
			// IndexOf finds the first .ini; if there is none it returns -1 and Substring throws
			// ArgumentOutOfRangeException. For C:\x\AgentWatcherSettings_Config99.ini this leaves
			// AgentWatcherSettings_Config99.
			int extensionIndex = fileOnlyPathName.IndexOf(".ini");
			fileOnlyPathName = fileOnlyPathName.Substring(0, extensionIndex);

			// The prefix counts only at position 0; without it the whole base name is returned,
			// e.g. Config99 from Config99.ini.
			if (fileOnlyPathName.IndexOf("AgentWatcherSettings_") == 0)
			{
				fileOnlyPathName = fileOnlyPathName.Substring("AgentWatcherSettings_".Length);
			}
			else
			{
				RollingLog.Log("EAgentWatcher.GetConfigName: filename '{0}' does not contain AgentWatcherSettings_ prefix", new object[]{});
			}
			return fileOnlyPathName;
		}
		
		/// <summary>
		/// Gets/sets the Name.  If this is not set, the Path is used to parse 
		/// the name from the path file name; if that doesn't work, this returns an empty string.
		/// </summary>
		public override string Name 
		{
			get 
			{
				// A name that was set wins. Otherwise the name is parsed from Path once and cached
				// in _name, so later changes to Path are not seen.
				if (!String.IsNullOrEmpty(_name))
				{
					return _name;
				}

				if (String.IsNullOrEmpty(Path))
				{
					return String.Empty;
				}

				_name = EAgentWatcher.GetConfigName(Path);
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Gets/sets the ArrayList of services to check for.
		/// </summary>
		public ArrayList ServiceList
		{
			// Elements must be strings, because both save methods cast each element and any other
			// type makes the save fail.
			get {return _serviceList; }
			set {_serviceList = value; }
		}

		
		/// <summary>
		/// Gets/sets the ArrayList of files to check for.
		/// </summary>
		public ArrayList FileList
		{
			get {return _fileList; }
			set {_fileList = value; }
		}

		/// <summary>
		/// Gets the list all available configurations
		/// </summary>
		public static System.Collections.ArrayList AllConfigurationNames
		{
			get
			{
				// Each call reads the store again and returns a new list, so callers may change it
				// freely. Any failure, including in the lookup, gives an empty list instead of an
				// exception.
				KeyValue kv = new KeyValue();
				try
				{
					using (CyviViaDatabase lan = DB.GetFresh())
					{
						string [] namesArray = kv.GetStringArrayValue(lan.ConnectionString, keyValueApplicationName, "SavedSettings");
						System.Collections.ArrayList alNames = new System.Collections.ArrayList(namesArray);
						return alNames;
					}
				}
				catch
				{
					return new System.Collections.ArrayList();
				}
			}
		}
		/// <summary>
		/// Exposes the check interval in seconds.
		/// </summary>
		public int CheckIntervalSeconds
		{
			get
			{
				// Multiplies by the unit: 10 Minutes gives 600 and 2 Days gives 172800. The result
				// is also kept in checkIntervalSeconds, so a type outside the four cases returns
				// the last value computed, or 0 before any.
				switch (CheckIntervalType)
				{
					case IntervalTypes.Days:	
						checkIntervalSeconds = CheckInterval * (60*60*24); break;
					case IntervalTypes.Hours:	
						checkIntervalSeconds = CheckInterval * (60*60); break;
					case IntervalTypes.Minutes:	
						checkIntervalSeconds = CheckInterval * 60; break;
					case IntervalTypes.Seconds:	
						checkIntervalSeconds = CheckInterval; break;
				}
				return checkIntervalSeconds;
			}
		}
		private int checkIntervalSeconds;

		public int PullIntervalSeconds
		{
			set
			{
				pullIntervalSeconds = value;
			}
			get 
			{
				// With pulls turned off, the ini gets 0 whatever PullInterval holds.
				if (!this.UsePullInterval)
				{
					return 0;
				}
				
				// Recomputed on every get, so 8 Hours gives 28800 and overwrites any value passed
				// to the set; the stored value is returned as-is only when the type matches none
				// of the cases.
				switch (PullIntervalType)
				{
					case IntervalTypes.Days:	
						pullIntervalSeconds = PullInterval * (60*60*24); break;
					case IntervalTypes.Hours:	
						pullIntervalSeconds = PullInterval * (60*60); break;
					case IntervalTypes.Minutes:	
						pullIntervalSeconds = PullInterval * 60 ; break;
					case IntervalTypes.Seconds:	
						pullIntervalSeconds = PullInterval; break;
				}
				return pullIntervalSeconds;
			}
		}
		private int pullIntervalSeconds;

		/// <summary>
		/// Gets the list of configuration names visible to the user (i.e.
		/// configruation names that have the same down-level compatibility as their core)
		/// </summary>
		public static System.Collections.ArrayList ConfigurationNames
		{
			get
			{
				// AllConfigurationNames returns a fresh copy, so removing the hidden name here
				// leaves the stored list unchanged; Remove does nothing if the name is absent.
				System.Collections.ArrayList result = AllConfigurationNames;
				result.Remove(turnOffClientHiddenScriptName);
				return result;
			}
		}
		/// <summary>
		/// Save to the database and an ini file called AgentWatcherSettings_[Name]
		/// </summary>
		/// <param name="failIfCoresDontMatch"></param>
		/// <param name="whatToSave"></param>
		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			// The ini is written first, and if that fails nothing reaches the store. If the store
			// write then fails, the ini is deleted so no file is kept for a configuration the
			// store lacks. Both parameters are unused here.
			if (this.SaveToIniFile())
			{
				if (!this.SaveToDatabase())
				{
					RollingLog.Log("EAgentWatcher.OnSaveToDB: Failed to save {0} to database. Deleting ini file...", 
						new object[]{this.Name});
					this.DeleteIniFile();
				}
			}
		}

		/// <summary>
		/// Delete from database and any ini files
		/// </summary>
		public override void OnDeleteFromDB()
		{
			// The array deletes use the in-memory ServiceList and FileList, so this object should
			// hold the stored lists, as one from Load does.
			try
			{
				KeyValue kv = new KeyValue();
				using (CyviViaDatabase lan = DB.GetFresh())
				{
					// Create/Re-save the list of configurations
					System.Collections.ArrayList alNames = AllConfigurationNames;
					// The shared list is rewritten only when the name is in it.
					if (alNames.Contains(this.Name))
					{
						alNames.Remove(this.Name);
						string [] configurations = (string[])alNames.ToArray(typeof(string));
						kv.SetStringArrayValue(lan.ConnectionString, keyValueApplicationName, "SavedSettings", configurations);
					}

					// Delete all saved configuration items
					string workAreaKeyExtension = keyValueRootName + this.Name;
					string [] serviceArray = (string[])this.ServiceList.ToArray(typeof(string));
					string [] fileArray = (string[])this.FileList.ToArray(typeof(string));
					// The scalar values are removed only if both array deletes report success.
					if (kv.DeleteStringArrayValues(lan.ConnectionString, workAreaKeyExtension, "Services", serviceArray))
					{
						// If all the bits were deleted from the "Services" key
						if (kv.DeleteStringArrayValues(lan.ConnectionString, workAreaKeyExtension, "Files", fileArray))
						{
							// If all the bits were deleted from the "Files" key
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "Services");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "Files");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "Name");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "StayResident");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "CheckInterval");
							// IntervalType and PullIntervalSeconds are the keys Load falls back to
							// for older entries, so they are cleared as well.
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "IntervalType");	// OBSOLETE
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "CheckIntervalType");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "UsePullInterval");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "PullInterval");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "PullIntervalType");
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "PullIntervalSeconds");	// OBSOLETE
							kv.DeleteValue(lan.ConnectionString, workAreaKeyExtension, "ShouldRun");
						}
					}
				}

				// Delete the actual file
				this.DeleteIniFile();
			}
			catch (Exception e)
			{
				// Any failure is logged and swallowed, so callers get no signal. The ini is
				// deleted even when the store deletes return false, but not after an exception.
				RollingLog.Log("EAgentWatcher.OnDeleteFromDB: " + e.ToString(), new object[]{});
			}
		}
		/// <summary>
		/// Determines if the named configuration exists in the database
		/// </summary>
		/// <param name="configName"></param>
		/// <returns></returns>
		public static bool Exists(string configName)
		{
			try
			{
				KeyValue kv = new KeyValue();
				// We use name as an example of at least one value that would exist
				string exists = kv.GetStringValue(DB.db.ConnectionString, keyValueRootName + configName, "Name");
				// A missing or empty Name counts as absent, and any exception also gives false.
				return !string.IsNullOrEmpty(exists);
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Determines if an inifile exists for the named configuration.
		/// </summary>
		/// <param name="configName"></param>
		/// <returns></returns>
		private static bool ExistsIni(string configName)
		{
			bool result = false;
			try
			{
				// GetIniFilePath also creates the agentwatcher folder, so this check can leave an
				// empty folder behind; errors give false.
				if (File.Exists(EAgentWatcher.GetIniFilePath(configName)))
				{
					result = true;
				}
			}
			catch
			{}
			return result;
		}
		/// <summary>
		/// Retrieve the named configuration from the database
		/// </summary>
		/// <param name="configName"></param>
		/// <returns></returns>
		public static EAgentWatcher Load(string configName)
		{
			// Name is set first only to build the key; it is then replaced by the stored Name. ID
			// is always 1.
			EAgentWatcher agentWatcher = new EAgentWatcher();
			agentWatcher.Name = configName;
			agentWatcher.ID = 1;

			try
			{
				KeyValue kv = new KeyValue();
				string workAreaKeyExtension = keyValueRootName + agentWatcher.Name;
				using (CyviViaDatabase lan = DB.GetFresh())
				{
					agentWatcher.ServiceList = new System.Collections.ArrayList(kv.GetStringArrayValue(lan.ConnectionString, workAreaKeyExtension, "Services"));
					agentWatcher.FileList = new System.Collections.ArrayList(kv.GetStringArrayValue(lan.ConnectionString, workAreaKeyExtension, "Files"));
					agentWatcher.Name = kv.GetStringValue(lan.ConnectionString, workAreaKeyExtension, "Name");
					// Stored ints become bools: 0 is false and any other value is true.
					agentWatcher.Resident = System.Convert.ToBoolean(kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "StayResident"));
					agentWatcher.CheckInterval = kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "CheckInterval");
					// If any of the four newer keys cannot be read, the older IntervalType and
					// PullIntervalSeconds keys are tried instead. A failure there, or anywhere
					// else, returns null rather than a partial object.
					try
					{
						agentWatcher.CheckIntervalType = (IntervalTypes)kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "CheckIntervalType");
						agentWatcher.UsePullInterval = System.Convert.ToBoolean(kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "UsePullInterval"));
						agentWatcher.PullInterval = kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "PullInterval");
						agentWatcher.PullIntervalType = (IntervalTypes)kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "PullIntervalType");
					}
					catch	// must be an old package
					{
						agentWatcher.CheckIntervalType = (IntervalTypes)kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "IntervalType");
						agentWatcher.PullIntervalSeconds = kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "PullIntervalSeconds");
					}
					agentWatcher.ShouldRun = System.Convert.ToBoolean(kv.GetIntValue(lan.ConnectionString, workAreaKeyExtension, "ShouldRun"));
				}
			}
			catch
			{
				return null;
			}
			return agentWatcher;
		}
		/// <summary>
		/// Delete the named configuration from the database and ini files
		/// </summary>
		/// <param name="configName"></param>
		public static void Delete(string configName)
		{
			// Loading first gives DeleteFromDB the stored lists it needs, and a configuration that
			// cannot be loaded is left alone.
			EAgentWatcher aw = EAgentWatcher.Load(configName);
			if (aw != null)
			{
				aw.DeleteFromDB();
			}
		}
		/// <summary>
		/// Delete the named config file. DNE does nothing
		/// </summary>
		public bool DeleteIniFile()
		{
			try
			{
				// File.Delete does not throw for a missing file, so a missing ini still returns
				// true. False means an error was logged, such as a locked file or denied access.
				File.Delete(GetIniFilePath(this.Name));
			}
			catch (Exception e)
			{
				RollingLog.Log("EAgentWatcher.DeleteIniFile: " + e.ToString(), new object[]{});
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Gets the absolute .ini path for the named configuration
		/// </summary>
		/// <param name="configName"></param>
		/// <returns></returns>
		public static string GetIniFilePath(string configName)
		{
			// Config99 gives the logon path plus \agentwatcher\AgentWatcherSettings_Config99.ini,
			// which GetConfigName turns back into Config99.
			string logonPath = DB.LDLogonPath;
			string watcherLogonPath = logonPath + "\\agentwatcher";
			
			try
			{
				// The folder is created on every call so the ini can be written; a failure is only
				// logged, and the path is still returned.
				Directory.CreateDirectory(watcherLogonPath);
			}
			catch(Exception e)
			{				
				RollingLog.Log("EAgentWatcher.GetIniFilePath: " + e.ToString(), new object[]{});
			}
			
			return watcherLogonPath + @"\AgentWatcherSettings_" + configName + ".ini";
		}
		/// <summary>
		/// Save to the Ini filesystem as <p>Logon/AgentWatcher/AgentWatcherSettings_ConfigName</p>
		/// </summary>
		/// <returns></returns>
		private bool SaveToIniFile()
		{
			int count;
			try 
			{
				// Passing false overwrites any earlier file, and the text is written in the
				// system's default code page.
				using (StreamWriter sw = new StreamWriter(GetIniFilePath(this.Name), false, System.Text.Encoding.Default))
				{
					sw.WriteLine("[Services]");
					// Entries are numbered from 1 in each section, e.g. two services give
					// Service1= and Service2=. Each element is cast to string, so any other type
					// throws and the method returns false.
					count = 1;
					foreach(string srv in this.ServiceList)
					{
						sw.WriteLine(string.Format("Service{0}={1}", count++, srv.ToString()));
					}
					
					sw.WriteLine("[Files]");
					count = 1;
					foreach(string file in this.FileList)
					{
						sw.WriteLine(string.Format("File{0}={1}", count++, file.ToString()));
					}
					
					sw.WriteLine("[Configuration]");
					sw.WriteLine("Name=" + this.Name.ToString());
					sw.WriteLine("StayResident=" + this.Resident.ToString());
					// Intervals go out as seconds from the computed properties, unlike the store,
					// which keeps number and unit. Bools are written as True or False.
					sw.WriteLine("CheckIntervalSeconds=" + this.CheckIntervalSeconds.ToString());
					sw.WriteLine("PullIntervalSeconds=" + this.PullIntervalSeconds.ToString());
					sw.WriteLine("ShouldRun=" + this.ShouldRun.ToString());
					sw.WriteLine("");	
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("EAgentWatcher.SaveToIniFile: " + e.ToString(), new object[]{});
				return false;
			}
			return true;
		}

		private bool SaveToDatabase()
		{
			try
			{
				KeyValue kv = new KeyValue();
				using (CyviViaDatabase lan = DB.GetFresh())
				{
					// Create/Re-save the list of configurations. The list is read here rather than
					// through AllConfigurationNames, so a failed read fails the save instead of
					// replacing the list with this name alone.
					System.Collections.ArrayList alNames = new System.Collections.ArrayList(kv.GetStringArrayValue(lan.ConnectionString, keyValueApplicationName, "SavedSettings"));
					// The name is added to the shared list only once, so saving an existing
					// configuration again just overwrites its values.
					if (!alNames.Contains(this.Name))
					{
						alNames.Add(this.Name);
						string [] configurations = (string[])alNames.ToArray(typeof(string));
						kv.SetStringArrayValue(lan.ConnectionString, keyValueApplicationName, "SavedSettings", configurations);
					}

					string workAreaKeyExtension = keyValueRootName + this.Name;
					// Save the list of services to check
					string [] serviceArray = (string[])this.ServiceList.ToArray(typeof(string));
					kv.SetStringArrayValue(lan.ConnectionString, workAreaKeyExtension, "Services", serviceArray);
					// Save the list of files to check
					string [] fileArray = (string[])this.FileList.ToArray(typeof(string));
					kv.SetStringArrayValue(lan.ConnectionString, workAreaKeyExtension, "Files", fileArray);
					kv.SetStringValue(lan.ConnectionString, workAreaKeyExtension, "Name", this.Name.ToString());
					// Bools and enum units are stored as ints under the same keys that Load reads
					// back.
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "StayResident", System.Convert.ToInt32(this.Resident));
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "CheckInterval", this.CheckInterval);
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "CheckIntervalType", System.Convert.ToInt32(this.CheckIntervalType));
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "UsePullInterval", System.Convert.ToInt32(this.UsePullInterval));
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "PullInterval", this.PullInterval);
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "PullIntervalType", System.Convert.ToInt32(this.PullIntervalType));
					kv.SetIntValue(lan.ConnectionString, workAreaKeyExtension, "ShouldRun", System.Convert.ToInt32(this.ShouldRun));
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("EAgentWatcher.SaveToDatabase() exception: " + e.ToString(), new object[]{});
				return false;
			}
			return true;
		}
		/// <summary>
		/// Gets the relative .ini path for the named configuration
		/// </summary>
		/// <param name="configName"></param>
		/// <returns></returns>
		public static string GetRelativeIniFilePath(string configName)
		{
			// Names the same file as GetIniFilePath, but relative to the logon path and without
			// creating the folder.
			return @"agentwatcher\AgentWatcherSettings_" + configName + ".ini";
		}

		/// <summary>
		/// Makes sure the hidden configuration with CheckInterval 0 and ShouldRun false exists. It
		/// does a full save when the store lacks it, and writes only the ini when the store has it
		/// but the file is gone. Either way the name is returned.
		/// </summary>
		public static string CreateTurnOffClientSetting()
		{
			if (!EAgentWatcher.Exists(turnOffClientHiddenScriptName))
			{
				EAgentWatcher watcher = new EAgentWatcher();
				watcher.Name = turnOffClientHiddenScriptName;
				watcher.CheckInterval = 0;
				watcher.ShouldRun = false;
				watcher.SaveToDB();
			}
			else if (!ExistsIni(turnOffClientHiddenScriptName))
			{
				EAgentWatcher watcher = new EAgentWatcher();
				watcher.Name = turnOffClientHiddenScriptName;
				watcher.CheckInterval = 0;
				watcher.ShouldRun = false;
				watcher.SaveToIniFile();
			}
			return turnOffClientHiddenScriptName;
		}
	}
}
