/*
 * The SLM console's component: what 031's controller asks of the SLM data, answered from 027's DAOs.
 */
using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using System.Data;
using System.Linq;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using global::SLM.Common;
using global::SLM.DAO;
using global::SLM.DAO.Tables;
using IProductSlice = global::Slices.IProductSlice;
using ProvenanceEnum = global::Slices.ProvenanceEnum;

namespace SLM.Console.Component
{
    public interface IProductGroupProvider
    {
        SuperProductGroup[] GetSuperGroups();
        ProductGroup[] GetProductGroups(SuperProductGroup superGroup);
        ProductGroup[] GetAllProductGroups();
        ProductGroup[] GetAllCustomGroups();
        IProductSlice[] GetAllProducts();
        IProductSlice[] GetProductSlices(SuperProductGroup superGroup, ProductGroup group);
    }

    public interface ILicenseGroupProvider
    {
        LicenseGroup[] GetLicenseGroups();
        LicenseSlice[] GetLicenseSlices(LicenseGroup group);
        void SetComplianceData(ProductCompliance[] compliance);
    }

    public interface IComputerGroupProvider
    {
        ComputerGroup[] GetComputerGroups();
    }

    /// <summary>
    /// What the console asks of the SLM data, answered from 027's DAOs and tables. The demo component
    /// is the same one: this build has no canned data set.
    /// </summary>
    public class SLMComponent
    {
        private const int UsageStampType = 1;
        private const int ComplianceStampType = 2;

        public static SLMComponent GetComponent() { return new SLMComponent(); }
        public static SLMComponent GetDemoComponent() { return new SLMComponent(); }

        public bool canEdit() { return AuthenticationComponent.GetAuthenticationComponent().SlmCanEdit(); }

        #region Products
        private static ProductStatusEnum StatusOf(int action)
        {
            switch ((ProductAction)action)
            {
                case ProductAction.Monitor: return ProductStatusEnum.Monitored;
                case ProductAction.Ignore: return ProductStatusEnum.Ignored;
                case ProductAction.Discovered: return ProductStatusEnum.Discovered;
                default: return ProductStatusEnum.Suppressed;
            }
        }

        private static ProductAction ActionOf(ProductStatusEnum status)
        {
            switch (status)
            {
                case ProductStatusEnum.Monitored: return ProductAction.Monitor;
                case ProductStatusEnum.Ignored: return ProductAction.Ignore;
                case ProductStatusEnum.Suppressed: return ProductAction.Block;
                default: return ProductAction.Discovered;
            }
        }

        private ProductSlice ToProductSlice(DataRow row, Dictionary<int, ManufacturerSlice> makers)
        {
            ManufacturerSlice maker;
            makers.TryGetValue(BaseDAO.OptionalInt(row[ProductTable.Manufacturer_Idn]), out maker);
            ProductSlice slice = new ProductSlice(BaseDAO.OptionalString(row[ProductTable.Title]), BaseDAO.OptionalInt(row[ProductTable.Product_Idn]),
                maker ?? new ManufacturerSlice(string.Empty, 0),
                BaseDAO.OptionalInt(row[ProductTable.DataSourceType]) == (int)ProductSourceType.File ? ProvenanceEnum.PRODUCT_PROVENACE_CUSTOM : ProvenanceEnum.PRODUCT_PROVENACE_AUTO,
                BaseDAO.OptionalString(row[ProductTable.Version]),
                BaseDAO.OptionalInt(row[ProductTable.DALSALORProduct]) == (int)global::SLM.Interface.SharedType.ProductType.Suite ? ProductTypeEnum.Suite : ProductTypeEnum.Product);
            slice.Status = StatusOf(BaseDAO.OptionalInt(row[ProductTable.Action]));
            return slice;
        }

        private ProductSlice[] ReadProducts(string where, params object[] parameters)
        {
            Dictionary<int, ManufacturerSlice> makers = GetManufactuerViews().ToDictionary(m => m.ID);
            DataTable rows = BaseDAO.Database.ExecuteDataTable(string.Format("select * from {0} {1} order by {2}, {3}", ProductTable.TableName, where, ProductTable.Title, ProductTable.Version), parameters);
            return rows.Rows.Cast<DataRow>().Select(r => ToProductSlice(r, makers)).ToArray();
        }

        public ProductSlice[] GetProductListViews()
        {
            return ReadProducts(string.Empty);
        }

        public ProductSlice[] GetProductListViews(int manufacturerId)
        {
            return ReadProducts(string.Format("where {0} = ?", ProductTable.Manufacturer_Idn), manufacturerId);
        }

        public ProductSlice[] GetMonitoredProductListViews(int manufacturerId)
        {
            return ReadProducts(string.Format("where {0} = ? and {1} = ?", ProductTable.Manufacturer_Idn, ProductTable.Action), manufacturerId, (int)ProductAction.Monitor);
        }

