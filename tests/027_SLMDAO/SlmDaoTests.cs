using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyviVia.DataServices;
using SLM.Common;
using SLM.DAO;
using SLM.DAO.Tables;
using SLM.Interface;
using Xunit;

namespace Tests.SLMDAO
{
    /// <summary>
    /// The jobs of 027 on rows of their own (names ending in a fresh number) in the database of
    /// db/start-database.sh: the inventory rows (computers, files found on them) are written as the scanner would.
    /// </summary>
    public class SlmDaoTests : IDisposable
    {
        private readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly IDatabase db = BaseDAO.Database;

        /// <summary>The pool's open database of this thread would keep the test host from ending.</summary>
        public void Dispose()
        {
            SLMDBPool.GetPoolInstance().ReleaseDatabase();
        }

        private int Computer(string name)
        {
            return db.ExecuteInsert("Computer", new[] { "DeviceName", "DisplayName" }, new object[] { name + run, name + run });
        }

        /// <summary>A product of its own manufacturer unless one is given (the usage report joins the manufacturer).</summary>
        private int Product(string title, int manufacturer = 0)
        {
            if (manufacturer == 0)
                manufacturer = new ManufacturerDAO().AddCustomManufacturer("Maker of " + title + run);
            return new ProductDAO().AddProduct(
                new[] { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn, ProductTable.Action, ProductTable.DataSourceType, ProductTable.FileMatching },
                new object[] { title + run, "1.0", manufacturer, (int)ProductAction.Monitor, (int)ProductSourceType.CyviVia, (int)ProductMatching.Any });
        }

        /// <summary>A main file of the product, found on the computers with the given session counts.</summary>
        private int MainFile(int product, params KeyValuePair<int, int>[] found)
        {
            int file = new FileDAO().AddFile(new[] { FileInfoTable.FileName, FileInfoTable.FileSize }, new object[] { "app" + run + ".exe", 100 });
            new ProductFileDAO().BulkInsertMultiMainExeFile(new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(product, file) });
            foreach (var f in found)
                db.ExecuteInsert("FileInfoInstance", new[] { "Computer_Idn", "FileInfo_Idn", "SCM_SessionCount", "SCM_TotalSessionTime" },
                    new object[] { f.Key, file, f.Value, f.Value * 10 });
            return file;
        }

        private static KeyValuePair<int, int> On(int computer, int sessions)
        {
            return new KeyValuePair<int, int>(computer, sessions);
        }

        private int Licence(int product, int quantity, int group, int mode = 0)
        {
            return new SoftwareLicenseDAO().AddProductLicense(
                new[] { SoftwareLicenseTable.Name, SoftwareLicenseTable.Quantity, SoftwareLicenseTable.PrimaryProductAssociation, SoftwareLicenseTable.LicenseConsumptionMode, SoftwareLicenseTable.ComputerGroup_Idn },
                new object[] { "Licence " + run, quantity, product, mode, group });
        }

        private static Tuple<int, int> Compliance(int group, int licence)
        {
            DataRow row = new SoftwareLicenseDAO().GetComplianceForLicense(group, licence).Rows.Cast<DataRow>().Single();
            return Tuple.Create(row["assignments"] is DBNull ? 0 : Convert.ToInt32(row["assignments"]),
                row["UnlicensedInstallations"] is DBNull ? 0 : Convert.ToInt32(row["UnlicensedInstallations"]));
        }

        [Fact]
        public void ProductHasItsFilesHashAndManufacturer()
        {
            var manufacturers = new ManufacturerDAO();
            int maker = manufacturers.AddCustomManufacturer("Maker " + run);
            int product = Product("Editor ", maker);
            int file = MainFile(product);
            int original = Product("Editor original ", maker);
            new ProductHashDAO().Add(product, "HASH" + run, original);

            Assert.Equal(product, new ProductDAO().GetProductIdnByTitleAndVersion("Editor " + run, "1.0"));
            Assert.Equal(maker, Convert.ToInt32(new ProductDAO().GetProduct(product)[ProductTable.Manufacturer_Idn]));
            Assert.Equal(maker, manufacturers.GetManufacturerIdnByManufacturerName("Maker " + run));
            Assert.Equal(file, Convert.ToInt32(new ProductFileDAO().GetProductFiles(product).Rows[0][ProductFileTable.FileInfo_Idn]));
            Assert.Contains(new ProductHashDAO().GetAllProduchHash().Rows.Cast<DataRow>(),
                r => Convert.ToInt32(r[ProductHashTable.Product_Idn]) == product && Convert.ToInt32(r[ProductHashTable.Orig_Product_Idn]) == original);
        }

