/*
 * Group type with one member, Role, fixed at value 19.
 */
namespace CyviVia.ManagementSuite.UserManagement.Common {
    public enum GroupType {
      Role = 19,
    }
}
