/*
 * Holds one permission row that ties a record to a permission definition by that definition's Idn.
 * PopulateFromRow builds a new instance from a database row and leaves the instance it is called
 * on unchanged. Equals treats two permissions as equal only when both Idn and
 * PermissionDefinitionIdn match.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class Permission : Container
    {
        private int _permissionDefinitionIdn;

        #region Accessors & Mutators
        public int PermissionDefinitionIdn
        {
            get { return _permissionDefinitionIdn; }
            set { _permissionDefinitionIdn = value; }
        }
        #endregion

        #region Overrides
        public override int GetHashCode()
        {
            return Idn.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            Permission p = obj as Permission;
            if (p == null)
                return false;

            if (this.Idn == p.Idn && _permissionDefinitionIdn == p._permissionDefinitionIdn)
                return true;
            return false;
        }

        #endregion

        #region DataObject Methods
        /// <summary>
        /// Given a datarow, returns an instance of Permission
        /// </summary>
        /// <typeparam name="T">Permission</typeparam>
        /// <param name="row">the datarow populated from a select * from permission</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // Activator needs a public parameterless constructor on T; a null row has already
            // returned default(T) before any column is read.
            T retItem = Activator.CreateInstance<T>();

            // Properties are named here by string, so these names must stay in step with the
            // property names above.
            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "PERMISSION_IDN"));
            retItem.SetPropertyValue<int>("PermissionDefinitionIdn", Utils.GetIntFromRow(row, "PERMISSIONDEFINITION_IDN"));

            return retItem;
        }
        #endregion
    }
}