        private static List<FileSlice> ReadFiles(int productId, bool mainExe)
        {
            DataTable rows = BaseDAO.Database.ExecuteDataTable(string.Format("select f.* from {0} f, {1} pf where pf.{2} = f.{3} and pf.{4} = ? and pf.{5} = ?",
                FileInfoTable.TableName, ProductFileTable.TableName, ProductFileTable.FileInfo_Idn, FileInfoTable.FileInfo_Idn, ProductFileTable.Product_Idn, ProductFileTable.IsMainExe),
                productId, mainExe ? 1 : 0);
            return rows.Rows.Cast<DataRow>().Select(r => new FileSlice { ID = BaseDAO.OptionalInt(r[FileInfoTable.FileInfo_Idn]), Name = BaseDAO.OptionalString(r[FileInfoTable.FileName]),
                Version = BaseDAO.OptionalString(r[FileInfoTable.Version]), Size = BaseDAO.OptionalInt(r[FileInfoTable.FileSize]) }).ToList();
        }

        public Product GetProductDetail(int productId)
        {
            ProductSlice slice = ReadProducts(string.Format("where {0} = ?", ProductTable.Product_Idn), productId).Single();
            DataRow row = new ProductDAO().GetProduct(productId);
            List<FileSlice> usage = ReadFiles(productId, true);
            return new Product(slice.ID, slice.Name, slice.Manufacturer, SoftwareTypeEnum.Unknown, slice.ProductType,
                BaseDAO.OptionalInt(row[ProductTable.FileMatching]) == (int)ProductMatching.All ? MatchingTypeEnum.All : MatchingTypeEnum.Any,
                slice.Version, slice.Status, ReadFiles(productId, false), usage, new List<FileSlice>(usage), string.Empty,
                slice.Provenance == ProvenanceEnum.PRODUCT_PROVENACE_CUSTOM ? ProductProvenanceEnum.Custom : ProductProvenanceEnum.System);
        }

        private static int FileId(FileSlice file)
        {
            if (file.ID > 0) return file.ID;
            int id = new FileDAO().GetFileIdn(file.Name, file.Size);
            return id > 0 ? id : new FileDAO().AddFile(new[] { FileInfoTable.FileName, FileInfoTable.Version, FileInfoTable.FileSize }, new object[] { file.Name, file.Version, file.Size });
        }

        /// <summary>Adds the product (ID 0) or updates it, with its manufacturer and files.</summary>
        public void SaveProduct(Product product)
        {
            ProductDAO products = new ProductDAO();
            int maker = product.Manufacturer == null ? 0 : product.Manufacturer.ID;
            if (maker == 0 && product.Manufacturer != null && !string.IsNullOrEmpty(product.Manufacturer.Name))
            {
                maker = new ManufacturerDAO().GetManufacturerIdnByManufacturerName(product.Manufacturer.Name);
                if (maker <= 0) maker = new ManufacturerDAO().AddCustomManufacturer(product.Manufacturer.Name);
            }
            string[] columns = { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn, ProductTable.Action, ProductTable.FileMatching };
            object[] values = { product.Name, product.Version, maker, (int)ActionOf(product.Status), product.MatchingType == MatchingTypeEnum.All ? (int)ProductMatching.All : (int)ProductMatching.Any };
            if (product.ID > 0)
            {
                products.UpdateProduct(product.ID, columns, values);
                products.DeleteProductFiles(product.ID);
            }
            else
            {
                product.ID = products.AddProduct(columns.Concat(new[] { ProductTable.DataSourceType, ProductTable.DALSALORProduct }).ToArray(),
                    values.Concat(new object[] { (int)ProductSourceType.File, 0 }).ToArray());
            }
            foreach (FileSlice file in product.InstallationFiles)
                BaseDAO.Database.ExecuteInsert(ProductFileTable.TableName, new[] { ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn, ProductFileTable.IsMainExe }, new object[] { product.ID, FileId(file), 0 });
            foreach (FileSlice file in product.UsageFiles)
                BaseDAO.Database.ExecuteInsert(ProductFileTable.TableName, new[] { ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn, ProductFileTable.IsMainExe }, new object[] { product.ID, FileId(file), 1 });
        }

        public void DeleteProduct(int productId)
        {
            ProductDAO products = new ProductDAO();
            products.DeleteProductFiles(productId);
            products.DeleteProductComputerEntries(productId);
            products.RemoveAllProductGroupingRefForProduct(productId);
            products.DeleteProduct(productId);
        }

        public void SetProductState(List<int> ids, ProductStatusEnum status)
        {
            foreach (int id in ids)
                new ProductDAO().UpdateAction(id, (int)ActionOf(status));
        }

        public FileSlice[] SearchFileList(string partialName, int maxRows)
        {
            return new FileDAO().GetFiles(partialName, maxRows).Rows.Cast<DataRow>().Select(r => new FileSlice { ID = BaseDAO.OptionalInt(r[FileInfoTable.FileInfo_Idn]),
                Name = BaseDAO.OptionalString(r[FileInfoTable.FileName]), Version = BaseDAO.OptionalString(r[FileInfoTable.Version]), Size = BaseDAO.OptionalInt(r[FileInfoTable.FileSize]) }).ToArray();
        }
        #endregion

