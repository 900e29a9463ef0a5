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
