/*
 * Resets user management by running a fixed sequence of passes, each of which lists all records
 * through a business class's GetAll and deletes them one by one through that class's Delete. The
 * passes remove console users, licence-requirement records, group memberships, group permission
 * links, selected custom groups, permission rights, permissions, definition rights, definitions
 * and, last, permission groups.
 */
using System;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class LDReset
    {
        /// <summary>
        /// Nothing here catches exceptions or rolls back. If a delete fails, the remaining passes
        /// never run and earlier deletions stay in place.
        /// </summary>
        public static void Reset()
        {
            // Just Delete all of them!
            foreach (Common.Containers.ConsoleUser c in LDConsoleUser.GetAllUnfiltered())
            {
                // Users with Idn 1, 2 or 3 are skipped and survive the reset. An Idn of 4 or more
                // is deleted by username.
                if (c.Idn > 3)
                {
                    Users.DeleteUserWithoutReassign(c.Username);
                }
            }

            foreach (Common.Containers.RequiredLicensedFeature t in RequiredLicensedFeature.GetAll())
            {
                RequiredLicensedFeature.Delete(t);
            }

            foreach (Common.Containers.Requiredlicrestriction t in Requiredlicrestriction.GetAll())
            {
                Requiredlicrestriction.Delete(t);
            }

            foreach (Common.Containers.CustomGroupConsoleUser cgcu in CustomGroupConsoleUser.GetAll())
            {
                CustomGroupConsoleUser.Delete(cgcu);
            }

            foreach (Common.Containers.CustomGroupPermission cgPerm in CustomGroupPermission.GetAll())
            {
                CustomGroupPermission.Delete(cgPerm);
            }

            // One adapter, built around an empty container, serves both to list every custom group
            // and for each delete below.
            CyviVia.ManagementSuite.UserManagement.Data.CustomGroupAdapter cgAdapter = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupAdapter(new Common.Containers.CustomGroup());

            foreach (Common.Containers.CustomGroup c in cgAdapter.GetAll<Common.Containers.CustomGroup>())
            {
                // Only custom groups whose Type equals 19 are deleted. Groups of any other Type
                // are kept.
                if (19 == c.Type)
                {
                    cgAdapter.Delete<Common.Containers.CustomGroupPermission>(c.Idn);
                }
            }

            foreach (Common.Containers.PermissionRight pr in PermissionRight.GetAll())
            {
                PermissionRight.Delete(pr);
            }

            foreach (Common.Containers.Permission perm in Permission.GetAll())
            {
                Permission.Delete(perm);
            }

            foreach (Common.Containers.PermissionDefinitionRight pdr in PermissionDefinitionRight.GetAll())
            {
                PermissionDefinitionRight.Delete(pdr);
            }

            foreach (Common.Containers.PermissionDefinition pdef in PermissionDefinition.GetAll())
            {
                PermissionDefinition.Delete(pdef);
            }

            foreach (Common.Containers.PermissionGroup pg in PermissionGroup.GetAll())
            {
                PermissionGroup.Delete(pg);
            }
        }
    }
}
