/*
 * Holds the shared value types of the software distribution layer: enums whose numbers are stored
 * or passed across COM, a sequential-layout struct for multicast options, and a small credential
 * provider interface. Most members carry explicit values, so the numbers, not the declaration
 * order, are the contract. Changing one changes how stored rows and callers read it.
 */
using System.Data.SqlClient;
using System.Runtime.InteropServices;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SmtpEmail;
using CyviVia.Scheduler.Interfaces;
using CyviVia.Shared.RAXfer;

using TaskMachineStatus = CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskMachineStatus;
using OverallTaskStatus = CyviVia.ManagementSuite.SoftwareDistribution.Business.OverallTaskStatus;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
public interface IAuthProvider
    {
        bool GetHttpAuthCredentils(string url, out string username, out string password);
    }

    public enum HelpTopics
    {
        ScheduledTasks = 0,
        DistributionPackages = 1,
        DeliveryMethods = 2,
        DirectoryManager = 3,
        LDAPTargets = 4,
        LDAPQueries = 5,
        Unknown = 6,
    }
    public enum DELIVERY_METHODS
    {
        UNKNOWN = 0,
        MULTICAST = 1,
        PUSH_AND_PULL = 2,
        PUSH = 3,
        PULL = 4,
        // 038's name for the policy (pull) delivery of a legacy optional policy.
        OPTIONAL = PULL,
        // 097's names: a policy-supported push is pushed and then left for pull; policy and
        // provisioning packages are pulled.
        DELIVERY_METHODS_MULTICAST = MULTICAST,
        DELIVERY_METHODS_POLICY_BASED = PUSH_AND_PULL,
        DELIVERY_METHODS_PUSH = PUSH,
        DELIVERY_METHODS_PULL = PULL,
        PolicyPackage = PUSH_AND_PULL,
        PullPackage = PULL,
        ProvPackage = PULL,
        // 054's name for the policy-supported push of software distribution.
        SOFTWARE_DISTRIBUTION = PUSH_AND_PULL,
        // 036's names: the console's four kinds, the policy-supported push and the policy (pull).
        ldMulticast = MULTICAST,
        ldPushAndPull = PUSH_AND_PULL,
        ldPush = PUSH,
        ldPull = PULL,
        SUPPORTEDPUSH = PUSH_AND_PULL,
        POLICY = PULL,
        // 036's names: a task's default method is pushed at once; its two pullable kinds are the
        // policy-supported push (the push notifies, the device pulls) and the policy (pull);
        // peer download and custom script methods are kinds of their own that no method here has.
        ASAP = PUSH,
        PULL_NOTIFY = PUSH_AND_PULL,
        PULL_SYNC = PULL,
        SUPERPEER = 5,
        CUSTOM_SCRIPT = 6,
        // 037's names.
        NONE = UNKNOWN,
        Multicast = MULTICAST,
        PushAndPull = PUSH_AND_PULL,
        Push = PUSH,
        Pull = PULL,
    }
    
    public enum REBOOT_OPTIONS
    {
        NEVER = 0,
        IF_NEEDED = 1,
        ALWAYS = 2,
        // The default delivery method's choice: reboot if needed, the user choosing when.
        DEFER_TO_USER = IF_NEEDED,
        // 097's names: never, or a forced reboot once the install is done.
        Never = NEVER,
        OneMinute = ALWAYS,
        // 036's name.
        ONLY_IF_REQUIRED = IF_NEEDED
    }
    
    public enum VIEW_FILTERS
    {
        Unfiltered = 0,
        My = 1,
        Public = 2,
        All = 3,
        User = 4,
        Group = 5,
        Published = 6,
        NonPublished = 7,
        // 080's names (aliases after the names they stand for), and its two combined views; 036's
        // package pages ask under Published for one owner's packages of one folder, 080's view of
        // the owner's packages that takes a folder.
        VIEW_MY_PACKAGES = My,
        VIEW_PUBLIC_PACKAGES = Public,
        VIEW_ALL_PACKAGES = All,
        VIEW_MY_PACKAGES_AND_PUBLIC_PACKAGES = Published,
        VIEW_NONPUBLISHED_PACKAGES = NonPublished,
        VIEW_WATCHED_FOLDER_PACKAGES = 8,
        VIEW_MY_PACKAGES_AND_PUBLIC_PACKAGES_AND_TEAMS = 9,
        // 054's name for every visible method, whoever owns it.
        VISIBLE = All,
        // 036's names for the package and delivery method views: the user's own (or a team's),
        // the public ones and everyone's.
        Mine = My,
        MyPackages = My,
        MY_METHODS = My,
        PUBLIC = Public,
        PublicPackages = Public,
        PUBLIC_PACKAGES = Public,
        PUBLIC_METHODS = Public,
        ALL = All,
        AllUsers = All,
        AllPackages = All,
        ALL_METHODS = All,
        UserPackages = User,
        USER_PACKAGES = User,
        USER_OR_USER_GROUP = User,
        FilterPublished = Published,
        SELF = My,
        // 036's names: a team's (group's) view beside the user's own, the everyone's view of
        // the package tool's root, the packages of one owner and folder a dependency may name,
        // a flag its task page adds to the published filter (nothing more here), and the
        // recycle bin, a folder of its own where nothing may be pasted.
        Common_grouping = Group,
        SUBSCRIBED_PACKAGES = All,
        FILTERS_PCFONLY = My,
        FilterProvides = Unfiltered,
        RECYCLEBIN = 10
    }
    
    public enum TYPES
    {
        UNKNOWN = 0,
        MACINTOSH = 1,
        MSI = 2,
        ESWD = 3,
        GENERIC_EXE = 4,
        BATCH_FILE = 5,
        LINUX = 6,
        THINSTALL = 7,
        WINDOWS_SCRIPT = 8,
        POWERSHELL = 9,
        /// <summary>
        /// ALL and ALL_LDSM sit far outside the range of real package types. PackageItemCache
        /// treats ALL as a wildcard matching every type in a group, and PackageCacheItem defaults
        /// to it.
        /// </summary>
        ALL = 3502,
        ALL_LDSM = 3503,
        /// <summary>
        /// The return code template a policy carries with it: never stored on its own.
        /// </summary>
        POLICY = 3504,
        // 080's names for the group types it expands.
        NEIGHBORHOOD_TYPES = ALL,
        // 037's names (its package-type strings SWD, EXEC, BATCH, MAC, LINUX).
        NONE = UNKNOWN,
        UPDATE = ESWD,
        EXEC = GENERIC_EXE,
        BATCH = BATCH_FILE,
        MACPKG = MACINTOSH,
        LINUXPKG = LINUX,
        NEIGHBORHOOD_SERVER_MANAGER_TYPES = ALL_LDSM,
        // 038's names for the legacy package kinds.
        SDCLIENT = ESWD,
        EXE = GENERIC_EXE,
        MAC_PKG = MACINTOSH,
        // 097's names. Its MSP (the MSI packages its heal, background and run-from-source options
        // are for) and LD_TRANSFORM (the suite's own package) are MSI and ESWD; there is no OS
        // deployment package type here (TYPES_OSD).
        TYPES_OSD = UNKNOWN,
        TYPES_MSI = MSI,
        TYPES_LD_TRANSFORM = ESWD,
        TYPES_BAT = BATCH_FILE,
        BAT = BATCH_FILE,
        BatchFile = BATCH_FILE,
        Executable = GENERIC_EXE,
        MSP = MSI,
        VIRTUAL = THINSTALL,
        LD_VIRTUAL = THINSTALL,
        VLIC = THINSTALL,
        WSH = WINDOWS_SCRIPT,
        PowerShell = POWERSHELL,
        // 036's names (aliases after the names they stand for); its "any type" and "all
        // distributable packages" are the ALL wildcard.
        Linux = LINUX,
        TYPE_LINUX = LINUX,
        PACKAGE_TYPE_LINUX = LINUX,
        Macintosh = MACINTOSH,
        TYPE_MAC = MACINTOSH,
        WINDOWSINSTALLER = MSI,
        MSI_PACKAGE = MSI,
        Batch = BATCH_FILE,
        GenericPC = GENERIC_EXE,
        GenericExe = GENERIC_EXE,
        EXE_PACKAGE = GENERIC_EXE,
        LDVirtualApp = THINSTALL,
        VirtualApp = THINSTALL,
        WindowsScript = WINDOWS_SCRIPT,
        PowerShellScript = POWERSHELL,
        POWERSHELL_PACKAGE = POWERSHELL,
        All = ALL,
        AnyType = ALL,
        TYPE_PACKAGES = ALL,
        ALL_DISTRIBUTABLE_PACKAGES = ALL,
        MAC = MACINTOSH,
        // 036's names: the windows script package of its New menu, the executable (an execute
        // command package, the one with UAC elevation), the Linux package (whose dependencies
        // name the libraries it needs), and the return code templates of inventory scans and
        // patch updates (templates only, never packages).
        ScriptPackage = WINDOWS_SCRIPT,
        ExecuteCommand = GENERIC_EXE,
        Package_Reference = LINUX,
        SOFTWARE_INVENTORY = 3505,
        PATCH_UPDATES = 3506,
        WINDOWSSCRIPTHOST = WINDOWS_SCRIPT
    }

    #region TaskMachineStatus DB values
    /// <summary>
    /// Declaration order differs from value order, so compare by value; Waiting is 0 though it is
    /// listed fifth.
    /// </summary>
    public enum TaskMachineStatus
    {
        Done = 2,
        Failed = 3,
        Canceled = 8,
        Busy = 9,
        Waiting = 0,
        Active = 4,

        FailedRetrying = 11,
        /// <summary>
        /// All has no explicit value, so it takes one more than FailedRetrying = 11, which makes it
        /// 12. Inserting a member above it or moving it changes that number.
        /// </summary>
        All,
        // 036's names for its target groups: active, pending, completed, and failed.
        Checked = Active,
        Unchecked = Waiting,
        Completed = Done,
        TaskMachineStatus_FailedDownload = Failed
    }
    #endregion

    #region Overall status DB values
    /// <summary>
    /// Values are sparse, 3, 7, 12 and 15. Casting any other int still succeeds and yields an
    /// unnamed value.
    /// </summary>
    public enum OverallTaskStatus
    {
        Failed = 3,
        AllMachinesFailed = 7,
        ExceptionOccured = 15,
        AvailableForPull = 12,
    }
    #endregion

    public enum TARGET_TYPES
    {
        UNKNOWN = 0,
        QUERY = 1,
        LADP_QUERY = 2,
        CLIPBOARD = 3,
        TARGET_KART = 4,
        LDAP_KART = 5,
    }

    public enum BANDWIDTH
    {
        ANY = 0,
        WAN = 1,
        LAN = 2,
        NO_LIMIT = ANY,
        // 097's names for the bandwidth a package needs: high (LAN) or medium (WAN).
        HIGH = LAN,
        MED = WAN,
        // 036's names: no network requirement, any non-dial-up connection, a high-speed one.
        BANDWIDTH_NONE = ANY,
        BANDWIDTH_ANY = WAN,
        BANDWIDTH_HIGH = LAN
    }

    public enum TIMEOUT_PERIOD
    {
        SECONDS = 0,
        MINUTES = 1,
        HOURS = 2,
        // 038's name for a message with no timeout unit of its own.
        NONE = SECONDS
    }

    public enum DOMAIN_DISCOVERY
    {
        //Executes discovery of multicast domain representatives
        DISCOVER = 0,

        //Executes discovery of multicast domain representatives and saves each representative's subnet and peer id
        DISCOVER_AND_SAVE_RESULTS = 1,

        //Uses the results of past discoveries
        USE_SAVED_RESULTS = 2,
        // 097's names: discovery off (the saved domains), or on and saved.
        DOMAIN_DISCOVERY_DISABLE = USE_SAVED_RESULTS,
        DOMAIN_DISCOVERY_ENABLE_SAVE = DISCOVER_AND_SAVE_RESULTS,
        // 036's names: discover, discover and save, use the saved results.
        DO = DISCOVER,
        SAVE = DISCOVER_AND_SAVE_RESULTS,
        SAVED = USE_SAVED_RESULTS
    }

    public enum Relationships
    {
        Dependent = 0,
        Conflict = 1,
        // 036's name of a package's dependencies.
        DEPENDENCIES = Dependent
    }

    public enum SourceType : int
    {
        DatabaseQuery = 1,
        DeviceGroup = 3,
        LDAPQuery = 2,
        SingleTarget = 4,
        StatusOnly = 5,
        LDAPObject = 100,
        // The source type of a directory object added singly: 091's AddLdapObject takes it as the single target's (4).
        LdapObject = SingleTarget,
        LDAPQUERY = LDAPQuery
    }

    public enum FileReplJobTypeEnum
    {
        All = 0,
        Past = 1,
        Current = 2,
        Future = 3,
        NotScheduled = 4,
        // The names 003 reads the job kinds by: its job tree's two nodes are all jobs (current,
        // future, not scheduled) and the past ones; a job row shown by its assigned replicator is Active.
        History = Past,
        Active = 5,
        Replicate = All,
        Preferred_Servers = All,
        Standard = Past
    }
    public enum ReplicatorResultEnum
    {
        None = 0,
        Connecting = 1,
        Browsing = 2,
        Copying = 3,
        Succeeded = 4,
        Cancelled = 5,
        Paused = 6,
        Failed = 7,
        Queued = 8
    }

    public enum ReplicatorActionEnum
    {
        Continue = 0,
        Pause = 1,
        Cancel = 2
    }

    public enum RUN_AS
    {
        System = 0,
        User = 1,
        // 097's name for no run-as account given (the system account).
        Unspecified = System,
        // 036's names.
        LocalSystem = System,
        LoggedInUser = User
    }

    public enum TaskState
    {
        Active = 0,
        Succeeded = 1,
        Failed = 2,
        Pending = 3,
        UnScheduled = 4,
        Apm = 5
    }

    public enum TaskType
    {
        /// <summary>
        /// Values are implicit, 0 for AllScheduledTasks through 5 for AllPolicyTasks, so reordering
        /// members renumbers them.
        /// </summary>
        AllScheduledTasks,
        MyTasks,
        PublicTasks,
        AllTasks,
        UserTasks,
        AllPolicyTasks
    }

    public enum PackageProgressOption
    {
        /// <summary>
        /// Each value is a separate bit, so options can be combined with bitwise OR. Without
        /// FlagsAttribute, ToString prints a combination such as 3 as the bare number.
        /// </summary>
        HideFeedback = 0x1,
        DisplayProgress = 0x2
    }

    public enum TimeoutAction
    {
        DeployPackage,
        Snooze,
        Cancel,
        // 097's name.
        Deploy = DeployPackage,
        // 036's names: cancel, force the install, defer it.
        CANCEL = Cancel,
        FORCE = DeployPackage,
        DEFER = Snooze
    }

    public enum TestingModes
    {
        None,
        UNC,
        HTTP,
        BOTH,
    }

    // Struct mapped to multicastdata table record
    [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MULTICAST_OPTIONS_DATA
    {
        /// <summary>
        /// Sequential layout ties the unmanaged layout to field order, so inserting or reordering
        /// fields shifts the offsets native code sees. The bool field marshals as a 4-byte Win32
        /// BOOL by default.
        /// </summary>
        public int multicastIdn;
        public int DomainDiscoveryOption;
        public int MaxThreads;
        public int FailedMachineLimit;
        public int DaysInCache;
        public int DaysInCacheOnRep;
        public int WANMinSleep;
        public int WANMaxSleep;
        public int LocalMinSleep;
        public int LocalMaxSleep;
        public bool MCRepWakeOnLAN;
        public int WakeOnLANSleep;
    }

    public enum HEAL_OPTIONS
    {
        /// <summary>
        /// Single-bit values like PackageProgressOption, so they can be combined with bitwise OR.
        /// </summary>
        HEAL = 0x1,
        FULL_REINSTALL = 0x2,
        USER_DECIDE = 0x4,
        // 097's names (its HealOptions): verify means the /Ah- switch (038 reads /Ah- as 2), and a
        // heal the user decides on needs no switch.
        Verify = FULL_REINSTALL,
        Enabled = USER_DECIDE
    }

    /// <summary>
    /// 036's names of the heal options an ESWD package offers (HEAL_OPTIONS bits).
    /// </summary>
    public enum ESWDOptions
    {
        Repair = HEAL_OPTIONS.HEAL,
        Reinstall = HEAL_OPTIONS.FULL_REINSTALL,
        UserChoice = HEAL_OPTIONS.USER_DECIDE
    }
}
