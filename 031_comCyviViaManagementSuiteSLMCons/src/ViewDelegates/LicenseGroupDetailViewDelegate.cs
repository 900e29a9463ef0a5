/*
 * Opens the Add_License_Group dialog to create or edit a licence group and turns the dialog's
 * contents back into a LicenseGroupFull. Edit and add both fill the dialog, load the full licence
 * list through LoadVendorData, make the host form the owner of the modal window, and only on an OK
 * result rebuild LicenseGroup with SetLicenseGroupData and return it; cancelling returns null. The
 * LicenseGroup property is shared state: edit replaces it with the group passed in so that the
 * rebuild can keep that group's ID.
 */
#region using directives

using System;
using System.Windows.Interop;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates {
    /// <summary>
    /// This class is for the dialogs to add and edit a License Group.
    /// </summary>
    public class LicenseGroupDetailViewDelegate : SLMViewDelegate, ILicenseGroupViewDelegate {
        /// <summary>
        /// Gets or sets the License Group.
        /// </summary>
        /// <value>The license group.</value>
        public LicenseGroupFull LicenseGroup {get; set;}

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseGroupDetailViewDelegate"/> class.
        /// </summary>
        /// <param name="SLMForm">The SLM form.</param>
        public LicenseGroupDetailViewDelegate(SLM_form SLMForm) : base(SLMForm) {
            // Starts with an empty group rather than null, so SetLicenseGroupData copies this
            // object's ID on an add.
            LicenseGroup = new LicenseGroupFull();
        }

        /// <summary>
        /// Clears the license group data.
        /// </summary>
        public void ClearLicenseGroupData() {}

        public void SetLicenseGroupData(LicenseGroupFull model) { LicenseGroup = model; }

        public LicenseGroupFull GetLicenseGroupData() { return LicenseGroup; }

        /// <summary>
        /// Edits the license group.
        /// </summary>
        /// <param name="licenseGroup">The license group.</param>
        /// <returns></returns>
        public LicenseGroupFull EditLicenseGroup(LicenseGroupFull licenseGroup) {
            LicenseGroup = licenseGroup;
            Add_License_Group licenseGroupDlg = new Add_License_Group();
            licenseGroupDlg.ID = licenseGroup.ID;
            licenseGroupDlg.parentForm = UIContainer;
            licenseGroupDlg.txLicenseGroupName.Text = licenseGroup.Name;
            // The list box is cleared before the group's slices are copied in, so it ends up
            // holding exactly that group's licences, in the group's order.
            licenseGroupDlg.lstLicenseView.Items.Clear();
            foreach (LicenseSlice lSlice in licenseGroup.LicenseSlices) {
                licenseGroupDlg.lstLicenseView.Items.Add(lSlice);
            }
            
            LoadVendorData(licenseGroupDlg);
            // The dialog is a WPF window while UIContainer exposes a Win32 Handle, so
            // WindowInteropHelper makes the form the owner; the dialog then stays above it and
            // closes with it.
            WindowInteropHelper helper = new WindowInteropHelper(licenseGroupDlg);
            helper.Owner = UIContainer.Handle;
            licenseGroupDlg.ShowDialog();
            // DialogResult is a nullable bool; null or false, as after Cancel or closing the
            // window, both end in the null return below.
            if (licenseGroupDlg.DialogResult != null) {
                if (licenseGroupDlg.DialogResult.Value) {
                    SetLicenseGroupData(licenseGroupDlg);
                    return LicenseGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the license group.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public LicenseGroupFull AddLicenseGroup(int groupId) {
            Add_License_Group licenseGroupDlg = new Add_License_Group();
            licenseGroupDlg.parentForm = UIContainer;
            if (groupId > 0) {
                PopulateLicenseGroup(licenseGroupDlg, groupId);
            }
            else {
                licenseGroupDlg.lstLicenseView.Items.Clear();
                licenseGroupDlg.Name = "";
                LoadVendorData(licenseGroupDlg);
                WindowInteropHelper helper = new WindowInteropHelper(licenseGroupDlg);
                helper.Owner = UIContainer.Handle;
                licenseGroupDlg.ShowDialog();
                if(licenseGroupDlg.DialogResult != null) {
                    if (licenseGroupDlg.DialogResult.Value) {
                        SetLicenseGroupData(licenseGroupDlg);
                        return LicenseGroup;
                    }
                }
            }
            return null;
        }

        private void SetLicenseGroupData(Add_License_Group licenseGroupDlg) {
            // A fresh object is built rather than changing LicenseGroup in place, so the group
            // handed to EditLicenseGroup is left as it was and the new one replaces it at the end.
            LicenseGroupFull newLic = new LicenseGroupFull();
            if(LicenseGroup == null){
                newLic.ID = 0;
            }
            else{
                newLic.ID = LicenseGroup.ID;
            }
            newLic.Name = licenseGroupDlg.txLicenseGroupName.Text;
            // The type fields are fixed, not read from the dialog, so every saved group is a
            // manual licence group whatever it was before.
            newLic.LicenseGroupType = LicenseGroupTypeEnum.MANUAL; // must be manual customers can't add system groups
            newLic.GroupType = GroupTypeEnum.LICENSE; // always license group type

            // Copies the list box items in display order into an array sized to the item count;
            // each item must be a LicenseSlice, or the cast in the loop throws
            // InvalidCastException.
            LicenseSlice[] updatedSelectedLicenses = new LicenseSlice[licenseGroupDlg.lstLicenseView.Items.Count];
            int index = 0;
            foreach (LicenseSlice lSlice in (System.Collections.IList)licenseGroupDlg.lstLicenseView.Items) {
                updatedSelectedLicenses[index] = lSlice;
                index++;
            }
            newLic.LicenseSlices = updatedSelectedLicenses;
            this.LicenseGroup = newLic;
        }

        private void PopulateLicenseGroup(Add_License_Group licenseGroupDlg, int groupId) {
            int getGidFrom = 0;
            if (groupId > 0) {
                getGidFrom = groupId;
            }
            // LicenseGroup is read right after this request, so the group details must be in
            // LicenseGroup by the time the call returns.
            this.SLMController.LicenseGroupDetailRequested(getGidFrom);
            licenseGroupDlg.Name = LicenseGroup.Name;
            
            if (LicenseGroup.LicenseSlices != null) {
                foreach (LicenseSlice lSlice in LicenseGroup.LicenseSlices) {
                    System.Windows.Controls.ListViewItem itemLic = new System.Windows.Controls.ListViewItem();
                    itemLic.Content = lSlice;
                    licenseGroupDlg.lstLicenseView.Items.Add(itemLic);
                }
            }
        }

        private void LoadVendorData(Add_License_Group licenseGroupDlg) {
            LicenseSlice[] licenseSlices = SLMController.GetLicenseList();
            licenseGroupDlg.SetVendorData(licenseSlices);
        }
        /// <summary>
        /// Determines whether [is license group selected].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is license group selected]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsLicenseGroupSelected() {
            return false;
        }
    }
}
