/*
 * Describes one permission definition: its database Idn, an optional permission group key, a name
 * and a numeric Id. It also has in-memory extras that row loading never fills: the available
 * rights, the resolved group and a source role name. Equals and loading cover only the row fields,
 * while ToString and StringCompare also include the rights. The static finders and IsRightSet
 * build a probe keyed on "Id" and search a list with FindAllInList. Two nested comparers sort
 * definitions by name, or by group and then name.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class PermissionDefinition : Container
    {
        /// <summary>
        /// Nullable to match PERMISSIONGROUP_IDN, which PopulateFromRow reads with
        /// GetIntOrNullFromRow.
        /// </summary>
        private int? _permissionGroupIdn = null;
        private string _name = "";
        /// <summary>
        /// Separate from the inherited Idn; the static finders search on this field, not on Idn.
        /// </summary>
        private int _id;
        private List<LDRight> _availableRights = null;
        /// <summary>
        /// Not loaded from the row; PermissionDefinitionRoleGroupNameComparer treats a null Group
        /// as ungrouped and sorts it last.
        /// </summary>
        private PermissionGroup _grp = null;
        private string _sourceRoleName = "";

        #region Accessors & Mutators
        public int? PermissionGroupIdn
        {
            get { return _permissionGroupIdn; }
            set { _permissionGroupIdn = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The available right for the Permission.
        /// This list is not required to be populated 
        /// and if not set to PermissionManager.GetRightsForPermission the IsRightSet()
        /// function will inappropriately return false
        /// </summary>
        public List<LDRight> AvailableRights
        {
            get { return _availableRights; }
            set { _availableRights = value; }
        }

        public PermissionGroup Group
        {
            get { return _grp; }
            set { _grp = value; }
        }

        public string SourceRoleName
        {
            get { return _sourceRoleName; }
            set { _sourceRoleName = value; }
        }

        #endregion


        #region Overrides
        public override int GetHashCode()
        {
            return Idn.GetHashCode();
        }

        /// <summary>
        /// Group and SourceRoleName are ignored along with the rights. The nullable group keys
        /// compare equal when both are null and unequal when only one is.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            PermissionDefinition pd = obj as PermissionDefinition;
            if (pd == null)
                return false;

            //Not comparing rights
            if (this.Idn == pd.Idn && _permissionGroupIdn == pd._permissionGroupIdn && _name == pd._name && _id == pd._id )
                return true;

            return false;
        }

        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of PermissionDefinition
        /// </summary>
        /// <typeparam name="T">PermissionDefinition</typeparam>
        /// <param name="row">the datarow populated from a select * from permissiondefinition</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "PERMISSIONDEFINITION_IDN") );
            retItem.SetPropertyValue<int?>("PermissionGroupIdn", Utils.GetIntOrNullFromRow(row, "PERMISSIONGROUP_IDN"));
            retItem.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));
            retItem.SetPropertyValue<int>("Id", Utils.GetIntFromRow(row, "ID"));

            return retItem;
        }

        public override string ToString()
        {
            // For Name "Chat", Idn 12, Id 8 and two rights, the result is "PermissionDefinition
            // [name=Chat, Idn=12, ID=8 rights {" followed by each right's ToString with no
            // separator, then "}]". With no rights list it ends in " rights {}]".
            String retval = "PermissionDefinition [name=" + this.Name + ", Idn=" + this.Idn.ToString() + ", ID=" + this.Id.ToString() + " rights {";
            if (this._availableRights != null)
                foreach (LDRight r in this._availableRights)
                {
                    retval += r.ToString();
                }
            retval += "}]";

            return retval;
        }

        public bool StringCompare(PermissionDefinition value)
        {
            // Compares the full ToString output with culture-aware, case-sensitive CompareTo.
            // Unlike Equals, it tells apart definitions whose rights lists differ, but it ignores
            // SourceRoleName and PermissionGroupIdn. value must not be null.
            string source = this.ToString();
            string compare = value.ToString();
            if (source.CompareTo(compare) == 0)
                return true;
            return false;
        }

        #endregion

        /// <summary>
        /// A shortcut to finding an instance of a permission object from within in a list
        /// Uses TestPredicate with ForceString to compare values
        /// </summary>
        /// <param name="perm">The permission to search for</param>
        /// <param name="list">The list to search in</param>
        /// <returns>A permissiondefinition instance of the found perm, null otherwise</returns>
        public static PermissionDefinition FindFirstInListByPermissionID(PermissionDefinition perm, List<PermissionDefinition> list)
        {
            List<PermissionDefinition> foundPerms = FindInListByPermissionID(perm, list);
            // With several matches, the first element of the found list is returned, so duplicates
            // in the searched list are tolerated.
            if (foundPerms.Count >= 1)
                return foundPerms[0];
            return null;
        }
        public static List<PermissionDefinition> FindInListByPermissionID(PermissionDefinition perm, List<PermissionDefinition> list)
        {
            // The probe supplies both the property to compare, through its PredicatePropertyName,
            // and the value to match, so callers of this overload must set PredicatePropertyName
            // themselves.
            List<PermissionDefinition> foundPerms = perm.FindAllInList<PermissionDefinition>(list, perm.PropertyEqualsForceString<PermissionDefinition>);
            return foundPerms;
        }
        public static List<PermissionDefinition> FindInListByPermissionID(int permissionId, List<PermissionDefinition> list)
        {
            PermissionDefinition perm = new PermissionDefinition();
            // The probe carries only the Id to look for; PredicatePropertyName tells the predicate
            // which property to read.
            perm.PredicatePropertyName = "Id";
            perm.Id = permissionId;
            return FindInListByPermissionID(perm, list);
        }
        public static PermissionDefinition FindFirstInListByPermissionID(int permissionId, List<PermissionDefinition> list)
        {
            PermissionDefinition perm = new PermissionDefinition();
            perm.PredicatePropertyName = "Id";
            perm.Id = permissionId;
            return FindFirstInListByPermissionID(perm, list);
        }

        public bool IsRightSet(LDRight right)
        {
            List<LDRight> foundRights = right.FindAllInList<LDRight>(_availableRights, right.PropertyEqualsForceString<LDRight>);
            // Exactly one match counts as set: if AvailableRights holds two entries with Id 5,
            // IsRightSet(5) returns false, the same as when none does.
            if (foundRights.Count == 1)
                return true;
            return false;
        }
        public bool IsRightSet(int rightId)
        {
            LDRight right = new LDRight();
            right.PredicatePropertyName = "Id";
            right.Id = rightId;
            return IsRightSet(right);
        }

        public class PermissionDefinitionNameComparer : IComparer<PermissionDefinition>
        {
            #region IComparer<PermissionDefinition> Members

            public int Compare(PermissionDefinition x, PermissionDefinition y)
            {
                // String.Compare with ignoreCase true orders names case-insensitively; a null Name
                // sorts before any other, but a null definition throws.
                return String.Compare(x.Name, y.Name, true);
            }

            #endregion
        }
        public class PermissionDefinitionRoleGroupNameComparer : IComparer<PermissionDefinition>
        {
            #region IComparer<PermsissionDefinition> Members

            public int Compare(PermissionDefinition x, PermissionDefinition y)
            {
                // The checks run in this order: if both are ungrouped, sort by name; a definition
                // with a Group comes before one without; if both share a Group.Idn, sort by name;
                // otherwise the group names decide. Example: a grouped "Reports" sorts before an
                // ungrouped "Chat", even though "C" precedes "R".
                if (x.Group == null && y.Group == null)
                    return String.Compare(x.Name, y.Name, true);
                if (x.Group == null && y.Group != null)
                    return 1;
                if (x.Group != null && y.Group == null)
                    return -1;
                if (x.Group.Idn == y.Group.Idn)
                    return String.Compare(x.Name, y.Name, true);
                // Two distinct groups that share a name return 0 here, so their members' names do
                // not break the tie.
                return String.Compare(x.Group.Name, y.Group.Name, true);
            }

            #endregion
        }
    }
}
