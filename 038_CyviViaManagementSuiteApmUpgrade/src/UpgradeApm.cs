/*
 * Converts legacy policy configurations, read through a COM API, into software-distribution
 * packages, delivery methods and scheduled tasks. The static entry points set the shared logging
 * flag and create an Apm85Upgrader with its API object. Init must run first, because it supplies
 * the task-configuration id that every task uses. Each configuration then goes through the
 * instance UpgradeOne. UpgradeOne parses the command line into one package and one method, then
 * creates one task per target that has not been upgraded yet, copying over queries, machines, LDAP
 * targets and status. Static fields hold the progress callback, the logging flag and the table of
 * invalid primary files, and all upgrader instances share them.
 */
using System;
using System.Collections;
using System.Data;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

using Interop.DRMANAPILib;

namespace CyviVia.ManagementSuite.ApmUpgrade
{
    /// Main class providing the APM upgrade implenatation
    public class UpgradeApm
    {
        /// <summary>
        /// Optional receiver of progress reports. While it is null, ReportProgress does nothing. It
        /// is static, so every upgrader in the process reports to the same callback.
        /// </summary>
        static IUpgradeApmProgress _progress = null;
        public static IUpgradeApmProgress ProgressCallback{set {_progress = value;}}

        static private void ReportProgress(int policyIndex, int policyCount)
        {
            if(_progress != null) _progress.ReportPolicyProgress(policyIndex, policyCount);
        }

        /// <summary>
        /// Static flag that both entry points set from their bLogConversion argument. It gates
        /// LogMsg, the target log line and the per-task log lines. Direct Log.LogMessage calls
        /// write whether or not it is set.
        /// </summary>
        static bool _bDoLog;

        static private void LogMsg(string msg)
        {
            if((UpgradeApm._bDoLog)) ManagementSuite.Log.LogMessage(msg);
        }

        /// <summary>
        /// string.Format runs before the flag check in the other overload, so the message is
        /// formatted even when logging is off.
        /// </summary>
        static private void LogMsg(string fmt, params object [] args)
        {
            LogMsg(string.Format(fmt, args));
        }

        //--- Core implenatation classes ---

        // Do the upgrade inside a class so we can subclass and override parts of it
        public class Apm85Upgrader
        {
            /// <summary>
            /// COM API used to enumerate configurations, targets, machines, users, statuses and
            /// LDAP servers. It must be assigned before Init or UpgradeOne is called.
            /// </summary>
            APMAPI          _apmApi;
            /// <summary>
            /// Set by Init and copied into every task by FillTask, so Init has to succeed before
            /// any UpgradeOne call.
            /// </summary>
            protected int       _taskCfgIdn;
            /// <summary>
            /// Filled while parsing the command line (the /p switch or the legacy branch) and later
            /// copied to the package's PrimaryFile and logged. These fields live on the upgrader,
            /// so they carry over from one policy to the next.
            /// </summary>
            protected string    _pkgFullPath;
            protected string    _pkgHash;
            /// <summary>
            /// Set per policy in FillPackageAndMethod, and false for Mac packages. When it is true,
            /// UpgradeOne skips CompleteMethod, so the method keeps no legacy type or frequency
            /// values.
            /// </summary>
            protected bool      _bLegacy;
            /// <summary>
            /// Id of the most recently created task. CreateTask overwrites it for every target, and
            /// the static UpgradeOne returns it.
            /// </summary>
            int             _taskIdn;
            bool            _bForcePublic;
            /// <summary>
            /// A value of zero or less means no console user was given. UpgradeOne then uses owner
            /// 1 for stub targets and methods and skips adding the package to a group.
            /// </summary>
            int             _consoleUserIdn;

            public APMAPI APMApi         {get {return _apmApi;} set{_apmApi = value;}}
            public int TaskIdn           {get{return _taskIdn;}}
            public bool ForcePublic      {get{return _bForcePublic;} set {_bForcePublic = value;}}
            public int ConsoleUserIdn    {get {return _consoleUserIdn; } set { _consoleUserIdn = value; }}

            /// <summary>
            /// Each read builds a new array, so a caller can change the returned array without
            /// affecting later reads.
            /// </summary>
            public string[] PackageColumns85
            {get{ return new string[10] {
                                            "TYPE", "NAME", "DESCRIPTION", "PACKAGE_FILES_HASH_IDN",
                                            "INSTALL", "COMMAND_LINE", "HEAL_OPTIONS", "BACKGROUND",
                                            "PRE_REQ_QUERY_IDN", "PACKAGE_GUID"};}}

            string[] MethodColumns85
            {get{ return new string[31] {
                    "Type", "Name", "Description", "BandwidthOptions", 
                    "HideAllFeedback", "AllowCancel", "ShowFullUI", "OnlyDownloadFromPeer", 
                    "UseDynamicBandwidth", "MinDynamicBandwidth", "PeerPacketDelay", "SourcePacketDelay", 
                    "RebootOption", "DelayUntilLogin", "AllowUserDelay", "UseCustomMessage", "CustomMessage", 
                    "CustomMessageTimeout", "MaxDistThreads", "APMType", "APMFrequency", "APMPeriodicPeriod",
                    "OSDowngrade", "ClientDowngrade", 
                    "DiscoveryRetries", "DiscoveryTimeout", "SubnetBroadcastTimeout", "IsSubnetBroadcastDisabled", "IsDNSWINSLookupDisabled", 
                    "DiscoveryMethod", "SADPercentage" };}}

            string[] TaskColumns85
            { get { return new string[20] {
                    "TASK_NAME", "LD_TASK_CONFIG_IDN", "TASK_STATUS", "TASK_WAKE_MACHINES",
                    "NEXT_START", "LAST_MODIFIED", "LAST_START", "LAST_END",
                    "LAST_STATUS", "DAY_WEEK_FLAGS", "DAY_MONTH_FLAGS", "MAX_RETRIES",
                    "TIMES_TRIED", "CONSOLEUSER_IDN", "DELIVERYMETHOD_IDN", "PACKAGE_IDN",
                    "RESCHEDULE_TYPE", "QUERY_IDN", "QUERY_TYPE", "ISPUBLIC"
                };
            }}

            /// <summary>
            /// Turns the numeric policy type into a label for the target log line. Value 3 gives
            /// OPTIONAL, which matches the stub target that UpgradeOne creates, and any unlisted
            /// value gives an empty string.
            /// </summary>
            private string GetTGType(int poltype)
            {
                switch(poltype)
                {
                    case   1: return "REQUIRED";
                    case   2: return "PREFERRED";
                    case   3: return "OPTIONAL";
                    case   4: return "USE_DELIVERY_METHOD";
                    default : return "";
                }
            }

            /// <summary>
            /// Same mapping as GetTGType but for the frequency. Value 3 gives AS_DESIRED, as used
            /// by stub targets, and unlisted values give an empty string.
            /// </summary>
            private string GetTGFreqency(int polfreq)
            {
                switch(polfreq)
                {
                    case   1: return "RUN_ONCE";
                    case   2: return "PERIODIC";
                    case   3: return "AS_DESIRED";
                    case   4: return "USE_DELIVERY_METHOD";
                    default : return "";
                }
            }

