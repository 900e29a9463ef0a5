/*
 * Maps the Scope table onto Scope containers through the base adapter's shared insert, read,
 * update and delete operations. The table holds a parent scope, directory, name, description,
 * type, BNF text and last-resolution value, and the adapter adds no lookups of its own.
 */
using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class ScopeAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "Scope"; }
        }

        protected override string IdnColumnName
        {
            get { return "SCOPE_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"SCOPE_IDN", "PARENTSCOPE_IDN", "DIRECTORY_IDN", "NAME", "DESCRIPTION", "SCOPETYPE", "BNF", "LASTRESOLUTION"}; }
        }
        public ScopeAdapter(ldc.Scope obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.Scope x = _container as ldc.Scope;

            // The eight values must stay in Columns order, key first, since Add and Update pair
            // them by position after dropping index 0.
            return new object[] { x.Idn, x.ParentscopeIdn, x.DirectoryIdn, x.Name, x.Description, x.Scopetype, x.Bnf, x.Lastresolution };
        }

    }
}
