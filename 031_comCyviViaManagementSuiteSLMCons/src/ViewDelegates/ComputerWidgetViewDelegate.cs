/*
 * Keeps one computer selection in step across the Computer, Product and License tabs, each of
 * which has a computer navigator list box and a computer group list box. The current selection is
 * either the single all-groups root navigator or one computer group; choosing one clears the other
 * in all six list boxes, and _currentSelection records which it is. ReInitializeComputerWidget
 * loads the groups from the provider, hands them to the group list view delegate, binds one shared
 * navigator list to all three navigator list boxes and selects the root. SetEnablings then turns
 * the group add, edit and delete buttons on or off from the selection and the controller's edit
 * permission. The group list view delegate must be set, through the constructor or the property,
 * before initialising or searching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
// Introduce dependency on the WPF Toolkit.  You need to add a reference to the
// WPF Toolkit WPFToolkit.dll in order to compile this code.
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Input;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using SLM.Console.Component;



using CyviVia.ManagementSuite.Diagnostics;

using Path = System.Windows.Shapes.Path;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class ComputerWidgetViewDelegate : SLMViewDelegate
    {
        #region constants

        const string SLMComputerWidgetViewDelegateLogType = "ComputerWidgetViewDelegate";

        #endregion

        #region members
        #region private members
        /// <summary>
        /// The source of the computer groups, replaced on every initialisation.
        /// </summary>
        private IComputerGroupProvider _provider;
        private IComputerGroupListViewDelegate _cglvd = null;
        /// <summary>
        /// The last group chosen by a click or a search; it is not cleared when the root navigator
        /// is selected.
        /// </summary>
        private ComputerGroup _currentComputerGroup;
        private RootNavigator _currentRootNavigator;
        /// <summary>
        /// One list shared as the items source of all three navigator list boxes; it only ever
        /// holds the root navigator.
        /// </summary>
        private List<INavigator> _computerNavigators;
        /// <summary>
        /// Holds either the root navigator or a ComputerGroup, and becomes null after a navigator
        /// selection that is not a root navigator; SetEnablings reads its type.
        /// </summary>
        private IChevronWidgetSelectable _currentSelection;
        #endregion
        #endregion

        #region constructors / destructors
        public ComputerWidgetViewDelegate(SLM_form SLMForm, IComputerGroupListViewDelegate inCGLVD)
            : base(SLMForm)
        {
            _cglvd = inCGLVD;
        }

        public ComputerWidgetViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {
        }

        #endregion

        #region accessors
        public IChevronWidgetSelectable CurrentSelection
        {
            get
            {
                return _currentSelection;
            }
        }

        public IComputerGroupProvider Provider
        {
            set
            {
                _provider = value;
            }
            get
            {
                return _provider;
            }
        }

        public IComputerGroupListViewDelegate ComputerGroupListViewDelegate
        {
            set
            {
                _cglvd = value;
            }
            get
            {
                return _cglvd;
            }
        }
        #endregion

        #region methods
        public void InitializeComputerWidget(IComputerGroupProvider inProvider)
        {
            // License view updates are suppressed for the whole rebuild and turned back on
            // afterwards.
            SLM_form.SuppressLicenseViewUpdate = true;
            ReInitializeComputerWidget(inProvider);
            SLM_form.SuppressLicenseViewUpdate = false;
        }

        public void ReInitializeComputerWidget(IComputerGroupProvider inProvider)
        {
            Provider = inProvider;
            ComputerGroup[] computerGroups = _provider.GetComputerGroups();

            _cglvd.SetComputerGroupList(computerGroups);
            _computerNavigators = new List<INavigator>();
            // The root navigator is built from the localized label and the number of groups.
            _currentRootNavigator = new RootNavigator(com.CyviVia.ManagementSuite.SLM.Console.View.Properties.Resources.AllComputerGroups, computerGroups.Length);
            _computerNavigators.Add(_currentRootNavigator);
            // The list is bound before the root is selected, so the selection can find the root
            // among the list box items.
            SetComputerNavigatorItemsSource(_computerNavigators);
            SetSelectionToComputerRootNavigator(_currentRootNavigator);
            _currentSelection = _currentRootNavigator;
            SetEnablings();
        }

        public void HandleNavigationItemClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is taken to be a ListBox. Clicking the already selected root raises no
            // SelectionChanged, so this handler applies the root selection again and clears any
            // group selection.
            object selItem = (sender as System.Windows.Controls.ListBox).SelectedItem;

            if (null == selItem)
            {
                return;
            }

            System.Type itemType = selItem.GetType();

            if (typeof(IRootNavigator).IsAssignableFrom(itemType))
            {
                RootNavigator RootNav = selItem as RootNavigator;
                SetSelectionToComputerRootNavigator(RootNav);
            }
        }

        /// <summary>
        /// Event handler that processes selection changes in the computer 
        /// navigator list box
        /// </summary>
        public void HandleNavigatorListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the new item is not a root navigator, newSelection stays null and the call below
            // clears the navigator and group selections on every tab; _currentSelection becomes
            // null, so SetEnablings leaves the buttons as they were.
            RootNavigator newSelection = null;
            object selItem = (sender as System.Windows.Controls.ListBox).SelectedItem;

            if (null == selItem)
            {
                return;
            }

            System.Type itemType = selItem.GetType();

            if (typeof(IRootNavigator).IsAssignableFrom(itemType))
            {
                newSelection = selItem as RootNavigator;
            }

            SetSelectionToComputerRootNavigator(newSelection);
            SetEnablings();
        }

        /// <summary>
        /// Event handler that gets called when user selects a value from the Computer Group List Box.
        /// This must set the delete enable status accordingly.
        /// </summary>
        public void ComputerGroupSelectionChanged(object sender, RoutedEventArgs args)
        {
            // The field is overwritten before the null test, so a cleared list box selection sets
            // it to null and returns without touching _currentSelection or the buttons.
            _currentComputerGroup = (ComputerGroup)((System.Windows.Controls.ListBox)sender).SelectedItem;

            if (null == _currentComputerGroup)
            {
                return;
            }

            SetComputerGroupSelection(_currentComputerGroup);
            SetEnablings();
        }

        /// <summary>
        /// Select an item in the computer group list view by text.  
        /// </summary>
        private void SelectItemByTextInComputerGroups(string findString)
        {
            // Nothing changes when no name matches or when the match is already the current group.
            ComputerGroup retComputerGroup = _cglvd.GetComputerGroupByNameFragment(findString);

            if (null != retComputerGroup && retComputerGroup != _currentComputerGroup)
            {
                _currentComputerGroup = retComputerGroup;
                SetComputerGroupSelection(_currentComputerGroup);
                SetEnablings();
            }
        }

        public ComputerGroup GetSelectedComputerGroup()
        {
            return _currentComputerGroup;
        }

        public void SelectItemByText(string findString)
        {
            // Unlike the private variant, this compares the match with what the Computer tab's
            // group list box shows and only syncs the three group list boxes, leaving
            // _currentComputerGroup, _currentSelection and the navigator selection as they are.
            ComputerGroup selectedGroup = _cglvd.GetComputerGroupByNameFragment(findString);

            if (null != selectedGroup)
            {
                ComputerGroup currentlySelectedComputerGroup = UIbase.Computer_ComputerGroupListBox.SelectedItem as ComputerGroup;

                if (selectedGroup != currentlySelectedComputerGroup)
                {
                    SyncComputerGroupSelection(selectedGroup);
                    SetEnablings();
                }
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Set the widgets computer navigator chevron list box's information source 
        /// </summary>
        private void SetComputerNavigatorItemsSource(List<INavigator> inComputerNavigators)
        {
            // All three tabs share one list instance, so they always show the same navigators.
            UIbase.Computer_ComputerNavigatorListBox.ItemsSource = inComputerNavigators;
            UIbase.Product_ComputerNavigatorListBox.ItemsSource = inComputerNavigators;
            UIbase.License_ComputerNavigatorListBox.ItemsSource = inComputerNavigators;

        }

        /// <summary>
        /// Set the selected item in the widget's chevron navigation list box
        /// </summary>
        private void SetSelectionToComputerRootNavigator(RootNavigator inRootNavigator)
        {
            // Choosing the root navigator clears the group selection on every tab, which keeps the
            // two kinds of selection apart.
            _currentSelection = inRootNavigator;
            SyncNavigatorSelection(inRootNavigator);
            SyncComputerGroupSelection(null);
        }

        public Boolean IsSelectedComputerGroupEditable()
        {
            Boolean isEditable = false;
            if (null != _currentComputerGroup)
            {
                // Only custom groups count as editable; with no group the answer is false.
                if (GroupTypeEnum.Custom == _currentComputerGroup.GroupType)
                {
                    isEditable = true;
                };
            }
            return isEditable;
        }

        /// <summary>
        /// Set the displayed selection in the widget's computer list selection list box 
        /// </summary>
        private void SetComputerGroupSelection(ComputerGroup inCG)
        {
            _currentSelection = inCG;
            SyncComputerGroupSelection(inCG);
            // The navigator selection is cleared on every tab, so a group and the root are never
            // both shown as selected.
            SyncNavigatorSelection(null);
        }

        private void SyncNavigatorSelection(INavigator inNavigator)
        {
            // When clearing, license view updates are suppressed during the three assignments, and
            // usage fetching is paused in every case; both flags are set back to false afterwards,
            // whatever they held before.
            if (null == inNavigator)
            {
                SLM_form.SuppressLicenseViewUpdate = true;
            }
            SlmController.PauseUsageFetch = true;

            UIbase.Computer_ComputerNavigatorListBox.SelectedItem = inNavigator;
            UIbase.Computer_ComputerNavigatorListBox.ScrollIntoView(inNavigator);

            UIbase.Product_ComputerNavigatorListBox.SelectedItem = inNavigator;
            UIbase.Product_ComputerNavigatorListBox.ScrollIntoView(inNavigator);

            UIbase.License_ComputerNavigatorListBox.SelectedItem = inNavigator;
            UIbase.License_ComputerNavigatorListBox.ScrollIntoView(inNavigator);

            SlmController.PauseUsageFetch = false;
            if (null == inNavigator)
            {
                SLM_form.SuppressLicenseViewUpdate = false;
            }
        }

        private void SyncComputerGroupSelection(ComputerGroup inCG)
        {
            // Passing null clears the group selection on all three tabs.
            UIbase.Computer_ComputerGroupListBox.SelectedItem = inCG;
            UIbase.Computer_ComputerGroupListBox.ScrollIntoView(inCG);

            UIbase.Product_ComputerGroupListBox.SelectedItem = inCG;
            UIbase.Product_ComputerGroupListBox.ScrollIntoView(inCG);

            UIbase.License_ComputerGroupListBox.SelectedItem = inCG;
            UIbase.License_ComputerGroupListBox.ScrollIntoView(inCG);
        }

        private void SetEnablings()
        {
            if (null == _currentSelection)
            {
                return;
            }

            System.Type itemType = _currentSelection.GetType();
            if (null == itemType)
            {
                return;
            }

            // Add is on by default; edit and delete come on only when the selection is a computer
            // group, so selecting the root navigator turns them off.
            UIbase.computer_AddGroupButton.IsEnabled = true;
            UIbase.computer_EditButton.IsEnabled = false;
            UIbase.computer_DeleteButton.IsEnabled = false;

            if (typeof(ComputerGroup).IsAssignableFrom(itemType))
            {
                UIbase.computer_EditButton.IsEnabled = true;
                UIbase.computer_DeleteButton.IsEnabled = true;
            }

            // Without edit permission all three buttons are off, whatever is selected.
            if (false == SLMController.canEdit())
            {
                UIbase.computer_AddGroupButton.IsEnabled = false;
                UIbase.computer_EditButton.IsEnabled = false;
                UIbase.computer_DeleteButton.IsEnabled = false;
            }
        }

        #endregion
    }
}
