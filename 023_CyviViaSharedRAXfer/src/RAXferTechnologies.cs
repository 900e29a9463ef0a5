/*
 * Lists integer identifiers for the remote communication methods, kept as int constants on a
 * COM-visible class rather than as an enum.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.Shared.RAXfer
{
	/// <summary>
	/// Enum describing the various sub-systems that can be used for remote communication.
	/// </summary>
	[ComVisible(true)]
	public class RAXferTechnologies
	{
		public const int None = 0;
		public const int Cba8Anonymous = 1;
		public const int Cba8WithCertificateAuthentication = 2;
		public const int Cba8WithOSAuthentication = 3;
		public const int NTFileSharing = 4;
		public const int NTRemoteSCM = 5;
		public const int SSH = 6;
		public const int NTRPC = 7;
	}
}
