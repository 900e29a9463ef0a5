/*
 * Returns the folder of the executing assembly: the local path of its file URI CodeBase, without
 * the file name.
 */
using System;
using System.Reflection;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class AssemblyPath
	{
		[MTAThread]
		public static string Get()
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			string path = System.IO.Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath);

			return path;
		}
	}
}
