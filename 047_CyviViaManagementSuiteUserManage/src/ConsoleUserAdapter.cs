/*
 * Loads and saves ConsoleUser rows, a table that holds individual console users and also the teams
 * and cached groups they belong to. Beyond the inherited adapter wiring, it looks users up by
 * name, OBJECTSID, type or APM_LDAP_SERVER_IDN. Team membership is resolved through
 * TeamConsoleUser and cached group membership through consoleusergroup. Large identifier lists are
 * split into batches, and a static helper copies containers into DBConsoleUser objects.
 */
using System.Collections.Generic;
using System.Text;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using System;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for ConsoleUser, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class ConsoleUserAdapter : ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "ConsoleUser"; } }
        protected override string IdnColumnName { get { return "CONSOLEUSER_IDN"; } }
        /// <summary>
        /// Twenty-two columns in the same order as the values in ToArray; a new column needs its
        /// value at the same position there.
        /// </summary>
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "CONSOLEUSER_IDN",
                     "USERNAME",
                     "RIGHTS",
                     "EMAIL",
                     "ADRIGHTS",
                     "USETIMEFILTER",
                     "STARTHOUR",
                     "STOPHOUR",
                     "ONSUNDAY",
                     "ONMONDAY",
                     "ONTUESDAY",
                     "ONWEDNESDAY",
                     "ONTHURSDAY",
                     "ONFRIDAY",
                     "ONSATURDAY",
                     "ZONED",
                     "USERTYPE",
                     "LASTLOGIN",
                     "GROUPS",
                     "OBJECTSID",
                     "APM_LDAP_SERVER_IDN",
		             "DISPLAYNAME"
                };
            }
        }
        #endregion

        #region "Constructor/Destructor"
        public ConsoleUserAdapter(UserManagement.Common.Containers.ConsoleUser obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Returns the ConsoleUser fields in Columns order; for example, Objectsid sits at index
        /// 19, the same position as OBJECTSID.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.ConsoleUser obj = _container as UserManagement.Common.Containers.ConsoleUser;
            return new object[] { 
                 obj.Idn,
                 obj.Username,
                 obj.Rights,
                 obj.Email,
                 obj.Adrights,
                 obj.Usetimefilter,
                 obj.Starthour,
                 obj.Stophour,
                 obj.Onsunday,
                 obj.Onmonday,
                 obj.Ontuesday,
                 obj.Onwednesday,
                 obj.Onthursday,
                 obj.Onfriday,
                 obj.Onsaturday,
                 obj.Zoned,
                 obj.Usertype,
                 obj.Lastlogin,
                 obj.Groups,
                 obj.Objectsid,
                 obj.ApmLdapServerIdn,
		         obj.Displayname
            };
        }
        #endregion

        #region "Methods: Queries"
        public ConsoleUser GetByUserName(string userName)
        {
            return ExecuteRowP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE USERNAME = ?", new object[] { userName });
        }

        public ConsoleUser GetBySid(string sid)
        {
            return ExecuteRowP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE OBJECTSID = ?", new object[] { sid });
        }

        /// <summary>
        /// Returns every user whose OBJECTSID is in the list, sending at most 1000 identifiers per
        /// query. An empty list returns an empty list without querying, and a null list throws at
        /// sids.Count.
        /// </summary>
        public List<ConsoleUser> GetBySids(List<string> sids)
        {
            if (sids.Count == 0)
                return new List<ConsoleUser>();

            int startPos = 0, batchSize = 1000;
            // Above 1000 entries, the list is cut into slices that each go through this method
            // again. Every slice is at most 1000 long, so each recursive call takes the
            // single-query branch. For 2500 sids the slices start at 0, 1000 and 2000, with
            // lengths 1000, 1000 and 500, and their results are appended in that order.
            if (sids.Count > batchSize)
            {
                List<ConsoleUser> result = new List<ConsoleUser>();
                while (startPos < sids.Count)
                {
                    // delta is the remaining count capped at batchSize, so the last slice never
                    // runs past the end of the list.
                    int delta = sids.Count - startPos;
                    if (delta > batchSize) delta = batchSize;
                    List<string> sidsBatch = sids.GetRange(startPos, delta);
                    result.AddRange(GetBySids(sidsBatch));
                    startPos += delta;
                }
                return result;
            }
            else
            {
                // Builds one ? placeholder per sid so that each identifier is bound as its own
                // parameter.
                StringBuilder CSV = new StringBuilder();
                foreach (string sid in sids)
                    CSV.Append("?, ");

                // Drops the trailing comma and space: for three sids, "?, ?, ?, " becomes "?, ?,
                // ?".
                if (CSV.Length >= 2)
                   CSV.Remove(CSV.Length - 2, 2);

                // Placeholders and the sids array share one order, so the nth ? receives the nth
                // sid. A sid repeated in two different slices returns its user once per slice.
                return ExecuteTableP<ConsoleUser>(
                   @"SELECT * FROM ConsoleUser WHERE OBJECTSID IN (" + CSV.ToString() + ")", sids.ToArray());
            }
        }

        public List<ConsoleUser> GetByType(int type)
        {
            return ExecuteTableP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE USERTYPE = ?", new object[] { type });
        }

        public List<ConsoleUser> GetByApmServerIdn(int apmServerIdn)
        {
            return ExecuteTableP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE APM_LDAP_SERVER_IDN = ?", new object[] { apmServerIdn });
        }


        #region Teams
        /// <summary>
        /// Teams are ConsoleUser rows too. TeamConsoleUser links a member's ConsoleUser_Idn to the
        /// team's ParentConsoleUser_Idn, and this returns every member row of the given team.
        /// </summary>
        public List<ConsoleUser> GetTeamMembers(ConsoleUser team)
        {
            return ExecuteTableP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE ConsoleUser_Idn in (SELECT ConsoleUser_Idn from TeamConsoleUser WHERE ParentConsoleUser_idn = ?)", 
                new object[] { team.Idn });
        }

        /// <summary>
        /// Works in the reverse direction of GetTeamMembers: it collects the ParentConsoleUser_Idn
        /// of each TeamConsoleUser row for the user and returns those team rows.
        /// </summary>
        public List<ConsoleUser> GetUserTeams(ConsoleUser user)
        {
            return ExecuteTableP<ConsoleUser>(
                @"SELECT * FROM ConsoleUser WHERE ConsoleUser_Idn in (SELECT DISTINCT ParentConsoleUser_Idn from TeamConsoleUser WHERE ConsoleUser_Idn = ?)",
                new object[] { user.Idn });
        }
        #endregion
        #region "Cached Groups"
        /// <summary>
        /// Joins consoleusergroup to ConsoleUser on group_idn, so the returned rows are the groups
        /// cached for the user, in no set order.
        /// </summary>
        public List<ConsoleUser> GetCachedUserGroups(ConsoleUser user)
        {
            return ExecuteTableP<ConsoleUser>(
                "Select g.* from consoleusergroup cug, consoleuser g where g.consoleuser_idn = cug.group_idn and cug.user_idn = ?", 
                new object[] { user.Idn});
        }
        /// <summary>
        /// Joins on user_idn instead, returning the cached members of the group sorted by UserName.
        /// </summary>
        public List<ConsoleUser> GetCachedGroupMembers(ConsoleUser group)
        {
            return ExecuteTableP<ConsoleUser>(
                "Select g.* from consoleusergroup cug, consoleuser g where g.consoleuser_idn = cug.user_idn and cug.group_idn = ? ORDER BY UserName",
                new object[] { group.Idn});
        }

        #endregion
        /// <summary>
        /// Copies each container, in list order, into a new DBConsoleUser. Only the fields set
        /// below are carried over, so Objectsid and ApmLdapServerIdn are left behind. A null list
        /// or null element throws.
        /// </summary>
        public static List<DBConsoleUser> ToDBConsoleUserList(List<ConsoleUser> users)
        {
            List<DBConsoleUser> consoleUserList = new List<DBConsoleUser>();
            DBConsoleUser consoleUser;

            foreach (UserManagement.Common.Containers.ConsoleUser db_ConsoleUser in users)
            {
                consoleUser = new DBConsoleUser();
                consoleUser.ADRights = db_ConsoleUser.Adrights;
                consoleUser.ConsoleUser_Idn = db_ConsoleUser.Idn;
                consoleUser.Groups = db_ConsoleUser.Groups;
                // If reading Lastlogin throws, the default DateTime is stored, so one bad value
                // doesn't stop the whole conversion.
                try
                {
                    consoleUser.LastLogin = db_ConsoleUser.Lastlogin;
                }
                catch
                {
                    consoleUser.LastLogin = new DateTime();
                }
                // Convert.ToBoolean turns each stored flag into a bool; for a numeric flag, any
                // nonzero value gives true and 0 gives false.
                consoleUser.OnFriday = Convert.ToBoolean(db_ConsoleUser.Onfriday);
                consoleUser.OnMonday = Convert.ToBoolean(db_ConsoleUser.Onmonday);
                consoleUser.OnSaturday = Convert.ToBoolean(db_ConsoleUser.Onsaturday);
                consoleUser.OnSunday = Convert.ToBoolean(db_ConsoleUser.Onsunday);
                consoleUser.OnThursday = Convert.ToBoolean(db_ConsoleUser.Onthursday);
                consoleUser.OnTuesday = Convert.ToBoolean(db_ConsoleUser.Ontuesday);
                consoleUser.OnWednesday = Convert.ToBoolean(db_ConsoleUser.Onwednesday);
                consoleUser.Rights = db_ConsoleUser.Rights;
                consoleUser.UserName = db_ConsoleUser.Username;
                consoleUser.Email = db_ConsoleUser.Email;
                consoleUser.UseTimeFilter = Convert.ToBoolean(db_ConsoleUser.Usetimefilter);
                // Start and stop hours get the same fallback as LastLogin: a getter that throws
                // leaves the default DateTime.
                try
                {
                    consoleUser.StartHour = db_ConsoleUser.Starthour;
                }
                catch
                {
                    consoleUser.StartHour = new DateTime();
                }
                try
                {
                    consoleUser.StopHour = db_ConsoleUser.Stophour;
                }
                catch
                {
                    consoleUser.StopHour = new DateTime();
                }
                consoleUser.Zoned = Convert.ToBoolean(db_ConsoleUser.Zoned);
                consoleUser.UserType = db_ConsoleUser.Usertype;
			    consoleUser.DisplayName = db_ConsoleUser.Displayname;
                consoleUserList.Add(consoleUser);
            }
            return consoleUserList;
        }
        #endregion

    }
}
