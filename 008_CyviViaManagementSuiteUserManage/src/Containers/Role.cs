/*
 * Represents a custom group used as a role, carrying an optional list of permission definitions.
 * The copy constructor copies every field of a CustomGroup into a new Role, including RoleSource,
 * and leaves Permissions null until a caller sets it. The stored administrator name is shown to
 * callers as UMResource.AdminRoleName. ToString and both comparison methods read through that Name
 * override.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    public class Role : CustomGroup
    {
        public static readonly string AdminRole = "CyviVia Administrator";
        private List<PermissionDefinition> _permissions;

        public Role()
        {
            // Stamps the local time; the copy constructor instead keeps the group's own
            // Lastsaveddate.
            this.Lastsaveddate = DateTime.Now;
        }

        public Role(CustomGroup grp)
        {
            this.Idn = grp.Idn;
            this.Guid = grp.Guid;
            this.ConsoleuserIdn = grp.ConsoleuserIdn;
            this.Lastsavedby = grp.Lastsavedby;
            this.Lastsaveddate = grp.Lastsaveddate;
            this.Name = grp.Name;
            this.Type = grp.Type;
            this.ParentCustomGroupIdn = grp.ParentCustomGroupIdn;
            this.Readonly = grp.Readonly;
            this.Revision = grp.Revision;
            this.Sourcecore = grp.Sourcecore;
            this.Syncenabled = grp.Syncenabled;
            this.Tag = grp.Tag;
            this.RoleSource = grp.RoleSource;
        }


        public override string Name
        {
            get
            {
                // CompareTo is culture-aware and case-sensitive, so only an exact match of the
                // stored administrator name is replaced by the display text.
                if (base.Name.CompareTo(AdminRole) == 0)
                    return UMResource.AdminRoleName;
                return base.Name;
            }
            set
            {
                if (string.Compare(value, UMResource.AdminRoleName) == 0)
                    base.Name = AdminRole;
                else
                    base.Name = value;
            }
        }

        public List<PermissionDefinition> Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        } 

        public override string ToString()
        {
            return Name;
        }

        public bool StringCompare(Role value)
        {
            string source = this.ToString();
            string compare = value.ToString();
            if (source.CompareTo(compare) == 0)
                return true;
            return false;
        }

        public bool StringCompareIgnoreCase(Role value)
        {
            // Lowercases both names with the current culture first, so "Admins" and "ADMINS"
            // compare equal; value must not be null.
            string source = this.ToString().ToLower();
            string compare = value.ToString().ToLower();
            if (source.CompareTo(compare) == 0)
                return true;
            return false;
        }
    }
}
