/*
 * Authenticates without a password by looking the user up through LDConsoleUser. The lookup is
 * either by the Int32 Idn carried in the credential's Tag or through GetBySid with the value
 * passed as UserName. The user found is then populated and must have a positive Idn and at least
 * one right, or AuthenticationException is thrown. CheckRights, GetGroups, GetUser and GetUserName
 * all read that stored user, so they need a successful Authenticate first.
 */
using System;
using System.Security.Authentication;

using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.Authentication
{
    public class DefaultUnattendedPlugin : IAuthPlugin
    {
        private CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser _user;

        public virtual void Authenticate(ICredential cred)
        {
            LDConsoleUser.ClearDBInstance();
            // With no user name, Tag must hold a boxed Int32. Any other type throws
            // InvalidCastException, and a null Tag throws NullReferenceException.
            if (String.IsNullOrEmpty(cred.UserName))
            {
                if (_user == null)
                    _user = new CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser();
                _user.Idn = (Int32)cred.Tag;
                _user = LDConsoleUser.Get(_user);
            }
            else
            {
                _user = LDConsoleUser.GetBySid(cred.UserName);
                // When no user is found, rights are requested for that name and the lookup is
                // repeated. An empty or null rights result fails immediately.
                if (_user == null)
                {
                    // anonymous request for user rights
                    List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition> reqRights = LDConsoleUser.GetRights(cred.UserName, true);
                    if (reqRights == null || reqRights.Count == 0)
                        throw new AuthenticationException("No rights exception");
                    _user = LDConsoleUser.GetBySid(cred.UserName); // should be able to grab the user now
                }
            }
            
            _user = LDConsoleUser.GetPopulatedUser(_user);

            // This one check covers a lookup that found no user and a user whose populated rights
            // list is missing or empty.
            if (_user == null || _user.Idn <= 0 || _user.RightsList == null || _user.RightsList.Count == 0)
            {
                throw new AuthenticationException("No rights exception");
            }
        }

        /// <summary>
        /// _user is null until Authenticate succeeds, so calling this earlier throws
        /// NullReferenceException.
        /// </summary>
        public bool CheckRights(params IPermission[] permissions)
        {
            return LDConsoleUser.CheckRights(_user.RightsList, permissions);
        }

        public string DisplayName
        {
            get { return "CyviVia Default Unattended Authentication"; }
        }

        public List<CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser> GetGroups()
        {
            return _user.GroupsList;
        }

        public CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser GetUser()
        {
            return _user;
        }

        public string GetUserName()
        {
            return _user.Username;
        }
    }
}
