/*
 * Shows one mobile device as a leaf row in the console tree list, taking column text, sort keys
 * and icon from the DeviceUIData given to the constructor. Localization, rights checks, dialogs
 * and the MobileWS web service are all reached through the IMobileServices set by Initialize, so
 * Initialize must run before columns or menus are built. Menu handlers expand a click into the
 * whole selection through GetTreeNodes and cast each node back to DeviceListNode to read its data,
 * so one click can act on many devices. Extra commands can be fetched over HTTP from the device's
 * command server, with built-in wipe and unblock items used when none are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.Localization;
using Mobile.Public;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using Mobile.Business;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.UserTree
{
    public class DeviceListNode : IMobileSortedTreeListNode
    {
        /// <summary>
        /// Set only by Initialize and null until then; nearly every member dereferences it.
        /// </summary>
        IMobileServices _services;

        /// <summary>
        /// Snapshot of this row's device; handlers also read this field directly on other selected
        /// nodes after casting them.
        /// </summary>
        DeviceUIData _data;
        ILog _log = LogForNet.GetLogger("Mobile.ContextMenu");

        public bool SortChildren
        {
            get { return true; }
        }

        public  DeviceListNode(DeviceUIData data)
        {
            _data = data;
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        /// <summary>
        /// The DeviceID doubles as the display name, which is also what the single-device delete
        /// confirmation shows.
        /// </summary>
        public string Name
        {
            get { return _data.DeviceID; }
        }

        /// <summary>
        /// Computed on each read from the device's OS and type, e.g. an ios Tablet gives 8 (IPad).
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return FindImageIndex();
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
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

        /// <summary>
        /// Returns null rather than an empty sequence, since a device row has no children.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            return null;
        }

        /// <summary>
        /// Pushes one value per column keyed by resource id. OS, sync time, server type and wipe
        /// state are localized through _services; the other values are passed as stored. The keys
        /// are the same ids that AddDefaultColumns registers.
        /// </summary>
        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_DeviceOwner", _data.Owner);
            addColumnDataDelegate("Column_Model", _data.Model);
            addColumnDataDelegate("Column_DeviceOS", _services.GetLocalizedOS(_data.OS));
            addColumnDataDelegate("Column_LastSyncTime", _services.GetLocalizedDateTime(_data.LastSyncTime));
            addColumnDataDelegate("Column_ServerType", _services.GetLocalizedServerType(_data.ServerType));
            addColumnDataDelegate("Column_PhoneNumber", _data.PhoneNumber);
            addColumnDataDelegate("Column_DeviceID", _data.DeviceID);
            addColumnDataDelegate("Column_MobileCarrier", _data.Carrier);
            addColumnDataDelegate("Column_Status", _services.GetLocalizedWipeState(_data.WipeState));
        }

        /// <summary>
        /// Only the sync time entry is written; other entries in the table are left as they are.
        /// </summary>
        public void EditColumnSortData(System.Collections.Hashtable columnSortData)
        {
            // Set it up so that the "lastsynctime" column gets sorted by datetime instead of by string
            columnSortData["Column_LastSyncTime"] = _data.LastSyncTime;
        }

        /// <summary>
        /// Builds the column ids in display order, with the owner column first only when showOwner
        /// is true, so showOwner false gives 8 columns and true gives 9. Every column gets the same
        /// width of 100. DeviceID comes before PhoneNumber here although GetColumnData supplies
        /// them the other way round, which works because values are matched by key.
        /// </summary>
        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showOwner)
        {
            List<string> resourceIds = new List<string>();
            if (showOwner)
                resourceIds.Add("Column_DeviceOwner");

            resourceIds.Add("Column_Model");
            resourceIds.Add("Column_DeviceOS");
            resourceIds.Add("Column_LastSyncTime");
            resourceIds.Add("Column_ServerType");
            resourceIds.Add("Column_DeviceID");
            resourceIds.Add("Column_PhoneNumber");
            resourceIds.Add("Column_MobileCarrier");
            resourceIds.Add("Column_Status");

            DefaultColumnSizes.AddColumns(addColumnDelegate, 100, resourceIds.ToArray());
        }

        /// <summary>
        /// Adds nothing per node; in this class the static AddDefaultColumns is what registers
        /// columns.
        /// </summary>
        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }
        /// <summary>
        /// Depends only on the user's delete right, not on the device's state.
        /// </summary>
        public bool DeleteSupported()
        {
            return _services.RightCheckDeleteDevice();
        }

        /// <summary>
        /// Menu-event entry point: expands the event into every selected node and runs the array
        /// overload, which confirms before deleting; an invalid event or an empty selection does
        /// nothing.
        /// </summary>
        public void HandleDelete(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e).ToArray();
                if (nodes.Length > 0)
                {
                    HandleDelete(nodes);
                }
            }
        }

        /// <summary>
        /// Device-specific items come first, then Properties, which is made the default item by
        /// passing the identical prefixed string, then Delete only when the user holds the delete
        /// right.
        /// </summary>
        public void GetContextMenuItems(CyviVia.ManagementSuite.WinConsole.WinConsoleContextMenu menu)
        {
            AddDeviceSpecificContextMenuItems(menu, _data.DeviceID);

            string propertiesString = "@" + _services.GetLocalizedString("ContextMenu_Properties");
            menu.Add(propertiesString, 
                new System.EventHandler(this.HandleProperties), true, true, false);

            menu.DefaultItem = menu.Find(propertiesString);

            if (_services.RightCheckDeleteDevice())
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"),
                    new System.EventHandler(this.HandleDelete), true, true, false);
        }

        /// <summary>
        /// Picks the confirmation text by count: one node formats its Name into
        /// Message_DeleteDevice, while three selected rows format the number 3 into
        /// Message_DeleteNDevices. Only a Yes answer sends all their Computer_Idn values in one
        /// DeleteMobileDevices call and then refreshes the window.
        /// </summary>
        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            string messageString;
            if (nodes.Length == 1)
            {
                string messageFormat = _services.GetLocalizedString("Message_DeleteDevice");
                messageString = string.Format(messageFormat, nodes[0].Name);
            }
            else
            {
                string messageFormat = _services.GetLocalizedString("Message_DeleteNDevices");
                messageString = string.Format(messageFormat, nodes.Length);
            }

            if (System.Windows.Forms.DialogResult.Yes ==
                _services.MessageBox(
                    messageString,
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question))
            {
                // Deferred query; it runs when ToArray is called on the next line.
                var computerIdns = from node in nodes select (node as Mobile.WinUI.UserTree.DeviceListNode)._data.Computer_Idn;
            
                _services.GetMobileWSInstance().DeleteMobileDevices(computerIdns.ToArray());
                _services.RefreshWindow();
            }
        }

        #region ContextMenu
        /// <summary>
        /// Result of GetWipeMenuState: which single built-in wipe-related item, if any, the
        /// fallback menu shows.
        /// </summary>
        public enum MenuChoice
        {
            None,
            EASWipe,
            BESWipe,
            CancelWipe,
            RemovePartnership
        }

        /// <summary>
        /// Shared by the EAS and BES wipe items; the server type only changes the label, and the
        /// same wipe request is sent.
        /// </summary>
        void ShowWipeMessageHandler(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e);
                ShowWipeMessage(nodes, true);
            }
        }

        void ShowCancelWipeMessageHandler(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e);
                ShowWipeMessage(nodes, false);
            }
        }

        void ShowRemovePartnershipMessageHandler(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e);
                ShowRemovePartnershipMessage(nodes);
            }
        }

        /// <summary>
        /// Binds one command-server menu entry (label id, operation id, destructive flag) to a
        /// click handler; a new instance is made per entry each time the menu is built.
        /// </summary>
        public class ContextMenuMap
        {
            /// <summary>
            /// JSON body for ExecuteRightClickMenu; with no Name on DataMember, the lowercase
            /// property names are written as the JSON field names.
            /// </summary>
            [DataContract]
            public class ExecuteRightClickMembers
            {
                [DataMember]
                public int operationId { get; set; }
                [DataMember]
                public string deviceId { get; set; }
            }

            IMobileServices m_services;
            public string m_itemName;
            /// <summary>
            /// Operation id from the command server, posted back unchanged when the item is
            /// clicked.
            /// </summary>
            public int m_itemContext;
            /// <summary>
            /// When true, the handler needs OK from ShowActionDialog before posting anything.
            /// </summary>
            public bool m_destructive;

            ILog _log = LogForNet.GetLogger("Mobile.ContextMenu");

            public ContextMenuMap(string itemName, int itemContext, bool destructive, IMobileServices services)
            {
                m_itemName = itemName;
                m_itemContext = itemContext;
                m_destructive = destructive;
                m_services = services;
            }

            /// <summary>
            /// Serializes the operation id and device id to JSON and posts it to the
            /// ExecuteRightClickMenu endpoint of that device's command server. UploadStringAsync
            /// returns once the upload has started, so the catch covers errors raised while
            /// building or starting the request; those are shown in a message box and logged.
            /// </summary>
            private void PostRightClickOption(string deviceIdentity)
            {
                try
                {
                    string uri = string.Format("{0}/ExecuteRightClickMenu", MDMDeviceCommandServer.GetMDMCommandServer(deviceIdentity));
                    WebClient c = new WebClient();
                    c.Headers["Content-type"] = "application/text";
                    ExecuteRightClickMembers post = new ExecuteRightClickMembers();
                    post.operationId = m_itemContext;
                    post.deviceId = deviceIdentity;
                    DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(ExecuteRightClickMembers));
                    MemoryStream m = new MemoryStream();
                    s.WriteObject(m, post);
                    // ToArray holds exactly the bytes written, so the whole JSON text is decoded.
                    string jsonString = Encoding.UTF8.GetString(m.ToArray(), 0, (int)m.Length);
                    c.UploadStringCompleted += (o, args) =>
                    {
                        if (args.Error != null)
                        {
                            MessageBox.Show(args.Error.Message);
                            _log.FatalFormat("Executing a right click {1} option failed for device {2} : {0}", args.Error.ToString(), m_itemContext, deviceIdentity);
                        }
                    };
                    c.UploadStringAsync(new Uri(uri), jsonString);
                }
                catch (System.Exception x)
                {
                    MessageBox.Show(x.Message);
                    _log.FatalFormat("Executing a right click {1} option failed for device {2} : {0}", x.ToString(), m_itemContext, deviceIdentity);
                }
            }

            /// <summary>
            /// Logs every call, but acts only when bFirstHandler is set, and then handles the whole
            /// selection from GetTreeNodes itself. Non-destructive commands are posted straight
            /// away; destructive ones need OK from ShowActionDialog over all selected devices. Each
            /// device is then posted separately, to its own command server.
            /// </summary>
            public void Handler(object sender, EventArgs eventArgs)
            {
                CyviVia.ManagementSuite.WinConsole.WinconsoleEventArgs e = eventArgs as CyviVia.ManagementSuite.WinConsole.WinconsoleEventArgs;
                if (e != null && e.Nodes != null)
                    RollingLog.Log("DeviceListNode:ContextMenuMap:Handler: {0},{1},{2},{3}", m_itemName, m_itemContext, m_destructive, e.Nodes[0].GetType());
                if (e != null && e.bFirstHandler && e.Nodes != null)
                {
                    IMobileWebService ws = m_services.GetMobileWSInstance();
                    IMobileTreeListNode[] nodes = null;
                    nodes = m_services.GetTreeNodes(e);
                    DeviceUIData[] devices = nodes.Select((node) => (node as DeviceListNode)._data).ToArray();
                    if (!m_destructive || System.Windows.Forms.DialogResult.OK == m_services.ShowActionDialog(devices))
                    {
                        foreach (DeviceUIData device in devices)
                            PostRightClickOption(device.DeviceID);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a GET to the device's command server and deserializes a dictionary from label
        /// resource id to a pair of operation id and destructive flag. Any failure, whether
        /// network, an HTTP error status raised by GetResponse, or bad JSON, is logged and becomes
        /// null.
        /// </summary>
        private Dictionary<string, KeyValuePair<int, bool>> GetRightClickOptionsFromSelmelin(string deviceIdentity)
        {
            Dictionary<string, KeyValuePair<int, bool>> JsonParse;
            try
            {
                string uri = string.Format("{0}/GetRightClickMenu?deviceId={1}", MDMDeviceCommandServer.GetMDMCommandServer(deviceIdentity), deviceIdentity);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream resStream = response.GetResponseStream())
                {
                    DataContractJsonSerializer mySer = new DataContractJsonSerializer(typeof(Dictionary<string, KeyValuePair<int, bool>>));
                    JsonParse = mySer.ReadObject(resStream) as Dictionary<string, KeyValuePair<int, bool>>;
                    resStream.Close();
                    response.Close();
                }
            }
            catch (System.Exception x)
            {
                _log.FatalFormat("Getting a right click options failed for device {1} : {0}", x.ToString(), deviceIdentity);
                JsonParse = null;
            }
            return JsonParse;
        }

        /// <summary>
        /// Command-server items are built only for the server type checked below, and only when the
        /// user has the wipe right and the fetch returned entries. When any entry comes back, the
        /// built-in wipe and unblock items are left out entirely; when the result is null or empty,
        /// or the right is missing, rightClickValid stays false and the built-in items are added
        /// instead. The deviceId argument drives the server query, while the server type and wipe
        /// state come from this node's _data.
        /// </summary>
        public void AddDeviceSpecificContextMenuItems(WinConsoleContextMenu menu, string deviceId)
        {
            bool rightClickValid = false;

            // For Selmelin users only, don't bother for other server types.
            if (_data.ServerType == ServerTypes.MDM)
            {
                Dictionary<string, KeyValuePair<int, bool>> options = GetRightClickOptionsFromSelmelin(deviceId);
                if (_services.RightCheckWipeDevice() && options != null)
                {
                    // An empty dictionary leaves rightClickValid false, so it is handled the same
                    // way as a failed fetch.
                    rightClickValid = options.Count != 0;
                    foreach (KeyValuePair<string, KeyValuePair<int, bool>> map in options)
                    {
                        // The key serves as both the resource id for the localized label and the
                        // name logged by the handler; Value.Key is the operation id and
                        // Value.Value is the destructive flag.
                        ContextMenuMap c = new ContextMenuMap(map.Key, map.Value.Key, map.Value.Value, _services);
                        menu.Add("@" + _services.GetLocalizedString(map.Key),
                            new System.EventHandler(c.Handler),
                            true, true, false, false);
                    }
                }               
            }

            // fall back to device wipe operations
            if (!rightClickValid)
            {
                MenuChoice menuChoice = GetWipeMenuState();

                // At most one built-in item is added; EAS and BES wipe differ only in their label.
                switch (menuChoice)
                {
                    case MenuChoice.EASWipe:
                        menu.Add("@" + _services.GetLocalizedString("ContextMenu_Wipe_EAS"),
                            new System.EventHandler(this.ShowWipeMessageHandler),
                            true, true, false, false);
                        break;
                    case MenuChoice.BESWipe:
                        menu.Add("@" + _services.GetLocalizedString("ContextMenu_Wipe_BES"),
                            new System.EventHandler(this.ShowWipeMessageHandler),
                            true, true, false, false);
                        break;
                    case MenuChoice.RemovePartnership:
                        menu.Add("@" + _services.GetLocalizedString("ContextMenu_RemovePartnership"),
                            new System.EventHandler(this.ShowRemovePartnershipMessageHandler),
                            true, true, false, false);
                        break;
                    case MenuChoice.CancelWipe:
                        menu.Add("@" + _services.GetLocalizedString("ContextMenu_CancelWipe"),
                            new System.EventHandler(this.ShowCancelWipeMessageHandler),
                            true, true, false, false);
                        break;
                    case MenuChoice.None:
                    default:
                        break;
                }

                // Don't show unblock menu item if the block type is EnumBlockType.Block
                if (_services.GetMobileWSInstance().GetBlockType().CompareTo(EnumBlockType.Block.ToString()) != 0)
                    menu.Add("@" + _services.GetLocalizedString("ContextMenu_Unblock_EAS"),
                             new System.EventHandler(this.UnblockHandler), true, true, false, false);
            }
        }

        /// <summary>
        /// Unblocks each selected device by Computer_Idn, one web service call at a time. The first
        /// exception ends the loop, so earlier devices stay unblocked, later ones are not tried,
        /// and the full exception text is shown.
        /// </summary>
        void UnblockHandler(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e);
                var devices = (from node in nodes select (node as Mobile.WinUI.UserTree.DeviceListNode)._data).ToArray();
                var ceptDevices = (from device in devices select device.Computer_Idn).ToArray();
                try
                {
                    for (int i = 0; i < ceptDevices.Length; i++)
                    {
                        _services.GetMobileWSInstance().UnblockDevice(ceptDevices[i]);
                    }
                }
                catch (Exception ex)
                {
                    _services.MessageBox(ex.ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Works in priority order: no wipe right or a Stolen device gives None. With NoWipe,
        /// ExchangeServer and IPhone give EASWipe and BlackberryServer gives BESWipe. For
        /// ExchangeServer and IPhone, WipeBlocked gives RemovePartnership and BeingWiped gives
        /// CancelWipe. Every other combination gives None, e.g. a BlackberryServer device that is
        /// BeingWiped.
        /// </summary>
        public MenuChoice GetWipeMenuState()
        {
            // Need to have the right to wipe a device to see this menu.
            if (!_services.RightCheckWipeDevice())
                return MenuChoice.None;

            // Can't wipe stolen devices.
            if (_data.Ownership == DeviceOwnership.Stolen)
                return MenuChoice.None;

            // See if we have to give the option to do a fresh wipe on this device.
            if (_data.WipeState == DeviceWipeState.None)
            {
                // A NoWipe device on any other server type falls through to the checks below,
                // which also return None for it.
                if (_data.ServerType == ServerTypes.Exchange || _data.ServerType == ServerTypes.MDM)
                    return MenuChoice.EASWipe;
                else if (_data.ServerType == ServerTypes.BES)
                    return MenuChoice.BESWipe;
            }

            // Otherwise... see if we need to give the cancel option.
            if (_data.ServerType == ServerTypes.Exchange || _data.ServerType == ServerTypes.MDM)
            {
                if (_data.WipeState == DeviceWipeState.PendingWipe || _data.WipeState == DeviceWipeState.WipeBlocked)
                {
                    if (_data.WipeState == DeviceWipeState.WipeBlocked)
                        return MenuChoice.RemovePartnership;
                    else
                        return MenuChoice.CancelWipe;
                }
            }

            return MenuChoice.None;
        }

        /// <summary>
        /// Turns the selection into device data for the dialog and Computer_Idn values for the
        /// request; isWipe chooses a wipe or a cancel-wipe request, and nothing is sent unless the
        /// dialog returns OK.
        /// </summary>
        void ShowWipeMessage(IMobileTreeListNode[] nodes, bool isWipe)
        {
            DeviceUIData[] datas = nodes.Select((node) => (node as DeviceListNode)._data).ToArray();
            var computerIdns = (from data in datas select data.Computer_Idn).ToArray();

            if (isWipe)
            {
                if (DialogResult.OK == _services.ShowWipeDialog(datas))
                {
                    _services.GetMobileWSInstance().PushWipeDeviceRequestUsingComputerIdns(computerIdns);
                }
            }
            else
            {
                if (DialogResult.OK == _services.ShowCancelWipeDialog(datas))
                {
                    _services.GetMobileWSInstance().PushCancelWipeDeviceRequestUsingComputerIdns(computerIdns);
                }
            }
        }

        /// <summary>
        /// Sends one remove-partnership request covering every selected Computer_Idn once the
        /// dialog returns OK.
        /// </summary>
        void ShowRemovePartnershipMessage(IMobileTreeListNode[] nodes)
        {
            DeviceUIData[] datas = nodes.Select((node) => (node as DeviceListNode)._data).ToArray();
            var computerIdns = (from data in datas select data.Computer_Idn).ToArray();

            if (DialogResult.OK == _services.ShowCancelWipeDialog(datas))
            {
                _services.GetMobileWSInstance().PushRemovePartnershipRequestUsingComputerIdns(computerIdns);
            }
        }
        #endregion

        #region Menu_Properties
        /// <summary>
        /// Tells callers apart by reference comparison with EventArgs.Empty: that exact instance
        /// means a direct call on this node, and anything else is treated as a console menu event.
        /// </summary>
        public void HandleProperties(object sender, EventArgs eventArgs)
        {
            // If this is direct invocation on the node object, HandleProperties with this node
            if (eventArgs == EventArgs.Empty)
            {
                HandleProperties(new IMobileTreeListNode[] { this });
                return;
            }

            // Otherwise, this is an existing menu item handler
            WinconsoleEventArgs e;
            if ((e = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(e).ToArray();
                if (nodes.Length > 0)
                {
                    HandleProperties(nodes);
                }
            }
        }

        /// <summary>
        /// Shows only the first node even when several are selected; both callers ensure that the
        /// array is not empty.
        /// </summary>
        private void HandleProperties(IMobileTreeListNode[] nodes)
        {
            _services.DisplayInventoryForComputer((nodes[0] as DeviceListNode)._data.Computer_Idn);
        }
        #endregion
        
        #region helper methods for non interface impelmentations
        private int FindImageIndex()
        {
            return Icons.GetImageIndex(_data);
        }

        #endregion

        #region IFilterListItems Members

        /// <summary>
        /// Always returns false with an empty list, whatever items are passed in.
        /// </summary>
        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            // If false is returned, don't show the column
            newList = new List<IMobileTreeListNode>();
            return false;
        }
      
        #endregion
    }
}
