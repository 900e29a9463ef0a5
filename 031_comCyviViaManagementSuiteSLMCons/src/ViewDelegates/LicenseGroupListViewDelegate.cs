/*
 * Keeps the licence-group list in the left pane: the full array given to SetLicenseGroupList, a
 * LICENSE-only subset built lazily from it, and the list box bound to one or the other according
 * to ShowAutoGroups. Flipping ShowAutoGroups rebinds the list box through
 * RefreshLicenseGroupListView while trying to keep the selected group. Type-ahead search walks
 * whichever array is bound, starting after the current selection and wrapping to the top, so
 * search indexes line up with list box positions only while that array is the one bound.
 * SetLicenseGroupList must run before any refresh or search, since both read lGroups.
 */
#region using directives

using System;
using System.Collections.Generic;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    /// <summary>
    /// Contains actions the License Group UI can take.
    /// </summary>
    public class LicenseGroupListViewDelegate : SLMViewDelegate
    {
        /// <summary>
        /// Full list as last passed to SetLicenseGroupList; null until then.
        /// </summary>
        private LicenseGroup[] lGroups = null;
        /// <summary>
        /// LICENSE-type subset of lGroups, created on the first refresh while it is still null.
        /// </summary>
        private LicenseGroup[] filteredLicenseGroups;
        /// <summary>
        /// Last non-null selection seen by a refresh, reapplied after the list box is rebound.
        /// </summary>
        private LicenseGroup previouslySelectedLicenseGroup;
        /// <summary>
        /// True means every group type is listed; false limits the list to LICENSE groups.
        /// </summary>
        private bool _showAutoGroups = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseGroupListViewDelegate"/> class.
        /// </summary>
        /// <param name="SLMForm">The SLM form.</param>
        public LicenseGroupListViewDelegate(SLM_form SLMForm) : base(SLMForm)
        {
            

        }

        /// <summary>
        /// Does the license group match string.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="inName">The in name.</param>
        /// <returns>true if the string inName is contained in the name of the license group being sent in</returns>
        private bool LicenseGroupMatchesString(LicenseGroup group, string inName)
        {
            bool retVal = false;
            // Case-insensitive substring test, not a prefix test: with "lic", both "Licences" and
            // "Old Licences" match.
            if (group.Name.ToLowerInvariant().Contains(inName.ToLowerInvariant()))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Gets the license group search start index.
        /// </summary>
        /// <param name="inName">The prefix to search for</param>
        /// <remarks>private by default</remarks>
        /// <returns>the index of the next matching license group after the highlighted license group</returns>
        private int GetLicenseGroupSearchStartIndex(string inName)
        {
            int licGroupSearchStartIndex = 0;
            // SelectedIndex is -1 when nothing is selected, so the search then starts at the top.
            if (UIbase.LicenseGroupListBox.SelectedIndex >= 0)
            {
                licGroupSearchStartIndex = UIbase.LicenseGroupListBox.SelectedIndex;
                // if already highlighted lic group matched the user input string, start search from the next license group
                LicenseGroup[] tmpLicenseGroups = ShowAutoGroups ? lGroups : filteredLicenseGroups;
                // A selected group that already matches is skipped so that repeated typing moves
                // on; one that does not match is itself checked first.
                if (LicenseGroupMatchesString(tmpLicenseGroups[licGroupSearchStartIndex], inName))
                {
                    if (licGroupSearchStartIndex < tmpLicenseGroups.Length)
                    {
                        licGroupSearchStartIndex++;
                    }
                }
            }
            return licGroupSearchStartIndex;
        }

        /// <summary>
        /// Gets the license group by name fragment.
        /// </summary>
        /// <param name="inPrefix">The in prefix.</param>
        /// <returns>the idx of the next license group that matches the user typed in text</returns>
        public LicenseGroup GetLicenseGroupByNameFragment(string inPrefix)
        {
            // An empty fragment would match every name, so it is answered with null instead.
            if (inPrefix.Length == 0)
            { // If the user hit Fwd-Del, we'll get called with an empty string, so safely ignore that
                return null;
            }

            LicenseGroup foundLicenseGroup = null;

            LicenseGroup[] tmpLicenseGroups = ShowAutoGroups ? lGroups : filteredLicenseGroups;

            // first we search from the starting license group till the end of available license groups
            for (int idx = GetLicenseGroupSearchStartIndex(inPrefix); idx < tmpLicenseGroups.Length && foundLicenseGroup == null; idx++)
            {
                if (LicenseGroupMatchesString(tmpLicenseGroups[idx], inPrefix))
                {
                    foundLicenseGroup = tmpLicenseGroups[idx];
                    return foundLicenseGroup;
                }
            }

            // if no license group is found yet, we go from the beginning of the license group in the controller alphabetized license group list
            for (int idx = 0; idx < tmpLicenseGroups.Length && foundLicenseGroup == null; idx++)
            {
                if (LicenseGroupMatchesString(tmpLicenseGroups[idx], inPrefix))
                {
                    foundLicenseGroup = tmpLicenseGroups[idx];
                    return foundLicenseGroup;
                }
            }

            return foundLicenseGroup;
        }

        /// <summary>
        /// Sets the list of License Groups in the left pane.
        /// </summary>
        /// <param name="lGroups">The l groups.</param>
        public void SetLicenseGroupList(LicenseGroup[] lGroups)
        {
            this.lGroups = lGroups;  // set the license group list
            UIbase.LicenseGroupListBox.ItemsSource = lGroups;
            
            // The selection is cleared after binding so that no group starts highlighted.
            if (UIbase.LicenseGroupListBox.Items.Count > 0)
            {
                UIbase.LicenseGroupListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Sets the selection to license group.
        /// </summary>
        /// <param name="inLicenseGroup">The in license group.</param>
        public void SetSelectionToLicenseGroup(LicenseGroup inLicenseGroup)
        {
            UIbase.LicenseGroupListBox.SelectedItem = inLicenseGroup;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show license groups of all types.
        /// </summary>
        /// <value><c>true</c> if [show auto groups]; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// When false, only license groups of type LICENSE are shown.
        /// </remarks>
        public bool ShowAutoGroups
        {
            get
            {
                return _showAutoGroups;
            }
            set
            {
                // Only a real change triggers the rebind, so setting the same value twice costs
                // nothing.
                if (_showAutoGroups != value)
                {
                    _showAutoGroups = value;
                    RefreshLicenseGroupListView();
                }
            }
        }

        /// <summary>
        /// Refreshes the license group list view.
        /// </summary>
        public void RefreshLicenseGroupListView()
        {
            if (filteredLicenseGroups == null)
            {
                filteredLicenseGroups = FilterLicenseGroups(lGroups);
            }
            // Remembers the current selection before rebinding; with nothing selected, the group
            // remembered earlier is kept instead.
            LicenseGroup newSelection = UIbase.LicenseGroupListBox.SelectedItem as LicenseGroup;
            if (newSelection != null)
            {
                previouslySelectedLicenseGroup = newSelection;
            }
            LicenseGroup[] tmpLicenseGroups = ShowAutoGroups ? lGroups : filteredLicenseGroups;
            // ItemsSource is cleared first because Items cannot be changed while an ItemsSource is
            // set; clearing both leaves the list box empty before it is rebound.
            UIbase.LicenseGroupListBox.ItemsSource = null;
            UIbase.LicenseGroupListBox.Items.Clear();
            UIbase.LicenseGroupListBox.ItemsSource = tmpLicenseGroups;
            ResetScroll(UIbase.LicenseGroupListBox);
            // Reselects the remembered group by reference, so the same object must be in the newly
            // bound array to be found.
            SetSelectionToLicenseGroup(previouslySelectedLicenseGroup);

        }

        /// <summary>
        /// Determines whether the license group should be shown.
        /// </summary>
        private bool Showable(LicenseGroup inLicenseGroup)
        {
            bool returnX = false;
            if (_showAutoGroups)
            {
                returnX = true;
            }
            else
            {
                returnX = GroupTypeEnum.LICENSE == inLicenseGroup.GroupType;
            }
            return returnX;
        }

        /// <summary>
        /// Filters the license groups.
        /// </summary>
        /// <param name="unfilteredLicenseGroups">The license groups to be filtered.</param>
        /// <returns>A new array with license groups of type license</returns>
        private LicenseGroup[] FilterLicenseGroups(LicenseGroup[] unfilteredLicenseGroups)
        {
            List<LicenseGroup> newLGList = new List<LicenseGroup>();
            // Keeps only LICENSE-type groups, in their original order, in a new array; the input
            // array is left unchanged.
            foreach (LicenseGroup lg in unfilteredLicenseGroups)
            {
                if (GroupTypeEnum.LICENSE == lg.GroupType)
                {
                    newLGList.Add(lg);
                }
            }
            return newLGList.ToArray();
        }

        /// <summary>
        /// Gets the license groups.
        /// </summary>
        public LicenseGroup[] GetLicenseGroupSlices()
        {
            if (_showAutoGroups)
            {
                if (filteredLicenseGroups == null)
                {
                    RefreshLicenseGroupListView();
                }
                return filteredLicenseGroups;
            }
            else
            {
                return lGroups;
            }
        }
    }
}
