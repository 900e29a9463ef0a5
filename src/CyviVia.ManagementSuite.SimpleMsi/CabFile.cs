using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CyviVia.ManagementSuite.SimpleMsi
{
	/// <summary>
	/// The files of a cabinet, written by Create with gcab under the names given (each file keeps its
	/// own name unless another is given).
	/// </summary>
	public class CabFile
	{
		private readonly List<KeyValuePair<string, string>> _files = new List<KeyValuePair<string, string>>();

		public void AddFile(string path)
		{
			AddFile(path, Path.GetFileName(path.Replace('\\', '/')));
		}

		public void AddFile(string path, string nameInCab)
		{
			_files.Add(new KeyValuePair<string, string>(path, nameInCab));
		}

		/// <summary>The source paths and their names in the cabinet, in the order added.</summary>
		public IList<KeyValuePair<string, string>> Files
		{
			get { return _files; }
		}

		/// <summary>Writes the cabinet (MSZIP compressed); false when a file is missing or gcab fails.</summary>
		public bool Create(string cabPath)
		{
			string dir = Path.Combine(Path.GetTempPath(), "cab" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				string args = "-c -z -n \"" + cabPath + "\"";
				foreach (KeyValuePair<string, string> file in _files)
				{
					string source = file.Key.Replace('\\', Path.DirectorySeparatorChar);
					if (!File.Exists(source))
						return false;
					string copy = Path.Combine(dir, file.Value);
					File.Copy(source, copy, true);
					args += " \"" + copy + "\"";
				}
				return SimpleMsi.RunTool("gcab", args) == 0 && File.Exists(cabPath);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