        #region Manufacturers
        private static ManufacturerSlice ToManufacturer(DataRow row)
        {
            return new ManufacturerSlice(BaseDAO.OptionalString(row[ManufacturerTable.Name]), BaseDAO.OptionalInt(row[ManufacturerTable.Manufacturer_Idn]));
        }

        public ManufacturerSlice[] GetManufactuerViews()
        {
            HashSet<int> mergees = new HashSet<int>(BaseDAO.Database.ExecuteDataTable(string.Format("select {0} from {1} where {0} != {2}",
                ManufacturerMapTable.OriginalManufacturerID, ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn)).Rows.Cast<DataRow>()
                .Select(r => BaseDAO.OptionalInt(r[0])));
            return new ManufacturerDAO().GetAllManufacturers().Rows.Cast<DataRow>().Select(r =>
            {
                ManufacturerSlice m = ToManufacturer(r);
                m.IsAlias = mergees.Contains(m.ID);
                return m;
            }).OrderBy(m => m.Name).ToArray();
        }

        public ManufacturerSlice[] GetMonitoredManufactuerViews()
        {
            return new ManufacturerDAO().GetAllMonitoredManufacturers((int)ProductAction.Monitor).Rows.Cast<DataRow>().Select(ToManufacturer).ToArray();
        }

        public List<ManufacturerSlice> GetAliasedManufacturer(int manufacturerId)
        {
            return new ManufacturerDAO().GetAllMergeesByMergerIdn(manufacturerId).Rows.Cast<DataRow>()
                .Select(r => new ManufacturerDAO().GetManufacturerById(BaseDAO.OptionalInt(r[ManufacturerMapTable.OriginalManufacturerID])))
                .Where(r => r != null).Select(ToManufacturer).ToList();
        }

        /// <summary>Merges the manufacturers into a new one of that name: their products move to it.</summary>
        public void CreateAliasedManufacturer(string name, ManufacturerSlice[] manufacturers)
        {
            SaveAliasedManufacturer(new ManufacturerDAO().AddCustomManufacturer(name), name, manufacturers);
        }

        public void SaveAliasedManufacturer(int manufacturerId, string name, ManufacturerSlice[] manufacturers)
        {
            ManufacturerDAO dao = new ManufacturerDAO();
            dao.RenameCustomManufacturer(manufacturerId, name);
            foreach (ManufacturerSlice mergee in manufacturers)
            {
                if (mergee.ID == manufacturerId) continue;
                dao.AddMergeMap(manufacturerId, mergee.ID);
                dao.UpdateManufacturerOfProducts4Mergee(manufacturerId, mergee.ID);
            }
        }

        public void UnAliaseManufacturer(int manufacturerId)
        {
            ManufacturerDAO dao = new ManufacturerDAO();
            dao.RestoreOriginalManufacturerIdnForProducts(manufacturerId);
            dao.DeleteMergingMap(manufacturerId);
        }
        #endregion

        #region Usage
        public ComputerProductUsageSnapshot GetUsage(UsageFilter filter)
        {
            ProductUsageDAO dao = new ProductUsageDAO();
            int total = dao.GetUsageCount(filter, 1, null, null);
            Dictionary<int, ProductSlice> products = GetProductListViews().ToDictionary(p => p.ID);
            List<ComputerUsage> usages = new List<ComputerUsage>();
            foreach (DataRow row in dao.GetUsageResult(filter, 1, null, null).Rows)
            {
                ProductSlice product;
                products.TryGetValue(BaseDAO.OptionalInt(row[ProductUsageResultTable.Product_Idn]), out product);
                usages.Add(new ComputerUsage
                {
                    Product = product,
                    Computer = new ComputerSlice { ID = BaseDAO.OptionalInt(row[ProductUsageResultTable.Computer_Idn]), Name = BaseDAO.OptionalString(row[ComputerTable.DisplayName]) },
                    Executions = BaseDAO.OptionalInt(row[ProductUsageResultTable.LaunchCount]),
                    Duration = BaseDAO.OptionalInt(row[ProductUsageResultTable.MinutesUsed]),
                    LastUsed = BaseDAO.OptionalDateTime(row[ProductUsageResultTable.LastUsed]),
                    ProductRelationship = ProductRelationEnum.Standalone
                });
            }
            return new ComputerProductUsageSnapshot(usages.ToArray(), total);
        }

        /// <summary>Works the usage results out again from the files' usage counters, and stamps the time.</summary>
        public void CalculateUsage()
        {
            ProductUsageDAO dao = new ProductUsageDAO();
            foreach (ProductSlice product in GetProductListViews())
            {
                BaseDAO.Database.ExecuteNonQuery(string.Format("delete from {0} where {1} = ?", ProductUsageResultTable.TableName, ProductUsageResultTable.Product_Idn), product.ID);
                foreach (DataRow row in dao.GetComputersByMainExeUsageFile4SingleProduct(product.ID).Rows)
                    dao.InsertProductUsage(
                        new[] { ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn, ProductUsageResultTable.LaunchCount, ProductUsageResultTable.MinutesUsed, ProductUsageResultTable.LastUsed },
                        new object[] { product.ID, row[ComputerTable.Computer_Idn], BaseDAO.OptionalInt(row["NumExecutions"]), BaseDAO.OptionalInt(row["Duration"]), row["LastUsed"] });
            }
            Stamp(UsageStampType);
        }

