/*
 * Represents one wiped-device command record as a row in the console list. It fills the date,
 * status, owner, device ID, OS, command owner and status-detail columns from the record and offers
 * view-log and delete actions. Initialize must run before any column, menu or delete call, because
 * all of them go through the stored services. The node is a leaf with an empty name. Deletion is
 * passed on to GetDevicesListNode, keyed by each record's command GUID, and is offered only when
 * RightCheckEditSettings allows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using Mobile.Public;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Commands
{
    internal class WipedDeviceListNode : IMobileSortedTreeListNode
    {
        #region Instance fields and methods

        private WipedDeviceUIData _wipedDeviceInfo;
        private IMobileServices _services;

        public bool SortChildren 
        { 
            get 
            { 
                return true; 
            } 
        }

        public WipedDeviceListNode(WipedDeviceUIData wipedDeviceInfo)
        {
            _wipedDeviceInfo = wipedDeviceInfo;
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        #endregion

        #region IMobileTreeListNode Members

        public string Name
        {
            get
            {
                return "";
            }
        }

        public int ImageIndex
        {
            get
            {
                return 1;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return 0;
            }
        }

        public bool ShowChildrenInTree
        {
            get
            {
                return false;
            }
        }

        public bool CanSearch
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // A wiped-device record has no children, and asking for them throws, so callers must
            // not enumerate this node.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The column keys are handed to DefaultColumnSizes.AddColumns in this array order,
        /// together with 100. GetColumnData must use these same keys for its values to land in the
        /// right columns.
        /// </summary>
        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate)
        {
            var defaultColumnNames = new[]
            {
                "Column_DateCreated", 
                "Column_Status",
                "Column_DeviceOwner",
                "Column_DeviceID",
                "Column_DeviceOS",
                "Column_CommandOwner",
                "Column_StatusDetails"
            };

            DefaultColumnSizes.AddColumns(addColumnDelegate, 100, defaultColumnNames);            
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_DateCreated", _services.GetLocalizedDateTime(_wipedDeviceInfo.CommonData.DateCommandCreated));
            addColumnDataDelegate("Column_CommandOwner", _wipedDeviceInfo.CommonData.CommandOwner);
            addColumnDataDelegate("Column_DeviceOwner", _wipedDeviceInfo.DeviceOwner);
            addColumnDataDelegate("Column_DeviceID", _wipedDeviceInfo.DeviceID);
            addColumnDataDelegate("Column_DeviceOS", _services.GetLocalizedOS(_wipedDeviceInfo.DeviceOS));            
            // The status cell combines the command state and the failed flag into one localized
            // value.
            addColumnDataDelegate("Column_Status", _services.GetLocalizedFailedValue(_wipedDeviceInfo.CommonData.CommandState, _wipedDeviceInfo.CommonData.Failed));
            // When StringData is present, the details text is a localized format string filled
            // with its parameters; for example, a format of "Error {0}" with parameter 5 gives
            // "Error 5". Without StringData the column is still set, to an empty string.
            if (_wipedDeviceInfo.CommonData.StringData != null)
            {
                string errorFormat = _services.GetLocalizedString(_wipedDeviceInfo.CommonData.StringData.ResxIdFormat);
                addColumnDataDelegate("Column_StatusDetails", string.Format(errorFormat, _wipedDeviceInfo.CommonData.StringData.ResxIdFormatParameters));
            }
            else
            {
                addColumnDataDelegate("Column_StatusDetails", "");
            }
        }

        public void EditColumnSortData(Hashtable columnSortData)
        {
            // Stores the raw DateCommandCreated under the date column's key, so the sort data
            // holds the date value rather than the localized text shown in the cell.
            columnSortData["Column_DateCreated"] = _wipedDeviceInfo.CommonData.DateCommandCreated;
        }

        public void HandleViewLog(object sender, EventArgs eventArgs)
        {
            // Acts only on event args that IsValidWinConsoleEventArgs accepts and only when at
            // least one node is selected; otherwise nothing happens. The modal dialog gets the
            // first selected node's Name, and the policies window is refreshed after the dialog
            // closes.
            WinconsoleEventArgs wceArgs = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs);
            if (wceArgs != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(wceArgs).ToArray();
                if (nodes.Length > 0)
                {
                    using (var dialog = new PoliciesForm(_services, nodes[0].Name))
                    {
                        dialog.ShowDialog();
                    }
                    _services.RefreshMobilePoliciesWindow();
                }
            }
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            // View Log is offered only when the record has an exception string or log data. Delete
            // is offered only when RightCheckEditSettings passes, the same check that
            // DeleteSupported returns.
            if (!string.IsNullOrEmpty(_wipedDeviceInfo.CommonData.ExceptionString) || _wipedDeviceInfo.CommonData.HasLogData)
            {
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewLog"), HandleViewLog, true, true, false);
            }
            if (_services.RightCheckEditSettings())
            {
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"), HandleDelete, true, true, false);
            }            
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }

        public bool DeleteSupported()
        {
            return _services.RightCheckEditSettings();
        }

        public void HandleDelete(object sender, EventArgs eventArgs)
        {
            // Serves as the menu entry point: it resolves the selected nodes from the console
            // event and, if there are any, hands them to the array overload.
            WinconsoleEventArgs wceArgs = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs);
            if (wceArgs != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(wceArgs);
                if (nodes.Length > 0)
                {
                    HandleDelete(nodes);
                }
            }
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // The selector casts each node with as, so every node passed must be a
            // WipedDeviceListNode. The shared delete routine receives the command GUID of each
            // one.
            GetDevicesListNode.HandleDelete(nodes, _services, (node) => (node as WipedDeviceListNode)._wipedDeviceInfo.CommonData.CommandGuid);
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }

        #endregion
   }

}
