/*
 * Represents one device configuration in the tree and list; it is created from a key alone and
 * filled in by Initialize. Initialize picks the web-service lookup from the key's runtime type: an
 * int or a string. It then stores the display name, localized type, source kind and raw payload
 * type. GetColumnData reports the three columns that AddDefaultColumns declares. The context menu
 * sends delete and properties through the services, which resolve the selected nodes and refresh
 * the window afterwards.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Mobile.Business;
using System.Windows.Forms.Design;
using CyviVia.ManagementSuite.WinConsole.Help;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.UserManagement.Common;
using System.Collections;
using System.Linq;
using Mobile.WinUI.Framework;
using Mobile.WinUI.PolicyNodes;
using Mobile.Public.Configurations;
using Mobile.Public;

namespace Mobile.WinUI.PolicyNodes
{
    public class ConfigurationNode : IMobileTreeListNode
    {
        IMobileServices _services;
        /// <summary>
        /// Holds either an int or a string. Its type decides both the lookup in Initialize and what
        /// ConfigDeletion receives.
        /// </summary>
        object _configID;
        string _configName;
        string _configType;
        /// <summary>
        /// Used only to infer the target device. It is empty for int-keyed configurations.
        /// </summary>
        string _configRawType;
        DeviceConfigInfo.PayloadSource.TargetDevice _configSource;

        public bool SortChildren => true;

        public ConfigurationNode(object configID)
        {
            _configID = configID;
        }

        /// <summary>
        /// This gets called when the node is attached to the tree.
        /// </summary>
        /// <param name="mobileServices">The services this node uses.</param>
        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
            IMobileWebService policyWebService = _services.GetMobileWSInstance();
            // A key of any other type leaves name, type and raw type null.
            if (_configID is int)
            {
                EvritraDeviceConfigInfo evritraConfig = policyWebService.GetEvritraDeviceConfigInfo((int)_configID);
                _configName = evritraConfig.Name;
                _configType = _services.GetLocalizedString(evritraConfig.ConfigType);
                _configSource = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;
                _configRawType = "";
            }
            else if (_configID is string)
            {
                GeneralDeviceConfigInfo generalConfig = policyWebService.GetGeneralDeviceConfigInfo((string)_configID);
                _configName = generalConfig.PayloadDisplayName;
                // The localization key is the payload type with dots turned into underscores, then
                // lowercased: Com.Example.Wifi becomes com_example_wifi.
                _configType = _services.GetLocalizedString(generalConfig.PayloadType.Replace('.','_').ToLower());
                _configSource = DeviceConfigInfo.PayloadSource.TargetDevice.General;
                _configRawType = generalConfig.PayloadType;
            }
        }

        /// <summary>
        ///  This is the name, you can use resource keys for localized names.
        /// </summary>
        public string Name => _configName;
        /// <summary>
        /// Return the image index from your custom assembly.
        /// </summary>
        public int ImageIndex => 18;

        public int SelectedImageIndex => ImageIndex;

        public bool ShowChildrenInTree => false;

        public bool CanSearch => false;

        /// <summary>
        /// This returns a collection of child nodes.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            return null;
        }

        /// <summary>
        /// Checks substrings of the raw type in a fixed order, so the first match wins. Int-keyed
        /// configurations skip these checks and get one fixed label.
        /// </summary>
        private string GetTargetedDeviceStringFromEnum()
        {
            string retVal;
            IMobileServices services = MobileServices.GetInstance();
            if(_configSource == DeviceConfigInfo.PayloadSource.TargetDevice.General) {
                if (_configRawType.Contains("com.apple")) { retVal = services.GetLocalizedString("TargetDevice_Apple"); }
                else if (_configRawType.Contains("com.android")) { retVal = services.GetLocalizedString("TargetDevice_Android"); }
                else if (_configRawType.Contains("com.microsoft")) { retVal = services.GetLocalizedString("TargetDevice_Microsoft"); }
                else if (_configRawType.Contains("com.rim")) { retVal = services.GetLocalizedString("TargetDevice_RIM"); }
                else {  retVal = services.GetLocalizedString("TargetDevice_Unknown"); }
            }
            else if (_configSource == DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate) {
                retVal = services.GetLocalizedString("TargetDevice_ThinkSlate");
            }
            else { retVal = services.GetLocalizedString("TargetDevice_Unknown"); }
            return retVal;
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_ConfigurationName", _configName);
            addColumnDataDelegate("Column_ConfigurationType", _configType);
            addColumnDataDelegate("Column_ConfigurationSource", GetTargetedDeviceStringFromEnum());
        }

        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showOwner)
        {
            List<string> strReqCols;
            
            strReqCols = new List<string>();
            // These are the same keys GetColumnData fills, in the same order.
            strReqCols.Add("Column_ConfigurationName");
            strReqCols.Add("Column_ConfigurationType");
            strReqCols.Add("Column_ConfigurationSource");
            // All three columns are added with the size 275 through DefaultColumnSizes.
            DefaultColumnSizes.AddColumns(addColumnDelegate, 275, strReqCols.ToArray());
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            //currently using DefaultColumnSizes.AddColumns
        }

        public bool DeleteSupported()
        {
            // Depends only on the edit-settings right, not on the configuration itself, and needs
            // Initialize to have run first.
            return _services.RightCheckEditSettings();
        }

        /// <summary>
        /// Used by the context menu. It resolves the selected nodes from the event args and passes
        /// them to the array overload; invalid args do nothing.
        /// </summary>
        public void HandleDelete(Object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs we;
            IMobileTreeListNode[] nodel;

            if ((we = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                nodel = _services.GetTreeNodes(we);
                HandleDelete(nodel);
            }
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            string message;
            // The single-node message has no count. The plural message is formatted with the
            // count, so three nodes fill its first placeholder with 3.
            if (nodes.Length == 1)
            {
                message = _services.GetLocalizedString("Message_DeleteConfig");
            }
            else
            {
                string tempMessage = _services.GetLocalizedString("Message_DeleteConfigs");
                message = String.Format(tempMessage, nodes.Length);
            }

            if (System.Windows.Forms.DialogResult.Yes == _services.MessageBox(message, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk))
            {
                Policies.ConfigDeletion deleteHelper = new Policies.ConfigDeletion(_services);
                List<object> deleteMe = new List<object>();
                // Every node must be a ConfigurationNode. Each key keeps its int or string type in
                // the list.
                foreach(IMobileTreeListNode wNode in nodes) {
                    deleteMe.Add((wNode as ConfigurationNode)._configID);
                }
                // The window is refreshed only when DeleteConfigs returns true.
                if (deleteHelper.DeleteConfigs(deleteMe, null))
                    _services.RefreshMobilePoliciesWindow();
            }
        }

        public void HandleProperties(Object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs we;
            IMobileTreeListNode[] nodel;

            if ((we = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                nodel = _services.GetTreeNodes(we);
                if (nodel.Length > 0)
                {
                    // Only the first selected node decides which dialog opens. Int-keyed
                    // configurations open ConfigurationsForm with their name; all others open the
                    // container dialog. Both paths refresh the window afterwards.
                    if (((DeviceConfigInfo.PayloadSource.TargetDevice)(nodel[0] as ConfigurationNode)._configSource).Equals(DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate))
                    {
                        Policies.ConfigurationsForm edForm = new Policies.ConfigurationsForm(_services, nodel[0].Name);
                        edForm.ShowDialog();
                        _services.RefreshMobilePoliciesWindow();
                    }
                    else
                    {
                        Policies.Athena.AthenaContainerForm edForm = new Policies.Athena.AthenaContainerForm(_services);
                        edForm.ShowDialog();
                        _services.RefreshMobilePoliciesWindow();

                    }
                }
            }
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"), new EventHandler(HandleDelete), true, true, false);
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_Properties"), new EventHandler(HandleProperties), true, true, false);
        }

        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            // Always returns false with an empty newList.
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