        private static void Stamp(int type)
        {
            TimeStampsDAO stamps = new TimeStampsDAO();
            if (stamps.GetTimeStamp(type) == null) stamps.InsertTimeStamp(type, DateTime.Now);
            else stamps.SetTimeStamp(type, DateTime.Now);
        }

        private static DateTime? StampOf(int type)
        {
            DataRow row = new TimeStampsDAO().GetTimeStamp(type);
            return row == null ? (DateTime?)null : BaseDAO.OptionalDateTime(row[row.Table.Columns.Count - 1]);
        }

        public DateTime? GetUsageLastUpdateDateTime() { return StampOf(UsageStampType); }
        public DateTime? GetComplianceLastUpdateDateTime() { return StampOf(ComplianceStampType); }

        private static List<int> UsageFilesOf(int productId)
        {
            return ReadFiles(productId, true).Select(f => f.ID).ToList();
        }

        public void ResetProductUsageByProductAndComputer(int productId, int computerId)
        {
            foreach (int file in UsageFilesOf(productId))
                new ProductUsageResetDAO().ResetUsageCore(computerId, file);
            BaseDAO.Database.ExecuteNonQuery(string.Format("delete from {0} where {1} = ? and {2} = ?", ProductUsageResultTable.TableName, ProductUsageResultTable.Product_Idn, ProductUsageResultTable.Computer_Idn), productId, computerId);
        }

        public void ResetProductUsageByComputers(List<int> computerIds)
        {
            foreach (int computer in computerIds)
            {
                new ProductUsageResetDAO().ResetUsageCore(computer);
                BaseDAO.Database.ExecuteNonQuery(string.Format("delete from {0} where {1} = ?", ProductUsageResultTable.TableName, ProductUsageResultTable.Computer_Idn), computer);
            }
        }

        public void ResetProductUsageByProducts(List<int> productIds)
        {
            foreach (int product in productIds)
                foreach (DataRow row in BaseDAO.Database.ExecuteDataTable(string.Format("select {0} from {1}", ComputerTable.Computer_Idn, ComputerTable.TableName)).Rows)
                    ResetProductUsageByProductAndComputer(product, BaseDAO.OptionalInt(row[0]));
        }
        #endregion

        #region Product and licence groups
        private const int ProductGroupType = 16;
        private const int LicenseGroupType = 1200;

        private static DataTable GroupsOfType(int type)
        {
            return BaseDAO.Database.ExecuteDataTable(string.Format("select * from {0} where {1} = ? order by {2}", CustomGroupTable.TableName, CustomGroupTable.Type, CustomGroupTable.Name), type);
        }

        private static int SaveGroup(int type, int id, string name, IEnumerable<int> elements, string elementColumn)
        {
            CustomGroupingDAO dao = new CustomGroupingDAO(type);
            if (id > 0)
            {
                dao.Rename(id, name);
                dao.DeleteAllElements(id);
            }
            else
            {
                id = dao.AddCustomGroup(new[] { CustomGroupTable.Name, CustomGroupTable.Type }, new object[] { name, type });
            }
            foreach (int element in elements)
                dao.AddElement(new[] { CustomGroupTable.CustomGroup_Idn, elementColumn }, new object[] { id, element });
            return id;
        }

        public FullProductGroup GetProductGroup(int groupId)
        {
            DataRow row = new CustomGroupingDAO(ProductGroupType).GetCustomGroupById(groupId);
            Dictionary<int, ManufacturerSlice> makers = GetManufactuerViews().ToDictionary(m => m.ID);
            ProductSlice[] products = new CustomGroupingDAO(ProductGroupType).GetElementList(groupId).Rows.Cast<DataRow>().Select(r => ToProductSlice(r, makers)).ToArray();
            return new FullProductGroup(BaseDAO.OptionalString(row[CustomGroupTable.Name]), groupId, GroupTypeEnum.CUSTOM, products);
        }

        public void SaveProductGroup(FullProductGroup group)
        {
            group.ID = SaveGroup(ProductGroupType, group.ID, group.Name, group.Products.Select(p => p.ID), ProdGroupingRefTable.Element_Idn);
        }

        public void DeleteProductGroup(int groupId)
        {
            CustomGroupingDAO dao = new CustomGroupingDAO(ProductGroupType);
            dao.DeleteAllElements(groupId);
            dao.Delete(groupId);
        }

        public IProductGroupProvider GetAllProductGroups()
        {
            return new ProductGroupProvider(this);
        }

