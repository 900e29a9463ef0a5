// The caller's Windows logon identity (HttpRequest.LogonUserIdentity), which Mono's ASP.NET does not
// give (NotImplementedException): here it is the user the web host authenticated for the request
// (AUTH_USER, or REMOTE_USER as the front server passes it), with the directory SID that the console
// user of that name holds (ConsoleUser.ObjectSid by UserName); an unauthenticated caller has no name and no SID.
using System;
using System.Data;
using System.Web;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.MBSDK
{
	public partial class MBSDK
	{
		public class CallerSid
		{
			public string Value;
		}

		public class CallerIdentity
		{
			public string Name;
			public CallerSid User;
		}

		/// <summary>
		/// The web host's sign-in as ASP.NET's user (web.config): Mono's ASP.NET takes AUTH_USER from
		/// the request's user, which nothing sets from the front server's REMOTE_USER. Read from the
		/// worker request, as the server variables, once read, keep the AUTH_USER they found.
		/// </summary>
		public class CallerModule : IHttpModule
		{
			public void Init(HttpApplication application)
			{
				application.AuthenticateRequest += delegate
				{
					HttpContext context = application.Context;
					HttpWorkerRequest worker = (HttpWorkerRequest)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest));
					string name = worker == null ? null : worker.GetServerVariable("REMOTE_USER");
					if (!String.IsNullOrEmpty(name))
						context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(name, "Basic"), new string[0]);
				};
			}

			public void Dispose()
			{
			}
		}

		internal static CallerIdentity LogonUserIdentity
		{
			get
			{
				HttpRequest request = HttpContext.Current.Request;
				string name = request.ServerVariables["AUTH_USER"];
				if (String.IsNullOrEmpty(name))
					name = request.ServerVariables["REMOTE_USER"] ?? "";
				string sid = "";
				if (name.Length > 0)
				{
					DataRow row = DB.db.ExecuteRowP("SELECT ObjectSid FROM ConsoleUser WHERE UPPER(UserName) = UPPER(?)", name);
					if (row != null && row[0] != DBNull.Value)
						sid = Convert.ToString(row[0]);
				}
				return new CallerIdentity { Name = name, User = new CallerSid { Value = sid } };
			}
		}
	}
}
