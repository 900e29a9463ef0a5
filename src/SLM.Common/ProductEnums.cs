/*
 * Where a product comes from, how its files match, and what is done with it, stored as their numbers
 * in the Product table (DataSourceType, FileMatching, Action).
 */
namespace SLM.Common
{
    public enum ProductSourceType
    {
        CyviVia = 0,
        ESID = 1,
        File = 2
    }

    public enum ProductMatching
    {
        /// <summary>One of the product's files found on a computer is enough.</summary>
        Any = 0,
        /// <summary>Every one of the product's files must be found.</summary>
        All = 1
    }

    public enum ProductAction
    {
        Monitor = 1,
        Discovered = 2,
        Ignore = 3,
        Block = 4
    }
}
