/*
 * Checks on the paths and names a package is given: an HTTP(S) address, and file names and
 * folders free of the characters Windows does not allow in them.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class PathHelper
	{
		private static readonly char[] InvalidPathChars = { '"', '<', '>', '|', '*', '?' };
		private static readonly char[] InvalidFilenameChars = { '"', '<', '>', '|', '*', '?', '\\', '/', ':' };

		public static bool IsHTTPPath(string path)
		{
			return path != null && (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
				|| path.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
		}

		public static bool IsValidFilename(string name)
		{
			return name != null && name.Trim().Length > 0 && name.IndexOfAny(InvalidFilenameChars) < 0 && !HasControlChars(name);
		}

		public static bool IsValidPath(string path)
		{
			return path != null && path.IndexOfAny(InvalidPathChars) < 0 && !HasControlChars(path);
		}

		private static bool HasControlChars(string text)
		{
			foreach (char c in text)
				if (c < ' ')
					return true;
			return false;
		}
	}
}
