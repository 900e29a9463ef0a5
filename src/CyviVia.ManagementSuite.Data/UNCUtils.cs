/*
 * Connecting to a UNC share (\\server\share) before its files are used. There are no Windows
 * network sessions here: a share is reached as Mono reaches the path (MONO_IOMAP, /server/share),
 * so a share that can be read counts as connected and the user and password are not sent. A share
 * of the core server itself is not connected to.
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
			NotUNCPath
		}

		public static ConnectResult Connect(string share, string username, string password)
		{
			if (string.IsNullOrEmpty(share) || !share.StartsWith(@"\\"))
				return ConnectResult.NotUNCPath;
			string server = share.Substring(2).Split('\\')[0];
			if (string.Equals(server, DB.db.CoreName, StringComparison.OrdinalIgnoreCase))
				return ConnectResult.CoreServer;
			return Directory.Exists(share) || Directory.Exists(share.Replace('\\', '/').Substring(1))
				? ConnectResult.Success : ConnectResult.Failed;
		}

		public static void Disconnect(string share)
		{
		}
	}
}
