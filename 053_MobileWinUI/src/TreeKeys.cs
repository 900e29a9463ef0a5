/*
 * Resource keys for the names of mobility tree nodes. Each string uses the TreeNode_ prefix that
 * MobilePolicyTreeKeys also uses, so both classes share one key space and a new key must not
 * repeat a string from either. The blank lines only group related keys; a lookup uses the strings,
 * not the constant names.
 */
namespace Mobile.WinUI
{
    public class TreeKeys
    {
		public const string MobilityTopNode = "TreeNode_MobilityTopNode";

        public const string AllDevicesTopNode = "TreeNode_AllDevicesTopNode";
		public const string GetDevices = "TreeNode_GetDevices";
		public const string CommandHistory = "TreeNode_CommandHistory";
		public const string WipeDevice = "TreeNode_WipeDevice";

        public const string UserTopNode = "TreeNode_UserTopNode";
        public const string RecentlyDiscovered = "TreeNode_RecentlyDiscovered";
        public const string BlackberryServer = "TreeNode_BlackberryServer";
        public const string Exchange2007Server = "TreeNode_Exchange2007Server";
        public const string Exchange2010Server = "TreeNode_Exchange2010Server";
        public const string WipedDevices = "TreeNode_WipedDevices";

        public const string NotOwnedDevices = "TreeNode_NotOwnedDevices";
        public const string WipePendingDevices = "TreeNode_WipePendingDevices";

		public const string Devices = "TreeNode_Devices";
		public const string Options = "TreeNode_Options";
        public const string Discovery = "TreeNode_Discovery";

        public const string iOS = "TreeNode_iOS";
        public const string Connections = "TreeNode_Connections";

        public const string MDMSettings = "TreeNode_MDMSettings";
    }
}
