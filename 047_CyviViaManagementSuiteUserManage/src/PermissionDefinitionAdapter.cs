/*
 * Maps the PERMISSIONDEFINITION table, where each definition belongs to a permission group and has
 * a name and numeric ID, onto PermissionDefinition containers. ToArray keeps the key first, then
 * group, name and ID, matching Columns. Two lookups return one definition by name or by ID.
 */
using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class PermissionDefinitionAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "PERMISSIONDEFINITION"; }
        }

        protected override string IdnColumnName
        {
            get { return "PERMISSIONDEFINITION_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"PERMISSIONDEFINITION_IDN", "PERMISSIONGROUP_IDN", "NAME", "ID"}; }
        }
        public PermissionDefinitionAdapter(ldc.PermissionDefinition obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.PermissionDefinition x = _container as ldc.PermissionDefinition;

            // Order must stay key, group, name, ID so that Add and Update pair each value with the
            // right column after dropping the key.
            return new object[] { x.Idn, x.PermissionGroupIdn, x.Name, x.Id };
        }

        public ldc.PermissionDefinition GetByName(string name)
        {
            string sql = "SELECT * FROM PERMISSIONDEFINITION WHERE NAME = ?";
            return ExecuteRowP<ldc.PermissionDefinition>(sql, new object[] { name });
        }

        /// <summary>
        /// Matches the ID column, not the PERMISSIONDEFINITION_IDN key that the base Get&lt;T&gt;
        /// uses.
        /// </summary>
        public ldc.PermissionDefinition GetByID(int id)
        {
            string sql = "SELECT * FROM PERMISSIONDEFINITION WHERE ID = ?";
            return ExecuteRowP<ldc.PermissionDefinition>(sql, new object[] { id });
        }
    }
}
