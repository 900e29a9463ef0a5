/*
 * Typed record for a permission group: a name, a numeric Id separate from the Idn key, and a list
 * of permission definitions as members. PopulateFromRow fills only the scalar columns, so Members
 * stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class PermissionGroup : Container
    {
        private string _name = "";

        /// <summary>
        /// Null until assigned; neither the row reader nor Equals touches it.
        /// </summary>
        private List<PermissionDefinition> _grpMembers;

        private int _id;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public List<PermissionDefinition> Members
        {
            get
            {
                return _grpMembers;
            }
            set
            {
                _grpMembers = value;
            }
        }

        /// <summary>
        /// Read from the ID column, independent of Idn, which comes from PERMISSIONGROUP_IDN.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public override int GetHashCode()
        {
            return Idn.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            PermissionGroup theCast = obj as PermissionGroup;
            if (theCast == null)
            {
                return false;
            }

            // Membership plays no part: two groups with the same Idn, Name and Id are equal even
            // if their Members lists differ.
            if ((Idn == theCast.Idn) && (_name == theCast._name) && (_id == theCast._id))
            {
                return true;
            }

            return false;
        }

        public override T PopulateFromRow<T>(System.Data.DataRow row)
        {
            if (row != null)
            {
                T ph = default(T);
                if (ph == null)
                {
                    ph = new T();
                }
                
                ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "PERMISSIONGROUP_IDN"));
                // A DBNull NAME cell becomes an empty string, not null.
                ph.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));
                ph.SetPropertyValue<int>("Id", Utils.GetIntFromRow(row, "ID"));                
             
                return ph; ;
            }

            return default(T);
        }
    }
}
