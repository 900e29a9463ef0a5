/*
 * Resolves which device policy applies to a directory user, or to the user last recorded on a
 * device, and turns that policy's stored configuration IDs into payload objects. A lookup first
 * checks the user's own distinguished name, then the user's direct groups, then walks outward
 * through nested groups one level at a time. When no level yields a match, it falls back to the
 * default policy ID. Policy assignments come either from a caller-supplied map of upper-cased
 * distinguished names or, when that map is null, from per-entry database queries. Directory
 * credentials come from the configured LDAP server list, and stored passwords are decrypted before
 * use.
 */
namespace Mobile.Business {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.DirectoryServices.AccountManagement;
    using System.Linq;
    using Interop.DRMANAPILib;
    using CyviVia.DirectoryService.Business;
    using Mobile.Business.Database;
    using Mobile.Public;
    using Mobile.Public.Configurations;
    using Mobile.Public.IOSSettings;
    using Mobile.Public.Profiles;

    /// <summary>
    /// set of functions to retrieve Mobile policies on a given inventory'ed device based on user who has logged in latest on that device
    /// </summary>
    public class UserPolicyLookup : IUserPolicyLookup {
        /// <summary>
        /// get an instance of user policy lookup that is responsible for retrieve mdm policies for a user
        /// </summary>
        public static IUserPolicyLookup GetInstance() {
            // Each call builds a new instance; the class declares no fields, so instances share no
            // state.
            return new UserPolicyLookup();
        }

        /// <summary>
        /// retrieves a policy ID with highest preference ranking
        /// (Note that this function does not check if any of the policy ID that is passed in is actually existing policy ID in
        /// our database
        /// </summary>
        private static int GetHighestPrecedence(IEnumerable<int> policyIDs) {
            // this can only happen if there is BUG in our logic
            if (policyIDs.Count() == 0) {
                throw new Exception("Empty policyIDs passed to GetHighestPrecedence");
            }
            // A lower ranking value means higher precedence: for ID 7 ranked 3 and ID 9 ranked 1,
            // 9 is returned. Only a strictly smaller ranking replaces the current pick, so a tie
            // keeps the ID seen first. If every ranking equals Int32.MaxValue, the initial 0 is
            // returned.
            int highestPreference = Int32.MaxValue;
            IDevicePolicySettingsDb devicePolicyDb = DevicePolicySettingsDb.GetInstance("Dummy", "Dummy description");
            int idWithHighestPreference = 0;
            foreach (int policyID in policyIDs) {
                int preference = devicePolicyDb.GetDevicePolicyRanking(policyID);
                if (preference < highestPreference) {
                    highestPreference = preference;
                    idWithHighestPreference = policyID;
                }
            }
            return idWithHighestPreference;
        }

