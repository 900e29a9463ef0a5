/*
 * Resource keys for message texts used in prompts, validation errors and confirmations, grouped by
 * the feature that uses them. Each DeleteN key sits beside a singular key, giving many-item and
 * one-item wording of the same prompt. Some strings differ from their constant names, and only the
 * string matters for a lookup. ItemCount's text is formatted with a number by
 * AccessPointFilterCollectionConverter.
 */
namespace Mobile.WinUI
{
    public class MessageKeys
    {
        /// <summary>
        /// Wipe prompts come in pairs, one for a list of devices and one for a single device; the
        /// cancel keys mirror each pair.
        /// </summary>
        public const string WipeFollowingDevices = "Message_WipeFollowingDevices";
        public const string CancelWipeFollowingDevices = "Message_CancelWipeFollowingDevices";

        public const string WipeDevice = "Message_WipeDevice";
        public const string CancelWipeDevice = "Message_CancelWipeDevice";

        /// <summary>
        /// These are user-based forms of the wipe prompts above, one for several users' devices and
        /// one for a single user's.
        /// </summary>
        public const string WipeFollowingUsersDevices = "Message_WipeFollowingUsersDevices";
        public const string WipeUserDevices = "Message_WipeUserDevices";

        public const string CancelWipeFollowingUsersDevices = "Message_CancelWipeFollowingUsersDevices";
        public const string CancelWipeUserDevices = "Message_CancelWipeUserDevices";

        public const string DefaultCaption = "Message_DefaultCaption";

		// Delete Messages
		public const string DeleteNDevices = "Message_DeleteNDevices";
		public const string DeleteDevice = "Message_DeleteDevice";

		public const string DeleteNPolicyAssociations = "Message_DeleteNPolicyAssociations";
		public const string DeletePolicyAssociation = "Message_DeletePolicyAssociation";
		
		public const string DeleteNCommands= "Message_DeleteNCommands";
		public const string DeleteCommand = "Message_DeleteCommand";

		/// <summary>
		/// Unlike DeleteNDevices, the plural config and policy strings have no N, so they read
		/// Message_DeleteConfigs and Message_DeletePolicies.
		/// </summary>
		public const string DeleteNConfigs= "Message_DeleteConfigs";
		public const string DeleteConfig = "Message_DeleteConfig";

		public const string DeleteNPolicies= "Message_DeletePolicies";
		public const string DeletePolicy = "Message_DeletePolicy";

		// Server Messages
		public const string ServerNameEmpty = "Message_ServerNameEmpty";
		public const string UserNameEmpty = "Message_UserNameEmpty";
		public const string DuplicateServerName = "Message_DuplicateServerName";
		public const string CantContainDomain = "Message_CantBeDomainName";
		public const string RequiresDomainName = "Message_RequiresDomainName";
        public const string InvalidServerName = "Message_InvalidServerName";
        
        // Policy Messages 
        public const string PolicyNameMustNotBeEmpty = "Message_PolicyNameMustNotBeEmpty";
        /// <summary>
        /// The string ends in PolicyNameDuplicated, without CanNot, and the config, device-type and
        /// device-model variants follow the same pattern.
        /// </summary>
        public const string PolicyNameCanNotDuplicated = "Message_PolicyNameDuplicated";
        
        // Custom Device Messages 
        public const string ConfigNameMustNotBeEmpty = "Message_ConfigNameMustNotBeEmpty";
        public const string ConfigNameCanNotDuplicated = "Message_ConfigNameDuplicated";
        public const string ConfigNameUsedInPolicies = "Message_ConfigNameUsedInPolicies";
        public const string ConfigNamesUsedInPolicies = "Message_ConfigNamesUsedInPolicies";
        public const string CertUsedInConfigs = "Message_CertUsedInConfigs";
        public const string CantDeterminePolicy = "Message_CantDeterminePolicy";
        public const string ConfigProperties = "Message_ConfigProperties";
        public const string ConfigTypeAlreadyInPolicy = "Message_ConfigTypeAlreadyInPolicy";
        /// <summary>
        /// ConfigTypeAlreadyInPolicy1 is a separate key from ConfigTypeAlreadyInPolicy and needs
        /// its own resource entry.
        /// </summary>
        public const string ConfigTypeAlreadyInPolicy1 = "Message_ConfigTypeAlreadyInPolicy1";

