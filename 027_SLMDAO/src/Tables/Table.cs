/*
 * Holds the table and column names used to build SQL text, one class per table, each name a static
 * readonly string so queries can be put together with string.Format instead of repeating literals.
 * No class here holds instance state; each public constructor is empty, and a name can be read
 * without creating anything. Several tables share identical column strings such as
 * ComputerGroup_Idn, License_Idn and SLM_LicenseUnit_Idn, so SQL that joins them must qualify each
 * column with its table or alias. Where a field name and its string differ, only the string
 * reaches the database.
 */
using System;

using CyviVia.DataServices;
using CyviVia.ManagementSuite.Diagnostics;

namespace SLM.DAO.Tables
{
    /// <summary>
    /// SoftwareLicense table.
    /// </summary>
    public class SoftwareLicenseTable
    {
        /// <summary>
        /// Empty constructor; every member is static, so an instance carries nothing.
        /// </summary>
        public SoftwareLicenseTable()
        { }

        /// <summary>
        /// Because these are static readonly fields and not const, their values are read at run
        /// time instead of being copied into calling code when it is compiled.
        /// </summary>
        public static readonly string TableName = "SLM_SoftwareLicense";
        public static readonly string SoftwareLicense_Idn = "SLM_SoftwareLicense_Idn";
        public static readonly string Name = "Name";
        public static readonly string LicenseNumber = "LicenseNumber";
        public static readonly string SoftwareLicenseType = "SoftwareLicenseType";
        public static readonly string Quantity = "Quantity";
        public static readonly string SerialNumber = "SerialNumber";
        public static readonly string PurchaseDate = "PurchaseDate";
        public static readonly string ExpirationDate = "ExpirationDate";
        public static readonly string UnitPrice = "UnitPrice";
        public static readonly string Unit = "Unit";
        public static readonly string OrderNumber = "OrderNumber";
        public static readonly string Reseller = "Reseller";
        public static readonly string Owner = "Owner";
        public static readonly string Location = "Location";
        public static readonly string Note = "Note";
        /// <summary>
        /// The stored column names from here on are shortened forms, for example
        /// LicenseConsumptionMode maps to LiceConsumpMode, so SQL must use the field's value and
        /// never the field's name.
        /// </summary>
        public static readonly string LicenseConsumptionMode = "LiceConsumpMode";
        public static readonly string SupportingDocumentLocation = "SuppDocuLocation";
        public static readonly string ManufacturerInvoiceNumber = "ManuInvoiceNumber";
        /// <summary>
        /// The association columns come in pairs: PriProdAssociation with PriProdAssoName, and
        /// SecProdAssociation with SecProdAssoName.
        /// </summary>
        public static readonly string PrimaryProductAssociation = "PriProdAssociation";
        public static readonly string PrimaryProductAssociationName = "PriProdAssoName";
        public static readonly string SecondaryProductAssociation = "SecProdAssociation";
        public static readonly string SecondaryProductAssociationName = "SecProdAssoName";
        public static readonly string QuantityDistributed = "QuanDistributed";
        public static readonly string OwnerId = "OwnerId";
        public static readonly string SuiteAttributeMode = "SuiteAttributeMode";
        /// <summary>
        /// These two strings also appear as column names in other tables here, so a join including
        /// this table has to qualify them.
        /// </summary>
        public static readonly string ComputerGroup_Idn = "ComputerGroup_Idn";
        public static readonly string ProductGroup_Idn = "ProductGroup_Idn";
    }

    /// <summary>
    /// Keyed by the same three columns as SLM_LicenseUnit (SLM_LicenseUnit_Idn, ComputerGroup_Idn,
    /// License_Idn), with an UnusedLicenses column added.
    /// </summary>
    public class SLM_UnusedLicenseTable
    {
        public SLM_UnusedLicenseTable()
        { }

        public static readonly string TableName = "SLM_UnusedLicense";
        public static readonly string SLM_LicenseUnit_Idn = "SLM_LicenseUnit_Idn";
        public static readonly string ComputerGroup_Idn = "ComputerGroup_Idn";
        public static readonly string License_Idn = "License_Idn";
        public static readonly string UnusedLicenses = "UnusedLicenses";
    }

    /// <summary>
    /// The three column strings here are repeated unchanged in SLM_UnusedLicense and
    /// SLM_ComplianceAssignment.
    /// </summary>
    public class SLM_LicenseUnitTable
    {
        public SLM_LicenseUnitTable()
        { }

        public static readonly string TableName = "SLM_LicenseUnit";
        public static readonly string SLM_LicenseUnit_Idn = "SLM_LicenseUnit_Idn";
        public static readonly string ComputerGroup_Idn = "ComputerGroup_Idn";
        public static readonly string License_Idn = "License_Idn";
    }