        [Fact]
        public void AFileIsFoundByItsNameInAnyCase()
        {
            int file = MainFile(Product("Cased "));

            Assert.Equal(file, new FileDAO().GetFileIdn("app" + run + ".exe", 100));
            Assert.Equal(file, Convert.ToInt32(new FileDAO().GetFile("App" + run + ".EXE").Rows.Cast<DataRow>().Single()[FileInfoTable.FileInfo_Idn]));
            Assert.Equal(file, Convert.ToInt32(new FileDAO().GetFiles("App" + run, 10).Rows.Cast<DataRow>().Single()[FileInfoTable.FileInfo_Idn]));
        }

        [Fact]
        public void DiscoveryLinksTheComputersTheProductsFilesAreOn()
        {
            int pc1 = Computer("D1-"), pc2 = Computer("D2-");
            int product = Product("Discovered ");
            MainFile(product, On(pc1, 1), On(pc2, 1));
            int other = Product("Elsewhere ");
            MainFile(other, On(pc2, 1));

            var discovery = new ProductDiscoverDAO();
            discovery.UpdateProductComputer4AllNonADPProducts();

            Assert.Equal(new[] { pc1, pc2 }, discovery.GetComputers4ProductDirectly(product).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Computer_Idn"])).OrderBy(i => i));
            Assert.Single(discovery.GetComputers4ProductDirectly(other).Rows);
        }

        [Fact]
        public void UsageIsReportedPerComputerAndResetForOne()
        {
            int pc1 = Computer("U1-"), pc2 = Computer("U2-");
            int product = Product("Used ");
            int file = MainFile(product, On(pc1, 5), On(pc2, 3));
            var usage = new ProductUsageDAO();
            Func<int[]> runs = () => usage.GetComputersByMainExeUsageFile4SingleProduct(product).Rows.Cast<DataRow>()
                .OrderBy(r => Convert.ToInt32(r["Computer_Idn"])).Select(r => Convert.ToInt32(r["NumExecutions"])).ToArray();
            Assert.Equal(new[] { 5, 3 }, runs());

            foreach (DataRow row in usage.GetComputersByMainExeUsageFile4SingleProduct(product).Rows)
                usage.InsertProductUsage(new[] { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount },
                    new object[] { product, row["Computer_Idn"], row["NumExecutions"] });
            Assert.Equal(2, usage.GetUsageCount(new UsageFilter { ProductId = product }, 1, null, null));

            Assert.True(new ProductUsageResetDAO().ResetUsageCore(pc2, file));
            Assert.Equal(new[] { 5, 0 }, runs());
        }

        /// <summary>A page of a product group's usage is taken over all the group's products, not over its first few.</summary>
        [Fact]
        public void UsageOfAProductGroupIsPagedOverAllItsProducts()
        {
            int pc = Computer("P1-");
            int unused = Product("Unused "), used = Product("Paged ");
            int group = db.ExecuteInsert("CustomGroup", new[] { "Name" }, new object[] { "Products " + run });
            foreach (int member in new[] { unused, used })
                db.ExecuteInsert(ProdGroupingRefTable.TableName, new[] { ProdGroupingRefTable.CustomGroup_Idn, ProdGroupingRefTable.Element_Idn }, new object[] { group, member });
            var usage = new ProductUsageDAO();
            usage.InsertProductUsage(new[] { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount },
                new object[] { used, pc, 2 });
            var filter = new UsageFilter { ProductGroupId = group };
            filter.PagingCriteria.RecordsPerPage = 1;

            DataRow row = usage.GetUsageResult(filter, 1, null, null).Rows.Cast<DataRow>().Single();

            Assert.Equal(used, Convert.ToInt32(row[ProductUsageResultTable.Product_Idn]));
        }

        /// <summary>The custom definition and the blocked application scan dates are each read from their own column.</summary>
        [Fact]
        public void TheUserDefinedAndBlockedScanDatesAreEachReadFromTheirOwnColumn()
        {
            DateTime userDefined = new DateTime(2020, 1, 2, 3, 4, 5), blocked = new DateTime(2021, 6, 7, 8, 9, 10);
            int pc = db.ExecuteInsert("Computer", new[] { "DeviceName", "UserDefinedLastScanDate", "BlockedLastScanDate" }, new object[] { "S1-" + run, userDefined, blocked });

            DataRow row = db.ExecuteDataTable(string.Format("select {0}, {1} from {2} where {3} = ?", ComputerTable.UserDefinedLastScanDate,
                ComputerTable.BlockedLastScanDate, ComputerTable.TableName, ComputerTable.Computer_Idn), pc).Rows[0];

            Assert.Equal(userDefined, Convert.ToDateTime(row[0]));
            Assert.Equal(blocked, Convert.ToDateTime(row[1]));
        }

        [Fact]
        public void ComplianceCountsTwoComputersAgainstTheLicencesSeats()
        {
            int pc1 = Computer("C1-"), pc2 = Computer("C2-");
            int product = Product("Licensed ");
            MainFile(product, On(pc1, 1), On(pc2, 1));
            new ProductDiscoverDAO().UpdateProductComputer4AllNonADPProducts();

            int first = Licence(product, 1, 0);
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            Assert.Equal(Tuple.Create(1, 1), Compliance(0, first));

            int second = Licence(product, 1, 0);
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            Assert.Equal(Tuple.Create(2, 0), Compliance(0, second));
            DataTable byProduct = new SoftwareLicenseDAO().GetComplianceForProduct(0, product);
            Assert.Equal(new[] { first, second }, byProduct.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[SoftwareLicenseTable.SoftwareLicense_Idn])).OrderBy(i => i));
        }

        [Fact]
        public void ComputerGroupOfADeviceGroupLimitsItsLicencesToItsMembers()
        {
            int pc1 = Computer("G1-"), pc2 = Computer("G2-");
            int product = Product("Grouped ");
            MainFile(product, On(pc1, 1), On(pc2, 1));
            new ProductDiscoverDAO().UpdateProductComputer4AllNonADPProducts();
            int devices = db.ExecuteInsert("CustomGroup", new[] { "Name" }, new object[] { "Devices " + run });
            db.ExecuteInsert("CustomGroupComputer", new[] { "CustomGroup_Idn", "Member_Idn" }, new object[] { devices, pc1 });

            var groups = new ComputerGroupDAO();
            int group = groups.AddComputerGroup4Devices("Group " + run, 2, devices);
            DataRow listed = groups.GetComputerGroups().Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r[ComputerGroupTable.SLM_ComputerGroup_Idn]) == group);
            Assert.Equal("Devices " + run, listed[ComputerGroupTable.DALSALORDeviceFilterName]);

            int licence = Licence(product, 5, group);
            DBProvider.GetSLMInstance().CalculateCompliance(true);
            Assert.Equal(Tuple.Create(1, 0), Compliance(group, licence));
        }

        [Fact]
        public void BulkLoadInsertsEveryRow()
        {
            int pc1 = Computer("B1-"), pc2 = Computer("B2-");
            int product = Product("Bulk ");
            BulkExecuteWrapper bulk = BulkExecuteWrapper.GetInstance();
            bulk.PrepareBulkInsert(ProductUsageResultTable.TableName, new ArrayList { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount });
            bulk.BulkInsertData.Rows.Add(product, pc1, 4);
            bulk.BulkInsertData.Rows.Add(product, pc2, 6);
            bulk.BulkInsert();

            DataTable results = new ProductUsageDAO().GetUsageResultByProductID(product);
            Assert.Equal(10, results.Rows.Cast<DataRow>().Sum(r => Convert.ToInt32(r[ProductUsageResultTable.LaunchCount])));
        }

        [Fact]
        public void MergedManufacturerHandsItsProductsToTheMerger()
        {
            var manufacturers = new ManufacturerDAO();
            int merger = manufacturers.AddCustomManufacturer("Merger " + run);
            int mergee = manufacturers.AddCustomManufacturer("Mergee " + run);
            int product = Product("Merged ", mergee);

            manufacturers.AddMergeMap(merger, mergee);
            manufacturers.UpdateManufacturerOfProducts4Mergee(merger, mergee);

            DataRow row = new ProductDAO().GetProduct(product);
            Assert.Equal(merger, Convert.ToInt32(row[ProductTable.Manufacturer_Idn]));
            Assert.Equal(mergee, Convert.ToInt32(row[ProductTable.Orig_Manufacturer_Idn]));
            Assert.Equal(merger, manufacturers.GetMergerByMergeeIdn(mergee));
            Assert.DoesNotContain(manufacturers.GetAllManufacturersExcludeMergees().Rows.Cast<DataRow>(), r => Convert.ToInt32(r[ManufacturerTable.Manufacturer_Idn]) == mergee);
        }
    }
}
