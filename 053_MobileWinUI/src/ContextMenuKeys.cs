/*
 * Resource keys for context-menu item texts, with the device command texts in the second block. A
 * lookup uses each constant's string, so two constants holding the same string resolve to the same
 * text.
 */
namespace Mobile.WinUI
{
	public class ContextMenuKeys
	{
		public const string CancelWipe = "ContextMenu_CancelWipe";
		public const string RemovePartnership = "ContextMenu_RemovePartnership";
		public const string Properties = "ContextMenu_Properties";
		public const string Open = "ContextMenu_Open";
		public const string Delete = "ContextMenu_Delete";
		public const string ViewLog = "ContextMenu_ViewLog";
		public const string ChangePolicy = "ContextMenu_ChangePolicy";
        public const string EditPolicy = "ContextMenu_EditPolicy";
        public const string ViewPayloads = "ContextMenu_ViewPayloads";
        public const string ViewSelmelinPayloads = "ContextMenu_ViewSelmelinPayloads";
        public const string ViewAssignments = "ContextMenu_ViewAssignments";
        public const string ViewPolicies = "ContextMenu_ViewPolicies";
        /// <summary>
        /// NewADSource and SetDefault map to shorter strings than their constant names suggest.
        /// </summary>
        public const string NewADSource = "ContextMenu_ADSource";
        public const string SetDefault = "ContextMenu_Default";
		public const string ContextMenuScanNow = "ContextMenu_ScanNow";
        /// <summary>
        /// Wipe and ContextMenuWipe hold the same string, so editing that resource entry changes
        /// both menu texts.
        /// </summary>
        public const string Wipe = "ContextMenu_Wipe";
        public const string WipeEAS = "ContextMenu_Wipe_EAS";
        public const string WipeBES = "ContextMenu_Wipe_BES";
        public const string UnblockEAS = "ContextMenu_Unblock_EAS";

		// Device Context Menu Strings
		public const string ContextMenuWipe = "ContextMenu_Wipe";
		public const string ContextMenuLock = "ContextMenu_Lock";
		public const string ContextMenuUnlock = "ContextMenu_Unlock";
	    public const string ContextMenuForceCheckin = "ContextMenu_ForceCheckin";
	    public const string ContextMenuUnmanage = "ContextMenu_Unmanage";
	    /// <summary>
	    /// The string is spelled UpdatePolices, and the resource entry must use that spelling
	    /// rather than the constant's name.
	    /// </summary>
	    public const string ContextMenu_UpdatePolicies = "ContextMenu_UpdatePolices";
	    public const string ContextMenu_RemovePasscode = "ContextMenu_RemovePasscode";
	    public const string ContextMenu_ResetPasscode = "ContextMenu_ResetPasscode";
        public const string ContextMenu_ResetAgent = "ContextMenu_ResetAgent";
	}
}
