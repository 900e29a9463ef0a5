/*
 * Holds a client's major, minor and revision numbers as public fields that callers set directly,
 * including by ref.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	#region Client version
	/// <summary>
	/// Store major and minor version of client.  This is a temporary class
	/// until the LD.SD.SWDVersions can be used.  SWD versions includes more
	/// detail, which is not available from a computers client.
	/// </summary>
	public class ClientVersion
	{
		/// <summary>
		/// With no arguments the version starts as 6.5.0, and the two-number constructor sets the
		/// revision to 0.
		/// </summary>
		public ClientVersion()
			: this(6, 5, 0)
		{
		}
		public ClientVersion(int verMajor, int verMinor)
			: this(verMajor, verMinor, 0)
		{
		}
		public ClientVersion(int verMajor, int verMinor, int verRevision)
		{
			major = verMajor;
			minor = verMinor;
			revision = verRevision;
		}

		public int major;
		public int minor;
		public int revision;
	}
	#endregion
}