            private void LogAPMTarget(POLICY_TARGET_DATA polTargetData)
            {
                // Returning here skips both label lookups when logging is off.
                if((!UpgradeApm._bDoLog)) return;

                string polType  = GetTGType(polTargetData.poltype);
                string polFreq  = GetTGFreqency(polTargetData.polfreq);

                UpgradeApm.LogMsg("    TARGET: ID={0}; Name={1}; Type={2}; Freq={3}", polTargetData.poltgid, polTargetData.szPolName, polType, polFreq);
            }

            /// <summary>
            /// Label used only in the CREATED PACKAGE log line. Every type except the three listed,
            /// MAC_PKG included, logs as UNKNOWN.
            /// </summary>
            private string GetPackgeType(TYPES pkgType)
            {
                switch(pkgType)
                {
                    case TYPES.SDCLIENT   : return "ESWD";
                    case TYPES.MSI        : return "MSI";
                    case TYPES.EXE        : return "GENERIC_EXE";
                    default               : return "UNKNOWN";
                }
            }

            private TYPES GetType(string type)
            {
                // The checks are case-insensitive substring tests in a fixed order, so the first
                // match wins. "ESWD MSI" gives SDCLIENT, "Uninstall Patch" gives EXE, and
                // "Macintosh Package" gives UNKNOWN.
                type = type.ToLower();
                if(type.IndexOf("eswd") >= 0)           return TYPES.SDCLIENT;
                else if(type.IndexOf("msi") >= 0 )      return TYPES.MSI;
                else if((type.IndexOf("executable") >= 0)
                     || (type.IndexOf("scan") >= 0)
                     || (type.IndexOf("repair") >= 0)
                     || (type.IndexOf("reboot") >= 0)
                     || (type.IndexOf("uninstall patch") >= 0)) return TYPES.EXE;
                else return TYPES.UNKNOWN;
            }

            private bool IsLegacyExe(string cmdLine)
            {
                // Any command line that does not mention sdclient.exe, in any letter case, counts
                // as legacy. "C:\x\SDClient.exe /p=a" is not legacy, while "setup.exe /q" is.
                cmdLine = cmdLine.ToLower();
                return (cmdLine.IndexOf("sdclient.exe") < 0);
            }

            private void ProcessOneCommand(string cmd, string cmdValue, ref Package pkg, ref DeliveryMethod method)
            {
                // Switch names are compared in lower case, and values are kept as given except for
                // /bw. Unknown switches are ignored. The numeric switches use Convert.ToInt32,
                // which throws on non-numeric text. Parsing runs from FillPackageAndMethod before
                // UpgradeOne's try block, so such an exception leaves the instance UpgradeOne and
                // reaches its caller.
                cmd = cmd.ToLower();
                switch(cmd)
                {
                    case "all":                                 pkg.Install = false;            break;
                    case "ab":                                  pkg.Background = false;         break;
                    case "ac":                                  method.AllowCancel = false;     break;
                    case "ah+":                                 pkg.HealOptions = 1;            break;
                    case "ah-":                                 pkg.HealOptions = 2;            break;
                    case "an":                                  method.HideAllFeedback = true;  break;
                    case "bw":
                    {
                        cmdValue = cmdValue.ToLower();
                        // Only wan or lan changes the bandwidth option. Any other value leaves the
                        // option as it was.
                        if     (cmdValue == "wan") method.BandwidthOption = BANDWIDTH.WAN;
                        else if(cmdValue == "lan") method.BandwidthOption = BANDWIDTH.LAN;
                    }   break;
                    case "cmds":                                pkg.CommandLine = cmdValue;     break;
                    case "delay":
                    {
                        int               	nTimeout = 0;  
                        TIMEOUT_PERIOD  timeoutPeriod = TIMEOUT_PERIOD.NONE;
                        method.AllowUserDelay     = true;
                        // The method's helper splits the single /delay value into a timeout and a
                        // period, and both are then stored. AllowUserDelay is set even when the
                        // value is zero.
                        method.CustomMessageTimeoutAndPeriod(System.Convert.ToInt32(cmdValue), ref nTimeout, ref timeoutPeriod);
                        method.CustomMessageTimeoutPeriod = timeoutPeriod;
                        method.CustomMessageTimeout       = nTimeout;
                    }   break;
                    case "dprompt":                             method.UseCustomMessage  = true; method.CustomMessage = cmdValue; break;
                    case "exe":                                 pkg.Type        = TYPES.EXE;    break;
                    case "msi":                                 pkg.Type        = TYPES.MSI;    break;
                    case "fui":                                 method.ShowFullUI = true;       break;
                    case "g":                                   pkg.Guid        = cmdValue;     break;
                    case "hash":                                _pkgHash        = cmdValue;     break;    // Special from old style source policy push
                    case "l":                                   method.OnlyDownloadFromPeer = true; break;
                    case "lanpps":                              method.PeerPacketDelay = System.Convert.ToInt32(cmdValue); break;
                    case "login":                               method.DelayUntilLogin     = true; break;
                    case "n":                                   method.RebootOption        = REBOOT_OPTIONS.NEVER; break;
                    // This full path later becomes the package's PrimaryFile and appears in the
                    // File Hash log line.
                    case "p":                                   _pkgFullPath    = cmdValue;     break;
                    case "polite":
                        method.UseDynamicBandwidth = true;
                        method.MinDynamicBandwidth = System.Convert.ToInt32(cmdValue);
                        break;
                    case "r":                                   method.RebootOption        = REBOOT_OPTIONS.ALWAYS; break;
                    case "wanpps":                              method.SourcePacketDelay = System.Convert.ToInt32(cmdValue); break;
                }
            }

            // For parsing the old sdclient command lines
            private void ParseSDClientCmdLine(string cmdLine, ref Package pkg, ref DeliveryMethod method)
            {
                // Example: for sdclient.exe /p="\\s\a b.msi" /n, a space is appended and the
                // search finds " /" before p. The name scan stops at '=' and gives "p". The quote
                // sets the stop character, so the value becomes \\s\a b.msi. The scan then resumes
                // at the closing quote, finds " /n", and the name runs to the appended space with
                // an empty value.
                string cmd, cmdValue;
                int index = 0;

                cmdLine += ' ';                                 // Delimits the last command
                
                // SDCLIENT is only the default here. A later /exe or /msi switch overrides it
                // through ProcessOneCommand.
                pkg.Type = TYPES.SDCLIENT;

                // A switch starts only at a slash preceded by a space, so slashes inside paths
                // such as a/b/c are not treated as switches.
                while((index = cmdLine.IndexOf(" /", index)) >= 0)
                {
                    index += 2;

                    int endIndex = index+1;                     // Command must be > 1 chars

                    // The name ends at the first space, '=', NUL character or the end of the
                    // string.
                    while((endIndex < cmdLine.Length) 
                        && (' ' != cmdLine[endIndex]) 
                        && ('=' != cmdLine[endIndex])
                        && (0   != cmdLine[endIndex])) endIndex++;

                    cmd = cmdLine.Substring(index, endIndex-index);
                    
                    // When no '=' follows the name, the switch is a flag and gets an empty value.
                    if((endIndex >= cmdLine.Length) || ('=' != cmdLine[endIndex]))
                        cmdValue = "";
                    else
                    {
                        index = endIndex+1;                                 // Skip '='
                        char stopChar = (cmdLine[index] == '"'? '"' : ' '); // Values may be bracketed with '"'
                        if('"' == stopChar) index++;                        // Skip open '"'
                        endIndex = cmdLine.IndexOf(stopChar, index);        // Arg ends at closing '"' or just a space
                        cmdValue = cmdLine.Substring(index, endIndex-index);
                    }

                    // Resuming at the end of the value keeps the next search from finding " /"
                    // inside the value just read. For a quoted value, that position is the closing
                    // quote.
                    index = endIndex;
                    ProcessOneCommand(cmd, cmdValue, ref pkg, ref method);
                    
                }
            }

