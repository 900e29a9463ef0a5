/*
 * The SLM console's model: products, groups, licences, computer groups and usage as 031's view
 * shows and edits them; the component (SLMComponent.cs) fills them from 027's DAOs.
 */
using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.Model
{
    /// <summary>An item that a chevron widget (products, licences, computers) can select.</summary>
    public interface IChevronWidgetSelectable
    {
        string Name { get; set; }
    }

    public interface INavigator
    {
        string Name { get; set; }
        int Count { get; set; }
    }

    public interface IRootNavigator : INavigator
    {
    }

    public interface IGroup : IChevronWidgetSelectable
    {
        int ID { get; set; }
        int Count { get; set; }
    }

    public interface ISuperGroup : IGroup
    {
    }

    public class ProductGroup : IGroup
    {
        public ProductGroup() { }
        public ProductGroup(string name, int id, GroupTypeEnum groupType, int count)
        {
            Name = name; ID = id; GroupType = groupType; Count = count;
        }
        public string Name { get; set; }
        public int ID { get; set; }
        public int Count { get; set; }
        public GroupTypeEnum GroupType { get; set; }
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

    public class SuperProductGroup : ISuperGroup
    {
        public SuperProductGroup(string name, int id, SuperProductGroupEnum type)
        {
            Name = name; ID = id; SuperGroupType = type;
        }
        public string Name { get; set; }
        public int ID { get; set; }
        public int Count { get; set; }
        public SuperProductGroupEnum SuperGroupType { get; set; }
        public override string ToString() { return Name; }
    }

    public class ComputerGroup : IGroup
    {
        public ComputerGroup(string name, int id, int count, ComputerGroupTypeEnum type, ComputerQuerySlice querySlice)
        {
            Name = name; ID = id; Count = count; ComputerGroupType = type; QuerySlice = querySlice;
        }
        public string Name { get; set; }
        public int ID { get; set; }
        public int Count { get; set; }
        public ComputerGroupTypeEnum ComputerGroupType { get; set; }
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

    public class LicenseGroup : IGroup
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public int Count { get; set; }
        public override string ToString() { return Name; }
    }

    public class LicenseGroupFull : LicenseGroup
    {
    }

    public interface ILicense
    {
    }

    public class SingleLicense : ILicense
    {
    }

    public class SuiteLicense : ILicense
    {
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
    }

    public class ProductCompliance
    {
    }

    public class ComputerUsage
    {
    }

    public class ComputerProductUsageSnapshot
    {
        public ComputerProductUsageSnapshot() : this(new ComputerUsage[0], 0) { }
        public ComputerProductUsageSnapshot(ComputerUsage[] usages, int totalRecordsAvailable)
        {
            Usages = usages; TotalRecordsAvailable = totalRecordsAvailable;
        }
        public ComputerUsage[] Usages { get; set; }
        public int TotalRecordsAvailable { get; set; }
    }

    public class UsageFilter
    {
    }

    public class VendorLicenseData
    {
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

    /// <summary>The root of a query or device tree; getTree hands its entries to a tree view.</summary>
    public class TreeViewList : listItemObject
    {
        public TreeViewList(string name, int id) : base(name, id.ToString()) { }
        public List<listItemObject> getTree() { return Children; }
    }
}
