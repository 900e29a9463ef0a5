/*
 * Upgrades stored task groups and custom script files. Go runs the database step, which the
 * data-layer object built from the connection string carries out. The static script path lists the
 * *.ini files in the setup directory's Scripts folder. For each file it rewrites the REMEXEC lines
 * so that hard-coded client-directory paths use the %DALSALOR_CLIENT_DIR% variable, with <qt/>
 * tags marking quotes, and it keeps the original file beside the new one with a .original suffix.
 * A static progress callback, shared by all callers, is told about each file before that file is
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

using CyviVia.ManagementSuite.SoftwareDistribution;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class UpgradeTasks
    {
        CyviVia.ManagementSuite.SoftwareDistribution.Data.UpgradeTasks _upgradeTasks;
        /// <summary>
        /// Static, so one callback serves every instance and the static script methods; while it is
        /// null, progress is not reported.
        /// </summary>
        static IUpgradeTasksProgress _progress;

        public UpgradeTasks(string connectionString)
        {
            _upgradeTasks = new CyviVia.ManagementSuite.SoftwareDistribution.Data.UpgradeTasks(connectionString);
        }
        public static IUpgradeTasksProgress ProgressCallback
        {
            set
            {
                _progress = value;
            }
        }
        static void ReportProgress(string filename, int fileIndex, int totalFiles)
        {
            if (_progress != null)
            {
                _progress.ProcessingFile(filename, fileIndex, totalFiles);
            }

        }
        public void Go()
        {
            UpgradeTaskGroupsInDb();
        }
        protected void UpgradeTaskGroupsInDb()
        {
            RollingLog.Log("Upgrading task groups");
            _upgradeTasks.UpgradeTaskGroups();
        }

        /// <summary>
        /// Hands unowned tasks to the admin user the data layer returns. An ID of zero or less is
        /// logged and nothing is changed.
        /// </summary>
        protected void UpgradeTasksInDb()
        {
            int adminUserId = _upgradeTasks.GetAdminUser();
            if (adminUserId <= 0)
            {
                RollingLog.Log("Failed to find an admin user to give tasks to - this should be impossible");
                return;
            }
            _upgradeTasks.UpdateUnownedTasksWithUser(adminUserId);
        }

        public static void UpgradeCustomScripts()
        {
            string scriptDir = GetCustomScriptsDir();
            UpgradeCustomScriptsFromDir(scriptDir);
        }

        protected static string GetCustomScriptsDir()
        {
            return Path.Combine(DB.SetupPath, "Scripts");
        }


        /// <summary>
        /// Each file is reported with a zero-based index before it is upgraded. A failure on one
        /// file is logged and the loop moves on to the next file.
        /// </summary>
        protected static void UpgradeCustomScriptsFromDir(string scriptsDir)
        {
            string[] files = Directory.GetFiles(scriptsDir, "*.ini");
            if (files == null)
            {
                RollingLog.Log("No *.ini files to upgrade @ {0}", scriptsDir);
                return;
            }
            int i = 0;
            foreach (string filename in files)
            {
                ReportProgress(filename, i, files.Length);

                try
                {
                    RollingLog.Log("Upgrading {0}", filename);
                    UpgradeScriptFile(filename);
                }
                catch (Exception e)
                {
                    RollingLog.Log(e.ToString());

                }
                i++;

            }

        }
        /// <summary>
        /// Splits a line on spaces outside double quotes and keeps the quotes inside the tokens. A
        /// comma outside quotes ends the current token and begins the next one, so the comma stays
        /// at the head of the following token: a,b "c d" e gives a, ,b, "c d" and e. Runs of spaces
        /// produce no empty tokens. A closing quote also ends a token, so x"y z"w gives x"y z" and
        /// w.
        /// </summary>
        protected static string[] GetTokens(string cmdLine)
        {
            bool isQuoted = false;
            System.Collections.ArrayList tokens = new System.Collections.ArrayList();
            StringBuilder s = new StringBuilder();
            foreach (char c in cmdLine.ToCharArray())
            {
                if (c == '"')
                {
                    s.Append(c);
                    if (isQuoted)
                    {
                        isQuoted = false;
                        tokens.Add(s.ToString());
                        s.Remove(0, s.Length);
                    }
                    else
                    {
                        isQuoted = true;
                    }
                }
                else if (!isQuoted && c == ',' && s.Length > 0) // token delimited by ',' (no quotes)
                {
                    tokens.Add(s.ToString());
                    s.Remove(0, s.Length);
                    s.Append(c);
                }
                else if (isQuoted || c != ' ')
                {
                    s.Append(c);
                }
                else if (!isQuoted && c == ' ' && s.Length > 0)
                {
                    tokens.Add(s.ToString());
                    s.Remove(0, s.Length);

                }
            }
            // Flushes a token still open at the end of the line, including an unterminated quoted
            // one.
            if (s.Length > 0)
                tokens.Add(s.ToString());
            return (string[])tokens.ToArray(Type.GetType("System.String"));
        }

        /// <summary>
        /// Turns the &lt;qt/&gt; placeholders written by FixHardcodedLdclientDir into real double
        /// quotes.
        /// </summary>
        public static string ReplaceQtTags(string commandLine)
        {
            return commandLine.Replace("<qt/>", "\"");
        }
        /// <summary>
        /// Rewrites each token so that C:\ldclient paths, and any \ldclient\ subpath, become the
        /// client-directory variable wrapped in &lt;qt/&gt; tags, matching case-insensitively, then
        /// rejoins the tokens with single spaces. Once a token holding the quoted bootfile.exe path
        /// has been seen, later tokens lose their outer tags. For example,
        /// REMEXEC0=C:\ldclient\bootfile.exe C:\ldclient\x.img becomes
        /// REMEXEC0=&lt;qt/&gt;%DALSALOR_CLIENT_DIR%\bootfile.exe&lt;qt/&gt;
        /// %DALSALOR_CLIENT_DIR%\x.img.
        /// </summary>
        public static string FixHardcodedLdclientDir(string hardcodedString)
        {
            StringBuilder newCommandLine = new StringBuilder();
            bool firstSubstitution = true;
            foreach (string token in GetTokens(hardcodedString))
            {
                string newArg;
                newArg = token;
                newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"C:\\ldclient\\(.+)$", @"<qt/>%DALSALOR_CLIENT_DIR%\$1<qt/>", RegexOptions.IgnoreCase);
                newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"C:\\ldclient", "<qt/>%DALSALOR_CLIENT_DIR%<qt/>", RegexOptions.IgnoreCase);
                newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"\\ldclient\\(.+)$", @"<qt/>%DALSALOR_CLIENT_DIR%\$1<qt/>", RegexOptions.IgnoreCase);
                // A token that already uses the variable without tags, such as
                // %DALSALOR_CLIENT_DIR%\a.exe, is wrapped as well, but only before bootfile.exe
                // has been seen. The inner if is the body of this one.
                if (System.Text.RegularExpressions.Regex.IsMatch(newArg, @"%DALSALOR_CLIENT_DIR%", RegexOptions.IgnoreCase) &&
                    !System.Text.RegularExpressions.Regex.IsMatch(newArg, @"<qt/>$", RegexOptions.IgnoreCase) &&
                    !System.Text.RegularExpressions.Regex.IsMatch(newArg, @"<qt/>%DALSALOR_CLIENT_DIR%", RegexOptions.IgnoreCase))
                    if (firstSubstitution)
                    {
                        newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"%DALSALOR_CLIENT_DIR%\\(.+)$", @"<qt/>%DALSALOR_CLIENT_DIR%\$1<qt/>", RegexOptions.IgnoreCase);
                    }
                // We shouldn't really open <qt/> close them if the executable is LDClient, i.e. BootFile.exe - the executable can't be put in quotes
                if (!firstSubstitution)
                {
                    newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"^<qt/>", "");
                    newArg = System.Text.RegularExpressions.Regex.Replace(newArg, @"<qt/>$", "");
                }
                // Checked after the stripping step, so the bootfile.exe token itself keeps its
                // tags and only the tokens after it lose theirs.
                if (System.Text.RegularExpressions.Regex.IsMatch(newArg, @"<qt/>%DALSALOR_CLIENT_DIR%\\bootfile.exe<qt/>", RegexOptions.IgnoreCase))
                {
                    firstSubstitution = false;
                }
                newCommandLine.AppendFormat("{0} ", newArg);
            }
            return newCommandLine.ToString().TrimEnd(new char[] { ' ' });
        }
        // Get the new filename for the input path
        static protected string GetUpgradedFileName(string origPath)
        {
            return origPath + ".original";
        }
        /// <summary>
        /// The converted text is built before the rename, so a read failure leaves the file
        /// untouched. File.Move throws if the .original file already exists, which also leaves the
        /// script unchanged and passes the error to the caller.
        /// </summary>
        static public void UpgradeScriptFile(string scriptPath)
        {
            // Generate the converted string
            string newContent = UpgradeScriptFileToString(scriptPath);
            // Rename the script file
            File.Move(scriptPath, GetUpgradedFileName(scriptPath));
            // Write new content
            using (StreamWriter writer = File.CreateText(scriptPath))
            {
                writer.Write(newContent);
            }

        }
        /// <summary>
        /// Matches lines that begin with REMEXEC and a digit, or that have a parenthesised prefix
        /// directly before REMEXEC, ignoring case.
        /// </summary>
        static protected bool IsRemExecLine(string line)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(line, @"^REMEXEC[\d]", RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(line, @"^\(.+\)REMEXEC[\d]", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Only REMEXEC lines are rewritten and every other line is copied as is. Each line is
        /// written back with a CRLF ending, whatever ending the file used before.
        /// </summary>
        static protected string UpgradeScriptFileToString(string scriptPath)
        {
            using (StreamReader reader = File.OpenText(scriptPath))
            {
                string line = null;
                StringBuilder newContent = new StringBuilder();
                while ((line = reader.ReadLine()) != null)
                {
                    if (IsRemExecLine(line))
                    {
                        newContent.AppendFormat("{0}\r\n", FixHardcodedLdclientDir(line));
                    }
                    else
                    {
                        newContent.AppendFormat("{0}\r\n", line);
                    }
                }
                return newContent.ToString();
            }

        }
    }
}
