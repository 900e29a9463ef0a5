/*
 * Maps CustomGroupConsoleUser rows to and from the container of that name; each row puts one
 * member into one custom group. Besides the inherited adapter wiring, it lists links by group or
 * by member and finds the link for a group and member pair. It also removes all links of a group
 * by reading them first and then deleting them by key through the inherited Delete.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for CustomGroupConsoleUser, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class CustomGroupConsoleUserAdapter : ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "CustomGroupConsoleUser"; } }
        protected override string IdnColumnName { get { return "CUSTOMGROUPCONSOLEUSER_IDN"; } }
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "CUSTOMGROUPCONSOLEUSER_IDN",
                     "CUSTOMGROUP_IDN",
                     "MEMBER_IDN"
                };
            }
        }
        #endregion

        #region "Constructor/Destructor"
        public CustomGroupConsoleUserAdapter(UserManagement.Common.Containers.CustomGroupConsoleUser obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Returns Idn, CustomGroupIdn and MemberIdn in the order of Columns.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.CustomGroupConsoleUser obj = _container as UserManagement.Common.Containers.CustomGroupConsoleUser;
            return new object[] { 
                 obj.Idn,
                 obj.CustomGroupIdn,
                 obj.MemberIdn
            };
        }
        #endregion

        #region "Methods: Queries"
        public List<CustomGroupConsoleUser> GetByCustomGroupIdn(int grpIdn)
        {
            return ExecuteTableP<CustomGroupConsoleUser>(
                @"SELECT * FROM CustomGroupConsoleUser WHERE CustomGroup_Idn = ?",
                new object[] { grpIdn });

        }
        /// <summary>
        /// Lists every group link held by one member.
        /// </summary>
        public List<CustomGroupConsoleUser> GetByMemberIdn(int memberIdn)
        {
            return ExecuteTableP<CustomGroupConsoleUser>(
                @"SELECT * FROM CustomGroupConsoleUser WHERE Member_Idn = ?",
                new object[] { memberIdn });

        }
        /// <summary>
        /// Binds both values in order, group first and then member, and returns a single link.
        /// </summary>
        public CustomGroupConsoleUser GetByCustomGroupAndMember(int groupIdn, int memberIdn)
        {
            return ExecuteRowP<CustomGroupConsoleUser>(
                @"SELECT * FROM CustomGroupConsoleUser WHERE CustomGroup_IDN = ? AND MEMBER_Idn = ?",
                new object[] { groupIdn, memberIdn });

        }
        /// <summary>
        /// Removes all member links of one group in two steps: GetByCustomGroupIdn reads them, then
        /// their keys go to Delete in one call. Links added between the two steps are not removed.
        /// </summary>
        public void DeletetByCustomGroupIdn(int grpIdn)
        {

            // Need to get a list of Idn's and delete using Delete(list<int>)
            List<CustomGroupConsoleUser> members = this.GetByCustomGroupIdn(grpIdn);
            List<int> IdnsToDelete = new List<int>();
            foreach (CustomGroupConsoleUser mem in members)
            {
                IdnsToDelete.Add(mem.Idn);
            }
            // With no links, the Delete call is skipped, so an empty group sends no delete.
            if (IdnsToDelete.Count > 0)
            {
                Delete<CustomGroupConsoleUser>(IdnsToDelete.ToArray());
            }

        }

        #endregion


    }
}
