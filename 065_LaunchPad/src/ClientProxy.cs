/*
 * Exposes a JSON GET endpoint that forwards a device-platform request to a core server and streams
 * the reply back to the caller. The core host name is read from the registry, trying the native
 * view first and then the Wow6432Node view. If that name is this machine, it becomes "localhost".
 * It is then placed into the "server" app-setting format string. Credentials arrive in request
 * headers and are replayed to the core server over NTLM. The upstream status is copied to the
 * outgoing response, and each failure is mapped to a status code, logged, and answered with a null
 * body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace LaunchPad
{
	[ServiceContract]
	public interface IClientProxy
	{
		/// <summary>
		/// Each path segment binds by name to the matching parameter, and the Bare body style
		/// writes the returned Stream directly as the response body.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "platform/{os}/{version}/{type}",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		Stream GetContentForDevice(string os, string version, string type);
	}

	public class ClientProxy : IClientProxy
	{
		public Stream GetContentForDevice(string os, string version, string type)
		{
			try
			{
				string coreServerName = GetCoreNameIncludingLocalhostIssue();
				string serverString = System.Configuration.ConfigurationManager.AppSettings["server"].ToString();
				string server = string.Format(serverString, coreServerName);
				
				Logging.Log("Core LaunchPad Server " + server);
				
				if (string.IsNullOrEmpty(server))
					throw new ArgumentNullException("Could not find Core server in config file");

				
				NetworkCredential credential = null;
				// Missing headers give null strings, but a credential object is still built
				// whenever a web context exists.
				if (WebOperationContext.Current != null)
				{
					string username = WebOperationContext.Current.IncomingRequest.Headers["username"];
					string domain = WebOperationContext.Current.IncomingRequest.Headers["domain"];
					string password = WebOperationContext.Current.IncomingRequest.Headers["password"];
					
					credential = new NetworkCredential(username, password, domain);
				}
				
				if (credential == null)
					throw new ArgumentException("Could not find valid credential information");

				// Segments are inserted as received, so os "ios", version "7" and type "phone"
				// give "{server}/client.svc/platform/ios/7/phone".
				var uri = new Uri(string.Format("{0}/client.svc/platform/{1}/{2}/{3}", server, os, version, type));
				Logging.Log("Outgoing request string " + uri);
				
				var request = (HttpWebRequest)HttpWebRequest.Create(uri);

				// The cache supplies the credential only for this exact URI and only for the NTLM
				// scheme.
				var credentialCache = new CredentialCache() { { uri, "NTLM", credential } };
				request.Credentials = credentialCache;

				// A certificate with no policy errors is accepted. Otherwise only a self-issued
				// certificate (subject equals issuer) whose subject contains the given locality
				// text passes.
				request.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
				{
					if (sslPolicyErrors == SslPolicyErrors.None)
						return true;

					if (certificate.Subject == certificate.Issuer && certificate.Subject.Contains("L=DALSALOR Core Server"))
					{
						Logging.Log("Using self signed DALSALOR core cert");
						return true;
					}
					return false;
				};
				
				// For error statuses, GetResponse throws a WebException, which is handled by the
				// WebException branch below.
				var response = (HttpWebResponse)request.GetResponse();
				var context = WebOperationContext.Current.OutgoingResponse;
				context.StatusCode = response.StatusCode;
				context.StatusDescription = response.StatusDescription;
				
				if (context.StatusCode == HttpStatusCode.Unauthorized)
					return null;

				return response.GetResponseStream();
			}
			catch (ArgumentNullException ae)
			{
				// This branch must stay before the ArgumentException branch, because
				// ArgumentNullException derives from it; swapping them would turn this 400 into a
				// 500.
				var r = WebOperationContext.Current.OutgoingResponse;
				r.StatusCode = HttpStatusCode.BadRequest;
				
				Logging.Log("Configuration Exception", ae, r.StatusCode);
				return null;
			}
			catch (ArgumentException ae)
			{
				var r = WebOperationContext.Current.OutgoingResponse;
				r.StatusCode = HttpStatusCode.InternalServerError;
				
				Logging.Log("Configuration Exception", ae, r.StatusCode);
				return null;
			}
			catch (WebException we)
			{
				var r = WebOperationContext.Current.OutgoingResponse;
				var failed = we.Response as HttpWebResponse;
				// An HTTP error from the core server is passed through as is; a failure with no
				// HTTP response, such as a connection or TLS failure, becomes 502.
				r.StatusCode = failed != null ? failed.StatusCode : HttpStatusCode.BadGateway;
				
				Logging.Log("Unknown exception", we, r.StatusCode);
				return null;
			}
			catch (Exception e)
			{
				// This also catches the registry lookup failures thrown by GetCoreName.
				var r = WebOperationContext.Current.OutgoingResponse;
				r.StatusCode = HttpStatusCode.InternalServerError;

				Logging.Log("Unknown exception", e, r.StatusCode);
				return null;
			}
		}
		
		/// <summary>
		/// This solves a horrible problem with DNS and IPV6.
		/// If we have a core server name that isn't dns resolvable, we'll return localhost.
		/// </summary>
		/// <returns>Core server name</returns>
		protected string GetCoreNameIncludingLocalhostIssue()
		{
			string coreServer = GetCoreName();
			
			// Both names are upper-cased, so "core01" on machine "CORE01" becomes "localhost".
			if(coreServer.ToUpper().Equals(System.Environment.MachineName.ToUpper()))
				coreServer = "localhost";
			
			Logging.Log(string.Format("Core name: {0}", coreServer));
			return coreServer;
		}
		
		/// <summary>
		/// Returns the CoreServer value, falling back to the 32-bit registry view when the native
		/// key is missing or empty, and throws if neither holds a name.
		/// </summary>
		protected string GetCoreName()
		{
			string coreServer = null;
			RegistryKey hklm = Registry.LocalMachine;
			RegistryKey ldwm = hklm.OpenSubKey(@"SOFTWARE\Intel\CyviVia\LDWM");
			if(ldwm != null)
			{
				// The cast expects a string value; a value of another registry type would throw
				// InvalidCastException.
				coreServer = (string) ldwm.GetValue("CoreServer");
				ldwm.Close();

				if(!string.IsNullOrEmpty(coreServer))
					Logging.Log("Found default key");
			}
			
			if(string.IsNullOrEmpty(coreServer))
			{
				Logging.Log("Did not find default key, checking WOW.");
				ldwm = hklm.OpenSubKey(@"SOFTWARE\Wow6432Node\Intel\CyviVia\LDWM");
				if(ldwm != null)
				{
					coreServer = (string) ldwm.GetValue("CoreServer");
					ldwm.Close();
				}
				
				if(string.IsNullOrEmpty(coreServer))
					throw new Exception("GetCoreName(): Unable to open key for core name in WOW");
				Logging.Log("Found WOW key");
			}
			
			if(string.IsNullOrEmpty(coreServer))
				throw new Exception("Unable to find Core Server in registry");
			
			hklm.Close();
			
			return coreServer;
		}
		
	}
}