        private static LicenseSlice ToLicenseSlice(DataRow row)
        {
            return new LicenseSlice
            {
                ID = BaseDAO.OptionalInt(row[SoftwareLicenseTable.SoftwareLicense_Idn]),
                Name = BaseDAO.OptionalString(row[SoftwareLicenseTable.Name]),
                Vendor = BaseDAO.OptionalString(row[SoftwareLicenseTable.Reseller]),
                NumberDefined = BaseDAO.OptionalInt(row[SoftwareLicenseTable.Quantity]),
                ComputerGroupId = BaseDAO.OptionalInt(row[SoftwareLicenseTable.ComputerGroup_Idn]),
            };
        }

        public LicenseSlice[] GetLicenseListViews()
        {
            return new SoftwareLicenseDAO().GetAllSoftwareLicense().Rows.Cast<DataRow>().Select(ToLicenseSlice).ToArray();
        }

        public string[] GetVendorViews()
        {
            return GetLicenseListViews().Select(l => l.Vendor).Where(v => !string.IsNullOrEmpty(v)).Distinct().OrderBy(v => v).ToArray();
        }

        public LicenseGroupFull GetLicenseGroup(int groupId)
        {
            DataRow row = new CustomGroupingDAO(LicenseGroupType).GetCustomGroupById(groupId);
            return new LicenseGroupFull
            {
                ID = groupId, Name = BaseDAO.OptionalString(row[CustomGroupTable.Name]), LicenseGroupType = LicenseGroupTypeEnum.MANUAL,
                LicenseSlices = new CustomGroupingDAO(LicenseGroupType).GetElementList(groupId).Rows.Cast<DataRow>().Select(ToLicenseSlice).ToArray()
            };
        }

        public void SaveLicenseGroup(LicenseGroupFull group)
        {
            group.ID = SaveGroup(LicenseGroupType, group.ID, group.Name, group.LicenseSlices.Select(l => l.ID), LicenseGroupingRefTable.SoftwareLicense_Idn);
        }

        public void DeleteLicenseGroup(int groupId)
        {
            CustomGroupingDAO dao = new CustomGroupingDAO(LicenseGroupType);
            dao.DeleteAllElements(groupId);
            dao.Delete(groupId);
        }

        public ILicenseGroupProvider GetAllLicenseGroups()
        {
            return new LicenseGroupProvider(this);
        }
        #endregion

        #region Licences and compliance
        private static readonly string[] LicenseColumns =
        {
            SoftwareLicenseTable.Name, SoftwareLicenseTable.LicenseNumber, SoftwareLicenseTable.SoftwareLicenseType, SoftwareLicenseTable.Quantity,
            SoftwareLicenseTable.SerialNumber, SoftwareLicenseTable.PurchaseDate, SoftwareLicenseTable.ExpirationDate, SoftwareLicenseTable.UnitPrice,
            SoftwareLicenseTable.OrderNumber, SoftwareLicenseTable.Reseller, SoftwareLicenseTable.Location, SoftwareLicenseTable.Note,
            SoftwareLicenseTable.LicenseConsumptionMode, SoftwareLicenseTable.SupportingDocumentLocation, SoftwareLicenseTable.ManufacturerInvoiceNumber,
            SoftwareLicenseTable.PrimaryProductAssociation, SoftwareLicenseTable.SecondaryProductAssociation, SoftwareLicenseTable.ComputerGroup_Idn
        };

        public void SaveLicense(ILicense license)
        {
            ALicense l = (ALicense)license;
            int mode = l is SingleLicense ? (int)((SingleLicense)l).SingleConsumptionMode : (int)((SuiteLicense)l).SuiteConsumptionMode;
            object[] values =
            {
                l.Name, l.LicenseKey, (int)l.LicenseType, (int)l.TotalQuantityPurchased, l.SerialNumber, (object)l.PurchaseDate ?? DBNull.Value,
                (object)l.ExpirationDate ?? DBNull.Value, l.Price, l.PurchaseOrderNumber, l.Vendor, l.Location, l.Note, mode, l.SupportingDocsLocation,
                l.VendorInvoiceNumber, l.PrimaryProductAssociationSlice == null ? 0 : l.PrimaryProductAssociationSlice.ID,
                l.SecondaryProductAssociationSlice == null ? 0 : l.SecondaryProductAssociationSlice.ID, l.OwnerID < 0 ? 0 : l.OwnerID
            };
            SoftwareLicenseDAO dao = new SoftwareLicenseDAO();
            if (l.ID > 0) dao.UpdateSoftwareLicense(l.ID, LicenseColumns, values);
            else l.ID = dao.AddProductLicense(LicenseColumns, values);
        }

