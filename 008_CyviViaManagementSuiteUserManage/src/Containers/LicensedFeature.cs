/*
 * Holds a named licensed feature read from a database row. PopulateFromRow fills a new instance
 * from the identifier and NAME columns. Equals needs both Idn and Name to match.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class LicensedFeature : Container
    {
        /// <summary>
        /// Starts empty, so an unloaded feature never has a null Name.
        /// </summary>
        private string _name = "";

        #region Accessors & Mutators
        public string Name
        {
            get { return _name; }
            set { _name = value; }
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
            LicensedFeature i = obj as LicensedFeature;
            if (i == null)
                return false;

            // Name is compared with string ==, ordinal and case-sensitive, so a difference in
            // letter case alone makes two features unequal.
            if (this.Idn == i.Idn
                && _name == i._name )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of LicensedFeature
        /// </summary>
        /// <typeparam name="T">LicensedFeature</typeparam>
        /// <param name="row">the datarow populated from a select * from licensedfeature</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // Needs a public parameterless constructor on T; the caller's own instance is not
            // modified.
            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "LicensedFeature_IDN") );
            retItem.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));

            return retItem;
        }
        #endregion
    }
}
