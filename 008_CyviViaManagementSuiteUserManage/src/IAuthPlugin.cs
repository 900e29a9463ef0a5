/*
 * Pluggable authentication contract: Authenticate accepts a credential, CheckRights tests
 * permissions, and the getters return the user, groups and name.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Common {
    public interface IAuthPlugin {
        string DisplayName { get; }
        void Authenticate(ICredential cred);
        /// <summary>
        /// Because of params, callers may pass one permission, several, or an array.
        /// </summary>
        bool CheckRights(params IPermission[] permission);
        List<ConsoleUser> GetGroups();
		ConsoleUser GetUser();
        string GetUserName();
    }
}
