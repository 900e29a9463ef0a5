/*
 * Wraps one EAgentWatcher configuration, with each property passing straight through to it. Static
 * helpers list, load, name copies of, delete and save named configurations. New instances get a
 * unique generated name by counting up from 1 until the name isn't among AllConfigurationNames.
 * Save writes to the database, then checks the result by loading the configuration again and
 * waiting up to about ten seconds for its ini file to appear.
 */
using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Threading;
using System.Reflection;
using System.Collections;
using CyviVia.ManagementSuite.Database;

namespace ClientConfig
{
    public class AgentWatcherSettings
    {
        #region private members
        // Defined in EAgentWatcher
        private EAgentWatcher _eAgentWatcher = new EAgentWatcher();
        /// <summary>
        /// One static resource manager serves all instances. It reads the name roots from the
        /// PanelManager.Resource1 resources embedded in this assembly.
        /// </summary>
        private static ResourceManager extraResources = new ResourceManager("PanelManager.Resource1", Assembly.GetExecutingAssembly());
        #endregion

        #region public members
        // Defined in EAgentWatcher
        public ArrayList ServiceList 
        { 
            get { return _eAgentWatcher.ServiceList; }
            set { _eAgentWatcher.ServiceList = value; }
        }

        public ArrayList FileList
        {
            get { return _eAgentWatcher.FileList; }
            set { _eAgentWatcher.FileList = value; }
        }

        public bool Resident
        {
            get { return _eAgentWatcher.Resident; }
            set { _eAgentWatcher.Resident = value; }
        }

        public bool ShouldRun
        {
            get { return _eAgentWatcher.ShouldRun; }
            set { _eAgentWatcher.ShouldRun = value; }
        }

        public int CheckIntervalSeconds
        {
            get { return _eAgentWatcher.CheckIntervalSeconds; }
        }

        public int PullIntervalSeconds
        {
            get { return _eAgentWatcher.PullIntervalSeconds; }
        }

        public int CheckInterval
        {
            get { return _eAgentWatcher.CheckInterval; }
            set { _eAgentWatcher.CheckInterval = value; }
        }

        public bool UsePullInterval
        {
            get { return _eAgentWatcher.UsePullInterval; }
            set { _eAgentWatcher.UsePullInterval = value; }
        }


        public int PullInterval 
        {
            get { return _eAgentWatcher.PullInterval; }
            set { _eAgentWatcher.PullInterval = value; }
        }

        public IntervalTypes CheckIntervalType
        {
            get { return _eAgentWatcher.CheckIntervalType; }
            set { _eAgentWatcher.CheckIntervalType = value; }
        }

        public IntervalTypes PullIntervalType
        {
            get { return _eAgentWatcher.PullIntervalType; }
            set { _eAgentWatcher.PullIntervalType = value; }
        }

        public string Name
        {
            get { return _eAgentWatcher.Name; }
            set { _eAgentWatcher.Name = value; }
        }
        #endregion

        #region constructor
        public AgentWatcherSettings()
        {
            // Runs on the field's freshly created EAgentWatcher and gives it a name that no
            // existing configuration uses.
            Name = NewName;
        }

        public AgentWatcherSettings(EAgentWatcher eAgentWatcher)
        {
            // Replaces the default-created instance with the given one and leaves its name
            // unchanged.
            _eAgentWatcher = eAgentWatcher;
        }
        #endregion

        #region public methods
        /// <summary>
        /// The resource string is used as a format, with the counter as argument 0 and originalName
        /// as argument 1. The counter starts at 1 and rises until the result isn't among
        /// AllConfigurationNames, so the first free number is used. Nothing is saved here.
        /// </summary>
        public static string GetCopyName(string originalName)
        {
            ArrayList names = EAgentWatcher.AllConfigurationNames;

            string newName = string.Empty;

            string copyNameRoot = extraResources.GetString("CopyAgentWatcherNameRoot");

            int index = 1;

            do
            {
                newName = string.Format(copyNameRoot, index++, originalName);
            }
            while (names.Contains(newName));

            return newName;
        }

        public static ArrayList ConfigurationNames
        {
            get { return EAgentWatcher.ConfigurationNames; }
        }

        public static void Delete(string configName)
        {
            EAgentWatcher.Delete(configName);
        }

        public static AgentWatcherSettings Load(string configName)
        {
            return new AgentWatcherSettings(EAgentWatcher.Load(configName));
        }

        /// <summary>
        /// A database exception is logged and returns false. Success also requires Exists, so the
        /// call can block the calling thread for about ten seconds while it waits for the ini file.
        /// </summary>
        public static bool Save(AgentWatcherSettings settings)
        {
            try
            {
                settings._eAgentWatcher.SaveToDB();
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }

            return Exists(settings._eAgentWatcher.Name);
        }
        #endregion

        #region private methods
        private string NewName
        {
            get
            {
                ArrayList names = EAgentWatcher.AllConfigurationNames;

                string newName = string.Empty;

                string newNameRoot = extraResources.GetString("NewAgentWatcherNameRoot");

                int index = 1;

                do
                {
                    // For example, with root R where "R 1" and "R 2" are already taken, the loop
                    // yields "R 3".
                    newName = string.Format("{0} {1}", newNameRoot, index++);
                }
                while (names.Contains(newName));

                return newName;
            }
        }

        private static bool Exists(string configName)
        {
            // Casting to object makes != a plain reference check, bypassing any operator that
            // EAgentWatcher defines. A configuration counts as existing only if it loads and its
            // ini file shows up.
            return ((object)EAgentWatcher.Load(configName) != null) && FileExists(configName);
        }

        private static bool FileExists(string configName)
        {
            bool found = false;
            // Checks up to ten times, one second apart. A miss sleeps even on the last try, so a
            // file that never appears costs about ten seconds before the method returns false.
            for (int i = 0; i < 10; ++i)
            {
                if (!File.Exists(GetIniFilePath(configName)))
                    Thread.Sleep(1000);
                else
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public bool DeleteIniFile()
        {
            return _eAgentWatcher.DeleteIniFile();
        }
        
        public static string GetRelativeIniFilePath(string configName)
        {
            return EAgentWatcher.GetRelativeIniFilePath(configName);
        }

        public static string GetIniFilePath(string configName)
        {
            return EAgentWatcher.GetIniFilePath(configName);
        }

        public static string CreateTurnOffClientSetting()
        {
            return EAgentWatcher.CreateTurnOffClientSetting();
        }
        #endregion
    }
}
