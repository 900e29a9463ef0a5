/*
 * Lists the custom data form files in the ldlogon share of the core server and wraps one of them
 * as a binary file to be saved. GetAllCustomDataForms maps the FormName= value of each .FRM file's
 * [FORM] section to that file's name. The named constructor uses this map through GetFilename to
 * find its file and set SourcePath. OnSaveToDB points DestinationPath under the local setup path
 * before the base save runs.
 */
using System;
using System.IO;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using System.Collections;

namespace ClientConfig
{
    /// <summary>
    /// 
    /// <remarks>It is important to note that when you create or open a new
    /// custom data form, you will need to reload the custom data forms from the
    /// console "refresh all" so that the form will appear in the list of custom
    /// data forms.</remarks>
    /// </summary>
    public class ECustomDataForm : EBinaryFile
    {
        private const string FORMNAMETAG = "FormName=";
        public string Formname;

        /// <summary>
        /// Getter for available custom data forms.
        /// </summary>
        /// <returns>A hash of the form [formname, filename] where formname is the description that shows up in the combination box.</returns>
        public Hashtable GetAllCustomDataForms()
        {
            Hashtable ht = new Hashtable();
            ht.Clear();
            // The share path is built from the core name of a fresh database object. GetFiles
            // throws DirectoryNotFoundException if that path does not exist.
            DirectoryInfo di = new DirectoryInfo( String.Format(@"\\{0}\ldlogon", ((CyviVia.ManagementSuite.Database.Database)DB.GetFresh()).CoreName) );
            FileInfo[] rgFi = di.GetFiles("*.FRM");                                             // files are case insensitive
                                                                                                // read through each file and get
                                                                                                // the formname= entry 
            foreach (FileInfo fi in rgFi)
            {
                if (fi.Exists)
                {
                    using (StreamReader sr = new StreamReader(fi.FullName))
                    {
                        string s = string.Empty;
                        string section = string.Empty;

                        while ((s = sr.ReadLine()) != null)
                        {
                           // A line that starts with [ and ends with ] opens a new section.
                           // Headers with leading spaces are not recognised, because the untrimmed
                           // line is tested.
                           if (s.StartsWith("[") && s.EndsWith("]"))
                                section = s;
                            // Only the first line in the [FORM] section that begins exactly with
                            // FormName= counts. The section match ignores case and surrounding
                            // spaces, but the tag match does not. A file with no such line adds
                            // nothing.
                            if (section.ToUpper().Trim() == "[FORM]" &&
                                s.StartsWith(FORMNAMETAG))                                      // we only need to parse one line
                            {
                                // The text after the tag is trimmed, so FormName=  Desk Info
                                // gives the key Desk Info, mapped to the bare file name.
                                string formname = s.Substring(FORMNAMETAG.Length).Trim();
                                // Hashtable.Add throws ArgumentException if two files give the
                                // same form name.
                                ht.Add(formname, fi.Name);
                                break;
                            }
                        }
                    }
                }
            }
            return ht;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ECustomDataForm() {}

        /// <summary>
        /// Constructor for forms that are already in the ldlogon directory
        /// </summary>
        /// <param name="formname">The form name in the Form= setting.</param>
        public ECustomDataForm(string formname) : base()
        {
            Formname = formname;
            // If formname is unknown, MyFilename is empty and fullpath names the ldlogon directory
            // itself. File.Exists returns false for a directory, so only the log line is written
            // and SourcePath stays unset.
            MyFilename = GetFilename(formname);
            string fullpath = String.Format(@"\\{0}\ldlogon\{1}", ((CyviVia.ManagementSuite.Database.Database)DB.GetFresh()).CoreName, MyFilename);
            if (File.Exists(fullpath))
            {
                SourcePath = fullpath;
            }
            else
            {
                RollingLog.Log("ECustomDataForm: in constructor: {0} does not exist", fullpath);
            }
        }

        /// <summary>
        /// When persisting a new data form back to the ldlogon directory.
        /// </summary>
        /// <param name="failIfCoresDontMatch"></param>
        /// <param name="whatToSave"></param>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            // The destination uses the local setup path, not the core's share. It is assigned
            // before the base call, so the base save runs with it in place.
            string databaseDirectory = Path.Combine(DB.SetupPath, "ldlogon");
            DestinationPath = string.Format(@"{0}\{1}", databaseDirectory, MyFilename);
            RollingLog.Log("ECustomDataForm: Setting DestinationPath to " + this.DestinationPath);
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
        }

        /// <summary>
        /// Search the directory of form filenames for the specified form name.
        /// Returns the current active filename associated with the form name.
        /// </summary>
        /// <param name="formname">The name of the form.</param>
        /// <returns>The associated filename.</returns>
        private string GetFilename(string formname)
        {
            // Each call rescans the whole share. The Hashtable uses its default comparer, so
            // formname must match the FormName= text exactly, including case.
            if (string.IsNullOrEmpty(formname)) { return string.Empty; }
            Hashtable ht = GetAllCustomDataForms();
            if (!ht.ContainsKey(formname)) { return string.Empty; }
            return ht[formname].ToString();
        }
    } 
}
