/*
 * Holds the library version string as one internal constant.
 */
using System;

namespace CyviVia.Shared.RAXfer
{
	/// <summary>
	/// Summary description for Version.
	/// </summary>
	internal class CBAVersion
	{
		internal const string Version = "9.0.0.25";
	}
}