            // For abandoned push policies
            protected void ParseLegacyCmdLine(string cmdLine, ref Package pkg)
            {
                // For legacy push command lines, the whole text becomes the package command. The
                // primary file is a runner executable on the core server, whose host name comes
                // from the connection string. The hash is cleared, so the log shows no hash for
                // these packages.
                pkg.CommandLine  = cmdLine;
                _pkgFullPath     = "http://"+Settings.CoreName(DB.db.ConnectionString)+"/cyvivia/files/ldrunner.exe";
                _pkgHash         = null;
            }

            string GetUniqueDeliveryMethodName(string name)
            {
                // Tries the name as given, then appends a counter until no row matches. If
                // "Office" and "Office 1" already exist, the result is "Office 2". A query result
                // of 0 means no match.
                int i=1;
                string newName = name;
                while(CyviViaDatabase.Get().ExecuteScalarStringParameters("select deliverymethod_idn from deliverymethod where name = ?", 
                        0, new ArrayList(new string[]{newName})) > 0)
                    newName = name+" "+(i++);
                return newName;
            }

            string GetUniquePackageName(string name)
            {
                int i=1;
                string newName = name;
                while(CyviViaDatabase.Get().ExecuteScalarStringParameters("select package_idn from package where name = ?", 
                        0, new ArrayList(new string[]{newName})) > 0)
                    newName = name+" "+(i++);
                return newName;
            }

            private string GetDescription(POLICY_CFG_DATA cfg)
            {
                 // The name and the info are joined with " : ". Once the text reaches the limit,
                 // it is cut to limit-4 characters and "..." is appended, so the result is limit-1
                 // characters long. Shorter text is returned unchanged.
                 string desc = cfg.polCfgName + " : " + cfg.polCfgInfo;
                 int len = Package.MaxDescriptionLength;
                 if(desc.Length >= len)
                     desc = desc.Substring(0, len-4)+"...";
                 return desc;
            }

            // Abandoned push policies
            protected bool IsMacPackage(POLICY_CFG_DATA cfg)
            {
                // Exact, case-sensitive comparison of the policy type text.
                return (cfg.polType == "Macintosh Package");
            }

            // Abandoned push policies
            protected void SetMacPackageAttributes(POLICY_CFG_DATA cfg, Package pkg)
            {
                pkg.Type        = TYPES.MAC_PKG;                      // Delivery method is OPTIONAL
                pkg.CommandLine = "";
                // For Mac packages the primary file comes from the policy info, not from
                // _pkgFullPath.
                pkg.PrimaryFile = cfg.polCfgInfo;

                if(cfg.cmdLine != null && cfg.cmdLine.Length > 0)
                {
                    // The search runs on an upper-case copy but cuts the original string. The
                    // lengths are equal, so the index stays valid. Example: open command=run.sh
                    // gives run.sh.
                    int iIndexCmd = cfg.cmdLine.ToUpper().IndexOf("COMMAND=");
                    if(iIndexCmd == -1) return;                                  // Fallback, empty cmd

                    string sCommand = cfg.cmdLine.Substring(iIndexCmd + "command=".Length);
                    if(sCommand.Length == 0) return;

                    // For a quoted command, the text between the first character and the last
                    // quote is kept, including any inner quotes. Example: command="a "b" c" gives
                    // a "b" c.
                    if('"' == sCommand[0])                                      // Command line is bracketed
                    {
                        int iSecondEnd = sCommand.LastIndexOf("\"");
                        pkg.CommandLine = sCommand.Substring(1, iSecondEnd -1);
                    }
                    else pkg.CommandLine = sCommand;
                }
            }

            // Called by UpgradeOne to fill in type specific fields that we have recieved from the 8.5 database tables
            protected void FillPackageAndMethod(POLICY_CFG_DATA cfg, ref Package pkg, ref DeliveryMethod method)
            {
                // Sets the defaults first, then lets the Mac branch or the command-line parsers
                // override them. The method description set from GetDescription is replaced by the
                // raw policy info at the end. This runs before the upgrade loop, so it determines
                // the single package and method shared by all targets of the configuration.
                if(cfg.cmdLine != null)
                {
                    Log.LogMessage("APM Command Line: {0}", cfg.cmdLine);
                }

                pkg.Name        = GetUniquePackageName(cfg.polCfgName);
                pkg.Description = GetDescription(cfg);
                pkg.Type        = GetType(cfg.polType);
                // Heal option 5 is the default. The /ah+ and /ah- switches replace it with 1 or 2.
                pkg.HealOptions = 5;
                pkg.Background  = true; // Even Pull policies by default were background policies in APM

                method.Type               = DELIVERY_METHODS.OPTIONAL;                      // Use legacy ABL functionality by default 
                method.Description        = pkg.Description;
                // The method name comes from the policy category rather than the configuration
                // name, and it is made unique the same way as the package name.
                method.Name               = GetUniqueDeliveryMethodName(cfg.polCat);
                method.HideAllFeedback    = false;
                method.ShowFullUI         = false;
                method.AllowCancel        = true;
                method.UseDynamicBandwidth = false;
                method.CustomMessageTimeoutPeriod = TIMEOUT_PERIOD.NONE;
                method.CustomMessageTimeout = 0;
                method.ClientDowngrade    = true;                           // This allows an older client receive the policy (8.6 client will ignore)

                // Mac packages take neither parse path, so _pkgFullPath is neither read nor
                // written for them.
                if(IsMacPackage(cfg))
                {
                    _bLegacy = false;
                    SetMacPackageAttributes(cfg, pkg);
                }
                else
                {
                    _bLegacy = IsLegacyExe(cfg.cmdLine);                    // SDClient take the /DPROMPT param legacy commande line must specify much more
                    if(_bLegacy)
                    {
                        pkg.Type = TYPES.EXE;
                        ParseLegacyCmdLine(cfg.cmdLine, ref pkg);
                        method.HideAllFeedback = true;                      // For push policies, client should display no UI
                    }
                    else
                    {
                        _pkgFullPath = null;
                        ParseSDClientCmdLine(cfg.cmdLine, ref pkg, ref method);
                    }

                    pkg.PrimaryFile  = _pkgFullPath;
                }

                // Upgrade our command line values
                method.Description = cfg.polCfgInfo;
                // These fix-ups run after every branch, so both legacy and SDClient command lines
                // are converted. The unconverted cfg.cmdLine is still stored separately by
                // UpdateLegacyApmInformation and CreateTask.
                pkg.CommandLine = UpgradeTasks.FixHardcodedLdclientDir(pkg.CommandLine);
                pkg.CommandLine = UpgradeTasks.ReplaceQtTags(pkg.CommandLine);
            }

