/*
 * Dialog that lists policy names as checkboxes from a name-to-policy-ID map given by the caller.
 * After the dialog closes, PoliciesToDelete maps each checked name back to its ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mobile.WinUI.Policies
{
    public partial class DeleteEmptyPoliciesForm : Form
    {
        Dictionary<string, object> _emptyPolicies;

        public DeleteEmptyPoliciesForm(Dictionary<string, object> emptyPolicies)
        {
            InitializeComponent();
            _emptyPolicies = emptyPolicies;
        }

        public List<object> PoliciesToDelete
        {
            get
            {
                List<object> rv = new List<object>();

                foreach (var policyName in deletePoliciesLB.CheckedItems)
                {
                    // Checked item text is used as the key, so the map's keys must be the
                    // displayed names. Checked items are returned however the dialog was closed.
                    rv.Add(_emptyPolicies[policyName.ToString()]);
                }

                return rv;
            }
        }

        private void DeleteEmptyPoliciesFormcs_Load(object sender, EventArgs e)
        {
            foreach (var policyName in _emptyPolicies.Keys)
            {
                deletePoliciesLB.Items.Add(policyName);
            }
        }
    }
}
