using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace SDMAKINILib
{
    /// <summary>Software distribution script wizard; the task id stays as the caller gave it.</summary>
    public class SDWizardCOMClass
    {
        public bool CreateWin32CustomScript(ref string scriptName, ref int taskId, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("Windows distribution script", ref scriptName);
        }

        public bool CreateMacintoshPackage(ref string scriptName, ref int taskId, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("Macintosh distribution package", ref scriptName);
        }

        public bool CreateFileDeployment(ref string scriptName, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("File deployment script", ref scriptName);
        }

        /// <summary>
        /// Asks for the script's name and its commands, one a line, and writes the script
        /// (name.ini, one REMEXEC line a command) into the core's Scripts folder.
        /// </summary>
        public bool CreateCustomScript(ref string scriptName)
        {
            string commands = "";
            if (!ConsoleWizards.WizardDialog.Run("Custom script", ref scriptName, ref commands) || scriptName.Trim().Length == 0)
                return false;
            scriptName = scriptName.Trim();
            StringBuilder script = new StringBuilder("; Custom script written by the custom script wizard\r\n[MACHINES_WIN]\r\n");
            int line = 0;
            foreach (string command in commands.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                script.AppendFormat("REMEXEC{0}={1}\r\n", line++, command.Trim());
            string folder = Path.Combine(SetupPath, "Scripts");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, scriptName + ".ini"), script.ToString());
            return true;
        }

        /// <summary>The core's install folder (LdmainPath of its Setup key), else the program's folder.</summary>
        private static string SetupPath
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
                {
                    string path = key == null ? null : key.GetValue("LdmainPath") as string;
                    return string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path;
                }
            }
        }
    }
}
