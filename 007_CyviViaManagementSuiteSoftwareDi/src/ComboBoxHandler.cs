/*
 * Pairs the localized success and failure texts with ComboValueTypes (Success 0, Failed 1) for a
 * two-entry choice and converts in both directions. The dictionary is built lazily per instance,
 * and instances come only from GetInstance.
 */
using System.Collections.Generic;

using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class ComboBoxHandler
	{
		private Dictionary<string, ComboValueTypes> _comboBoxValues;

		public enum ComboValueTypes { Success = 0, Failed };

		public Dictionary<string, ComboValueTypes> ComboBoxValues
		{
			get
			{
				if(_comboBoxValues == null)
				{
					_comboBoxValues = new Dictionary<string,ComboValueTypes>();
					_comboBoxValues.Add(SharedResources.SuccessString, ComboValueTypes.Success);
					_comboBoxValues.Add(SharedResources.FailedString, ComboValueTypes.Failed);
				}
				return _comboBoxValues;
			}
		}

		public int SuccessValue
		{
			get
			{
                // Always 0, because Success is the first enum member.
                return (int)GetValue(SharedResources.SuccessString);
			}
		}

		public string SuccessKey
		{
			get
			{
				return GetString(ComboValueTypes.Success);
			}
		}

		public int FailedValue
		{
			get
			{
				return (int)GetValue(SharedResources.FailedString);
			}
		}

		public string FailedKey
		{
			get
			{
				return GetString(ComboValueTypes.Failed);
			}
		}

		public static ComboBoxHandler GetInstance()
		{
			return new ComboBoxHandler();
		}

		/// <summary>
		/// Text that is not one of the two localized strings makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public int ValueFromString(string s)
		{
			return (int)GetValue(s);
		}

		private ComboBoxHandler()
		{
		}

		private string GetString(ComboValueTypes value)
		{
			// Searches the two entries in turn; a value that is not present gives an empty string.
			foreach(KeyValuePair<string,ComboValueTypes> kvp in ComboBoxValues)
			{
				if(kvp.Value == value)
				{
					return kvp.Key;
				}
			}
			return string.Empty;
		}

		private ComboValueTypes GetValue(string s)
		{
			return ComboBoxValues[s];
		}
    }
}
