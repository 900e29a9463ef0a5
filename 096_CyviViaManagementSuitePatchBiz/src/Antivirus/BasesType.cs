/*
 * Names the platform that antivirus bases target, numbered implicitly from Win at 0 to Linux at 4.
 */
using System;

namespace CyviVia.ManagementSuite.PatchBiz.Antivirus
{
	/// <summary>
	/// Type of Antivirus bases
	/// </summary>
	public enum BasesType
	{
		/// <summary>
		/// Windows
		/// </summary>
		Win,
		Win32,
		/// <summary>
		/// Windows 64-bit
		/// </summary>
		Win64,
		Mac,
		Linux
	};
}
