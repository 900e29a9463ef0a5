/*
 * Moves or removes everything a console user owns in the management database before that user's
 * ConsoleUser row is deleted. AssignUserObjectsToNewUser resolves both user names to
 * ConsoleUser_Idn values and merges each kind of CustomGroup tree into the new user's tree. It
 * then renames same-named policies and templates, moves scopes, team links, return-code templates
 * and group memberships, and runs a blanket owner update over the tables in dbTables.
 * DeleteUserWithoutReassign does the same walk but deletes instead. Both flows clear child rows
 * while the parent idns can still be looked up, and both finish with DeleteConsoleUser. Every
 * method gets the database handle from Get() and runs parameterized SQL on its own, with no shared
 * transaction.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class Users
    {
        /// <summary>
        /// Tables whose rows carry a ConsoleUser_Idn column and are handled generically by
        /// ReassignDBValue and DeleteDBValue after the specific handlers have run. The names are
        /// formatted straight into SQL text, so each entry must be a plain table name that has a
        /// ConsoleUser_Idn column. The list is public and mutable, so any change to it affects both
        /// the reassign flow and the delete flow.
        /// </summary>
        public static List<string> dbTables = new List<string> { "AgentBehavior", "AlertHandlerConfigs", "AlertActionFilters", "AlertRulesets", "APM_TG_POLICIES", "ClientConfig", "CM_CONFIG", "CustomGroup", "DashboardWidget", "DashboardCfg", "DeliveryMethod", "Exportable", "Layout", "LD_TASK", "LD_TASK_USER", "LP_GUILink", "MonitorLogFileRules", "MonitorRules", "PACKAGE", "PreferredServer", "Query", "Report", "ReturnCodeTemplate", "Script", "WebDefColumn" };

        /// <summary>
        /// Hands every object of oldconsoleuser to newconsoleuser and then deletes the old user.
        /// Neither name is checked here: a name that does not resolve gives -1, and every later
        /// statement uses that value as it is. The steps run in a fixed order. The typed
        /// CustomGroup merges come first, then renames and special tables, then the blanket
        /// dbTables update, then team links, and the delete comes last.
        /// </summary>
        public static void AssignUserObjectsToNewUser(string oldconsoleuser, string newconsoleuser)
        {
            int oldidn;
            int newidn;

            // Both idns are resolved once here for the idn-based helpers, but most helpers below
            // take the names and resolve them again on their own.
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            IsUserATeam(oldidn);
            IsUserATeam(newidn);

            // Each of these merges one CustomGroup Type: 0, 10, 17, 13, 1, 2, 3, 5 and 16, in call
            // order. Each moves the old user's root and child groups under the new user's root of
            // the same Type, or merges their members into it. They must run before the dbTables
            // loop, because that loop's CustomGroup branch moves only groups whose names are still
            // free.
            UpdateDevices(oldconsoleuser, newconsoleuser);
            UpdateCustomGroupPackages(oldconsoleuser, newconsoleuser);
            UpdateVirtualOSHosts(oldconsoleuser, newconsoleuser);
            UpdateOSDGroupMembers(oldconsoleuser, newconsoleuser);
            UpdateQueries(oldconsoleuser, newconsoleuser);
            UpdateReports(oldconsoleuser, newconsoleuser);
            UpdateScripts(oldconsoleuser, newconsoleuser);
            UpdateCustomColSet(oldconsoleuser, newconsoleuser);
            UpdateCustomGroupVuln(oldconsoleuser, newconsoleuser);
            UpdatePWRMGrPolicy(oldconsoleuser, newconsoleuser);
            UpdateProvTemp(oldconsoleuser, newconsoleuser);

            // Same-named AgentBehavior rows are renamed and moved here before the dbTables loop
            // reaches AgentBehavior. That way the blanket update there does not leave the new user
            // with two rows of one name.
            UpdateDuplicateNamesForTables(oldidn, newidn, "AgentBehavior", "Name", "AgentBehavior_Idn", "ConsoleUser_Idn");
            UpdateAllQueriesForUser(oldconsoleuser, newconsoleuser);
            UpdatePowerManagerInfo(oldconsoleuser, newconsoleuser);
            UpdateAllCustomGroupConsoleUsersForUser(oldconsoleuser, newconsoleuser);
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            // Scope links are moved before DeleteConsoleUser runs, because that call removes every
            // ConsoleUserScope row still held by the old idn.
            UpdateConsoleUserScope(oldconsoleuser, newconsoleuser);

            // Merges the CustomGroup rows of each of these Types by exact name: a name the new
            // user already has is deleted on the old side, and the rest are moved. Types not
            // listed here are only reached by the CustomGroup branch of the dbTables loop or by
            // the final delete.
            UpdateCustomGroupMisc(oldidn, newidn, 1000);
            UpdateCustomGroupMisc(oldidn, newidn, 1001);
            UpdateCustomGroupMisc(oldidn, newidn, 1002);
            UpdateCustomGroupMisc(oldidn, newidn, 1003);
            UpdateCustomGroupMisc(oldidn, newidn, 1004);
            UpdateCustomGroupMisc(oldidn, newidn, 1005);
            UpdateCustomGroupMisc(oldidn, newidn, 1007);
            UpdateCustomGroupMisc(oldidn, newidn, 1008);
            UpdateCustomGroupMisc(oldidn, newidn, 1009);
            UpdateCustomGroupMisc(oldidn, newidn, 1010);
            UpdateCustomGroupMisc(oldidn, newidn, 1011);
            UpdateCustomGroupMisc(oldidn, newidn, 1012);
            UpdateCustomGroupMisc(oldidn, newidn, 1100);
            UpdateCustomGroupMisc(oldidn, newidn, 1101);

            // Return-code templates are merged by description before the dbTables loop, which
            // would otherwise move every ReturnCodeTemplate row regardless of name.
            UpdateReturncodeData(oldconsoleuser, newconsoleuser);

            // The blanket pass runs after the specific handlers, so it only moves rows those
            // handlers left with the old idn. Layout rows are deleted rather than moved, and
            // CustomGroup rows are moved only when their name is free at the new user.
            foreach (string dbname in dbTables)
            {
                ReassignDBValue(oldidn, newidn, dbname);
            }

            // Copies team membership links from the old team to the new team when both are teams.
            // This must run before DeleteConsoleUser, which removes the old team's links and its
            // ConsoleUser row.
            UpdateConsoleUser(oldidn, newidn);

            DeleteConsoleUser(oldidn);            //Delete the ConsoleUser and the TeamUserRecord
        }

        /// <summary>
        /// Removes everything the user owns without handing it on. The per-type group deletes run
        /// first, then the removal of power, task, query, group and return-code dependents. The
        /// dbTables rows and the user itself go last. Task and query dependents are deleted while
        /// the LD_TASK and Query rows still exist, because those rows supply the idns that the
        /// dependent deletes look up.
        /// </summary>
        public static void DeleteUserWithoutReassign(string oldconsoleuser)
        {
            DeleteCustomGroupPackages(oldconsoleuser);
            DeleteVirtualOSHosts(oldconsoleuser);
            DeleteOSDGroupMembers(oldconsoleuser);
            DeleteDevices(oldconsoleuser);
            DeleteQueries(oldconsoleuser);
            DeleteReports(oldconsoleuser);
            DeleteScripts(oldconsoleuser);
            DeleteCustomGroupVuln(oldconsoleuser);
            DeleteCustomColSet(oldconsoleuser);
            DeletePWRMGrPolicy(oldconsoleuser);
            DeleteProvTemp(oldconsoleuser);
            DeleteOSDScripts(oldconsoleuser);
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DeletePowerManagerInfo(oldconsoleuser);
            DeleteAllTasksForUser(oldconsoleuser);
            DeleteAllQueriesForUser(oldconsoleuser);
            // By this point only non-root groups of Types with no specific delete handler should
            // remain; this removes every non-root group the user owns.
            DeleteCustomGroupGroups(oldconsoleuser);
            DeleteAllCustomGroupConsoleUsersForUser(oldconsoleuser);
            DeleteReturncodeData(oldconsoleuser);

            // The idn is resolved only now because the earlier helpers each resolve the name
            // themselves; an unresolved name gives -1, which the generic deletes then match
            // against.
            int oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            foreach (string dbname in dbTables)
            {
                DeleteDBValue(oldidn, dbname);
            }
            // The dbTables loop above has already deleted the user's CustomGroup rows, so
            // DeleteConsoleUser mainly clears team, scope and ConsoleUser rows here.
            DeleteConsoleUser(oldidn);            //Delete the ConsoleUser and the TeamUserRecord

        }

        /// <summary>
        /// Returns the ConsoleUser_Idn for a user name, or -1 when no row matches. The comparison
        /// is case-insensitive because both sides are upper-cased. A bare name with no backslash
        /// that is not found is retried as CoreName plus a backslash plus the name. For example, if
        /// CoreName is "SRV1", then "admin1" is retried as "SRV1\admin1".
        /// </summary>
        public static int GetConsoleUserIdnFromName(string consoleUserName)
        {
            int useridn = -1;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow row = lddb.ExecuteRowP("SELECT ConsoleUser_Idn FROM ConsoleUser WHERE UPPER(UserName) = UPPER(?)", consoleUserName);
            // The retry only happens for names without a backslash, so a name that is already
            // qualified and not found goes straight to -1.
            if (row == null && !consoleUserName.Contains("\\"))
            {
                //try core\user format
                consoleUserName = lddb.CoreName + "\\" + consoleUserName;
                row = lddb.ExecuteRowP("SELECT ConsoleUser_Idn FROM ConsoleUser WHERE UPPER(UserName) = UPPER(?)", consoleUserName);
            }

            // Column 0 is the only selected column, ConsoleUser_Idn.
            if (row != null)
            {
                useridn = Convert.ToInt32(row[0]);
            }

            return useridn;
        }

        /// <summary>
        /// Generic owner change for one table from dbTables. Layout rows are deleted instead of
        /// moved. CustomGroup rows are moved one by one only when the new user has no group of the
        /// same name, compared in upper case. Every other table gets a single UPDATE that repoints
        /// all of the old user's rows. The return value is always true.
        /// </summary>
        public static bool ReassignDBValue(int oldidn, int newidn, string dbtable)
        {
            bool returnStatus = true;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            if (dbtable == "Layout")
            {
                lddb.ExecuteNonQueryP("delete Layout where ConsoleUser_Idn = ?", oldidn);
            }
            else if (dbtable == "CustomGroup")
            {
                // For CustomGroup, a name clash keeps the old group with the old owner.
                // DeleteConsoleUser later deletes it through its own CustomGroup delete.
                string strsql = string.Format("select * from {0} where ConsoleUser_Idn = ?", dbtable);
                DataTable rows = lddb.ExecuteDataTableP(strsql, oldidn);
                DataRow drow;
                if (rows != null)
                {
                    foreach (DataRow prows in rows.Rows)
                    {
                        // The name is upper-cased on the C# side and compared with UPPER(Name), so
                        // "Sales" and "SALES" count as the same group for the clash check.
                        strsql = string.Format("select * from {0} where ConsoleUser_Idn = ? and UPPER(Name) = ?", dbtable);
                        drow = lddb.ExecuteRowP(strsql, newidn, prows["Name"].ToString().ToUpper());
                        if (drow == null)
                        {
                            strsql = string.Format("update {0} set ConsoleUser_idn = ? where ConsoleUser_Idn = ? AND CustomGroup_Idn = ?", dbtable);
                            lddb.ExecuteNonQueryP(strsql, newidn, oldidn, Convert.ToInt32(prows["CustomGroup_Idn"]));
                        }
                    }
                }
            }
            else
            {
                // The table name is formatted into the SQL, while the idns stay parameters. Any
                // table added to dbTables must have a ConsoleUser_Idn column or this statement
                // fails.
                string strsql = string.Format("update {0} set ConsoleUser_idn = ? where ConsoleUser_Idn = ?", dbtable);
                lddb.ExecuteNonQueryP(strsql, newidn, oldidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Generic delete of every row owned by oldidn in one dbTables table. Layout uses its own
        /// literal statement, but the effect is the same as the formatted one. The return value is
        /// always true.
        /// </summary>
        public static bool DeleteDBValue(int oldidn, string dbtable)
        {
            bool returnStatus = true;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            if (dbtable == "Layout")
            {
                lddb.ExecuteNonQueryP("Delete Layout where ConsoleUser_Idn = ?", oldidn);
            }
            else
            {
                string strsql = string.Format("Delete {0} where ConsoleUser_Idn = ?", dbtable);
                lddb.ExecuteNonQueryP(strsql, oldidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Removes a user or team and the rows that hang off it. It removes the team membership
        /// links, the group and scope links, any CustomGroup rows still owned, the ConsoleUser row
        /// and a Teams row whose Team_Idn equals the idn. The team check must come first, because
        /// it reads UserType from the ConsoleUser row that is deleted further down.
        /// </summary>
        public static bool DeleteConsoleUser(int useridn)
        {
            bool returnStatus = true;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            // For a team, the links where it is the parent are removed. For a plain user, the
            // links where it is a member are removed.
            if (IsUserATeam(useridn))
            {
                lddb.ExecuteNonQueryP("delete TeamConsoleUser where ParentConsoleUser_Idn = ?", useridn);
            }
            else
            {
                lddb.ExecuteNonQueryP("delete TeamConsoleUser where ConsoleUser_Idn = ?", useridn);
            }
            lddb.ExecuteNonQueryP("delete TeamUserGroups where ConsoleUser_Idn = ?", useridn);
            lddb.ExecuteNonQueryP("delete ConsoleUserScope where ConsoleUser_Idn = ?", useridn);
            lddb.ExecuteNonQueryP("delete CustomGroup where ConsoleUser_Idn = ?", useridn);
            lddb.ExecuteNonQueryP("delete ConsoleUser where ConsoleUser_Idn = ?", useridn);
            // Teams rows are keyed by the same idn as ConsoleUser, so for a plain user this delete
            // usually matches nothing.
            lddb.ExecuteNonQueryP("delete Teams where Team_Idn = ?", useridn);

            return returnStatus;
        }

        /// <summary>
        /// When both idns are teams, copies each member link of the old team to the new team unless
        /// the new team already has it. The old links are not removed here; DeleteConsoleUser
        /// deletes them later. If either side is not a team, nothing happens. The return value is
        /// always true.
        /// </summary>
        public static bool UpdateConsoleUser(int olduseridn, int newuseridn)
        {
            bool returnStatus = true;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable teams;

            if (IsUserATeam(olduseridn) && IsUserATeam(newuseridn))
            {
                teams = lddb.ExecuteDataTableP("SELECT * FROM TeamConsoleUser WHERE ParentConsoleUser_Idn = ?", olduseridn);
                if (teams != null)
                {
                    foreach (DataRow team in teams.Rows)
                    {
                        // team[1] is read by position as the member's ConsoleUser_Idn, so this
                        // depends on the TeamConsoleUser column order returned by SELECT *.
                        DataRow chk = lddb.ExecuteRowP("SELECT * FROM TeamConsoleUser WHERE ConsoleUser_Idn = ? AND ParentConsoleUser_Idn = ?", Convert.ToInt32(team[1]), newuseridn);
                        if (chk == null)
                        {
                            lddb.ExecuteInsertP("TeamConsoleUser", new string[] { "ParentConsoleUser_Idn", "ConsoleUser_Idn" }, newuseridn, Convert.ToInt32(team[1]));
                        }
                    }
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Moves the old user's scope assignments to the new user. Each ConsoleUserScope row is
        /// repointed unless the new user already has that Scope_Idn. The rows that were skipped as
        /// duplicates are then deleted, so the old user ends up with no scope rows.
        /// </summary>
        public static bool UpdateConsoleUserScope(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;

            int oldidn, newidn;

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable scopes = lddb.ExecuteDataTableP("SELECT * FROM ConsoleUserScope WHERE ConsoleUser_Idn = ?", oldidn);
            if (scopes != null)
            {
                foreach (DataRow scope in scopes.Rows)
                {
                    // Scope_Idn is passed as a string here; the value is only used for an equality
                    // match.
                    DataRow chk = lddb.ExecuteRowP("SELECT * FROM ConsoleUserScope WHERE ConsoleUser_Idn = ? AND Scope_Idn = ?", newidn, Convert.ToInt32(scope["Scope_Idn"]).ToString());
                    if (chk == null)
                    {
                        lddb.ExecuteScalarP("UPDATE ConsoleUserScope SET ConsoleUser_Idn = ? WHERE ConsoleUserScope_Idn = ?", newidn, Convert.ToInt32(scope["ConsoleUserScope_Idn"]).ToString());
                    }
                }

                // Runs after the loop, so it only removes the rows that were not repointed, which
                // are the ones whose scope the new user already held.
                lddb.ExecuteScalarP("DELETE ConsoleUserScope WHERE ConsoleUser_Idn = ?", oldidn);
            }

            return returnStatus;

        }

        /// <summary>
        /// Returns true only when the user's UserType column reads "1" as text. A missing row or
        /// any other value gives false.
        /// </summary>
        public static bool IsUserATeam(int useridn)
        {
            bool returnType = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow row = lddb.ExecuteRowP("select UserType from ConsoleUser where ConsoleUser_Idn = ?", useridn);
            if (row != null)
            {
                if (row[0].ToString() == "1")
                {
                    returnType = true;
                }
            }
            return returnType;
        }

        /// <summary>
        /// Returns every CustomGroup row the user owns, across all Types and levels.
        /// </summary>
        public static DataTable GetCustomGroupsForUser(int consoleuseridn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            DataTable customgroup = lddb.ExecuteDataTableP("select * from customgroup where consoleuser_idn = ?", consoleuseridn);
            return customgroup;
        }

        /// <summary>
        /// Exact-name lookup of one group for a user; the name comparison is left to the database,
        /// with no upper-casing.
        /// </summary>
        public static DataRow GetCustomGroup(string name, int idn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("SELECT * FROM CustomGroup WHERE Name = ? AND ConsoleUser_Idn = ?", name, idn);
            return customgroup;
        }

        public static DataRow GetCustomGroupByNameandConsoleUserIDn(string name, int consoleuseridn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("select * from CustomGroup where Name = ? and ConsoleUser_Idn = ?", name, consoleuseridn);
            return customgroup;
        }

        public static DataRow GetCustomGroupByTypeAndConsoleUserIDn(int type, int consoleuseridn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ?", type, consoleuseridn);
            return customgroup;
        }

        /// <summary>
        /// Returns a root group of the Type for the user, which is a row with no
        /// ParentCustomGroup_Idn. The merge methods use it as the top of each tree.
        /// </summary>
        public static DataRow GetMainCustomGroupByTypeAndConsoleUserIDn(int type, int consoleuseridn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND ParentCustomGroup_Idn IS NULL", type, consoleuseridn);
            return customgroup;
        }

        /// <summary>
        /// Returns every non-root group of the Type that the user owns, at any depth.
        /// </summary>
        public static DataTable GetTableCustomGroupByTypeAndConsoleUserIDn(int type, int consoleuseridn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable customgroup = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND ParentCustomGroup_Idn IS NOT NULL", type, consoleuseridn);
            return customgroup;
        }

        public static DataTable GetCustomGroupBySubGroups(int type, int consoleuseridn, int parentcustomgroup_idn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable customgroup = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND ParentCustomGroup_Idn =?", type, consoleuseridn, parentcustomgroup_idn);
            return customgroup;
        }

        /// <summary>
        /// Returns each distinct parent idn among the user's non-root groups of the Type. For
        /// example, groups whose parents are 7, 7 and 9 give [7, 9]. The merge methods then fetch
        /// the children of each parent, so every non-root group is visited exactly once.
        /// </summary>
        public static List<int> GetCustomGroupSubGroups(int type, int consoleuseridn)
        {
            List<int> subcustgrp = new List<int>();
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable customgroup = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND ParentCustomGroup_Idn IS NOT NULL", type, consoleuseridn);
            if (customgroup != null)
            {
                foreach (DataRow rows in customgroup.Rows)
                {
                    int parentidn = Convert.ToInt32(rows["ParentCustomGroup_Idn"]);
                    if (!subcustgrp.Contains(parentidn))
                    {
                        subcustgrp.Add(parentidn);
                    }
                }
            }
            return subcustgrp;
        }

        /// <summary>
        /// Counts the user's groups of the Type that sit directly under the given parent.
        /// </summary>
        public static int GetSubGroupCount(int type, int consoleuseridn, int parentcustomgroup_idn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND ParentCustomGroup_Idn =?", type, consoleuseridn, parentcustomgroup_idn);
            return Convert.ToInt32(customgroup[0]);
        }

        /// <summary>
        /// Reports whether the new user has any group of the Type whose upper-cased name begins
        /// with the given text. This is a prefix match, so "Sales" also matches "Sales 2".
        /// </summary>
        public static bool GroupExistsInNewUserGroup(int type, int newconsoleuseridn, string name)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            // The name is used as the LIKE pattern followed by "%", so the match is on the start
            // of the name rather than the whole name.
            DataRow customgroup = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND UPPER(Name) LIKE ?", type, newconsoleuseridn, name + "%");
            int resultnumber = Convert.ToInt32(customgroup[0]);
            if (resultnumber > 0)
            {
                returnStatus = true;
            }
            return returnStatus;
        }

        /// <summary>
        /// Returns column 0, the CustomGroup_Idn, of a group found by the same prefix match as
        /// GroupExistsInNewUserGroup. Callers check that method first, because a missing row would
        /// make the indexer throw.
        /// </summary>
        public static int GetNewGroupIdn(int type, int consoleuseridn, string name)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataRow customgroup = lddb.ExecuteRowP("SELECT * FROM CustomGroup WHERE Type = ? AND ConsoleUser_Idn = ? AND UPPER(Name) LIKE ?", type, consoleuseridn, name + "%");
            return Convert.ToInt32(customgroup[0]);
        }

        /// <summary>
        /// Moves the groups the new user now owns under each merged old group (key) onto the
        /// group it was merged into (value), before the merged old groups are deleted.
        /// </summary>
        private static void ReparentMergedGroups(Dictionary<int, int> mergedgrps, int newidn)
        {
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            foreach (KeyValuePair<int, int> merged in mergedgrps)
            {
                lddb.ExecuteNonQueryP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ? WHERE ParentCustomGroup_Idn = ? AND ConsoleUser_Idn = ?", merged.Value, merged.Key, newidn);
            }
        }

        /// <summary>
        /// Merges device members from group oldidn into group newidn. For each member, if newidn
        /// lacks it, the link is repointed; otherwise the old link is deleted. Either way the old
        /// group ends with no CustomGroupComputer rows, and no member appears twice in the new
        /// group.
        /// </summary>
        public static bool UpdateCustomGroupComputers(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable computers = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupComputer WHERE CustomGroup_Idn = ?", oldidn);
            if (computers != null)
            {
                foreach (DataRow rows in computers.Rows)
                {
                    // The count is checked per member so that a member already in the target group
                    // is not linked to it twice.
                    DataRow computer = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupComputer WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(computer[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupComputer SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        // Dropping the old link is enough here, because the same member is already
                        // linked to the target group.
                        lddb.ExecuteScalarP("DELETE CustomGroupComputer WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Merges the old user's CustomGroup rows of one Type by exact name, compared in upper
        /// case. A free name moves the group to the new user; a name already taken deletes the old
        /// group. For example, if the old user has "Lab" and "Office" and the new user has "LAB",
        /// then "Office" moves and "Lab" is deleted.
        /// </summary>
        public static bool UpdateCustomGroupMisc(int oldidn, int newidn, int type)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable misc = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, type);
            if (misc != null)
            {
                foreach (DataRow rows in misc.Rows)
                {
                    // The check is scoped to the same Type, so a name taken under another Type
                    // does not count as a clash.
                    DataRow miscrow = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ? AND UPPER(Name) = ?", newidn, type, rows["Name"].ToString().ToUpper());
                    int resultnumber = Convert.ToInt32(miscrow[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE ConsoleUser_Idn = ? AND Type = ? AND UPPER(Name) = ?", newidn, oldidn, type, rows["Name"].ToString().ToUpper());
                    }
                    else
                    {
                        // Deleting by upper-cased name removes every old group of this Type that
                        // shares the name, whatever its case.
                        lddb.ExecuteScalarP("DELETE CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ? AND UPPER(Name) = ?", oldidn, type, rows["Name"].ToString().ToUpper());
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupPackage links:
        /// move when free, delete the old link when the member is already in the target group.
        /// </summary>
        public static bool UpdatePackages(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable packages = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupPackage WHERE CustomGroup_Idn = ?", oldidn);
            if (packages != null)
            {
                foreach (DataRow rows in packages.Rows)
                {
                    DataRow package = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupPackage WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(package[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupPackage SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupPackage WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupScript links. It
        /// is used by the script merge and by the Type 13 merge.
        /// </summary>
        public static bool UpdateCGScripts(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable scripts = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupScript WHERE CustomGroup_Idn = ?", oldidn);
            if (scripts != null)
            {
                foreach (DataRow rows in scripts.Rows)
                {
                    DataRow script = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupScript WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(script[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupScript SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupScript WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupQuery links.
        /// </summary>
        public static bool UpdateCGQueries(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable query = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupQuery WHERE CustomGroup_Idn = ?", oldidn);
            if (query != null)
            {
                foreach (DataRow rows in query.Rows)
                {
                    DataRow resultquery = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupQuery WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(resultquery[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupQuery SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupQuery WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupReport links.
        /// </summary>
        public static bool UpdateCGReports(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable report = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupReport WHERE CustomGroup_Idn = ?", oldidn);
            if (report != null)
            {
                foreach (DataRow rows in report.Rows)
                {
                    DataRow rep = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupReport WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(rep[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupReport SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupReport WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupColumnSet links.
        /// </summary>
        public static bool UpdateCGColSets(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable colset = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupColumnSet WHERE CustomGroup_Idn = ?", oldidn);
            if (colset != null)
            {
                foreach (DataRow rows in colset.Rows)
                {
                    DataRow col = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupColumnSet WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(col[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupColumnSet SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupColumnSet WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same member merge as UpdateCustomGroupComputers, applied to CustomGroupVuln links.
        /// </summary>
        public static bool UpdateCGVul(int oldidn, int newidn)
        {
            bool returnStatus = false;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            DataTable vul = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupVuln WHERE CustomGroup_Idn = ?", oldidn);
            if (vul != null)
            {
                foreach (DataRow rows in vul.Rows)
                {
                    DataRow vulrow = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroupVuln WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, rows["Member_Idn"]);
                    int resultnumber = Convert.ToInt32(vulrow[0]);
                    if (resultnumber <= 0)
                    {
                        lddb.ExecuteScalarP("UPDATE CustomGroupVuln SET CustomGroup_Idn = ? WHERE CustomGroup_Idn = ? AND Member_Idn = ?", newidn, oldidn, rows["Member_Idn"]);
                    }
                    else
                    {
                        lddb.ExecuteScalarP("DELETE CustomGroupVuln WHERE CustomGroup_Idn = ? AND Member_Idn = ?", oldidn, rows["Member_Idn"]);
                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Merges the old user's Type 10 group tree into the new user's. It finds or creates the
        /// new root and merges the old root's package links into it. Each non-root group is then
        /// either merged into a same-prefix group of the new user or handed over with its owner
        /// changed. Finally it deletes every Type 10 group still owned by the old user. If the old
        /// user has no Type 10 root, nothing is changed.
        /// </summary>
        public static bool UpdateCustomGroupPackages(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            // Column 0 of the returned row is used as the group's CustomGroup_Idn throughout.
            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(10, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                // When the new user already has a root of this Type, its members are merged into
                // it instead of creating a second root.
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(10, newidn);
                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    // The copy is built by position from the SELECT * row. Index 2 is replaced by
                    // the name and index 4 by the new idn, while indexes 1, 3 and 5 to 12 must
                    // line up with the listed columns. The return value is taken as the new
                    // group's idn.
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                // Runs before the children are moved, so the old root is empty of package links
                // when the final delete removes it.
                UpdatePackages(parentIdn, maingroupidn);

                // Children are visited parent by parent, so every non-root group of this Type is
                // handled once, whatever its depth.
                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(10, oldidn);
                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(10, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            // Direct children of the old root must be re-parented onto the new
                            // root. Deeper groups keep their parent idn and only change owner.
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                // A same-prefix group at the new user takes this group's members,
                                // and the emptied old group stays with the old owner until the
                                // final delete.
                                if (GroupExistsInNewUserGroup(10, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(10, newidn, rows["Name"].ToString());
                                    UpdatePackages(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                }
                                else
                                {
                                    // Moves the child and its subtree link in one statement,
                                    // re-parenting it under the new root and changing its owner.
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(10, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(10, newidn, rows["Name"].ToString());
                                    UpdatePackages(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                }
                                else
                                {
                                    // Only the owner changes, so the group stays under its own
                                    // parent.
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }

                ReparentMergedGroups(mergedgrps, newidn);

                // Removes the old root and every child that was merged rather than moved. Those
                // are the only Type 10 groups still owned by the old idn.
                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 10);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes every non-root group the user owns, of any Type. It leaves root groups for other
        /// deletes.
        /// </summary>
        public static bool DeleteCustomGroupGroups(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            lddb.ExecuteNonQueryP("DELETE CustomGroup where ParentCustomGroup_Idn IS NOT NULL AND ConsoleUser_Idn = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Removes the user's return-code templates. The mappings for each template are deleted
        /// first, while the template idns can still be read, and then the templates themselves.
        /// </summary>
        public static bool DeleteReturncodeData(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataTable idns = lddb.ExecuteDataTableP("SELECT ReturnCodeTemplate_Idn FROM ReturnCodeTemplate WHERE ConsoleUser_Idn = ?", oldidn);
            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    // Mappings are keyed by template idn, not by user, so they can only be found
                    // through this per-template loop.
                    lddb.ExecuteNonQueryP("DELETE ReturnCodeMapping where ReturnCodeTemplate_Idn = ?", rows["ReturnCodeTemplate_Idn"]);
                }
            }
            lddb.ExecuteNonQueryP("DELETE ReturnCodeTemplate where ConsoleUser_Idn = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Merges the old user's return-code templates into the new user's by EnuDescription,
        /// compared in upper case. A free description moves the template. A taken one has its
        /// mapping rows merged into the matching template, adding only mappings whose description
        /// is missing there. Old mappings and templates still owned by the old user are then
        /// deleted.
        /// </summary>
        public static bool UpdateReturncodeData(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            int newidn = GetConsoleUserIdnFromName(newconsoleuser);
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM ReturnCodeTemplate WHERE ConsoleUser_Idn = ?", oldidn);
            if (rows != null)
            {
                foreach (DataRow rows1 in rows.Rows)
                {
                    // A null row means the new user has no template with this description, so the
                    // whole template can change owner.
                    DataRow drow = lddb.ExecuteRowP("SELECT * FROM ReturnCodeTemplate WHERE ConsoleUser_Idn = ? AND UPPER(EnuDescription) = ?", newidn, Convert.ToString(rows1["EnuDescription"]).ToUpper());
                    if (drow == null)
                    {
                        lddb.ExecuteScalarP("UPDATE ReturnCodeTemplate SET ConsoleUser_Idn = ? WHERE EnuDescription = ? AND ConsoleUser_Idn = ?", newidn, Convert.ToString(rows1["EnuDescription"]).ToString(), oldidn);
                    }
                    else
                    {
                        // Here the new user already has a template of this description, so only
                        // the mappings it lacks are carried over to that template.
                        DataTable subrows = lddb.ExecuteDataTableP("SELECT * FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ?", Convert.ToInt32(rows1["ReturnCodeTemplate_Idn"]));
                        if (subrows != null)
                        {
                            foreach (DataRow subrows1 in subrows.Rows)
                            {
                                // Mappings are compared by upper-cased EnuDescription within the
                                // target template, so a mapping already present there is not
                                // copied twice.
                                DataRow subrows2 = lddb.ExecuteRowP("SELECT * FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ? AND UPPER(EnuDescription) = ?", Convert.ToInt32(drow["ReturnCodeTemplate_Idn"]), Convert.ToString(subrows1["EnuDescription"]).ToUpper());
                                if (subrows2 == null)
                                {
                                    lddb.ExecuteScalarP("UPDATE ReturnCodeMapping SET ReturnCodeTemplate_Idn = ? WHERE EnuDescription = ? AND ReturnCodeTemplate_Idn = ?", Convert.ToInt32(drow["ReturnCodeTemplate_Idn"]), Convert.ToString(subrows1["EnuDescription"]).ToString(), Convert.ToInt32(subrows1["ReturnCodeTemplate_Idn"]));
                                }
                            }
                        }
                        lddb.ExecuteScalarP("DELETE ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ?", Convert.ToInt32(rows1["ReturnCodeTemplate_Idn"]));
                    }
                }
                // Removes the templates that matched an existing description at the new user; the
                // moved ones no longer carry oldidn.
                lddb.ExecuteScalarP("DELETE ReturnCodeTemplate WHERE ConsoleUser_Idn = ?", oldidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's Type 10 group tree and its package links. For a user who is not a
        /// team and has no Type 10 group, it looks for a group named with the user name in single
        /// quotes followed by " packages". For example, "admin1" gives "'admin1' packages". It then
        /// deletes the links of the root and of its direct children, then the children, then the
        /// root.
        /// </summary>
        public static bool DeleteCustomGroupPackages(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(10, oldidn);
            // The name fallback is skipped for teams, so a team with no Type 10 group is left
            // untouched.
            if ((maincustgrp == null) && (!isTeams))
            {
                maincustgrp = GetCustomGroup("'" + oldconsoleuser + "' packages", oldidn);
            }

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                // The idn guard keeps a -1 value from reaching the deletes.
                if (parentIdn > -1)
                {
                    lddb.ExecuteNonQueryP("delete CustomGroupPackage where CustomGroup_Idn = ?", parentIdn);

                    // Package links of the direct children are deleted before the children
                    // themselves, while their idns can still be read.
                    DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                    if (rows != null)
                    {
                        foreach (DataRow drow in rows.Rows)
                        {
                            lddb.ExecuteNonQueryP("delete CustomGroupPackage where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                        }
                    }

                    // Children go before the root, so no group is left pointing at a parent that
                    // no longer exists.
                    lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                    lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Same tree merge as UpdateCustomGroupPackages, for Type 5 groups and their column-set
        /// links. It copies or reuses the root, merges or moves the children, and deletes what the
        /// old user still owns of Type 5.
        /// </summary>
        public static bool UpdateCustomColSet(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(5, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(5, newidn);
                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                // The old root's column-set links are merged before the children are handled,
                // which leaves the root empty for the final delete.
                UpdateCGColSets(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(5, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(5, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(5, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(5, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGColSets(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(5, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(5, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGColSets(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }
                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 5);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 5);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 5 group, its column-set links, the links of its direct
        /// children, the children and then the group itself. Unlike the package delete, there is no
        /// name fallback.
        /// </summary>
        public static bool DeleteCustomColSet(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            // Only the row returned for Type 5 is treated as the root; any other Type 5 groups are
            // left for the later group and dbTables deletes.
            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(5, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                lddb.ExecuteNonQueryP("delete CustomGroupColumnSet where CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupColumnSet where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Hands the old user's PWM_POLICY_DEF rows to the new user. It first renames and moves
        /// rows whose NAME the new user already has, then moves the rest with a single UPDATE. The
        /// order matters, because running the UPDATE first would leave both of a pair with the same
        /// name under the new user.
        /// </summary>
        public static bool UpdatePWRMGrPolicy(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);
            // The duplicate check below keys on NAME and PWM_POLICY_DEF_IDN, with OWNING_USER_IDN
            // as the owner column, passed as text to UpdateDuplicateNamesForTables.
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            //Duplicate POWERMANAGEMENT GROUP POLICY name fix
            UpdateDuplicateNamesForTables(oldidn, newidn, "PWM_POLICY_DEF", "NAME", "PWM_POLICY_DEF_IDN", "OWNING_USER_IDN");

            //UPDATE POWERMANAGEMENT GROUP POLICY
            lddb.ExecuteNonQueryP("UPDATE PWM_POLICY_DEF SET OWNING_USER_IDN = ? where OWNING_USER_IDN = ?", newidn, oldidn);

            return returnStatus;
        }

        /// <summary>
        /// Removes the PWM_POLICY_SCHEME_REL links of each policy owned by the user, then the
        /// policies. The links are found through the policy idns, so they must go first.
        /// </summary>
        public static bool DeletePWRMGrPolicy(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataTable rows = lddb.ExecuteDataTableP("SELECT PWM_POLICY_DEF_IDN FROM PWM_POLICY_DEF WHERE OWNING_USER_IDN = ?", oldidn);
            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    lddb.ExecuteNonQueryP("DELETE PWM_POLICY_SCHEME_REL WHERE PWM_POLICY_DEF_IDN = ?", row[0]);
                }
            }
            lddb.ExecuteNonQueryP("DELETE PWM_POLICY_DEF WHERE OWNING_USER_IDN = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Hands PROV_TEMPLATE_DEF rows to the new user, renaming clashing names first as with
        /// power policies. Afterwards it deletes the PROV_PRESENTATION_NODE rows of ENTRY_TYPE 2 or
        /// 3 whose ENTRY_IDN equals the old user idn.
        /// </summary>
        public static bool UpdateProvTemp(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            //Duplicate PROVISIONING TEMPLATES name fix
            UpdateDuplicateNamesForTables(oldidn, newidn, "PROV_TEMPLATE_DEF", "NAME", "PROV_TEMPLATE_DEF_IDN", "OWNING_USER_IDN");

            //UPDATE PROVISIONING TEMPLATES
            lddb.ExecuteNonQueryP("UPDATE PROV_TEMPLATE_DEF SET OWNING_USER_IDN = ? where OWNING_USER_IDN = ?", newidn, oldidn);
            // These nodes are matched on ENTRY_IDN against the user idn, not a template idn, so
            // they are dropped rather than repointed.
            lddb.ExecuteNonQueryP("DELETE PROV_PRESENTATION_NODE WHERE (ENTRY_TYPE = 2 OR ENTRY_TYPE = 3 ) AND ENTRY_IDN = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Deletes the PROV_TEMPLATE_REL and PROV_ACTION_ORDER rows of each template the user owns.
        /// It also deletes the presentation nodes of ENTRY_TYPE 2 or 3 that carry the user idn.
        /// </summary>
        public static bool DeleteProvTemp(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            // The template idns are read first because both child tables are keyed by template idn
            // rather than by owner.
            DataTable rows = lddb.ExecuteDataTableP("SELECT PROV_TEMPLATE_DEF_IDN FROM PROV_TEMPLATE_DEF WHERE OWNING_USER_IDN = ?", oldidn);
            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    lddb.ExecuteNonQueryP("DELETE PROV_TEMPLATE_REL WHERE PROV_TEMPLATE_DEF_IDN = ?", row[0]);
                    lddb.ExecuteNonQueryP("DELETE PROV_ACTION_ORDER WHERE PROV_TEMPLATE_DEF_IDN = ?", row[0]);
                }
            }
            lddb.ExecuteNonQueryP("DELETE PROV_PRESENTATION_NODE WHERE ENTRY_TYPE = 2 and ENTRY_IDN = ?", oldidn);
            lddb.ExecuteNonQueryP("DELETE PROV_PRESENTATION_NODE WHERE (ENTRY_TYPE = 2 OR ENTRY_TYPE = 3 ) AND ENTRY_IDN = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 17 groups, like UpdateCustomGroupPackages but with no member table
        /// to merge. A child whose name prefix already exists at the new user is left with the old
        /// owner and removed by the final delete. Other children are re-parented or have their
        /// owner changed.
        /// </summary>
        public static bool UpdateVirtualOSHosts(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(17, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(17, newidn);
                if (mainrow2 != null)
                {
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }
                else
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(17, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(17, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                // No members are carried over for this Type, so a name clash
                                // simply leaves the old group to be deleted.
                                if (GroupExistsInNewUserGroup(17, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(17, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(17, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(17, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }

                ReparentMergedGroups(mergedgrps, newidn);

                // The second statement removes the old root and any clashing children still owned
                // by the old idn.
                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 17);
                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 17);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 13 groups, like UpdateCustomGroupPackages, but the members merged
        /// are CustomGroupScript links through UpdateCGScripts.
        /// </summary>
        public static bool UpdateOSDGroupMembers(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(13, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(13, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                // The old root's script links are merged into the new root before its children are
                // re-parented or merged.
                UpdateCGScripts(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(13, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(13, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(13, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(13, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGScripts(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(13, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(13, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGScripts(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }

                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 13);
                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 13);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 17 group, then its direct children and the group itself.
        /// It deletes no member rows, because none are handled for this Type.
        /// </summary>
        public static bool DeleteVirtualOSHosts(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(17, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                // Direct children are deleted before the root; deeper descendants are left to
                // DeleteCustomGroupGroups and the dbTables delete.
                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 13 group with its script links, the script links of its
        /// direct children, the children and the group itself.
        /// </summary>
        public static bool DeleteOSDGroupMembers(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(13, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                // Links are removed while the group idns can still be read through
                // ParentCustomGroup_Idn.
                lddb.ExecuteNonQueryP("DELETE CustomGroupScript WHERE CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupScript where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Moves all CustomGroupComputer links from the old user's first Type 0 group to the new
        /// user's Type 0 group. If the new user has none, it creates one named "My Devices" from
        /// the old row. Child groups are not touched.
        /// </summary>
        public static bool UpdateMyDevices(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My Devices";
            int mycustgroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            // This lookup takes any Type 0 group, root or not, unlike the Main lookup used by
            // UpdateDevices.
            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(0, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(0, newidn);

                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    // Same positional copy as in the tree merges, with the fixed name in place of
                    // index 2 and the new idn in place of index 4.
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    // A plain repoint with no duplicate check, so a device already in the target
                    // group ends up linked there twice.
                    lddb.ExecuteNonQueryP("Update CustomGroupComputer set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Deletes the device links of the user's first Type 0 group and then the group.
        /// </summary>
        public static bool DeleteMyDevices(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(0, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupComputer where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Makes sure the new user has a group named "My virtual OS hosts", copying the old user's
        /// Type 17 row if needed. No members or children are moved.
        /// </summary>
        public static bool UpdateMyVirtualOSHosts(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My virtual OS hosts";
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(17, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                // The new user's group is found by exact name here, not by Type.
                DataRow mainrow2 = GetCustomGroupByNameandConsoleUserIDn(customgroupname, newidn);
                if (mainrow2 != null)
                {
                    int mycustgroupidn = Convert.ToInt32(mainrow2[0]);
                }
                else
                {
                    lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the user's first Type 17 group row only; its children and members are not
        /// touched.
        /// </summary>
        public static bool DeleteMyVirtualOSHosts(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(17, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Same pattern as UpdateMyDevices for Type 1 groups and CustomGroupQuery links, creating
        /// "My queries" when the new user has no Type 1 group.
        /// </summary>
        public static bool UpdateMyQueries(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My queries";
            int mycustgroupidn = -1;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(1, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(1, newidn);
                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    lddb.ExecuteScalarP("Update CustomGroupQuery set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the query links of the user's first Type 1 group and then the group.
        /// </summary>
        public static bool DeleteMyQueries(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(1, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupQuery where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("Delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Same pattern as UpdateMyDevices for Type 10 groups and CustomGroupPackage links,
        /// creating "My packages" when needed.
        /// </summary>
        public static bool UpdateMyPackages(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My packages";
            int mycustgroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(10, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(10, newidn);
                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    lddb.ExecuteScalarP("Update CustomGroupPackage set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the package links of the user's first Type 10 group and then the group.
        /// </summary>
        public static bool DeleteMyPackages(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(10, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupPackage where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Same pattern as UpdateMyDevices for Type 3 groups and CustomGroupScript links, creating
        /// "My scripts" when needed.
        /// </summary>
        public static bool UpdateMyScripts(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My scripts";
            int mycustgroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(3, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(3, newidn);
                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    lddb.ExecuteScalarP("Update CustomGroupScript set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the script links of the user's first Type 3 group and then the group.
        /// </summary>
        public static bool DeleteMyScripts(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(3, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupScript where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("Delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Same pattern as UpdateMyDevices for Type 5 groups and CustomGroupColumnset links,
        /// creating "My column sets" when needed.
        /// </summary>
        public static bool UpdateMyColumnSets(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My column sets";
            int mycustgroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(5, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(5, newidn);
                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    lddb.ExecuteScalarP("Update CustomGroupColumnset set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the column-set links of the user's first Type 5 group and then the group.
        /// </summary>
        public static bool DeleteMyColumnSets(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(5, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupColumnset where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Same pattern as UpdateMyDevices for Type 2 groups and CustomGroupReport links, creating
        /// "My reports" when needed.
        /// </summary>
        public static bool UpdateMyReports(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My reports";
            int mycustgroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(2, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByTypeAndConsoleUserIDn(2, newidn);
                if (mainrow2 != null)
                {
                    mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    mycustgroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                if (mycustgroupidn > -1)
                {
                    lddb.ExecuteScalarP("Update CustomGroupReport set CustomGroup_Idn = ? where CustomGroup_Idn = ?", mycustgroupidn, parentIdn);
                }

            }
            return returnStatus;

        }

        /// <summary>
        /// Deletes the report links of the user's first Type 2 group and then the group.
        /// </summary>
        public static bool DeleteMyReports(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow mycust = GetCustomGroupByTypeAndConsoleUserIDn(2, oldidn);
            if (mycust != null)
            {
                int mycustidn = Convert.ToInt32(mycust[0]);
                if (mycustidn > -1)
                {
                    lddb.ExecuteNonQueryP("Delete CustomGroupReport where CustomGroup_Idn = ?", mycustidn);
                }
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", mycustidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Makes sure the new user has a group named "My OSD Group members" when the old user has
        /// one. The copy comes from the old row, and no members are moved.
        /// </summary>
        public static bool UpdateMyOSDGroupMembers(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = "My OSD Group members";
            string lookupcustgrpname = "My OSD Group members";

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            // Both lookups here are by exact name rather than by Type.
            DataRow maincustgrp = GetCustomGroupByNameandConsoleUserIDn(customgroupname, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetCustomGroupByNameandConsoleUserIDn(lookupcustgrpname, newidn);
                if (mainrow2 != null)
                {
                    int mycustgroupidn = Convert.ToInt32(mainrow2[0]);

                }
                else
                {
                    lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], lookupcustgrpname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's group named "My OSD Group members", only that row.
        /// </summary>
        public static bool DeleteMyOSDGroupMembers(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;

            CyviViaDatabase lddb = CyviViaDatabase.Get();
            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            string lookupcustgrpname = "My OSD Group members";

            DataRow maincustgrp = GetCustomGroupByNameandConsoleUserIDn(lookupcustgrpname, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 0 groups with CustomGroupComputer members, following the same steps
        /// as UpdateCustomGroupPackages: reuse or copy the root, merge the root's devices, merge or
        /// move each child, then delete what the old user still owns of Type 0.
        /// </summary>
        public static bool UpdateDevices(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            string customgroupname = string.Empty;
            int maingroupidn = -1;

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(0, oldidn);

            if (maincustgrp != null)
            {
                // The name is read before the branch here, but it is only used when a new root has
                // to be created.
                customgroupname = maincustgrp["Name"].ToString();
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(0, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);

                }

                if (!ismainFound)
                {
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                // Devices already in the new root are dropped from the old root, and the rest are
                // repointed.
                UpdateCustomGroupComputers(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(0, oldidn);

                foreach (int subgrprows in subgrps)
                {
                    DataTable subcustgrp = GetCustomGroupBySubGroups(0, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(0, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(0, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCustomGroupComputers(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(0, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(0, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCustomGroupComputers(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }

                ReparentMergedGroups(mergedgrps, newidn);

                // The second delete removes the old root and every child merged into an existing
                // new-user group.
                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 0);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 0);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 0 group and its device links, the device links of its
        /// direct children, the children and then the group.
        /// </summary>
        public static bool DeleteDevices(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(0, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                // Device links go first so that none still point at a deleted group.
                lddb.ExecuteNonQueryP("delete CustomGroupComputer where CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupComputer where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 1 groups with CustomGroupQuery members, in the same steps as
        /// UpdateCustomGroupPackages.
        /// </summary>
        public static bool UpdateQueries(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(1, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(1, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                // Merges the query links held by the old root before its children are processed.
                UpdateCGQueries(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(1, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(1, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(1, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(1, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGQueries(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(1, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(1, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGQueries(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }
                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 1);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 1);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 1 group with its query links, the links of its direct
        /// children, the children and then the group.
        /// </summary>
        public static bool DeleteQueries(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(1, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                lddb.ExecuteNonQueryP("delete CustomGroupQuery where CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupQuery where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 2 groups with CustomGroupReport members, in the same steps as
        /// UpdateCustomGroupPackages.
        /// </summary>
        public static bool UpdateReports(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(2, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(2, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);

                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                UpdateCGReports(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(2, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(2, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(2, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(2, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGReports(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(2, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(2, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGReports(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }
                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 2);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 2);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 2 group with its report links, the links of its direct
        /// children, the children and then the group.
        /// </summary>
        public static bool DeleteReports(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(2, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                lddb.ExecuteNonQueryP("delete CustomGroupReport where CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupReport where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 3 groups with CustomGroupScript members, in the same steps as
        /// UpdateCustomGroupPackages.
        /// </summary>
        public static bool UpdateScripts(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(3, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(3, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);

                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                UpdateCGScripts(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(3, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(3, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(3, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(3, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGScripts(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(3, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(3, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGScripts(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }
                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 3);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 3);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's first Type 3 group tree with its script links. It first removes the
        /// OSDSettings rows of every Script the user owns, but only when such a group exists.
        /// </summary>
        public static bool DeleteScripts(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            bool isTeams = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            isTeams = IsUserATeam(oldidn);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(3, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);

                // Scripts are found by owner, so the settings are cleared whether or not the
                // scripts sit in this group.
                DataTable idns = lddb.ExecuteDataTableP("SELECT Script_Idn from Script WHERE CONSOLEUSER_IDN = ?", oldidn);
                if (idns != null)
                {
                    foreach (DataRow rows in idns.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete OSDSettings where Script_Idn = ?", rows[0]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroupScript where CustomGroup_Idn = ?", parentIdn);

                DataTable rows1 = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows1 != null)
                {
                    foreach (DataRow drow in rows1.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupScript where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Removes the OSDSettings rows of every Script the user owns, whether or not the user has
        /// script groups. It must run before the dbTables delete removes the Script rows that
        /// supply these idns.
        /// </summary>
        public static bool DeleteOSDScripts(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataTable idns = lddb.ExecuteDataTableP("SELECT Script_Idn from Script WHERE CONSOLEUSER_IDN = ?", oldidn);
            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    lddb.ExecuteNonQueryP("delete OSDSettings where Script_Idn = ?", rows[0]);
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the power-management policies, schemes, end processes and user record owned by
        /// the user. The scheme links of the policies are removed earlier by DeletePWRMGrPolicy.
        /// </summary>
        public static bool DeletePowerManagerInfo(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            //Delete PowerManagement Group policy 
            lddb.ExecuteNonQueryP("DELETE PWM_POLICY_DEF WHERE OWNING_USER_IDN = ?", oldidn);

            //Delete PowerManagement Schemes
            lddb.ExecuteNonQueryP("DELETE PWM_SCHEME_DEF WHERE OWNING_USER_IDN = ?", oldidn);

            //Delete PowerManagement End Processes
            lddb.ExecuteNonQueryP("DELETE PWM_END_PROCESS WHERE Owning_User_Idn = ?", oldidn);

            //DELETE PowerManagement USER RECORD 
            lddb.ExecuteNonQueryP("DELETE PWM_USER_RECORD WHERE ConsoleUser_Idn = ?", oldidn);

            return returnStatus;
        }

        /// <summary>
        /// Moves the old user's power-management policies, schemes, end processes and user record
        /// to the new user. Each UPDATE is guarded only by its select returning a table. The four
        /// deletes at the end then clear any row still keyed to the old idn.
        /// </summary>
        public static bool UpdatePowerManagerInfo(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            CyviViaDatabase lddb = CyviViaDatabase.Get();

            // Policies are normally already moved by UpdatePWRMGrPolicy, which runs earlier, so
            // this UPDATE usually finds nothing.
            DataTable pwrmanager = lddb.ExecuteDataTableP("SELECT * FROM PWM_POLICY_DEF WHERE OWNING_USER_IDN = ?", oldidn);
            if (pwrmanager != null)
            {
                //UPDATE POWERMANAGEMENT GROUP POLICY
                lddb.ExecuteScalarP("Update PWM_POLICY_DEF set OWNING_USER_IDN = ? where OWNING_USER_IDN = ?", newidn, oldidn);
            }

            pwrmanager = lddb.ExecuteDataTableP("SELECT * FROM PWM_SCHEME_DEF WHERE OWNING_USER_IDN = ?", oldidn);
            if (pwrmanager != null)
            {
                //UPDATE POWERMANAGEMENT Schemes
                lddb.ExecuteScalarP("Update PWM_SCHEME_DEF set OWNING_USER_IDN = ? where OWNING_USER_IDN = ?", newidn, oldidn);
            }

            pwrmanager = lddb.ExecuteDataTableP("SELECT * FROM PWM_END_PROCESS WHERE Owning_User_Idn = ?", oldidn);
            if (pwrmanager != null)
            {
                //UPDATE POWERMANAGEMENT End Processes
                lddb.ExecuteScalarP("Update PWM_END_PROCESS set Owning_User_Idn = ? where Owning_User_Idn = ?", newidn, oldidn);
            }

            pwrmanager = lddb.ExecuteDataTableP("SELECT * FROM PWM_USER_RECORD WHERE ConsoleUser_Idn = ?", oldidn);
            if (pwrmanager != null)
            {
                //UPDATE POWERMANAGEMENT USER RECORD 
                lddb.ExecuteScalarP("Update PWM_USER_RECORD set ConsoleUser_Idn = ? where ConsoleUser_Idn = ?", newidn, oldidn);
            }

            //Delete PowerManagement Group policy 
            lddb.ExecuteNonQueryP("DELETE PWM_POLICY_DEF WHERE OWNING_USER_IDN = ?", oldidn);

            //Delete PowerManagement Schemes
            lddb.ExecuteNonQueryP("DELETE PWM_SCHEME_DEF WHERE OWNING_USER_IDN = ?", oldidn);

            //Delete PowerManagement End Processes
            lddb.ExecuteNonQueryP("DELETE PWM_END_PROCESS WHERE Owning_User_Idn = ?", oldidn);

            //DELETE PowerManagement USER RECORD 
            lddb.ExecuteNonQueryP("DELETE PWM_USER_RECORD WHERE ConsoleUser_Idn = ?", oldidn);


            return returnStatus;
        }

        /// <summary>
        /// Deletes the dependent rows of every LD_TASK the user owns across sixteen task tables.
        /// The LD_TASK rows themselves are removed later by the dbTables delete, which must come
        /// after this so that the task idns can still be read here.
        /// </summary>
        public static bool DeleteAllTasksForUser(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            // Column 0 of each row is LD_TASK_IDN, used as the key for every dependent delete
            // below.
            DataTable idns = lddb.ExecuteDataTableP("SELECT LD_TASK_IDN FROM LD_TASK WHERE CONSOLEUSER_IDN = ?", oldidn);

            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    lddb.ExecuteNonQueryP("DELETE ApmCommandLines WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE ApmTaskObjects WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE DistributionTaskLog WHERE LD_Task_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE LD_ASYNC_REPLY WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE LD_LDAP_TARGETS WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE LD_TASK_MACHINE WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE LD_TASK_USER WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE LD_TASK_SMTP WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE ProxyTask WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE ScheduledQueries WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE TaskAllowedMachines WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE TaskBnfMacros WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE TaskContent WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE TaskFiles WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE TaskPolicy WHERE LD_TASK_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE UpgradedPolicies WHERE LD_TASK_IDN = ?", rows[0]);
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Deletes everything that refers to each Query the user owns: group links, dynamic groups,
        /// packages with the query as prerequisite, computer groups, fields, sort, reports,
        /// scheduled runs and web columns. The Query rows themselves go later in the dbTables
        /// delete, which must run after this.
        /// </summary>
        public static bool DeleteAllQueriesForUser(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            DataTable idns = lddb.ExecuteDataTableP("SELECT Query_Idn FROM Query WHERE CONSOLEUSER_IDN = ?", oldidn);

            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    lddb.ExecuteNonQueryP("DELETE CustomGroupColumnSet WHERE Member_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE CustomGroupDynamic WHERE Member_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE CustomGroupQuery WHERE Member_Idn = ?", rows[0]);
                    // Packages and reports are deleted here whoever owns them, because they are
                    // matched by query idn, not by owner.
                    lddb.ExecuteNonQueryP("DELETE PACKAGE WHERE PRE_REQ_QUERY_IDN = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE SLM_ComputerGroup WHERE QueryId = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE QueryFields WHERE Query_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE QuerySort WHERE Query_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE Report WHERE Query_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE ScheduledQueriesTemp WHERE Query_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE ScheduledQueries WHERE Query_Idn = ?", rows[0]);
                    lddb.ExecuteNonQueryP("DELETE WebDefColumn WHERE Query_Idn = ?", rows[0]);
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Hands the old user's queries to the new user by name. A free name moves the query. A
        /// name the new user already has deletes the old query and every row that refers to it,
        /// with the same table list as DeleteAllQueriesForUser.
        /// </summary>
        public static bool UpdateAllQueriesForUser(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn, newidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataTable idns = lddb.ExecuteDataTableP("SELECT * FROM Query WHERE ConsoleUser_Idn = ?", oldidn);
            DataTable chkidns;

            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    // The name is compared with a plain equality in SQL, so whether case matters
                    // depends on the database collation.
                    chkidns = lddb.ExecuteDataTableP("SELECT * FROM Query WHERE CONSOLEUSER_IDN = ? AND Name = ?", newidn, rows["Name"].ToString());
                    if ((chkidns == null) || (chkidns.Rows.Count <= 0))
                    {
                        lddb.ExecuteScalarP("UPDATE Query SET ConsoleUser_Idn = ? WHERE ConsoleUser_Idn = ?  AND Name = ?", newidn, oldidn, rows["Name"].ToString());
                    }
                    else
                    {
                        // rows[0] is read as Query_Idn by position, the first column of the SELECT
                        // * row.
                        lddb.ExecuteNonQueryP("DELETE CustomGroupColumnSet WHERE Member_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE CustomGroupDynamic WHERE Member_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE CustomGroupQuery WHERE Member_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE PACKAGE WHERE PRE_REQ_QUERY_IDN = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE SLM_ComputerGroup WHERE QueryId = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE QueryFields WHERE Query_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE QuerySort WHERE Query_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE Report WHERE Query_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE ScheduledQueriesTemp WHERE Query_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE ScheduledQueries WHERE Query_Idn = ?", rows[0]);
                        lddb.ExecuteNonQueryP("DELETE WebDefColumn WHERE Query_Idn = ?", rows[0]);
                        // Deleted by owner and name, so every old query of that name goes at once.
                        lddb.ExecuteScalarP("DELETE Query WHERE ConsoleUser_Idn = ? AND Name = ?", oldidn, rows["Name"].ToString());
                    }

                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Removes the user's memberships in groups, the CustomGroupConsoleUser rows where the user
        /// is the member.
        /// </summary>
        public static bool DeleteAllCustomGroupConsoleUsersForUser(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            lddb.ExecuteNonQueryP("DELETE CustomGroupConsoleUser WHERE Member_Idn = ?", oldidn);
            return returnStatus;
        }

        /// <summary>
        /// Gives the new user every group membership the old user had, skipping groups where the
        /// new user is already a member. It then deletes all of the old user's membership rows.
        /// </summary>
        public static bool UpdateAllCustomGroupConsoleUsersForUser(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn, newidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            DataTable idns = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupConsoleUser WHERE Member_Idn = ?", oldidn);
            DataTable chkidns;
            bool isFound;

            if (idns != null)
            {
                foreach (DataRow rows in idns.Rows)
                {
                    // The new user's memberships are re-read on every pass, so a group inserted on
                    // an earlier pass is seen and not inserted twice.
                    chkidns = lddb.ExecuteDataTableP("SELECT * FROM CustomGroupConsoleUser WHERE Member_Idn = ?", newidn);
                    if ((chkidns != null))
                    {
                        isFound = false;
                        foreach (DataRow chkrows in chkidns.Rows)
                        {
                            if (Convert.ToInt32(chkrows["CustomGroup_Idn"].ToString()) == Convert.ToInt32(rows["CustomGroup_Idn"].ToString()))
                            {
                                isFound = true;
                            }
                        }
                        if (!isFound) //// if old user cg not present in new user
                        {
                            lddb.ExecuteInsertP("CustomGroupConsoleUser", new string[] { "CustomGroup_Idn", "Member_Idn" }, rows["CustomGroup_Idn"], newidn);
                        }
                    }
                    else
                    {
                        // With no table returned for the new user, the membership is added without
                        // a check.
                        lddb.ExecuteInsertP("CustomGroupConsoleUser", new string[] { "CustomGroup_Idn", "Member_Idn" }, rows["CustomGroup_Idn"], newidn);
                    }
                }
                // Runs once after all copies are made, so every old membership is removed whether
                // it was copied or already present.
                lddb.ExecuteNonQueryP("DELETE CustomGroupConsoleUser WHERE Member_Idn = ?", oldidn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Tree merge for Type 16 groups with CustomGroupVuln members, as in
        /// UpdateCustomGroupPackages. Before the old groups are deleted, it also repoints every
        /// Vulnerability row owned by the old user.
        /// </summary>
        public static bool UpdateCustomGroupVuln(string oldconsoleuser, string newconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            int newidn;
            int maingroupidn = -1;
            string customgroupname = string.Empty;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);
            newidn = GetConsoleUserIdnFromName(newconsoleuser);

            bool ismainFound = false;

            DataRow maincustgrp = GetMainCustomGroupByTypeAndConsoleUserIDn(16, oldidn);

            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                DataRow mainrow2 = GetMainCustomGroupByTypeAndConsoleUserIDn(16, newidn);

                if (mainrow2 != null)
                {
                    ismainFound = true;
                    maingroupidn = Convert.ToInt32(mainrow2[0]);
                }

                if (!ismainFound)
                {
                    customgroupname = maincustgrp["Name"].ToString();
                    maingroupidn = lddb.ExecuteInsertP("CustomGroup", new string[] { "ParentCustomGroup_Idn", "Name", "Type", "ConsoleUser_Idn", "ReadOnly", "LastSavedBy", "LastSavedDate", "Guid", "SourceCore", "Notes", "Revision", "SyncEnabled" },
                        maincustgrp[1], customgroupname, maincustgrp[3], newidn, maincustgrp[5], maincustgrp[6], maincustgrp[7], maincustgrp[8], maincustgrp[9], maincustgrp[10], maincustgrp[11], maincustgrp[12]);
                }

                UpdateCGVul(parentIdn, maingroupidn);

                Dictionary<int, int> mergedgrps = new Dictionary<int, int>();
                List<int> subgrps = GetCustomGroupSubGroups(16, oldidn);

                foreach (int subgrprows in subgrps)
                {

                    DataTable subcustgrp = GetCustomGroupBySubGroups(16, oldidn, subgrprows);
                    if (subcustgrp != null)
                    {
                        foreach (DataRow rows in subcustgrp.Rows)
                        {
                            if (Convert.ToInt32(rows["ParentCustomGroup_Idn"]) == parentIdn)
                            {
                                if (GroupExistsInNewUserGroup(16, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(16, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGVul(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?, ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", maingroupidn, newidn, rows["CustomGroup_Idn"]);
                                }
                            }
                            else
                            {
                                if (GroupExistsInNewUserGroup(16, newidn, rows["Name"].ToString()))
                                {
                                    int togrpidn = GetNewGroupIdn(16, newidn, rows["Name"].ToString());
                                    mergedgrps[Convert.ToInt32(rows["CustomGroup_Idn"])] = togrpidn;
                                    UpdateCGVul(Convert.ToInt32(rows["CustomGroup_Idn"]), togrpidn);
                                }
                                else
                                {
                                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?", newidn, rows["CustomGroup_Idn"]);
                                }
                            }

                        }
                    }
                }

                // Vulnerability rows are repointed by owner, independent of which groups were
                // merged or moved.
                lddb.ExecuteScalarP("Update Vulnerability set ConsoleUser_Idn = ? where ConsoleUser_Idn = ?", newidn, oldidn);
                ReparentMergedGroups(mergedgrps, newidn);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ParentCustomGroup_Idn = ? AND Type = ?", parentIdn, 16);

                lddb.ExecuteNonQueryP("DELETE FROM CustomGroup WHERE ConsoleUser_Idn = ? AND Type = ?", oldidn, 16);
            }

            return returnStatus;
        }

        /// <summary>
        /// Deletes the user's Vulnerability rows and the first Type 16 group tree with its
        /// CustomGroupVuln links. All of this is skipped when the user has no Type 16 group.
        /// </summary>
        public static bool DeleteCustomGroupVuln(string oldconsoleuser)
        {
            bool returnStatus = true;
            int oldidn;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            oldidn = GetConsoleUserIdnFromName(oldconsoleuser);

            DataRow maincustgrp = GetCustomGroupByTypeAndConsoleUserIDn(16, oldidn);
            if (maincustgrp != null)
            {
                int parentIdn = Convert.ToInt32(maincustgrp[0]);
                // Vulnerability rows are matched by owner, not by group, so every one the user
                // owns goes.
                lddb.ExecuteNonQueryP("delete Vulnerability where ConsoleUser_Idn = ?", oldidn);
                lddb.ExecuteNonQueryP("delete CustomGroupVuln where CustomGroup_Idn = ?", parentIdn);

                DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?", parentIdn);
                if (rows != null)
                {
                    foreach (DataRow drow in rows.Rows)
                    {
                        lddb.ExecuteNonQueryP("delete CustomGroupVuln where CustomGroup_Idn = ?", drow["CustomGroup_Idn"]);
                    }
                }

                lddb.ExecuteNonQueryP("delete CustomGroup where ParentCustomGroup_Idn = ?", parentIdn);
                lddb.ExecuteNonQueryP("delete CustomGroup where CustomGroup_Idn = ?", parentIdn);
            }

            return returnStatus;
        }

        /// <summary>
        /// Renames and moves the old user's rows whose name the new user already has, in any table
        /// named by the caller. For each clash, it counts the new user's rows whose name begins
        /// with the old name, compared in upper case. A count above 1 gives "Name N-1" and a count
        /// of 1 gives "Name( 1)", and the row gets the new owner in the same UPDATE. Rows without a
        /// clash are left for the caller's blanket update.
        /// </summary>
        public static bool UpdateDuplicateNamesForTables(int oldidn, int newidn, string table, string namedcolumn, string tableIdn, string conuseridn)
        {
            bool returnStatus = true;
            // Table and column names arrive as strings and are formatted into the SQL, so callers
            // pass literal names; only the idn values are parameters in this first select.
            string tablename = string.Format("SELECT * FROM {0} WHERE {1} = ?", table, conuseridn);
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            DataTable rows = lddb.ExecuteDataTableP(tablename, oldidn);
            // The new user's rows are read once, before any renames, so rows moved in this call
            // are not seen as clashes for later rows.
            DataTable chkrows = lddb.ExecuteDataTableP(tablename, newidn);
            bool chkFound = false;
            int colCount;

            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    chkFound = false;
                    if (chkrows != null)
                    {
                        foreach (DataRow chkrow in chkrows.Rows)
                        {
                            // Names are compared in upper case, so "Daily" and "DAILY" clash.
                            if (chkrow[namedcolumn].ToString().ToUpper() == row[namedcolumn].ToString().ToUpper())
                            {
                                int tbi = Convert.ToInt32(chkrow[tableIdn]);
                                chkFound = true;
                            }
                        }
                        if (chkFound)
                        {
                            // newidn is an int and is written straight into the SQL text; only the
                            // name pattern is a parameter.
                            tablename = "SELECT count({0}) as COLUMN_COUNT FROM {1} WHERE UPPER({2}) like ? AND {3} = {4}";
                            tablename = String.Format(tablename, namedcolumn, table, namedcolumn, conuseridn, newidn);
                            DataRow chkrow1 = lddb.ExecuteRowP(tablename, row[namedcolumn].ToString().ToUpper() + "%");

                            if (chkrow1 != null)
                            {
                                colCount = Convert.ToInt32(chkrow1[0]);
                                // Example: if the new user has "Daily" and "Daily( 1)", the count
                                // is 2 and the old "Daily" becomes "Daily 1".
                                if (colCount > 1)
                                {
                                    tablename = "UPDATE {0} SET {1} = ?,{2} = ? WHERE {3} = ?";
                                    tablename = String.Format(tablename, table, conuseridn, namedcolumn, tableIdn);
                                    lddb.ExecuteScalarP(tablename, newidn, row[namedcolumn].ToString() + " " + Convert.ToString(colCount - 1), Convert.ToInt32(row[tableIdn]));
                                }
                                else
                                {
                                    // Example: if the new user has only "Daily", the count is 1
                                    // and the old "Daily" becomes "Daily( 1)".
                                    if (colCount == 1)
                                    {
                                        tablename = "UPDATE {0} SET {1} = ?,{2} = ? WHERE {3} = ?";
                                        tablename = String.Format(tablename, table, conuseridn, namedcolumn, tableIdn);
                                        lddb.ExecuteScalarP(tablename, newidn, row[namedcolumn].ToString() + "( 1)", Convert.ToInt32(row[tableIdn]));
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Moves every child of group oldidn under group newidn and gives it owner newconsuseridn,
        /// renaming it by how many children of newidn already begin with its name. A count of 2 or
        /// more adds " N-1", a count of 1 adds " 1", and 0 keeps the name.
        /// </summary>
        public static bool UpdateCustomGroupGroups(int oldidn, int newidn, int newconsuseridn)
        {
            bool returnStatus = true;
            CyviViaDatabase lddb = CyviViaDatabase.Get();
            string customgroupname = string.Empty;

            DataTable rows = lddb.ExecuteDataTableP("SELECT * FROM CustomGroup where ParentCustomGroup_Idn = ?", oldidn);
            if (rows != null)
            {
                foreach (DataRow grpnames in rows.Rows)
                {
                    // The prefix count is taken afresh for each child, so children moved earlier
                    // in this loop count towards later names.
                    DataRow prow = lddb.ExecuteRowP("SELECT COUNT(*) FROM CustomGroup where ParentCustomGroup_Idn = ? AND UPPER(Name) LIKE ?", newidn, grpnames["Name"].ToString().ToUpper() + "%");
                    if (prow != null)
                    {
                        int chknumrows = Convert.ToInt32(prow[0]);
                        if (chknumrows > 1)
                        {
                            customgroupname = grpnames["Name"].ToString() + " " + Convert.ToString(chknumrows - 1);
                        }
                        else
                        {
                            if (chknumrows == 1)
                            {
                                customgroupname = grpnames["Name"].ToString() + " 1";
                            }
                            else
                            {
                                customgroupname = grpnames["Name"].ToString();
                            }
                        }
                    }

                    // Example: if newidn already has a child "Sales" and the moved child is
                    // "Sales", the count is 1 and the child arrives as "Sales 1".
                    lddb.ExecuteScalarP("UPDATE CustomGroup SET ParentCustomGroup_Idn = ?,Name = ?,ConsoleUser_Idn = ? WHERE CustomGroup_Idn = ?",
                        newidn, customgroupname, newconsuseridn, grpnames["CustomGroup_Idn"]);
                }
            }

            return returnStatus;
        }

        /// <summary>
        /// Reports whether a ConsoleUser row has this user name, compared in upper case. Unlike
        /// GetConsoleUserIdnFromName, it does not retry with the core name prefix.
        /// </summary>
        public static bool DoesUserExist(string oldconsoleuser)
        {
            bool returnStatus = false;
            CyviViaDatabase lddb = CyviViaDatabase.Get();

            // The name is upper-cased in C# and compared with UPPER(UserName), so case does not
            // matter.
            DataRow rows = lddb.ExecuteRowP("SELECT COUNT(*) FROM ConsoleUser WHERE UPPER(UserName) = ?", oldconsoleuser.ToUpper());
            if (rows != null)
            {
                int numOfRows = Convert.ToInt32(rows[0]);
                if (numOfRows > 0)
                {
                    return returnStatus = true;
                }
            }
            return returnStatus;
        }
    }
}
