namespace LaunchPad.WebConsole.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MobilityWebConsoleStringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MobilityWebConsoleStringResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources", typeof(MobilityWebConsoleStringResources).Assembly);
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
        
        public static string AddContentApplicationRadio {
            get {
                return ResourceManager.GetString("AddContentApplicationRadio", resourceCulture);
            }
        }
        
        public static string AddContentBrowserRadio {
            get {
                return ResourceManager.GetString("AddContentBrowserRadio", resourceCulture);
            }
        }
        
        public static string AddContentDocumentRadio {
            get {
                return ResourceManager.GetString("AddContentDocumentRadio", resourceCulture);
            }
        }
        
        public static string AddContentDocumentTypeLabel {
            get {
                return ResourceManager.GetString("AddContentDocumentTypeLabel", resourceCulture);
            }
        }
        
        public static string AddContentMediaRadio {
            get {
                return ResourceManager.GetString("AddContentMediaRadio", resourceCulture);
            }
        }
        
        public static string AddContentOpenLinkInLabel {
            get {
                return ResourceManager.GetString("AddContentOpenLinkInLabel", resourceCulture);
            }
        }
        
        public static string AddContentTitle {
            get {
                return ResourceManager.GetString("AddContentTitle", resourceCulture);
            }
        }
        
        public static string AddEditCatalogCatalogLabel {
            get {
                return ResourceManager.GetString("AddEditCatalogCatalogLabel", resourceCulture);
            }
        }
        
        public static string AddEditCatalogDescriptionLabel {
            get {
                return ResourceManager.GetString("AddEditCatalogDescriptionLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentAndroidLaunchPathWatermark {
            get {
                return ResourceManager.GetString("AddEditContentAndroidLaunchPathWatermark", resourceCulture);
            }
        }
        
        public static string AddEditContentApplicationAppStoreRadio {
            get {
                return ResourceManager.GetString("AddEditContentApplicationAppStoreRadio", resourceCulture);
            }
        }
        
        public static string AddEditContentApplicationEnterpriseAppRadio {
            get {
                return ResourceManager.GetString("AddEditContentApplicationEnterpriseAppRadio", resourceCulture);
            }
        }
        
        public static string AddEditContentApplicationTypeLabel {
            get {
                return ResourceManager.GetString("AddEditContentApplicationTypeLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentAppRadio {
            get {
                return ResourceManager.GetString("AddEditContentAppRadio", resourceCulture);
            }
        }
        
        public static string AddEditContentBrowseButton {
            get {
                return ResourceManager.GetString("AddEditContentBrowseButton", resourceCulture);
            }
        }
        
        public static string AddEditContentCategoriesWatermark {
            get {
                return ResourceManager.GetString("AddEditContentCategoriesWatermark", resourceCulture);
            }
        }
        
        public static string AddEditContentCategoryLabel {
            get {
                return ResourceManager.GetString("AddEditContentCategoryLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentDescriptionLabel {
            get {
                return ResourceManager.GetString("AddEditContentDescriptionLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentDocRadio {
            get {
                return ResourceManager.GetString("AddEditContentDocRadio", resourceCulture);
            }
        }
        
        public static string AddEditContentEditTitle {
            get {
                return ResourceManager.GetString("AddEditContentEditTitle", resourceCulture);
            }
        }
        
        public static string AddEditContentFetchDataButton {
            get {
                return ResourceManager.GetString("AddEditContentFetchDataButton", resourceCulture);
            }
        }
        
        public static string AddEditContentInstallButton {
            get {
                return ResourceManager.GetString("AddEditContentInstallButton", resourceCulture);
            }
        }
        
        public static string AddEditContentIOSLaunchPathWatermark {
            get {
                return ResourceManager.GetString("AddEditContentIOSLaunchPathWatermark", resourceCulture);
            }
        }
        
        public static string AddEditContentLaunchPathLabel {
            get {
                return ResourceManager.GetString("AddEditContentLaunchPathLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentLinkRadio {
            get {
                return ResourceManager.GetString("AddEditContentLinkRadio", resourceCulture);
            }
        }
        
        public static string AddEditContentNameLabel {
            get {
                return ResourceManager.GetString("AddEditContentNameLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentNotDefined {
            get {
                return ResourceManager.GetString("AddEditContentNotDefined", resourceCulture);
            }
        }
        
        public static string AddEditContentPublisherLabel {
            get {
                return ResourceManager.GetString("AddEditContentPublisherLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentThumbnailLabel {
            get {
                return ResourceManager.GetString("AddEditContentThumbnailLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentUpdateButton {
            get {
                return ResourceManager.GetString("AddEditContentUpdateButton", resourceCulture);
            }
        }
        
        public static string AddEditContentURLLabel {
            get {
                return ResourceManager.GetString("AddEditContentURLLabel", resourceCulture);
            }
        }
        
        public static string AddEditContentURLWatermark {
            get {
                return ResourceManager.GetString("AddEditContentURLWatermark", resourceCulture);
            }
        }
        
        public static string AddEditContentUseDefaultIconCheckBox {
            get {
                return ResourceManager.GetString("AddEditContentUseDefaultIconCheckBox", resourceCulture);
            }
        }
        
        public static string AddEditContentVersionLabel {
            get {
                return ResourceManager.GetString("AddEditContentVersionLabel", resourceCulture);
            }
        }
        
        public static string AddLibraryItemsFromCategoryToCatalogTemplate {
            get {
                return ResourceManager.GetString("AddLibraryItemsFromCategoryToCatalogTemplate", resourceCulture);
            }
        }
        
        public static string AddSingleLibraryItemFromCategoryToCatalogTemplate {
            get {
                return ResourceManager.GetString("AddSingleLibraryItemFromCategoryToCatalogTemplate", resourceCulture);
            }
        }
        
        public static string AddSingleUserToCatalogTemplate {
            get {
                return ResourceManager.GetString("AddSingleUserToCatalogTemplate", resourceCulture);
            }
        }
        
        public static string AddUsersToCatalogTemplate {
            get {
                return ResourceManager.GetString("AddUsersToCatalogTemplate", resourceCulture);
            }
        }
        
        public static string ApplicationType {
            get {
                return ResourceManager.GetString("ApplicationType", resourceCulture);
            }
        }
        
        public static string AskDeleteCatalog {
            get {
                return ResourceManager.GetString("AskDeleteCatalog", resourceCulture);
            }
        }
        
        public static string AskDeleteCatalogLibraryItem {
            get {
                return ResourceManager.GetString("AskDeleteCatalogLibraryItem", resourceCulture);
            }
        }
        
        public static string AskDeleteCatalogUser {
            get {
                return ResourceManager.GetString("AskDeleteCatalogUser", resourceCulture);
            }
        }
        
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        
        public static string ButtonOK {
            get {
                return ResourceManager.GetString("ButtonOK", resourceCulture);
            }
        }
        
        public static string ButtonSave {
            get {
                return ResourceManager.GetString("ButtonSave", resourceCulture);
            }
        }
        
        public static string ButtonSaveAndNew {
            get {
                return ResourceManager.GetString("ButtonSaveAndNew", resourceCulture);
            }
        }
        
        public static string ButtonYes {
            get {
                return ResourceManager.GetString("ButtonYes", resourceCulture);
            }
        }
        
        public static string CatalogDescriptionColumnHeader {
            get {
                return ResourceManager.GetString("CatalogDescriptionColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsAllHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsAllHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsAppsHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsAppsHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsCategoryColumnHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsCategoryColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsContentHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsContentHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsContentShowLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsContentShowLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsContentUsersLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsContentUsersLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsDistinguishedNameColumnHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsDistinguishedNameColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsDocsHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsDocsHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralApplicationsLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralApplicationsLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralCategoriesLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralCategoriesLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralCreatedByLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralCreatedByLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralCreatedLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralCreatedLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralDocumentsLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralDocumentsLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralLastEditedByLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralLastEditedByLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralLastPublishedLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralLastPublishedLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralLinksLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralLinksLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralUnpublishedLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralUnpublishedLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsGeneralUsersAssignedLabel {
            get {
                return ResourceManager.GetString("CatalogDetailsGeneralUsersAssignedLabel", resourceCulture);
            }
        }
        
        public static string CatalogDetailsLinksHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsLinksHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsNameColumnHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsNameColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsPageTitle {
            get {
                return ResourceManager.GetString("CatalogDetailsPageTitle", resourceCulture);
            }
        }
        
        public static string CatalogDetailsTitle {
            get {
                return ResourceManager.GetString("CatalogDetailsTitle", resourceCulture);
            }
        }
        
        public static string CatalogDetailsTypeColumnHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsTypeColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogDetailsUsersHeader {
            get {
                return ResourceManager.GetString("CatalogDetailsUsersHeader", resourceCulture);
            }
        }
        
        public static string CatalogNameColumnHeader {
            get {
                return ResourceManager.GetString("CatalogNameColumnHeader", resourceCulture);
            }
        }
        
        public static string CatalogNameDuplicatedError {
            get {
                return ResourceManager.GetString("CatalogNameDuplicatedError", resourceCulture);
            }
        }
        
        public static string CatalogNameRequiredError {
            get {
                return ResourceManager.GetString("CatalogNameRequiredError", resourceCulture);
            }
        }
        
        public static string CatalogTitle {
            get {
                return ResourceManager.GetString("CatalogTitle", resourceCulture);
            }
        }
        
        public static string CategoryContentsDraggingMsg01 {
            get {
                return ResourceManager.GetString("CategoryContentsDraggingMsg01", resourceCulture);
            }
        }
        
        public static string CategoryRequiredError {
            get {
                return ResourceManager.GetString("CategoryRequiredError", resourceCulture);
            }
        }
        
        public static string ContentNameRequiredError {
            get {
                return ResourceManager.GetString("ContentNameRequiredError", resourceCulture);
            }
        }
        
        public static string ContentOSTargetAll {
            get {
                return ResourceManager.GetString("ContentOSTargetAll", resourceCulture);
            }
        }
        
        public static string ContentOSTargetAndroidPhone {
            get {
                return ResourceManager.GetString("ContentOSTargetAndroidPhone", resourceCulture);
            }
        }
        
        public static string ContentOSTargetAndroidTablet {
            get {
                return ResourceManager.GetString("ContentOSTargetAndroidTablet", resourceCulture);
            }
        }
        
        public static string ContentOSTargetiPad {
            get {
                return ResourceManager.GetString("ContentOSTargetiPad", resourceCulture);
            }
        }
        
        public static string ContentOSTargetiPhone {
            get {
                return ResourceManager.GetString("ContentOSTargetiPhone", resourceCulture);
            }
        }
        
        public static string ContentOSTargetLabel {
            get {
                return ResourceManager.GetString("ContentOSTargetLabel", resourceCulture);
            }
        }
        
        public static string ContentOSTypeAll {
            get {
                return ResourceManager.GetString("ContentOSTypeAll", resourceCulture);
            }
        }
        
        public static string ContentOSTypeAndroid {
            get {
                return ResourceManager.GetString("ContentOSTypeAndroid", resourceCulture);
            }
        }
        
        public static string ContentOSTypeiOS {
            get {
                return ResourceManager.GetString("ContentOSTypeiOS", resourceCulture);
            }
        }
        
        public static string ContentOSTypeLabel {
            get {
                return ResourceManager.GetString("ContentOSTypeLabel", resourceCulture);
            }
        }
        
        public static string ContentOSTypeUnknown {
            get {
                return ResourceManager.GetString("ContentOSTypeUnknown", resourceCulture);
            }
        }
        
        public static string ContentOSVersionAll {
            get {
                return ResourceManager.GetString("ContentOSVersionAll", resourceCulture);
            }
        }
        
        public static string ContentOSVersionGingerBread2_3 {
            get {
                return ResourceManager.GetString("ContentOSVersionGingerBread2_3", resourceCulture);
            }
        }
        
        public static string ContentOSVersionHoneycomb3_0 {
            get {
                return ResourceManager.GetString("ContentOSVersionHoneycomb3_0", resourceCulture);
            }
        }
        
        public static string ContentOSVersionHoneycomb3_1 {
            get {
                return ResourceManager.GetString("ContentOSVersionHoneycomb3_1", resourceCulture);
            }
        }
        
        public static string ContentOSVersionHoneycomb3_2 {
            get {
                return ResourceManager.GetString("ContentOSVersionHoneycomb3_2", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIceCreamSandwich4_0 {
            get {
                return ResourceManager.GetString("ContentOSVersionIceCreamSandwich4_0", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIOS4_0 {
            get {
                return ResourceManager.GetString("ContentOSVersionIOS4_0", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIOS4_1 {
            get {
                return ResourceManager.GetString("ContentOSVersionIOS4_1", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIOS4_2 {
            get {
                return ResourceManager.GetString("ContentOSVersionIOS4_2", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIOS4_3 {
            get {
                return ResourceManager.GetString("ContentOSVersionIOS4_3", resourceCulture);
            }
        }
        
        public static string ContentOSVersionIOS5_0 {
            get {
                return ResourceManager.GetString("ContentOSVersionIOS5_0", resourceCulture);
            }
        }
        
        public static string ContentOSVersionLabel {
            get {
                return ResourceManager.GetString("ContentOSVersionLabel", resourceCulture);
            }
        }
        
        public static string ContentOSVersionUnknown {
            get {
                return ResourceManager.GetString("ContentOSVersionUnknown", resourceCulture);
            }
        }
        
        public static string DefinitionPageTitle {
            get {
                return ResourceManager.GetString("DefinitionPageTitle", resourceCulture);
            }
        }
        
        public static string DeleteCatalogButton {
            get {
                return ResourceManager.GetString("DeleteCatalogButton", resourceCulture);
            }
        }
        
        public static string DeleteCatalogLibraryItemButton {
            get {
                return ResourceManager.GetString("DeleteCatalogLibraryItemButton", resourceCulture);
            }
        }
        
        public static string DeleteCatalogLibraryItemToolTip {
            get {
                return ResourceManager.GetString("DeleteCatalogLibraryItemToolTip", resourceCulture);
            }
        }
        
        public static string DeleteCatalogTitle {
            get {
                return ResourceManager.GetString("DeleteCatalogTitle", resourceCulture);
            }
        }
        
        public static string DeleteCatalogToolTip {
            get {
                return ResourceManager.GetString("DeleteCatalogToolTip", resourceCulture);
            }
        }
        
        public static string DeleteCatalogUserButton {
            get {
                return ResourceManager.GetString("DeleteCatalogUserButton", resourceCulture);
            }
        }
        
        public static string DeleteCatalogUserToolTip {
            get {
                return ResourceManager.GetString("DeleteCatalogUserToolTip", resourceCulture);
            }
        }
        
        public static string DeleteLibraryItemCatalogTitle {
            get {
                return ResourceManager.GetString("DeleteLibraryItemCatalogTitle", resourceCulture);
            }
        }
        
        public static string DeleteLibraryItemMenuItem {
            get {
                return ResourceManager.GetString("DeleteLibraryItemMenuItem", resourceCulture);
            }
        }
        
        public static string DeleteLibraryItemTitle {
            get {
                return ResourceManager.GetString("DeleteLibraryItemTitle", resourceCulture);
            }
        }
        
        public static string DeleteLibraryItemToolTip {
            get {
                return ResourceManager.GetString("DeleteLibraryItemToolTip", resourceCulture);
            }
        }
        
        public static string DeleteUsersCatalogTitle {
            get {
                return ResourceManager.GetString("DeleteUsersCatalogTitle", resourceCulture);
            }
        }
        
        public static string DescriptionLabel {
            get {
                return ResourceManager.GetString("DescriptionLabel", resourceCulture);
            }
        }
        
        public static string DocumentType {
            get {
                return ResourceManager.GetString("DocumentType", resourceCulture);
            }
        }
        
        public static string DuplicateCatalogDescriptionLabel {
            get {
                return ResourceManager.GetString("DuplicateCatalogDescriptionLabel", resourceCulture);
            }
        }
        
        public static string DuplicateCatalogNewCatalogNameLabel {
            get {
                return ResourceManager.GetString("DuplicateCatalogNewCatalogNameLabel", resourceCulture);
            }
        }
        
        public static string DuplicateCatalogTitle {
            get {
                return ResourceManager.GetString("DuplicateCatalogTitle", resourceCulture);
            }
        }
        
        public static string DuplicateCatalogWhichCatalogLabel {
            get {
                return ResourceManager.GetString("DuplicateCatalogWhichCatalogLabel", resourceCulture);
            }
        }
        
        public static string EditCatalogButton {
            get {
                return ResourceManager.GetString("EditCatalogButton", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsApplicationHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsApplicationHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsCatalogLabel {
            get {
                return ResourceManager.GetString("EditCatalogDetailsCatalogLabel", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsCategoryHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsCategoryHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsDocsHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsDocsHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsGoogleHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsGoogleHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsCyviViaHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsCyviViaHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsLibraryLabel {
            get {
                return ResourceManager.GetString("EditCatalogDetailsLibraryLabel", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsLinksHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsLinksHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsPDFHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsPDFHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsSearchText {
            get {
                return ResourceManager.GetString("EditCatalogDetailsSearchText", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsTitle {
            get {
                return ResourceManager.GetString("EditCatalogDetailsTitle", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsTxtHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsTxtHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogDetailsWordsHeader {
            get {
                return ResourceManager.GetString("EditCatalogDetailsWordsHeader", resourceCulture);
            }
        }
        
        public static string EditCatalogTitle {
            get {
                return ResourceManager.GetString("EditCatalogTitle", resourceCulture);
            }
        }
        
        public static string EditCatalogToolTip {
            get {
                return ResourceManager.GetString("EditCatalogToolTip", resourceCulture);
            }
        }
        
        public static string EditContentTitle {
            get {
                return ResourceManager.GetString("EditContentTitle", resourceCulture);
            }
        }
        
        public static string EditLibraryItemMenuItem {
            get {
                return ResourceManager.GetString("EditLibraryItemMenuItem", resourceCulture);
            }
        }
        
        public static string EditLibraryItemToolTip {
            get {
                return ResourceManager.GetString("EditLibraryItemToolTip", resourceCulture);
            }
        }
        
        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        public static string GetAppButton {
            get {
                return ResourceManager.GetString("GetAppButton", resourceCulture);
            }
        }
        
        public static string GroupType {
            get {
                return ResourceManager.GetString("GroupType", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HelperDialogFilter {
            get {
                return ResourceManager.GetString("HelperDialogFilter", resourceCulture);
            }
        }
        
        public static string LDMainConfigureButtonsTooltip {
            get {
                return ResourceManager.GetString("LDMainConfigureButtonsTooltip", resourceCulture);
            }
        }
        
        public static string LDMainFoldersText {
            get {
                return ResourceManager.GetString("LDMainFoldersText", resourceCulture);
            }
        }
        
        public static string LDMainStartDraggingItemsTooltip {
            get {
                return ResourceManager.GetString("LDMainStartDraggingItemsTooltip", resourceCulture);
            }
        }
        
        public static string LDMainStartDraggingTooltip {
            get {
                return ResourceManager.GetString("LDMainStartDraggingTooltip", resourceCulture);
            }
        }
        
        public static string LibraryItemExistsError {
            get {
                return ResourceManager.GetString("LibraryItemExistsError", resourceCulture);
            }
        }
        
        public static string LinkType {
            get {
                return ResourceManager.GetString("LinkType", resourceCulture);
            }
        }
        
        public static string LoadingStatus {
            get {
                return ResourceManager.GetString("LoadingStatus", resourceCulture);
            }
        }
        
        public static string MsgPleaseSelectACatalog {
            get {
                return ResourceManager.GetString("MsgPleaseSelectACatalog", resourceCulture);
            }
        }
        
        public static string NameLabel {
            get {
                return ResourceManager.GetString("NameLabel", resourceCulture);
            }
        }
        
        public static string NewCatalogButton {
            get {
                return ResourceManager.GetString("NewCatalogButton", resourceCulture);
            }
        }
        
        public static string NewCatalogTitle {
            get {
                return ResourceManager.GetString("NewCatalogTitle", resourceCulture);
            }
        }
        
        public static string NewCatalogToolTip {
            get {
                return ResourceManager.GetString("NewCatalogToolTip", resourceCulture);
            }
        }
        
        public static string NewLibraryItemMenuItem {
            get {
                return ResourceManager.GetString("NewLibraryItemMenuItem", resourceCulture);
            }
        }
        
        public static string NewLibraryItemToolTip {
            get {
                return ResourceManager.GetString("NewLibraryItemToolTip", resourceCulture);
            }
        }
        
        public static string NoResultsFound {
            get {
                return ResourceManager.GetString("NoResultsFound", resourceCulture);
            }
        }
        
        public static string OSTargetRequiredError {
            get {
                return ResourceManager.GetString("OSTargetRequiredError", resourceCulture);
            }
        }
        
        public static string OSTypeRequiredError {
            get {
                return ResourceManager.GetString("OSTypeRequiredError", resourceCulture);
            }
        }
        
        public static string OSVersionRequiredError {
            get {
                return ResourceManager.GetString("OSVersionRequiredError", resourceCulture);
            }
        }
        
        public static string PaletteShelfLibraryTitle {
            get {
                return ResourceManager.GetString("PaletteShelfLibraryTitle", resourceCulture);
            }
        }
        
        public static string PaletteShelfUsersTitle {
            get {
                return ResourceManager.GetString("PaletteShelfUsersTitle", resourceCulture);
            }
        }
        
        public static string PublishCatalogTitle {
            get {
                return ResourceManager.GetString("PublishCatalogTitle", resourceCulture);
            }
        }
        
        public static string RefreshButton {
            get {
                return ResourceManager.GetString("RefreshButton", resourceCulture);
            }
        }
        
        public static string RefreshToolTip {
            get {
                return ResourceManager.GetString("RefreshToolTip", resourceCulture);
            }
        }
        
        public static string RemoveContentPrompt {
            get {
                return ResourceManager.GetString("RemoveContentPrompt", resourceCulture);
            }
        }
        
        public static string SearchToolTip {
            get {
                return ResourceManager.GetString("SearchToolTip", resourceCulture);
            }
        }
        
        public static string SearchUsersPrompt {
            get {
                return ResourceManager.GetString("SearchUsersPrompt", resourceCulture);
            }
        }
        
        public static string SizeOfIconFileTooBigError {
            get {
                return ResourceManager.GetString("SizeOfIconFileTooBigError", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string TypeColumnHeader {
            get {
                return ResourceManager.GetString("TypeColumnHeader", resourceCulture);
            }
        }
        
        public static string UnableToAddLibraryToCatalogError {
            get {
                return ResourceManager.GetString("UnableToAddLibraryToCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToAddUserToCatalogError {
            get {
                return ResourceManager.GetString("UnableToAddUserToCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToDeleteCatalogError {
            get {
                return ResourceManager.GetString("UnableToDeleteCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToDeleteLibraryItemError {
            get {
                return ResourceManager.GetString("UnableToDeleteLibraryItemError", resourceCulture);
            }
        }
        
        public static string UnableToReadCatalogError {
            get {
                return ResourceManager.GetString("UnableToReadCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToReadCatalogsError {
            get {
                return ResourceManager.GetString("UnableToReadCatalogsError", resourceCulture);
            }
        }
        
        public static string UnableToReadContentError {
            get {
                return ResourceManager.GetString("UnableToReadContentError", resourceCulture);
            }
        }
        
        public static string UnableToReadLibraryError {
            get {
                return ResourceManager.GetString("UnableToReadLibraryError", resourceCulture);
            }
        }
        
        public static string UnableToReadPlatformsError {
            get {
                return ResourceManager.GetString("UnableToReadPlatformsError", resourceCulture);
            }
        }
        
        public static string UnableToReadUsersError {
            get {
                return ResourceManager.GetString("UnableToReadUsersError", resourceCulture);
            }
        }
        
        public static string UnableToRemoveLibraryItemCatalogError {
            get {
                return ResourceManager.GetString("UnableToRemoveLibraryItemCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToRemoveUserCatalogError {
            get {
                return ResourceManager.GetString("UnableToRemoveUserCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToSaveCatalogError {
            get {
                return ResourceManager.GetString("UnableToSaveCatalogError", resourceCulture);
            }
        }
        
        public static string UnableToSaveLibraryItemError {
            get {
                return ResourceManager.GetString("UnableToSaveLibraryItemError", resourceCulture);
            }
        }
        
        public static string UnhandledExceptionOccurred {
            get {
                return ResourceManager.GetString("UnhandledExceptionOccurred", resourceCulture);
            }
        }
        
        public static string UnknownType {
            get {
                return ResourceManager.GetString("UnknownType", resourceCulture);
            }
        }
        
        public static string UsersDistinguishedNameColumnHeader {
            get {
                return ResourceManager.GetString("UsersDistinguishedNameColumnHeader", resourceCulture);
            }
        }
        
        public static string UsersNameColumnHeader {
            get {
                return ResourceManager.GetString("UsersNameColumnHeader", resourceCulture);
            }
        }
        
        public static string UserType {
            get {
                return ResourceManager.GetString("UserType", resourceCulture);
            }
        }
        
        public static string ViewButton {
            get {
                return ResourceManager.GetString("ViewButton", resourceCulture);
            }
        }
    }
}
