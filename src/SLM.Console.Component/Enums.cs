/*
 * The SLM console model's kinds and states, with the members 031's view names.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.Model
{
    public enum ProductRelationEnum { Standalone, Parent, Child, Suite, SuiteComponent, Member, MemberOfSuite }
    public enum ProductProvenanceEnum { System, ScanData, UserApplication, Custom }
    public enum ProductGroupTypeEnum { None, Product, ProductGroup, ProductSuperGroup, ProductCategory, CategoryRoot, none = None, SuperGroup = ProductSuperGroup, SuperProductGroup = ProductSuperGroup }
    public enum SuperProductGroupEnum { Monitored, Unmonitored, Inventoried, Software, Dynamic, NewDiscovery, Ignored, Discovered = NewDiscovery }
    public enum GroupTypeEnum { AUTOMATIC, CUSTOM, LICENSE, Manufacturer, User, Automatic = AUTOMATIC, Custom = CUSTOM, UserDefined = CUSTOM }
    public enum LicenseGroupTypeEnum { MANUAL, SYSTEM, User = MANUAL }
    public enum ComputerGroupTypeEnum { Static, Custom, Queries, Computer, Device }
    public enum MatchingTypeEnum { Any, All }
    public enum SoftwareTypeEnum { Unknown }
    public enum LicenseType { Unknown, NewProduct, CompetitiveUpgrade, ProductUpgrade, Volume, Site, OEM, EnterpriseAgreement, Floating, Freeware, Shareware, PublicDomain }
    public enum SingleLicenseConsumptionMode { OnePerComputer, OnePerVersion, OnePerApplication, ConsumeUnitsPerComputer, ConsumeUnitsPerApplyCustomProductGroup }
    public enum SuiteLicenseConsumptionMode { OnePerComputer, OnePerApplication, ConsumeOneUnitOnly, ConsumeUnitsPerComputer, ConsumeUnitsPerApplication, ConsumeUnitsPerSuite }
}

namespace com.CyviVia.ManagementSuite.SLM.Console.Slices
{
    public enum ProductTypeEnum { Product, Single, Suite, Wildcard, Dynamic, MonitoredDynamic }
    public enum ProductStatusEnum { Monitored, Discovered, NewlyDiscovered, Ignored, Suppressed, Unlicensed, State_Monitored = Monitored, State_Ignored = Ignored }
}
