/*
 * Slices: the light records of the SLM console's lists (a product, licence, manufacturer, file or
 * computer query as a list row shows it), as 031's view reads and fills them.
 */
using System;
using com.CyviVia.ManagementSuite.SLM.Console.Model;

namespace Slices
{
    public interface IElementSlice
    {
        string Name { get; set; }
        int ID { get; set; }
    }

    public interface IProductSlice : IElementSlice
    {
    }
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
        public override string ToString() { return Name; }
    }

    public class ProductSlice : AElementSlice, IProductSlice
    {
    }

    public class SuiteProductSlice : ProductSlice
    {
    }

    public class LicenseSlice : AElementSlice
    {
    }

    public class ManufacturerSlice : AElementSlice
    {
        public ManufacturerSlice() { }
        public ManufacturerSlice(string name, int id) : base(name, id) { }
    }

    public class FileSlice : AElementSlice
    {
    }

    public class ComputerSlice : AElementSlice
    {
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
