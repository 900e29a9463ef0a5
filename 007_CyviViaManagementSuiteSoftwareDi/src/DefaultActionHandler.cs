/*
 * Maps the localized success and failure texts to MACSTATUS values and back. The map is built
 * lazily on first use and kept per instance. GetInstance creates a new instance on every call, so
 * nothing is shared between callers.
 */
using System.Collections.Generic;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class DefaultActionHandler
	{
		protected Dictionary<string, MACSTATUS> DefaultActionMap
		{
			get
			{
				if(_defaultActionMap == null)
				{
					_defaultActionMap = new Dictionary<string, MACSTATUS>();
					_defaultActionMap.Add(SharedResources.SuccessString, MACSTATUS.Success);
					// The two localized strings must differ, since Dictionary.Add throws on a
					// duplicate key.
					_defaultActionMap.Add(SharedResources.FailedString, MACSTATUS.Failure);
				}
				return _defaultActionMap;
			}
		}

		public static DefaultActionHandler GetInstance()
		{
			return new DefaultActionHandler();
		}

		public MACSTATUS GetDefaultActionByString(string state)
		{
			// Unrecognized text gives Unknown instead of throwing.
			if(!DefaultActionMap.ContainsKey(state)) return MACSTATUS.Unknown;
		
			return DefaultActionMap[state];
		}

		public string GetDefaultActionFromStatus(MACSTATUS status)
		{
			foreach(KeyValuePair<string, MACSTATUS> kvp in DefaultActionMap)
			{
				if(kvp.Value == status)
				{
					return kvp.Key;
				}
			}
			return string.Empty;
		}

		public MACSTATUS GetDefaultActionFromInt(int macStatus)
		{
			// Every integer other than the value of MACSTATUS.Success becomes Failure, including
			// the value of Unknown.
			MACSTATUS status = MACSTATUS.Failure;

			if (macStatus == (int)MACSTATUS.Success) status = MACSTATUS.Success;

            return status;
		}

		private DefaultActionHandler()
		{
		}

		private Dictionary<string, MACSTATUS> _defaultActionMap;
	}
}
