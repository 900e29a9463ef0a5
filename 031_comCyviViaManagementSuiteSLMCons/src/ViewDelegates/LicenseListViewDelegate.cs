/*
 * Shows the license list and turns its buttons into controller requests. The array given to
 * SetLicenseList is bound as the list box's items source, so list positions and array indices
 * match, and the search code relies on that when it indexes the array by the selected position.
 * Edit and delete act only when a license is selected, and delete only after a yes answer. Import
 * passes a chosen XML file name on to the controller. The search finds the next license whose name
 * contains a text, ignoring case, and wraps from the end of the list back to the top.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
// Introduce dependency on the WPF Toolkit.  You need to add a reference to the
// WPF Toolkit WPFToolkit.dll in order to compile this code.
using System.Windows.Shapes;
using System.Windows;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using System.ServiceModel;
using SLM.Console.Component;
using CyviVia.ReportingServices;
using CyviVia.ManagementSuite.Diagnostics;

using System.Windows.Shapes;
using System.Diagnostics;
using CyviVia.ConsoleIntegration;

using Path = System.Windows.Shapes.Path;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class LicenseListViewDelegate : SLMViewDelegate, ILicenseListViewDelegate
    {
        #region private members

        /// <summary>
        /// Array that holds the list of Licenses to display
        /// </summary>
        private LicenseSlice[] _lSlices;

        #endregion

        public LicenseListViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {
        }

        public void RefreshLicenseListView()
        {
            // The items source is cleared before Items.Clear because WPF will not let Items change
            // directly while an items source is set; binding again afterwards makes the list box
            // rebuild, even when the same array instance is given again.
            UIbase.LicenseListBox.ItemsSource = null;
            UIbase.LicenseListBox.Items.Clear();
            UIbase.LicenseListBox.ItemsSource = _lSlices;
        }

        #region private methods

        public void AddLicense(object sender, RoutedEventArgs args)
        {
            SLMController.LicenseAddRequested();
        }

        public void EditLicense(object sender, RoutedEventArgs args)
        {
            // The Id getter returns 0 when nothing is selected, so a positive Id is the test for a
            // selection.
            if (this.SelectedLicenseListItemId > 0)
            {
                SLMController.LicenseEditRequested();
            }

        }
        public void DeleteLicense(object sender, RoutedEventArgs args)
        {
            if (this.SelectedLicenseListItemId > 0)
            {
                // The license name fills the confirmation text; ShowYesOrNo gives a nullable
                // answer and only an explicit true deletes, so a no or a closed dialog leaves the
                // license in place.
                bool? answer = Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.validateDeleteLicense", this.SelectedLicenseListItemName), string.Empty);
                if (true == answer)
                {
                    SLMController.LicenseDeleteRequested();
                }
            }
        }
        #endregion
        public LicenseSlice SelectedLicenseListItem
        {
            get
            {
                // Stays null when the list box has no selection (SelectedIndex is -1).
                LicenseSlice ninfo = null;

                if (UIbase.LicenseListBox.SelectedIndex >= 0)
                {
                    ninfo = (LicenseSlice)UIbase.LicenseListBox.SelectedItem;
                }
                return ninfo;
            }
            set
            {
                // Compares every item with the value using ==; when several match, the last one
                // ends up selected, and when none matches, the selection stays as it was.
                foreach (LicenseSlice ninfo in UIbase.LicenseListBox.Items)
                {
                    if (ninfo == value)
                    {
                        UIbase.LicenseListBox.SelectedItem = ninfo;
                    }
                }
            }
        }

        public int SelectedLicenseListItemId
        {
            get
            {
                // 0 stands for no selection.
                int selectedId = 0;

                if (UIbase.LicenseListBox.SelectedIndex >= 0)
                {
                    LicenseSlice ninfo = (LicenseSlice)UIbase.LicenseListBox.SelectedItem;
                    selectedId = ninfo.ID;
                }
                return selectedId;
            }
            set
            {
                // Selects the item with the given ID, or the last one if IDs repeat; an unknown ID
                // leaves the selection untouched.
                foreach (LicenseSlice ninfo in UIbase.LicenseListBox.Items)
                {
                    if (ninfo.ID == value)
                    {
                        UIbase.LicenseListBox.SelectedItem = ninfo;
                    }
                }
            }
        }

        public string SelectedLicenseListItemName
        {
            get
            {
                // An empty string stands for no selection.
                string licName = "";

                if (UIbase.LicenseListBox.SelectedIndex >= 0)
                {
                    LicenseSlice ninfo = (LicenseSlice)UIbase.LicenseListBox.SelectedItem;
                    licName = ninfo.Name;
                }
                return licName;
            }
            set
            {
                foreach (LicenseSlice ninfo in UIbase.LicenseListBox.Items)
                {
                    // This name match is exact and case-sensitive, unlike the search below.
                    if (ninfo.Name == value)
                    {
                        UIbase.LicenseListBox.SelectedItem = ninfo;
                    }
                }
            }
        }
        #region find license

        // This function tests whether the license information can find the string specified
        // in the arguments.
        private Boolean LicenseMatchesString(LicenseSlice group, String inName)
        {
            Boolean found = false;

            // Both sides are lowercased and tested with Contains, so the text may match anywhere
            // in the name: "off" matches both "Office Suite" and "Trade-Off".
            if (group.Name.ToLowerInvariant().Contains(inName.ToLowerInvariant()))
            {
                found = true;
            }

            return found;
        }

        // This function determines the list position from which we should start our search for a string.
        // We'll start after the current item, unless the current item matches the string.
        private int GetLicenseSearchStartIndex(String inName)
        {
            int idx = 0;    // we'll start at the top if none is selected

            // Example: if item 2 is selected and its name contains the text, the search starts at
            // 3, so repeated searches step on to the next match; if item 2 does not match, the
            // search starts at 2 itself.
            if (UIbase.LicenseListBox.SelectedIndex >= 0)
            {
                idx = UIbase.LicenseListBox.SelectedIndex;
                if (LicenseMatchesString(_lSlices[idx], inName) && (idx < _lSlices.Length))
                {
                    idx++;
                }
            }

            return idx;
        }

        // This function returns a license slice object that matches the string specified
        // in the argument.
        public LicenseSlice GetLicenseSliceByNamePrefix(String inPrefix)
        {
            // An empty text would match every name, so null is returned instead.
            if (0 == inPrefix.Length)
            {
                return null;
            }

            LicenseSlice retSlice = null;

            // The first pass runs from the start index to the end of the array and returns the
            // first match.
            for (int idx = GetLicenseSearchStartIndex(inPrefix); idx < _lSlices.Length && null == retSlice; idx++)
            {
                if (LicenseMatchesString(_lSlices[idx], inPrefix))
                {
                    retSlice = _lSlices[idx];
                    return retSlice;
                }
            }

            // couldn't find anything between the selected element and the last element
            // in the list, so we'll loop around to the top again.

            for (int idx = 0; idx < _lSlices.Length && null == retSlice; idx++)
            {
                // The wrap pass scans the whole array from the top, so when the selected item is
                // the only match it is found again here.
                if (LicenseMatchesString(_lSlices[idx], inPrefix))
                {
                    retSlice = _lSlices[idx];
                    return retSlice;
                }
            }

            // Reached only when neither pass matched, so the result is null.
            return retSlice;
        }
        #endregion

        public void SetLicenseList(LicenseSlice[] slices)
        {
            _lSlices = slices;
            // Binding right away makes the list box show the new array.
            RefreshLicenseListView();
        }

        public void ImportLicensesRequested()
        {
            // Cancelling the dialog gives false and nothing is imported; only a confirmed file
            // name reaches LicenseImportRequested.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".xml";
            string filterLabel = UIContainer.getString("SLM.XMLExport");
            // The filter takes the form "label|pattern", so the dialog shows the localized label
            // and lists only .xml files.
            string filter = filterLabel + "|*.xml";

            dlg.Filter = filter;

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if ((true == result) && (true == result.HasValue))
            {
                // Get the selected file name
                SLMController.LicenseImportRequested(dlg.FileName);
            }
        }
    }
}