            protected void UpdateLegacyApmInformation(int pkgId, string polguid, string polCfgName, string cmdLine)
            {
                // Nothing is written when both the GUID and the name are missing. A missing GUID
                // or command line becomes an empty string, while the name is passed through as it
                // is.
                if(polguid==null && polCfgName==null) return;
                if(polguid==null) polguid = "";
                if(cmdLine==null) cmdLine = "";
                string sqlStatement = "update package set legacyapmguid = ?, legacyapmname = ?, legacyapmcmdline = ? where package_idn = ?";

                // Every value, including the numeric package id, is passed as a string parameter.
                ArrayList arrayList = new ArrayList(new string[]{polguid, polCfgName, cmdLine, pkgId.ToString()});

                CyviViaDatabase.Get().ExecuteNonQueryStringParameters(sqlStatement, arrayList);
            }

            private void CompleteMethod(ref DeliveryMethod method, POLICY_TARGET_DATA polTGData)
            {
                // The raw target values are cast straight onto the enums without a range check.
                // The periodic interval is copied as it is.
                method.APMType              = (APMAPI_POLICY_TYPE)polTGData.poltype;
                method.APMFrequency         = (APMAPI_FREQUENCY)polTGData.polfreq;
                method.APMPeriodicPeriod    = polTGData.polinterval;
            }

            int GetMethodIdByName(string methodName)
            {
                return CyviViaDatabase.Get().ExecuteScalarStringParameters("select deliverymethod_idn from deliverymethod where name = ?",
                                                                           0, new ArrayList(new string[]{methodName}));
            }

            // This wast inlined into the MACH_STATUS and LDAP_STATUS conversion queries before
            protected int GetQueryCmdAsInt(int apmPolicyQueryIdn)
            {
                // Reads the QUERYCMD value of the legacy query row and returns 0 when no row
                // exists. FillTask uses it for machine and device-group targets, while LDAP
                // targets keep their own id.
                DataRow row = CyviViaDatabase.Get().ExecuteRowP("SELECT QUERYCMD FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", apmPolicyQueryIdn);
                if(row != null)
                    return Convert.ToInt32(row["QUERYCMD"].ToString());
                else return 0;
            }

            // Copies fields from polTGData in with data in cfg to create a task
            // polCfgName may not what is shown as the policy name in the console. In some cases
            // the polTGData.szPolName is what is displayed by the console for the
            // corresponding policy.  In such cases, we prefer what the console
            // displays instead of what is listed in the polCfgName field. 
            protected void FillTask(ref ETask taskData, string polCfgName, POLICY_TARGET_DATA polTGData)
            {
                // Name examples for config name "Office": a target named "office" gives "Office";
                // a target named "Office Required" gives "Office Required", because it contains
                // the config name; a target named "Sales" gives "Office - Sales". The contains
                // test is case-sensitive, but the equality test is not.
                taskData.ID              = 0;                                                                                  // default value.
                if ((polCfgName != null) && (polTGData.szPolName != null) &&
                    (polCfgName.ToLower() == polTGData.szPolName.ToLower()))
                {
                    taskData.taskName    = polCfgName;
                }
                else if ((polTGData.szPolName != null) && (polTGData.szPolName.IndexOf(polCfgName) >= 0))       
                {
                    taskData.taskName    = string.Format("{0}", polTGData.szPolName);
                }
                else                                                                                                                            // Default value
                {
                    taskData.taskName    = string.Format("{0} - {1}", polCfgName, polTGData.szPolName);
                }
                taskData.cfgid           = _taskCfgIdn;
                taskData.taskStatus      = STATUS.NO_STATUS;
                taskData.wakeMachines    = false;
                taskData.timeNextStart   = Database.Database.TimeTToDateTime(polTGData.poldatecreated);
                taskData.timeLastModified= Database.Database.TimeTToDateTime(polTGData.poldatecreated);
                taskData.timeLastStart   = Database.Database.TimeTToDateTime(polTGData.poldatecreated);
                taskData.timeLastEnd     = Database.Database.TimeTToDateTime(polTGData.poldatecreated);
                taskData.lastStatus      = 0;
                taskData.weekFlags       = 0;
                taskData.dayFlags        = 0;
                taskData.maxRetries      = 0;
                taskData.timesTried      = 0;

                // ForcePublic sets the flag only to 1 and never clears it. A target without an
                // owner is always given owner 1 and made public, whatever ForcePublic says.
                if(ForcePublic) taskData.isPublic = 1;                          // If required APM upgraded tasks can be forced public
                if(0 == polTGData.consoleuser_dbid)
                {
                    taskData.OwnerID    = 1;
                    taskData.isPublic   = 1;
                }
                else
                    taskData.OwnerID    = polTGData.consoleuser_dbid;
                taskData.taskType        = 0;
                // These are placeholders. CreateTask overwrites the package and method ids right
                // after FillTask returns.
                taskData.deliverymethodid= 0;
                taskData.packageid       = 0;

                taskData.rescheduleType  = 0;

                // Query types aren't in idn see POLICY_TARGET_DATA in the DB
                if(polTGData.ldap_query_dbid > 0)
                {
                    // The order is LDAP, then machine query, then device group, and only the first
                    // non-zero id is kept. LDAP ids are used directly, while the other two are
                    // mapped through QUERYCMD.
                    taskData.queryIdn     = polTGData.ldap_query_dbid;
                    taskData.queryType    = ETask.QueryType.LDAP; 
                }
                else if(polTGData.mach_query_dbid > 0)
                {
                    taskData.queryIdn     = GetQueryCmdAsInt(polTGData.mach_query_dbid); 
                    taskData.queryType    = ETask.QueryType.MACHINE;
                } 
                else if(polTGData.device_group_dbid > 0)
                {
                    taskData.queryIdn     = GetQueryCmdAsInt(polTGData.device_group_dbid);
                    taskData.queryType    = ETask.QueryType.DEVICE;
                }
                else
                {
                    taskData.queryIdn  = 0;
                    taskData.queryType = ETask.QueryType.NONE;
                }
            }

            private void AddTaskQuery(int taskId, int targetType, int targetId)
            {
                // Types 0 and 4 (plain machines) add no query row. Insert errors are logged and
                // swallowed, so a failed query row does not stop the rest of the target's
                // conversion.
                switch (targetType)
                {
                    case 0:
                    case 4:
                        break;

                    default:
                        try
                        {
                            CyviViaDatabase.Get().ExecuteInsert("SCHEDULEDQUERIES",
                                                                new string[] { "LD_TASK_IDN", "Query_Type", "Query_Idn" },
                                                                new object[] { taskId, targetType, targetId });
                        }
                        catch (Exception e)
                        {
                            Log.LogMessage("Error adding task query. task ID = {0}, query Type = {1}, query ID = {2}", taskId, targetType, targetId);
                            Log.LogMessage(e.Message);
                        }
                        break;
                }
            }

