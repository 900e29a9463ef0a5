/*
 * The SLM console's model: products, groups, licences, computer groups and usage as 031's view
 * shows and edits them; the component (SLMComponent.cs) fills them from 027's DAOs.
 */
using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using global::Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.Model
{
    /// <summary>An item that a chevron widget (products, licences, computers) can select.</summary>
    public interface IChevronWidgetSelectable
    {
    }

    public interface INavigator : IChevronWidgetSelectable
    {
        string Name { get; set; }
        int Count { get; set; }
    }

    public interface IRootNavigator : INavigator
    {
    }

    public interface IGroup : INavigator
    {
        GroupTypeEnum GroupType { get; set; }
        int ID { get; set; }
    }

    public interface ISuperGroup : IGroup
    {
    }

    public class ProductGroup : AElementSlice, IGroup
    {
        public ProductGroup() { }
        public ProductGroup(string name, int id, GroupTypeEnum groupType, int count) : base(name, id)
        {
            GroupType = groupType; Count = count;
        }
        public int Count { get; set; }
        public GroupTypeEnum GroupType { get; set; }
        /// <summary>A manufacturer's group of a manufacturer merged into another.</summary>
        public bool IsAlias { get; set; }
        public override string ToString() { return Name; }
    }

    public class FullProductGroup : ProductGroup
    {
        public FullProductGroup(string name, int id, GroupTypeEnum groupType, ProductSlice[] products)
            : base(name, id, groupType, products.Length)
        {
            Products = products;
        }
        public ProductSlice[] Products { get; set; }
    }

    public class SuperProductGroup : AElementSlice, ISuperGroup
    {
        public SuperProductGroup(string name, int id, SuperProductGroupEnum type) : base(name, id)
        {
            SuperGroupType = type;
        }
        public int Count { get; set; }
        public SuperProductGroupEnum SuperGroupType { get; set; }
        public GroupTypeEnum GroupType { get; set; } = GroupTypeEnum.AUTOMATIC;
        public override string ToString() { return Name; }
    }

    public class ComputerGroup : AElementSlice, IGroup
    {
        public ComputerGroup(string name, int id, int count, ComputerGroupTypeEnum type, ComputerQuerySlice querySlice) : base(name, id)
        {
            Count = count; ComputerGroupType = type; QuerySlice = querySlice;
        }
        public int Count { get; set; }
        public ComputerGroupTypeEnum ComputerGroupType { get; set; }
        public GroupTypeEnum GroupType
        {
            get { return ComputerGroupType == ComputerGroupTypeEnum.Custom ? GroupTypeEnum.Custom : GroupTypeEnum.AUTOMATIC; }
            set { }
        }
        public ComputerQuerySlice QuerySlice { get; set; }
        public override string ToString() { return Name; }
    }

    public class FullComputerGroup : ComputerGroup
    {
        public FullComputerGroup(string name, int id, ComputerGroupTypeEnum type, ComputerQuerySlice querySlice, ComputerSlice[] computers)
            : base(name, id, computers.Length, type, querySlice)
        {
            Computers = computers;
        }
        public ComputerSlice[] Computers { get; set; }
    }

    public class LicenseGroup : AElementSlice, IGroup
    {
        public int Count { get; set; }
        public GroupTypeEnum GroupType { get; set; } = GroupTypeEnum.LICENSE;
        public LicenseGroupTypeEnum LicenseGroupType { get; set; }
        public override string ToString() { return Name; }
    }

    public class LicenseGroupFull : LicenseGroup
    {
        public LicenseSlice[] LicenseSlices { get; set; } = new LicenseSlice[0];
    }

    public class LicenseLocalizedType
    {
        public LicenseLocalizedType(LicenseType licenseType, string name, bool complianceCalculable)
        {
            LicenseType = licenseType; Name = name; ComplianceCalculable = complianceCalculable;
        }
        public LicenseType LicenseType { get; private set; }
        public string Name { get; private set; }
        public bool ComplianceCalculable { get; private set; }
    }

    public class Product
    {
        public Product() { }
        public Product(int id, string name, ManufacturerSlice manufacturer, SoftwareTypeEnum category, ProductTypeEnum productType, MatchingTypeEnum matchingType,
            string version, ProductStatusEnum status, List<FileSlice> installationFiles, List<FileSlice> usageFiles, List<FileSlice> discoveryFiles,
            string description, ProductProvenanceEnum provenance)
        {
            ID = id; Name = name; Manufacturer = manufacturer; Category = category; ProductType = productType; MatchingType = matchingType;
            Version = version; Status = status; InstallationFiles = installationFiles; UsageFiles = usageFiles; DiscoveryFiles = discoveryFiles;
            Description = description; Provenance = provenance;
        }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public ManufacturerSlice Manufacturer { get; set; }
        public SoftwareTypeEnum Category { get; set; }
        public ProductTypeEnum ProductType { get; set; }
        public MatchingTypeEnum MatchingType { get; set; }
        public ProductStatusEnum Status { get; set; }
        public ProductProvenanceEnum Provenance { get; set; }
        /// <summary>The provenance as the product's list row shows it.</summary>
        public ProvenanceEnum ProductProvenance
        {
            get { return Provenance == ProductProvenanceEnum.Custom || Provenance == ProductProvenanceEnum.UserApplication ? ProvenanceEnum.PRODUCT_PROVENACE_CUSTOM : ProvenanceEnum.PRODUCT_PROVENACE_AUTO; }
        }
        public List<FileSlice> InstallationFiles { get; set; } = new List<FileSlice>();
        public List<FileSlice> UsageFiles { get; set; } = new List<FileSlice>();
        public List<FileSlice> DiscoveryFiles { get; set; } = new List<FileSlice>();
        public List<ProductSlice> SuiteProductList { get; set; } = new List<ProductSlice>();
    }

    /// <summary>A licence's share of a product's compliance: the seats it gives.</summary>
    public class LicenseCompliance
    {
        public LicenseSlice LicenseView { get; set; }
        public int NumSeatsAllocated { get; set; }
    }

    /// <summary>A product's compliance: installations against the seats its licences give.</summary>
    public class ProductCompliance
    {
        public ProductSlice ProductView { get; set; }
        public int NumInstalled { get; set; }
        public int NumAssigned { get; set; }
        /// <summary>Seats left over; below zero, the installations without a seat.</summary>
        public int NumNonCompliant { get; set; }
        public List<LicenseCompliance> Licenses { get; set; } = new List<LicenseCompliance>();
    }

    /// <summary>A usage row: a product on a computer, or a group of rows under a parent in the usage tree.</summary>
    public class ComputerUsage
    {
        public ComputerSlice Computer { get; set; }
        public ProductSlice Product { get; set; }
        public ProductRelationEnum ProductRelationship { get; set; }
        public int Executions { get; set; }
        public int Duration { get; set; }
        public DateTime? LastUsed { get; set; }
        public int Level { get; set; }
        public bool Expanded { get; set; }
        public ComputerUsage Parent { get; set; }
        public List<ComputerUsage> ChildComputerUsageList { get; set; }
        public string SortString { get; set; }
        public string Group0String { get; set; }
        public string Group1String { get; set; }
        public string Group2String { get; set; }
    }

    public class ComputerProductUsageSnapshot
    {
        public ComputerProductUsageSnapshot() : this(new ComputerUsage[0], 0) { }
        public ComputerProductUsageSnapshot(ComputerUsage[] usages, int totalRecordsAvailable)
        {
            ComputerUsageArray = usages; TotalRecordsAvailable = totalRecordsAvailable;
        }
        public ComputerUsage[] ComputerUsageArray { get; set; }
        public int TotalRecordsAvailable { get; set; }
    }

    /// <summary>027's usage filter with what the console adds: the products' provenance, the super group, and the top rows only.</summary>
    public class UsageFilter : global::SLM.Interface.UsageFilter
    {
        public ProductProvenanceEnum? ProductProvenance { get; set; }
        public SuperProductGroupEnum? SuperProductGroupFilter { get; set; }
        public bool ShowAutoData { get; set; }

        public new PagingCriteria PagingCriteria
        {
            get { return base.PagingCriteria as PagingCriteria ?? (PagingCriteria)(base.PagingCriteria = new PagingCriteria()); }
            set { base.PagingCriteria = value; }
        }
    }

    public class PagingCriteria : global::SLM.Interface.PagingCriteria
    {
        public int PageNumber { get; set; } = 1;
    }

    /// <summary>The licences by vendor; the key ALL_VENDORS lists them all.</summary>
    public class VendorLicenseData
    {
        public const string AllVendors = "ALL_VENDORS";
        private readonly LicenseSlice[] _licenses;

        public VendorLicenseData(LicenseSlice[] licenses) { _licenses = licenses; }

        public List<string> GetVendorList()
        {
            List<string> vendors = new List<string>();
            foreach (LicenseSlice license in _licenses)
                if (!string.IsNullOrEmpty(license.Vendor) && !vendors.Contains(license.Vendor))
                    vendors.Add(license.Vendor);
            vendors.Sort();
            return vendors;
        }

        public List<LicenseSlice> GetLicenseSliceListsByVendor(string vendor)
        {
            List<LicenseSlice> list = new List<LicenseSlice>();
            foreach (LicenseSlice license in _licenses)
                if (vendor == AllVendors || license.Vendor == vendor)
                    list.Add(license);
            return list;
        }
    }

    public class LicenseAddRecord
    {
    }

    /// <summary>An entry of a query or device tree: its name, and its id held as text.</summary>
    public class listItemObject
    {
        public listItemObject(string name, string value)
        {
            Name = name; Value = value;
            int id;
            int.TryParse(value, out id);
            ID = id;
        }
        public string Name { get; set; }
        public string Value { get; set; }
        public int ID { get; set; }
        public List<listItemObject> Children { get; } = new List<listItemObject>();
        public override string ToString() { return Name; }
    }

}

namespace com.CyviVia.ManagementSuite.SLM.Console.Model.TreeViewList
{
    /// <summary>A branch of the device tree: a group (or a device) under its parent.</summary>
    public class branchNode
    {
        public branchNode(int id, string name, branchNode parent)
        {
            branchID = id; branchName = name; branchParent = parent;
        }
        public int branchID { get; set; }
        public string branchName { get; set; }
        public branchNode branchParent { get; set; }
        public branchNode[] BranchNodes { get; set; } = new branchNode[0];
    }
}

namespace com.CyviVia.ManagementSuite.SLM.Console.Slices
{
    using com.CyviVia.ManagementSuite.SLM.Console.Model;

    /// <summary>A query or device tree as a tree view binds it: getTree hands over its top entries
    /// (listItemObjects of queries, or tree items whose Tag is the device branch).</summary>
    public class TreeViewList : listItemObject
    {
        public TreeViewList(string name, int id) : base(name, id.ToString()) { }
        public List<object> Items { get; } = new List<object>();
        public List<object> getTree() { return Items; }
    }
}
