using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Principal;
using System.Reflection;
using System.IO;


using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.UserManagement.Data;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.KeyValue;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    /// <summary>
    /// Every public member is static and builds its own ConsoleUserAdapter for each call. The only
    /// state shared between calls lives in the static cache fields below.
    /// </summary>
    public class LDConsoleUser
    {
        private ConsoleUser _obj = null;
        /// <summary>
        /// Maps a group's Idn to the member SIDs last read for it, either from the directory or
        /// from ConsoleUserGroup. GetGroups only adds or replaces entries here. Whether an entry is
        /// trusted depends on the group's Lastlogin time, not on anything stored in this
        /// dictionary.
        /// </summary>
        static Dictionary<int, HashSet<string>> cachedMemberSids = new Dictionary<int,HashSet<string>>();
        /// <summary>
        /// Holds at most one entry: the time the ActiveDirectoryGroup and DirectoryGroup users were
        /// loaded, mapped to that list. GetGroups reloads it once it is older than the group TTL in
        /// seconds.
        /// </summary>
        static Dictionary<DateTime, List<ConsoleUser>> cachedGroups = null;
        /// <summary>
        /// One entry mapping the time GroupResolutionTTL was read to its value in seconds.
        /// GetGroups rereads the setting once the entry is more than a minute old.
        /// </summary>
        static Dictionary<DateTime, int> cachedGroupCacheTimeout = null;
        /// <summary>
        /// Same shape as cachedGroupCacheTimeout but for LocalLDGroupResolutionTTL, the TTL that
        /// GetGroups applies to groups matched by IsGroupLDSecurity.
        /// </summary>
        static Dictionary<DateTime, int> cachedLDGroupCacheTimeout = null;
        /// <summary>
        /// Guards reads and writes of cachedMemberSids across concurrent GetGroups calls.
        /// </summary>
        private static readonly object memberSidsLock = new object();

        /// <summary>
        /// Recreates the dictionary if the backing field has been set to null, so GetGroups can
        /// index it without a null check.
        /// </summary>
        private static Dictionary<int, HashSet<string>> CachedMemberSids
        {
            get
            {
                if (cachedMemberSids == null)
                {
                    cachedMemberSids = new Dictionary<int, HashSet<string>>();
                }
                return cachedMemberSids;
            }
            set { cachedMemberSids = value; }
        }
        protected LDConsoleUser(ConsoleUser obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Places the new user in the scope whose Idn is 1, by passing a scope object that carries
        /// only that Idn to the two-argument overload.
        /// </summary>
        public static ConsoleUser Add(ConsoleUser obj)
        {
            Scope scope = new Scope() { Idn = 1 };
            return Add(obj, scope);
        }

        /// <summary>
        /// The user is inserted first because the ConsoleUserScope link row needs the Idn of the
        /// record the adapter returns. That returned record, not obj, is what the caller gets back.
        /// </summary>
        public static ConsoleUser Add(ConsoleUser obj, Scope scope)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(obj);
            ConsoleUser cu = cua.Add<ConsoleUser>();
            Common.Containers.ConsoleUserScope ncu = new Common.Containers.ConsoleUserScope();

            ncu.ConsoleUserIdn = cu.Idn;
            ncu.ScopeIdn = scope.Idn;
            ConsoleUserScope.Add(ncu);

            return cu;
        }

        /// <summary>
        /// Deletes the row whose Idn equals obj.Idn.
        /// </summary>
        public static void Delete(ConsoleUser obj)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(obj);
            cua.Delete<ConsoleUser>(new int[] { obj.Idn });
        }
        /// <summary>
        /// Loads the stored record by obj.Idn. GetRights and GetScopesAsString treat a null result
        /// as "no such user" and throw.
        /// </summary>
        public static ConsoleUser Get(ConsoleUser obj)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(obj);
            return cua.Get<ConsoleUser>(obj.Idn);
        }

        /// <summary>
        /// Returns console users of every type, unlike GetAll, which keeps only three types.
        /// </summary>
        public static List<ConsoleUser> GetAllUnfiltered()
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetAll<ConsoleUser>();
        }
        /// <summary>
        /// Keeps only LocalUser, ActiveDirectoryGroup and DirectoryGroup rows. A null list from the
        /// adapter is returned unchanged as null.
        /// </summary>
        public static List<ConsoleUser> GetAll()
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            List<ConsoleUser> users = cua.GetAll<ConsoleUser>();
            if (users != null)
            {
                //filter some types out
                List<ConsoleUser> filtered = new List<ConsoleUser>(users);
                foreach (ConsoleUser user in users)
                {
                    if ((user.Usertype == (int)ConsoleUserType.LocalUser) || user.Usertype == (int)ConsoleUserType.ActiveDirectoryGroup || user.Usertype == (int)ConsoleUserType.DirectoryGroup)
                        continue;
                    else
                        filtered.Remove(user);
                }
                users = filtered;
            }
            return users;
        }

        /// <summary>
        /// Writes obj's fields to the row with the given idn. GetRights uses it to store an extra
        /// SID, and GetGroupMemberSids uses it to store a group's new Lastlogin.
        /// </summary>
        public static void Update(int idn, ConsoleUser obj)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(obj);
            cua.Update<ConsoleUser>(idn);
        }

        public static ConsoleUser GetByUserName(string userName)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetByUserName(userName);
        }
        public static ConsoleUser GetBySid(string sid)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetBySid(sid);
        }
        /// <summary>
        /// GetGroups calls this with the SIDs of a group's members.
        /// </summary>
        public static List<ConsoleUser> GetBySids(List<string> sids)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetBySids(sids);
        }
        public static List<ConsoleUser> GetByType(ConsoleUserType type)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetByType((int)type);
        }
        public static List<ConsoleUser> GetByApmServerIdn( int apmServerIdn)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(new ConsoleUser());
            return cua.GetByApmServerIdn(apmServerIdn);
        }
        /// <summary>
        /// Uses the Windows identity the current thread or process runs as and looks up the console
        /// user whose stored SID matches its string form.
        /// </summary>
        public static ConsoleUser GetByCurrentWindowsIdentity()
        {
            WindowsIdentity identityOfCurrentUser = System.Security.Principal.WindowsIdentity.GetCurrent();
            SecurityIdentifier sid = identityOfCurrentUser.User;
            return GetBySid(sid.ToString());
        }

        // This is a more efficient way to get a ConsoleUser if you only need
        // their group info and rights, not their other data points.
        public static ConsoleUser GetPopulatedUser(ConsoleUser user)
        {
            // Delegates with populateRights set to true, so RightsList is always filled by this
            // overload.
            return GetPopulatedUser(user, true);
        }
        // This function takes option on whether to populate rights (effective perms for selected user),
        // which adds extra time to the function, so there's a requirement to not use it if you don't need it
        public static ConsoleUser GetPopulatedUser(ConsoleUser user, bool populateRights)
        {
            // A null user gives null rather than an exception.
            if (user == null)
                return null;

            // first get the basic user info
            user = Get(user);

            // now populate the user's group information
            user.GroupsList = GetUserGroups(user);

            // NOTE: we never want to leave null on the Enforce Time Restrictions column. 
            // This is only relevant to DMTC and is not layered under other settings this.
            // If this setting is null and rights are resolved we will get a IsTimeRestrictedNow false positive.
            if (user.EnforceTimeRestrictions == null)
            {
                // Set only on the in-memory object, never saved here. GetRoles copies this value
                // onto every directory group it walks through.
                user.EnforceTimeRestrictions = true;
            }

            // populate the user's roles 
            user.RolesList = GetRoles(user, user.GroupsList, populateRights);

            // if this is a new user, then they've never authenticated so we don't know about any groups they're in
            // we need to figure out the rights (roles) of the group they're in, if any
            if (user.Usertype == (int)ConsoleUserType.LocalUser && user.RolesList.Count == 0 && user.GroupsList.Count == 0)
            {
                // A LocalUser with no stored group rows and no direct roles gets a live resolution
                // through GetGroups. That pass also rewrites ConsoleUserGroup, so the next call
                // can read the groups from the table.
                RollingLog.Log("No rights from cache for {0}, resolving groups", user.Username);
                user.GroupsList = GetGroups(user);
                user.RolesList = GetRoles(user, user.GroupsList, populateRights);
            }
           
            // When populateRights is false, RightsList is left as Get loaded it.
            if (populateRights)
            {
                // populate the user's rights - this looks at every permission of every role in the user's roles list
                user.RightsList = GetAllRights(user, user.RolesList);
            }

            // populate the user's teams
            user.Teams = GetUserTeams(user, user.GroupsList, true, true);

            // Teams and scopes both reuse GroupsList, so they include the live resolution above
            // when it ran.
            user.ScopesList = LDScope.GetUserScopes(user, user.GroupsList);

            // return the fully populated user
            return user;
        }

        /// <summary>
        /// Login path keyed by SID. An unknown SID is first matched by account name, because one
        /// account can be stored with several SIDs. Only a brand-new user who resolves to at least
        /// one permission is inserted, into scope 1 through Add.
        /// </summary>
        public static List<Common.Containers.PermissionDefinition> GetRights(string objectSid, bool enforceTimeRestrictions)
        {
            // Only the empty string is rejected here. A malformed SID fails later, in the
            // SecurityIdentifier constructor.
            if (objectSid.Length <= 0)
            {
                throw new UMException("Invalid objectSid");
            }

            // attempt to find this user in the ConsoleUser table
            ConsoleUser user = GetBySid(objectSid);

            // if the user doesn't exist - it's the first time this user has
            // logged into the console, we need to add them
            if (user == null)
            {
                // get username
                string username = new SecurityIdentifier(objectSid).Translate(typeof(NTAccount)).ToString();

                // Starts empty, so a new user with no rights gets an empty list back and is never
                // stored.
                List<Common.Containers.PermissionDefinition> permDefList = new List<Common.Containers.PermissionDefinition>();

                // however, this user still may exist if they're represented in as more than one sid in the database
                user = GetByUserName(username);
                if (user == null)
                {
                    // this is a new user; compute their rights
                    user = new ConsoleUser();
                    // The unsaved user's groups come from GetUserGroups, which resolves them live
                    // through GetGroups whenever Idn is not above zero.
                    user.Objectsid = objectSid;
                    user.Usertype = (int)ConsoleUserType.LocalUser;
                    user.EnforceTimeRestrictions = enforceTimeRestrictions;

                    permDefList = GetAllRights(user);

                    // be sure they have rights before we let them in
                    if (permDefList.Count > 0)
                    {
                        // The name is set only once rights are confirmed, just before the insert.
                        user.Username = username;
                        user.Objectsid = objectSid;

                        // Add returns the stored record. It replaces the temporary object so that
                        // GetUserGroupsCache below works with the saved user.
                        user = Add(user);
                    }
                }
                else
                {
                    user.Objectsid = objectSid; // There might be multiple objectSids for a user

                    // This continues to be the complicated part: on the first login, when a console user gets added, it would be ideal to have the rights
                    // resolved based on the user's group membership.  When logging in the first time if a user has been assigned a role on the network via
                    // traditional AD groups or via nested AD groups, their roles could not be applied until the second time they logged in because we didn't
                    // know anything about group membership which we now do.
                    Update(user.Idn, user);

                    // get a list of the  user's rights perms
                    permDefList = GetAllRights(user);
                }

                // The live group resolution runs after the rights are worked out, and rewrites
                // this user's ConsoleUserGroup rows so later calls can read groups from the table.
                GetUserGroupsCache(user);
                return permDefList;
            }
            else
            {
                // For a known user the caller's time-restriction flag is set only on the in-memory
                // object. GetRoles passes it down to the user's groups.
                user.EnforceTimeRestrictions = enforceTimeRestrictions;

                // get a list of the  user's rights perms
                return GetAllRights(user);
            }
        }
        /// <summary>
        /// Loads the user by Idn and throws a plain Exception when no row exists. Unlike the SID
        /// overload, it never adds a user.
        /// </summary>
        public static List<Common.Containers.PermissionDefinition> GetRights(int consoleUserIdn, bool enforceTimeRestrictions)
        {
            // attempt to find this user in the ConsoleUser table
            ConsoleUser user = new ConsoleUser();
            user.Idn = consoleUserIdn;
            user = Get(user);

            if (user == null)
            {
                throw new Exception("User with idn " + consoleUserIdn + " was not found in the database");
            }

            user.EnforceTimeRestrictions = enforceTimeRestrictions;

            // get a list of the  user's rights perms
            return GetAllRights(user);
        }

        /// <summary>
        /// Uses the flags already on user, including EnforceTimeRestrictions, and does no lookup by
        /// SID.
        /// </summary>
        public static List<Common.Containers.PermissionDefinition> GetRights(ConsoleUser user)
        {
            return GetAllRights(user);
        }

        /// <summary>
        /// Reuses user.GroupsList when it is set; otherwise reads the groups through GetUserGroups.
        /// </summary>
        public static List<Role> GetRoles(ConsoleUser user, bool populateRights)
        {
            List<ConsoleUser> groups = null;
            if (user.GroupsList != null)
                groups = user.GroupsList;
            else
                groups = GetUserGroups(user);

            return GetRoles(user, groups, populateRights);
        }
        /// <summary>
        /// Collects the user's own roles, then recurses into each directory group in groups. For
        /// example, a user in group A, where A is a member of group B, gets its own roles plus A's
        /// plus B's. A role reached by two paths appears twice; GetAllRights later drops the
        /// repeated permissions.
        /// </summary>
        public static List<Role> GetRoles(ConsoleUser user, List<ConsoleUser> groups, bool populateRights)
        {
            List<Role> roles = LDRole.GetUserRoles(user, populateRights);

            foreach (ConsoleUser group in groups)
            {
                // Only the two directory group types are followed upward; LocalUser entries in the
                // list add no roles here.
                if (group.Usertype != (int)ConsoleUserType.ActiveDirectoryGroup && group.Usertype != (int)ConsoleUserType.DirectoryGroup)
                    continue;

                // put w/e's setting of EnforceTimeRestrictions the user has on the group
                group.EnforceTimeRestrictions = user.EnforceTimeRestrictions;
                // A group without a loaded GroupsList gets its parent groups through the
                // two-argument GetRoles, which reads them with GetUserGroups.
                if (group.GroupsList == null)
                {
                    roles.AddRange(GetRoles(group, populateRights));
                }
                else
                {
                    roles.AddRange(GetRoles(group, group.GroupsList, populateRights));
                }
            }

            return roles;
        }

        /// <summary>
        /// Makes ConsoleUserGroup match userGroups for one user. It builds a comma list of group
        /// Idns such as "12,40", deletes the user's rows for groups not in that list, then inserts
        /// rows for listed groups that are not yet linked. An empty list deletes all of the user's
        /// rows.
        /// </summary>
        private static void UpgradeUserGroupCache(ConsoleUser user, List<ConsoleUser> userGroups)
        {
            string groupIdns = string.Empty;
            foreach (ConsoleUser group in userGroups)
            {
                if (groupIdns.Length > 0)
                    groupIdns += ",";
                groupIdns += group.Idn.ToString();
            }

            try
            {
                if (string.IsNullOrEmpty(groupIdns))
                {
                    CyviViaDatabase.Get().ExecuteNonQueryP("delete from ConsoleUserGroup where User_idn=?", new object[] { user.Idn });
                }
                else
                {
                    // The nested select picks out only the groups the user has left, so rows for
                    // groups that stay are not touched.
                    string deleteSql = string.Format("delete from ConsoleUserGroup where User_idn=? and Group_Idn in(select Group_Idn from ConsoleUserGroup where User_Idn = ? and Group_Idn not in({0}))", groupIdns);
                    CyviViaDatabase.Get().ExecuteNonQueryP(deleteSql, new object[] { user.Idn, user.Idn });

                    // Inserts only listed Idns that exist as ConsoleUser rows and are not already
                    // linked to the user, so kept rows are not duplicated.
                    string insertSql = string.Format("insert into ConsoleUserGroup (User_Idn, Group_Idn) select ?, ConsoleUser_Idn User_Idn from ConsoleUser where Consoleuser_Idn in ({0}) and ConsoleUser_Idn not in (select Group_Idn from ConsoleUserGroup where user_Idn = ?)", groupIdns);
                    CyviViaDatabase.Get().ExecuteNonQueryP(insertSql, new object[] { user.Idn, user.Idn });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so GetGroups still returns its list when the
                // table write fails.
                RollingLog.Log("Exception in UpgradeUserGroupCache: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Rewrites the rows that link members to one group. When members is empty, every row of
        /// the group is deleted. Otherwise only the rows of the listed members are deleted and then
        /// inserted again, and rows of other members remain.
        /// </summary>
        private static void UpgradeGroupMemberCache(ConsoleUser group, List<ConsoleUser> members)
        {
            try
            {
                if (members.Count > 0)
                {
                    string memberIdns = string.Empty;
                    foreach (ConsoleUser member in members)
                    {
                        if (memberIdns.Length > 0)
                            memberIdns += ",";
                        memberIdns += member.Idn.ToString();
                    }

                    string deleteSql = string.Format("DELETE from ConsoleUserGroup where Group_idn=? AND User_Idn IN ({0})", memberIdns);
                    CyviViaDatabase.Get().ExecuteNonQueryP(deleteSql, new object[] { group.Idn });
                }
                else
                {
                    CyviViaDatabase.Get().ExecuteNonQueryP("DELETE from ConsoleUserGroup where Group_idn=?", new object[] { group.Idn });
                }

                // One insert per member, after the delete, so running again with the same list
                // does not pile up rows.
                foreach (ConsoleUser member in members)
                {
                    CyviViaDatabase.Get().ExecuteInsertP("ConsoleUserGroup", new string[] { "User_Idn", "Group_Idn" }, new object[] { member.Idn, group.Idn });
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Exception in UpgradeGroupMemberCache: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Delegates to the adapter's cached lookup. GetUserGroups relies on it for every user with
        /// a positive Idn, so no directory call happens on this path.
        /// </summary>
        public static List<ConsoleUser> GetCachedUserGroups(ConsoleUser user)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(user);
            return cua.GetCachedUserGroups(user);
        }

        /// <summary>
        /// GetGroupMemberSidsFromDBCache uses this when a group is still within its TTL but has no
        /// entry in CachedMemberSids.
        /// </summary>
        public static List<ConsoleUser> GetCachedGroupMembers(ConsoleUser group)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(group);
            return cua.GetCachedGroupMembers(group);
        }

        /// <summary>
        /// Reads GroupResolutionTTL, in seconds, from the RBA key-value section. If the read
        /// throws, it stores 10 as the setting. The result is never below 10: a stored 3 gives 10
        /// and a stored 300 gives 300.
        /// </summary>
        public static int GetGroupCacheFromKeyValue()
        {
            int timeToUseCache = 10; // seconds

            KeyValue.KeyValue kv = new KeyValue.KeyValue();
            try
            {
                timeToUseCache = kv.GetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "GroupResolutionTTL");
            }
            catch
            {
                // Writing the default when the read fails means later reads find a value.
                SetGroupCacheKeyValue(timeToUseCache);
            }

            if (timeToUseCache < 10)
                timeToUseCache = 10;

            return timeToUseCache;
        }

        public static void SetGroupCacheKeyValue( int val )
        {
            KeyValue.KeyValue kv = new KeyValue.KeyValue();
            kv.SetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "GroupResolutionTTL", val);
        }

        public static void SetLDGroupCacheKeyValue(int val)
        {
            KeyValue.KeyValue kv = new KeyValue.KeyValue();
            kv.SetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "LocalLDGroupResolutionTTL", val);
        }

        /// <summary>
        /// Same rules as GetGroupCacheFromKeyValue, for LocalLDGroupResolutionTTL: the default is
        /// 10, it is written back when the read throws, and the floor is 10 seconds.
        /// </summary>
        public static int GetLDGroupCacheFromKeyValue()
        {
            int timeToUseCache = 10; // seconds

            KeyValue.KeyValue kv = new KeyValue.KeyValue();
            try
            {
                timeToUseCache = kv.GetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "LocalLDGroupResolutionTTL");
            }
            catch
            {
                SetLDGroupCacheKeyValue(timeToUseCache);
            }

            if (timeToUseCache < 10)
                timeToUseCache = 10;

            return timeToUseCache;
        }

        /// <summary>
        /// Reads GroupInheritenceEnabled. The default is 1, from Convert.ToInt32(true), and it is
        /// stored when the read throws. No minimum is applied.
        /// </summary>
        public static int GetInheritedEnabledFromKeyValue()
        {
            int val = Convert.ToInt32(true);

            KeyValue.KeyValue kv = new KeyValue.KeyValue();
            try
            {
                val = kv.GetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "GroupInheritenceEnabled");
            }
            catch
            {
                kv.SetIntValue(CyviViaDatabase.Get().ConnectionString, "RBA", "GroupInheritenceEnabled", val);
            }

            return val;
        }

        /// <summary>
        /// Resolves a user's groups live. It gets from the directory manager the SIDs of every
        /// group the user belongs to, tests each directory group known to the console by SID and
        /// then by its member SIDs, and finally rewrites the user's ConsoleUserGroup rows with the
        /// result.
        /// </summary>
        public static List<ConsoleUser> GetGroups(ConsoleUser user)
        {
            // Defaults that are replaced below, either by the settings or by the values cached
            // within the last minute.
            int timeToUseCache = 10; // seconds
            int lockDownTimeToUseCache = 60; // seconds
            // Unlike the group Cache, this cache is keyvalue driven because it puts stress on the network so we only do this every X minutes

            Dictionary<DateTime, int> groupCacheTimeout = cachedGroupCacheTimeout;
            if (groupCacheTimeout == null || groupCacheTimeout.Keys.Count != 1 || (DateTime.Now.Subtract(new List<DateTime>(groupCacheTimeout.Keys)[0]).TotalMinutes > 1))
            {
                // The TTL value itself is cached for one minute: the dictionary is replaced with a
                // fresh one keyed by the read time, so a changed setting takes effect within about
                // a minute.
                groupCacheTimeout = new Dictionary<DateTime,int>();
                timeToUseCache = GetGroupCacheFromKeyValue();
                lock( groupCacheTimeout )
                {
                    DateTime key = DateTime.Now;
                    if( !groupCacheTimeout.ContainsKey(key))
                        groupCacheTimeout.Add(key, timeToUseCache);
                }
                cachedGroupCacheTimeout = groupCacheTimeout;
            }
            else
            {
                // Within the minute, the stored value is reused without reading the settings.
                timeToUseCache = new List<int>(groupCacheTimeout.Values)[0];
            }

            Dictionary<DateTime, int> ldGroupCacheTimeout = cachedLDGroupCacheTimeout;
            if (ldGroupCacheTimeout == null || ldGroupCacheTimeout.Keys.Count != 1 || (DateTime.Now.Subtract(new List<DateTime>(ldGroupCacheTimeout.Keys)[0]).TotalMinutes > 1))
            {
                // Same one-minute refresh for the TTL applied to groups that IsGroupLDSecurity
                // matches.
                ldGroupCacheTimeout = new Dictionary<DateTime, int>();
                lockDownTimeToUseCache = GetLDGroupCacheFromKeyValue();
                lock (ldGroupCacheTimeout)
                {
                    DateTime key = DateTime.Now;
                    if( !ldGroupCacheTimeout.ContainsKey(key))
                        ldGroupCacheTimeout.Add(key, lockDownTimeToUseCache);
                }
                cachedLDGroupCacheTimeout = ldGroupCacheTimeout;
            }
            else
            {
                lockDownTimeToUseCache = new List<int>(ldGroupCacheTimeout.Values)[0];
            }

            // A HashSet makes the membership tests below constant-time. When the directory call
            // fails, GetGroupMembershipSids returns an empty list, so only the member-set checks
            // can match.
            HashSet<String> sids = new HashSet<string>(GetGroupMembershipSids(user));
            List<ConsoleUser> usersGroups = new List<ConsoleUser>();
            List<ConsoleUser> groups = new List<ConsoleUser>();

            // NOTE: We basically cache all groups in the console for 10 seconds.
            Dictionary<DateTime, List<ConsoleUser>> groupsCache = cachedGroups;
            if (groupsCache == null || groupsCache.Keys.Count != 1 || (DateTime.Now.Subtract(new List<DateTime>(groupsCache.Keys)[0]).TotalSeconds > timeToUseCache))
            {
                // Both directory group types are reloaded once the cached list is older than
                // timeToUseCache. With the minimum of 10, a call 11 seconds after the last load
                // reads the database again.
                groupsCache = new Dictionary<DateTime, List<ConsoleUser>>();
                groups = new List<ConsoleUser>();
                groups.AddRange(GetByType(ConsoleUserType.ActiveDirectoryGroup));
                groups.AddRange(GetByType(ConsoleUserType.DirectoryGroup));
              
                lock( groupsCache )
                {
                    DateTime key = DateTime.Now;
                    if( !groupsCache.ContainsKey(key))
                        groupsCache.Add(key, groups);
                }
                cachedGroups = groupsCache;
            }
            else
            {
                // Within the TTL, every caller shares the same list and the same ConsoleUser
                // objects. GetGroupMemberSids sets Lastlogin on these shared objects, which is
                // what keeps later calls on the cache path.
                groups = new List<List<ConsoleUser>>(groupsCache.Values)[0];
            }

            DateTime rightNow = DateTime.Now;

            bool contactedAD = false;
            foreach(ConsoleUser group in groups)
            {
                // A group is never counted as a member of itself.
                if( user.Objectsid == group.Objectsid )
                    continue;

                // The directory already listed this group's SID among the user's memberships, so
                // no member lookup is needed.
                if (sids.Contains(group.Objectsid))
                {
                    if (!usersGroups.Contains(group))
                        usersGroups.Add(group);
                }
                else
                {
                    try
                    {
                        HashSet<string> members = new HashSet<string>();
                        // For a group, Lastlogin holds the time of its last directory member
                        // lookup, set by GetGroupMemberSids. Without one, the span stays zero.
                        TimeSpan sinceLastLookup = new TimeSpan();
                        if (group.Lastlogin != null)
                            sinceLastLookup = DateTime.Now.Subtract((DateTime)group.Lastlogin);

                        // Groups whose name matches one of the three local security groups of the
                        // core database use the separate TTL in the condition below.
                        bool isCoreLDSecurityGroup = IsGroupLDSecurity(DB.db.CoreName, group);

                        try
                        {
                            // Member lookup goes to the directory when the group was never looked
                            // up, or when it is past its TTL. The last clause applies to every
                            // group, so with TTLs of 60 and 10 seconds, a security group looked up
                            // 15 seconds ago is also refreshed.
                            if (group.Lastlogin == null ||  // group hasn't been looked up before, just look it up this time around
                                (isCoreLDSecurityGroup && (sinceLastLookup.TotalSeconds > lockDownTimeToUseCache))  || // we need to look-up the group if the group is a security group and go over the decreased timeout for that group
                               (sinceLastLookup.TotalSeconds > timeToUseCache)) // we need to look-up the group if not a security group, but timeout for a regular refresh
                            {
                                // Overwritten on every refresh, so the final log line reports
                                // whether the last refreshed group was an ordinary group.
                                contactedAD = !isCoreLDSecurityGroup;
                                int timeoutToDisplay = (isCoreLDSecurityGroup ? lockDownTimeToUseCache : timeToUseCache);
                                RollingLog.LogDebug("Getting " + group.Username + " members from ad (" + Convert.ToInt32( sinceLastLookup.TotalMinutes).ToString() + " minutes " + sinceLastLookup.Seconds.ToString() + " seconds since last lookup, TTL " + timeoutToDisplay.ToString() + " seconds)");
                                // Besides returning SIDs, this stamps the group's Lastlogin and
                                // saves it, which starts the group's next TTL window.
                                members = new HashSet<string>(GetGroupMemberSids(group));
                                RollingLog.LogDebug("    Found " + members.Count + " total members");
                                List<ConsoleUser> dirSetGroupMembers = LDConsoleUser.GetBySids(new List<string>(members));

                                // Remember this caching. This can shave as much as an hour off login time.
                                lock (memberSidsLock)
                                {
                                if (CachedMemberSids.ContainsKey(group.Idn))
                                {
                                    // Replaces the stored set, so cache-path calls within the TTL
                                    // see the fresh members.
                                    CachedMemberSids[group.Idn] = members;
                                }
                                else
                                {
                                    CachedMemberSids.Add(group.Idn, members);
                                }
                                }
                            }
                            else
                            {
                                RollingLog.LogDebug("Getting " + group.Username + " members from cache (TTL " + timeToUseCache.ToString() + " seconds)");
                                lock (memberSidsLock)
                                {
                                if (CachedMemberSids.ContainsKey(group.Idn))
                                {
                                    // In-memory hit: no database or directory read.
                                    members = CachedMemberSids[group.Idn];
                                }
                                else
                                {
                                    // After a process restart the set is rebuilt from the group's
                                    // stored member rows and then kept in memory.
                                    members = new HashSet<string>(GetGroupMemberSidsFromDBCache(group));
                                    CachedMemberSids[group.Idn] = members;
                                }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        // An empty member set cannot match, so the group is skipped.
                        if (members.Count == 0)
                            continue;
                        // The user's own SID in the set means direct membership.
                        if (members.Contains(user.Objectsid))
                        {
                            if (!usersGroups.Contains(group))
                                usersGroups.Add(group);
                            continue;
                        }
                        // Otherwise the user belongs through nesting when any of its membership
                        // SIDs is a member here, for example when the user is in group X and X is
                        // listed in this group.
                        foreach (string sid in sids)
                        {
                            if (members.Contains(sid) && !usersGroups.Contains(group))
                                usersGroups.Add(group);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one group is logged and the loop moves on, so one
                        // unreachable group does not stop the whole resolution.
                        RollingLog.Log("Exception in GetGroups: " + ex.Message + ex.StackTrace);
                    }
                }
            }
            TimeSpan tookTime = DateTime.Now.Subtract(rightNow);
            // TimeSpan.Seconds is only the seconds part of the span, so a run of 1.4 s is logged
            // and one of 0.9 s is not.
            if (tookTime.Seconds >= 1)
            {
                RollingLog.LogDebug("GetGroups complete for " + user.Username + "(" + tookTime.Minutes + " Minutes " + tookTime.Seconds + " Seconds " + tookTime.Milliseconds + " Milliseconds) Contacted AD: " + contactedAD.ToString());
            }

            // The result is written even when empty, and an empty list clears all of the user's
            // stored group rows.
            UpgradeUserGroupCache(user, usersGroups);
            return usersGroups;
        }

        /// <summary>
        /// Saved users, whose Idn is above zero, read groups from the stored cache without
        /// contacting the directory. Unsaved users get a live GetGroups pass.
        /// </summary>
        public static List<ConsoleUser> GetUserGroups(ConsoleUser user)
        {
            List<ConsoleUser> groups = new List<ConsoleUser>();

            if (user.Idn > 0)
            {
                List<ConsoleUser> usersGroups = GetCachedUserGroups(user);
                groups = usersGroups;
            }
            else
            {
                groups = GetGroups(user);
            }

            return groups;
        }

        // This function is for resolving which groups a user is in and caching off those results
        public static List<ConsoleUser> GetUserGroupsCache(ConsoleUser user)
        {
            // Wraps GetGroups with timing logs. What callers rely on is the side effect: the
            // user's ConsoleUserGroup rows and the group member caches are refreshed.
            DateTime rightNow = DateTime.Now;
            RollingLog.LogDebug("Get Groups for " + user.Username + "(" + user.Objectsid + ")");
            List<ConsoleUser> usersGroups = GetGroups(user);
            DateTime afterTime = DateTime.Now;
            TimeSpan tookTime = afterTime.Subtract(rightNow);

            RollingLog.LogDebug("Get Groups for " + user.Username + "(" + user.Objectsid + ") finished (" + tookTime.Minutes + " Minutes, " + tookTime.Seconds + " Seconds, " + tookTime.Milliseconds + " Milliseconds)");

            return usersGroups;

            // this cache doesn't control how single logons are operating. It is just for determining group membership on the first login.
        }

        // This function is for resolving which groups a user is in and caching off those results
        public static void ResolveUserGroups(string userName, string domain)
        {
            ConsoleUser user = new ConsoleUser();
            if (userName.Contains("\\"))
            {
                user.Username = userName;
            }
            else if (!string.IsNullOrEmpty(domain))
            {
                user.Username = domain + "\\" + userName;
            }
            else
            {
                user.Username = userName;
            }

            // The object built above carries only the name. It is replaced by the stored record,
            // or by null.
            user = LDConsoleUser.GetByUserName(user.Username);

            // When no stored user matches, groups are resolved for every user GetAll returns,
            // which means one GetGroups pass per user.
            if (user != null && user.Idn > 0)
            {
                LDConsoleUser.GetUserGroupsCache(user);
            }
            else
            {
                // Attempt to Resolve groups for all users we have (this will also allow them to see their user name)
                foreach (ConsoleUser dirSetUser in LDConsoleUser.GetAll())
                {
                    LDConsoleUser.GetUserGroupsCache(dirSetUser);
                }
            }
        }

        /// <summary>
        /// Lists a directory group's members by name through the directory manager, which is loaded
        /// by reflection from the setup path. A LocalUser or a null Usertype gives an empty list.
        /// </summary>
        public static List<ConsoleUser> GetMembers(ConsoleUser user)
        {
            List<ConsoleUser> members = new List<ConsoleUser>();

            if (user.Usertype != null && user.Usertype != (int)ConsoleUserType.LocalUser)
            {
                string appPath = Path.Combine(DB.SetupPath, "directorymanager.Business.dll");
                Assembly dirManBusinessAssem = Assembly.LoadFile(appPath);
                Type dirManClass = dirManBusinessAssem.GetType("CyviVia.DirectoryService.Business.DirectoryManager");
                object dirManInstance = Activator.CreateInstance(dirManClass);
                MethodInfo getGroupMembersMI = dirManClass.GetMethod("GetGroupMembers", new[] { typeof(string), typeof(int) });
                // A null ApmLdapServerIdn is passed as 0. The returned Hashtable maps a member
                // name to a flag: false becomes LocalUser, true becomes ActiveDirectoryGroup, and
                // null becomes -1.
                Hashtable dirmanMembers = (Hashtable)getGroupMembersMI.Invoke(dirManInstance, new object[] { user.Objectsid, (user.ApmLdapServerIdn == null) ? 0 : (int)user.ApmLdapServerIdn });
                foreach (string userName in dirmanMembers.Keys)
                {
                    ConsoleUser memberUserObj = new ConsoleUser();
                    memberUserObj.Username = userName;
                    if (dirmanMembers[userName] != null)
                    {
                        //is user?
                        if (!(bool)dirmanMembers[userName])
                            memberUserObj.Usertype = (int)ConsoleUserType.LocalUser;
                        else
                            memberUserObj.Usertype = (int)ConsoleUserType.ActiveDirectoryGroup;
                    }
                    else
                        memberUserObj.Usertype = -1; //unknown
                    // These members carry only Username and Usertype; Idn and SID are not filled
                    // in.
                    members.Add(memberUserObj);
                }
            }
            return members;
        }

        /// <summary>
        /// Asks the directory manager for the SIDs of all groups the user belongs to. Loading the
        /// assembly and finding the type happen outside the try, so failures there reach the
        /// caller. A failure of the call itself is logged and gives an empty list.
        /// </summary>
        public static List<string> GetGroupMembershipSids(ConsoleUser user)
        {
            string appPath = Path.Combine(DB.SetupPath, "directorymanager.Business.dll");
            Assembly dirManBusinessAssem = Assembly.LoadFile(appPath);
            Type dirManClass = dirManBusinessAssem.GetType("CyviVia.DirectoryService.Business.DirectoryManager");
            object dirManInstance = Activator.CreateInstance(dirManClass);
            MethodInfo getGroupMembershipSidsMI = dirManClass.GetMethod("GetGroupMembershipSids", new[] { user.GetType() });
            List<string> sids  = new List<string>();
            try
            {
                // These checks only log. A null value then makes Invoke throw, and the catch below
                // turns that into an empty result.
                if (dirManInstance == null)
                    RollingLog.Log("GetGroupMembershipSids: dirMan is null");

                if (getGroupMembershipSidsMI == null)
                    RollingLog.Log("GetGroupMembershipSids: getGroupMembershipSidsMI is null");

                object returnValObj = getGroupMembershipSidsMI.Invoke(dirManInstance, new object[] { user });

                if (returnValObj != null)
                {
                    sids = (List<string>)returnValObj;
                }
                else
                {
                    RollingLog.Log("GetGroupMembershipSids returned null");
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Failed to get group membership for user " + user.Username + ": " + e.Message);
                RollingLog.Log(e.StackTrace);
            }

            return sids;
        }

        /// <summary>
        /// This function takes a group and returns all members sids
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<string> GetGroupMemberSids(ConsoleUser group)
        {
            // Exceptions from loading or calling the directory manager reach the caller; GetGroups
            // catches them for each group.
            string appPath = Path.Combine(DB.SetupPath, "directorymanager.Business.dll");
            Assembly dirManBusinessAssem = Assembly.LoadFile(appPath);
            Type dirManClass = dirManBusinessAssem.GetType("CyviVia.DirectoryService.Business.DirectoryManager");
            object dirManInstance = Activator.CreateInstance(dirManClass);
            MethodInfo getGroupMemberSidsMI = dirManClass.GetMethod("GetMemberSids", new[] { group.GetType() });
            List<string> members = new List<string>();
            members = (List<string>)getGroupMemberSidsMI.Invoke(dirManInstance, new object[] { group });
            // Runs only after the call succeeds. The saved Lastlogin is what GetGroups compares
            // with its TTLs to decide when the next directory lookup is due.
            group.Lastlogin = DateTime.Now;
            Update(group.Idn, group);
            return members;
        }

        /// <summary>
        /// Turns the group's stored member rows into their SID strings, keeping the rows' order and
        /// any repeats.
        /// </summary>
        public static List<string> GetGroupMemberSidsFromDBCache(ConsoleUser group)
        {
            List<ConsoleUser> members = GetCachedGroupMembers(group);
            List<string> memberSids = new List<string>();
            foreach (ConsoleUser member in members)
            {
                //Add sid as a string.
                memberSids.Add(member.Objectsid);
            }
            return memberSids;
        }

        /// <summary>
        /// Roles come from GetRoles with rights populated, reusing user.GroupsList when it is
        /// present.
        /// </summary>
        private static List<Common.Containers.PermissionDefinition> GetAllRights(ConsoleUser user)
        {
            List<Role> roles = GetRoles(user, true);
            return GetAllRights(user, roles);
        }

        /// <summary>
        /// Merges permissions in role order. From the second role on, each permission that
        /// StringCompare matches in the merged list is removed from that role's own Permissions
        /// before the rest are appended. For roles R1 {P1,P2} and R2 {P2,P3}, the result is
        /// P1,P2,P3, and R2.Permissions is left holding only P3.
        /// </summary>
        private static List<Common.Containers.PermissionDefinition> GetAllRights(ConsoleUser user, List<Role> roles)
        {
            List<Common.Containers.PermissionDefinition> permissions = new List<Common.Containers.PermissionDefinition>();

            foreach (Role role in roles)
            {
                if (role.Permissions == null)
                {
                    // Loads permissions on demand, and they stay on the role object for later
                    // calls.
                    role.Permissions = LDRole.GetPermissions(role);
                }

                if (permissions.Count > 0)
                {
                    // The loop runs over a copy because matches are removed from role.Permissions
                    // inside it.
                    List<Common.Containers.PermissionDefinition> tempPerms = new List<Common.Containers.PermissionDefinition>(role.Permissions);
                    foreach (Common.Containers.PermissionDefinition currentPerm in tempPerms)
                    {
                        List<Common.Containers.PermissionDefinition> foundPerms = permissions.FindAll(currentPerm.StringCompare);
                        if (foundPerms.Count > 0)
                        {
                            role.Permissions.Remove(currentPerm);
                        }
                    }
                }

                permissions.AddRange(role.Permissions);
            }

            return permissions;
        }

        // The API allows for individual DB corename inputs so that multiple DBs will not need to
        // instantiate these groups.
        public static bool CheckLocalSecurityGroup( ConsoleUser user)
        {
            // Uses the core name of the current database connection.
            string coreName = DB.db.CoreName;
            return CheckLocalSecurityGroup(coreName, user);
        }
        /// <summary>
        /// True when the group's Username equals the core name, a backslash and one of the three
        /// Utils group names. The comparison upper-cases both sides, so case never matters.
        /// </summary>
        public static bool IsGroupLDSecurity(string corename, ConsoleUser group)
        {
            string adminLocBy4x = corename + "\\" + Utils.CyviviaAdministrators;
            string mgmtLocBy4x = corename + "\\" + Utils.CyviviaMGMT;
            string scriptwritersLocBy4x = corename + "\\" + Utils.CyviviaScriptWriters;

            if (group.Username.ToUpper() == adminLocBy4x.ToUpper()
                || group.Username.ToUpper() == mgmtLocBy4x.ToUpper()
                || group.Username.ToUpper() == scriptwritersLocBy4x.ToUpper())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A user that is itself one of the three local groups counts at once. Otherwise, each of
        /// those groups that exists as a console user has its parent groups loaded, and CheckGroups
        /// looks for a link.
        /// </summary>
        public static bool CheckLocalSecurityGroup( string corename, ConsoleUser user )
        {
            if( IsGroupLDSecurity(corename, user) )
                return true;

            string adminLocBy4x = corename + "\\" + Utils.CyviviaAdministrators;
            string mgmtLocBy4x = corename + "\\" + Utils.CyviviaMGMT;
            string scriptwritersLocBy4x = corename + "\\" + Utils.CyviviaScriptWriters;

            ConsoleUser cthGroup = LDConsoleUser.GetByUserName(adminLocBy4x);
            ConsoleUser mgmtGroup = LDConsoleUser.GetByUserName(mgmtLocBy4x);
            ConsoleUser swGroup = LDConsoleUser.GetByUserName(scriptwritersLocBy4x);

            //Add security non-admin based groups to this list
            List<ConsoleUser> securityGroups = new List<ConsoleUser>();

            if (cthGroup != null && cthGroup.Idn > 0)
            {
                cthGroup.GroupsList = LDConsoleUser.GetUserGroups(cthGroup);
                securityGroups.Add(cthGroup);
            }

            if (mgmtGroup != null && mgmtGroup.Idn > 0)
            {
                mgmtGroup.GroupsList = LDConsoleUser.GetUserGroups(mgmtGroup);
                securityGroups.Add(mgmtGroup);
            }

            if (swGroup != null && swGroup.Idn > 0)
            {
                swGroup.GroupsList = LDConsoleUser.GetUserGroups(swGroup);
                securityGroups.Add(swGroup);
            }

            return CheckGroups(user, securityGroups);
        }

        /// <summary>
        /// Searches both ways: the user is among a security group's parent groups, or a security
        /// group is among the user's groups. It then recurses into each of the user's groups, so a
        /// match at any nesting depth returns true.
        /// </summary>
        public static bool CheckGroups(ConsoleUser user, List<ConsoleUser> securityGroups)
        {
            //if you have ActiveDirectoryGroup set in groupsList
            //then you are in list by default
            //look at group list first to just get default groups
            //then go deeper

            if (user.GroupsList == null)
            {
                user.GroupsList = GetUserGroups(user);
            }

            List<ConsoleUser> users;

            //check the lists in here first

            foreach (ConsoleUser group in securityGroups)
            {
                users = group.GroupsList.FindAll(user.StringCompare);
                if (users.Count > 0)
                    return true;

                users = user.GroupsList.FindAll(group.StringCompare);
                if (users.Count > 0)
                    return true;
            }

            //ok let's do a deeper search now

            foreach (ConsoleUser groupFromUser in user.GroupsList)
            {
                // Each nested call fills that group's GroupsList from the stored cache when it is
                // null.
                if (LDConsoleUser.CheckGroups(groupFromUser, securityGroups))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the user and each of its groups that has a time filter switched on. An unknown
        /// SID with at least one such entry is added as a new user, named by translating the SID to
        /// an account name.
        /// </summary>
        public static List<ConsoleUser> GetTimes(string objectSid)
        {
            if (objectSid.Length <= 0)
            {
                throw new UMException("Invalid objectSid");
            }

            // attempt to find this user in the ConsoleUser table
            ConsoleUser user = GetBySid(objectSid);

            // if the user doesn't exist - it's the first time this user has
            // logged into the console, we need to add them
            if (user == null)
            {
                user = new ConsoleUser();
                user.Objectsid = objectSid;

                // get their time restrictions
                List<ConsoleUser> timeRestriction = GetAllTimes(user);

                // The user is stored only when some time window applies; otherwise the SID stays
                // unknown.
                if (timeRestriction.Count > 0)
                {
                    // get username
                    string username = new SecurityIdentifier(objectSid).Translate(typeof(NTAccount)).ToString();
                    user.Username = username;
                    user.Objectsid = objectSid;

                    // The returned list still holds the unsaved object, because it was built
                    // before Add.
                    user = Add(user);
                }

                return timeRestriction;
            }
            else
            {
                // get a list of the user's time restrictions
                return GetAllTimes(user);
            }
        }

        /// <summary>
        /// Groups come from GetUserGroups, so an unsaved user triggers a live GetGroups pass.
        /// </summary>
        private static List<ConsoleUser> GetAllTimes(ConsoleUser user)
        {
            List<ConsoleUser> groups = GetUserGroups(user);
            return GetAllTimes(user, groups);
        }

        private static List<ConsoleUser> GetAllTimes(ConsoleUser user, List<ConsoleUser> groups)
        {
            List<ConsoleUser> timeRestrictions = new List<ConsoleUser>();

            // Any nonzero Usetimefilter counts as switched on.
            if (user.Usetimefilter != 0)
            {
                timeRestrictions.Add(user);
            }

            foreach (ConsoleUser group in groups)
            {
                if (group.Usetimefilter != 0)
                {
                    timeRestrictions.Add(group);
                }
            }

            return timeRestrictions;
        }

        /// <summary>
        /// Maps the weekday to its On flag. Convert.ToBoolean treats any nonzero value as an
        /// allowed day.
        /// </summary>
        private static bool IsValidDay(ConsoleUser user, DateTime day)
        {
            bool isValidDay = false;
            switch (day.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    if (Convert.ToBoolean(user.Onmonday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Tuesday:
                    if (Convert.ToBoolean(user.Ontuesday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Wednesday:
                    if (Convert.ToBoolean(user.Onwednesday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Thursday:
                    if (Convert.ToBoolean(user.Onthursday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Friday:
                    if (Convert.ToBoolean(user.Onfriday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Saturday:
                    if (Convert.ToBoolean(user.Onsaturday))
                        isValidDay = true;
                    break;
                case System.DayOfWeek.Sunday:
                    if (Convert.ToBoolean(user.Onsunday))
                        isValidDay = true;
                    break;
                default:
                    break;
            }
            return isValidDay;
        }
        /// <summary>
        /// True when the user is outside the allowed window, judged by the database server's clock.
        /// Only the hour and minute of Starthour and Stophour are used. Without a time filter the
        /// answer is always false.
        /// </summary>
        public static bool IsTimeRestrictedNow(ConsoleUser user)
        {
            if (!Convert.ToBoolean(user.Usetimefilter))
                return false;

            DateTime currentDateTime = ContainerDataAdapter.GetDBDate();
            DateTime? startHourOnly = user.Starthour;
            DateTime? endHourOnly = user.Stophour;

            // A start hour later than the end hour means the window wraps past midnight, as 22:00
            // to 06:00 does. Equal hours count as not wrapping.
            bool isMidnightSpan = startHourOnly != null && endHourOnly != null ?
                                    startHourOnly.Value.Hour > endHourOnly.Value.Hour
                                    : false;
            bool isValidDay = IsValidDay(user, currentDateTime);

            //use yesterday hours if midnight rule
            if (!isValidDay)
            {
                // On a disallowed day, a wrapping window may still be open from the previous day's
                // start. So the hour checks still run when yesterday was allowed: with 22:00–06:00
                // and only Monday allowed, Tuesday 03:00 passes this step.
                if (isMidnightSpan)
                {
                    if (!IsValidDay(user, currentDateTime.AddDays(-1)))
                        return true;
                }
                else
                {
                    return true;
                }
            }

            if (startHourOnly != null && endHourOnly != null)
            {
                if (isMidnightSpan)
                {
                    // In a wrapping window, any hour after the start hour or before the end hour
                    // is open. With 22:30–06:15, both 23:10 and 05:50 are open.
                    if (currentDateTime.Hour > startHourOnly.Value.Hour || currentDateTime.Hour < endHourOnly.Value.Hour)
                        return false;

                    // midnight boundary case right on 'start hour'
                    if (currentDateTime.Hour == startHourOnly.Value.Hour)
                    {
                        // On the start hour itself the minute decides: 22:30 is open and 22:29 is
                        // not.
                        if (currentDateTime.Minute >= startHourOnly.Value.Minute)
                        {
                            return false;
                        }
                    }

                    // midnight boundary case right on 'end hour'
                    if (currentDateTime.Hour == endHourOnly.Value.Hour)
                    {
                        // The end minute is inclusive: 06:15 is open and 06:16 is not.
                        if (currentDateTime.Minute <= endHourOnly.Value.Minute)
                        {

                            return false;
                        }
                    }

                }
                else
                {
                    // In a window that does not wrap, such as 08:30–17:45, any hour strictly
                    // between the two is open, so 12:00 is open.
                    if (currentDateTime.Hour > startHourOnly.Value.Hour)
                    {
                        if (currentDateTime.Hour < endHourOnly.Value.Hour)
                        {

                            return false;
                        }
                    }

                    // midnight boundary case right on 'start hour'
                    if (currentDateTime.Hour == startHourOnly.Value.Hour)
                    {
                        // In the 08 hour the minute must be at least 30.
                        if (currentDateTime.Minute >= startHourOnly.Value.Minute)
                        {
                            return false;
                        }
                    }

                    // midnight boundary case right on 'end hour'
                    if (currentDateTime.Hour == endHourOnly.Value.Hour)
                    {
                        // In the 17 hour the minute must be at most 45.
                        if (currentDateTime.Minute <= endHourOnly.Value.Minute)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                // On an allowed day without both bounds, the whole day is open.
                return false;
            }
            // Reaching this line means no open case matched, so the current time is outside the
            // window.
            return true;

        }

        /// <summary>
        /// Joins the ScopeIdn of every ConsoleUserScope row of the user and of each group into a
        /// comma list. A user in scope 1 with a group in scope 7 gives "1,7". Repeats are kept, and
        /// an empty string means no scopes.
        /// </summary>
        private static string GetAllScopes(ConsoleUser user, List<ConsoleUser> groups)
        {
            string scopeIdList = string.Empty;

            // The users scopes
            // Get each group's scopes
            List<Common.Containers.ConsoleUserScope> cscoList = new List<Common.Containers.ConsoleUserScope>();
            cscoList.AddRange(ConsoleUserScope.GetByConsoleUserIdn(user.Idn));
            foreach (ConsoleUser group in groups)
            {
                cscoList.AddRange(ConsoleUserScope.GetByConsoleUserIdn(group.Idn));
            }

            for (int x = 0; x < cscoList.Count; x++)
            {
                Common.Containers.ConsoleUserScope cur = cscoList[x];

                if (scopeIdList.Length > 0)
                {
                    scopeIdList += ',';
                }

                scopeIdList += cur.ScopeIdn;
            }

            RollingLog.Log("GetAllScopes: {0} has {1}", user.Username, scopeIdList);

            return scopeIdList;
        }
        /// <summary>
        /// Throws when the Idn has no row; otherwise the groups come from GetUserGroups before the
        /// scopes are joined.
        /// </summary>
        public static string GetScopesAsString(int userIdn)
        {
            // attempt to find this user in the ConsoleUser table
            ConsoleUser user = new ConsoleUser();
            user.Idn = userIdn;
            user = Get(user);

            if (user == null)
            {
                throw new Exception("User with idn " + userIdn + " was not found in the database");
            }

            List<ConsoleUser> groups = GetUserGroups(user);
            return GetAllScopes(user, groups);
        }

        /// <summary>
        /// A SuiteAdministrator entry (permission 1) with right 4 set returns true for any request.
        /// Otherwise, any single required permission whose right is set is enough, so the params
        /// list works as an OR. An empty list without that entry returns false.
        /// </summary>
        public static bool CheckRights(List<Common.Containers.PermissionDefinition> userPermissions, params IPermission[] requiredPermissions)
        {
            Common.Containers.PermissionDefinition SuiteAdministrator = Common.Containers.PermissionDefinition.FindFirstInListByPermissionID(1, userPermissions);
            if (SuiteAdministrator != null && SuiteAdministrator.IsRightSet(4))
            {
                Database.RollingLog.LogDebug("CheckRights returning true: administrator right found");
                return true;
            }

            foreach (IPermission requiredPerm in requiredPermissions)
            {
                List<Common.Containers.PermissionDefinition> permDefs = Common.Containers.PermissionDefinition.FindInListByPermissionID(requiredPerm.PermissionID, userPermissions);
                foreach (Common.Containers.PermissionDefinition userPerm in permDefs)
                {
                    if (userPerm != null &&
                        userPerm.IsRightSet(requiredPerm.RightID))
                    {
                        Database.RollingLog.LogDebug("CheckRights returning true: Right " + requiredPerm.RightID + " found");
                        return true;
                    }
                }
            }

            Database.RollingLog.LogDebug("CheckRights returning false: rights not found");
            return false;
        }

        /// <summary>
        /// Loads the user's rights by Idn, which throws when the user does not exist, and tests one
        /// permission and right pair.
        /// </summary>
        public static bool CheckUserPermission(int consoleUserIdn, int permissionId, int rightId, bool enforceTimeRestrictions)
        {
            List<Common.Containers.PermissionDefinition> perms = GetRights(consoleUserIdn, enforceTimeRestrictions);
            GenericPermission checkPerm = new GenericPermission(permissionId, rightId);

            return CheckRights(perms, checkPerm);
        }

        public static List<ConsoleUser> GetTeamMembers(ConsoleUser team)
        {
            ConsoleUserAdapter cua = new ConsoleUserAdapter(team);
            return cua.GetTeamMembers(team);
        }

        public static List<ConsoleUser> GetUserTeams(ConsoleUser user)
        {
            // Includes both the user's own teams and those inherited through groups.
            return GetUserTeams(user, true, true);
        }

        /// <summary>
        /// Reuses user.GroupsList when it is loaded, so no group lookup runs.
        /// </summary>
        public static List<ConsoleUser> GetUserTeams(ConsoleUser user, bool includeMemberTeams, bool includeGroupTeams)
        {
            List<ConsoleUser> groups;
            if (user.GroupsList != null)
                groups = user.GroupsList;
            else
                groups = LDConsoleUser.GetUserGroups(user);

            return GetUserTeams(user, groups, includeMemberTeams, includeGroupTeams);
        }

        /// <summary>
        /// Collects the teams the user belongs to directly, then recurses into each group and its
        /// parent groups. Each inherited team is tagged with the group it came through; outer
        /// levels overwrite the tags set by inner ones, so the final Tag names the user's own group
        /// on that path. The same team reached twice appears twice.
        /// </summary>
        public static List<ConsoleUser> GetUserTeams(ConsoleUser user, List<ConsoleUser> groups, bool includeMemberTeams, bool includeGroupTeams)
        {
            List<ConsoleUser> teamMembers = new List<ConsoleUser>();
            if (includeMemberTeams)
            {
                ConsoleUserAdapter cua = new ConsoleUserAdapter(user);
                teamMembers = cua.GetUserTeams(user);
            }

            // A null from the adapter becomes an empty list before group teams are appended.
            if (teamMembers == null)
                teamMembers = new List<ConsoleUser>();

            if (includeGroupTeams && groups != null)
            {
                foreach (ConsoleUser groupUser in groups)
                {
                    List<ConsoleUser> groupTeams;

                    // A group with a loaded GroupsList reuses it; otherwise its groups are loaded
                    // through the two-flag overload.
                    if (groupUser.GroupsList != null)
                        groupTeams = GetUserTeams(groupUser, groupUser.GroupsList, true, true);
                    else
                        groupTeams = GetUserTeams(groupUser);

                    foreach (ConsoleUser groupTeam in groupTeams)
                    {
                        groupTeam.Tag = groupUser; //let calling method know which group they are part of
                        teamMembers.Add(groupTeam);
                    }
                }
            }

            return teamMembers;
        }

        /// <summary>
        /// A null input gives null instead of an empty list.
        /// </summary>
        public static List<DBConsoleUser> ToDBConsoleUserList(List<ConsoleUser> users)
        {
            if (users != null)
                return ConsoleUserAdapter.ToDBConsoleUserList(users);
            return null;
        }

        public static void ClearDBInstance()
        {
            ContainerDataAdapter.ClearDB();
        }
    }
}