            int GetTargetType(POLICY_TARGET_DATA polTgData)
            {
                // The order here differs from FillTask: device group is checked first here, while
                // FillTask checks LDAP first. A target with both ids therefore gets an LDAP query
                // on the task but a device-group row in SCHEDULEDQUERIES.
                if(polTgData.device_group_dbid != 0)
                    return 3;       // Device group
                else if(polTgData.ldap_query_dbid != 0)
                    return 2;       // LDAP query
                else if(polTgData.mach_query_dbid != 0)
                    return 1;       // Machine query
                else
                    return 4;       // Machines

                // Note: legacy query types are mix and match, you can combine machines with ldap users in your targets
            }

            int GetTargetId(POLICY_TARGET_DATA polTgData)
            {
                // Uses the same order as GetTargetType, so the id always matches the type.
                // Device-group and machine ids are mapped through QUERYCMD, LDAP ids are kept, and
                // plain machine targets give 0.
                if(polTgData.device_group_dbid != 0)
                    return GetNonLdapTargetId(polTgData.device_group_dbid);
                if(polTgData.ldap_query_dbid != 0)
                    return polTgData.ldap_query_dbid;
                else if(polTgData.mach_query_dbid != 0)
                    return GetNonLdapTargetId(polTgData.mach_query_dbid);
                else
                    return 0;
            }

            int GetNonLdapTargetId(int policyQueryId)
            {
                // Any failure, such as a missing row or a non-numeric value, is logged and turns
                // into 0, so the caller still gets an id.
                try
                {
                    return Convert.ToInt32(CyviViaDatabase.Get().ExecuteScalarP("SELECT QUERYCMD FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", 
                                                                                policyQueryId));
                }
                catch (Exception e)
                {
                    Log.LogMessage("Error getting policy query ID. Id = {0}", policyQueryId);
                    Log.LogMessage(e.Message);
                }

                return 0;
            }

            private void AddTaskMachines(Task task, int poltgid, int sourceType, int sourceId)
            {
                // Walks the target's machines with the API's FindFirst/FindNext cursor and
                // collects each obj_root_idn. AddMachines is called even when the list is empty.
                // Every machine is tagged with the target's source type and id.
                MACH_APM_DATA tgMachData = new MACH_APM_DATA();
                ArrayList machines = new ArrayList();
                if(APMApi.FindFirstTgMachine(poltgid, out tgMachData))
                {
                    do
                    {
                        machines.Add(tgMachData.obj_root_idn);
                    } while(APMApi.FindNextTgMachine(out tgMachData));
                }
                task.AddMachines((int[])machines.ToArray(typeof(int)), (SourceType)sourceType, sourceId);
            }

            // LDAP targets must be added for their ldap filter to be "resolved" when the task handler runs 
            private void AddLdapTargets(int taskId, int poltgid, int sourceType, int sourceId)
            {
                // Enumerates the target's users with the same cursor pattern and adds each one,
                // tagged with the target's source type and id, to the task's LDAP objects.
                USER_APM_DATA tgLdapData = new USER_APM_DATA();
                CyviViaDatabase ldDb = CyviViaDatabase.Get();
                if(APMApi.FindFirstTgUser(poltgid, out tgLdapData))
                    do
                    {
                        Database.Tasks.TaskMachine.AddLdapObject(4, ldDb, taskId,
                                                        tgLdapData.user_dbid, sourceType, sourceId);
                    } while(APMApi.FindNextTgUser(out tgLdapData));
            }

            private bool IsLdTaskMachineTarget(int taskIdn, int computerIdn)
            {
                // True when at least one LD_TASK_MACHINE row already links this computer to the
                // task.
                ArrayList param          = new ArrayList(new string[] { taskIdn.ToString(), computerIdn.ToString() });
                string sqlStatement = "select count(*) from LD_TASK_MACHINE where LD_TASK_IDN = ? and COMPUTER_IDN = ?";
                return CyviViaDatabase.Get().ExecuteScalarStringParameters(sqlStatement, 0, param) > 0;
            }

            private bool IsLdapTarget(int taskId, int ldapIdn)
            {
                ArrayList param          = new ArrayList(new string[] { taskId.ToString(), ldapIdn.ToString() });
                string sqlStatement = "select * from LD_LDAP_TARGETS where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?";
                return CyviViaDatabase.Get().ExecuteScalarStringParameters(sqlStatement, 0, param) > 0;
            }

            private void UpdateLdTaskMachineStatus(int taskIdn, POLICY_STATUS polStatus)
            {
                CyviViaDatabase ldDb      = CyviViaDatabase.Get();
                // A non-negative policy status maps to machine status 2 and a negative one to 3.
                // For example, 0 gives 2 and -1 gives 3. The raw status is stored as the return
                // code, and the time_t date is converted.
                int macStatus       = polStatus.policystatus >= 0 ? 2 : 3;
                ldDb.ExecuteNonQueryP("update Ld_TASK_MACHINE set mac_retcode=?, mac_status=?, status_time=? where ld_task_idn=? and computer_idn=?", 
                                      polStatus.policystatus, macStatus, CyviViaDatabase.TimeTToDateTime(polStatus.statusdate), taskIdn, polStatus.objectrootidn);
            }

            // Add an LD_TASK_MACHINE row for an LDAP object, resolving the LDAP reference to its components
            private void AddLdTaskMachineForLDapObject(int taskIdn, POLICY_STATUS polStatus)
            {
                    // Make sure the LDAP object is in the list of resolved machines
                    Database.Tasks.TaskMachineResolution targetResolver = new Database.Tasks.TaskMachineResolution();
                    // The LDAP object is first recorded as a resolved machine for the task. Then a
                    // task-machine row is inserted that carries the status, the user idn and the
                    // LDAPQUERY source type.
                    targetResolver.InsertResolvedMachine(polStatus.userdbid, polStatus.objectrootidn, taskIdn);

                    CyviViaDatabase ldDb        = CyviViaDatabase.Get();
                    int macStatus               =  polStatus.policystatus >= 0 ? 2 : 3;

                    // Add a machine row for the LDAP object
                    ldDb.ExecuteNonQueryP("insert into ld_task_machine (LD_TASK_IDN, COMPUTER_IDN, MAC_STATUS, MAC_RETCODE, STATUS_TIME, " 
                                          + "APM_POLICY_USERS_IDN, SOURCE_TYPE) values (?, ?, ?, ?, ?, ?, ?)",
                                          taskIdn, polStatus.objectrootidn, macStatus, polStatus.policystatus,
                                          CyviViaDatabase.TimeTToDateTime(polStatus.statusdate), polStatus.userdbid, (int)(SourceType.LDAPQUERY));
            }

