/*
 * A custom script: one Script row, whose FileName is the script's .ini file in the core's
 * scripts folder without the extension.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.Data
{
	public class EScript : Exportable
	{
		[EColumn] public string FileName;

		public override string TableName
		{
			get { return "Script"; }
		}

		[XmlIgnore]
		public string iniFilePath
		{
			get { return Path.Combine(GetScriptDirectory(DB.db.CoreName), FileName + ".ini"); }
		}

		/// <summary>
		/// The text of the script file; empty when the file is missing.
		/// </summary>
		[XmlIgnore]
		public string iniFileContent
		{
			get { return File.Exists(iniFilePath) ? File.ReadAllText(iniFilePath) : ""; }
		}

		/// <summary>
		/// The scripts folder of a core: the local install's Scripts, where the custom script wizard
		/// writes and 007 upgrades the scripts, when the core is this machine (or not named), else
		/// the core's ldmain share.
		/// </summary>
		public static string GetScriptDirectory(string coreName)
		{
			if (String.IsNullOrEmpty(coreName) || String.Compare(coreName, Environment.MachineName, true) == 0
				|| String.Compare(coreName, "localhost", true) == 0)
				return Path.Combine(DB.LDMainPath, "Scripts");
			return String.Format(@"\\{0}\ldmain\scripts", coreName);
		}
	}
}
