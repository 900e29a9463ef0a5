/*
 * Collects the localized strings and fixed defaults shared by the return code mapping helpers.
 * Each string property calls L10n.GetString on every access rather than caching, so it always
 * reflects the current localization.
 */
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class SharedResources
    {
		public static string SuccessString { get { return L10n.GetString("Value.AddReturnCodeMappingSuccess"); } }
        public static string FailedString { get { return L10n.GetString("Value.AddReturnCodeMappingFailed"); } }

        /// <summary>
        /// Fixed per-type defaults with distinct values, returned as plain ints.
        /// </summary>
        public static int DefaultMSI { get { return 1; } }
        public static int DefaultOther { get { return 2; } }
        public static int DefaultPowerShell { get { return 3; } }

		/// <summary>
		/// Implicit numbering makes MSI 1, PowerShell 2 and Other 3.
		/// </summary>
		public enum ComboboxFilterType { All = 0, MSI, PowerShell, Other,
			// 036's names: the template types its dialogs filter by (all three types for MSIandOTHER).
			eAll = All, eMSI = MSI, ePowerShell = PowerShell, eOther = Other, MSIandOTHER = All, POWERSHELL = PowerShell, OTHER = Other,
			// The filters of the new-template dialog: every type for software delivery, the other
			// (non-MSI) templates for inventory scans and patch updates.
			FILTER_FOR_SOFTWARE_DELIVERY = All, FILTER_FOR_INVENTORY = Other, FILTER_FOR_PATCHES_UPDATES = Other };

		public static string FilterTypeAll { get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypeAll"); } }
		public static string FilterTypeMSI { get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypeMSI"); } }
		public static string FilterTypePowerShell { get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypePowerShell"); } }
		public static string FilterTypeOther { get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypeOther"); } }
	}
}
