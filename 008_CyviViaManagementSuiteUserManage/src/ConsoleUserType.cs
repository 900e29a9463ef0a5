/*
 * Kinds of console user, numbered 0 to 3; Unknown is -1.
 */
namespace CyviVia.ManagementSuite.UserManagement.Common {
    public enum ConsoleUserType {
        Unknown = -1,
        User=0,
        Team=1,
        Group=2,
        DistributionGroup=3,
        // The same kinds under the names the business and directory layers use.
        NOTSET = Unknown,
        LocalUser = User,
        Ldap = User,
        ActiveDirectoryGroup = Group,
        SLG = Group,
        DirectoryGroup = DistributionGroup,
        DLG = DistributionGroup,
    }
}
