/*
 * Maps client agent versions onto the SWDVersions release list and back. VersionFromString splits
 * and parses a dotted string into a ClientVersion. VersionFromClientVersion then sorts that
 * ClientVersion into a release by major, minor and revision ranges. ClientVersionFromVersion gives
 * the reverse mapping, and ShortVersionString gives a compact digit string for each release.
 * GetClientVersion reads a computer's version and agent type from the SCANNER table, and its
 * result can be passed to VersionFromClientVersion.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	#region Version information

	/// <summary>
	/// Details:
	/// Client version always reports major.minor.patch.  Both major and minor must be set
	/// to identify a version number.
	/// 7.0 version is equivalent to 7.0.0.
	/// For literals, a short_version suffix is specified because each LocalES version
	/// should have its own APM configuration.
	/// </summary>
	public class SWDVersion
	{
		/// <summary>
		/// Return current version.
		/// </summary>
		public static SWDVersions LatestVersion
		{
			// VersionFromClientVersion also returns this for versions above every known range, so
			// it must change when a newer release is added.
			get{ return SWDVersions.DALSALOR9; }
		}

		/// <summary>
		/// The short version string used to denote data and resource versioning.
		/// </summary>
		/// <param name="version">Version to convert</param>
		/// <returns>Two character string</returns>
		public static string ShortVersionString( SWDVersions version )
		{
			// Each release maps to its version digits without dots, so DALSALOR8_7_5 gives "875".
			// Every enumeration value needs a case here, or the call throws below.
			switch( version )
			{
				case SWDVersions.DALSALOR7_or_earlier: return "7";
				case SWDVersions.DALSALOR8: return "8";
				case SWDVersions.DALSALOR8_5: return "85";
				case SWDVersions.DALSALOR8_6_1: return "861";
				case SWDVersions.DALSALOR8_7: return "87";
				case SWDVersions.DALSALOR8_7_5: return "875";
				case SWDVersions.DALSALOR8_7_7: return "877";
				case SWDVersions.DALSALOR8_7_8: return "878";
				case SWDVersions.DALSALOR8_8: return "88";
				case SWDVersions.DALSALOR8_8_1: return "881";
				case SWDVersions.DALSALOR9: return "9";
			}
			throw new ArgumentException( "A new version enumeration has been added without specifying a short string" );
		}

		/// <summary>
		/// Get the version of a string type "8.81.0"
		/// </summary>
		/// <param name="parts">Version parts</param>
		/// <param name="index">Index into version array</param>
		/// <param name="versionValue">Value to update</param>
		protected static bool VersionPartToInt( string[] parts, int index, ref int versionValue )
		{
			// The target is zeroed first, so a missing or unparsable part leaves it at 0 as well
			// as returning false.
			versionValue = 0;
			if( parts.Length <= index )
			{
				return false;
			}
			try
			{
				// An empty part, as in the middle of "8..1", throws FormatException, and too many
				// digits throw OverflowException. Both are caught and reported as false.
				versionValue = Convert.ToInt32( parts[index] );
				return true;
			}
			catch( FormatException )
			{
			}
			catch( OverflowException )
			{
			}
			return false;
		}

		/// <summary>
		/// Convert a version string to a client version enumeration.
		/// </summary>
		/// <param name="version">Full client version</param>
		/// <param name="defaultValue">Value returned if version is unrecognized.</param>
		/// <returns>SWDVersions enumeration value.</returns>
		public static SWDVersions VersionFromString( string version, SWDVersions defaultValue )
		{
			if( version == null )
			{
				return defaultValue;
			}

			// Both major and minor are required, so "9" alone returns defaultValue.
			string[] parts = version.Split( '.' );
			if( parts.Length < 2 )
			{
				return defaultValue;
			}

			ClientVersion clientVersion = new ClientVersion();
			if( !VersionPartToInt( parts, 0, ref clientVersion.major ) )
			{
				return defaultValue;
			}
			if( !VersionPartToInt( parts, 1, ref clientVersion.minor ) )
			{
				return defaultValue;
			}
			// The revision is optional. For "9.0" index 2 is absent, so the revision stays 0 and
			// the result is DALSALOR9, while "8.70.5" gives DALSALOR8_7_5.
			VersionPartToInt( parts, 2, ref clientVersion.revision );

			return VersionFromClientVersion( clientVersion, defaultValue );
		}

		/// <summary>
		/// Convert client version (major.minor.patch) to an enumeration.  The enumeration
		/// is used an search criteria for the package server.
		/// This returns the .0 if the revision is not specified.
		/// </summary>
		/// <param name="version">Version to convert</param>
		/// <returns>.0 version is minor number is exact match, else returns the latest</returns>
		public static SWDVersions VersionFromClientVersion( ClientVersion version )
		{
			return VersionFromClientVersion( version, LatestVersion );
		}

		/// <summary>
		/// Convert an enumeration to a ClientVersion.  This is a temporary method for converting
		/// to the 6.5 version of the data, once it is no longer requried this will no longer be
		/// required.
		/// </summary>
		/// <param name="version"></param>
		/// <returns></returns>
		public static ClientVersion ClientVersionFromVersion( SWDVersions version )
		{
			// Each listed value round-trips through VersionFromClientVersion. For example,
			// DALSALOR8_6_1 becomes 8.6.100, which that method maps back to DALSALOR8_6_1 because the
			// revision is at least 100.
			switch( version )
			{
				case SWDVersions.DALSALOR8_8_1: return new ClientVersion( 8, 8, 1 );
				case SWDVersions.DALSALOR8_8:   return new ClientVersion( 8, 8 );
				case SWDVersions.DALSALOR8_7_8: return new ClientVersion( 8, 7, 8 );
				case SWDVersions.DALSALOR8_7_7: return new ClientVersion( 8, 7, 7 );
				case SWDVersions.DALSALOR8_7_5: return new ClientVersion( 8, 7, 5 );
				case SWDVersions.DALSALOR8_7:   return new ClientVersion( 8, 7 );
				case SWDVersions.DALSALOR8_6_1: return new ClientVersion( 8, 6, 100 );
				case SWDVersions.DALSALOR8_5:   return new ClientVersion( 8, 5 );
				case SWDVersions.DALSALOR8:     return new ClientVersion( 8, 0 );
				case SWDVersions.DALSALOR9:     return new ClientVersion( 9, 0 );
				default: return new ClientVersion( 7, 0 );
			}
		}

		/// <summary>
		/// Convert client version (major.minor.patch) to an enumeration.  The enumeration
		/// is used an search criteria for the package server.
		/// This returns the .0 if the revision is not specified.
		/// </summary>
		/// <param name="version">Version to convert</param>
		/// <param name="defaultValue">Value to be returned if version could not be converted</param>
		/// <returns>.0 version is minor number is exact match, else returns the latest</returns>
		public static SWDVersions VersionFromClientVersion( ClientVersion version, SWDVersions defaultValue )
		{
			try
			{
				// The checks run in order and the first match wins, so each later test can assume
				// the earlier ranges are already excluded.
				if( version.major <= 7 )
				{
					return SWDVersions.DALSALOR7_or_earlier;
				}
				if( 8 == version.major && version.minor < 5 )
				{
					return SWDVersions.DALSALOR8;
				}
				if( 8 == version.major && version.minor < 6 )
				{
					return SWDVersions.DALSALOR8_5;
				}
				// Minor 6 splits on the revision: 8.6.50 is still DALSALOR8_5, while 8.6.100 and above
				// is DALSALOR8_6_1.
				if( 8 == version.major && version.minor == 6 )
				{
					if( version.revision < 100 )
					{
						return SWDVersions.DALSALOR8_5;
					}
					return SWDVersions.DALSALOR8_6_1;
				}
				// A minor of 60 counts as DALSALOR8_7, and minors 70 and 80 are read the same as 7 and
				// 8 below.
				if( 8 == version.major && 60 == version.minor )
				{
					return SWDVersions.DALSALOR8_7;
				}
				if( 8 == version.major && ( 7 == version.minor || 70 == version.minor ) )
				{
					// Revision 0 to 4 gives DALSALOR8_7, 5 to 6 gives DALSALOR8_7_5, 7 gives DALSALOR8_7_7,
					// and 8 or above gives DALSALOR8_7_8.
					if( version.revision < 5 )
					{
						return SWDVersions.DALSALOR8_7;
					}
					if( version.revision < 7 )
					{
						return SWDVersions.DALSALOR8_7_5;
					}
					if( version.revision < 8 )
					{
						return SWDVersions.DALSALOR8_7_7;
					}
					return SWDVersions.DALSALOR8_7_8;
				}
				if( 8 == version.major && ( 8 == version.minor || 80 == version.minor ) )
				{
					// Only revision 0 is DALSALOR8_8, and any other revision, such as 2, is DALSALOR8_8_1.
					if( 0 == version.revision )
					{
						return SWDVersions.DALSALOR8_8;
					}
					return SWDVersions.DALSALOR8_8_1;
				}
				if( 9 == version.major )
				{
					return SWDVersions.DALSALOR9;
				}
				// Major-8 minors not matched above, such as 9 or 61, and majors above 9 fall
				// through to the latest release rather than to defaultValue.
				return LatestVersion;
			}
			catch( FormatException )
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Get a valid client version from a computer.  First attempts to get major.minor.revision
		/// from the database, if revision is unavailable 0 is used.
		/// </summary>
		/// <param name="database">Database object to use</param>
		/// <param name="computerId">Computer id to check</param>
		/// <returns>ClientVersion structure has method</returns>
		public static ClientVersion GetClientVersion( CyviVia.ManagementSuite.Database.CyviViaDatabase database, int computerId )
		{
			// The version starts at the default 6.5.0. The empty catch below returns whatever has
			// been set when any read or parse throws, so a failure partway through may leave major
			// and minor already changed.
			ClientVersion version = new ClientVersion();
			try
			{
				// The computer id is passed as a string parameter to fetch that computer's single
				// SCANNER row.
				DataRow row = database.ExecuteRowP(
					@"SELECT VERSION, TYPE FROM SCANNER 
                    WHERE COMPUTER_IDN = ?",
					new object[]{ computerId.ToString() } );
				// get the version number and type
				string versionString = Convert.ToString( row["VERSION"] ).Trim();
				string type = Convert.ToString( row["TYPE"] ).Trim();
				string[] components = versionString.Split( '.' );
				if( components.Length >= 2 )
				{
					version.major = Convert.ToInt32( components[0] );
					version.minor = Convert.ToInt32( components[1] );
					version.revision = Convert.ToInt32( components[2] );
					// Macintosh has a bug where the minor and major are set incorrectly, if the revision is 2
					// the value is set correctly..  Fix the version
					if( 8 == version.major && 6 == version.minor &&
						type.ToLower().StartsWith("mac ") && components.Length >= 3 )
					{
						int iMinor = Convert.ToInt32( components[2] );
						if( iMinor >= 2 )
						{
							// For an agent whose type begins with "mac ", revision 2 and later of
							// 8.6 becomes 8.7.0, which VersionFromClientVersion sorts into
							// DALSALOR8_7.
							version = new ClientVersion( 8, 7, 0 );
						}
					}
				}
			}
			catch
			{
			}
			return version;
		}
	}
	#endregion
}
