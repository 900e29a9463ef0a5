/*
 * Reads and writes CustomGroup rows, which hold custom groups and roles told apart by the TYPE
 * column. Groups can form a tree through PARENTCUSTOMGROUP_IDN. The overridden table, key and
 * column list drive the inherited adapter, and ToArray hands over the container's thirteen values
 * in column order. The queries select groups by type, roles by GUID or name, and the direct
 * children of a group.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    /// <summary>
    /// Data adapter for CustomGroup, it handles the DB code and 
    /// converting to and from a container object.
    /// </summary>
    public class CustomGroupAdapter : ContainerDataAdapter
    {
        #region "Methods: Overloads/Overrides"
        protected override string TableName { get { return "CustomGroup"; } }
        protected override string IdnColumnName { get { return "CUSTOMGROUP_IDN"; } }
        /// <summary>
        /// Thirteen columns whose order must match the thirteen values built in ToArray; for
        /// example, NAME is third in both.
        /// </summary>
        protected override string[] Columns
        {
            get
            {
                return new string[] { 
                     "CUSTOMGROUP_IDN",
                     "PARENTCUSTOMGROUP_IDN",
                     "NAME",
                     "TYPE",
                     "CONSOLEUSER_IDN",
                     "READONLY",
                     "LASTSAVEDBY",
                     "LASTSAVEDDATE",
                     "GUID",
                     "SOURCECORE",
                     "NOTES",
                     "REVISION",
                     "SYNCENABLED",
                };
            }
        }
        #endregion

        #region "Constructor/Destructor"
        public CustomGroupAdapter(UserManagement.Common.Containers.CustomGroup obj) : base(obj) { }
        #endregion

        #region "Methods: To Array Functions"
        /// <summary>
        /// Casts the wrapped container to CustomGroup and lists its fields in Columns order, from
        /// Idn through Syncenabled.
        /// </summary>
        public override object[] ToArray<T>()
        {
            UserManagement.Common.Containers.CustomGroup obj = _container as UserManagement.Common.Containers.CustomGroup;
            return new object[] { 
                 obj.Idn,
                 obj.ParentCustomGroupIdn,
                 obj.Name,
                 obj.Type,
                 obj.ConsoleuserIdn,
                 obj.Readonly,
                 obj.Lastsavedby,
                 obj.Lastsaveddate,
                 obj.Guid,
                 obj.Sourcecore,
                 obj.Notes,
                 obj.Revision,
                 obj.Syncenabled
            };
        }
        #endregion

        #region "Methods: Queries"
        /// <summary>
        /// Binds the GroupType as its integer value and returns the matching groups sorted by Name.
        /// </summary>
        public List<CustomGroup> GetByType(UserManagement.Common.GroupType type)
        {
            return ExecuteTableP<UserManagement.Common.Containers.CustomGroup>(
                @"SELECT * FROM CustomGroup WHERE TYPE = ? ORDER BY Name", new object[] { (int)type });
        }
        /// <summary>
        /// Binds the fixed type 19 and the given GUID, in that order, so a group of any other type
        /// with the same GUID is not returned.
        /// </summary>
        public CustomGroup GetRoleByGuid(string guid)
        {
            return ExecuteRowP<UserManagement.Common.Containers.CustomGroup>(
                @"SELECT * FROM CustomGroup WHERE TYPE = ? AND GUID = ?",  //19 = ROLE
                new object[] { 19, guid });
        }
        /// <summary>
        /// Works like GetRoleByGuid but matches on NAME; only a row whose TYPE is 19 can come back.
        /// </summary>
        public CustomGroup GetRoleByName(string name)
        {
            return ExecuteRowP<UserManagement.Common.Containers.CustomGroup>(
                @"SELECT * FROM CustomGroup WHERE TYPE = ? AND NAME = ?",  //19 = ROLE
                new object[] { 19, name });
        }
        /// <summary>
        /// Returns only the direct children of the group, one level deep; reaching grandchildren
        /// takes another call per child.
        /// </summary>
        public List<CustomGroup> GetNestedGroups(int groupIdn)
        {
            return ExecuteTableP<CustomGroup>(
                @"SELECT * FROM CustomGroup WHERE ParentCustomGroup_Idn = ?",
                new object[] { groupIdn });
        }
        #endregion

    }
}