        public ILicense GetLicenseDetail(int licenseId)
        {
            DataRow r = new SoftwareLicenseDAO().GetSoftwareLicenseByIdn(licenseId);
            Dictionary<int, ProductSlice> products = GetProductListViews().ToDictionary(p => p.ID);
            ProductSlice primary, secondary;
            products.TryGetValue(BaseDAO.OptionalInt(r[SoftwareLicenseTable.PrimaryProductAssociation]), out primary);
            products.TryGetValue(BaseDAO.OptionalInt(r[SoftwareLicenseTable.SecondaryProductAssociation]), out secondary);
            int owner = BaseDAO.OptionalInt(r[SoftwareLicenseTable.ComputerGroup_Idn]);
            ComputerGroup group = GetAllComputerGroups().GetComputerGroups().FirstOrDefault(g => g.ID == owner);
            return new SingleLicense(BaseDAO.OptionalString(r[SoftwareLicenseTable.Name]), BaseDAO.OptionalDateTime(r[SoftwareLicenseTable.ExpirationDate]), licenseId,
                BaseDAO.OptionalString(r[SoftwareLicenseTable.LicenseNumber]), BaseDAO.OptionalString(r[SoftwareLicenseTable.Note]), owner, group == null ? string.Empty : group.Name,
                BaseDAO.OptionalString(r[SoftwareLicenseTable.Location]), BaseDAO.OptionalDateTime(r[SoftwareLicenseTable.PurchaseDate]),
                BaseDAO.OptionalString(r[SoftwareLicenseTable.OrderNumber]), BaseDAO.OptionalInt(r[SoftwareLicenseTable.UnitPrice]), null,
                (uint)Math.Max(0, BaseDAO.OptionalInt(r[SoftwareLicenseTable.Quantity])), (LicenseType)BaseDAO.OptionalInt(r[SoftwareLicenseTable.SoftwareLicenseType]),
                (SingleLicenseConsumptionMode)BaseDAO.OptionalInt(r[SoftwareLicenseTable.LicenseConsumptionMode]), primary ?? new ProductSlice(), secondary ?? new ProductSlice(), null,
                BaseDAO.OptionalString(r[SoftwareLicenseTable.SerialNumber]), BaseDAO.OptionalString(r[SoftwareLicenseTable.SupportingDocumentLocation]),
                BaseDAO.OptionalString(r[SoftwareLicenseTable.ManufacturerInvoiceNumber]), BaseDAO.OptionalString(r[SoftwareLicenseTable.Reseller]));
        }

        public void DeleteLicense(int licenseId)
        {
            SoftwareLicenseDAO dao = new SoftwareLicenseDAO();
            dao.RemoveAllLicenseGroupingRefForLicense(licenseId);
            dao.RemoveAllComplianceAssignmentRefForLicense(licenseId);
            dao.RemoveAllUnusedLicenseRefForLicense(licenseId);
            dao.RemoveAllUnlicensedProduct(licenseId);
            dao.RemoveAllLicenseUnitRefForLicense(licenseId);
            dao.DeleteSoftwareLicense(licenseId);
        }

        /// <summary>Reads licences from a CSV file (a header row naming the licence table's columns, then one licence a row)
        /// and saves them all or none (027's SaveLicenses).</summary>
        public void ImportLicense(string fileName)
        {
            string[] lines = System.IO.File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0).ToArray();
            DataTable licenses = new DataTable();
            foreach (string column in lines[0].Split(','))
                licenses.Columns.Add(column.Trim());
            foreach (string line in lines.Skip(1))
                licenses.Rows.Add(line.Split(',').Select(v => (object)v.Trim()).ToArray());
            if (!new SoftwareLicenseDAO().SaveLicenses(licenses))
                throw new InvalidOperationException("The licences of " + fileName + " were not saved");
        }

        /// <summary>069's compliance engine over the SLM tables.</summary>
        public void CalculateCompliance()
        {
            CyviVia.DataServices.DBProvider.GetSLMInstance().CalculateCompliance(true);
        }

        private ProductCompliance[] ReadCompliance(DataTable rows, LicenseSlice license)
        {
            Dictionary<int, ManufacturerSlice> makers = GetManufactuerViews().ToDictionary(m => m.ID);
            return rows.Rows.Cast<DataRow>().Select(r =>
            {
                int assigned = BaseDAO.OptionalInt(r["assignments"]);
                int unlicensed = BaseDAO.OptionalInt(r["unlicensedinstallations"]);
                ProductCompliance c = new ProductCompliance { ProductView = ToProductSlice(r, makers), NumAssigned = assigned, NumInstalled = assigned + unlicensed, NumNonCompliant = -unlicensed };
                if (license != null) c.Licenses.Add(new LicenseCompliance { LicenseView = license, NumSeatsAllocated = assigned });
                return c;
            }).ToArray();
        }

        public ProductCompliance[] GetProductComplianceByLicense(int computerGroupId, int licenseId)
        {
            LicenseSlice license = GetLicenseListViews().FirstOrDefault(l => l.ID == licenseId);
            return ReadCompliance(new SoftwareLicenseDAO().GetComplianceForLicense(computerGroupId, licenseId), license);
        }

        /// <summary>The compliance of the group's licences (all licences for group -1).</summary>
        public ProductCompliance[] GetProductComplianceByLicenseGroup(int computerGroupId, int licenseGroupId, string licenseGroupName)
        {
            IEnumerable<LicenseSlice> licenses = licenseGroupId == -1 ? GetLicenseListViews() : GetLicenseGroup(licenseGroupId).LicenseSlices;
            return licenses.SelectMany(l => GetProductComplianceByLicense(computerGroupId, l.ID)).ToArray();
        }
        #endregion

