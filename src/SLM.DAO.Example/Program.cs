/*
 * The example caller of 027 (SLM.DAO): what 031's SlmController asks of the licence-monitoring data
 * layer, run on data of its own (two computers, names ending in this run's number) in the core database
 * of db/start-database.sh: products with files, a hash and a manufacturer; product discovery; the usage
 * report and its reset; licences and their compliance (069's CalculateCompliance); a computer group; a
 * bulk load of usage results; two manufacturers merged. The inventory rows (computers, the files found
 * on them and their usage counters) are written as the inventory scanner would.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using CyviVia.DataServices;
using SLM.Common;
using SLM.DAO;
using SLM.DAO.Tables;
using SLM.Interface;

namespace SLM.DAO.Example
{
    public static class Program
    {
        public static int Main()
        {
            string run = DateTime.Now.ToString("HHmmss");
            IDatabase db = BaseDAO.Database;

            // Inventory: two computers, each with editor.exe (used 5 and 3 times).
            int pc1 = db.ExecuteInsert("Computer", new[] { "DeviceName", "DisplayName", "Type" }, new object[] { "SLM-PC1-" + run, "SLM-PC1-" + run, "Workstation" });
            int pc2 = db.ExecuteInsert("Computer", new[] { "DeviceName", "DisplayName", "Type" }, new object[] { "SLM-PC2-" + run, "SLM-PC2-" + run, "Workstation" });

            // 1. A manufacturer, a product with its main file and a hash.
            var manufacturers = new ManufacturerDAO();
            int maker = manufacturers.AddCustomManufacturer("Example Soft " + run);
            var products = new ProductDAO();
            int editor = products.AddProduct(
                new[] { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn, ProductTable.Action, ProductTable.DataSourceType, ProductTable.DALSALORProduct, ProductTable.FileMatching },
                new object[] { "Example Editor " + run, "2.0", maker, (int)ProductAction.Monitor, (int)ProductSourceType.CyviVia, 0, (int)ProductMatching.Any });
            int file = new FileDAO().AddFile(new[] { FileInfoTable.FileName, FileInfoTable.Version, FileInfoTable.FileSize }, new object[] { "editor" + run + ".exe", "2.0", 4096 });
            new ProductFileDAO().BulkInsertMultiMainExeFile(new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(editor, file) });
            new ProductHashDAO().Add(editor, "EDITOR-" + run, editor);
            Console.WriteLine("product {0} '{1}' by '{2}', {3} file(s), {4} hash(es)", editor, products.GetProduct(editor)[ProductTable.Title],
                manufacturers.GetManufacturerNameByManufacturerIdn(maker)[0], new ProductFileDAO().GetProductFiles(editor).Rows.Count,
                db.ExecuteScalar("select count(*) from ProductHash where Product_Idn = ?", editor));

            foreach (var found in new[] { new { pc = pc1, runs = 5, minutes = 120 }, new { pc = pc2, runs = 3, minutes = 30 } })
                db.ExecuteInsert("FileInfoInstance",
                    new[] { "Computer_Idn", "FileInfo_Idn", "SCM_SessionCount", "SCM_TotalSessionTime", "SCM_LastUser", "SCM_LastSessionStart" },
                    new object[] { found.pc, file, found.runs, found.minutes, "user" + found.pc, DateTime.Now });

            // 2. Discovery: the computers the product's files were found on.
            var discovery = new ProductDiscoverDAO();
            discovery.UpdateProductComputer4AllNonADPProducts();
            Console.WriteLine("discovered on {0} computer(s)", discovery.GetComputers4ProductDirectly(editor).Rows.Count);

            // 3. Usage: the report per computer, stored as results, then reset for the second computer.
            var usage = new ProductUsageDAO();
            ReportUsage(usage, editor);
            foreach (DataRow row in usage.GetComputersByMainExeUsageFile4SingleProduct(editor).Rows)
                usage.InsertProductUsage(
                    new[] { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount, ProductUsageResultTable.MinutesUsed, ProductUsageResultTable.LastUsed },
                    new object[] { editor, row[ComputerTable.Computer_Idn], row["NumExecutions"], Convert.ToInt32(row["Duration"]), row["LastUsed"] });
            Console.WriteLine("usage results for the product: {0}", usage.GetUsageCount(new UsageFilter { ProductId = editor }, 1, null, null));
            new ProductUsageResetDAO().ResetUsageCore(pc2, file);
            ReportUsage(usage, editor);

            // 4. Licences and compliance: one seat for the two computers, then a second licence.
            var licences = new SoftwareLicenseDAO();
            string[] licenceColumns = { SoftwareLicenseTable.Name, SoftwareLicenseTable.Quantity, SoftwareLicenseTable.PrimaryProductAssociation, SoftwareLicenseTable.LicenseConsumptionMode, SoftwareLicenseTable.ComputerGroup_Idn };
            int first = licences.AddProductLicense(licenceColumns, new object[] { "Editor seat " + run, 1, editor, 0, 0 });
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            ReportCompliance(licences, first, editor);
            int second = licences.AddProductLicense(licenceColumns, new object[] { "Editor seat 2 " + run, 1, editor, 0, 0 });
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            ReportCompliance(licences, second, editor);

            // 5. A computer group of the first computer (a custom device group), with a licence of its own.
            int devices = db.ExecuteInsert("CustomGroup", new[] { "Name", "Type" }, new object[] { "Example devices " + run, 0 });
            db.ExecuteInsert("CustomGroupComputer", new[] { "CustomGroup_Idn", "Member_Idn" }, new object[] { devices, pc1 });
            var groups = new ComputerGroupDAO();
            int group = groups.AddComputerGroup4Devices("Example PCs " + run, 2, devices);
            foreach (DataRow row in groups.GetComputerGroups().Rows)
                if (Convert.ToInt32(row[ComputerGroupTable.SLM_ComputerGroup_Idn]) == group)
                    Console.WriteLine("computer group '{0}' of device group '{1}'", row[ComputerGroupTable.GroupName], row[ComputerGroupTable.DALSALORDeviceFilterName]);
            int grouped = licences.AddProductLicense(licenceColumns, new object[] { "Editor group seats " + run, 5, editor, 0, group });
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            foreach (DataRow row in licences.GetComplianceForLicense(group, grouped).Rows)
                Console.WriteLine("in the group: licence {0} covers {1} installation(s) of '{2}'", grouped, row["assignments"], row[ProductTable.Title]);

            // 6. A bulk load of usage results.
            BulkExecuteWrapper bulk = BulkExecuteWrapper.GetInstance();
            bulk.PrepareBulkInsert(ProductUsageResultTable.TableName, new ArrayList { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount });
            foreach (int pc in new[] { pc1, pc2 })
                bulk.BulkInsertData.Rows.Add(editor, pc, 1);
            bulk.BulkInsert();
            Console.WriteLine("usage results after the bulk load: {0}", usage.GetUsageResultByProductID(editor).Rows.Count);

            // 7. Merge a second manufacturer into the first.
            int other = manufacturers.AddCustomManufacturer("ExampleSoft Inc " + run);
            int viewer = products.AddProduct(new[] { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn }, new object[] { "Example Viewer " + run, "1.0", other });
            manufacturers.AddMergeMap(maker, other);
            manufacturers.UpdateManufacturerOfProducts4Mergee(maker, other);
            bool listed = false;
            foreach (DataRow row in manufacturers.GetAllManufacturersExcludeMergees().Rows)
                listed |= Convert.ToInt32(row[ManufacturerTable.Manufacturer_Idn]) == other;
            Console.WriteLine("merged: viewer's manufacturer {0} (was {1}), merger of {1}: {2}, mergee still listed: {3}",
                products.GetProduct(viewer)[ProductTable.Manufacturer_Idn], other, manufacturers.GetMergerByMergeeIdn(other), listed);
            return 0;
        }

        private static void ReportUsage(ProductUsageDAO usage, int product)
        {
            foreach (DataRow row in usage.GetComputersByMainExeUsageFile4SingleProduct(product).Rows)
                Console.WriteLine("usage: {0} ran it {1} time(s), {2} minute(s)", row["ComputerName"], row["NumExecutions"], row["Duration"] is DBNull ? 0 : row["Duration"]);
        }

        private static void ReportCompliance(SoftwareLicenseDAO licences, int licence, int product)
        {
            foreach (DataRow row in licences.GetComplianceForLicense(0, licence).Rows)
                Console.WriteLine("compliance of licence {0}: '{1}' {2} installation(s) licensed, {3} unlicensed", licence, row[ProductTable.Title],
                    row["assignments"] is DBNull ? 0 : row["assignments"], row["UnlicensedInstallations"] is DBNull ? 0 : row["UnlicensedInstallations"]);
        }
    }
}
