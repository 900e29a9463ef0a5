/*
 * Carries one ready task between native and managed code, as returned by FindFirstReadyTaskEx. The
 * command line is a BSTR and the flags are ints.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// JOBDATA structure.
	/// </summary>
	[ComVisible(true)]
	[Guid("51639866-BE84-4b21-B1B7-0A246F33B22B")]
	public struct JOBDATA
	{
		// This is the unique Task Id
		public int taskid;

		// This is the number of times we've tried to run the task
		public int timesTried;

		// Formerly WakeProcessID in the old database; now only padding,
		// but it must still be passed around.
		public int wakeMachines;

		// This is the unique OS specific command line
		// that you would use to execute a jobData request
		[MarshalAs(UnmanagedType.BStr)]
		public string exeUnc;

		// This says whether the end of the structure has
		// more data.
		public int bHasQueryTargets;
		/// <summary>
		/// Like bHasQueryTargets, these are ints used as true/false flags rather than bool fields.
		/// </summary>
		public int bHasLdapTargets;
		public int bGlobalTask;
	}
}
