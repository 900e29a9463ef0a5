/*
 * Predefined rights levels numbered 0 to 4, with Unknown at -1.
 */
namespace CyviVia.ManagementSuite.UserManagement.Common {
    public enum CannedRights {
        Unknown = -1,
        View = 0,
        Edit = 1,
        Deploy = 2,
        EditPublic = 3,
        Administrator = 4,
        ManageRights = Administrator,
    }
}
