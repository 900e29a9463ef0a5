/*
 * The SLM console's licences: what a licence holds (its purchase, its seats, the products it covers
 * and the computer group that owns it), for one product or a suite.
 */
using System;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.Model
{
    public interface ILicense
    {
        string Name { get; set; }
        int ID { get; set; }
    }

    public abstract class ALicense : LicenseSlice, ILicense
    {
        protected ALicense(string name, DateTime? expirationDate, int id, string licenseKey, string note, int ownerID, string ownerName, string location,
            DateTime? purchaseDate, string purchaseOrderNumber, int price, int? numberUsed, uint totalQuantityPurchased, LicenseType licenseType,
            ProductSlice primaryProductAssociation, ProductSlice secondaryProductAssociation, ProductGroup associatedProductGroup,
            string serialNumber, string supportingDocsLocation, string vendorInvoiceNumber, string vendor)
        {
            Name = name; ExpirationDate = expirationDate; ID = id; LicenseKey = licenseKey; Note = note; OwnerID = ownerID; OwnerName = ownerName;
            Location = location; PurchaseDate = purchaseDate; PurchaseOrderNumber = purchaseOrderNumber; Price = price; NumberUsed = numberUsed ?? 0;
            TotalQuantityPurchased = totalQuantityPurchased; NumberDefined = (int)totalQuantityPurchased; LicenseType = licenseType;
            PrimaryProductAssociationSlice = primaryProductAssociation; SecondaryProductAssociationSlice = secondaryProductAssociation;
            AssociatedProductGroup = associatedProductGroup; SerialNumber = serialNumber; SupportingDocsLocation = supportingDocsLocation;
            VendorInvoiceNumber = vendorInvoiceNumber; Vendor = vendor; ComputerGroupId = ownerID; ComputerGroupName = ownerName;
        }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? PurchaseDate { get; set; }
        public string LicenseKey { get; set; }
        public string Note { get; set; }
        public int OwnerID { get; set; }
        public string OwnerName { get; set; }
        public string Location { get; set; }
        public string PurchaseOrderNumber { get; set; }
        /// <summary>In hundredths.</summary>
        public int Price { get; set; }
        public uint TotalQuantityPurchased { get; set; }
        public LicenseType LicenseType { get; set; }
        public ProductSlice PrimaryProductAssociationSlice { get; set; }
        public ProductSlice SecondaryProductAssociationSlice { get; set; }
        public ProductGroup AssociatedProductGroup { get; set; }
        public string SerialNumber { get; set; }
        public string SupportingDocsLocation { get; set; }
        public string VendorInvoiceNumber { get; set; }
    }

    public class SingleLicense : ALicense
    {
        public SingleLicense(string name, DateTime? expirationDate, int id, string licenseKey, string note, int ownerID, string ownerName, string location,
            DateTime? purchaseDate, string purchaseOrderNumber, int price, int? numberUsed, uint totalQuantityPurchased, LicenseType licenseType,
            SingleLicenseConsumptionMode consumptionMode, ProductSlice primaryProductAssociation, ProductSlice secondaryProductAssociation,
            ProductGroup associatedProductGroup, string serialNumber, string supportingDocsLocation, string vendorInvoiceNumber, string vendor)
            : base(name, expirationDate, id, licenseKey, note, ownerID, ownerName, location, purchaseDate, purchaseOrderNumber, price, numberUsed,
                totalQuantityPurchased, licenseType, primaryProductAssociation, secondaryProductAssociation, associatedProductGroup, serialNumber,
                supportingDocsLocation, vendorInvoiceNumber, vendor)
        {
            SingleConsumptionMode = consumptionMode;
        }
        public SingleLicenseConsumptionMode SingleConsumptionMode { get; set; }
    }

    public class SuiteLicense : ALicense
    {
        public SuiteLicense(string name, DateTime? expirationDate, int id, string licenseKey, string note, int ownerID, string ownerName, string location,
            DateTime? purchaseDate, string purchaseOrderNumber, int price, int? numberUsed, uint totalQuantityPurchased, LicenseType licenseType,
            SuiteLicenseConsumptionMode consumptionMode, ProductSlice primaryProductAssociation, ProductSlice secondaryProductAssociation,
            ProductGroup associatedProductGroup, string serialNumber, string supportingDocsLocation, string vendorInvoiceNumber, string vendor)
            : base(name, expirationDate, id, licenseKey, note, ownerID, ownerName, location, purchaseDate, purchaseOrderNumber, price, numberUsed,
                totalQuantityPurchased, licenseType, primaryProductAssociation, secondaryProductAssociation, associatedProductGroup, serialNumber,
                supportingDocsLocation, vendorInvoiceNumber, vendor)
        {
            SuiteConsumptionMode = consumptionMode;
        }
        public SuiteLicenseConsumptionMode SuiteConsumptionMode { get; set; }
    }
}
