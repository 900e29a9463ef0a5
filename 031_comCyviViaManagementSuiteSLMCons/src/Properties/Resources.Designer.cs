#pragma warning disable 1591

namespace com.CyviVia.ManagementSuite.SLM.Console.View.Properties {
    using System;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.CyviVia.ManagementSuite.SLM.Console.View.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AddLicense {
            get {
                return ResourceManager.GetString("AddLicense", resourceCulture);
            }
        }
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        public static string AllComputerGroups {
            get {
                return ResourceManager.GetString("AllComputerGroups", resourceCulture);
            }
        }
        public static string AllComputers {
            get {
                return ResourceManager.GetString("AllComputers", resourceCulture);
            }
        }
        public static string AllLicenseGroups {
            get {
                return ResourceManager.GetString("AllLicenseGroups", resourceCulture);
            }
        }
        public static string AllLicenses {
            get {
                return ResourceManager.GetString("AllLicenses", resourceCulture);
            }
        }
        public static string AllProductGroups {
            get {
                return ResourceManager.GetString("AllProductGroups", resourceCulture);
            }
        }
        public static string AllProducts {
            get {
                return ResourceManager.GetString("AllProducts", resourceCulture);
            }
        }
        public static string AllVendors {
            get {
                return ResourceManager.GetString("AllVendors", resourceCulture);
            }
        }
        public static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        public static string CalculateComplianceInformationMessage {
            get {
                return ResourceManager.GetString("CalculateComplianceInformationMessage", resourceCulture);
            }
        }
        public static string CalculateComplianceOptionMessage {
            get {
                return ResourceManager.GetString("CalculateComplianceOptionMessage", resourceCulture);
            }
        }
        public static string CalculatedEllipsis {
            get {
                return ResourceManager.GetString("CalculatedEllipsis", resourceCulture);
            }
        }
        public static string CalculateUsageInformationMessage {
            get {
                return ResourceManager.GetString("CalculateUsageInformationMessage", resourceCulture);
            }
        }
        public static string CalculateUsageOptionMessage {
            get {
                return ResourceManager.GetString("CalculateUsageOptionMessage", resourceCulture);
            }
        }
        public static string CalculationNeeded {
            get {
                return ResourceManager.GetString("CalculationNeeded", resourceCulture);
            }
        }
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        public static string CompetitiveUpgrade {
            get {
                return ResourceManager.GetString("CompetitiveUpgrade", resourceCulture);
            }
        }
        public static string ComplianceType {
            get {
                return ResourceManager.GetString("ComplianceType", resourceCulture);
            }
        }
        public static string ComputerGroup {
            get {
                return ResourceManager.GetString("ComputerGroup", resourceCulture);
            }
        }
        public static string ComputerOrientedProductUsageReport {
            get {
                return ResourceManager.GetString("ComputerOrientedProductUsageReport", resourceCulture);
            }
        }
        public static string Consumption {
            get {
                return ResourceManager.GetString("Consumption", resourceCulture);
            }
        }
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        public static string CustomComputerGroupName {
            get {
                return ResourceManager.GetString("CustomComputerGroupName", resourceCulture);
            }
        }
        public static string Description_BracketedFilter {
            get {
                return ResourceManager.GetString("Description_BracketedFilter", resourceCulture);
            }
        }
        public static string Description_BracketedFilterPair {
            get {
                return ResourceManager.GetString("Description_BracketedFilterPair", resourceCulture);
            }
        }
        public static string EditComputerGroup {
            get {
                return ResourceManager.GetString("EditComputerGroup", resourceCulture);
            }
        }
        public static string EditLicense {
            get {
                return ResourceManager.GetString("EditLicense", resourceCulture);
            }
        }
        public static string EditProductGroup {
            get {
                return ResourceManager.GetString("EditProductGroup", resourceCulture);
            }
        }
        public static string EnterpriseAgreement {
            get {
                return ResourceManager.GetString("EnterpriseAgreement", resourceCulture);
            }
        }
        public static string ExceptionSavingProductGroup {
            get {
                return ResourceManager.GetString("ExceptionSavingProductGroup", resourceCulture);
            }
        }
        public static string ExpirationBeforePurchaseInformationMessage {
            get {
                return ResourceManager.GetString("ExpirationBeforePurchaseInformationMessage", resourceCulture);
            }
        }
        public static string ExpirationBeforePurchaseOptionMessage {
            get {
                return ResourceManager.GetString("ExpirationBeforePurchaseOptionMessage", resourceCulture);
            }
        }
        public static string ExpirationDate {
            get {
                return ResourceManager.GetString("ExpirationDate", resourceCulture);
            }
        }
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        public static string FileNameMustBeAnExecutable {
            get {
                return ResourceManager.GetString("FileNameMustBeAnExecutable", resourceCulture);
            }
        }
        public static string FileSizeMustBeGreaterThanOne {
            get {
                return ResourceManager.GetString("FileSizeMustBeGreaterThanOne", resourceCulture);
            }
        }
        public static string FileVersionMustNotBeX {
            get {
                return ResourceManager.GetString("FileVersionMustNotBeX", resourceCulture);
            }
        }
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        public static string Floating {
            get {
                return ResourceManager.GetString("Floating", resourceCulture);
            }
        }
        public static string Freeware {
            get {
                return ResourceManager.GetString("Freeware", resourceCulture);
            }
        }
        public static string GetAllRecordsToolTip {
            get {
                return ResourceManager.GetString("GetAllRecordsToolTip", resourceCulture);
            }
        }
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        public static string HelpSeriousError {
            get {
                return ResourceManager.GetString("HelpSeriousError", resourceCulture);
            }
        }
        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }
        public static string InstallationFileMatchingAll {
            get {
                return ResourceManager.GetString("InstallationFileMatchingAll", resourceCulture);
            }
        }
        public static string InstallationFileMatchingAny {
            get {
                return ResourceManager.GetString("InstallationFileMatchingAny", resourceCulture);
            }
        }
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        public static string LicenseGroupName {
            get {
                return ResourceManager.GetString("LicenseGroupName", resourceCulture);
            }
        }
        public static string LicenseKey {
            get {
                return ResourceManager.GetString("LicenseKey", resourceCulture);
            }
        }
        public static string LicenseName {
            get {
                return ResourceManager.GetString("LicenseName", resourceCulture);
            }
        }
        public static string LicenseQuantity {
            get {
                return ResourceManager.GetString("LicenseQuantity", resourceCulture);
            }
        }
        public static string LicenseQuantityInvalid {
            get {
                return ResourceManager.GetString("LicenseQuantityInvalid", resourceCulture);
            }
        }
        public static string LicenseReportDescription_Preamble {
            get {
                return ResourceManager.GetString("LicenseReportDescription_Preamble", resourceCulture);
            }
        }
        public static string LicensesAndAllocationsReport {
            get {
                return ResourceManager.GetString("LicensesAndAllocationsReport", resourceCulture);
            }
        }
        public static string LicensesImportedSuccessfully {
            get {
                return ResourceManager.GetString("LicensesImportedSuccessfully", resourceCulture);
            }
        }
        public static string LicensesImportFailed {
            get {
                return ResourceManager.GetString("LicensesImportFailed", resourceCulture);
            }
        }
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        public static string Manufacturer {
            get {
                return ResourceManager.GetString("Manufacturer", resourceCulture);
            }
        }
        public static string ManufacturerInvoiceNumber {
            get {
                return ResourceManager.GetString("ManufacturerInvoiceNumber", resourceCulture);
            }
        }
        public static string ManufacturerLabel {
            get {
                return ResourceManager.GetString("ManufacturerLabel", resourceCulture);
            }
        }
        public static string MenuSetIgnoredState {
            get {
                return ResourceManager.GetString("MenuSetIgnoredState", resourceCulture);
            }
        }
        public static string MenuSetMonitoredDynamicState {
            get {
                return ResourceManager.GetString("MenuSetMonitoredDynamicState", resourceCulture);
            }
        }
        public static string MenuSetMonitoredState {
            get {
                return ResourceManager.GetString("MenuSetMonitoredState", resourceCulture);
            }
        }
        public static string MustBeInteger {
            get {
                return ResourceManager.GetString("MustBeInteger", resourceCulture);
            }
        }
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        public static string NameInUse {
            get {
                return ResourceManager.GetString("NameInUse", resourceCulture);
            }
        }
        public static string NameLabel {
            get {
                return ResourceManager.GetString("NameLabel", resourceCulture);
            }
        }
        public static string Never {
            get {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }
        public static string NewProduct {
            get {
                return ResourceManager.GetString("NewProduct", resourceCulture);
            }
        }
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        public static string NonComplient {
            get {
                return ResourceManager.GetString("NonComplient", resourceCulture);
            }
        }
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        public static string NotCalculatedEllipsis {
            get {
                return ResourceManager.GetString("NotCalculatedEllipsis", resourceCulture);
            }
        }
        public static string Notes {
            get {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }
        public static string OEM {
            get {
                return ResourceManager.GetString("OEM", resourceCulture);
            }
        }
        public static string OnePerApplication {
            get {
                return ResourceManager.GetString("OnePerApplication", resourceCulture);
            }
        }
        public static string OnePerComputer {
            get {
                return ResourceManager.GetString("OnePerComputer", resourceCulture);
            }
        }
        public static string OnePerSuite {
            get {
                return ResourceManager.GetString("OnePerSuite", resourceCulture);
            }
        }
        public static string OnePerVersion {
            get {
                return ResourceManager.GetString("OnePerVersion", resourceCulture);
            }
        }
        public static string Opportunity {
            get {
                return ResourceManager.GetString("Opportunity", resourceCulture);
            }
        }
        public static string Percentage {
            get {
                return ResourceManager.GetString("Percentage", resourceCulture);
            }
        }
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        public static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        public static string PrimaryAndSecondaryNotMatchingAnotherLicense {
            get {
                return ResourceManager.GetString("PrimaryAndSecondaryNotMatchingAnotherLicense", resourceCulture);
            }
        }
        public static string PrimaryMatchesSecondary {
            get {
                return ResourceManager.GetString("PrimaryMatchesSecondary", resourceCulture);
            }
        }
        public static string PrimaryProduct {
            get {
                return ResourceManager.GetString("PrimaryProduct", resourceCulture);
            }
        }
        public static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }
        public static string ProductDeleteWarning {
            get {
                return ResourceManager.GetString("ProductDeleteWarning", resourceCulture);
            }
        }
        public static string ProductDetailsReport {
            get {
                return ResourceManager.GetString("ProductDetailsReport", resourceCulture);
            }
        }
        public static string ProductDetailsReportDescription_Preamble {
            get {
                return ResourceManager.GetString("ProductDetailsReportDescription_Preamble", resourceCulture);
            }
        }
        public static string ProductGroupDeleteWarning {
            get {
                return ResourceManager.GetString("ProductGroupDeleteWarning", resourceCulture);
            }
        }
        public static string ProductGroupName {
            get {
                return ResourceManager.GetString("ProductGroupName", resourceCulture);
            }
        }
        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        public static string ProductOrientedProductUsageReport {
            get {
                return ResourceManager.GetString("ProductOrientedProductUsageReport", resourceCulture);
            }
        }
        public static string ProductStateDialogConfirm {
            get {
                return ResourceManager.GetString("ProductStateDialogConfirm", resourceCulture);
            }
        }
        public static string ProductStateDialogHeader {
            get {
                return ResourceManager.GetString("ProductStateDialogHeader", resourceCulture);
            }
        }
        public static string ProductStatusIgnored {
            get {
                return ResourceManager.GetString("ProductStatusIgnored", resourceCulture);
            }
        }
        public static string ProductStatusMonitored {
            get {
                return ResourceManager.GetString("ProductStatusMonitored", resourceCulture);
            }
        }
        public static string ProductStatusNewlyDiscovered {
            get {
                return ResourceManager.GetString("ProductStatusNewlyDiscovered", resourceCulture);
            }
        }
        public static string ProductTypeDynamic {
            get {
                return ResourceManager.GetString("ProductTypeDynamic", resourceCulture);
            }
        }
        public static string ProductTypeSingle {
            get {
                return ResourceManager.GetString("ProductTypeSingle", resourceCulture);
            }
        }
        public static string ProductTypeSuite {
            get {
                return ResourceManager.GetString("ProductTypeSuite", resourceCulture);
            }
        }
        public static string ProductUpgrade {
            get {
                return ResourceManager.GetString("ProductUpgrade", resourceCulture);
            }
        }
        public static string PublicDomain {
            get {
                return ResourceManager.GetString("PublicDomain", resourceCulture);
            }
        }
        public static string PurchaseDate {
            get {
                return ResourceManager.GetString("PurchaseDate", resourceCulture);
            }
        }
        public static string PurchaseOrderNumber {
            get {
                return ResourceManager.GetString("PurchaseOrderNumber", resourceCulture);
            }
        }
        public static string ResetDevicesLimit {
            get {
                return ResourceManager.GetString("ResetDevicesLimit", resourceCulture);
            }
        }
        public static string ResetProductsLimit {
            get {
                return ResourceManager.GetString("ResetProductsLimit", resourceCulture);
            }
        }
        public static string SamePrimaryDifferentSecondaryException {
            get {
                return ResourceManager.GetString("SamePrimaryDifferentSecondaryException", resourceCulture);
            }
        }
        public static string SameProductNameAndVersion {
            get {
                return ResourceManager.GetString("SameProductNameAndVersion", resourceCulture);
            }
        }
        public static string SameSecondaryDifferentPrimaryException {
            get {
                return ResourceManager.GetString("SameSecondaryDifferentPrimaryException", resourceCulture);
            }
        }
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        public static string SecondaryAndPrimaryNotMatchingAnotherLicense {
            get {
                return ResourceManager.GetString("SecondaryAndPrimaryNotMatchingAnotherLicense", resourceCulture);
            }
        }
        public static string SecondaryProduct {
            get {
                return ResourceManager.GetString("SecondaryProduct", resourceCulture);
            }
        }
        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }
        public static string Shareware {
            get {
                return ResourceManager.GetString("Shareware", resourceCulture);
            }
        }
        public static string Site {
            get {
                return ResourceManager.GetString("Site", resourceCulture);
            }
        }
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        public static string SLMIsLoading {
            get {
                return ResourceManager.GetString("SLMIsLoading", resourceCulture);
            }
        }
        public static string SuperGroupName {
            get {
                return ResourceManager.GetString("SuperGroupName", resourceCulture);
            }
        }
        public static string SupportingDocuments {
            get {
                return ResourceManager.GetString("SupportingDocuments", resourceCulture);
            }
        }
        public static string ToolTipNoValue {
            get {
                return ResourceManager.GetString("ToolTipNoValue", resourceCulture);
            }
        }
        public static string ToolTipNoWildcard {
            get {
                return ResourceManager.GetString("ToolTipNoWildcard", resourceCulture);
            }
        }
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        public static string UsageReportDescription_Preamble {
            get {
                return ResourceManager.GetString("UsageReportDescription_Preamble", resourceCulture);
            }
        }
        public static string ValueIsRequired {
            get {
                return ResourceManager.GetString("ValueIsRequired", resourceCulture);
            }
        }
        public static string Vendor {
            get {
                return ResourceManager.GetString("Vendor", resourceCulture);
            }
        }
        public static string VendorLabel {
            get {
                return ResourceManager.GetString("VendorLabel", resourceCulture);
            }
        }
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        public static string ViewMoreDetails {
            get {
                return ResourceManager.GetString("ViewMoreDetails", resourceCulture);
            }
        }
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        public static string WelcomeToSLM {
            get {
                return ResourceManager.GetString("WelcomeToSLM", resourceCulture);
            }
        }
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
