/*
 * Returns the folder of the executing assembly by turning its file URI CodeBase into a backslash
 * path and cutting off the last segment.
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
			string path = asm.CodeBase;
			path = path.Substring(8, path.Length-8);
			path = path.Replace("/","\\");
				
			int i = path.LastIndexOf("\\");
			path = path.Substring(0,i);

			return path;
		}
	}
}
