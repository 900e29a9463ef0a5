/*
 * Supplies the top tree node that lists every device configuration as a child ConfigurationNode.
 * Initialize must run first, because Name and every handler read the stored services. Each call to
 * GetChildNodes asks the mobile web service for both configuration lists and creates one child per
 * entry, passing only a key. The child later uses that key to look up its own details. The context
 * menu opens one of two configuration dialogs; deleting is not offered at this level.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using Mobile.Business;
using Mobile.WinUI.Framework;
using System.Resources;
using Mobile.WinUI.PolicyNodes;
using Mobile.Public.Configurations;
using Mobile.Public;


namespace Mobile.WinUI.PolicyNodes
{

    public class ConfigurationsTopNode : IMobileTreeListNode
    {
        IMobileServices _services;
        /// <summary>
        /// This is a resource key, not display text. Name resolves it through the services on every
        /// read.
        /// </summary>
        String _resourceKeyForName;

        public bool SortChildren => false;

        public ConfigurationsTopNode(String resourceKeyForName)
        {
            _resourceKeyForName = resourceKeyForName;
        }

        /// <summary>
        /// This gets called when the node is attached to the tree.
        /// </summary>
        /// <param name="mobileServices">The services this node uses.</param>
        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
            IMobileWebService policyWebService = _services.GetMobileWSInstance();
        }

        /// <summary>
        ///  This is the name, you can use resource keys for localized names.
        /// </summary>
        public string Name
        {
            get
            {
                // Throws a NullReferenceException if read before Initialize, because _services is
                // still null then.
                return _services.GetLocalizedString(_resourceKeyForName);
            }
        }

        /// <summary>
        /// Return the image index from your custom assembly.
        /// </summary>
        public int ImageIndex => 16;

        public int SelectedImageIndex => ImageIndex;

        public bool ShowChildrenInTree => false;

        public bool CanSearch => false;
        /// <summary>
        /// This returns a collection of child nodes.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            List<IMobileTreeListNode> retVal = new List<IMobileTreeListNode>();

            // Results are not cached, so each call makes one web service request. Entries from the
            // first list are added before entries from GeneralConfigList.
            // ConfigurationNode.Initialize chooses its lookup by the runtime type of the key it is
            // given: an int or a string.
            IMobileWebService policyWebService = _services.GetMobileWSInstance();
            DeviceConfigInfo configs = policyWebService.GetDeviceConfigInformation();
            foreach (EvritraDeviceConfigInfo evritraConfig in configs.EvritraConfigList)
            {
                retVal.Add(new ConfigurationNode(evritraConfig.Identity));
            }
            foreach (GeneralDeviceConfigInfo generalConfig in configs.GeneralConfigList)
            {
                retVal.Add(new ConfigurationNode(generalConfig.PayloadUUID));
            }

            return retVal;
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            // Uses the same three columns that ConfigurationNode.GetColumnData fills, so the list
            // shows name, type and target for each child.
            ConfigurationNode.AddDefaultColumns(addColumnDelegate, true);
        }

        public void HandleViewSelmelinPayloads(Object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs we;
            IMobileTreeListNode[] nodel;

            // Does nothing when the event args are not valid console event args. The dialog also
            // opens only when at least one tree node is resolved from them.
            if ((we = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                nodel = _services.GetTreeNodes(we);
                if (nodel.Length > 0)
                {
                    using (Policies.Athena.AthenaContainerForm edForm = new Policies.Athena.AthenaContainerForm(_services))
                        edForm.ShowDialog();
                }
            }
        }

        public void HandleViewPayloads(Object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs we;
            IMobileTreeListNode[] nodel;

            if ((we = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                nodel = _services.GetTreeNodes(we);
                if (nodel.Length > 0)
                {
                    // Only the first resolved node's Name is passed to the dialog; any further
                    // selected nodes are ignored.
                    using (Policies.ConfigurationsForm edForm = new Policies.ConfigurationsForm(_services, nodel[0].Name))
                        edForm.ShowDialog();
                }
            }

        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewSelmelinPayloads"), new EventHandler(HandleViewSelmelinPayloads), true, true, false);
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewPayloads"), new EventHandler(HandleViewPayloads), true, true, false);
        }

        /// <summary>
        /// Always false, so HandleDelete is not expected to be reached for this node.
        /// </summary>
        public bool DeleteSupported()
        {
            return false;
        }
        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }
        /// <summary>
        /// Always returns false with an empty newList; the incoming list is not read.
        /// </summary>
        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
