// Stand-in for the native compliance engine's COM class: compliance worked out from the SLM tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SqlServerOleDb;

namespace SLMComplianceLib
{
    /// <summary>The compliance engine's COM interface, with the members its callers use.</summary>
    public interface ISLMComplianceClass
    {
        void SetConnection(string connectionString);
        void CalculateAllCompliance(int forceCompliance);
        void ResolveComputerGroupRelationships(int forceCalculation);
    }

    /// <summary>
    /// Works out licence compliance on the database of the OLE DB connection it is given. Each licence
    /// (SLM_SoftwareLicense) counts in its computer group (SLM_ComputerGroup: the members of a custom device
    /// group, the computers a stored query finds, or every computer when it names none) and covers its
    /// primary and secondary products and those of its product group (SLM_ProductGroupingREF). A product is
    /// installed on a computer that ProductComputer links it to or that has used it (SLM_ProductUsageResult).
    /// Licences take the installations in the order of their ids, each up to its quantity of seats: one seat
    /// a computer, whatever it runs of the covered products, or one seat an installation for the
    /// per-application and per-version modes. The results replace the compliance tables: a unit per licence
    /// (SLM_LicenseUnit), the installations each covers per product (SLM_ComplianceAssignment), its seats left
    /// (SLM_UnusedLicense), and per product and group the installations no licence covers
    /// (SLM_UnlicensedProduct, on the unit of the group's last licence for it); the time of the run is
    /// stamped in SLM_TimeStamps (ComplianceStampType). A request without a connection fails, as the engine
    /// cannot reach the database then.
    /// </summary>
    public class SLMComplianceClassClass : ISLMComplianceClass
    {
        /// <summary>The StampType of the time of the last compliance run.</summary>
        public const int ComplianceStampType = 2;

        private const int StaticGroup = 2, QueryGroup = 0;
        private const int OnePerApplication = 1, OnePerVersion = 2;

        public string ConnectionString { get; private set; }
        public int Calculations { get; private set; }
        public int Resolutions { get; private set; }