        #region Computer groups
        public IComputerGroupProvider GetAllComputerGroups()
        {
            return new ComputerGroupProvider(new ComputerGroupDAO().GetComputerGroups().Rows.Cast<DataRow>().Select(r => new ComputerGroup(
                BaseDAO.OptionalString(r[ComputerGroupTable.GroupName]), BaseDAO.OptionalInt(r[ComputerGroupTable.SLM_ComputerGroup_Idn]), 0,
                BaseDAO.OptionalInt(r[ComputerGroupTable.GroupType]) == 0 ? ComputerGroupTypeEnum.Queries : ComputerGroupTypeEnum.Custom, new ComputerQuerySlice())).ToArray());
        }

        public FullComputerGroup GetComputerGroup(int groupId)
        {
            DataRow r = new ComputerGroupDAO().GetComputerGroupByID(groupId);
            int type = BaseDAO.OptionalInt(r[ComputerGroupTable.GroupType]);
            int member = BaseDAO.OptionalInt(r[type == 0 ? ComputerGroupTable.QueryId : ComputerGroupTable.DeviceGroupId]);
            return new FullComputerGroup(BaseDAO.OptionalString(r[ComputerGroupTable.GroupName]), groupId, type == 0 ? ComputerGroupTypeEnum.Queries : ComputerGroupTypeEnum.Custom,
                new ComputerQuerySlice(string.Empty, member), new ComputerSlice[0]);
        }

        public void SaveComputerGroup(FullComputerGroup group)
        {
            int type = group.ComputerGroupType == ComputerGroupTypeEnum.Queries ? 0 : 2;
            int member = group.QuerySlice == null ? 0 : group.QuerySlice.ID;
            ComputerGroupDAO dao = new ComputerGroupDAO();
            if (group.ID > 0)
                dao.Update(new[] { ComputerGroupTable.GroupName, ComputerGroupTable.GroupType, type == 0 ? ComputerGroupTable.QueryId : ComputerGroupTable.DeviceGroupId }, new object[] { group.Name, type, member }, group.ID);
            else
                group.ID = dao.AddComputerGroup4Query(group.Name, type, member);
        }

        public void DeleteComputerGroup(int groupId)
        {
            new ComputerGroupDAO().Delete(groupId);
        }

        /// <summary>A device list: a custom device group holding the devices.</summary>
        public void CreateDeviceList(string listName, List<int> deviceIds)
        {
            if (Convert.ToInt32(BaseDAO.Database.ExecuteScalar(string.Format("select count(*) from {0} where {1} = ?", CustomGroupTable.TableName, CustomGroupTable.Name), listName)) > 0)
                throw new DuplicateNameException(listName);
            int group = BaseDAO.Database.ExecuteInsert(CustomGroupTable.TableName, new[] { CustomGroupTable.Name, CustomGroupTable.Type }, new object[] { listName, 0 });
            foreach (int device in deviceIds)
                BaseDAO.Database.ExecuteInsert(CustomGroupComputerTable.TableName, new[] { CustomGroupComputerTable.CustomGroup_Idn, CustomGroupComputerTable.Member_Idn }, new object[] { group, device });
        }

        private static TreeViewList QueryTree(string name, DataTable queries)
        {
            TreeViewList tree = new TreeViewList(name, 0);
            foreach (DataRow row in queries.Rows)
                tree.Items.Add(new listItemObject(BaseDAO.OptionalString(row[1]), BaseDAO.OptionalInt(row[0]).ToString()));
            return tree;
        }

        public TreeViewList getLDAPQueryList()
        {
            return QueryTree("LDAP", new DataTable());
        }

        public TreeViewList getDALSALORQueryList()
        {
            return QueryTree("Queries", new ComputerGroupDAO().GetAllQuery());
        }

        /// <summary>The custom device groups as tree items whose Tag is the group's branch.</summary>
        public TreeViewList getDeviceList()
        {
            TreeViewList tree = new TreeViewList("Devices", 0);
            com.CyviVia.ManagementSuite.SLM.Console.Model.TreeViewList.branchNode root =
                new com.CyviVia.ManagementSuite.SLM.Console.Model.TreeViewList.branchNode(-1, "Devices", null);
            foreach (DataRow row in BaseDAO.Database.ExecuteDataTable(string.Format("select {0}, {1} from {2} where {3} = 0", CustomGroupTable.CustomGroup_Idn, CustomGroupTable.Name, CustomGroupTable.TableName, CustomGroupTable.Type)).Rows)
            {
                var node = new com.CyviVia.ManagementSuite.SLM.Console.Model.TreeViewList.branchNode(BaseDAO.OptionalInt(row[0]), BaseDAO.OptionalString(row[1]), root);
                tree.Items.Add(new System.Windows.Controls.TreeViewItem { Header = node.branchName, Tag = node });
            }
            return tree;
        }
        #endregion

