/*
 * Read-only pair of IDs that IAuthPlugin.CheckRights receives for each permission.
 */
namespace CyviVia.ManagementSuite.UserManagement.Common {
    public interface IPermission {
        int PermissionID { get; }
        int RightID { get; }
    }
}
