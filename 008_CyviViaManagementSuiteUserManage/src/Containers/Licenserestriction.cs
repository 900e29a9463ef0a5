/*
 * Holds a named license restriction loaded from a database row. PopulateFromRow reads the
 * identifier and NAME columns into a new instance. Equals compares Idn together with Name.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class Licenserestriction : Container
    {
        /// <summary>
        /// Starts as an empty string, so a new, unloaded instance never holds a null Name.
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
            Licenserestriction i = obj as Licenserestriction;
            if (i == null)
                return false;

            // String == compares ordinally and case-sensitively, so "Basic" and "basic" under the
            // same Idn are not equal.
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
        /// Given a datarow, returns an instance of Licenserestriction
        /// </summary>
        /// <typeparam name="T">Licenserestriction</typeparam>
        /// <param name="row">the datarow populated from a select * from licenserestriction</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // Requires a public parameterless constructor on T; the instance this is called on is
            // not modified.
            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "LICENSERESTRICTION_IDN"));
            retItem.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));

            return retItem;
        }
        #endregion

    }
}
