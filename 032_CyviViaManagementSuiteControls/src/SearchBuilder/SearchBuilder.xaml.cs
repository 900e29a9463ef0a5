/*
 * Holds a list of expression panels, each choosing a criteria field, condition and value, and
 * joins their expressions into one search string with AND or OR as the All/Any combo dictates.
 * Applying a search validates every panel, rebuilds the expression string and the SavedSearch
 * object, then groups panels by their selected criteria into one summary chip each. Removing a
 * chip removes its panels and reapplies, or resets the control when none remain. The panel list in
 * itemsControlCriteria, the operators bound to the combo, savedSearch and dictFilterSummary are
 * shared by all methods. The SearchCriteria setter resets the control, so it has to run before
 * InitSearch or RunSavedSearch load panels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    /// <summary>
    /// Main SearchBuilder UserControl. 
    /// Use InitSearch to initialize/load a saved SearchBuilder view. 
    /// 
    /// Main Features: 
    /// - Support for dynamically changeable search criteria 
    /// - Criteria fields based ValueControl implementations. Can be DatePicker for Dates, TextBox for strings, Combo where the Combo items are returned by the server
    /// - Support for changing the "And" vs. "Or" setting for multiple expressions
    /// - Dynamic add and removal of Search criteria
    /// - Complete control over the Search criteria control hiding / removal mechanism, as each filter summary item controls the removal of the associated 
    ///   search criteria controls
    /// - Criteria field validations
    /// </summary>
    public partial class SearchBuilder : UserControl
    {
        /// <summary>
        /// Bound to cbxAllAny; its first entry is the default selection, and the SearchOperators
        /// setter replaces the whole list.
        /// </summary>
        private List<Operator> operators = new List<Operator>();
        /// <summary>
        /// Every new panel receives this same list as its AvailableCriteria.
        /// </summary>
        private List<Criteria> searchCriteria = new List<Criteria>();
        private bool canUserSaveSearch = false;
        /// <summary>
        /// Built only by a successful ApplySearch; reset to empty by ClearControl.
        /// </summary>
        private String searchExpression = String.Empty;
        /// <summary>
        /// Rebuilt in place on each successful apply and replaced by a new instance in
        /// ClearControl; SavedSearchObject hands out this reference.
        /// </summary>
        private SavedSearch savedSearch = new SavedSearch();
        /// <summary>
        /// Keyed by the Criteria reference a panel has selected; each key yields one FilterSummary
        /// chip listing every panel that uses that criteria.
        /// </summary>
        private Dictionary<Criteria, List<ExpressionPanel>> dictFilterSummary = new Dictionary<Criteria, List<ExpressionPanel>>();

        /// <summary>
        /// Raised at the end of every successful ApplySearch, including applies triggered by value
        /// entry or chip removal.
        /// </summary>
        public delegate void SearchApplied();
        public event SearchApplied OnSearchApplied;

        /// <summary>
        /// Raised when the builder is emptied: Remove all, removal of the last chip, or
        /// ClearSearch(true).
        /// </summary>
        public delegate void CriteriaRemoved();
        public event CriteriaRemoved OnCriteriaRemoved;

        /// <summary>
        /// Raised by either save button; the host reads SavedSearchObject to persist the search.
        /// </summary>
        public delegate void SaveSearch();
        public event SaveSearch OnSaveSearch;

        /// <summary>
        /// Seeds the default All/Any operators and selects All; the single-criteria header text is
        /// set only by the SearchOperators setter, not here.
        /// </summary>
        public SearchBuilder()
        {
            InitializeComponent();
            operators.Add(new Operator(Operator.OperatorType.All));
            operators.Add(new Operator(Operator.OperatorType.Any));

            cbxAllAny.ItemsSource = operators;
            cbxAllAny.SelectedIndex = 0;
           
        }

        #region Public Interface

        /// <summary>
        /// Initializes the Search Builder given a particular SavedSearch. Updates all the search criteria expression controls based on the 
        /// SavedExpressions 
        /// </summary>
        /// <param name="savedSearch"></param>
        public void InitSearch(SavedSearch savedSearch)
        {
            // A null search leaves the current panels, operator and visibility untouched.
            if (savedSearch == null)
            {
                return;
            }

            // Selects the combo entry whose type matches the saved operator; if none matches, the
            // current selection stays.
            if (cbxAllAny.Items.Count > 0)
            {
                for (int idx = 0; idx < cbxAllAny.Items.Count; idx++)
                {
                    Operator currOperator = cbxAllAny.Items[idx] as Operator;
                    if (currOperator.Type == savedSearch.OperatorType)
                    {
                        cbxAllAny.SelectedIndex = idx;
                        break;
                    }
                }
            }
            
            // Panels are dropped before reloading, so zero saved expressions leaves the builder
            // with no panels at all.
            this.itemsControlCriteria.Items.Clear();

            // Each expression is appended in saved order; AddPanel first picks an unused criteria,
            // then SetValues overrides it with the saved field.
            foreach (SavedExpression sEx in savedSearch.SavedExpressions)
            {
                AddPanel(sEx.CriteriaDBFieldId, sEx.ConditionType, sEx.Value);
            }

            // Needed because ClearControl, which the SearchCriteria setter runs, collapses the
            // whole control.
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Initializes the Search Builder given a particular SavedSearch, applies the search. Updates all the search criteria expression 
        /// controls based on the SavedExpressions 
        /// </summary>
        /// <param name="savedSearch"></param>
        public void RunSavedSearch(SavedSearch savedSearch)
        {
           // If the loaded panels fail validation, ApplySearch returns false and the criteria view
           // stays open so the user can correct them.
           this.InitSearch(savedSearch);

            if (ApplySearch())
            {
                this.pnlSearchBuilder.Visibility = Visibility.Collapsed;
                pnlSearchSummary.Visibility = Visibility.Visible;
            }

            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Programmatically removes the specified ExpressionPanel. 
        /// The UI is updated depending on the number of ExpressionPanels remaining on the display.
        /// 
        /// If there are only one of none Expression panels left, the UI is updated to reflect this. e.g. hide the "And / Or section"
        /// 
        /// Internally this method is called by the ExpressionPanel 
        /// </summary>
        /// <param name="pnl"></param>
        public void RemovePanel(ExpressionPanel pnl)
        {
            // With no panels left the headers are not touched; filter_OnClearCriteria handles that
            // case by calling ClearControl.
            itemsControlCriteria.Items.Remove(pnl);
            if (itemsControlCriteria.Items.Count == 0)
            {
              return;
            }

            // One remaining panel, or only one configured operator, shows the single-criteria
            // header instead of the All/Any combo, and the first panel is flagged as sole.
            if (itemsControlCriteria.Items.Count == 1 || operators.Count == 1)
            {
                ExpressionPanel panel = itemsControlCriteria.Items[0] as ExpressionPanel;
                panel.IsSolePanel = true;
                txtBlkSingleSearchHdr.Visibility = Visibility.Visible;
                pnlMultiSearchHdr.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtBlkSingleSearchHdr.Visibility = Visibility.Collapsed;
                pnlMultiSearchHdr.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Programmatically adds a new ExpressionPanel in the UI or below the specified ExpressionPanel. 
        /// 
        /// The AddPanel action updates the UI and selectable criteria depending on the number of ExpressionPanels shown and criteria remaining
        /// 
        /// If there are only one or none Expression panels left, the UI is updated to reflect this. e.g. hide the "And / Or section"
        /// 
        /// Internally this method is called by the ExpressionPanel 
        /// </summary>
        /// <param name="pnlBefore"></param>
        /// <returns></returns>
        public ExpressionPanel AddPanel(ExpressionPanel pnlBefore)
        {
            // The first panel is created as sole; any later add clears the sole flag on every
            // existing panel before creating the new one.
            ExpressionPanel pnlNew = null;

            if (itemsControlCriteria.Items.Count == 0)
            {
                pnlNew = new ExpressionPanel(true);
            }
            else
            {
                foreach (ExpressionPanel epnl in itemsControlCriteria.Items)
                {
                    epnl.IsSolePanel = false;
                }
                pnlNew = new ExpressionPanel(false);
            }

        
            // These handlers route a panel's add button, remove button and value entry back into
            // this control.
            pnlNew.OnAddPanel += new ExpressionPanel.AddPanel(this.OnAddPanel);
            pnlNew.OnRemovePanel += new ExpressionPanel.RemovePanel(this.OnRemovePanel);
            pnlNew.OnValueEntered += new ExpressionPanel.ValueEntered(this.OnValueEntered);
            pnlNew.AvailableCriteria = SearchCriteria;
            pnlNew.Margin = new Thickness(4, 0, 4, 0); 

            // Set the selected Criteria so that it shows a search criteria that is unselected elsewhere 
            if (itemsControlCriteria.Items.Count > 0)
            {
                // Picks the first criteria, in SearchCriteria order, that no existing panel has
                // selected, comparing by reference; e.g. criteria A, B, C with panels on A and C
                // gives the new panel B. If all are used, the panel keeps its own default, and the
                // very first panel never gets an explicit selection here.
                bool criteriaUsed = false;

                foreach (Criteria crit in SearchCriteria)
                {
                    criteriaUsed = false;

                    foreach (ExpressionPanel pnl in itemsControlCriteria.Items)
                    {
                        if (pnl.SelectedCriteria == crit)
                        {
                            criteriaUsed = true;
                            break;
                        }
                    }

                    if (!criteriaUsed)
                    {
                        pnlNew.SelectedCriteria = crit;
                        break;
                    }
                }
            }

            // Null appends at the end; otherwise the panel goes directly after pnlBefore, and a
            // pnlBefore that is not in the list gives IndexOf -1, so the insert lands at index 0.
            if (pnlBefore == null)
            {
                itemsControlCriteria.Items.Add(pnlNew);
            }
            else
            {
                itemsControlCriteria.Items.Insert(itemsControlCriteria.Items.IndexOf(pnlBefore) + 1, pnlNew);
            }

            // Same header rule as RemovePanel, evaluated after the insert so the new count is
            // used.
            if (itemsControlCriteria.Items.Count == 1 || operators.Count == 1)
            {
                txtBlkSingleSearchHdr.Visibility = Visibility.Visible;
                pnlMultiSearchHdr.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtBlkSingleSearchHdr.Visibility = Visibility.Collapsed;
                pnlMultiSearchHdr.Visibility = Visibility.Visible;
            }

            return pnlNew;
        }

        /// <summary>
        /// Clears the entire SearchBuilder, resets all the Criteria based ExpressionPanels to the initial state. 
        /// </summary>
        public void ClearSearch(bool raiseEvent)
        {
            // ClearControl leaves one fresh sole panel and collapses the control; the event is
            // raised only when requested and subscribed.
            ClearControl();
            if (raiseEvent && OnCriteriaRemoved != null)
            {
                OnCriteriaRemoved();
            }
        }

        /// <summary>
        /// Fires an apply on each value entry; when validation fails, ApplySearch returns false and
        /// nothing else changes.
        /// </summary>
        private void OnValueEntered()
        {
            ApplySearch();
        }

        private void OnAddPanel(ExpressionPanel sender)
        {
            this.AddPanel(sender);
        }

        private void OnRemovePanel(ExpressionPanel sender)
        {
            RemovePanel(sender);
        }

        /// <summary>
        /// Always appends; the criteria chosen by the unused-criteria rule is overwritten by
        /// SetValues.
        /// </summary>
        public void AddPanel(String criteriaFieldId, Condition.ConditionType conditionType, object value)
        {
            ExpressionPanel panel = AddPanel(null);
            panel.SetValues(criteriaFieldId, conditionType, value);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Validates every panel without stopping at the first failure, so each panel gets to flag
        /// its own error; zero panels counts as valid.
        /// </summary>
        public bool ValidateInput()
        {
            bool isInputOK = false;
            ExpressionPanel panelWithError = null;

            foreach (ExpressionPanel pnl in itemsControlCriteria.Items)
            {
                if (!pnl.Validate())
                {
                    panelWithError = pnl;
                }
            }

            if (panelWithError != null)
            {
                isInputOK = false;
            }
            else
            {
                isInputOK = true;
            }

            return isInputOK;
        }

        /// <summary>
        /// Applies the Search: updates the Number of filter summaries based on the criteria fields selected. 
        /// Each filter summary points to a list of associated Search criteria panels. 
        /// </summary>
        /// <returns></returns>
        private bool ApplySearch()
        {
            // Failing validation returns before any state changes, so the previous expression,
            // saved search and chips remain.
            if (!ValidateInput())
            {
                return false; 
            }

            searchExpression = String.Empty;
            int numOfPanels = itemsControlCriteria.Items.Count;

            // A single panel contributes its expression with no operator; zero panels run the loop
            // zero times, leaving the expression empty.
            if (numOfPanels == 1)
            {
                ExpressionPanel panel = itemsControlCriteria.Items[0] as ExpressionPanel;
                searchExpression = panel.Expression;
            }
            else
            {
                // The separator is skipped only for the last panel, found by reference; e.g.
                // panels X, Y, Z under Any give "X OR Y OR Z", with no parentheses added around
                // each part.
                foreach (ExpressionPanel pnlEx in itemsControlCriteria.Items)
                {
                    searchExpression += pnlEx.Expression;

                    Operator selectedOperator = cbxAllAny.SelectedItem as Operator;
                    if (pnlEx != (ExpressionPanel)itemsControlCriteria.Items[numOfPanels - 1])
                    {
                        if (selectedOperator.Type == Operator.OperatorType.All)
                        {
                            searchExpression += " AND ";
                        }
                        else
                        {
                            searchExpression += " OR ";
                        }
                    }
                }
            }
            // The operator is stored even for one panel, so reloading restores the same combo
            // choice.
            Operator currentOperator = cbxAllAny.SelectedItem as Operator;
            savedSearch.OperatorType = currentOperator.Type;

            //  Update the SavedSearch object in a form that can be persisted on the backend 
            savedSearch.SavedExpressions.Clear();
            // SavedExpressions is cleared on the existing instance, so a host still holding
            // SavedSearchObject sees the new contents.
            dictFilterSummary.Clear();

            foreach (ExpressionPanel pnlEx in itemsControlCriteria.Items)
            {
                savedSearch.SavedExpressions.Add(pnlEx.SavedExpression);
                // Panels on criteria A, B, A give two keys: A with the first and third panels, B
                // with the second, so A's chip removes both A panels.
                if (dictFilterSummary.ContainsKey(pnlEx.SelectedCriteria))
                {
                    dictFilterSummary[pnlEx.SelectedCriteria].Add(pnlEx);
                }
                else
                {
                    List<ExpressionPanel> exPanels = new List<ExpressionPanel>();
                    exPanels.Add(pnlEx);
                    dictFilterSummary.Add(pnlEx.SelectedCriteria, exPanels);
                }
            }

            // Chips are discarded and recreated on each apply, so they always match the last
            // successful apply.
            this.pnlFilters.Children.Clear();

            foreach (KeyValuePair<Criteria, List<ExpressionPanel>> kvp in dictFilterSummary)
            {
                FilterSummary filter = new FilterSummary();
                filter.ExpressionPanels = kvp.Value;
                filter.Margin = new Thickness(0, 0, 5, 8);
                filter.OnClearCriteria += new FilterSummary.ClearCriteria(filter_OnClearCriteria);
                this.pnlFilters.Children.Add(filter);
            }

            // Saving is enabled only after a successful apply; ClearControl disables it again.
            btnSaveAs.IsEnabled = true;
            btnSaveAs2.IsEnabled = true;

            if (OnSearchApplied != null)
            {
                OnSearchApplied();
            }
            return true;
        }

        /// <summary>
        /// Removing a chip removes all panels it groups; if any panels remain the search is
        /// reapplied, otherwise the control resets and OnCriteriaRemoved fires.
        /// </summary>
        void filter_OnClearCriteria(FilterSummary sender)
        {
            FilterSummary filter = sender;
            if (filter != null)
            {
                foreach (ExpressionPanel epanel in filter.ExpressionPanels)
                {
                    RemovePanel(epanel);
                }

                if (this.itemsControlCriteria.Items.Count > 0)
                {
                    ApplySearch();
                }
                else
                {
                    ClearControl();

                    if (OnCriteriaRemoved != null)
                    {
                        OnCriteriaRemoved();
                    }
                }
            }
        }


        /// <summary>
        /// Resets the Search builder to the initial "New Search" view state
        /// </summary>
        private void ClearControl()
        {
            // The panel list is emptied before AddPanel(null), so the new panel sees a count of
            // zero and is created as the sole panel.
            itemsControlCriteria.Items.Clear();
            pnlFilters.Children.Clear();
            // A new instance, so a reference the host obtained earlier keeps its old contents.
            savedSearch = new SavedSearch();
            btnSaveAs.IsEnabled = false;
            btnSaveAs2.IsEnabled = false;
            searchExpression = String.Empty;
            AddPanel(null);

            pnlSearchBuilder.Visibility = Visibility.Visible;
            pnlSearchSummary.Visibility = Visibility.Collapsed;
            // The whole control is hidden; InitSearch, RunSavedSearch or the host must make it
            // visible again.
            this.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Same reset as ClearSearch(true), but the event is raised whenever it has subscribers.
        /// </summary>
        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            ClearControl();
            if (OnCriteriaRemoved != null)
            {
                OnCriteriaRemoved();
            }
        }

        /// <summary>
        /// A successful apply switches to the summary view; a failed validation simply leaves the
        /// criteria view as it is.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (ApplySearch())
            {
                pnlSearchBuilder.Visibility = Visibility.Collapsed;
                pnlSearchSummary.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only switches views; panels, chips and the expression are unchanged.
        /// </summary>
        private void btnShowCriteria_Click(object sender, RoutedEventArgs e)
        {  
            pnlSearchBuilder.Visibility = Visibility.Visible;
            pnlSearchSummary.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only switches views, even if no search has been applied and the summary is empty.
        /// </summary>
        private void btnHideCriteria_Click(object sender, RoutedEventArgs e)
        {
            pnlSearchBuilder.Visibility = Visibility.Collapsed;
            pnlSearchSummary.Visibility = Visibility.Visible;
        }
        #endregion

        /// <summary>
        /// Must call either this setter or the SearchCriteria property before using the SearchBuilder control. 
        /// 
        /// Dictates which "And"/"Or" operators are allowed in the search builder UI. 
        /// </summary>
        public List<Operator> SearchOperators
        {
            get
            {
                // Returns the live list bound to the combo.
                return operators;
            }
            set
            {
                // The caller's list itself is kept; when it is empty, the defaults below are added
                // to that same list.
                operators = value;
                if (operators.Count > 0)
                {
                    cbxAllAny.ItemsSource = operators; 
                    cbxAllAny.SelectedIndex = 0;
                    // By Default, if the user only specifies a single search criteria, then we will do an "All" search on it.
                    // Note, the "All" search over a single expression is quite similar to doing an "Any", it just allows the 
                    // the flexibility of expanding to using a modifier in the future without losing continuity
                    if (operators[0].Type == Operator.OperatorType.All)
                    {
                        // The header follows the first operator because it is the one selected by
                        // default and used for single-panel searches.
                        txtBlkSingleSearchHdr.Text = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_SINGLE_CRITERIA_ALL_HDR;
                    }
                    else
                    {
                        txtBlkSingleSearchHdr.Text = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_SINGLE_CRITERIA_ANY_HDR;
                    }
                }
                else
                {
                    // An empty list falls back to All and Any, with All selected.
                    operators.Add(new Operator(Operator.OperatorType.All));
                    operators.Add(new Operator(Operator.OperatorType.Any));
                    cbxAllAny.ItemsSource = operators;
                    cbxAllAny.SelectedIndex = 0;
                    txtBlkSingleSearchHdr.Text = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_SINGLE_CRITERIA_ALL_HDR;
                }
            }
        }

        /// <summary>
        /// Must call either this setter or the SearchOperators property before using the SearchBuilder control. 
        /// 
        /// Sets the Search criteria fields that are user selectable. 
        /// </summary>
        public List<Criteria> SearchCriteria
        {
            set
            {
                this.searchCriteria = value;
                // Setting criteria runs ClearControl, which removes all panels, hides the control
                // and leaves one panel built from the new list.
                ClearControl();
            }
            get
            {
                return this.searchCriteria;
            }
        }

        /// <summary>
        /// Provides the search criteria fields currently selected. 
        /// </summary>
        public List<Criteria> SelectedSearchCriteria
        {
            // One entry per panel in display order; duplicates remain when several panels share a
            // criteria.
            get
            {
                List<Criteria> criteria = new List<Criteria>();
                foreach (ExpressionPanel pnl in itemsControlCriteria.Items)
                {
                    criteria.Add(pnl.SelectedCriteria);
                }
                return criteria;
            }
        }
        /// <summary>
        /// Gets the search expression
        /// </summary>
        public string SearchExpression
        {
            // Reflects the last successful apply, not the panels as currently edited.
            get { return this.searchExpression; }
        }


        /// <summary>
        /// Returns the SavedSearch object which represents the currently applied search. Useful for saving and loading Search object states
        /// from a backed database
        /// </summary>
        public SavedSearch SavedSearchObject
        {
            get { return this.savedSearch; }
        }

        /// <summary>
        /// Gets or sets the value of CanUserSaveSearch. CanUserSaveSearch controls whether the App developer has enabled a user of
        /// the search builder to save a particular search or not. Used for controling visibility of the "Save Search" buttons. 
        /// </summary>
        public bool CanUserSaveSearch
        {
            // Controls visibility only; whether the save buttons are enabled depends on apply and
            // clear.
            set 
            {
                canUserSaveSearch = value;
                if (canUserSaveSearch)
                {
                    btnSaveAs.Visibility = Visibility.Visible;
                    btnSaveAs2.Visibility = Visibility.Visible;
                }
                else
                {
                    btnSaveAs.Visibility = Visibility.Collapsed;
                    btnSaveAs2.Visibility = Visibility.Collapsed;
                }
            }
            get { return this.canUserSaveSearch; }
        }

        /// <summary>
        /// Shared by both save buttons, in the criteria view and the summary view.
        /// </summary>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnSaveSearch != null)
            {
                OnSaveSearch();
            }
        }
    }
}
