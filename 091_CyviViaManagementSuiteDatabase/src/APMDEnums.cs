/*
 * Declares the codes and the dual COM interface used for software policy work. These are query
 * kinds, weekday flags, frequency and policy-type codes stored in the database, attribute and
 * error codes, and IAPMDBAPI. Most listings in the interface are FindFirst/FindNext pairs. A
 * caller starts with FindFirst and keeps calling the matching FindNext while it returns true.
 * FindNext takes no position argument, so the implementing object must keep the enumeration state
 * between calls, and one caller's enumerations run in sequence on that object.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{

    /// <summary>
    /// NONE is 0, so a default-initialized value means no query; the others follow as 1, 2 and 3.
    /// </summary>
    public enum APM_QUERY_TYPE
    {
        NONE = 0,
        DATABASE,
        LDAP,
        DEVICE_GROUP,
        LDAP_QUERY = LDAP,
    }


    /// <summary>
    /// Bit flags, one bit per weekday, from 1 for Sunday to 0x40 for Saturday, combined with OR:
    /// Monday|Wednesday|Friday = 0x2|0x8|0x20 = 0x2A. EVERY is 0xFF and also sets the unused bit
    /// 0x80, so test a single day with AND rather than comparing against 0x7F.
    /// </summary>
    [ComVisible(true)]
    public enum DAY
    {
        SUNDAY = 1,
        MONDAY = 0x2,
        TUESDAY = 0x4,
        WEDNESDAY = 0x8,
        THURSDAY = 0x10,
        FRIDAY = 0x20,
        SATURDAY = 0x40,
        EVERY = 0xFF
    }

    // CAUTION: These two enums hard codes numbers that are stored in the database -- do not change unless you update dbconfig tables
    public enum APMAPI_FREQUENCY
    {
        /// <summary>
        /// Starts at 1, so 0 is not a valid frequency. CLIENT_POL_DATA.polfrequency carries these
        /// codes as a plain int.
        /// </summary>
        RUN_ONCE = 1,
        PERIODIC = 2,
        AS_DESIRED = 3,
        USE_DELIVERY_METHOD = 4,
        // 007's names (aliases after the names they stand for): a policy run once, one run
        // again after its period (the LaunchPad link's), one that follows its delivery method (the
        // default method's).
        ONCE = RUN_ONCE,
        TWICE_A_DAY = PERIODIC,
        OBJECT_TYPE_NOTIFY_SERVICE_ONLY = USE_DELIVERY_METHOD,
        // 097's name for a policy run when the user chooses.
        MANUAL = AS_DESIRED
    }


    public enum APMAPI_POLICY_TYPE
    {
        /// <summary>
        /// USE_DELIVERY_METHOD is 4 here as in APMAPI_FREQUENCY, but the two enums are separate
        /// types and need a cast to move between them.
        /// </summary>
        REQUIRED = 1,
        PREFERRED = 2,
        OPTIONAL = 3,
        USE_DELIVERY_METHOD = 4,
        // 007's names (aliases after the names they stand for).
        Required = REQUIRED,
        Recommended = PREFERRED,
        Optional = OPTIONAL,
        POLICY_PERIODIC = REQUIRED,
        POLICY_CACHE = USE_DELIVERY_METHOD,
        // 097's names for the required policy (the one that is not offered in the portal).
        DALSALOR = REQUIRED,
        APMAPI_GETDEPLIST = REQUIRED,
        // 054's name for the required (enterprise-wide) policy.
        Enterprise = REQUIRED,
        // 036's name.
        APMAPI_POLICY_TYPE_REQUIRED = REQUIRED
    }

    // the reason we need a separate DBAPI_ATTRIBUTE_TYPE type is there are attributes
    // which are valid in api data structures (like integer container id) which can not
    // be used as EA values
    [ComVisible(true)]
    public enum DBAPI_ATTRIBUTE_TYPE
    {
        /// <summary>
        /// Numbered in order: enumeration 0, struct 1, string 2, int 3 and date 4. The commas on
        /// separate lines are only layout.
        /// </summary>
        DBAPI_AT_ENUMERATION	= 0x0,
        DBAPI_AT_STRUCT
            ,
        DBAPI_AT_STRING			// string
            ,
        DBAPI_AT_INT			// integer
            ,
        DBAPI_AT_DATE			// date
    };

    internal enum APMDBAPI_ERROR
    {

        /// <summary>
        /// USER_ERROR is 0x02000000, and the following codes count up from it: APMAPI_EXCEPTION is
        /// 0x02000001 and NO_CONNECTION_AVAILABLE is 0x02000008. Inserting a name in the middle
        /// renumbers every code after it.
        /// </summary>
        USER_ERROR = 0x02000000,

        APMAPI_EXCEPTION,
        TASKAPI_MACHINE_ALREADY_IN_TASK,
        NONE_FOUND,
        INVALID_REGISTRY,
        INVALID_FIND_HANDLE,
        DB_NOT_INITIALIZED,

        TASKAPI_INVALIDOCAID,

        NO_CONNECTION_AVAILABLE
    }


    /// <summary>
    /// Dual interface, so COM clients can call it through IDispatch or the vtable. Methods take
    /// vtable slots in declared order, so adding or reordering them changes the layout that
    /// compiled clients bind to.
    /// </summary>
    [Guid("72481022-FAD2-471b-A78D-A2319D5BD381")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAPMDBAPI
    {
        [MTAThread]
        int AddPolicyConfiguration(POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool ModifyPolicyConfiguration(POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool DeletePolicyConfiguration(int cfgid);

        [MTAThread]
        bool GetPolicyConfiguration(int cfgid, out POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool GetPolicyCfgByName(string sPolicyName, out POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool GetPolicyCfgByGuid(string szGuid, out POLICY_CFG_DATA pCfgData);

        /// <summary>
        /// FindNextPolicyConfiguration takes no argument and continues the enumeration that
        /// FindFirstPolicyConfiguration started.
        /// </summary>
        [MTAThread]
        bool FindFirstPolicyConfiguration(out POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool FindNextPolicyConfiguration(out POLICY_CFG_DATA pCfgData);

        [MTAThread]
        bool AddTargetUser(int poltgid, int userid);

        [MTAThread]
        bool FindFirstTgUser(int poltgid, out USER_APM_DATA apmUserData);

        [MTAThread]
        bool FindNextTgUser(out USER_APM_DATA apmUserData);

        /// <summary>
        /// FindFirstTgUserWithStatus takes a policy id besides the target id, and
        /// FindNextTgUserWithStatus continues that enumeration.
        /// </summary>
        [MTAThread]
        bool FindFirstTgUserWithStatus(int policyid, int poltgid, out USER_APM_DATA_WITH_STATUS apmUserData);

        [MTAThread]
        bool FindNextTgUserWithStatus(out USER_APM_DATA_WITH_STATUS apmUserData);

        [MTAThread]
        bool FindFirstDistTgUser(int poltgid, out USER_APM_DATA pApmUserData);

        [MTAThread]
        bool FindNextDistTgUser(out USER_APM_DATA apmUserData);

        [MTAThread]
        bool DeleteTgUser(int poltgid, int userid);

        [MTAThread]
        bool IsUserOnTarget(int userid, int poltgid);

        [MTAThread]
        bool CloneTgUsers(int oritgid, int newtgid);

        /// <summary>
        /// GetUser, FindFirstPolicyForUserWithComputerIdn and FindFirstPolicyForMachine also return
        /// an int through errRet alongside their bool result.
        /// </summary>
        [MTAThread]
        bool GetUser(string tszDFQUsername, out USER_APM_DATA apmUserData, out int errRet);

        [MTAThread]
        bool GetUserByID(int uId, out USER_APM_DATA apmUserData);

        [MTAThread]
        int AddUser(string fqdn);

        [MTAThread]
        int AddMachine(string fqMachineName);

        [MTAThread]
        bool FindFirstUser(out USER_APM_DATA apmUserData);

        [MTAThread]
        bool FindNextUser(out USER_APM_DATA apmUserData);

        [MTAThread]
        bool DeleteUser(int userid);

        [MTAThread]
        int AddTarget(POLICY_TARGET_DATA polTargetData);

        [MTAThread]
        bool GetTarget(int poltargetid, out POLICY_TARGET_DATA polTargetData);

        [MTAThread]
        bool UpdateTarget(POLICY_TARGET_DATA polTargetData);

        [MTAThread]
        bool DeletePolTarget(int targetid);

        [MTAThread]
        bool PurgePolTargets(int polcfgid);

        [MTAThread]
        bool FindFirstPolTarget(int polcfgid, out POLICY_TARGET_DATA polTargetData);

        [MTAThread]
        bool FindNextPolTarget(out POLICY_TARGET_DATA polTargetData);

        [MTAThread]
        bool IsTgQueryOnPolicy(int polcfgid, int queryid);

        [MTAThread]
        bool IsTgNameOnPolicy(int polcfgid, string szTargetName);

        [MTAThread]
        bool GetLdapServer(int ldapserverid, out LDAP_SERVER_DATA serverData);

        [MTAThread]
        bool DeleteLdapServer(int ldapServerId);

        [MTAThread]
        bool FindNextLdapServer(out LDAP_SERVER_DATA serverData);

        [MTAThread]
        bool FindFirstLdapServer(out LDAP_SERVER_DATA serverData);

        [MTAThread]
        int AddLdapServer(LDAP_SERVER_DATA serverData);

        [MTAThread]
        int AddQuery(QUERY_APM_DATA queryData);

        [MTAThread]
        bool ModifyQuery(QUERY_APM_DATA queryData);

        [MTAThread]
        bool FindFirstQuery(out QUERY_APM_DATA queryData);

        [MTAThread]
        bool FindNextQuery(out QUERY_APM_DATA queryData);

        [MTAThread]
        bool DeleteQuery(int queryid);

        [MTAThread]
        bool GetQuery(int queryid, out QUERY_APM_DATA queryData);

        [MTAThread]
        bool GetQueryByName(string name, out QUERY_APM_DATA queryData);

        [MTAThread]
        int ConvertDbQueryToApmQuery(int queryIdn);

        [MTAThread]
        string GetConsoleUserNameFromID(int consoleUserIdn);

        [MTAThread]
        int ConvertDeviceGroupToApmQuery(int deviceGroupIdn);

        [MTAThread]
        bool FindFirstPolicyForUser(int user_dbid, out CLIENT_POL_DATA polClientData);

        [MTAThread]
        bool FindFirstPolicyForUserWithComputerIdn(int user_dbid, int computer_dbid, out CLIENT_POL_DATA polClientData, out int errRet);

        [MTAThread]
        bool FindNextPolicyForUser(out CLIENT_POL_DATA polClientData);

        [MTAThread]
        bool FindFirstPolicyForLDAPQuery(int query_dbid, out CLIENT_POL_DATA pPolClientData);

        [MTAThread]
        bool FindFirstPolicyForDBQuery(int query_dbid, out CLIENT_POL_DATA pPolClientData);

        /// <summary>
        /// A single FindNextPolicyForQuery follows both FindFirstPolicyForLDAPQuery and
        /// FindFirstPolicyForDBQuery.
        /// </summary>
        [MTAThread]
        bool FindNextPolicyForQuery(out CLIENT_POL_DATA pPolClientData);

        [MTAThread]
        bool DeleteTgMachine(int poltgid, int object_root_idn);

        [MTAThread]
        bool FindFirstTgMachine(int poltgid, out MACH_APM_DATA pApmMachData);

        [MTAThread]
        bool FindNextTgMachine(out MACH_APM_DATA pTgData);

        [MTAThread]
        bool FindFirstTgMachineWithStatus(int policyid, int poltgid, out MACH_APM_DATA_WITH_STATUS apmMachData);

        [MTAThread]
        bool FindNextTgMachineWithStatus(out MACH_APM_DATA_WITH_STATUS apmMachData);

        [MTAThread]
        bool IsMachineInUsersScope(int deviceid, int consoleuserid);

        [MTAThread]
        bool GetMachineInfo(int root_idn, out MACH_APM_DATA macData);

        [MTAThread]
        bool IsMachineOnTarget(int machid, int tgid);

        [MTAThread]
        bool AddTargetMachByObjId(int poltgid, int objRootId);

        [MTAThread]
        bool CloneTgDevices(int oritgid, int newtgid);

        [MTAThread]
        bool FindFirstStatusFromCfg(int polcfgid, out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindFirstStatusFromCfgInScope(int polcfgid, int consoleUserID, out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindFirstStatusFromMach(int object_root_idn, out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindFirstStatusFromUser(int user_dbid, out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindNextStatusFromCfg(out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindNextStatusFromUser(out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindNextStatusFromMach(out POLICY_STATUS polStatus);

        [MTAThread]
        bool FindPolicyStatus(int machId, int polCfgId, int userId, out POLICY_STATUS polStatus);

        [MTAThread]
        int AddPolicyStatus(POLICY_STATUS polStatus);

        [MTAThread]
        bool UpdatePolicyStatus(POLICY_STATUS polStatus);

        [MTAThread]
        bool DeletePolTgUsers(int poltgid);

        [MTAThread]
        bool DeletePolTgMachines(int poltgid);

        [MTAThread]
        bool FindFirstTargetedQuery(out QUERY_TGT_APM_DATA queryData);

        [MTAThread]
        bool FindNextTargetedQuery(out QUERY_TGT_APM_DATA queryData);

        [MTAThread]
        bool FindFirstPolicyForMachine(int obj_root_idn, out CLIENT_POL_DATA polClientData, out int errRet);

        [MTAThread]
        bool FindNextPolicyForMachine(out CLIENT_POL_DATA polClientData);

        /// <summary>
        /// GetMachines and GetDeviceGroupMachines hand back computer ids as an out array with an
        /// int result, rather than as a FindFirst/FindNext pair.
        /// </summary>
        [MTAThread]
        int GetMachines(int dbQueryId, out int[] computerIds);

        [MTAThread]
        int GetDeviceGroupMachines(int groupId, out int[] computerIds);

        [MTAThread]
        bool GetLDAPAssociatedDistributionTaskIds(int ignore, int ldapQueryId, out int[] taskIds);

        [MTAThread]
        string GetTaskNameFromId(int taskId);

        // This function is used by policy target handling code that needs to
        // find which policies the specified ldap query targets down to
        [MTAThread]
        string[] FindPoliciesForLdapQueryTurbo(int ldapQueryId);

        [MTAThread]
        void UpdateLdapObject(USER_APM_DATA ldapObject);

        [MTAThread]
        bool IsExtendedQuery(int queryId);
    }


    // struct attribute codes
    [ComVisible(true)]
    public enum ATTRVAL
    {

        /// <summary>
        /// Starts at 1 and counts up, so MONITORSETTINGS is 2 and TCPIP_ADDRESS is 12.
        /// </summary>
        SUBNETMASK = 1,

        MONITORSETTINGS,
        MONITORSETTINGS2,

        DEVICENAME,
        POLLTIME,
        AMSSETTINGS,
        TIMEOUT,
        RETRIES,
        STATE,

        TCPIPSUBNETMASK,
        MAC_ADDRESS,
        TCPIP_ADDRESS

    }

    /// <summary>
    /// The default value is SqlServer (0). Unlike DbConnection, which only has an isOracle flag,
    /// this also names MySql.
    /// </summary>
    public enum DatabaseType
    {
        SqlServer,
        Oracle,
        MySql,
        // The names 071 and 074 use (aliases after the names they stand for): 074 names the
        // engines by their client, OLE DB for Oracle and SqlClient for SQL Server.
        SQLServer = SqlServer,
        MySQL = MySql,
        SqlClient = SqlServer,
        OleDb = Oracle
    };
}
