/*
 * Resource keys for displayed values: yes or no, command and wipe states, source names, password
 * quality levels and Wi-Fi security settings. A lookup uses only the string, so constants holding
 * the same string show the same text.
 */
namespace Mobile.WinUI
{
    public class ValueKeys
    {
        public const string Yes = "Value_Yes";
        public const string No = "Value_No";
        public const string Calculating = "Value_Calculating";
        public const string Failed = "Value_Failed";
        public const string Succeeded= "Value_Succeeded";
		public const string None = "Value_None";
		/// <summary>
		/// InProgress looks up the Value_Active entry.
		/// </summary>
		public const string InProgress = "Value_Active";
		public const string Pending = "Value_Pending";
		public const string Unknown = "Value_Unknown";
		public const string PendingWipe = "Value_PendingWipe";
		public const string Wiped = "Value_Wiped";
		public const string OK = "Value_OK";
        /// <summary>
        /// The two source names use the abbreviated strings Value_BAS and Value_AD.
        /// </summary>
        public const string BlackBerryAdministrationService = "Value_BAS";
        public const string ActiveDirectory = "Value_AD";
        /// <summary>
        /// These are display texts for the default policy's name and description.
        /// </summary>
        public const string PrettyDefaultPolicyName = "Value_PrettyDefaultPolicyName";
        public const string PrettyDefaultPolicyDescription = "Value_PrettyDefaultPolicyDescription";

        // for UI
        public const string PolicyInherit = "Value_PolicyInherit";
        public const string Last = "Value_Last";
        public const string Initialized = "Value_Initialized";
        public const string Uninitialized = "Value_Uninitialized";
        public const string ActiveDirectoryCertLocation = "Value_ActiveDirectoryCertLocation";

        public const string PasswordQualityUnspecified = "Value_PasswordQualityUnspecified";
        public const string PasswordQualitySomething = "Value_PasswordQualitySomething";
        public const string PasswordQualityNumeric = "Value_PasswordQualityNumeric";
        public const string PasswordQualityAlphabetic = "Value_PasswordQualityAlphabetic";
        public const string PasswordQualityAlphaNumeric = "Value_PasswordQualityAlphaNumeric";
        public const string PasswordQualityComplex = "Value_PasswordQualityComplex";

		/// <summary>
		/// Wi-Fi security values, each keyed separately: authentication algorithm, key management,
		/// pairwise cipher, group cipher and protocol.
		/// </summary>
		public const string AuthenticationAlgorithmLEAP = "Value_AuthenticationAlgorithmLEAP";
		public const string AuthenticationAlgorithmOpen= "Value_AuthenticationAlgorithmOpen";
		public const string AuthenticationAlgorithmShared = "Value_AuthenticationAlgorithmShared";
		/// <summary>
		/// This holds the same string as None, so the no-key-management choice shows None's text,
		/// and editing that entry changes both.
		/// </summary>
		public const string KeyManagementNone = "Value_None";
		public const string KeyManagementWPA_EAP = "Value_KeyManagementWPA_EAP";
		public const string KeyManagementWPA_PSK = "Value_KeyManagementWPA_PSK";
		public const string KeyManagementIEEE8021X = "Value_KeyManagementIEEE8021X";
		/// <summary>
		/// This is also Value_None, making three constants that share one resource entry.
		/// </summary>
		public const string PairwiseCipherNone = "Value_None";

		public const string PairwiseCipherCCMP = "Value_PairwiseCipherCCMP";
		public const string PairwiseCipherTKIP = "Value_PairwiseCipherTKIP";

		public const string GroupCipherCCMP = "Value_GroupCipherCCMP";
		public const string GroupCipherTKIP = "Value_GroupCipherTKIP";
		public const string GroupCipherWEP104= "Value_GroupCipherWEP104";
		public const string GroupCipherWEP40= "Value_GroupCipherWEP40";

		public const string ProtocolRSN = "Value_ProtocolRSN";
		public const string ProtocolWPA = "Value_ProtocolWPA";
        public const string UseCert = "Value_UseCert";
        public const string UseCreds = "Value_UseCreds";
        public const string EmailServerTypeExchange = "Value_EmailServerTypeExchange";

    }
}
