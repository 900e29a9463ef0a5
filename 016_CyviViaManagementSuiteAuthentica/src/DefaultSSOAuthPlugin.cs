/*
 * Single-sign-on variant of DefaultAuthPlugin that connects to the core of the current database
 * connection as the Windows identity running the process. It ignores the credential passed in. It
 * reuses the base class's rights checks, group and user lookups, abort and error mapping, and
 * changes only the display name, Authenticate and the proxy setup. userName is not set here, so
 * GetUserName on a fresh instance returns null after this Authenticate.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CyviVia.ManagementSuite.Authentication
{
    public class DefaultSSOAuthPlugin : DefaultAuthPlugin
    {
        public override String DisplayName { get { return "CyviVia Default Single Sign On Authentication"; } }

        public override void Authenticate(CyviVia.ManagementSuite.UserManagement.Common.ICredential cred)
        {
            try
            {
                CyviVia.ManagementSuite.UserManagement.Business.LDConsoleUser.ClearDBInstance();
                service = GetSDK(((global::CyviVia.ManagementSuite.Database.Database)CyviVia.ManagementSuite.Data.DB.db).CoreName, 900000);
                // A null rights result becomes an empty list, which then fails the count check
                // below.
                List<String> requestRaw = new List<string>(service.GetRights(true) ?? new string[0]);
                permissions = CyviVia.ManagementSuite.UserManagement.Common.Containers.Container.FromStringList<global::CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition>(requestRaw);
                
                // if we don't get any rights then the console has no rights available for it to use.
                if (permissions.Count <= 0)
                    throw new AuthenticationException("No rights exception");
                
                authenticated = true;
                authTime = DateTime.Now;
            }
            catch (Exception e)
            {
                throw ParseException(e);
            }
        }

        /// <summary>
        /// Unlike the base GetSDK, this makes no WhoAmI call, so GetRights is the first request
        /// sent. Connections are grouped under the current Windows account name.
        /// </summary>
        private static MBSDK.MBSDK GetSDK(String core, Int32 timeout)
        {
            MBSDK.MBSDK toRet = new MBSDK.MBSDK();
            toRet.Url = String.Format(Url, core);
            toRet.Timeout = timeout;
            toRet.UseDefaultCredentials = true;
            toRet.Credentials = System.Net.CredentialCache.DefaultCredentials;
            toRet.ConnectionGroupName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            return toRet;
        }
    }
}