            // MACH_STATUS & LDAP_STATUS -> LD_TASK_MACHINE
            // This method just resolves the target out of the task_machine table
            void UpdateMachineStatus(int taskIdn, int polcfgid, ArrayList taskLogList)
            {
                // Status rows are read for the whole configuration, not for one target, so every
                // task of a multi-target configuration sees all of them. Only rows that match this
                // task's machines or LDAP targets are written. This must run after AddTaskMachines
                // and AddLdapTargets, because it checks the rows those methods create.
                POLICY_STATUS polStatus = new POLICY_STATUS();
                if(APMApi.FindFirstStatusFromCfg(polcfgid, out polStatus))
                {
                    do
                    {
                        try
                        {
                            if(IsLdTaskMachineTarget(taskIdn, polStatus.objectrootidn))
                                UpdateLdTaskMachineStatus(taskIdn, polStatus);
                            else if(IsLdapTarget(taskIdn, polStatus.userdbid))
                                AddLdTaskMachineForLDapObject(taskIdn, polStatus);
                        } catch(Exception e)
                        {
                            // A failed status row is recorded and the loop moves on. The recorded
                            // text is written out only when logging is on.
                            string taskLog = String.Format("       Failed APM Status convert: taskId={0}; CopmuterId={1}; Task_Cfg={2}; Error={3}", 
                                                           taskIdn, polStatus.objectrootidn, polStatus.polcfgid, e.Message);
                            taskLogList.Add(taskLog);
                        }

                    } while(APMApi.FindNextStatusFromCfg(out polStatus));
                }
            }

            Task CreateTask(string connStr, int pkgIdn, int methodIdn, POLICY_CFG_DATA cfg, POLICY_TARGET_DATA polTargetData, ArrayList taskLogList)
            {
                // Create the task and the internal APM packages    
                ETask taskData = new ETask();
                // FillTask sets the name, owner, times and query, and the package and method ids
                // are then added before the task is built and committed.
                FillTask(ref taskData, cfg.polCfgName, polTargetData);
                taskData.packageid      = pkgIdn;
                taskData.deliverymethodid= methodIdn;

                SoftwareDistributionTask swdTask = SoftwareDistributionTask.FromTaskData(taskData, connStr, polTargetData.consoleuser_dbid);
                swdTask.Commit();

                CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines cmdlines = new CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines();
                cmdlines[CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions.SWD_85] = cfg.cmdLine;                                    // This contains unconverted "QT Tags"
                // The unconverted command line is attached under the SWD_85 key, while the package
                // itself holds the converted one.
                swdTask.MakeTaskAvailableForPull(cmdlines);

                // This is updated for every target, so after the loop it holds the id of the last
                // task created.
                _taskIdn = swdTask.Id;

                string taskLog = null;
                if(UpgradeApm._bDoLog)
                {
                    taskLog = string.Format("    TASK: ID={0}; Name={1}; Task_Cfg={2}; Console_User={3}; Delivery_Method={4}; Package={5}", 
                                                           TaskIdn, taskData.taskName, _taskCfgIdn, taskData.OwnerID, taskData.deliverymethodid, taskData.packageid);
                    taskLogList.Add(taskLog);
                }

                return swdTask;
            }

            private void MakePoliciesAvailableForDownload(int taskId)
            {
                // A failed republish is only logged. The resolver process is still started
                // afterwards.
                Log.LogMessage("Publishing task id {0}", taskId);
                if (!SoftwareDistribution.TaskHandler.SoftwareDistributionTaskHandler.RepublishPolicyTask(taskId, false))
                {
                    Log.LogMessage("Failed to publish task id {0}", taskId);
                }

                // 5 * 60 * 1000 = 300000 milliseconds.
                int timeOut = 5 * 60 * 1000;    // 5 minutes in milliseconds.

                // Start the LDAP resolver process that resolved the target at a scheduled time.
                string cyviviaDir = Diagnostics.Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly());
                // The resolver executable is looked up in the directory of the executing assembly,
                // and the task id is its only argument.
                string resolverExePath = System.IO.Path.Combine(cyviviaDir, "schedldapresolver.exe");
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(resolverExePath);
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                psi.Arguments = taskId.ToString();

                using(System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
                {
                    if(p == null)
                    {
                        System.Diagnostics.Trace.WriteLine("Failed to start the scheduled LDAP resolver.");
                        return;
                    }

                    // WaitForExit with a timeout returns after at most five minutes even if the
                    // resolver is still running. The using block only releases the process handle,
                    // so it does not end the process.
                    p.WaitForExit(timeOut);
                }
            }


            // Upgrade one APM policy group
            public Task UpgradeOne(POLICY_CFG_DATA cfg)
            {
                // Converts a configuration without publishing tasks or starting the resolver.
                return UpgradeOne(cfg, false);
            }

