using System;

namespace CyviVia.ManagementSuite.PatchBiz.Antivirus
{
	/// <summary>
	/// Type of pattern file
	/// </summary>
	public enum PatternFileType
	{
		/// <summary>
		/// Up to date
		/// </summary>
		UpToDate,
		/// <summary>
		/// Out of date
		/// </summary>
		OutOfDate,
		/// <summary>
		/// Unknown 
		/// </summary>
		Unknown
	}
}
