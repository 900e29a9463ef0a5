using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Authentication;

using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using IPermission = CyviVia.ManagementSuite.UserManagement.Common.IPermission;
using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;

namespace CyviVia.ManagementSuite.Authentication
{
    public class DefaultAuthPlugin : IAuthPlugin
    {
        protected List<PermissionDefinition> permissions;
        protected static readonly String Url = "https://{0}/mbsdkservice/msgsdk.asmx";
        private static readonly String Name = "CyviVia Default Authentication";
        protected bool authenticated = false;
        protected DateTime authTime;
        protected MBSDK.MBSDK service;
        protected String userName;

        /// <summary>
        /// Static, so it is shared by every instance and subclass. A value of zero or below,
        /// including the initial -1, turns off rights refresh in CheckRights.
        /// </summary>
        protected static double TTLMinutes = -1;

        public virtual String DisplayName { get { return Name; } }

        public virtual void Authenticate(ICredential cred)
        {
            try
            {
                try
                {
                    // An empty core falls back to the core of the current database connection, and
                    // an empty domain falls back to the core name. For example, core "" and domain
                    // "" become core X and domain X when the database reports X.
                    if (cred.CoreName.Length <= 0)
                        cred.CoreName = (((Database.Database)Data.DB.db)).CoreName;
                    if (cred.Domain.Length <= 0)
                        cred.Domain = cred.CoreName;
                }
                catch (Database.DatabaseException)
                {
                    // If the database lookup fails, authentication continues only when the caller
                    // already supplied a core name.
                    if (String.IsNullOrEmpty(cred.CoreName))
                        throw new AuthenticationException("Invalid Core");
                }
                Cursor.Current = Cursors.WaitCursor;
                if (cred.UserName.IndexOf(@"\") != -1)
                {
                    String[] parts = cred.UserName.Split('\\');
                    if (parts.Length >= 2)
                    {
                        cred.Domain = parts[0];
                        cred.UserName = parts[1];
                    }
                }
                if (cred.UserName.IndexOf("@") != -1)
                {
                    String[] parts = cred.UserName.Split('@');
                    if (parts.Length >= 2)
                    {
                        cred.UserName = parts[0];
                        cred.Domain = parts[1];
                    }
                }
                LDConsoleUser.ClearDBInstance();
                // The timeout is 900000 ms, that is 15 minutes, for calls on this proxy.
                service = GetSDK(cred.CoreName, cred.UserName, cred.Password, cred.Domain, 900000);
                RollingLog.Log("Resolving rights for " + cred.UserName);
                IEnumerable<String> rawRights = service.GetRights(true);
                // A null rights result and an empty parsed list both count as failed
                // authentication, so a user without console rights cannot log in.
                if (rawRights == null)
                    throw new AuthenticationException("No rights exception");
                List<String> requestRaw = new List<string>(rawRights);
                permissions = CyviVia.ManagementSuite.UserManagement.Common.Containers.Container.FromStringList<PermissionDefinition>(requestRaw);
                // if we don't get any rights then the console has no rights available for it to use.
                if (permissions == null || permissions.Count <= 0)
                    throw new AuthenticationException("No rights exception");
                RollingLog.Log("Authenticated User " + cred.UserName);
                authenticated = true;
                authTime = DateTime.Now;
                userName = cred.Domain + @"\" + cred.UserName;

            }
            catch (Exception e)
            {
                // The AuthenticationExceptions raised above also pass through here, and they come
                // back unchanged unless their message matches a pattern in ParseException.
                throw ParseException(e);
            }
        }

        /// <summary>
        /// Cancels the pending call on the proxy, but only if Authenticate got far enough to create
        /// one.
        /// </summary>
        public void Abort()
        {
            RollingLog.Log("Aborting authentication call");
            if (service != null)
                service.Abort();
        }

        /// <summary>
        /// Wraps each right in a DALSALORPermission and hands the array to the IPermission
        /// overload.
        /// </summary>
        public bool CheckRights(params CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights[] rights)
        {
            List<IPermission> required = new List<IPermission>();
            foreach (DALSALORRights right in rights)
            {
                required.Add(new DALSALORPermission(right));
            }
            return CheckRights(required.ToArray());
        }

        public bool CheckRights(params IPermission[] requiredPermissions)
        {
            // Throws instead of returning false when no successful Authenticate has happened.
            if (!authenticated || service == null)
                throw new AuthenticationException("No rights exception");
            // Example: with TTLMinutes 30 and authTime 10:00, a check at 10:20 uses the cached
            // rights. A check at 10:31 reloads the rights and resets authTime to 10:31.
            if (TTLMinutes > 0)
            {
                DateTime expTime = authTime.AddMinutes(TTLMinutes);
                if (DateTime.Now.CompareTo(expTime) > 0)
                {
                    List<String> requestRaw = new List<String>(service.GetRights(true));
                    permissions = CyviVia.ManagementSuite.UserManagement.Common.Containers.Container.FromStringList<PermissionDefinition>(requestRaw);
                    authTime = DateTime.Now;
                }
            }
            return LDConsoleUser.CheckRights(permissions, requiredPermissions);
        }

        public List<ConsoleUser> GetGroups()
        {
            if (service == null)
                throw new AuthenticationException("Authentication required");
            List<String> raw = new List<String>(service.GetGroups());
            if (raw == null)
                throw new AuthenticationException("No groups exception");
            // Each group string is converted into a ConsoleUser object.
            return Container.FromStringList<ConsoleUser>(raw);
        }

        public ConsoleUser GetUser()
        {
            if (service == null)
                throw new AuthenticationException("Authentication required");
            String raw = service.GetUser();
            // The user arrives as an XML string and is deserialised into a ConsoleUser, and an
            // empty result is treated as an error.
            if (String.IsNullOrEmpty(raw))
                throw new AuthenticationException("No user exception");
            return new ConsoleUser().FromXml<ConsoleUser>(raw);
        }

        /// <summary>
        /// Builds a proxy that offers the same credentials for both NTLM and Negotiate on the
        /// service URL. It then makes one WhoAmI call, so a bad login or an unreachable core shows
        /// up here, before GetRights.
        /// </summary>
        private static MBSDK.MBSDK GetSDK(String core, String username, SecureString password, String domain, Int32 timeout)
        {
            MBSDK.MBSDK toRet = new MBSDK.MBSDK();
            toRet.Timeout = timeout;
            toRet.UseDefaultCredentials = false;
            toRet.Url = String.Format(Url, core);
            CredentialCache myCredentialCache = new CredentialCache();

            // The password exists in a BSTR only while the NetworkCredentials are built. The
            // finally block zeroes and frees that buffer even if Add throws.
            IntPtr uns = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password);

            try
            {
                myCredentialCache.Add(new Uri(toRet.Url), "NTLM", new NetworkCredential(username, System.Runtime.InteropServices.Marshal.PtrToStringUni(uns), domain));
                myCredentialCache.Add(new Uri(toRet.Url), "Negotiate", new NetworkCredential(username, System.Runtime.InteropServices.Marshal.PtrToStringUni(uns), domain));
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(uns);
            }
            toRet.Credentials = myCredentialCache;
            // Using the user name as the connection group keeps pooled HTTP connections of
            // different users apart.
            toRet.ConnectionGroupName = username;

            RollingLog.Log("Initializing authentication source");
            DateTime before = DateTime.Now;
            toRet.WhoAmI().ToUpper(); // initialize the login session or we get a timeout error:  ticket (null)
            RollingLog.Log("Authentication source intialization complete(" + DateTime.Now.Subtract(before).TotalSeconds + " seconds)");

            return toRet;
        }

        public String GetUserName()
        {
            return userName;
        }

        #region Utility Functions
        /// <summary>
        /// Two cases become AuthenticationException with the original as InnerException. A "401:
        /// Unauthorized" message or a WebException with an HTTP 401 response gives "Failed to
        /// authenticate". A message containing "could not be resolved" gives "Failed to contact
        /// core". Any other exception is returned as it is.
        /// </summary>
        protected static Exception ParseException(Exception e)
        {
            if (e.Message.Contains("401: Unauthorized") || (e is WebException && ((WebException)e).Response is HttpWebResponse && ((HttpWebResponse)((WebException)e).Response).StatusCode == HttpStatusCode.Unauthorized))
            {
                return new AuthenticationException("Failed to authenticate", e);
            }
            else if (e.Message.Contains("could not be resolved"))
            {
                return new AuthenticationException("Failed to contact core", e);
            }
            return e;
        }
        #endregion
    }
}
