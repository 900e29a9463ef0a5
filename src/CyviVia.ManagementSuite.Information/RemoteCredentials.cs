/*
 * Credentials for a server that holds package files. RemoteCredentials.Get takes them from the
 * credentials the caller holds (its network credential for that server). UNCAuthentication's
 * GetCredentialsRemote asks the core's credential service, which is not served here: it finds
 * none.
 */
using System;
using System.Net;

namespace CyviVia.ManagementSuite.Information
{
	public class RemoteCredentials
	{
		public static bool Get(string core, ICredentials credentials, string server, out string username, out string password)
		{
			NetworkCredential credential = credentials == null ? null : credentials.GetCredential(new Uri("file://" + server), "");
			username = credential == null ? "" : (String.IsNullOrEmpty(credential.Domain) ? "" : credential.Domain + "\\") + credential.UserName;
			password = credential == null ? "" : credential.Password;
			return credential != null;
		}
	}

	public class UNCAuthentication : IDisposable
	{
		public bool GetCredentialsRemote(string core, ICredentials credentials, string server, out string username, out string password)
		{
			username = "";
			password = "";
			return false;
		}

		public void Dispose()
		{
		}
	}
}
