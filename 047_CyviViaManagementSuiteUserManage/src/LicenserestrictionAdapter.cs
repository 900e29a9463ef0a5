/*
 * Maps LicenseRestriction rows, each just a key and a name, to and from the Licenserestriction
 * container, and finds one by name. The table and column names configure the inherited adapter,
 * and ToArray returns the values in column order.
 */
using System;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for Licenserestriction, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class LicenserestrictionAdapter : Containers.ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "LicenseRestriction"; } }
        protected override string IdnColumnName { get { return "LICENSERESTRICTION_IDN"; } }
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "LICENSERESTRICTION_IDN",
                     "NAME"
                };
            }
        }

        #endregion

        #region "Constructor/Destructor"
        public LicenserestrictionAdapter(UserManagement.Common.Containers.Licenserestriction obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Returns Idn, then Name, matching the two entries of Columns by position.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.Licenserestriction obj = _container as UserManagement.Common.Containers.Licenserestriction;
            return new object[] {
                obj.Idn,
                obj.Name
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Finds a restriction by its exact NAME; the name is passed as the value for the ?
        /// placeholder rather than joined into the SQL text.
        /// </summary>
        public UserManagement.Common.Containers.Licenserestriction GetByName(string name)
        {
            return ExecuteRowP<UserManagement.Common.Containers.Licenserestriction>(
                "SELECT * FROM LicenseRestriction WHERE NAME = ?", new object[] { name });
        }
        #endregion

    }
}
