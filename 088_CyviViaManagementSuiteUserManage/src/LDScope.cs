/*
 * Static business wrapper for scopes: each operation builds a fresh ScopeAdapter around the scope
 * passed in, or around an empty Scope when none is given, and returns what the adapter gives back.
 * GetUserScopes loads the user's group list only when it is still null. It then collects the
 * scopes linked directly to the user and appends each group's scopes, found by the same method, so
 * group memberships nest.
 */
using System.Collections.Generic;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

using CyviVia.ManagementSuite.UserManagement.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
	public class LDScope
	{
        private Scope _obj;
        protected LDScope(Scope obj)
        {
            _obj = obj;
        }

        public static Scope Add(Scope obj)
        {
            ScopeAdapter aa = new ScopeAdapter(obj);
            return aa.Add<Scope>();
        }

        public static void Delete(Scope obj)
        {
            ScopeAdapter aa = new ScopeAdapter(obj);
            aa.Delete<Scope>(new int[] { obj.Idn });
        }

        public static Scope Get(Scope obj)
        {
            ScopeAdapter aa = new ScopeAdapter(obj);
            return aa.Get<Scope>(obj.Idn);
        }

        public static List<Scope> GetAll()
        {
            ScopeAdapter aa = new ScopeAdapter(new Scope());
            return aa.GetAll<Scope>();
        }

        public static List<Scope> GetNonDefaults()
        {
            ScopeAdapter aa = new ScopeAdapter(new Scope());
            return aa.GetNonDefaults<Scope>();
        }

        public static void Update(int idn, Scope obj)
        {
            ScopeAdapter aa = new ScopeAdapter(obj);
            aa.Update<Scope>(idn);
        }

        public static List<Scope> GetUserScopes(ConsoleUser user)
        {
            // The fetched groups are stored on the user, so later calls for the same object reuse
            // them.
            if (user.GroupsList == null)
            {
                user.GroupsList = LDConsoleUser.GetUserGroups(user);
            }

            return GetUserScopes(user, user.GroupsList);
        }

        public static List<Scope> GetUserScopes(ConsoleUser user, List<ConsoleUser> groups)
        {
            List<Common.Containers.ConsoleUserScope> scopes = new List<Common.Containers.ConsoleUserScope>();
            List<Scope> allScopes = LDScope.GetAll();
            scopes = ConsoleUserScope.GetByConsoleUserIdn(user.Idn);
            List<Scope> returnScopes = new List<Scope>();
            // Each link row is matched to the scope with the same Idn. A row with no matching
            // scope adds nothing, and duplicates are not removed; for example, links to scopes 3
            // and 7 when only scope 3 exists give one entry.
            foreach (Common.Containers.ConsoleUserScope ccusc in scopes)
            {
                foreach (Scope s in allScopes)
                {
                    if (ccusc.ScopeIdn == s.Idn)
                    {
                        // Tag records which user or group the scope came from, and it is set on
                        // the matched object from allScopes.
                        s.Tag = user;
                        returnScopes.Add(s);
                        break;
                    }
                }
            }
            foreach (ConsoleUser g in groups)
            {
                returnScopes.AddRange(LDScope.GetUserScopes(g));
            }
            return returnScopes;
        }
	}
}
