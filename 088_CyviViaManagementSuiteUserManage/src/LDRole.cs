/*
 * Persists roles as custom group rows and keeps three kinds of child rows in step with them:
 * Permission rows linked to the role through link records, right rows under each permission, and
 * console-user membership links. Add and Modify write the group row, and then SetPermissions
 * rebuilds the permission tree from the definitions on the role. GetPermissions walks the same
 * links back into definitions with their rights. Deletion runs in reverse order, removing children
 * before the group row. A user's roles are read either through direct membership or through the
 * user's groups, and remote control definitions are stripped while the user's time restriction is
 * in effect.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public static class LDRole
    {

        /// <summary>
        /// Inserts the group row first because its generated Idn is needed to build the default
        /// Guid and to link permissions, and a second Update then stores those defaults. If
        /// anything after the insert fails, DeleteRole removes the half-created role, its
        /// permission rows and its member links before the exception is rethrown, so a failed Add
        /// leaves no role behind.
        /// </summary>
        public static CyviVia.ManagementSuite.UserManagement.Common.Containers.Role Add(CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role)
        {
            // Type is always overwritten with 19, so a caller cannot create a different kind of
            // group through this method.
            role.Type = 19;
            if (role.Name.Length <= 0)
            {
                throw new Common.UMException("Invalid Role: Name required");
            }

            // A null Readonly is stored as 0 rather than left unset.
            if (role.Readonly == null)
            {
                role.Readonly = 0;
            }

            role.Lastsaveddate = DateTime.Now;
            
            CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroup result = UMCustomGroup.Add(role);
            
            try
            {
                role.Idn = result.Idn;
                if (String.IsNullOrEmpty(role.Guid))
                {
                    // The default Guid joins the core name and the new Idn: core name CORE1 and
                    // Idn 42 give CORE1_42. A Guid supplied by the caller is kept.
                    role.Guid = String.Format("{0}_{1}", DB.db.CoreName, role.Idn.ToString());
                }

                if (String.IsNullOrEmpty(role.Sourcecore))
                {
                    role.Sourcecore = DB.db.CoreName;
                }

                UMCustomGroup.Update(role.Idn, role);
                SetPermissions(role);
            }
            catch (Exception ex)
            {
                // The role handed to DeleteRole is rebuilt from the insert result, whose Idn
                // identifies the rows to remove.
                DeleteRole(new Role(result));
                throw ex;
            }

            // The returned role is built from the inserted row, and its permissions are read back
            // from the store. They therefore reflect what was saved and what passed the license
            // filter, not the caller's list.
            Role roleResult = new Role(result);
            roleResult.Permissions = GetPermissions(roleResult);
            return roleResult;
        }


        /// <summary>
        /// Requires an existing role Idn, applies the same defaults as Add, rewrites the group row
        /// and then replaces the whole permission set. Nothing here undoes the group row update if
        /// SetPermissions fails afterwards, so such a failure leaves the updated row with no
        /// permissions.
        /// </summary>
        public static CyviVia.ManagementSuite.UserManagement.Common.Containers.Role Modify(CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role)
        {
            if (role.Idn <= 0)
            {
                throw new Common.UMException("Invalid role idn");
            }

            role.Type = 19;
            if (role.Name.Length <= 0)
            {
                throw new Common.UMException("Invalid Role: Name required");
            }

            if (role.Readonly == null)
            {
                role.Readonly = 0;
            }

            role.Lastsaveddate = DateTime.Now;

            // Roles saved before a Guid or source core was set get the same defaults here, built
            // from the existing Idn.
            if (String.IsNullOrEmpty(role.Guid))
            {
                role.Guid = String.Format("{0}_{1}", DB.db.CoreName, role.Idn.ToString());
            }

            if (String.IsNullOrEmpty(role.Sourcecore))
            {
                role.Sourcecore = DB.db.CoreName;
            }

            UMCustomGroup.Update(role.Idn, role);
            // Old permission rows are cleared before SetPermissions writes the new set, so the
            // result replaces the stored set and is never merged with it.
            DeletePermissions(role);
            role = SetPermissions(role);
            return role;
        }

        /// <summary>
        /// Rebuilds the stored permission tree for a role from role.Permissions. Every definition
        /// becomes a new Permission row, a link row tying it to the role, and one PermissionRight
        /// row per available right. For example, two definitions with three and zero rights produce
        /// two Permission rows, two link rows and three PermissionRight rows. A null list leaves
        /// the role with no permissions.
        /// </summary>
        public static CyviVia.ManagementSuite.UserManagement.Common.Containers.Role SetPermissions(CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role)
        {
            if (role.Idn <= 0)
            {
                throw new Common.UMException("Invalid role idn");
            }

            role.Type = 19;
            if (role.Name.Length <= 0)
            {
                throw new Common.UMException("Invalid Role: Name required");
            }

            // Existing rows are removed before writing, so calling this twice with the same input
            // does not duplicate permissions.
            DeletePermissions(role);

            try
            {
                if (role.Permissions != null)
                {
                    foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition p in role.Permissions)
                    {
                        // Definitions must already exist in the store. One without an Idn aborts
                        // the whole set through the catch below.
                        if (p.Idn < 1)
                        {
                            throw new UMException("Invalid permission definition: idn not found for " + p.Name);
                        }

                        CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission permission = new CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission();
                        permission.PermissionDefinitionIdn = p.Idn;
                        // Add returns the stored permission, and its Idn is used for both the link
                        // row and the right rows.
                        permission = Permission.Add(permission);

                        CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission cgPerm = new CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission();
                        cgPerm.CustomGroupIdn = role.Idn;
                        cgPerm.MemberIdn = permission.Idn;
                        cgPerm = CustomGroupPermission.Add(cgPerm);

                        if (p.AvailableRights != null)
                        {
                            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight r in p.AvailableRights)
                            {
                                CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight pr = new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight();
                                pr.PermissionIdn = permission.Idn;
                                pr.LDRightIdn = r.Idn;
                                PermissionRight.Add(pr);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Removes whatever part of the new set was already written. Because the previous
                // set was deleted at the start, a failed call leaves the role with no permissions
                // at all.
                DeletePermissions(role);
                throw ex;
            }
            
            {
                // Returns a new Role whose permissions are read back from the store, so its rights
                // are the stored ones and the list is license-filtered.
                Role pRetVal = new Role(role);
                pRetVal.Permissions = GetPermissions(pRetVal);
                return pRetVal;
            }
        }

        /// <summary>
        /// This overload never loads permission group details.
        /// </summary>
        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition> GetPermissions(CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role)
        {
            return GetPermissions(role, false);
        }

        /// <summary>
        /// Follows link rows to Permission rows, then to their definitions and rights, and tags
        /// each definition with the role's name as its source. The list is assigned to
        /// role.Permissions as a side effect and then replaced by the license-filtered list, which
        /// is also what is returned. Definitions the license does not allow are dropped from the
        /// result, though nothing here deletes their rows.
        /// </summary>
        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition> GetPermissions(CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role, bool includeGroups)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission> cgPerms = CustomGroupPermission.GetByRole(role);
            role.Permissions = new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition>();
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission p in cgPerms)
            {
                CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission perm = new CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission();
                perm.Idn = p.MemberIdn;
                perm = Permission.Get(perm);

                CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition permDef = new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition();
                permDef.Idn = perm.PermissionDefinitionIdn;
                permDef = PermissionDefinition.Get(permDef);
                permDef.SourceRoleName = role.Name;
                // AvailableRights is rebuilt from PermissionRight rows instead of kept from the
                // stored definition, so it holds only the rights granted to this role.
                permDef.AvailableRights = new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight>();

                List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight> r = PermissionRight.GetByPermission(perm);
                foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight pr in r)
                {
                    CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight right = new CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight();
                    right.Idn = pr.LDRightIdn;
                    right = LDRight.Get(right);
                    permDef.AvailableRights.Add(right);
                }

                // The group is looked up only when requested and when the definition has a
                // positive group Idn. Otherwise Group stays as PermissionDefinition.Get returned
                // it.
                if (includeGroups && permDef.PermissionGroupIdn != null && permDef.PermissionGroupIdn.HasValue && permDef.PermissionGroupIdn > 0)
                {
                    CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionGroup pg = new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionGroup();
                    pg.Idn = permDef.PermissionGroupIdn.Value;
                    permDef.Group = PermissionGroup.Get(pg);
                }

                role.Permissions.Add(permDef);
            }

            role.Permissions = PermissionDefinition.FilterByLicense(role.Permissions);
            return role.Permissions;
        }

        /// <summary>
        /// Lists every custom group of the role type. Permissions are loaded only when
        /// populateContainers is true, which costs several lookups per permission for each role.
        /// </summary>
        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> GetRoles(bool populateContainers)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> result = new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role>();
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroup> list = UMCustomGroup.GetByType(Common.GroupType.Role);
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroup cg in list)
            {
                Role role = new Role(cg);
                if (populateContainers)
                {
                    role.Permissions = GetPermissions(role);
                }
                result.Add(role);
            }
            return result;
        }

        /// <summary>
        /// Throws UMException when no role has this Idn, whereas the name and Guid lookups below
        /// return null instead.
        /// </summary>
        public static CyviVia.ManagementSuite.UserManagement.Common.Containers.Role GetRole(int roleIdn) 
        {
            CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroup cg = new CustomGroup();
            cg.Idn = roleIdn;
            cg = UMCustomGroup.Get(cg);
            if (cg == null)
            {
                throw new Common.UMException("Unable to find role by idn " + roleIdn);
            }
            return new Role(cg);
        }


        public static CyviVia.ManagementSuite.UserManagement.Common.Containers.Role GetRoleByName(string name)
        {
            CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroup cg = new CustomGroup();
            cg.Name = name;
            cg = UMCustomGroup.GetRoleByName(name);
            if (cg == null)
            {
                return null;
            }
            return new Role(cg);
        }

        public static Role GetRoleByGuid(string guid)
        {
            CustomGroup cg = new CustomGroup();
            cg.Guid = guid;
            cg = UMCustomGroup.GetRoleByGuid(guid);
            if (cg == null)
            {
                return null;
            }
            return new Role(cg);
        }

        /// <summary>
        /// Only Idn is set on the role passed on, and the permission and member cleanup find their
        /// rows by that Idn.
        /// </summary>
        public static void DeleteRole(int roleIdn)
        {
            Role role = new Role();
            role.Idn = roleIdn;
            DeleteRole(role);
        }

        /// <summary>
        /// Deletes only the membership links; the console users themselves are untouched.
        /// </summary>
        public static void DeleteRoleMembers(int roleIdn)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser> list = CustomGroupConsoleUser.GetByCustomGroupIdn(roleIdn);
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser member in list)
            {
                CustomGroupConsoleUser.Delete(member);
            }
        }

        /// <summary>
        /// For each link row, the permission's right rows are deleted first, then the link, then
        /// the Permission row. This order means no right or link row is left pointing at a removed
        /// permission.
        /// </summary>
        public static void DeletePermissions(Role role)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission> cgPerms = CustomGroupPermission.GetByRole(role);

            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission> perms = new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission>();
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupPermission cgp in cgPerms)
            {
                CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission p = new CyviVia.ManagementSuite.UserManagement.Common.Containers.Permission();
                p.Idn = cgp.MemberIdn;
                p = Permission.Get(p);
                if (p != null)
                {
                    perms.Add(p);
                }

                List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight> rights = PermissionRight.GetByPermission(p);
                foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionRight pr in rights)
                {
                    PermissionRight.Delete(pr);
                }

                CustomGroupPermission.Delete(cgp);
                Permission.Delete(p);
            }
        }

        /// <summary>
        /// Children are removed before the group row: the permission tree first, then the member
        /// links, then the role itself. Add relies on this to undo a failed insert.
        /// </summary>
        public static void DeleteRole(Role role)
        {
            DeletePermissions(role);
            DeleteRoleMembers(role.Idn);
            UMCustomGroup.Delete(role);
        }

        /// <summary>
        /// Idempotent: if the user is already linked to the role nothing is written, so repeated
        /// calls never create duplicate membership rows.
        /// </summary>
        public static void AddMember(Role role, int consoleUserIdn) 
        {
            CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser cgCon = new CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser();
            cgCon.CustomGroupIdn = role.Idn;
            cgCon.MemberIdn = consoleUserIdn;

            CustomGroupConsoleUser group = new CustomGroupConsoleUser(cgCon);
            if (group.GetByGroupAndMember() != null)
            {
                return;
            }

            CustomGroupConsoleUser.Add(cgCon);
        }

        /// <summary>
        /// Removing a user who is not a member is a silent no-op.
        /// </summary>
        public static void RemoveMember(Role role, int consoleUserIdn)
        {
            CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser cgCon = new CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser();
            cgCon.CustomGroupIdn = role.Idn;
            cgCon.MemberIdn = consoleUserIdn;

            CustomGroupConsoleUser group = new CustomGroupConsoleUser(cgCon);
            cgCon = group.GetByGroupAndMember();
            if (cgCon == null)
            {
                return;
            }

            CustomGroupConsoleUser.Delete(cgCon);
        }

        /// <summary>
        /// Returns the member Idns in the order the store returns the links.
        /// </summary>
        public static List<int> GetMemberIdns(Role role)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser> list = CustomGroupConsoleUser.GetByCustomGroupIdn(role.Idn);
            List<int> result = new List<int>();
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser cgcu in list)
            {
                result.Add(cgcu.MemberIdn);
            }
            return result;
        }
        
        /// <summary>
        /// Loads each member's full console user record, one lookup per membership link.
        /// </summary>
        public static List<ConsoleUser> GetUsers(Role role)
        {
            
            List<ConsoleUser> result = new List<ConsoleUser>();
            
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser> list = CustomGroupConsoleUser.GetByCustomGroupIdn(role.Idn);
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser cgcu in list)
            {
                CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user = new ConsoleUser();
                user.Idn = cgcu.MemberIdn;
                user = LDConsoleUser.Get(user);
                result.Add(user);
            }
        
            return result;
        
        }

        /// <summary>
        /// Builds the roles the user holds through direct membership, and GetRole throws if a link
        /// points at a role that no longer exists. While the user's time restriction is active,
        /// only the remote control definitions are removed from each role, and the role itself is
        /// still returned. RoleSource records the user's name on every returned role.
        /// </summary>
        public static List<Role> GetUserRoles(CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user, bool populate)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser> list = CustomGroupConsoleUser.GetByMemberIdn(user.Idn);
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> result = new List<Role>();
            
            foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.CustomGroupConsoleUser cgcu in list)
            {
                CyviVia.ManagementSuite.UserManagement.Common.Containers.Role role = GetRole(cgcu.CustomGroupIdn);
                if (populate)
                {
                    role.Permissions = GetPermissions(role);
                }
                // A null EnforceTimeRestrictions is treated as not enforced.
                if (user.EnforceTimeRestrictions != null)
                {
                    if (user.EnforceTimeRestrictions.Value && LDConsoleUser.IsTimeRestrictedNow(user))
                    {
                        RollingLog.Log("Time restriction is in place for user " + user.Username + "! No Roles are returned");
                        // When role.Permissions is null, the helper returns null and nothing is
                        // stripped.
                        role.Permissions = RemoveRemoteControlPermissions(role.Permissions);
                    }
                }
                role.RoleSource = user.Username;
                result.Add(role);
            }

            return result;
        }

        /// <summary>
        /// Returns a filtered copy in which the five remote control definition ids below are
        /// dropped and all other entries keep their order. A null input gives null.
        /// </summary>
        private static List<Common.Containers.PermissionDefinition> RemoveRemoteControlPermissions(List<Common.Containers.PermissionDefinition> perms)
        {
            List<Common.Containers.PermissionDefinition> result = null;

            if (perms != null)
            {
                // Removal works on a copy while the loop enumerates the original, because removing
                // from a List<T> inside its own foreach throws InvalidOperationException.
                result = new List<Common.Containers.PermissionDefinition>(perms);
                foreach (Common.Containers.PermissionDefinition p in perms)
                {
                    switch (p.Id)
                    {
                        case (int)UMPermissionDefinitionIdn.CONSOLE_MANAGE_REMOTE_CONTROL:
                            result.Remove(p);
                            break;
                        case (int)UMPermissionDefinitionIdn.CONSOLE_MANAGE_REMOTE_CONTROL_EXCLUDE_USER:
                            result.Remove(p);
                            break;
                        case (int)UMPermissionDefinitionIdn.CONSOLE_MANAGE_REMOTE_CONTROL_INVITE:
                            result.Remove(p);
                            break;
                        case (int)UMPermissionDefinitionIdn.CONSOLE_MANAGE_REMOTE_CONTROL_REPLACE_INVITED_REQUESTER:
                            result.Remove(p);
                            break;
                        case (int)UMPermissionDefinitionIdn.CONSOLE_MANAGE_REMOTE_CONTROL_VIEW_INVITEE_SCREEN:
                            result.Remove(p);
                            break;
                    }
                }
                
            }
            return result;
        }

        /// <summary>
        /// An Idn that matches no console user yields an empty list rather than an exception.
        /// </summary>
        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> GetUserGroupRoles(int consoleUserIdn, bool populate)
        {
            CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user = new ConsoleUser();
            user.Idn = consoleUserIdn;
            user = LDConsoleUser.Get(user);
            if (user != null)
            {
                return GetUserGroupRoles(user, populate);
            }

            return new List<Role>();
        }

        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> GetUserGroupRoles(CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user, bool populate)
        {
            // The user's groups are fetched once and cached on the user object, so later calls
            // reuse GroupsList.
            if (user.GroupsList == null)
            {
                user.GroupsList = LDConsoleUser.GetUserGroups(user);
            }
            return GetUserGroupRoles(user, user.GroupsList, populate);
        }

        /// <summary>
        /// Concatenates the roles of every group in the list. A role reached through two groups
        /// appears twice, since nothing removes duplicates. A null user or a null group list gives
        /// an empty result.
        /// </summary>
        public static List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> GetUserGroupRoles(CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user, List<CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser> groups, bool populate)
        {
            List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> result = new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role>();
            if (user != null && groups != null)
            {
                foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser g in groups)
                {
                    List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Role> roles = LDConsoleUser.GetRoles(g, true);
                    foreach (CyviVia.ManagementSuite.UserManagement.Common.Containers.Role r in roles)
                    {
                        result.Add(r);
                    }
                }
            }
            return result;
        }
    }
}
