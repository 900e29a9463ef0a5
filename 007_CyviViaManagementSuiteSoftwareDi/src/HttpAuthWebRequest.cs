/*
 * Runs HTTP requests and file downloads that retry after a 401 Unauthorized response with other
 * credentials. Request with a provider first tries the caller's credentials. On a 401 it asks the
 * provider for a username and password and retries. If that also gets a 401 and the username has a
 * "domain\" prefix, it tries once more with the bare username. HttpTempDonwload applies the same
 * three steps to WebClient.DownloadFile into a temp file, getting credentials from
 * UNCAuthentication for the server in the source path. Its Dispose deletes that file.
 */
using System;
using System.Net;
using System.IO;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Helper for the ability to retry a unauthorized request with new, credentials passed into it.
	/// 
	/// This class started to support downloads via HttpWebRequest and WebClient.DownloadFile().
	/// </summary>
	public class HttpAuthWebRequest
	{
		/// <summary>
		/// Gets a value indicating whether an exception is caused due to a bad username/password 
		/// from a web request (or any other providers at the protocol level that return 
		/// "Unauthorized" as the StatusCode).
		/// </summary>
		/// <param name="exception">Web Exception that may contain http protocol status codes</param>
		/// <returns>True if unauthorized request</returns>
		public static bool IsUnauthorized(WebException exception)
		{
			// Only protocol errors carry a server response, so timeouts, name resolution failures
			// and other statuses return false before the cast.
			if (WebExceptionStatus.ProtocolError != exception.Status)
			{
				return false;
			}

			HttpWebResponse httpWebResponse = (HttpWebResponse) exception.Response;

			return HttpStatusCode.Unauthorized == httpWebResponse.StatusCode;
		}

		/// <summary>
		/// Indicates if the username contains the domain or not.
		/// </summary>
		/// <param name="username">Full domain\username unicode string</param>
		/// <returns>true if it contains the domain</returns>
		protected static bool DoesUsernameContainDomain(string username)
		{
			// The test is > 0, so "DOMAIN\bob" counts as having a domain but "\bob" with a leading
			// backslash does not.
			return (username.IndexOf('\\') > 0);
		}

		/// <summary>
		/// Extracts the username from the full domain\username string.
		/// </summary>
		/// <param name="username">Full domain\username unicode string</param>
		/// <returns>if containing domain information, extracted username</returns>
		protected static string GetUsernameOnly(string username)
		{
			// "DOMAIN\bob" splits into {"DOMAIN","bob"} and gives "bob". "a\b\c" gives "b" and
			// drops the rest. A name without a backslash comes back unchanged.
			string[] parts = username.Split('\\');

			if (parts.Length < 2)
			{
				return username;
			}

			return parts[1];
		}

		/// <summary>
		/// helper to WebRequest.Create().GetResponse().
		/// </summary>
		/// <param name="method">method name (like HEAD or POST)</param>
		/// <param name="url">resource identifier</param>
		/// <param name="credentials">optional, possible replacement credentials</param>
		/// <returns>http response</returns>
		protected static HttpWebResponse Request(string method, string url, ICredentials credentials)
		{
			HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
			httpWebRequest.Method = method;
			httpWebRequest.Credentials = credentials;

			// GetResponse throws WebException for 4xx and 5xx responses, which is how callers
			// detect a 401. The caller owns the returned response and must close it.
			return httpWebRequest.GetResponse() as HttpWebResponse;
		}

		/// <summary>
		/// Helper to Request() but with username/password based credentials.
		/// </summary>
		/// <param name="method">method name (like HEAD or POST)</param>
		/// <param name="url">resource identifier</param>
		/// <param name="username">username</param>
		/// <param name="password">password</param>
		/// <param name="credentials">credentials used</param>
		/// <returns>http response</returns>
		protected static HttpWebResponse Request(string method, string url, string username, string password, ref ICredentials credentials)
		{
			ICredentials localCredentials = new NetworkCredential(username, password);
			HttpWebResponse response = Request(method, url, localCredentials);
			// The assignment is reached only if the request succeeded, so the caller's credentials
			// change only to ones that actually worked.
			credentials = localCredentials;

			return response;
		}

		/// <summary>
		/// Verbose Request() call, but with authentiation provider via IAuthProvider.
		/// </summary>
		/// <param name="method">method name (like HEAD or POST)</param>
		/// <param name="url">resource identifier</param>
		/// <param name="credentials">credentials used</param>
		/// <param name="provider">username/password provider</param>
		/// <returns>http response</returns>
		public static HttpWebResponse Request(string method, string url, ref ICredentials credentials, IAuthProvider provider)
		{
			// Try the original credentials (or default credentials) first, in all likelihood they'll just work
			// since the request was probably made either from this same app or another app that already 
			// prompted for it.
			//
			try
			{
				// The caller's credentials are used as given, and null sends no credentials.
				return Request(method, url, credentials);
			}
			catch(WebException we)
			{
				// Without a provider, or on any failure other than 401, the original exception
				// goes back to the caller.
				if (null == provider || !IsUnauthorized(we))
				{
					throw we;
				}

				// Try to get credentials for this device or this remote share
				
				string username = "";
				string password = "";
				// A false result means the provider supplied no credentials, so the first failure
				// is rethrown.
				if (!provider.GetHttpAuthCredentils(url, out username, out password))
				{
					// they cancelled, throw the original exception anyway since we didn't actually
					// try to reach the device with the new credentials
					throw we;
				}

				try
				{
					HttpWebResponse response = Request(method, url, username, password, ref credentials);
					we.Response.Close();
					return response;
				}
				catch(WebException innerWe)
				{
					// A failure with the prompted credentials rethrows the first exception, not
					// innerWe, unless the domain-stripping retry applies.
					if (!DoesUsernameContainDomain(username) || !IsUnauthorized(innerWe))
					{
						if (null != innerWe.Response)
						{
							innerWe.Response.Close();
						}
						throw we;
					}

					// Still not authorized, but if the username contained the domain try using the username only
					// It's odd that this isn't automatic, SQL credentials will actually figure it out for us.
					username = GetUsernameOnly(username);
					we.Response.Close();
					innerWe.Response.Close();

					// Exceptions from this third attempt propagate unchanged, and on success
					// credentials hold the bare-username credential.
					return Request(method, url, username, password, ref credentials);

				}
			}
		}
	}

	/// <summary>
	/// Helper class used when downloading a file to a temporary location..
	/// </summary>
	internal class HttpTempDonwload : HttpAuthWebRequest, IDisposable
	{
		/// <summary>
		/// Get an new instance.
		/// </summary>
		/// <returns></returns>
		public static HttpTempDonwload GetInstance()
		{
			// The constructor is protected, so instances are created through this method.
			return new HttpTempDonwload();
		}

		/// <summary>
		/// Stays empty until Download runs; Dispose checks it before deleting anything.
		/// </summary>
		private string _tempPathname = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		protected HttpTempDonwload()
		{
		}

		/// <summary>
		/// Exposes the temporary pathname of the downloaded file.
		/// </summary>
		public string TempPathName
		{
			get
			{
				return _tempPathname;
			}
		}

		/// <summary>
		/// Download the file, supporting windows authentication if needed.
		/// </summary>
		/// <param name="sourceUrl">unc path, uri or file://</param>
		public void Download(string sourceUrl)
		{
			// GetTempFileName creates an empty file on disk right away, so a temp file exists even
			// if every download attempt fails. DownloadFile overwrites it, and Dispose removes it.
			_tempPathname = System.IO.Path.GetTempFileName();

			WebClient webClient = new WebClient();

			try
			{
				webClient.DownloadFile(sourceUrl, _tempPathname);
			}
			catch(WebException we)
			{
				// Only a 401 triggers a retry; file or UNC access failures do not report a
				// protocol error, so they are rethrown here.
				if (!IsUnauthorized(we))
				{
					throw we;
				}

				string username = "";
				string password = "";

				string remoteServer;
				// Credentials are looked up per server, taken from the source path by
				// FileList.ServerFromDirectory.
				remoteServer = FileList.ServerFromDirectory(sourceUrl);

				UNCAuthentication authInfo = new UNCAuthentication();
				authInfo.Initialize();
				// No stored or entered credentials for that server means the first failure is
				// rethrown.
				if (!authInfo.GetCredentials(remoteServer, out username, out password))
				{
					throw we;
				}

				webClient.Credentials = new NetworkCredential(username, password);

				// retry with new credentials
				try
				{
					webClient.DownloadFile(sourceUrl, _tempPathname);
				}
				catch (WebException we2)
				{
					// As in Request, a second failure rethrows the first exception unless the
					// username had a domain and the failure was again a 401.
					if (!DoesUsernameContainDomain(username) || !IsUnauthorized(we2))
					{
						throw we;
					}

					// Still not authorized, but if the username contained the domain try using the username only
					// It's odd that this isn't automatic, SQL credentials will actually figure it out for us.
					username = GetUsernameOnly(username);

					webClient.Credentials = new NetworkCredential(username, password);
					// The final attempt with the bare username lets any exception propagate.
					webClient.DownloadFile(sourceUrl, _tempPathname);
				}
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Necessary cleanup, which in the case of this class it to delete downloaded temp
		/// files.
		/// </summary>
		public void Dispose()
		{
			// Dispose before Download, or a second Dispose, finds nothing to delete and returns.
			// An exception from File.Delete, such as a file still in use, propagates.
			if (String.IsNullOrEmpty(_tempPathname))
			{
				return;
			}

			if (System.IO.File.Exists(_tempPathname))
			{
				System.IO.File.Delete(_tempPathname);
			}
		}

		#endregion
	}
}
