/*
 * Maps the LDRIGHT table of named rights, each with a key, a name and a numeric ID, onto LDRight
 * containers. ToArray follows Columns with the key first, as Add and Update require. Three lookups
 * each fetch a single right: by name, by ID or by key.
 */
using ldr = CyviVia.ManagementSuite.UserManagement.Data.Containers;
using ldc = CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Data
{
    public class LDRightAdapter : ldr.ContainerDataAdapter
    {
        protected override string TableName
        {
            get { return "LDRIGHT"; }
        }

        protected override string IdnColumnName
        {
            get { return "LDRIGHT_IDN"; }
        }

        protected override string[] Columns
        {
            get { return new string[]{"LDRIGHT_IDN", "NAME", "ID"}; }
        }
        public LDRightAdapter(ldc.LDRight obj)
            : base(obj)
        { }
        public override object[] ToArray<T>()
        {
            ldc.LDRight x = _container as ldc.LDRight;

            return new object[] { x.Idn, x.Name, x.Id };
        }

        /// <summary>
        /// These lookups write the table and column names into fixed SQL instead of using
        /// TableName. Each returns the single row read by the base ExecuteRowP with its retry loop.
        /// </summary>
        public ldc.LDRight GetByName(string name)
        {
            string sql = "SELECT * FROM LDRight WHERE Name = ?";
            return ExecuteRowP<ldc.LDRight>(sql, new object[] { name });
        }

        /// <summary>
        /// ID is a separate column from the LDRIGHT_IDN key. GetByIdn below matches the key, the
        /// same row that the base Get&lt;T&gt; would return.
        /// </summary>
        public ldc.LDRight GetByRightID(int rightId)
        {
            string sql = "SELECT * FROM LDRight WHERE ID = ?";
            return ExecuteRowP<ldc.LDRight>(sql, new object[] { rightId });
        }

        public ldc.LDRight GetByIdn(int rightIdn)
        {
            string sql = "SELECT * FROM LDRight WHERE LDRight_idn = ?";
            return ExecuteRowP<ldc.LDRight>(sql, new object[] { rightIdn });
        }
    }
}
