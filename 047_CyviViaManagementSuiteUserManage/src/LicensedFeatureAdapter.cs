/*
 * Maps LicensedFeature rows, each a key and a name, to and from the LicensedFeature container and
 * finds a feature by name. The overrides name the table and columns for the inherited adapter, and
 * ToArray supplies the values in the same order.
 */
using System;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for LicensedFeature, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class LicensedFeatureAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "LicensedFeature"; } }
        protected override string IdnColumnName { get { return "LicensedFeature_IDN"; } }
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "LicensedFeature_IDN",
                     "NAME"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public LicensedFeatureAdapter(UserManagement.Common.Containers.LicensedFeature obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Returns Idn and Name at positions 0 and 1, matching LicensedFeature_IDN and NAME in
        /// Columns.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.LicensedFeature obj = _container as UserManagement.Common.Containers.LicensedFeature;
            return new object[] {
                obj.Idn,
                obj.Name
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Looks a feature up by its NAME, passed as the value of the single placeholder rather
        /// than joined into the SQL.
        /// </summary>
        public UserManagement.Common.Containers.LicensedFeature GetByName(string name)
        {
            return ExecuteRowP<UserManagement.Common.Containers.LicensedFeature>(
                "SELECT * FROM LicensedFeature WHERE NAME = ?", new object[] { name });
        }
        #endregion

    }
}
