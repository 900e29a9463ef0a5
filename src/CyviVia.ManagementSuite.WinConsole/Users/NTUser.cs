using System;
using System.Collections.Generic;
using System.Net;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.WinConsole.Users
{
    /// <summary>The signed-in console user, as the authentication plug-in answers for it.</summary>
    public class NTUser
    {
        private readonly IAuthPlugin _authPlugin;

        public NTUser(IAuthPlugin authPlugin)
        {
            _authPlugin = authPlugin;
        }

        public IAuthPlugin AuthPlugin
        {
            get { return _authPlugin; }
        }

        public string UserName
        {
            get { return _authPlugin.GetUserName(); }
        }

        /// <summary>True when any one of the rights is granted (the plug-in ORs the set).</summary>
        public bool CheckRights(params DALSALORRights[] rights)
        {
            List<IPermission> permissions = new List<IPermission>();
            foreach (DALSALORRights right in rights)
                permissions.Add(new DALSALORPermission(right));
            return _authPlugin.CheckRights(permissions.ToArray());
        }

        /// <summary>The teams the user belongs to, directly or through a group.</summary>
        public List<DBConsoleUser> Teams
        {
            get { return LDConsoleUser.ToDBConsoleUserList(_authPlugin.GetUser().Teams) ?? new List<DBConsoleUser>(); }
        }

        /// <summary>The user's account for calls to the core; the sign-in gives no password here.</summary>
        public NetworkCredential Credential
        {
            get
            {
                string name = UserName ?? "";
                int slash = name.IndexOf('\\');
                if (slash < 0)
                    return new NetworkCredential(name, "");
                return new NetworkCredential(name.Substring(slash + 1), "", name.Substring(0, slash));
            }
        }

        /// <summary>True when the console runs on the core server itself.</summary>
        public bool OnCore
        {
            get { return string.Equals(Environment.MachineName, Global.Core, StringComparison.OrdinalIgnoreCase); }
        }
    }
}
