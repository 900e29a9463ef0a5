/*
 * Associates a console user with a scope through one row that holds its own identifier and both
 * foreign keys. PopulateFromRow builds a new instance from the row. Equals requires Idn,
 * ConsoleUserIdn and ScopeIdn all to match.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class ConsoleUserScope : Container
    {
        private int _consoleUserIdn;
        private int _scopeIdn;

        #region Accessors & Mutators
        public int ConsoleUserIdn
        {
            get { return _consoleUserIdn; }
            set { _consoleUserIdn = value; }
        }

        public int ScopeIdn
        {
            get { return _scopeIdn; }
            set { _scopeIdn = value; }
        }
        #endregion

        #region Overrides
        public override int GetHashCode()
        {
            return unchecked((Idn.GetHashCode() * 397 ^ _consoleUserIdn) * 397 ^ _scopeIdn);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ConsoleUserScope i = obj as ConsoleUserScope;
            if (i == null)
                return false;

            // Because Idn takes part, two links for the same user and scope saved as separate rows
            // are not equal.
            if (this.Idn == i.Idn
                && _consoleUserIdn == i._consoleUserIdn
                && _scopeIdn == i._scopeIdn )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of ConsoleUserScope
        /// </summary>
        /// <typeparam name="T">ConsoleUserScope</typeparam>
        /// <param name="row">the datarow populated from a select * from consoleuserscope</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            if (row == null)
                return default(T);

            // T needs a public parameterless constructor; a null row has already returned
            // default(T) before any column helper is called.
            T retItem = Activator.CreateInstance<T>();

            // Property names are passed as strings and must match ConsoleUserIdn and ScopeIdn
            // above exactly.
            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "CONSOLEUSERSCOPE_IDN") );
            retItem.SetPropertyValue<int>("ConsoleUserIdn", Utils.GetIntFromRow(row, "CONSOLEUSER_IDN"));
            retItem.SetPropertyValue<int>("ScopeIdn", Utils.GetIntFromRow(row, "SCOPE_IDN") );

            return retItem;
        }
        #endregion
    }
}
