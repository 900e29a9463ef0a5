/*
 * Converts return code mapping values to and from their localized text. It maps success and
 * failure state strings to numeric codes and back, builds and splits range text in "from:to" form,
 * and maps package types to filter names. Comparisons use the SharedResources strings, so results
 * follow the current localization.
 */
using System;

using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class RCHelpers
	{
		public static int MapStateToCode(string strState)
		{
			int iRet = -1;

			if(string.IsNullOrEmpty(strState)) return iRet;

            // A case-insensitive match against the localized success text gives 2. Any other
            // non-empty text gives 3, while null or empty text gives -1.
            if (strState.ToLower() == SharedResources.SuccessString.ToLower())
				iRet = 2;
			else
				iRet = 3;

			return iRet;
		}

		public static string MapCodeToState(int state)
		{
			// Only 2 maps to the success text; 3, -1 and every other value map to the failed text.
			if (2 == state)
				return SharedResources.SuccessString;
			
			return SharedResources.FailedString;
		}

		public static bool IsRangeSelection(string strRetCode)
		{
			if(string.IsNullOrEmpty(strRetCode)) return false;
			return strRetCode.Contains(":");
		}

		public static string[] SplitRange(string strRetCode)
		{
			// Returns null for text with no colon, so callers must check IsRangeSelection first.
			if(!IsRangeSelection(strRetCode)) return null;
			return strRetCode.Split(':');
		}

		public static int ParseValue(string strValue)
		{
			int iVal = 0;
			try
			{
				// Int16.Parse limits values to -32768..32767. For example, "40000" throws an
				// OverflowException that reaches the caller.
				iVal = Int16.Parse(strValue);
			}
			catch(Exception ex)
			{
				throw ex;
			}

			return iVal;
		}

		public static string FormatRangeField(InternalReturnCodeMappingItem item)
		{
			if (item == null) return string.Empty;
			// Example: RangeFrom 5 and RangeTo 10 give "5:10".
			return String.Format("{0}:{1}", item.RangeFrom.ToString(), item.RangeTo.ToString());
		}

		public static string FormatRangeField(int from, int to)
		{
			InternalReturnCodeMappingItem workingReturnCode = InternalReturnCodeMappingItem.GetInstance();
			workingReturnCode.RangeFrom = from; workingReturnCode.RangeTo = to;

			return FormatRangeField(workingReturnCode);
		}
		public static TYPES FilterTypeToPackageType(string filterType)
		{
			// The comparison is exact and case-sensitive; the All text and any unknown text fall
			// through to GENERIC_EXE.
			if(filterType == SharedResources.FilterTypeMSI)
				return TYPES.MSI;
			else if(filterType == SharedResources.FilterTypePowerShell)
				return TYPES.POWERSHELL;
			else
				return TYPES.GENERIC_EXE;
		}
		public static string PackageTypeToFilterType(TYPES type)
		{
			switch(type)
			{
				case TYPES.ALL:
					return SharedResources.FilterTypeAll;
				case TYPES.MSI:
					return SharedResources.FilterTypeMSI;
				case TYPES.POWERSHELL:
					return SharedResources.FilterTypePowerShell;
				// GENERIC_EXE and any other type map to the Other text, which
				// FilterTypeToPackageType turns back into GENERIC_EXE.
				default:
					return SharedResources.FilterTypeOther;
			}
		}
		public static SharedResources.ComboboxFilterType FilterTypeToCombaboxFilterType(string filterType)
		{
			// Null is treated the same as the All text.
			if(filterType == null || filterType == SharedResources.FilterTypeAll)
				return SharedResources.ComboboxFilterType.All;
			else if(filterType == SharedResources.FilterTypeMSI)
				return SharedResources.ComboboxFilterType.MSI;
			else if(filterType == SharedResources.FilterTypePowerShell)
				return SharedResources.ComboboxFilterType.PowerShell;
			else
				return SharedResources.ComboboxFilterType.Other;
		}
	}
}
