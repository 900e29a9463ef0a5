/*
 * Defines two enums: one naming the phases of create, drop, import and upgrade work, and one
 * marking start, end, phase, item and item-count entries.
 */
namespace CyviVia.DataServices {
    /// <summary>
    /// Values are implicit integers from 0 in declaration order, so CreatingTables is 0 and
    /// CreatingValues is 5. Adding a member anywhere but the end shifts every later value, and
    /// UpgradingTo877 follows UpgradingTo90, so numeric order is not version order.
    /// </summary>
    public enum PhaseType {
        CreatingTables,
        CreatingFunctions,
        CreatingProcedures,
        CreatingViews,
        CreatingMetaData,
        CreatingValues,
        CreatingTranslations,

        DroppingSequences,
        DroppingFunctions,
        DroppingProcedures,
        DroppingForeignKeyConstraints,
        DroppingTables,
        DroppingViews,

        ReadingSoftwareConfigurationXML,
        ImportingScopes,
        ImportingFiles,
        ImportingProducts,
        ImportingProductGroups,
        UpdatingCannedReports,
        ImportingAlias,

        UpgradingScopes,
        UpgradingCyvivia,

        UpgradingSLM,

        ExportingSLM,
        DeleteSLM,
        ImportSLM,

        Constraints,
        UpgradingAlerts,

        NotNULLConstraints,
        CheckingCount,
        CheckingDefaultValue,
        UpdatingNULLs,
        TableOwner,

        UpgradingReports,

        UpgradeComplete,
        Schema70,
        Schema81,
        Schema85,
        Translation,
        UpgradingTo85,
        UpgradingTasksTo85,
        UpgradingAPMTo85,
        UpgradingTo86,
        UpgradingSWD,
        UpgradingPatch,
        DBVersionCheck,
        XMLVersionCheck,

        UpgradingOOBCredentials,
        UpgradingTo861,
        UpgradingTo87,
        UpgradingTo875,
        UpgradingTo876,
        ImportProductHashes,
        UpgradingTo90,
        UpgradingTo877,
        UpgradingTo880
    }
    /// <summary>
    /// Also numbered from 0, so Start is 0 and ItemCount is 4.
    /// </summary>
    public enum LineType {
        Start,
        End,
        Phase,
        Item,
        ItemCount
    }


}
