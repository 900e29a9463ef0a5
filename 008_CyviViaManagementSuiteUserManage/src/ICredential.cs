/*
 * Credential passed to IAuthPlugin.Authenticate; the password is a SecureString, and Tag carries
 * any extra object.
 */
using System.Security;

namespace CyviVia.ManagementSuite.UserManagement.Common {
    public interface ICredential {
        string UserName { get; set; }
        SecureString Password { get; set; }
        string Domain { get; set; }
        string CoreName { get; set; }
        bool EnforceTimeRestrictions { get; set; }
        object Tag { get; set; }
    }
}
