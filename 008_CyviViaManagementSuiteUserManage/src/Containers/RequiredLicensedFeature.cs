/*
 * Records a required licensed feature, with optional links to a custom group and to a permission
 * definition through two nullable keys; the feature key itself is a plain int. PopulateFromRow
 * fills a new instance from the row. Equals compares all four keys, including Idn.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class RequiredLicensedFeature : Container
    {

        #region Accessors & Mutators
        /// <summary>
        /// Both owner keys start null; int? lets a row carry one without the other.
        /// </summary>
        private int? _customGroupIdn = null;
        public int? CustomGroupIdn
        {
            get { return _customGroupIdn; }
            set { _customGroupIdn = value; }
        }

        private int? _permissionDefinitionIdn = null;
        public int? PermissionDefinitionIdn
        {
            get { return _permissionDefinitionIdn; }
            set { _permissionDefinitionIdn = value; }
        }

        /// <summary>
        /// Not nullable and read with GetIntFromRow, so the licensed feature key is always an int.
        /// </summary>
        private int _licensedFeatureIdn;
        public int LicensedFeatureIdn
        {
            get { return _licensedFeatureIdn; }
            set { _licensedFeatureIdn = value; }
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
            RequiredLicensedFeature i = obj as RequiredLicensedFeature;
            if (i == null)
                return false;

            // The int? keys use lifted ==: two nulls match, but null against a number does not. So
            // a requirement with CustomGroupIdn 3 never equals one with only
            // PermissionDefinitionIdn 3, even with the same Idn and feature.
            if (this.Idn == i.Idn
                && _customGroupIdn == i._customGroupIdn 
                && _permissionDefinitionIdn == i._permissionDefinitionIdn
                && _licensedFeatureIdn == i._licensedFeatureIdn )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of RequiredLicensedFeature
        /// </summary>
        /// <typeparam name="T">RequiredLicensedFeature</typeparam>
        /// <param name="row">the datarow populated from a select * from requiredlicensedfeature</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // T needs a public parameterless constructor; a null row has already returned
            // default(T).
            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "RequiredLicensedFeature_IDN") );
            retItem.SetPropertyValue<int?>("CustomGroupIdn", Utils.GetIntOrNullFromRow(row, "customGroup_IDN"));
            retItem.SetPropertyValue<int?>("PermissionDefinitionIdn", Utils.GetIntOrNullFromRow(row, "permissionDefinition_IDN"));
            retItem.SetPropertyValue<int>("LicensedFeatureIdn", Utils.GetIntFromRow(row, "licensedFeature_IDN"));

            return retItem;
        }
        #endregion
    }
}
