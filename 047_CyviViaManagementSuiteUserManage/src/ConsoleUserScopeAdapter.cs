/*
 * Maps ConsoleUserScope rows, each linking one console user to one scope, to and from the
 * ConsoleUserScope container, and lists the links of a user. The overrides give the inherited
 * adapter its table and columns, and ToArray returns the three values in that order.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for ConsoleUserScope, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class ConsoleUserScopeAdapter : ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "ConsoleUserScope"; } }
        protected override string IdnColumnName { get { return "CONSOLEUSERSCOPE_IDN"; } }
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "CONSOLEUSERSCOPE_IDN",
                     "CONSOLEUSER_IDN",
                     "SCOPE_IDN"
                };
            }
        }
        #endregion

        #region "Constructor/Destructor"
        public ConsoleUserScopeAdapter(UserManagement.Common.Containers.ConsoleUserScope obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Values follow Columns by position: Idn, then ConsoleUserIdn, then ScopeIdn.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.ConsoleUserScope obj = _container as UserManagement.Common.Containers.ConsoleUserScope;
            return new object[] { 
                 obj.Idn,
                 obj.ConsoleUserIdn,
                 obj.ScopeIdn
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Returns every scope link of the user, one container per row. The parameter is a
        /// ConsoleUser Idn, not a ConsoleUser object.
        /// </summary>
        public List<ConsoleUserScope> GetByConsoleUserIdn(int ConsoleUserIdn)
        {
            return ExecuteTableP<ConsoleUserScope>(
                @"SELECT * FROM ConsoleUserScope WHERE ConsoleUser_Idn = ?",
                new object[] { ConsoleUserIdn });

        }

        #endregion


    }
}
