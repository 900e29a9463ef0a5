/*
 * Static helpers for the LDAP servers registered in the management database: they add or update a
 * server's account, list server URLs, look up a server's login name and remove a server. Writes go
 * through DirectoryManager with the database connection string. Reads walk APMAPI's first/next
 * enumeration.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;


namespace CyviVia.DirectoryService.Business
{
	/// <summary>
	/// Summary description for ActiveDirectoryIntegration.
	/// </summary>
	public class ActiveDirectoryIntegration
	{
		public static void UpdateDirectoryBrowser(string path, string user, string password)
		{
			DirectoryManager dm = new DirectoryManager();
			int index =  dm.FindLDAPServer(CyviViaDatabase.Get().ConnectionString, path);
			// A result of zero is treated as "not registered", so the path is added. Any other
			// value is used as the index to update.
			if(index == 0)
			{
				dm.AddLDAPServer(CyviViaDatabase.Get().ConnectionString, path, user, password);
			}
			else
			{
				dm.UpdateLDAPServer(CyviViaDatabase.Get().ConnectionString, index, path, user, password);
			}
		}
		
		public static ArrayList GetDirectories()
		{
			ArrayList directories = new ArrayList();
			APMAPI apmapi = new APMAPI(CyviViaDatabase.Get());
			LDAP_SERVER_DATA lds;
			if(apmapi.FindFirstLdapServer(out lds))
			{
				directories.Add(lds.urlData);
				while(apmapi.FindNextLdapServer(out lds))
				{
					directories.Add(lds.urlData);
				}
			}
			// The list is sorted with the default comparer, so the order does not depend on the
			// enumeration order.
			directories.Sort();
			return directories;
		}

		public static string GetUser(string url)
		{
			string userName = string.Empty;
			APMAPI apmapi = new APMAPI(CyviViaDatabase.Get());
			LDAP_SERVER_DATA lds;
			bool bFound = apmapi.FindFirstLdapServer(out lds);
			while(bFound)
			{
				// The URL is normalized with FormatADPath and compared case-insensitively. If
				// nothing matches, an empty string is returned.
				if(string.Compare(DirectoryManager.FormatADPath(url), lds.urlData, true) == 0)
				{
					userName = lds.ldap_user_name;
					break;
				}
				bFound = apmapi.FindNextLdapServer(out lds);
			}
			return userName;
		}

		public static void RemoveDirectory(string url)
		{
			DirectoryManager dm = new DirectoryManager();
			dm.DeleteLDAPServer(CyviViaDatabase.Get().ConnectionString, url);
		}
	}
}