		// Used in DeviceTypePolicyView
		public const string PolicyInUsePrompt = "Message_PolicyInUsePrompt";
		/// <summary>
		/// These are the singular and plural forms of the in-use prompt; CannotDeleteDefaultPolicy
		/// covers the default policy on its own.
		/// </summary>
		public const string PoliciesInUsePrompt = "Message_PoliciesInUsePrompt";
		public const string CannotDeleteDefaultPolicy = "Message_CannotDeleteDefaultPolicy";

		// Used in DeviceTypePolicy PropertyPage
		public const string DeleteDeviceType = "Message_DeleteDeviceType";
		/// <summary>
		/// The message and its title are separate keys, so a box that shows both needs two lookups.
		/// </summary>
		public const string DeleteDeviceTypeTitle = "Message_DeleteDeviceTypeTitle";
		public const string DeleteDeviceTypeInUsed = "Message_DeleteDeviceTypeInUsed";
		public const string DeviceTypeNameMustNotBeEmpty = "Message_DeviceTypeNameMustNotBeEmpty";
		public const string DeviceTypeNameCanNotDuplicated = "Message_DeviceTypeNameDuplicated";

		// Used in DeviceModelPolicy PropertyPage
		public const string DeleteDeviceModel= "Message_DeleteDeviceModel";
		public const string DeleteDeviceModelInUsed = "Message_DeleteDeviceModelInUsed";
		public const string DeviceModelNameMustNotBeEmpty = "Message_DeviceModelNameMustNotBeEmpty";
		public const string DeviceModelNameCanNotDuplicated = "Message_DeviceModelNameDuplicated";

		// Used in SearchText
		public const string SearchTextNotFound = "Message_SearchTextNotFound";
		/// <summary>
		/// There are two variants of the not-found text, the second named for the case where the
		/// search cannot continue.
		/// </summary>
		public const string SearchTextNotFoundNoContinue = "Message_SearchTextNotFoundNoContinue";

		// Used in Search Dialog
		public const string InputValidEmailAddress = "Message_inputValidEmailAddress";

		// Used in Exchange
		public const string ExchangeServer2010CredientialNotExist = "Message_ExchangeServer2010CredientialNotExist";

        // Server Certificates
        public const string MustSpecifyBothCerts = "Message_MustSpecifyBothCerts";
        public const string MustSpecifyUserName = "Message_MustSpecifyUserName";

        public const string MustSpecifyAddressAndPort = "Message_MustSpecifyAddressAndPort";
        public const string MustSpecifyCredentials = "Message_MustSpecifyCredentials";

        /// <summary>
        /// The localized text is used as a String.Format pattern with the count as argument 0. It
        /// must keep a {0} placeholder for the count to appear, and a higher index such as {1}
        /// makes String.Format throw.
        /// </summary>
        public const string ItemCount = "Message_ItemCount";

        // Policy Configurations
        public const string SSIDCannotBeEmpty = "Message_SSIDCannotBeEmpty";
        public const string SecurityCannotBeOnlySpaces = "Message_SecurityCannotBeOnlySpaces";

        // User Policies
        public const string ConfigurationNotSet = "Message_ConfigurationNotSet";
        public const string ConfigurationIncorrect = "Message_ConfigurationIncorrect";

        // MDM Settings
		public const string TestCredentialsOK = "Message_TestCredentialsOK";
		/// <summary>
		/// Four keys cover the credential test: success, failure, blank input and the message
		/// title.
		/// </summary>
		public const string TestCredentialsFailed = "Message_TestCredentialsFailed";
        public const string TestCredentialsBlank = "Message_TestCredentialsBlank";
        public const string TestCredentialsTitle = "Message_TestCredentialsTitle";

        public const string DeleteServer = "Message_DeleteServer";
        public const string DeleteServerTitle = "Message_DeleteServerTitle";

        // Title format
        public const string EditDeviceTypeTitleFormat = "Title_EditDeviceTypeFormat";

        // MDM Policies
        public const string ProfileDescriptionMissing = "Title_PolicyDescriptionMissing";
    }
}
