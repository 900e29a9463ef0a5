/*
 * Records one membership link between a custom group and a member, as loaded from a database row.
 * PopulateFromRow creates a new instance from the row's three key columns. Equals requires Idn,
 * CustomGroupIdn and MemberIdn all to match, so the same group and member saved under two
 * different Idn values are not equal.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class CustomGroupPermission : Container
    {
        private int _customGroupIdn;   //FK to CustomGroup
        private int _memberIdn;        //The Consoleuser IDN

        #region Accessors & Mutators 
        public int CustomGroupIdn
        {
            get { return _customGroupIdn; }
            set { _customGroupIdn = value; }
        }
        public int MemberIdn
        {
            get { return _memberIdn; }
            set { _memberIdn = value; }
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
            CustomGroupPermission grp = obj as CustomGroupPermission;
            if (grp == null)
                return false;

            if (this.Idn == grp.Idn
                && _customGroupIdn == grp._customGroupIdn
                && _memberIdn == grp._memberIdn)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of CustomGroupPermission
        /// </summary>
        /// <typeparam name="T">CustomGroupPermission</typeparam>
        /// <param name="row">the datarow populated from a select * from customgrouppermission</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            // A null row yields default(T) rather than an exception, and no column helper is
            // called.
            if (row == null)
                return default(T);

            // T needs a public parameterless constructor; the properties below are set by name, so
            // the strings must match CustomGroupIdn and MemberIdn exactly.
            T retItem = Activator.CreateInstance<T>();

            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "CUSTOMGROUPPERMISSION_IDN"));
            retItem.SetPropertyValue<int>("CustomGroupIdn", Utils.GetIntFromRow(row, "CUSTOMGROUP_IDN") );
            retItem.SetPropertyValue<int>("MemberIdn", Utils.GetIntFromRow(row, "MEMBER_IDN"));

            return retItem;
        }
        #endregion
    }
}
