/*
 * Drives the dialogs that merge several manufacturers under one name, and that edit or undo such a
 * merge. CreateMergedManufacturer and EditMergedManufacturer load the manufacturers from the
 * controller's component, fill a fresh MergeManufacturers dialog and show it modally. The dialog
 * is built with this delegate. Validate, ChooseManufacturers and DeleteWanted work on the list and
 * the dialog that the last of those calls left in the fields. When the user presses OK, the list
 * box contents go to the component and the product group list is refilled under the chosen name.
 * DeleteMergedManufacturer also reads the dialog stored by an earlier Create or Edit call, so one
 * of those must run first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using System.Windows.Interop;
using CyviVia.ManagementSuite.Diagnostics;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class ManufacturerMergeDelegate
    {
        private SlmController _controller;
        private SLM_form _UIContainer;
        private IProductGroupListViewDelegate _pglvd;
        /// <summary>
        /// Filled by CreateMergedManufacturer or EditMergedManufacturer. ManufacturerNameUsed and
        /// ChooseManufacturers loop over it, so they throw on null if neither of those has run.
        /// </summary>
        private ManufacturerSlice[] _manufacturerList;
        private MergeManufacturers _mergeManufacturers;
        /// <summary>
        /// The name shown when the dialog opened. Validate accepts it even though it is already
        /// taken, and after a save it decides whether the selection-changed handling is run
        /// directly.
        /// </summary>
        private string _originalName = string.Empty;

        /// <summary>
        /// Builds a delegate with no owner form and no group list delegate, so its dialogs open
        /// without an owner window.
        /// </summary>
        public static ManufacturerMergeDelegate GetManufacturerMergeDelegate(SlmController controller)
        {
            return new ManufacturerMergeDelegate(controller, null, null);
        }

        public ManufacturerMergeDelegate(SlmController controller, SLM_form UIContainer, IProductGroupListViewDelegate inPGLVD)
        {
            _controller = controller;
            _UIContainer = UIContainer;
            _pglvd = inPGLVD;
        }

        /// <summary>
        /// Exact, case-sensitive match against every loaded manufacturer, aliases included. For
        /// example, "acme" is not found when only "Acme" exists.
        /// </summary>
        private bool ManufacturerNameUsed(string name)
        {
            bool retval = false;
            foreach (ManufacturerSlice manufacturer in _manufacturerList)
            {
                if (name == (manufacturer as AElementSlice).Name)
                {
                    retval = true;
                }
            }
            return retval;
        }
        /// <summary>
        /// Case-insensitive. It is true when the typed name equals the original name or the name of
        /// any manufacturer already in the merge list, so reusing one of the merged names is
        /// allowed.
        /// </summary>
        private bool ManufacturerNameInMergeList(MergeManufacturers dialog)
        {
            bool retval = _originalName.ToUpper() == dialog.txtName.Text.ToUpper();
            foreach (ManufacturerSlice manuf in dialog.listBoxManufacturers.Items)
            {
                if (dialog.txtName.Text.ToUpper() == (manuf as AElementSlice).Name.ToUpper())
                {
                    retval = true;
                }
            }
            return retval;
        }
        public bool Validate(MergeManufacturers dialog)
        {
            bool retval = true;
            // A name fails only when it is neither the original name nor in the merge list and
            // another loaded manufacturer already uses it. Example: merging "Acme" with "Acme
            // Inc", typing "ACME INC" passes the merge-list check. Typing "Beta" while a
            // manufacturer "Beta" exists shows the duplicate warning and returns false.
            if (!ManufacturerNameInMergeList(dialog) && ManufacturerNameUsed(dialog.txtName.Text))
            {
                retval = false;
                _controller.SlmViewDelegate.WarnDuplicateManufacturer();
            }
            return retval;
        }
        public void CreateMergedManufacturer(int selectedManufacturer)
        {
            // A new dialog on each call; ChooseManufacturers, DeleteWanted and
            // DeleteMergedManufacturer later use this instance.
            _mergeManufacturers = new MergeManufacturers(this);
            _manufacturerList = _controller.Component.GetManufactuerViews();
            foreach (ManufacturerSlice manufacturer in _manufacturerList)
            {
                // The name and the first list entry come only from the selected manufacturer, and
                // only when it is a real entry (ID not 0) and not itself an alias; otherwise the
                // dialog opens empty.
                if (manufacturer.ID != 0 && manufacturer.ID == selectedManufacturer && !manufacturer.IsAlias)
                {
                    _mergeManufacturers.txtName.Text = manufacturer.Name;
                    _originalName = _mergeManufacturers.txtName.Text;
                    _mergeManufacturers.listBoxManufacturers.Items.Add(manufacturer);
                }
            }

            if (_UIContainer != null)
            {
                // Makes the console form the owner of the WPF dialog, so the dialog stays above
                // the form and can be centred on it.
                WindowInteropHelper w = new WindowInteropHelper(_mergeManufacturers);
                w.Owner = _UIContainer.Handle;
            }

            bool? DialogResult = _mergeManufacturers.ShowDialog();
            if (DialogResult==true)
            {
                List<ManufacturerSlice> manufacturerList = new List<ManufacturerSlice>();
                // Copies the list box items, which ChooseManufacturers and DeleteWanted may have
                // changed, into the array the component expects.
                foreach (ManufacturerSlice selectedManufacturers in _mergeManufacturers.listBoxManufacturers.Items)
                {
                    manufacturerList.Add(selectedManufacturers);
                }
                try
                {
                    _controller.Component.CreateAliasedManufacturer(_mergeManufacturers.txtName.Text, manufacturerList.ToArray());
                    _controller.RefillProductGroupList(_mergeManufacturers.txtName.Text);
                    // The selection-changed handling is called directly only when the first
                    // manufacturer in the list still carries the name shown on opening.
                    if (_originalName == manufacturerList[0].Name)
                    {
                        _controller.DirectlyHandleProductGroupListSelectionChangedEvent_Exp();
                    }
                }
                catch (Exception ex)
                {
                    // A failure from the component or from the refill is reported as a warning
                    // with this operation key; the dialog is not shown again.
                    _controller.SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.CreateAliasedManufacturer");
                }
            }
        }

        public void EditMergedManufacturer(int manufacturerId)
        {
            _mergeManufacturers = new MergeManufacturers(this);
            _manufacturerList = _controller.Component.GetManufactuerViews();
            // The current members of the merge fill the list box, in place of the single selected
            // manufacturer used on creation.
            List<ManufacturerSlice> aliasedManufacturers = _controller.Component.GetAliasedManufacturer(manufacturerId);

            foreach (ManufacturerSlice manufacturer in _manufacturerList)
            {
                // Unlike creation, aliases are not skipped here. The first match by ID sets the
                // name and ends the scan.
                if (manufacturer.ID != 0 && manufacturer.ID == manufacturerId)
                {
                    _mergeManufacturers.txtName.Text = manufacturer.Name;
                    _originalName = _mergeManufacturers.txtName.Text;
                    break;
                }
            }
            foreach (ManufacturerSlice manuf in aliasedManufacturers)
            {
                _mergeManufacturers.listBoxManufacturers.Items.Add(manuf);
            }
            _mergeManufacturers.ID = manufacturerId;

            if (_UIContainer != null)
            {
                WindowInteropHelper w = new WindowInteropHelper(_mergeManufacturers);
                w.Owner = _UIContainer.Handle;
            }

            bool? DialogResult = _mergeManufacturers.ShowDialog();
            if (DialogResult==true)
            {
                List<ManufacturerSlice> manufacturerList = new List<ManufacturerSlice>();
                foreach (ManufacturerSlice selectedManufacturers in _mergeManufacturers.listBoxManufacturers.Items)
                {
                    manufacturerList.Add(selectedManufacturers);
                }
                try
                {
                    // The same ID that was stored on the dialog identifies the merge being saved.
                    _controller.Component.SaveAliasedManufacturer(manufacturerId, _mergeManufacturers.txtName.Text, manufacturerList.ToArray());
                    _controller.RefillProductGroupList(_mergeManufacturers.txtName.Text);
                    if (_originalName == manufacturerList[0].Name)
                    {
                        _controller.DirectlyHandleProductGroupListSelectionChangedEvent_Exp();
                    }
                }
                catch (Exception ex)
                {
                    _controller.SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.SaveAliasedManufacturer");
                }
            }
        }

        public void DeleteMergedManufacturer(int manufacturerId)
        {
            try
            {
                // Undoes the merge first. The name for the refill then comes from the first entry
                // of the dialog left by the last Create or Edit call, or stays empty when that
                // list is empty.
                _controller.Component.UnAliaseManufacturer(manufacturerId);
                string manufacturerName = string.Empty;
                if (_mergeManufacturers.listBoxManufacturers.Items.Count > 0)
                {
                    ManufacturerSlice msl = _mergeManufacturers.listBoxManufacturers.Items[0] as ManufacturerSlice;
                    manufacturerName = msl.Name;
                }
                _controller.RefillProductGroupList(manufacturerName);
                if (_originalName == manufacturerName)
                {
                    _controller.DirectlyHandleProductGroupListSelectionChangedEvent_Exp();
                }
            }
            catch (Exception ex)
            {
                _controller.SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.DeleteAliasedManufacturer");
            }
        }

        public void ChooseManufacturers()
        {
            ManufacturerChoose MC= new ManufacturerChoose();
            // Offers only loaded manufacturers that are not aliases and have a name, so it needs
            // _manufacturerList from an earlier Create or Edit call.
            foreach (ManufacturerSlice manufacturer in _manufacturerList)
            {
                if (!manufacturer.IsAlias && !string.IsNullOrEmpty(manufacturer.Name))
                {
                    if(!manufacturer.IsAlias)
                        MC.listBoxManufacturers.Items.Add(manufacturer);
                }
            }
            MC.listBoxManufacturers.Focus();

            if (_UIContainer != null)
            {
                WindowInteropHelper w = new WindowInteropHelper(MC);
                w.Owner = _UIContainer.Handle;
            }

            bool? DialogResult = MC.ShowDialog();
            if (DialogResult==true)
            {
                // The multi-selection is added one item at a time, and AddToMergeList skips any ID
                // already present.
                foreach (ManufacturerSlice manufacturer in MC.listBoxManufacturers.SelectedItems)
                {
                    AddToMergeList(manufacturer);
                }
            }
        }
        public void DeleteWanted()
        {
            // Removes only the single selected item; with nothing selected the list stays
            // unchanged.
            ManufacturerSlice chosenManufacturer = _mergeManufacturers.listBoxManufacturers.SelectedItem as ManufacturerSlice;
            if (chosenManufacturer != null)
            {
                _mergeManufacturers.listBoxManufacturers.Items.Remove(chosenManufacturer);
            }
        }
        //add a manufacturer if it's not already there
        private void AddToMergeList(ManufacturerSlice newManufacturer)
        {
            bool alreadyExists=false;
            foreach (ManufacturerSlice Item in _mergeManufacturers.listBoxManufacturers.Items)
            {
                // Duplicates are found by ID, not by name, so two entries that share a name but
                // have different IDs both stay.
                if (Item.ID == newManufacturer.ID)
                    alreadyExists = true;
            }
            if(!alreadyExists)
                _mergeManufacturers.listBoxManufacturers.Items.Add(newManufacturer);
        }
    }
}
