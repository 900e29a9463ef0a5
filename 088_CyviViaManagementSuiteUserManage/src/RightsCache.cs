/*
 * Keeps a process-wide cache of fully populated console users keyed by security identifier, so a
 * user's rights, groups and teams are read from the database only once. Every public getter checks
 * the shared dictionary first and falls back to CreateUser, which loads the user and adds it to
 * the cache. The Remove methods drop an entry, so the next call for that identifier loads the user
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public sealed class RightsCache
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static readonly RightsCache instance;

        /// <summary>
        /// Single retrieval member for RightsCache
        /// </summary>
        public static RightsCache Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The runtime runs a static constructor once, before the type is first used, so exactly
        /// one instance is created.
        /// </summary>
        static RightsCache()
        {
            instance = new RightsCache();
        }

        /// <summary>
        /// Retrieve the rights collection for the provided ConsoleUser object's security identifier. If the
        /// identifer is not found in the cache, the permissions will be looked up in the database.
        /// </summary>
        /// <param name="objectSid">Security identifier of the ConsoleUser for which to return permissions</param>
        /// <returns>List of PermissionDefinitions as provided by the database</returns>
        public static List<Common.Containers.PermissionDefinition> GetRights(string objectSid)
        {
            // A cached entry is returned as is, so callers share the same list object the cache
            // holds.
            ConsoleUser cached = GetCached(objectSid);
            if (cached != null)
            {
                return cached.RightsList;
            }
            else
            {
                return RightsCache.Instance.CreateUser(objectSid).RightsList;
            }
        }

        /// <summary>
        /// Retrieve the group collection for the provided ConsoleUser object's security identifier. If the
        /// identifer is not found in the cache, the groups will be looked up in the database.
        /// </summary>
        /// <param name="objectSid">Security identifier of the ConsoleUser for which to return groups</param>
        /// <returns>List of groups as provided by the database</returns>
        public static List<ConsoleUser> GetGroups(string objectSid)
        {
            ConsoleUser cached = GetCached(objectSid);
            if (cached != null)
            {
                return cached.GroupsList;
            }
            else
            {
                return RightsCache.Instance.CreateUser(objectSid).GroupsList;
            }
        }

        /// <summary>
        /// Returns the user's teams and loads the user into the cache on first use, like the other
        /// getters.
        /// </summary>
        public static List<ConsoleUser> GetTeams(string objectSid)
        {
            ConsoleUser cached = GetCached(objectSid);
            if (cached != null)
            {
                return cached.Teams;
            }
            else
            {
                return RightsCache.Instance.CreateUser(objectSid).Teams;
            }
        }

        /// <summary>
        /// Returns the whole populated user and loads it into the cache on first use.
        /// </summary>
        public static ConsoleUser GetUser(string objectSid)
        {
            ConsoleUser cached = GetCached(objectSid);
            if (cached != null)
            {
                return cached;
            }
            else
            {
                return RightsCache.Instance.CreateUser(objectSid);
            }
        }

        /// <summary>
        /// Looks for the user in the local cache. If they are not found,
        /// they will be looked up in the db and added to the local cache.
        /// </summary>
        /// <param name="objectSid">Security identifier of the ConsoleUser for which to return permissions</param>
        /// <returns>A complete ConsoleUser object with group and permissions collections filled.</returns>
        private ConsoleUser CreateUser(string objectSid) 
        {
            // The lookup by identifier comes first; the rights call below runs only when the user
            // is not yet in the database.
            ConsoleUser user = LDConsoleUser.GetBySid(objectSid);
            if (user == null)
            {
                if (LDConsoleUser.GetRights(objectSid, false).Count > 0) //This will create the user in the db.
                {
                    user = LDConsoleUser.GetBySid(objectSid); //Go get them again.
                }
                else
                {
                    // A user with no rights gets an empty placeholder that is not cached, so every
                    // call for that identifier goes back to the database.
                    user = new ConsoleUser();
                    user.RightsList = new List<Common.Containers.PermissionDefinition>();                    
                    return user;
                }
            }
            user.EnforceTimeRestrictions = false;  // always set EnforceTimeRestrictions to false since we are not doing them at this time using this method
            // Fills in the rights, groups and teams that the getters return.
            user = LDConsoleUser.GetPopulatedUser(user);
            // Tag records when the user was loaded.
            user.Tag = System.DateTime.Now;
            lock (this.createdUsers)
            {
                // Another thread may have cached the same identifier meanwhile; the first entry is
                // kept, and this call returns its own copy.
                if (!this.createdUsers.ContainsKey(objectSid))
                {
                    this.createdUsers.Add(objectSid, user);
                }
            }
            return user;            
        }

        /// <summary>
        /// Remove from the local cache.
        /// </summary>
        /// <param name="objectSid">Security identifier of the ConsoleUser which should no longer be cached. </param>
        public static void RemoveRights(string objectSid)
        {
            // Removes the whole cached user, not just the rights, exactly as RemoveUser does.
            lock (RightsCache.Instance.createdUsers)
            if (RightsCache.Instance.createdUsers.ContainsKey(objectSid))
            {
                RightsCache.Instance.createdUsers.Remove(objectSid);
            }
        }

        /// <summary>
        /// Remove from the local cache.
        /// </summary>
        /// <param name="objectSid">Security identifier of the ConsoleUser which should no longer be cached. </param>
        public static void RemoveUser(string objectSid)
        {
            lock (RightsCache.Instance.createdUsers)
            if (RightsCache.Instance.createdUsers.ContainsKey(objectSid))
            {
                RightsCache.Instance.createdUsers.Remove(objectSid);
            }   
        }

        /// <summary>
        /// Returns the cached user for the identifier, or null when it is not cached.
        /// </summary>
        private static ConsoleUser GetCached(string objectSid)
        {
            lock (RightsCache.Instance.createdUsers)
            {
                ConsoleUser user;
                RightsCache.Instance.createdUsers.TryGetValue(objectSid, out user);
                return user;
            }
        }

        /// <summary>
        /// Maps a security identifier to its populated user. Entries are only added inside the lock
        /// in CreateUser.
        /// </summary>
        Dictionary<string, ConsoleUser> createdUsers = new Dictionary<string, ConsoleUser>();
    }
}