    /// <summary>
    /// Uses Product_Idn where the neighbouring license-unit tables use License_Idn, alongside an
    /// UnlicensedInstallations column.
    /// </summary>
    public class SLM_UnlicensedProductTable
    {
        public SLM_UnlicensedProductTable()
        { }

        public static readonly string TableName = "SLM_UnlicensedProduct";
        public static readonly string SLM_LicenseUnit_Idn = "SLM_LicenseUnit_Idn";
        public static readonly string ComputerGroup_Idn = "ComputerGroup_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string UnlicensedInstallations = "UnlicensedInstallations";
    }

    /// <summary>
    /// Carries both License_Idn and Product_Idn next to the license unit and computer group
    /// columns, so a row references a license and a product at once.
    /// </summary>
    public class SLM_ComplianceAssignmentTable
    {
        public SLM_ComplianceAssignmentTable()
        { }

        public static readonly string TableName = "SLM_ComplianceAssignment";
        public static readonly string SLM_LicenseUnit_Idn = "SLM_LicenseUnit_Idn";
        public static readonly string ComputerGroup_Idn = "ComputerGroup_Idn";
        public static readonly string License_Idn = "License_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string Assignments = "Assignments";
    }


    /// <summary>
    /// SWManufacturer, meant for new Manufacturer
    /// </summary>
    public class ManufacturerTable
    {
        public ManufacturerTable()
        { }

        /// <summary>
        /// Unlike most tables here, the column strings are lower case, apart from the key and
        /// OriginalID.
        /// </summary>
        public static readonly string TableName = "SLM_Manufacturer";
        public static readonly string Manufacturer_Idn = "SLM_Manufacturer_Idn";
        public static readonly string Name = "name";
        /// <summary>
        /// Name_Alias holds a different string from Name, so code reading a result column must use
        /// whichever of the two the query actually produced.
        /// </summary>
        public static readonly string Name_Alias = "SWManufacturer_name";
        public static readonly string Address1 = "address1";
        public static readonly string Address2 = "address2";
        public static readonly string City = "city";
        public static readonly string State = "state";
        public static readonly string Zip = "zip";
        public static readonly string Country = "country";
        public static readonly string Businessphone = "businessphone";
        public static readonly string Techsupport = "techsupport";
        public static readonly string Customerservice = "customerservice";
        public static readonly string Url = "url";
        public static readonly string Comments = "comments";
        public static readonly string OriginalID = "OriginalID";
    }

    /// <summary>
    /// CustomGroupQueryTable 's fields.
    /// </summary>
    public class CustomGroupQueryTable
    {
        public CustomGroupQueryTable()
        { }

        /// <summary>
        /// The table has its own key plus CustomGroup_Idn and Member_Idn, so a group and a member
        /// appear together on one row.
        /// </summary>
        public static readonly string TableName = "CustomGroupQuery";
        public static readonly string CustomGroupQuery_Idn = "CustomGroupQuery_Idn";
        public static readonly string CustomGroup_Idn = "CustomGroup_Idn";
        public static readonly string Member_Idn = "Member_Idn";
    }

    public class QueryTable
    {
        public QueryTable() { }

        /// <summary>
        /// Query and QuerySQL, Name and Filter are separate columns, so a row keeps its SQL text
        /// apart from its filter.
        /// </summary>
        public static readonly string TableName = "Query";
        public static readonly string Query_Idn = "Query_Idn";
        public static readonly string ConsoleUser_Idn = "ConsoleUser_Idn";
        public static readonly string QueryType = "QueryType";
        public static readonly string Name = "Name";
        public static readonly string Filter = "Filter";
        public static readonly string QuerySQL = "QuerySQL";
        public static readonly string LastSavedBy = "LastSavedBy";
        public static readonly string LastSavedDate = "LastSavedDate";
        public static readonly string Guid = "Guid";
        public static readonly string SourceCore = "SourceCore";
        public static readonly string Notes = "Notes";
        public static readonly string SyncEnabled = "SyncEnabled";
    }

    public class CyviViaTable
    {
        public CyviViaTable() { }

        /// <summary>
        /// Only Computer_Idn and ClientPath are named for the CyviVia table.
        /// </summary>
        public static readonly string TableName = "CyviVia";
        public static readonly string Computer_Idn = "Computer_Idn";
        public static readonly string ClientPath = "ClientPath";
    }

    public class TimeStampsTable
    {
        public TimeStampsTable()
        { }

        /// <summary>
        /// Each row has a TimeStamps value and a StampType column, so rows of different stamp types
        /// share this one table.
        /// </summary>
        public static readonly string TableName = "SLM_TimeStamps";
        public static readonly string SLM_TimeStamps_Idn = "SLM_TimeStamps_Idn";
        public static readonly string TimeStamps = "TimeStamps";
        public static readonly string StampType = "StampType";
    }
}
