/*
 * Lets the user edit a list of wireless access point filters, each an SSID with an optional
 * security value, in a modal dialog. The caller fills Filters before showing the form, and Load
 * copies them into the list view. The add, edit and delete buttons change only the list view rows;
 * OK rebuilds Filters from those rows. Each row keeps the SSID as its item text and the security
 * as its second sub item, with an empty string standing for no security.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    public partial class AccessPointFiltersForm : Form
    {
        /// <summary>
        /// Result data for caller code.  The dialog is closed with DialogResult.OK if all validation
        /// succeeds.
        /// </summary>
        public AccessPointFilter[] Filters
        {
            get;
            set;
        }

        public AccessPointFiltersForm()
        {
            InitializeComponent();
        }

        private void AccessPointFiltersForm_Load(object sender, EventArgs e)
        {
            // A null Filters shows an empty list. A null Security becomes an empty string, so
            // every row has the second sub item that okBtn_Click and editBtn_Click read.
            if (Filters != null)
            {
                foreach (AccessPointFilter tempFilter in Filters)
                {
                    ListViewItem item = accessPointLV.Items.Add(tempFilter.SSID);
                    item.SubItems.Add(tempFilter.Security == null ? "" : tempFilter.Security);
                }
            }
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            // With no rows, Filters is set to null rather than an empty array;
            // UIAccessPointFilterCollectionEditor then turns that into a null collection.
            int count = accessPointLV.Items.Count;
            if (count > 0)
            {
                AccessPointFilter[] filters = new AccessPointFilter[count];
                for (int i = 0; i < count; i++)
                {
                    string name = accessPointLV.Items[i].Text;
                    string sec = accessPointLV.Items[i].SubItems[1].Text;

                    AccessPointFilter filter = new AccessPointFilter();
                    filter.SSID = name;
                    // An empty security cell leaves Security at the value a new AccessPointFilter
                    // starts with, undoing the empty string used for display.
                    if (!string.IsNullOrEmpty(sec))
                    {
                        filter.Security = sec;
                    }
                    filters[i] = filter;
                }
                Filters = filters;
            }
            else
            {
                Filters = null;
            }

            // Setting DialogResult closes the modal dialog and is what tells the caller to read
            // Filters.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns the first row whose SSID matches exactly and case-sensitively, or null.
        /// </summary>
        static ListViewItem Find(ListView.ListViewItemCollection coll, string text)
        {
            foreach (ListViewItem item in coll)
            {
                if (item.Text == text)
                {
                    return item;
                }
            }

            return null;
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            AccessPointForm accessPointForm = new AccessPointForm();

            DialogResult dialogResult = accessPointForm.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // An SSID already in the list is updated in place instead of being added again, so
                // adding keeps one row per SSID.
                ListViewItem listViewItem = Find(accessPointLV.Items, accessPointForm.SSID);
                if (listViewItem == null)
                {
                    ListViewItem item = accessPointLV.Items.Add(accessPointForm.SSID);
                    item.SubItems.Add(accessPointForm.Security == null ? "" : accessPointForm.Security);
                }
                else
                {
                    listViewItem.Text = accessPointForm.SSID;
                    listViewItem.SubItems[1].Text = accessPointForm.Security == null ? "" : accessPointForm.Security;
                }
            }
        }

        private void editBtn_Click(object sender, EventArgs e)
        {
            AccessPointForm accessPointForm = new AccessPointForm();

            // This needs one selected row; accessPointLV_SelectedIndexChanged enables this button
            // only while a row is selected.
            ListViewItem item = accessPointLV.SelectedItems[0];

            accessPointForm.SSID = item.Text;
            if (item.SubItems[1].Text.Count() > 0)
            {
                accessPointForm.Security = item.SubItems[1].Text;
            }

            DialogResult dialogResult = accessPointForm.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // Unlike addBtn_Click, no Find check runs here, so the new SSID is not matched
                // against other rows.
                item.Text = accessPointForm.SSID;
                item.SubItems[1].Text = accessPointForm.Security;
            }
        }

        private void deleteBtn_Click(object sender, EventArgs e)
        {
            ListViewItem item = accessPointLV.SelectedItems[0];
            // This form has no injected services object, so it takes the shared instance for the
            // localized prompt and the message box.
            IMobileServices services = MobileServices.GetInstance();
            string deleteMsg = string.Format(services.GetLocalizedString("Message_DeleteDevice"), item.Text);
            if (services.MessageBox(deleteMsg, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                accessPointLV.Items.Remove(item);
            }
        }

        private void accessPointLV_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected, and index 0 is the only row the
            // buttons act on.
            bool enabled = (accessPointLV.SelectedIndices.Count > 0);
            deleteBtn.Enabled = enabled;
            editBtn.Enabled = enabled;
        }
    }
}
