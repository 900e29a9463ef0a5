/*
 * Finds the console user whose name matches the thread's current principal, then derives the
 * user's id, admin status and team ids. Every public method starts with GetConsoleUser, so each
 * call repeats the lookup. Each call throws if the principal is missing or the console does not
 * know the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LaunchPad.Business.Dependencies;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace LaunchPad.Dependencies
{
    public class UserManagement : IUserManagement
    {
        /// <summary>
        /// Id 1 is appended to every list returned by GetUserTeams, whatever teams the user has.
        /// </summary>
        private const int SYSTEMUSERID = 1;

        public ConsoleUser GetConsoleUser()
        {
            // A null principal, a null identity or an empty name throws ArgumentNullException. The
            // single-string constructor takes the text as the parameter name, not as the message.
            if (Thread.CurrentPrincipal == null || Thread.CurrentPrincipal.Identity == null || String.IsNullOrEmpty(Thread.CurrentPrincipal.Identity.Name))
            {
                throw new ArgumentNullException("Could not get user from the current principal identity from the thread");
            }
            string currentWindowsPrincipleName = Thread.CurrentPrincipal.Identity.Name;
            var currentUser = LDConsoleUser.GetByUserName(currentWindowsPrincipleName);
            if (currentUser == null)
            {
                throw new ArgumentNullException("Could not get user the current ld console user");
            }
            return currentUser;
        }


        public Int32 GetConsoleUserIdn()
        {
            var currentUser = this.GetConsoleUser();
            return currentUser.Idn;
        }

        public bool IsAdmin()
        {
            var currentUser = this.GetConsoleUser();
            List<Role> roles = LDConsoleUser.GetRoles(currentUser, true);
            // The user counts as admin if any returned role's Name equals Role.AdminRole under
            // ordinal string equality.
            var adminRole = roles.Find(r => r.Name == Role.AdminRole);
            return adminRole != null ? true : false;
        }

        public IList<int> GetUserTeams()
        {
            var currentUser = this.GetConsoleUser();
            List<ConsoleUser> consoleUsers = LDConsoleUser.GetUserTeams(currentUser);
            // A null team list becomes an empty list, so the two appends below still run. For
            // example, teams 5 and 9 for user 12 give [5, 9, 1, 12]; duplicates are kept.
            var result = consoleUsers != null ? consoleUsers.Select(v => v.Idn).ToList() : new List<Int32>();
            // Add  SYSTEM and id assinged to the current user
            result.Add(SYSTEMUSERID);
            result.Add(currentUser.Idn);
            return result;
        }
    }
}