        /// <summary>
        /// Returns true and sets policyID when the entry has a policy of its own. With a map, the
        /// key is the upper-cased distinguished name, which matches the keys built by
        /// GetDistinguishedNameToPolicyMap. With a null map, the name is resolved to an entry
        /// identity in the database and that identity's policy is queried. A map miss leaves
        /// policyID unchanged, while the database path writes it through an out argument even when
        /// no policy is found.
        /// </summary>
        private static bool FindPolicy(string distinguishedName, Dictionary<string, int> distinguishedNameToPolicyMap, ref int policyID) {
            if (distinguishedNameToPolicyMap != null) {
                int policyIDTemp = 0;
                if (distinguishedNameToPolicyMap.TryGetValue(distinguishedName.ToUpper(), out policyIDTemp)) {
                    policyID = policyIDTemp;
                    return true;
                }
            } else {
                int adEntryIdentity = 0;
                if (ADEntryDb.GetInstance().Find(distinguishedName, ref adEntryIdentity)) {
                    IADEntryPoliciesDb adEntryPoliciesDb = ADEntryPoliciesDb.GetInstance();
                    if (adEntryPoliciesDb.FindPolicy(adEntryIdentity, ref policyID)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the immediate groups of distinguishedName. parents always receives the full
        /// group set, with or without policies, so the caller can go one level further when nothing
        /// matches. Matches are keyed by policy ID, so when two groups carry the same policy, the
        /// one enumerated later is reported as inheritedFrom. Distinct policies are ranked by
        /// GetHighestPrecedence.
        /// </summary>
        private static bool GetPolicyOfParents(string domain, string adUserName, string adPassword, string distinguishedName, Dictionary<string, int> distinguishedNameToPolicyMap, ref int policyID, out string inheritedFrom, out HashSet<string> parents) {
            // NOTE: For time being we are querying all the groups and then filtering those groups that do not have any policies so that
            // we skip going through those group memberships while it does not have any policies
            parents = new HashSet<string>(LDAPQuerier.Groups(domain, adUserName, adPassword, distinguishedName, false));
            Dictionary<int, string> resolvedDistiguishedNames = new Dictionary<int, string>();
            foreach (string distinguishedNameTemp in parents) {
                int policyIDForGroup = 0;
                if (FindPolicy(distinguishedNameTemp, distinguishedNameToPolicyMap, ref policyIDForGroup)) {
                    resolvedDistiguishedNames[policyIDForGroup] = distinguishedNameTemp;
                }
            }

            // No group at this level has a policy: inheritedFrom is cleared and policyID is left
            // as the caller passed it.
            if (resolvedDistiguishedNames.Count == 0) {
                inheritedFrom = null;
                return false;
            }

            policyID = GetHighestPrecedence(resolvedDistiguishedNames.Keys);
            inheritedFrom = resolvedDistiguishedNames[policyID];
            return true;
        }

        /// <summary>
        /// Finds directory credentials for the domain named inside distinguishedName, then runs the
        /// full lookup with per-entry database queries. Without a configured server for that domain
        /// it returns false with policyID 0.
        /// </summary>
        public bool LookupPolicy(string distinguishedName, out int policyID, out string inheritedFrom) {
            string domainName;
            string adUserName;
            string adPassword;
            bool success = GetADInfo(distinguishedName, out domainName, out adUserName, out adPassword);
            bool result;
            if (success) {
                result = LookupPolicy(domainName, adUserName, adPassword, distinguishedName, out policyID, out inheritedFrom);
            } else {
                policyID = 0;
                inheritedFrom = null;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The filter is General, so integer payload IDs are skipped and only string IDs
        /// are loaded; every entry returned therefore carries GeneralConfigData.
        /// </summary>
        private List<GeneralDeviceConfigInfo> GetPayloads(HashSet<object> payloadIds) {
            var generalDeviceConfigInfos = new List<GeneralDeviceConfigInfo>();
            var payloads = this.GetConfigurations(payloadIds, null, null, null, null, null, DeviceConfigInfo.PayloadSource.TargetDevice.General);
            foreach (var payload in payloads) {
                generalDeviceConfigInfos.Add(payload.GeneralConfigData); 
            }

            return generalDeviceConfigInfos;
        }

        private iOSSettings GetiOSSettings(int policyId) {
            IDevicePolicySettingsDb devicePolicySettingsDb = DevicePolicySettingsDb.GetInstance();
            return devicePolicySettingsDb.GetIOSSettings(policyId);
        }

        /// <summary>
        /// Succeeds only when the device has a recorded user with a non-empty account name; domain
        /// comes from the same record.
        /// </summary>
        private bool GetAccountInfo(string deviceId, out string domain, out string samAccountName) {
            ComputersDb computersDb = new ComputersDb();
            return computersDb.GetUserForDevice(deviceId, out samAccountName, out domain) && !string.IsNullOrEmpty(samAccountName);
        }

        /// <summary>
        /// Tries each configured LDAP server in turn. For a server that MatchADDomain accepts, it
        /// decrypts the stored password and opens a domain context with those credentials. It then
        /// searches by user principal name when the account name contains '@', otherwise by SAM
        /// account name. The first server that finds the user supplies all outputs. An exception on
        /// one server is swallowed and the next server is tried. On failure every output stays an
        /// empty string.
        /// </summary>
        private bool GetADPrincipalInfo(string domain, string userAccountName, out string adDomain, out string adUserName, out string adPassword, out string distinguishedName) {
            bool success = false;
            adDomain = adUserName = adPassword = distinguishedName = string.Empty;
            bool isUPNFormat = userAccountName.Contains('@');
            DirectoryManager directoryManager = new DirectoryManager();
            ArrayList ldapServerLists = directoryManager.LoadLDAPServers();
            foreach (DirectoryManager.LDAPServerInfo ldapServerInfo in ldapServerLists) {
                try {
                    var userAccountNameTemp = userAccountName;
                    if (MatchADDomain(ref userAccountName, domain, ldapServerInfo.LDAPServer, directoryManager)) {
                        adDomain = ldapServerInfo.LDAPServer.ToUpper().Replace("LDAP://", "");
                        adUserName = ldapServerInfo.userName;
                        drmanapiclassClass drmanapiclassClass = new drmanapiclassClass();
                        adPassword = drmanapiclassClass.DecryptPassword(ldapServerInfo.password);
                        using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain, adDomain, adUserName, adPassword))
                        using (var userPrincipal = UserPrincipal.FindByIdentity(principalContext, (isUPNFormat ? IdentityType.UserPrincipalName : IdentityType.SamAccountName), userAccountNameTemp))
                        if (userPrincipal != null) {
                            distinguishedName = userPrincipal.DistinguishedName;
                            success = true;
                            break;
                        }
                      
                    }
                } catch (Exception) {
                }
            }

            return success;
        }

        private bool MatchADDomain(ref string userName, string domain, string ADDomainPath, DirectoryManager dirMan) {
            string domainToCompare = ADDomainPath.ToUpper().Replace("LDAP://", "");
            if (userName.Contains('@')) {
                int indexOfAt = userName.IndexOf('@') + 1;
                domain = userName.Substring(indexOfAt);
                if (!string.Equals(domain, domainToCompare, StringComparison.CurrentCultureIgnoreCase) && ADDomainPath.ToUpper().Contains(domain.ToUpper())) {
                    userName = userName.Substring(0, indexOfAt);
                    userName = userName + domainToCompare;
                }
                return true;
            }
            return (string.Compare(dirMan.GetDomainNetBIOSName(ADDomainPath), domain, true) == 0 || string.Compare(domainToCompare, domain, true) == 0);
        }

        /// <summary>
        /// Resolves a device to at most one policy ID in three steps: device record, then the
        /// user's directory entry, then the policy lookup. The full name-to-policy map is rebuilt
        /// on every call. adUserName first holds the device user's account name and is then
        /// overwritten with the credential user name of the matched server. An empty list means the
        /// device or its directory user was not found, or the lookup returned false.
        /// </summary>
        private List<int> GetPolicyIds(string deviceID) {
            var policyIds = new List<int>();
            string domain;
            string adUserName;

            var deviceFound = GetAccountInfo(deviceID, out domain, out adUserName);
            if (deviceFound) {
                string adDomain;
                string adPassword;
                string distinguishedName;
                var ADUserFound = GetADPrincipalInfo(domain, adUserName, out adDomain, out adUserName, out adPassword,
                                         out distinguishedName);
                if (ADUserFound) {
                    int policyID;
                    string inheritedFrom;

                    var policyIdFound = LookupPolicy(adDomain, adUserName, adPassword, distinguishedName,
                                                     GetDistinguishedNameToPolicyMap(), out policyID, out inheritedFrom);
                    if (policyIdFound) {
                        policyIds.Add(policyID);
                    }
                }

            }

            return policyIds;
        }
        
        public GeneralDeviceProfileIDs LookupPolicyIDsByDevice(string deviceID) {
            var gdpIDs = new GeneralDeviceProfileIDs();
            var policyIds = GetPolicyIds(deviceID);
            foreach (var policyId in policyIds) {
                gdpIDs.ProfileIDs.Add(policyId);
            }

            return gdpIDs;
        }

        /// <summary>
        /// Uses the same resolution as LookupPolicyIDsByDevice, but expands each ID through
        /// GetPolicy, which costs further database reads per policy.
        /// </summary>
        public GeneralDeviceProfiles LookupPoliciesByDevice(string deviceID) {
            var gdps = new GeneralDeviceProfiles();
            var policyIds = GetPolicyIds(deviceID);
            foreach (var policyId in policyIds) {
                gdps.ProfileList.Add(GetPolicy(policyId));
            }

            return gdps;
        }
        
        /// <summary>
        /// The policy is loaded with the General filter, so GeneralPayloads holds only the
        /// string-identified general payloads (see GetPayloads). The iOS settings are read
        /// separately by the same ID.
        /// </summary>
        public GeneralDeviceProfile GetPolicy(int profileIdentity) {
            MobileDevicePolicy mdm = DevicePolicySettingsDb.GetInstance().GetDevicePolicy(profileIdentity, DeviceConfigInfo.PayloadSource.TargetDevice.General);
            GeneralDeviceProfile gdp = new GeneralDeviceProfile();
            gdp.ID = profileIdentity;
            gdp.Name = mdm.Name;
            gdp.Description = mdm.Description;
            gdp.LastModified = mdm.LastModified;
            gdp.Organization = "CyviVia Software, Inc.";
            gdp.GeneralPayloads = GetPayloads(mdm.ConfigurationIDs);
            gdp.iOSSettings = GetiOSSettings(profileIdentity);
            return gdp;
        }

        public iOSEnrollmentSettings GetEnrollmentProfileSettings(int enrollmentIdentity) {
            IDevicePolicySettingsDb devicePolicySettingsDb = DevicePolicySettingsDb.GetInstance();
            return devicePolicySettingsDb.GetIOSEnrollmentSettings(enrollmentIdentity);
        }

        public GeneralDeviceConfigInfo GetGeneralPayload(string payloadIdentity) {
            IDevicePolicySettingsDb devicePolicySettingsDb = DevicePolicySettingsDb.GetInstance();
            return devicePolicySettingsDb.GetGeneralPayload(payloadIdentity);
        }

        /// <summary>
        /// Looks up Policy for user on AD forest.
        /// Returned result could be based on user setting or group membership or inherited from group membership
        /// </summary>
        /// <param name="adUserName">Active Directory user name. Used for querying member ship</param>
        /// <param name="adPassword">Active Directory password corresponding to user name</param>
        /// <param name="distinguishedName">distinguished name of user on AD</param>
        /// <param name="inheritedFrom">distiguished name of the group from which policy is derived.If being set because of group</param>
        /// <returns>True indicates policy could be looked up otherwise false indicating no matching policy</returns>
        public bool LookupPolicy(string domain, string adUserName, string adPassword, string distinguishedName, out int policyID, out string inheritedFrom) {
            // A null map makes every membership check query the database, with one pair of calls
            // per distinguished name.
            return LookupPolicy(domain, adUserName, adPassword, distinguishedName, null, out policyID, out inheritedFrom);
        }

        /// <summary>
        /// Only administration part of MDM should call this public API, administration part of MDM should pass in groupToPolicyMap so that
        /// For every device that is forwarded, we do not have to query database and create dictionary from database
        /// </summary>
        public bool LookupPolicy(string domain, string adUserName, string adPassword, string distinguishedName, Dictionary<string, int> distinguishedNameToPolicyMap, out int policyID, out string inheritedFrom) {
            // Resolution order is the entry's own policy, then its direct groups, then each
            // further level of nested groups, then the default. A policy found at a nearer level
            // wins even if a farther group has a higher-ranked policy, because the search stops at
            // the first level with any match.
            try {
                policyID = 0;
                inheritedFrom = null;
                 
                if (FindPolicy(distinguishedName, distinguishedNameToPolicyMap, ref policyID)) {
                    return true;
                }

                // If this user does not have policy or did not belong to any group with policy then simple query goes for default policy.
                HashSet<string> parents;
                // parents holds the direct groups even when none of them has a policy, and this
                // set seeds the level-by-level walk below.
                if (!GetPolicyOfParents(domain, adUserName, adPassword, distinguishedName, distinguishedNameToPolicyMap, ref policyID, out inheritedFrom, out parents)) {
                    // We now need to go recursively (BFS order) finding groups of this user and seeing if any of these group is nested to groups with policies
                    HashSet<string> visited = new HashSet<string>(parents, StringComparer.OrdinalIgnoreCase);
                    while (parents.Count != 0) { // Until ancestors does not have any parent group then only go to default policy
                        // At each level, each group's own parents are checked. Matches from all
                        // groups of the level are pooled by policy ID before ranking, and the
                        // union of their parents becomes the next level. Example: the user is in
                        // G1, G1 is in G2 and G3, G2 has policy 4 ranked 2, and G3 has policy 6
                        // ranked 1. The first pass over G1 finds both groups and returns 6 with
                        // inheritedFrom G3.
                        Dictionary<int, string> resolvedDistiguishedName = new Dictionary<int, string>();
                        int policyIDOfGroup = 0;
                        HashSet<string> parentsTemp = new HashSet<string>();
                        foreach (string parent in parents) {
                            string inheritedFrom2;
                            HashSet<string> parentsTemp2;
                            if (GetPolicyOfParents(domain, adUserName, adPassword, parent, distinguishedNameToPolicyMap, ref policyIDOfGroup, out inheritedFrom2, out parentsTemp2)) {
                                resolvedDistiguishedName[policyIDOfGroup] = inheritedFrom2;
                            } 

                            // It is possible that all the parent groups do not have any policies but they can be grand parent
                            foreach (string parentOfParent in parentsTemp2) {
                                parentsTemp.Add(parentOfParent);
                            }
                        }

                        if (resolvedDistiguishedName.Count() > 0) {
                            policyID = GetHighestPrecedence(resolvedDistiguishedName.Keys);
                            inheritedFrom = resolvedDistiguishedName[policyID];
                            return true;
                        }

                        // Moves to the next level. Groups already seen at an earlier level are
                        // skipped. When no group at this level has unseen parents, the set is
                        // empty and the loop exits to the default policy.
                        parentsTemp.ExceptWith(visited);
                        visited.UnionWith(parentsTemp);
                        parents = parentsTemp;
                    }

                    // Reached only when no level of nesting produced a policy; inheritedFrom stays
                    // null.
                    policyID = Mobile.Business.Database.DevicePolicySettingsDb.GetInstance().GetDefaultPolicyID();
                }

                return true; // In this case we setting it to default policy so return true always
            } catch (System.Exception) {
                // An exception becomes a false result with policyID -1 only when a domain was
                // given without a credential user name. In every other case it propagates to the
                // caller.
                if (domain != null && adUserName == null) {
                    inheritedFrom = null;
                    policyID = -1;
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// returns the mapping between distinguished name of each of ad entries that has devices to policy IDs
        /// 
        /// This mapping is used to query policy for a given distinguished name and groups of that ad entry in a single database call
        /// 
        /// Though this function might return very large data set, administrator level executables can afford this memory as 
        /// this functions is only called once for a few mins of background task
        /// </summary>
        public Dictionary<string, int> GetDistinguishedNameToPolicyMap() {
            // Keys are upper-cased distinguished names, so FindPolicy matches regardless of case,
            // and entries without a policy are left out. Two entries whose names differ only by
            // case would make Add throw on the duplicate key.
            Dictionary<string, int> groupToPolicyMap = new Dictionary<string, int>();
            IADEntryPoliciesDb adEntryPolicyDB = ADEntryPoliciesDb.GetInstance();
            IADEntryDb adEntryDB = ADEntryDb.GetInstance();
            int[] adEntryIds = adEntryDB.GetIdentities();
            foreach (int adEntryId in adEntryIds) {
                string distinguishedName = adEntryDB.GetDistinguishedName(adEntryId);
                int policyID = 0;
                if (adEntryPolicyDB.FindPolicy(adEntryId, ref policyID)) {
                    groupToPolicyMap.Add(distinguishedName.ToUpper(), policyID);
                }
            }

            return groupToPolicyMap;
        }

        /// <summary>
        /// Given a distinguished name of a user it queries AD forest for credentials to be used in retrieving membership of the user
        /// </summary>
        /// <param name="distinguishedName">distinguished user of an AD forest</param>
        /// <param name="domainName">out parameter that returns the domain name of AD forest that has user with a given distinguished name</param>
        /// <param name="adUserName">out parameter that returns user name for th</param>
        private static bool GetADInfo(string distinguishedName, out string domainName, out string adUserName, out string adPassword) {
            var bRet = false;
            adUserName = null;
            adPassword = null;            
            domainName = LDAPQuerier.DomainNameFromDistinguishedName(distinguishedName);
            if (!string.IsNullOrEmpty(domainName)) {
                DirectoryManager directoryManager = new DirectoryManager();
                ArrayList ldapServerLists = directoryManager.LoadLDAPServers();
                foreach (DirectoryManager.LDAPServerInfo ldapServerInfo in ldapServerLists) {
                    string adDomain = ldapServerInfo.LDAPServer.Substring(@"LDAP://".Length);
                    if (string.Compare(adDomain, domainName, true) == 0) {
                        domainName = adDomain;
                        adUserName = ldapServerInfo.userName;
                        drmanapiclassClass drmanapiclassClass = new drmanapiclassClass();
                        adPassword = drmanapiclassClass.DecryptPassword(ldapServerInfo.password);
                        bRet = true;
                        break;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Retrieves the name and the configurations of the policy that applies to a user
        /// </summary>
        /// <param name="distinguishedName">distinguished name of an user</param>
        public bool GetConfigurations(string distinguishedName, out string policyName, out List<ConfigData> configurationData, ISecurityProvider securityProvider, DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter) {
            // Resolves credentials from the distinguished name, looks up the policy, then loads
            // the policy's name and payloads. LookupPolicy falls back to the default policy, so a
            // false result here mostly means no configured server matches the user's domain.
            string domainName;
            string adUserName;
            string adPassword;
            bool success = GetADInfo(distinguishedName, out domainName, out adUserName, out adPassword);
            if (success) {
                int policyID;
                string inheritedFrom;
                var lookupPolicyResult = LookupPolicy(domainName, adUserName, adPassword, distinguishedName, out policyID, out inheritedFrom);
                if (lookupPolicyResult) {
                    policyName = DevicePolicySettingsDb.GetInstance().GetDevicePolicyName(policyID);
                    configurationData = GetConfigurations(policyID, domainName, adUserName, adPassword, distinguishedName, securityProvider, targetDeviceFilter);
                    return true;
                }
            }
            
            policyName = null;
            configurationData = null;
            return false;
        }

        /// <summary>
        /// Same as the overload above, but uses caller-supplied credentials instead of a server
        /// lookup.
        /// </summary>
        public bool GetConfigurations(string domain, string adUserName, string adPassword, string distinguishedName, out string policyName, out List<ConfigData> configurationData, ISecurityProvider securityProvider, DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter) {
            int policyID;
            string inheritedFrom;
            var lookupPolicyResult = LookupPolicy(domain, adUserName, adPassword, distinguishedName, out policyID, out inheritedFrom);
            if (lookupPolicyResult) {
                policyName = DevicePolicySettingsDb.GetInstance().GetDevicePolicyName(policyID);
                configurationData = GetConfigurations(policyID, domain, adUserName, adPassword, distinguishedName, securityProvider, targetDeviceFilter);
                return true;
            }
            
            policyName = null;
            configurationData = null;
            return false;
        }

        /// <summary>
        /// The filter is passed both to the policy load and to the step that turns payload IDs into
        /// entries.
        /// </summary>
        public List<ConfigData> GetConfigurations(int policyID, string domainName, string adUserName, string adPassword, string distinguishedName, ISecurityProvider securityProvider, DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter) {
            IDevicePolicySettingsDb dpsdb = DevicePolicySettingsDb.GetInstance();
            MobileDevicePolicy mdm = dpsdb.GetDevicePolicy(policyID, targetDeviceFilter);

            return GetConfigurations(mdm.ConfigurationIDs, domainName, adUserName, adPassword, distinguishedName, securityProvider, targetDeviceFilter);
        }

        /// <summary>
        /// Payload IDs are mixed: integers name device configurations and strings name general
        /// payloads. Integer IDs are loaded unless the filter is General, and string IDs
        /// unless it is ThinkSlate; any other filter loads both. An empty set returns an
        /// empty list without resolving a security provider.
        /// </summary>
        private List<ConfigData> GetConfigurations(HashSet<object> payloadIds, string domainName, string adUserName, string adPassword, string distinguishedName, ISecurityProvider securityProvider, DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter) {
            List<ConfigData> lp = new List<ConfigData>();
            var deviceConfigSettingsDb = DeviceConfigSettingsDb.GetInstance();
            // Passed by reference and refilled by each integer payload read; name, type and source
            // are copied out before the next iteration overwrites them.
            EvritraDeviceConfigInfo deviceConfigInfo = default(EvritraDeviceConfigInfo);
            if (payloadIds.Count > 0) {
                if (securityProvider == null) {
                    securityProvider = MobileFactory.Get().SecurityProvider;
                }

                ConfigData configDataToAdd;
                foreach (object idOrName in payloadIds) {
                    if (idOrName is int && !targetDeviceFilter.Equals(DeviceConfigInfo.PayloadSource.TargetDevice.General)) {
                        configDataToAdd = new ConfigData();
                        configDataToAdd.Config = deviceConfigSettingsDb.GetEvritraDeviceConfig((int)idOrName, securityProvider, out deviceConfigInfo);
                        configDataToAdd.ConfigName = deviceConfigInfo.Name;
                        configDataToAdd.ConfigType = deviceConfigInfo.ConfigType;
                        configDataToAdd.ConfigSource = deviceConfigInfo.ConfigDevice;
                        // For a user certificate kept in the directory store, the user's
                        // certificate data is fetched with the same credentials. This needs a
                        // distinguished name, so overloads that pass null skip it.
                        if (configDataToAdd.ConfigType == "ConfigType_UserCertificate" && !string.IsNullOrEmpty(distinguishedName)) {
                            var userCertData = (UserCertificateConfig)configDataToAdd.Config;
                            if (userCertData.CertLocationData.CertLocation == CertificateLocationData.CertificateLocation.ActiveDirectoryUserCert) {
                                configDataToAdd.CertDataAsString = LDAPQuerier.CertDataAsStringForUser(domainName, adUserName, adPassword, distinguishedName);
                            }
                        }

                        lp.Add(configDataToAdd);
                    } else if (idOrName is string && !targetDeviceFilter.Equals(DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate)) {
                        configDataToAdd = new ConfigData();
                        configDataToAdd.GeneralConfigData = deviceConfigSettingsDb.GetGeneralDeviceConfigInfo((string) idOrName);
                        lp.Add(configDataToAdd);
                    }
                }
            }

            return lp;
        }

        /// <summary>
        /// For internally use only
        /// </summary>
        public List<ConfigData> GetConfigurations(int policyID, ISecurityProvider securityProvider, DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter) {
            // Passes no directory credentials or name, so directory-stored user certificates are
            // never fetched here.
            IDevicePolicySettingsDb dpsdb = DevicePolicySettingsDb.GetInstance();
            MobileDevicePolicy mdm = dpsdb.GetDevicePolicy(policyID, targetDeviceFilter);
            return GetConfigurations(mdm.ConfigurationIDs, null, null, null, null, securityProvider, targetDeviceFilter);
        }
    }
}
