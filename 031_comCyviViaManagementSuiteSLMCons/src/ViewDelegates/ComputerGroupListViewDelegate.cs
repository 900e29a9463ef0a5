/*
 * Keeps three computer-group list boxes, on the computer, product and licence tabs, bound to one
 * shared array of groups, and turns their selection and button clicks into controller requests.
 * SetComputerGroupList stores the array and rebinds all three boxes. Type-ahead search through
 * SelectItemByText walks that same array, so list positions and array indexes must stay in step.
 * The selected name and ID are always read from the computer tab's box. Edit and delete are
 * requested only when that box reports an ID above zero, and delete also needs the user to answer
 * yes.
 */
using System;
using System.Linq;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class ComputerGroupListViewDelegate : SLMViewDelegate, IComputerGroupListViewDelegate
    {
        /// <summary>
        /// Shared source for all three list boxes and for the search. It is null until
        /// SetComputerGroupList runs, and the search methods index into it directly.
        /// </summary>
        ComputerGroup[] _cGroups;

        public ComputerGroupListViewDelegate(SLM_form SLMForm) : base(SLMForm)
        {
        }

        /// <summary>
        /// Clearing ItemsSource before Items.Clear matters, because WPF forbids changing Items
        /// while ItemsSource is set. Each box is detached, cleared, reattached to the same array
        /// and scrolled back to the top.
        /// </summary>
        public void RefreshComputerGroupListView()
        {
            UIbase.Computer_ComputerGroupListBox.ItemsSource = null;
            UIbase.Computer_ComputerGroupListBox.Items.Clear();
            UIbase.Computer_ComputerGroupListBox.ItemsSource = _cGroups;
            ResetScroll(UIbase.Computer_ComputerGroupListBox);

            UIbase.Product_ComputerGroupListBox.ItemsSource = null;
            UIbase.Product_ComputerGroupListBox.Items.Clear();
            UIbase.Product_ComputerGroupListBox.ItemsSource = _cGroups;
            ResetScroll(UIbase.Product_ComputerGroupListBox);

            UIbase.License_ComputerGroupListBox.ItemsSource = null;
            UIbase.License_ComputerGroupListBox.Items.Clear();
            UIbase.License_ComputerGroupListBox.ItemsSource = _cGroups;
            ResetScroll(UIbase.License_ComputerGroupListBox);

            // Every box ends with no selection, so after a refresh the selected ID reads 0 and
            // edit or delete will not proceed.
            if (UIbase.Computer_ComputerGroupListBox.Items.Count > 0)
                UIbase.Computer_ComputerGroupListBox.SelectedIndex = -1;
            if (UIbase.Product_ComputerGroupListBox.Items.Count > 0)
                UIbase.Product_ComputerGroupListBox.SelectedIndex = -1;
            if (UIbase.License_ComputerGroupListBox.Items.Count > 0)
                UIbase.License_ComputerGroupListBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Acts only when the match differs from the computer box's current selection, and then
        /// moves all three boxes to it together.
        /// </summary>
        public void SelectItemByText(String findString)
        {
            ComputerGroup foundItem = GetComputerGroupByNameFragment(findString);
            if (foundItem != null && foundItem != (UIbase.Computer_ComputerGroupListBox.SelectedItem as ComputerGroup))
            {
                UIbase.Computer_ComputerGroupListBox.SelectedItem = foundItem;
                UIbase.Computer_ComputerGroupListBox.ScrollIntoView(foundItem);
                UIbase.Product_ComputerGroupListBox.SelectedItem = foundItem;
                UIbase.Product_ComputerGroupListBox.ScrollIntoView(foundItem);
                UIbase.License_ComputerGroupListBox.SelectedItem = foundItem;
                UIbase.License_ComputerGroupListBox.ScrollIntoView(foundItem);
                SetEnablings();
            }
        }
        
        public void AddComputerGroup(Object sender, System.Windows.RoutedEventArgs args)
        {
            SLMController.ComputerGroupAddRequested();
        }
        
        public void EditComputerGroup(Object sender, System.Windows.RoutedEventArgs args)
        {
            // An ID of 0 means nothing is selected, so a message box is shown instead.
            if (SelectedComputerGroupListItemId > 0)
                SLMController.ComputerGroupEditRequested();
            else
                System.Windows.MessageBox.Show(UIContainer.getString("SLM.noComputerGroupSelected"), 
                                               UIContainer.getString("SLM.editComputerGroupHeader"), 
                                               System.Windows.MessageBoxButton.OK);
        }
        
        public void DeleteComputerGroup(Object sender, System.Windows.RoutedEventArgs args)
        {
            if (SelectedComputerGroupListItemId > 0)
                if (Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.validateDeleteComputerGroup", SelectedComputerGroupListItemName), String.Empty) ?? false)
                    SLMController.ComputerGroupDeleteRequested();
        }

        /// <summary>
        /// Returns an empty string when nothing is selected. The setter compares names exactly and
        /// selects each match in turn, so with duplicate names the last one wins, and no match
        /// leaves the selection unchanged.
        /// </summary>
        public String SelectedComputerGroupListItemName
        {
            get
            {
                String s = "";
                if (UIbase.Computer_ComputerGroupListBox.SelectedIndex >= 0)
                {
                    com.CyviVia.ManagementSuite.SLM.Console.Model.ComputerGroup lbi = (com.CyviVia.ManagementSuite.SLM.Console.Model.ComputerGroup)UIbase.Computer_ComputerGroupListBox.SelectedItem;
                    s = lbi.Name;
                }
                return s;
            }
            set
            {
                foreach (ComputerGroup lbi in UIbase.Computer_ComputerGroupListBox.Items)
                    if (lbi.Name == value)
                        UIbase.Computer_ComputerGroupListBox.SelectedItem = lbi;
            }
        }
        
        public int SelectedComputerGroupListItemId
        {
            get
            {
                int i = 0;
                if (UIbase.Computer_ComputerGroupListBox.SelectedIndex >= 0)
                {
                    com.CyviVia.ManagementSuite.SLM.Console.Model.ComputerGroup lbi = (com.CyviVia.ManagementSuite.SLM.Console.Model.ComputerGroup)UIbase.Computer_ComputerGroupListBox.SelectedItem;
                    i = lbi.ID;
                }
                return i;
            }
            set
            {
                foreach (com.CyviVia.ManagementSuite.SLM.Console.Model.ComputerGroup lbi in UIbase.Computer_ComputerGroupListBox.Items)
                    if (lbi.ID == value)
                        UIbase.Computer_ComputerGroupListBox.SelectedItem = lbi;
            }
        }


        /// <summary>
        /// Case-insensitive substring test, so "lab" matches "Main Laboratory".
        /// </summary>
        private Boolean ComputerGroupMatchesString(ComputerGroup group, String inName)
        {
            Boolean ret = false;

            if (group.Name.ToLowerInvariant().Contains(inName.ToLowerInvariant()))
                ret = true;

            return ret;
        }


        /// <summary>
        /// When the selected group already matches, the search starts one past it, so typing the
        /// same text again moves to the next match. Otherwise it starts at the selection, or at 0
        /// with none. Example: with A-lab selected at index 0, then B-lab and C, "lab" gives start
        /// 1 and finds B-lab.
        /// </summary>
        private int GetComputerGroupSearchStartIndex(String inName)
        {
            int index = 0;

            if (UIbase.Computer_ComputerGroupListBox.SelectedIndex >= 0)
            {
                index = UIbase.Computer_ComputerGroupListBox.SelectedIndex;

                if (ComputerGroupMatchesString(_cGroups[index], inName))
                    if (index < _cGroups.Count())
                        index++;
            }

            return index;
        }

        
        /// <summary>
        /// Empty text finds nothing. The first loop searches from the start index to the end, and
        /// the second wraps round from index 0, so a match before the selection is still found.
        /// Null means no group contains the text.
        /// </summary>
        public ComputerGroup GetComputerGroupByNameFragment(String inPrefix)
        {
            if (inPrefix.Length == 0)
                return null;

            ComputerGroup found = null;

            for (int ind = GetComputerGroupSearchStartIndex(inPrefix); (ind < _cGroups.Count()) && (found == null); ind++)
                if (ComputerGroupMatchesString(_cGroups[ind], inPrefix))
                {
                    found = _cGroups[ind];
                    return found;
                }

            for (int ind = 0; (ind < _cGroups.Count()) && (found == null); ind++)
                if (ComputerGroupMatchesString(_cGroups[ind], inPrefix))
                {
                    found = _cGroups[ind];
                    return found;
                }

            return found;
        }


        public void SetComputerGroupList(ComputerGroup[] groups)
        {
            _cGroups = groups;
            RefreshComputerGroupListView();
        }


        private void SetEnablings()
        {
        }
    }
}
