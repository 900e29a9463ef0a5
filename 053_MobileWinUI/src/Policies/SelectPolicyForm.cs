/*
 * Lets the user choose a device policy from a drop-down and exposes the chosen policy ID. On load,
 * the list is filled from the mobile web service and the entry whose name matches the initial name
 * is selected. The policy-manager button opens the policies dialog modally, then rebuilds the list
 * and reselects by the previous item's name, so edits made there show up.
 */
using System;
using System.Windows.Forms;

using Mobile.WinUI.Framework;
using Mobile.Public;

namespace Mobile.WinUI.Policies
{
    public partial class SelectPolicyForm : Form
    {
        #region Instance fields and methods

        private IMobileServices _services;
        private string _initialPolicyName;

        public SelectPolicyForm(string initialPolicyName, IMobileServices services)
        {
            InitializeComponent();
            _services = services;
            _initialPolicyName = initialPolicyName;
        }

        /// <summary>
        /// Reads the ID from the selected PolicyComboItem, so it relies on the combo having a
        /// selection.
        /// </summary>
        public int SelectedPolicy
        {
            get
            {
                return ((PolicyComboItem)policyCB.SelectedItem)._policyID;
            }
        }

        private void RefreshComboBox(string policyNameToSelect)
        {
            policyCB.Items.Clear();
            IMobileWebService service = _services.GetMobileWSInstance();
            int[] policyIDs = service.GetDevicePolicyIdentities(_services.GetLocalizedString("Value_PrettyDefaultPolicyName"),
                                                                _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription"));
            // Defaults to the first item when no name matches. If several policies share the name,
            // the last one wins because the loop keeps overwriting; for names A, B, B the index is
            // 2.
            int indexToSelect = 0;
            foreach (var policyID in policyIDs)
            {
                // Each item makes its own web-service call to look up its name, so filling the
                // list costs one name request per policy ID.
                var policyCBItem = new PolicyComboItem(policyID, _services);
                int newItemIndex = policyCB.Items.Add(policyCBItem);
                if (policyCBItem._policyName == policyNameToSelect)
                {
                    indexToSelect = newItemIndex;
                }
            }
            policyCB.SelectedIndex = indexToSelect;
        }

        #endregion

        #region Private classes

        private class PolicyComboItem
        {
            public int _policyID;
            public string _policyName;

            public PolicyComboItem(int policyID, IMobileServices services)
            {
                var defaultPolicyName = services.GetLocalizedString("Value_PolicyInherit");
                IMobileWebService service = services.GetMobileWSInstance();
                _policyName = service.GetDevicePolicyName(policyID, defaultPolicyName, null);
                _policyID = policyID;
            }

            /// <summary>
            /// This text is both what the combo displays and what the policy-manager handler uses
            /// to reselect the item.
            /// </summary>
            public override string ToString()
            {
                return _policyName;
            }
        }

        #endregion

        private void SelectPolicyForm_Load(object sender, EventArgs e)
        {
            RefreshComboBox(_initialPolicyName);
        }

        private void policyMgrBtn_Click(object sender, EventArgs e)
        {
            using (var policyDialog = new PoliciesForm(_services))
            {
                policyDialog.ShowDialog(this);
            }
            // The argument is evaluated before RefreshComboBox clears the items, so the old
            // selection's name survives to pick it again. A policy renamed in the dialog matches
            // nothing, so selection falls back to the first item.
            RefreshComboBox(policyCB.SelectedItem.ToString());
        }
    }
}
