/*
 * Loads name/value settings from an XML file named ServiceSettings.config once per process and
 * serves them by name. The static constructor picks the first existing file from four candidate
 * folders and reads every setting under the root settings element into a static Hashtable.
 * GetSetting then looks values up without touching the file again, so edits to the file take
 * effect only in a new process.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using System;

namespace PelmeVio
{
    internal class CommonSettings
    {
        /// <summary>
        /// Last-resort folder, checked only when the file is in neither assembly folder nor the
        /// current directory.
        /// </summary>
        private const string settingsfiledir = @"C:\Program Files\Fabrikam Labs\Athena\CyviVia\QueueServices";
        private const string baseFileName = "ServiceSettings.config";

        private static Hashtable settingsHash = new Hashtable();
        /// <summary>
        /// Stays the bare file name when no candidate exists, and SettingsFileName then reports
        /// that bare name.
        /// </summary>
        private static string settingsFile = baseFileName;

        public static string SettingsFileName
        {
            get
            {
                return settingsFile;
            }
        }

        /// <summary>
        /// Candidates are tried in this order: the executing assembly's folder, the entry
        /// assembly's folder, the current directory, then the fixed folder. Each path is built
        /// inside its own try, so a candidate that fails stays empty and is skipped by the Length
        /// checks below.
        /// </summary>
        static CommonSettings()
        {
            string settinglocation = "";
            string settinglocationdir = "";
            string settingFileName2 = "";
            string settinglocation3 = "";
            string settinglocationdir3 = "";
            string settingFileName4 = "";
            string settinglocation5 = "";
            string settingFileName6 = "";
            string settingFileName7 = "";
            string callingAssemblyPath = Assembly.GetCallingAssembly().GetName().CodeBase.Replace(Assembly.GetCallingAssembly().GetName().Name + ".exe", "");

            try
            {
                settinglocation = Assembly.GetExecutingAssembly().Location;
                settinglocationdir = settinglocation.Substring(0, settinglocation.LastIndexOf(@"\"));
                settingFileName2 = settinglocationdir + @"\ServiceSettings.config";
            }
            catch
            {
                //ignore
            }

            try
            {
                // GetEntryAssembly can return null when called from unmanaged code, which throws
                // here and leaves this candidate empty.
                settinglocation3 = Assembly.GetEntryAssembly().Location;
                settinglocationdir3 = settinglocation3.Substring(0, settinglocation3.LastIndexOf(@"\"));
                settingFileName4 = settinglocationdir3 + @"\ServiceSettings.config";
            }
            catch
            {
                //ignore
            }

            try
            {
                settinglocation5 = Directory.GetCurrentDirectory();
                settingFileName6 = settinglocation5 + @"\ServiceSettings.config";
            }
            catch
            {
                //ignore
            }

            try
            {
                settingFileName7 = settingsfiledir + @"\ServiceSettings.config";
            }
            catch
            {
                //ignore
            }

            if (settingFileName2.Length > 0 && File.Exists(settingFileName2))
                settingsFile = settingFileName2;
            else if (settingFileName4.Length > 0 && File.Exists(settingFileName4))
                settingsFile = settingFileName4;
            else if (settingFileName6.Length > 0 && File.Exists(settingFileName6))
                settingsFile = settingFileName6;
            else if (settingFileName7.Length > 0 && File.Exists(settingFileName7))
                settingsFile = settingFileName7;

            // An exception from doc.Load, such as for malformed XML, is not caught here, so it
            // surfaces as a TypeInitializationException at the first use of CommonSettings.
            if (File.Exists(settingsFile))
            {

                XmlDocument doc = new XmlDocument();
                doc.Load(settingsFile);
                XmlElement settingsNode = doc["settings"];
                if (settingsNode != null)
                {
                    foreach (XmlNode node in settingsNode.ChildNodes)
                    {
                        if (node.Name == "setting")
                        {
                            try
                            {
                                string key = "";
                                string val = "";
                                // A setting without a name attribute throws here and is skipped.
                                // When several value children exist the last one wins, and a
                                // setting with none gets an empty string.
                                key = node.Attributes["name"].Value;
                                foreach (XmlElement childNode in node.ChildNodes)
                                {
                                    if (childNode.Name == "value")
                                    {
                                        val = childNode.InnerText;
                                    }
                                }

                                // Hashtable.Add throws on a duplicate name, so the first
                                // occurrence is kept and later ones are dropped; names are matched
                                // case-sensitively.
                                settingsHash.Add(key, val);
                            }
                            catch
                            {
                                //ignore
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored value, or an empty string when the name is missing or null, so
        /// callers never receive null.
        /// </summary>
        public static string GetSetting(string setting)
        {
            string result = "";
            string settingValue = "";

            try
            {
                settingValue = (string)settingsHash[setting];
                if (settingValue != null)
                {
                    result = settingValue;
                }
            }
            catch
            { }

            return result;
        }
    }
}