        #region Providers
        private class ProductGroupProvider : IProductGroupProvider
        {
            private readonly SLMComponent _component;
            private readonly ProductSlice[] _products;
            public ProductGroupProvider(SLMComponent component) { _component = component; _products = component.GetProductListViews(); }

            public SuperProductGroup[] GetSuperGroups()
            {
                return new[] { SuperProductGroupEnum.Monitored, SuperProductGroupEnum.Unmonitored, SuperProductGroupEnum.NewDiscovery, SuperProductGroupEnum.Ignored }
                    .Select(e => new SuperProductGroup(e.ToString(), (int)e, e) { Count = _products.Count(p => InSuper(p, e)) }).ToArray();
            }

            private static bool InSuper(ProductSlice p, SuperProductGroupEnum e)
            {
                switch (e)
                {
                    case SuperProductGroupEnum.Monitored: return p.Status == ProductStatusEnum.Monitored;
                    case SuperProductGroupEnum.Ignored: return p.Status == ProductStatusEnum.Ignored;
                    case SuperProductGroupEnum.NewDiscovery: return p.Status == ProductStatusEnum.Discovered;
                    case SuperProductGroupEnum.Unmonitored: return p.Status != ProductStatusEnum.Monitored;
                    default: return true;
                }
            }

            /// <summary>The manufacturers of the super group's products, as its groups.</summary>
            public ProductGroup[] GetProductGroups(SuperProductGroup superGroup)
            {
                return _products.Where(p => superGroup == null || InSuper(p, superGroup.SuperGroupType)).Where(p => p.Manufacturer != null)
                    .GroupBy(p => p.Manufacturer.ID).Select(g => new ProductGroup(g.First().Manufacturer.Name, g.Key, GroupTypeEnum.Manufacturer, g.Count())).ToArray();
            }

            public ProductGroup[] GetAllProductGroups() { return GetProductGroups(null).Concat(GetAllCustomGroups()).ToArray(); }

            public ProductGroup[] GetAllCustomGroups()
            {
                return GroupsOfType(ProductGroupType).Rows.Cast<DataRow>().Select(r => new ProductGroup(BaseDAO.OptionalString(r[CustomGroupTable.Name]),
                    BaseDAO.OptionalInt(r[CustomGroupTable.CustomGroup_Idn]), GroupTypeEnum.CUSTOM, 0)).ToArray();
            }

            public IProductSlice[] GetAllProducts() { return _products; }

            public IProductSlice[] GetProductSlices(SuperProductGroup superGroup, ProductGroup group)
            {
                if (group != null && group.GroupType == GroupTypeEnum.CUSTOM)
                    return _component.GetProductGroup(group.ID).Products;
                return _products.Where(p => superGroup == null || InSuper(p, superGroup.SuperGroupType))
                    .Where(p => group == null || (p.Manufacturer != null && p.Manufacturer.ID == group.ID)).ToArray();
            }
        }

        private class LicenseGroupProvider : ILicenseGroupProvider
        {
            private readonly SLMComponent _component;
            private ProductCompliance[] _compliance = new ProductCompliance[0];
            public LicenseGroupProvider(SLMComponent component) { _component = component; }

            public LicenseGroup[] GetLicenseGroups()
            {
                return GroupsOfType(LicenseGroupType).Rows.Cast<DataRow>().Select(r => (LicenseGroup)new LicenseGroupFull { ID = BaseDAO.OptionalInt(r[CustomGroupTable.CustomGroup_Idn]),
                    Name = BaseDAO.OptionalString(r[CustomGroupTable.Name]), LicenseGroupType = LicenseGroupTypeEnum.MANUAL }).ToArray();
            }

            /// <summary>The group's licences (all for no group), with their seats used from the compliance data set last.</summary>
            public LicenseSlice[] GetLicenseSlices(LicenseGroup group)
            {
                LicenseSlice[] slices = group == null || group.ID <= 0 ? _component.GetLicenseListViews() : _component.GetLicenseGroup(group.ID).LicenseSlices;
                foreach (LicenseSlice slice in slices)
                {
                    slice.NumberUsed = _compliance.SelectMany(c => c.Licenses).Where(l => l.LicenseView != null && l.LicenseView.ID == slice.ID).Sum(l => l.NumSeatsAllocated);
                    slice.NumberUnused = slice.NumberDefined - slice.NumberUsed;
                    slice.HasNonCompliantProduct = _compliance.Any(c => c.NumNonCompliant < 0 && c.Licenses.Any(l => l.LicenseView != null && l.LicenseView.ID == slice.ID));
                }
                return slices;
            }

            public void SetComplianceData(ProductCompliance[] compliance) { _compliance = compliance ?? new ProductCompliance[0]; }
        }

        private class ComputerGroupProvider : IComputerGroupProvider
        {
            private readonly ComputerGroup[] _groups;
            public ComputerGroupProvider(ComputerGroup[] groups) { _groups = groups; }
            public ComputerGroup[] GetComputerGroups() { return _groups; }
        }
        #endregion
    }
}
