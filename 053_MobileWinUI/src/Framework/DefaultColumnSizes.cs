/*
 * Holds preset pixel widths for known list column resource keys and adds columns through a
 * caller's delegate, falling back to a caller-given width for any key not in the table.
 */
using System.Collections.Generic;

namespace Mobile.WinUI.Framework
{
    public class DefaultColumnSizes
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, int> _sizes;

        static DefaultColumnSizes()
        {
            _sizes = new Dictionary<string, int>
                         {
                             {"Column_DateCreated", 180},
                             {"Column_DeviceOwner", 150},
                             {"Column_Model", 150},
                             {"Column_DeviceID", 150},
                             {"Column_DeviceOS", 100},
                             {"Column_CommandOwner", 150},
                             {"Column_Status", 100},
                             {"Column_StatusDetails", 200},
                             {"Column_LastSyncTime", 150},
                             {"Column_ServerName", 100},
                             {"Column_ServerType", 150},
                             {"Column_PhoneNumber", 100},
                             {"Column_NumberDevicesDiscovered", 130},
                             {"Column_MobileCarrier", 130},
                             {"Column_ConfigurationType", 300},
                             {"Column_ConfigurationSource", 150}
                         };
        }

        /// <summary>
        /// Columns are added in the order of columnIds, duplicates included. For example, with
        /// defaultWidth 120, Column_Model is added at 150 and an unknown key at 120. Keys must
        /// match exactly, since the dictionary uses the default case-sensitive string comparer.
        /// </summary>
        public static void AddColumns(AddColumnDelegate addColumnDelegate, int defaultWidth, string[] columnIds)
        {
            foreach (var columnId in columnIds)
            {
                int width = defaultWidth;
                if (_sizes.ContainsKey(columnId))
                {
                    width = _sizes[columnId];
                }
                addColumnDelegate(columnId, width);
            }
        }
    }
}
