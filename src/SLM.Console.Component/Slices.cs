/*
 * Slices: the light records of the SLM console's lists (a product, licence, manufacturer, file or
 * computer query as a list row shows it), as 031's view reads and fills them.
 */
using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Model;

namespace Slices
{
    public interface IElementSlice
    {
        string Name { get; set; }
        int ID { get; set; }
        ProvenanceEnum Provenance { get; set; }
    }

    public interface IProductSlice : IElementSlice, com.CyviVia.ManagementSuite.SLM.Console.Model.IChevronWidgetSelectable
    {
        string Version { get; set; }
    }

    public enum ProvenanceEnum { PRODUCT_PROVENACE_AUTO, PRODUCT_PROVENACE_CUSTOM, ImportFromCsv, UserDefined, CUSTOM = PRODUCT_PROVENACE_CUSTOM, Custom = PRODUCT_PROVENACE_CUSTOM }
}

namespace com.CyviVia.ManagementSuite.SLM.Console.Slices
{
    using global::Slices;

    public abstract class AElementSlice : IElementSlice, IChevronWidgetSelectable
    {
        protected AElementSlice() { }
        protected AElementSlice(string name, int id) { Name = name; ID = id; }
        public string Name { get; set; }
        public int ID { get; set; }
        public ProvenanceEnum Provenance { get; set; }
        public override string ToString() { return Name; }
    }

    public class ProductSlice : AElementSlice, IProductSlice
    {
        public ProductSlice() { }
        public ProductSlice(string name, int id, ManufacturerSlice manufacturer, ProvenanceEnum provenance, string version, ProductTypeEnum productType)
            : base(name, id)
        {
            Manufacturer = manufacturer; Provenance = provenance; Version = version; ProductType = productType;
        }
        public string Version { get; set; }
        public ManufacturerSlice Manufacturer { get; set; }
        public ProductTypeEnum ProductType { get; set; }
        public ProductStatusEnum Status { get; set; }
    }

    /// <summary>A product that holds others (a suite, or a wildcard product over its versions).</summary>
    public class EncompassingProductSlice : ProductSlice
    {
        public List<IProductSlice> ChildrenProductSliceList { get; set; } = new List<IProductSlice>();
    }

    public class SuiteProductSlice : ProductSlice
    {
        public bool IsSelected { get; set; }
    }

    public class LicenseSlice : AElementSlice
    {
        public string Vendor { get; set; }
        public string ProductAssociationName { get; set; }
        public string SecondaryProductName { get; set; }
        public int ComputerGroupId { get; set; }
        public string ComputerGroupName { get; set; }
        public int NumberDefined { get; set; }
        public int NumberUsed { get; set; }
        public int NumberUnused { get; set; }
        public bool HasNonCompliantProduct { get; set; }
    }

    public class ManufacturerSlice : AElementSlice
    {
        /// <summary>A manufacturer merged into another: it maps to that one and is not offered itself.</summary>
        public bool IsAlias { get; set; }
        public ManufacturerSlice() { }
        public ManufacturerSlice(string name, int id) : base(name, id) { }
    }

    public class FileSlice : AElementSlice
    {
        public string Version { get; set; }
        public int Size { get; set; }

        /// <summary>The same file: its name (in any case), version and size.</summary>
        public bool Equivalent(FileSlice other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && Version == other.Version && Size == other.Size;
        }
    }

    public class ComputerSlice : AElementSlice
    {
        public string PrimaryUser { get; set; }
    }

    public class ComputerQuerySlice : AElementSlice
    {
        public ComputerQuerySlice() { }
        public ComputerQuerySlice(string name, int id) : base(name, id) { }
    }

    public class ComplianceGroupSlice : AElementSlice
    {
        public ComplianceGroupSlice(string name, int id) : base(name, id) { }
    }
}