        public void SetConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public void CalculateAllCompliance(int forceCompliance)
        {
            RequireConnection();
            using (var connection = new OleDbConnection(ConnectionString))
            {
                connection.Open();
                OleDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    Calculate(connection, transaction);
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            Calculations++;
        }

        public void ResolveComputerGroupRelationships(int forceCalculation)
        {
            RequireConnection();
            Resolutions++;
        }

        private void Calculate(OleDbConnection connection, OleDbTransaction transaction)
        {
            foreach (string table in new[] { "SLM_UnusedLicense", "SLM_UnlicensedProduct", "SLM_ComplianceAssignment", "SLM_LicenseUnit" })
                Run(connection, transaction, "DELETE FROM " + table);

            DataTable licences = Query(connection, transaction,
                "SELECT SLM_SoftwareLicense_Idn, Quantity, LiceConsumpMode, PriProdAssociation, SecProdAssociation, ProductGroup_Idn, ComputerGroup_Idn " +
                "FROM SLM_SoftwareLicense ORDER BY SLM_SoftwareLicense_Idn");
            // Per computer group and product: the computers whose installation no licence has covered yet,
            // and the unit of the group's last licence for the product.
            var uncovered = new Dictionary<Tuple<int, int>, SortedSet<int>>();
            var lastUnit = new Dictionary<Tuple<int, int>, int>();
            var members = new Dictionary<int, HashSet<int>>();

            foreach (DataRow licence in licences.Rows)
            {
                int licenceId = Number(licence[0]), quantity = Number(licence[1]), mode = Number(licence[2]);
                int group = Number(licence[6]);
                if (!members.ContainsKey(group)) members[group] = Members(connection, transaction, group);

                var products = new List<int>();
                foreach (int product in new[] { Number(licence[3]), Number(licence[4]) })
                    if (product > 0) products.Add(product);
                if (Number(licence[5]) > 0)
                    foreach (DataRow row in Query(connection, transaction,
                        "SELECT Product_Idn FROM SLM_ProductGroupingREF WHERE CustomGroup_Idn = ? ORDER BY ComplianceOrder, Product_Idn", Number(licence[5])).Rows)
                        products.Add(Number(row[0]));
                products = products.Distinct().ToList();

                int unit = Identity(connection, transaction, "INSERT INTO SLM_LicenseUnit (ComputerGroup_Idn, License_Idn) VALUES (?, ?)", group, licenceId);
                var assignments = products.ToDictionary(p => p, p => 0);
                foreach (int product in products)
                {
                    var key = Tuple.Create(group, product);
                    if (!uncovered.ContainsKey(key)) uncovered[key] = Installations(connection, transaction, product, members[group]);
                    lastUnit[key] = unit;
                }

                bool perInstallation = mode == OnePerApplication || mode == OnePerVersion;
                int seats = 0;
                var computers = new SortedSet<int>(products.SelectMany(p => uncovered[Tuple.Create(group, p)]));
                foreach (int computer in computers)
                {
                    bool seated = false;
                    foreach (int product in products)
                    {
                        SortedSet<int> left = uncovered[Tuple.Create(group, product)];
                        if (!left.Contains(computer)) continue;
                        if ((perInstallation || !seated) && seats >= quantity) break;
                        if (perInstallation || !seated) seats++;
                        seated = true;
                        left.Remove(computer);
                        assignments[product]++;
                    }
                }

                foreach (var assignment in assignments.Where(a => a.Value > 0))
                    Run(connection, transaction,
                        "INSERT INTO SLM_ComplianceAssignment (SLM_LicenseUnit_Idn, ComputerGroup_Idn, License_Idn, Product_Idn, Assignments) VALUES (?, ?, ?, ?, ?)",
                        unit, group, licenceId, assignment.Key, assignment.Value);
                Run(connection, transaction,
                    "INSERT INTO SLM_UnusedLicense (SLM_LicenseUnit_Idn, ComputerGroup_Idn, License_Idn, UnusedLicenses) VALUES (?, ?, ?, ?)",
                    unit, group, licenceId, Math.Max(0, quantity - seats));
            }

            foreach (var left in uncovered.Where(u => u.Value.Count > 0))
                Run(connection, transaction,
                    "INSERT INTO SLM_UnlicensedProduct (SLM_LicenseUnit_Idn, ComputerGroup_Idn, Product_Idn, UnlicensedInstallations) VALUES (?, ?, ?, ?)",
                    lastUnit[left.Key], left.Key.Item1, left.Key.Item2, left.Value.Count);

            if (Run(connection, transaction, "UPDATE SLM_TimeStamps SET TimeStamps = ? WHERE StampType = ?", DateTime.Now, ComplianceStampType) == 0)
                Run(connection, transaction, "INSERT INTO SLM_TimeStamps (StampType, TimeStamps) VALUES (?, ?)", ComplianceStampType, DateTime.Now);
        }

        /// <summary>The computers of the computer group; null for every computer.</summary>
        private HashSet<int> Members(OleDbConnection connection, OleDbTransaction transaction, int group)
        {
            DataTable definition = Query(connection, transaction,
                "SELECT GroupType, DeviceGroupId, QueryId FROM SLM_ComputerGroup WHERE SLM_ComputerGroup_Idn = ?", group);
            if (group <= 0 || definition.Rows.Count == 0) return null;
            DataRow row = definition.Rows[0];
            if (Number(row[0]) == StaticGroup)
                return Ids(Query(connection, transaction, "SELECT Member_Idn FROM CustomGroupComputer WHERE CustomGroup_Idn = ?", Number(row[1])));
            if (Number(row[0]) != QueryGroup) return new HashSet<int>();
            var idal = new IDALLib.IDALRecordsetClass();
            Array stored = idal.OpenQuery(ConnectionString, Number(row[2]));
            if (stored == null) return new HashSet<int>();
            object sort = null, types = null, fields = new object[0];
            return Ids(Query(connection, transaction, idal.GetSQL(ConnectionString, Convert.ToString(stored.GetValue(1, 1)), ref sort, ref types, ref fields, 0)));
        }

        /// <summary>The computers (of the group, when it has members) the product is installed on or has been used on.</summary>
        private SortedSet<int> Installations(OleDbConnection connection, OleDbTransaction transaction, int product, HashSet<int> members)
        {
            HashSet<int> found = Ids(Query(connection, transaction,
                "SELECT Computer_Idn FROM ProductComputer WHERE Product_Idn = ? UNION SELECT Computer_Idn FROM SLM_ProductUsageResult WHERE Product_Idn = ?",
                product, product));
            return new SortedSet<int>(members == null ? found : found.Where(members.Contains));
        }

        private static HashSet<int> Ids(DataTable table)
        {
            return new HashSet<int>(table.Rows.Cast<DataRow>().Select(r => Number(r[0])));
        }

        private static int Number(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        private static DataTable Query(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            using (OleDbCommand command = Command(connection, transaction, sql, values))
            using (IDataReader reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        private static int Run(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            using (OleDbCommand command = Command(connection, transaction, sql, values))
                return command.ExecuteNonQuery();
        }

        private static int Identity(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            Run(connection, transaction, sql, values);
            using (OleDbCommand command = Command(connection, transaction, "SELECT @@IDENTITY"))
                return Convert.ToInt32(command.ExecuteScalar());
        }

        private static OleDbCommand Command(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            var command = new OleDbCommand(sql, connection, transaction);
            foreach (object value in values)
                command.Parameters.Add(new OleDbParameter("p", value ?? DBNull.Value));
            return command;
        }

        private void RequireConnection()
        {
            if (string.IsNullOrEmpty(ConnectionString))
                throw new InvalidOperationException("No database connection was set.");
        }
    }
}
