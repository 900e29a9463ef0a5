namespace CyviVia.ManagementSuite.Database.Tasks
{
    public class TasksSql
    {
        // retrieve canonical names of LDAP targets that need to be resolved
        public static string UnresolvedLDAPCanonicalNames = "select A.APM_POLICY_USERS_IDN, A.USER_NAME from LD_LDAP_TARGETS L, APM_POLICY_USERS A where L.LD_TASK_IDN = ? and L.APM_POLICY_USERS_IDN = A.APM_POLICY_USERS_IDN and A.OBJECT_TYPE = ? and A.CANONICAL_NAME is null";

        // resolve DN of machine groups into machines
        public static string ResolveLDAPMachineGroups = "select LT.APM_POLICY_USERS_IDN, C.Computer_Idn from LD_LDAP_TARGETS LT, LDAPMachineGroups C, APM_POLICY_USERS APU where (APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN) and (LT.LD_TASK_IDN = ?) and APU.USER_NAME = C.NAME and 0 = (SELECT COUNT(*) FROM LD_LDAP_TARGETS LDAP WHERE LDAP.LD_TASK_IDN = ? AND LDAP.APM_POLICY_USERS_IDN = APU.APM_POLICY_USERS_IDN AND LDAP.COMPUTER_IDN = C.COMPUTER_IDN) {0}order by LT.APM_POLICY_USERS_IDN";

        // resolve DN of user groups into machines
        public static string ResolveLDAPUserGroups = "select LT.APM_POLICY_USERS_IDN, C.Computer_Idn from LD_LDAP_TARGETS LT, LDAPUserGroups C, APM_POLICY_USERS APU where (APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN) and (LT.LD_TASK_IDN = ?) and APU.USER_NAME = C.NAME and 0 = (SELECT COUNT(*) FROM LD_LDAP_TARGETS LDAP WHERE LDAP.LD_TASK_IDN = ? AND LDAP.APM_POLICY_USERS_IDN = APU.APM_POLICY_USERS_IDN AND LDAP.COMPUTER_IDN = C.COMPUTER_IDN) {0}order by LT.APM_POLICY_USERS_IDN";

        // delete erroneous records where DEVICENAME and COMPUTERLOCATION does not match that of the computer record they're mapping.
        public static string DeleteChangedComputerCanonicalNames = "delete from APM_POLICY_MACH_NAMES where APM_POLICY_MACH_NAMES_IDN in (select A.APM_POLICY_MACH_NAMES_IDN from APM_POLICY_MACH_NAMES A, Computer C where A.COMPUTER_IDN = C.COMPUTER_IDN and (A.COMPUTERLOCATION <> C.COMPUTERLOCATION or A.DEVICENAME <> C.DEVICENAME))";

        // trim and upper-case the username, consistent with APM_POLICY_MACH_NAMES:
        public static string UpgadePolicyUserCanonicalNames = "update APM_POLICY_USERS set CANONICAL_NAME = UPPER(RTRIM(CANONICAL_NAME))";

        // here is a 'legacy' format that will bypass the need for the canonical name mapping database records.
        public static string TaskMachineResolutionFormat = "select LT.APM_POLICY_USERS_IDN, C.Computer_Idn from LD_LDAP_TARGETS LT, Computer C, APM_POLICY_USERS APU " + 
                                                        "where (APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN) and (LT.LD_TASK_IDN = ?) and (APU.USER_NAME = C.ldapLocation) and " +
                                                        "0 = (SELECT COUNT(*) FROM LD_LDAP_TARGETS LDAP WHERE LDAP.LD_TASK_IDN = ? AND LDAP.APM_POLICY_USERS_IDN = APU.APM_POLICY_USERS_IDN AND LDAP.COMPUTER_IDN = C.COMPUTER_IDN) {0}" +
                                                        "order by LT.APM_POLICY_USERS_IDN";
        
        // Map canonical names the recent format. Upgrades from earlier versions need to use the poll and resolve canonical task
        public static string TaskMachineCanonicalNameResolutionFormat = "select LT.APM_POLICY_USERS_IDN, C.COMPUTER_IDN from LD_LDAP_TARGETS LT, APM_POLICY_USERS APU, APM_POLICY_MACH_NAMES APMN, Computer c " +
                                                        "where APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN and APMN.CANONICAL_NAME = APU.CANONICAL_NAME and c.Computer_Idn = APMN.COMPUTER_IDN " + 
                                                        "and LT.LD_TASK_IDN = ? and 0 = (select COUNT(LD_TASK_IDN) from LD_LDAP_TARGETS ldap where LDAP.LD_TASK_IDN = ? and LDAP.APM_POLICY_USERS_IDN = APU.APM_POLICY_USERS_IDN and LDAP.COMPUTER_IDN = C.Computer_Idn) " + 
                                                        "and (APU.USER_NAME = c.ComputerLocation or APU.CANONICAL_NAME = APMN.CANONICAL_NAME) {0} " + 
                                                        "order by LT.APM_POLICY_USERS_IDN";

        // persist the restart time back on the task.
        public static string SetLastRestartTimeForTask = "update LD_TASK set LAST_RESCHEDULE_TIMET = ? where LD_TASK_IDN = ?";

        //TaskMachineOrphansSql provides a record set that is the inverse of the JOB_ACTIVE query.  The API code consumes these two
        //sql providers, which should agree, to determine how many targeted devices have completed execution of the task.
        public static string TaskMachineOrphansSql = "select APM_POLICY_USERS_IDN, Computer_Idn from LD_LDAP_TARGETS where LD_TASK_IDN = ? and Computer_Idn not in ( "+ 
            "select C.Computer_Idn from LD_TASK_MACHINE TM, LD_LDAP_TARGETS LT, Computer C, APM_POLICY_USERS APU " +
            " where TM.COMPUTER_IDN = LT.COMPUTER_IDN and TM.LD_TASK_IDN = LT.LD_TASK_IDN and TM.COMPUTER_IDN = C.COMPUTER_IDN and APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN " +
            " and ((TM.MAC_STATUS <> ? AND TM.MAC_STATUS <> ?) OR (TM.MAC_RETCODE <> ? AND TM.MAC_RETCODE <> ?) or TM.SOURCE_TYPE <> ? or APU.USER_NAME = C.ldapLocation or APU.USER_NAME = C.PrimaryOwner) and LT.LD_TASK_IDN = ?)";

        public static string TaskMachineOrphansSqlWithCanonicalNames = "select APM_POLICY_USERS_IDN, Computer_Idn from LD_LDAP_TARGETS where LD_TASK_IDN = ? and Computer_Idn not in ( " +
            "select C.Computer_Idn from LD_TASK_MACHINE TM, LD_LDAP_TARGETS LT, Computer C, APM_POLICY_MACH_NAMES APMN, APM_POLICY_USERS APU " +
            " where TM.COMPUTER_IDN = LT.COMPUTER_IDN and TM.LD_TASK_IDN = LT.LD_TASK_IDN and TM.COMPUTER_IDN = C.COMPUTER_IDN and C.COMPUTER_IDN = APMN.COMPUTER_IDN and APU.APM_POLICY_USERS_IDN = LT.APM_POLICY_USERS_IDN " +
            " and ((TM.MAC_STATUS <> ? AND TM.MAC_STATUS <> ?) OR (TM.MAC_RETCODE <> ? AND TM.MAC_RETCODE <> ?) or TM.SOURCE_TYPE <> ? or APU.USER_NAME = C.ldapLocation or APU.USER_NAME = C.PrimaryOwner or APU.CANONICAL_NAME = APMN.CANONICAL_NAME) " +
            " and LT.LD_TASK_IDN = ?)";

        // Classes of Database SQL Statement
        //
        // 1.) Database specific
        public class Oracle
        {
            public static string InsertMissingComputerCanonicalNames = "insert into APM_POLICY_MACH_NAMES select 0 as APM_POLICY_MACH_NAMES_IDN, COMPUTER_IDN, COMPUTERLOCATION, DEVICENAME, UPPER(RTRIM(COMPUTERLOCATION) || '/' || RTRIM(DEVICENAME)) as CANONICAL_NAME from Computer where COMPUTER_IDN not in (select COMPUTER_IDN from APM_POLICY_MACH_NAMES)";
        }

        // 1.) Database specific
        public class SqlServer
        {
            public static string InsertMissingComputerCanonicalNames = "insert into APM_POLICY_MACH_NAMES select COMPUTER_IDN, COMPUTERLOCATION, DEVICENAME, UPPER(RTRIM(COMPUTERLOCATION) + '/' + RTRIM(DEVICENAME)) as CANONICAL_NAME from Computer where COMPUTER_IDN not in (select COMPUTER_IDN from APM_POLICY_MACH_NAMES)";
        }

        public class TaskMachineSql
        {
            // Retrieve all computers currently targetd by the task.  If devices were enrolled in the task,
            // as would be the case for LDAP sites and groups, include them in the list.

            public static string TargetedComputerClause =
                "(select computer_Idn from LD_TASK_MACHINE where Source_Type <> ? and LD_TASK_IDN = ? " +
                    "union " +
                "select M.computer_Idn from LD_TASK_MACHINE M, LD_LDAP_TARGETS L where M.Source_Type = ? and M.LD_TASK_IDN = ? and M.LD_TASK_IDN = L.LD_TASK_IDN and M.COMPUTER_IDN = L.COMPUTER_IDN)";

            public static string UpdateWaitingMachineStatus = "update LD_TASK_MACHINE set MAC_STATUS = ? where LD_TASK_IDN = ? and MAC_STATUS = ? and COMPUTER_IDN in " + TargetedComputerClause;

            public static string UpdateAllMachineStatus = "update LD_TASK_MACHINE set MAC_STATUS = ? where LD_TASK_IDN = ? and COMPUTER_IDN in " + TargetedComputerClause;
        }

    }
}
