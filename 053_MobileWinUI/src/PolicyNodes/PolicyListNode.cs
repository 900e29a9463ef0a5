/*
 * One device policy as a row of the all-policies list: its name, rank, description and change
 * time, read from the mobile web service when the node is attached. Properties opens the policies
 * form on it; Delete removes the chosen policies after the deletion helper's checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.PolicyNodes
{
    public class PolicyListNode : IMobileTreeListNode
    {
        private IMobileServices _services;
        private readonly int _policyID;
        private MobileDevicePolicy _policy;

        public PolicyListNode(int policyID)
        {
            _policyID = policyID;
        }

        public int PolicyID { get { return _policyID; } }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
            _policy = _services.GetMobileWSInstance().GetDevicePolicy(_policyID,
                _services.GetLocalizedString("Value_PrettyDefaultPolicyName"),
                _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription"),
                DeviceConfigInfo.PayloadSource.TargetDevice.All);
        }

        public string Name { get { return _policy == null ? string.Empty : _policy.Name; } }
        public int ImageIndex { get { return (int)Icons.IconsIndex.MobilePolicyNode; } }
        public int SelectedImageIndex { get { return ImageIndex; } }
        public bool ShowChildrenInTree { get { return false; } }
        public bool CanSearch { get { return false; } }
        public bool SortChildren { get { return true; } }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            return new List<IMobileTreeListNode>();
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_PolicyName", Name);
            addColumnDataDelegate("Column_PolicyRank", _policy == null ? string.Empty : _policy.Rank.ToString());
            addColumnDataDelegate("Column_PolicyDescription", _policy == null ? string.Empty : _policy.Description);
            addColumnDataDelegate("Column_PolicyLastModified", _policy == null ? string.Empty : _services.GetLocalizedDateTime(_policy.LastModified));
        }

        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showRank)
        {
            List<string> columns = new List<string> { "Column_PolicyName" };
            if (showRank)
                columns.Add("Column_PolicyRank");
            columns.Add("Column_PolicyDescription");
            columns.Add("Column_PolicyLastModified");
            DefaultColumnSizes.AddColumns(addColumnDelegate, 200, columns.ToArray());
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_Properties"), new EventHandler(HandleProperties), true, true, false);
            if (DeleteSupported())
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"), new EventHandler(HandleDelete), true, true, false);
        }

        private void HandleProperties(object sender, EventArgs eventArgs)
        {
            using (Policies.PoliciesForm form = new Policies.PoliciesForm(_services, Name))
                form.ShowDialog();
            _services.RefreshMobilePoliciesWindow();
        }

        private void HandleDelete(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs args = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs);
            if (args != null)
                HandleDelete(_services.GetTreeNodes(args));
        }

        public bool DeleteSupported()
        {
            return _services.RightCheckEditSettings();
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            int[] ids = nodes.OfType<PolicyListNode>().Select(node => node._policyID).ToArray();
            if (ids.Length > 0 && new Policies.PolicyDeletion(_services).DeletePolicies(ids))
                _services.RefreshMobilePoliciesWindow();
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> listItems)
        {
            listItems = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