            // Upgrade one APM policy group, calling a finalize method to make the task police available for download if necessary
            public Task UpgradeOne(POLICY_CFG_DATA cfg, bool makePoliciesAvailableForDownload)
            {
                // Builds one package and one method from the configuration. Then it creates one
                // task per target, or for a stub target when there are none. Targets already
                // recorded as upgraded are skipped. Any failure after setup is logged and makes
                // the method return null. Otherwise it returns the task of the last target
                // converted, or null when every target was skipped.
                ArrayList taskLogList = new ArrayList();
                POLICY_TARGET_DATA polTGData = new POLICY_TARGET_DATA();

                string connStr      = CyviViaDatabase.Get().ConnectionString;
                Package pkg         = Package.GetNewPackage(connStr);
                DeliveryMethod method     = new DeliveryMethod(connStr);
                Task task           = null;

                // Prepare for each method
                _polTgIds.Clear();
                // This call is outside the try block below, so command-line parsing errors reach
                // the caller instead of being logged here.
                FillPackageAndMethod(cfg, ref pkg, ref method);

                UpgradeApm.LogMsg("CONVERT POLICY: ID={0}; Name={1}; Type={2}; CmdLine={3}", cfg.polcfgid, cfg.polCfgName, cfg.polType, cfg.cmdLine);

                // Keeps a mapping from target to task in the database, so a later run skips
                // targets that were already converted.
                UpgradedPolicies upgradedPolicies = new UpgradedPolicies(CyviViaDatabase.Get());
                try
                {
                    // Check for missing publish files
                    string invalidPrimaryFile = pkg.ValidatePrimaryFile();
                    // A non-empty validation message is stored once per configuration id in the
                    // shared static table, which is logged at the end of Upgrade. The conversion
                    // continues anyway.
                    if(invalidPrimaryFile!="" && !UpgradeApm._invalidPrimaryFiles.Contains(cfg.polcfgid))
                        UpgradeApm._invalidPrimaryFiles[cfg.polcfgid] = invalidPrimaryFile;

                    // Create a stub target for policies w/o targets so they still get converted
                    bool bPackageCreated = false;
                    if (!APMApi.FindFirstPolTarget(cfg.polcfgid, out polTGData))
                    {
                        polTGData = new POLICY_TARGET_DATA();
                        polTGData.polcfgid = cfg.polcfgid;
                        polTGData.szPolName = pkg.Name;
                        // Stub targets are dated now, converted to time_t, and FillTask uses that
                        // value for all the task's start and end times.
                        polTGData.poldatecreated = Database.Database.DateTimeToTimeT(System.DateTime.Now);
                        // There would be no consoleuser in 8.5 if the policy had no target
                        if(ConsoleUserIdn <= 0) 
                            polTGData.consoleuser_dbid = 1;
                        else
                            polTGData.consoleuser_dbid = ConsoleUserIdn;                        
                        polTGData.poltype = 3;      // OPTIONAL
                        polTGData.polfreq = 3;      // AS_DESIRED
                        APMApi.AddTarget(polTGData);

                        // The stub is read back through the API so that polTGData holds the stored
                        // target, including its id.
                        if (!APMApi.FindFirstPolTarget(cfg.polcfgid, out polTGData))
                        {
                            throw new ApplicationException("The policy did not have aa target, and an error occured creating a target stub during the upgrade");
                        }
                    }

                    // Do conversion for each target
                    do
                    {
                        // Inside a do-while loop, continue jumps to the while condition, so
                        // FindNextPolTarget still advances past a skipped target.
                        if (upgradedPolicies.IsPolicyUpgraded(CyviViaDatabase.Get(), polTGData.poltgid))
                        {
                            Log.LogMessage("Skipping " + polTGData.szPolName + " (" + polTGData.poltgid + ") it was previously upgraded");
                            continue;
                        }


                        // methodCreated can only become true in the iteration that commits the
                        // package. The %taskid% macro is therefore replaced with the first
                        // converted task's id, and later tasks share a package whose command line
                        // has already been changed.
                        bool methodCreated = false;
                        if(!bPackageCreated)                                                  // Add the package only once
                        {
                            // Create a package for each policy group
                            if(!pkg.Commit()) throw new Exception("Can not create Package");
                            // The package goes into the console user's package group only when a
                            // console user was given and the group lookup returns a positive id.
                            if (ConsoleUserIdn > 0)
                            {
                                int myConsoleUserId = CustomGroup.GetMyPackagesGroupId(connStr, ConsoleUserIdn);
                                if(myConsoleUserId > 0)
                                    pkg.AddToGroup(myConsoleUserId);
                            }

                            // We use this information while publishing to find out about legacy apm policies in a manner similar to how they were published in 8.5
                            UpdateLegacyApmInformation(pkg.Id, cfg.polguid, cfg.polCfgName, cfg.cmdLine);

                            bPackageCreated = true;
                            if (cfg.cmdLine != null && cfg.cmdLine.Contains("%taskid%")) {
                                methodCreated = true;
                            }
                        }

                        // Complete the method to account for things like Custom Timeout Period
                        if(!_bLegacy) CompleteMethod(ref method, polTGData);

                        // Note 8.6 does not support nulls in this field, we're letting it default to the console if null
                        method.ConsoleUserIdn = (ConsoleUserIdn == 0 ? 1 : ConsoleUserIdn);
                        // The returned instance replaces the local method, so its Id is what
                        // CreateTask records, and later targets start from it.
                        method = method.FindSimilarDeliveryMethod();     // The old behavior was to take an existing method if it exactly matches, but there is no user interface for reuse

                        LogAPMTarget(polTGData);

                        task = CreateTask(connStr, pkg.Id, method.Id, cfg, polTGData, taskLogList);

                        if ((task != null) && methodCreated)
                        {
                            ReplacePackageTaskIDMacro((int)task.Id);
                        }

                        // The type and id are computed once and shared by the query row, the
                        // machine list and the LDAP targets. For example, an LDAP target with id 7
                        // gives type 2 and id 7.
                        int targetType=GetTargetType(polTGData);
                        int targetId=GetTargetId(polTGData);

                        // Add a row to the task query table
                        AddTaskQuery(task.Id, targetType, targetId);

                        // Add 8.6 task targets
                        AddTaskMachines(task, polTGData.poltgid, targetType, targetId);
                        AddLdapTargets(task.Id, polTGData.poltgid, targetType, targetId);

                        // Must follow the two target steps above, because status rows are matched
                        // against the rows they created.
                        UpdateMachineStatus(task.Id, cfg.polcfgid, taskLogList);        // Convert MACH_STATUS and LDAP_STATUS

                        // Records each converted target id. The list is cleared at the start of
                        // every UpgradeOne call.
                        _polTgIds.Add(polTGData.poltgid);

                        // Upgrade passes true here, while the static UpgradeOne and the
                        // one-argument overload pass false.
                        if (makePoliciesAvailableForDownload) MakePoliciesAvailableForDownload(task.Id);

                        // The target is marked as upgraded only after all the steps above have
                        // succeeded. If any step throws, the target stays unmarked and is tried
                        // again on the next run.
                        upgradedPolicies.SetTaskForPolicy(CyviViaDatabase.Get(), polTGData.poltgid, task.Id);

                    } while(APMApi.FindNextPolTarget(out polTGData));

                    if(UpgradeApm._bDoLog)
                    {
                        // Collected task lines are written only after all targets are done, so
                        // they appear below the package and method lines.
                        UpgradeApm.LogMsg("CREATED PACKAGE: ID={0}; Type={1}; Name={2}; CmdLine={3}", pkg.Id, GetPackgeType(pkg.Type), pkg.Name, pkg.CommandLine);
                        if(method.Id > 0) UpgradeApm.LogMsg("    METHOD: ID={0}; Name={1}", method.Id, method.Name);
                        UpgradeApm.LogMsg("    File Hash: Full_Path={0}; Hash={1}", _pkgFullPath, _pkgHash);
                        foreach(string msg in taskLogList) UpgradeApm.LogMsg(msg);
                    }
                } catch(Exception e)
                {
                    // Rows already written for earlier targets or for the package are not removed
                    // here, and the caller just receives null.
                    Log.LogMessage("Failed UpgrageOne : " + e.Message);
                    task = null;
                }

                return task;
            }

			/// <summary>
			/// Key Alogorithm: get the encryptedname, decrypt and save into the plain text.
			/// </summary>
			/// <param name="id">apm server id</param>
			/// <param name="encryptedName">encrypted user name</param>
            void  SaveUserNameAsPlainText(int id, string encryptedName)
			{
				// Decrypts the stored name through the COM class, writes the plain value back to
				// the server row, and rethrows any failure after logging it.
				try
				{
                    Interop.DRMANAPILib.drmanapiclassClass apiClass = new Interop.DRMANAPILib.drmanapiclassClass();
					string userName = apiClass.DecryptPassword(encryptedName);

					// Save back to plain text.
					string sqlStatement = "update apm_ldap_server set ldap_username = ? where apm_ldap_server_idn = ?";
					CyviViaDatabase.Get().ExecuteNonQueryP(sqlStatement, userName, id);

					UpgradeApm.LogMsg("Decrypted user name {0} for LDAP server", userName);
				}
				catch(Exception e)
				{
					Log.LogMessage("Exception: {0}", e.ToString());
					throw(e);
				}
			}

            // Exchange all user names based from its encryption
            // This function must be executed after upgrading
            public void UpgradeLDAPUserName()
            { 
                // Walks every LDAP server through the API cursor. An exception rethrown from
                // SaveUserNameAsPlainText ends the loop, and when this is called from Upgrade,
                // Upgrade then returns null.
                UpgradeApm.LogMsg("Start decrypt user name for LDAP server:");

                LDAP_SERVER_DATA serverData = new LDAP_SERVER_DATA();
                if(APMApi.FindFirstLdapServer(out serverData))
                    do
                    {
                        SaveUserNameAsPlainText(serverData.ldap_server_id, serverData.ldap_user_name);
                    } while(APMApi.FindNextLdapServer(out serverData));
            }

