/*
 * Kinds of products and computer groups, stored as their numbers in the SLM tables (Product.DALSALORProduct,
 * SLM_ComputerGroup.GroupType).
 */
namespace SLM.Interface.SharedType
{
    public enum ProductType
    {
        NonDALSALOR = 0,
        DALSALOR = 1,
        Suite = 2,
        ESIDApp = 3
    }

    public enum ComputerGroupType
    {
        /// <summary>The members of a custom device group.</summary>
        Static = 0,
        /// <summary>The computers a stored query finds.</summary>
        DataDriven = 1
    }
}
