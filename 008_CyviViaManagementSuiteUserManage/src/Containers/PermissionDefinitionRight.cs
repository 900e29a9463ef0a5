/*
 * Links a permission definition to one LDRight by their Idn values, as stored in a single
 * association row. PopulateFromRow reads the association's own identifier and both foreign keys
 * into a new instance. Equals requires all three to match, so the same definition and right paired
 * under two different Idn values compare unequal.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class PermissionDefinitionRight : Container
    {
        private int _permissionDefinitionIdn;
        /// <summary>
        /// Holds the Idn of an LDRight; PopulateFromRow sets it through the property name
        /// "LDRightIdn", so that string must follow any rename.
        /// </summary>
        private int _ldrightIdn;

        #region Accessors & Mutators
        public int PermissionDefinitionIdn
        {
            get { return _permissionDefinitionIdn; }
            set { _permissionDefinitionIdn = value; }
        }
        public int LDRightIdn
        {
            get { return _ldrightIdn; }
            set { _ldrightIdn = value; }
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
            PermissionDefinitionRight i = obj as PermissionDefinitionRight;
            if (i == null)
                return false;

            if (this.Idn == i.Idn
                && _permissionDefinitionIdn == i._permissionDefinitionIdn
                && _ldrightIdn == i._ldrightIdn )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of PermissionDefinitionRight
        /// </summary>
        /// <typeparam name="T">PermissionDefinitionRight</typeparam>
        /// <param name="row">the datarow populated from a select * from permissiondefinitionright</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // A new T is created for each row, and the instance this is called on is left
            // unchanged; a null row has already returned default(T).
            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "PERMISSIONDEFINITIONRIGHT_IDN") );
            retItem.SetPropertyValue<int>("PermissionDefinitionIdn", Utils.GetIntFromRow(row, "PERMISSIONDEFINITION_IDN"));
            retItem.SetPropertyValue<int>("LDRightIdn", Utils.GetIntFromRow(row, "LDRIGHT_IDN") );

            return retItem;
        }
        #endregion

    }
}