            // Get the resource ID, otherwise register new
            public bool Init()
            {
                // Looks up the task configuration by name. If none exists, it registers the
                // snap-in and adds a configuration, and it returns whether a positive id was
                // obtained.
                CyviViaDatabase ldDb    = CyviViaDatabase.Get();
                TaskApi taskApi         = new TaskApi();

                _taskCfgIdn = ldDb.ExecuteScalarP("select ld_task_config_idn from ld_task_config where cfg_name = ?", "Software Distribution");

                if(_taskCfgIdn <= 0)
                {
                    taskApi.RegisterTaskSnapin("Software Distribution", "ScheduledTaskHandler.exe", "{AADE4449-9843-4f47-B2CB-BF2FDBB3A9C2}");
                    TASK_CFG_DATA tcd       = new TASK_CFG_DATA();
                    // The executable id is read by name after registration, so the new
                    // configuration points at the executable just registered.
                    int myExeidn            = ldDb.ExecuteScalarP("select ld_schedule_exe_idn from ld_schedule_exe where exe_name = ?", "Software Distribution");
                    tcd.exeid               = myExeidn;
                    tcd.szCfgName           = "Software Distribution";
                    _taskCfgIdn             = taskApi.AddTaskConfiguration(tcd);
                }

                return (_taskCfgIdn > 0);
            }

            /// <summary>
            /// Ids of the targets converted by the current UpgradeOne call. It is cleared at the
            /// start of each call.
            /// </summary>
            protected ArrayList _polTgIds = new ArrayList();

        }  // public class APM85Upgrader

        /// <summary>
        /// Maps a configuration id to its primary-file validation message. It is static and nothing
        /// shown clears it, so entries build up across upgrade calls in the same process.
        /// </summary>
        public static Hashtable _invalidPrimaryFiles = new Hashtable();
        /// <summary>
        /// Converts a single configuration for the given console user and returns the last task id
        /// created, or -1. The result is -1 when Init fails, the configuration is not found, an
        /// exception occurs, or every target was already upgraded.
        /// </summary>
        public static int UpgradeOne(bool bLogConversion, int polCfgId, int consoleUserIdn)
        {
            // The logging flag is static, so this also changes logging for any other upgrader in
            // the process.
            UpgradeApm._bDoLog = bLogConversion;
            POLICY_CFG_DATA polCfgData = new POLICY_CFG_DATA();
            try
            {
                APMAPI apmApi = new APMAPI();
                Apm85Upgrader upgrader = new Apm85Upgrader();
                upgrader.APMApi = apmApi;
                upgrader.ConsoleUserIdn = consoleUserIdn;
                if(!upgrader.Init())
                {
                    Log.LogMessage("Failed APM upgrade init");
                    return -1;
                }

                // A configuration that cannot be read returns -1 without a log entry.
                if ( !apmApi.GetPolicyConfiguration(polCfgId, out polCfgData))
                {
                    return -1;
                }

                Task task = upgrader.UpgradeOne(polCfgData);
                if(null == task) return -1;

                // With several targets, only the last task's id is returned.
                return upgrader.TaskIdn;

            } catch(Exception e)
            {
                Log.LogMessage("Failed APM upgrade exception: "+e.Message);
                Log.LogMessage("Stack trace: "+e.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Converts every configuration, publishing each task and starting its resolver, and then
        /// optionally decrypts the LDAP user names. It returns the ids of the tasks created, or
        /// null on an init failure or an exception outside the per-policy loop.
        /// </summary>
        public static int [] Upgrade(bool bLogConversion, bool bDecryptLdapUserName, bool bForcePublic)
        {
            UpgradeApm._bDoLog = bLogConversion;
            try
            {
                ArrayList taskIds = new ArrayList();
                APMAPI apmApi = new APMAPI();

                // Iterate through each policy and upgrade it
                Apm85Upgrader upgrader = new Apm85Upgrader();
                upgrader.APMApi = apmApi;
                upgrader.ForcePublic = bForcePublic;
                if(!upgrader.Init())
                {
                    Log.LogMessage("Failed APM upgrade init");
                    return null;
                }

                POLICY_CFG_DATA polCfgData = new POLICY_CFG_DATA();

                // Used to report progress info
                int polCfgIndex       = 0;
                // The total number of configurations, used as the count in the progress report.
                int polCfgCnt         = CyviViaDatabase.Get().ExecuteScalar("SELECT count(*) from APM_POLICY_CFG");

                if(apmApi.FindFirstPolicyConfiguration(out polCfgData))
                {
                    // Progress is reported here with index 0 before the first configuration is
                    // converted.
                    ReportProgress(polCfgIndex, polCfgCnt);
                    polCfgIndex++;

                    do 
                    {
                        try
                        {
                            // A failure in one configuration is logged and caught here, so the
                            // loop goes on with the next configuration.
                            Task task = upgrader.UpgradeOne(polCfgData, true);
                            // Null results are left out, so the returned array can be shorter than
                            // the number of configurations.
                            if(task != null) taskIds.Add(task.Id);
                        } catch(Exception e)
                        {
                            Log.LogMessage("Exception upgrading policy: " + e.Message);
                            Log.LogMessage("   Stack trace: " + e.StackTrace);
                        }
                    } while(apmApi.FindNextPolicyConfiguration(out polCfgData));

                }

                // Decryption runs after every policy has been converted. If it throws, the catch
                // below makes Upgrade return null even though tasks were created.
                if (bDecryptLdapUserName)
                {
                    // Exchange user names based on it's encryption
                    upgrader.UpgradeLDAPUserName();
                }
                LogAllInvalidPrimaryFiles();

                // Task ids are stored as boxed ints, so converting the list to an int array
                // succeeds.
                return (int [])taskIds.ToArray(typeof(int));
            } catch(Exception e)
            {
                Log.LogMessage("Failed APM upgrade exception: "+e.Message);
                Log.LogMessage("Stack trace: "+e.StackTrace);
                return null;
            }
        }

        public static void LogAllInvalidPrimaryFiles()
        {
            // Logs the count first, then one line per configuration id with its validation
            // message.
            Log.LogMessage("Number of policies with invalid primary files: " + UpgradeApm._invalidPrimaryFiles.Keys.Count);
            foreach (int policyID in UpgradeApm._invalidPrimaryFiles.Keys)
            {
                Log.LogMessage("  " + policyID + " : " + UpgradeApm._invalidPrimaryFiles[policyID]);
            }
        }

        // Replace '%taskid%' with the LD_TASK_IDN for the task/package
        internal static void ReplacePackageTaskIDMacro (int taskid)
        {
            // Fetches the package of the given task and replaces every %taskid% in its command
            // line with the task id. For example, /id=%taskid% with task 42 becomes /id=42.
            DataTable dt = DB.db.ExecuteDataTableP ("Select package_idn, Command_Line from Package where Package_Idn in (select Package_Idn from LD_Task where LD_Task_Idn = ?)", false, taskid);

            foreach (DataRow row in dt.Rows)
            {
                string cmdLine = RowHelper.GetString (row, "Command_Line");
                string newVal = cmdLine.Replace ("%taskid%", taskid.ToString());
                // The row is written only when the replacement changed the text, so command lines
                // without the macro are left untouched.
                if (0 != String.Compare (cmdLine, newVal))
                {
                    DB.db.ExecuteUpdateP ("Package", "Command_Line", newVal, RowHelper.GetInt (row, "Package_Idn", -1));
                }
            }
        }
    } // class UpgradeApm
} // namespace CyviVia.ManagementSuite.ApmUpgrade
