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

		/// <summary>
		/// The folder above a path (a UNC share, an HTTP address or a local folder); the root itself
		/// (the share, the host, the drive) has no parent and stays as it is.
		/// </summary>
		public static string GetParentPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;
			string trimmed = path.TrimEnd('\\', '/');
			int root = IsHTTPPath(trimmed) ? trimmed.IndexOf('/', trimmed.IndexOf("//") + 2)
				: trimmed.StartsWith("\\\\") ? trimmed.IndexOf('\\', trimmed.IndexOf('\\', 2) + 1)
				: trimmed.IndexOf(':') + 1;
			int last = trimmed.LastIndexOfAny(new char[] { '\\', '/' });
			if (root < 0 || last < root)
				return path;
			return trimmed.Substring(0, last + 1);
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
