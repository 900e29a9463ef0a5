/*
 * Maps the CustomGroupPermission table, which links a custom group key to a member key, onto
 * CustomGroupPermission containers. ToArray puts key, group and member in Columns order, and
 * GetByCustomGroupIdn lists every link row for one group.
 */
using System.Collections.Generic;

using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class CustomGroupPermissionAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "CustomGroupPermission"; }
        }

        protected override string IdnColumnName
        {
            get { return "CUSTOMGROUPPERMISSION_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"CUSTOMGROUPPERMISSION_IDN", "CUSTOMGROUP_IDN", "MEMBER_IDN"}; }
        }
        public CustomGroupPermissionAdapter(ldc.CustomGroupPermission obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.CustomGroupPermission x = _container as ldc.CustomGroupPermission;

            // Order must stay key, group, member to line up with Columns once Add and Update drop
            // index 0.
            return new object[] { x.Idn, x.CustomGroupIdn, x.MemberIdn };
        }

        /// <summary>
        /// Matches the group column, not the row key, so one call can return many member rows
        /// through the retried ExecuteTableP.
        /// </summary>
        public List<ldc.CustomGroupPermission> GetByCustomGroupIdn(int idn)
        {
            string sql = "SELECT * FROM CustomGroupPermission WHERE CustomGroup_Idn = ?";
            return ExecuteTableP<ldc.CustomGroupPermission>(sql, new object[] { idn });
        }

    }
}
