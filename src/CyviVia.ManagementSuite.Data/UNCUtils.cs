/*
 * Connecting to a UNC share (\\server\share) before its files are used. There are no Windows
 * network sessions here: a share is reached as Mono reaches the path (MONO_IOMAP, /server/share),
 * so a share that can be read counts as connected and the user and password are not sent. A share
 * of the core server itself is not connected to; a local path needs no connection.
 */
using System;
using System.IO;

namespace CyviVia.ManagementSuite.Data
{
	public static class UNCUtils
	{
		public enum ConnectResult
		{
			Success,
			AlreadyConnectedSameUsername,
			CoreServer,
			Failed,
			NotUNCPath,
			// The names 096 and 076 read the results by.
			Connected = Success,
			ConnectionNotRequired = NotUNCPath
		}

		public static bool IsUNCPath(string path)
		{
			return path != null && (path.StartsWith(@"\\") || path.StartsWith("//"));
		}

		public static string GetServerFromUNC(string path)
		{
			if (!IsUNCPath(path))
				return null;
			string rest = path.Substring(2);
			int slash = rest.IndexOfAny(new char[] { '\\', '/' });
			return slash < 0 ? rest : rest.Substring(0, slash);
		}

		public static ConnectResult Connect(string share, string username, string password)
		{
			if (!IsUNCPath(share))
				return ConnectResult.NotUNCPath;
			if (string.Equals(GetServerFromUNC(share), DB.db.CoreName, StringComparison.OrdinalIgnoreCase))
				return ConnectResult.CoreServer;
			return Directory.Exists(share) || Directory.Exists(share.Replace('\\', '/').Substring(1))
				? ConnectResult.Success : ConnectResult.Failed;
		}

		public static void Disconnect(string share)
		{
		}
	}
}
