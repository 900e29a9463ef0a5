/*
 * Builds one row of a search filter, in which the user picks a criteria field, then a condition
 * valid for that field, then a value in whichever editor suits the field type and condition.
 * Choosing a criteria fills the condition list, and choosing a condition collapses every value
 * editor and shows one, so later code treats visibility as the record of which value is in play.
 * Validate, Expression, ExpressionToolTip and SavedExpression all read the shared selectedCriteria
 * and selectedCondition fields and the one visible editor. SetValues restores a saved row by
 * replaying the same selections in order, and the buttons and Enter key raise events for the
 * hosting container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using CyviVia.ManagementSuite.Controls.Extensions;
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public partial class ExpressionPanel : UserControl
    {
        /// <summary>
        /// Add and remove pass the row itself, so a handler can tell which row in a list of rows
        /// asked.
        /// </summary>
        public delegate void AddPanel(ExpressionPanel sender);
        public delegate void RemovePanel(ExpressionPanel sender);
        public delegate void ValueEntered();

        /// <summary>
        /// Raised without a null check, so a host should subscribe before the user can click or
        /// press Enter.
        /// </summary>
        public event AddPanel OnAddPanel;
        public event RemovePanel OnRemovePanel;
        public event ValueEntered OnValueEntered;

        /// <summary>
        /// Kept in step by the selection handlers below; selectedCondition is only meaningful once
        /// selectedCriteria is set.
        /// </summary>
        System.Collections.Generic.List<Criteria> availCriteria = new System.Collections.Generic.List<Criteria>();
        Criteria selectedCriteria = null;
        Condition selectedCondition = null;
        bool isSolePanel = true;

        /// <summary>
        /// Leaves the within value, unit list and date pickers at their markup defaults, because
        /// InitPanels is only run by the other constructor.
        /// </summary>
        public ExpressionPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passing true disables the remove button through IsSolePanel, so a lone row cannot remove
        /// itself.
        /// </summary>
        public ExpressionPanel(bool isOnlyPanel)
        {
            InitializeComponent();
            InitPanels();
            this.IsSolePanel = isOnlyPanel;
        }

        void InitPanels()
        {
            // Starts the interval at 1, so a fresh "in the last" row reads as one day back.
            txtBoxWithinValue.Value = 1;

            System.Collections.Generic.List<SearchDate> dateUnits = new System.Collections.Generic.List<SearchDate>();
            dateUnits.Add(new SearchDate(SearchDate.DateType.Days));
            dateUnits.Add(new SearchDate(SearchDate.DateType.Weeks));
            dateUnits.Add(new SearchDate(SearchDate.DateType.Months));
            dateUnits.Add(new SearchDate(SearchDate.DateType.Years));

            // Index 0 is Days, given the order the units are added above.
            cbxWithinValue.ItemsSource = dateUnits;
            cbxWithinValue.SelectedIndex = 0;

            DateTime now = DateTime.Today;
            this.datePickerSingle.SelectedDate = now;
            this.datePickerLast.SelectedDate = now;
            // The range pickers start one month back through today, so a fresh "between" row
            // covers the last month.
            this.datePickerFirst.SelectedDate = now.AddMonths(-1);
        }

        /// <summary>
        /// Restores a row from its saved parts; it works in this order because each selection fires
        /// the handlers below synchronously, filling the condition list before it is searched and
        /// showing the right value editor before the value is applied. An id or type with no match
        /// leaves that combo box on its current selection.
        /// </summary>
        public void SetValues(string criteriaFieldId, Condition.ConditionType conditionType, object value)
        {
            int count = this.cbxCriteria.Items.Count;
            if(count > 0)
            {
                for(int i = 0; i < count; i++)
                {
                    Criteria item = this.cbxCriteria.Items[i] as Criteria;
                    if (item.DBFieldId == criteriaFieldId)
                    {
                        // Fires cbxCriteria_SelectionChanged, which replaces cbxCondition's items
                        // with this criteria's valid conditions.
                        this.cbxCriteria.SelectedIndex = i;
                        break;
                    }
                }
            }

            int conditionCount = this.cbxCondition.Items.Count;
            if (conditionCount > 0)
            {
                for (int j = 0; j < conditionCount; j++)
                {
                    Condition conditionItem = this.cbxCondition.Items[j] as Condition;
                    if (conditionItem.Type == conditionType)
                    {
                        // Fires cbxCondition_SelectionChanged, which shows the matching editor
                        // and, for enum fields, loads cbxValues before the lookup below.
                        this.cbxCondition.SelectedIndex = j;
                        break;
                    }
                }
            }

            // The runtime type of value picks the editor, mirroring the types
            // GenerateSavedExpression stores, so a saved row round-trips.
            if (value is string)
            {
                this.txtBoxStringValue.Text = (string)value;
            }
            else if (value is DateTime)
            {
                this.datePickerSingle.SelectedDate = (DateTime)value;
            }
            else if (value is SearchValue)
            {
                SearchValue cbValue = (SearchValue)value;
                int cbxValuesCount = this.cbxValues.Items.Count;
                if(cbxValuesCount > 0)
                {
                    for (int k = 0; k < cbxValuesCount; k++)
                    {
                        SearchValue item = this.cbxValues.Items[k] as SearchValue;
                        // Matches by Id rather than reference, since a saved SearchValue need not
                        // be the same instance as the list item.
                        if (item.Id == cbValue.Id)
                        {
                            this.cbxValues.SelectedIndex = k;
                            break;
                        }
                    }
                }
            }
            else if (value is WithinDate)
            {
                WithinDate within = (WithinDate)value;
                txtBoxWithinValue.Value = within.IntervalValue;
                int withinCount = this.cbxWithinValue.Items.Count;
                if(withinCount > 0)
                {
                    for (int m = 0; m < withinCount; m++)
                    {
                        SearchDate item = this.cbxWithinValue.Items[m] as SearchDate;
                        if (item.Type == within.IntervalType)
                        {
                            this.cbxWithinValue.SelectedIndex = m;
                            break;
                        }
                    }
                }
            }
            else if (value is BetweenDates)
            {
                BetweenDates between = (BetweenDates)value;
                datePickerFirst.SelectedDate = between.FirstDate;
                datePickerLast.SelectedDate = between.LastDate;
            }
            
        }

        /// <summary>
        /// Checks only the visible editor and returns false at the first empty one, after clearing
        /// any earlier error so a corrected field stops showing it. Enum rows always pass, since
        /// cbxValues is not checked.
        /// </summary>
        public bool Validate()
        {
            if (txtBoxStringValue.Visibility == Visibility.Visible)
            {
                txtBoxStringValue.ClearValidationError();

                // Only an empty string fails here; whitespace-only text passes.
                if(txtBoxStringValue.Text == string.Empty)
                {
                    txtBoxStringValue.SetValidation(CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_ENTER_VALUE);
                    txtBoxStringValue.RaiseValidationError();

                    return false;
                }
            }

            if (pnlWithinDate.Visibility == Visibility.Visible)
            {
                txtBoxWithinValue.ClearValidationError();
                if (txtBoxWithinValue.Value == null)
                {
                    txtBoxWithinValue.SetValidation(CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_ENTER_VALUE);
                    txtBoxWithinValue.RaiseValidationError();

                    return false;
                }
            }

            if (datePickerSingle.Visibility == Visibility.Visible)
            {
                datePickerSingle.ClearValidationError();

                if (datePickerSingle.SelectedDate == null)
                {
                    datePickerSingle.SetValidation(CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_ENTER_DATE);
                    datePickerSingle.RaiseValidationError();

                    return false;
                }
            }

            // Both pickers are checked before returning, so the user sees an error on each empty
            // end of the range at once.
            if (pnlBetweenDate.Visibility == Visibility.Visible)
            {
                bool valid = true;
                datePickerFirst.ClearValidationError();
                datePickerLast.ClearValidationError();

                if (datePickerFirst.SelectedDate == null)
                {
                    datePickerFirst.SetValidation(CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_ENTER_DATE);
                    datePickerFirst.RaiseValidationError();

                    valid = false;
                }

                if (datePickerLast.SelectedDate == null)
                {
                    datePickerLast.SetValidation(CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.SEARCHBLDR_ENTER_DATE);
                    datePickerLast.RaiseValidationError();

                    valid = false;
                }

                return valid;
            }

            return true;
        }

        /// <summary>
        /// Turns the interval and unit into a short date string counting back from today, for
        /// example 3 with Weeks gives today minus 21 days. It casts the box's value directly, so it
        /// needs the value Validate checks for.
        /// </summary>
        private string GetWithinDate()
        {
            double doubleDateSelected = (double)txtBoxWithinValue.Value;
            // Truncates toward zero, so 2.7 months becomes 2.
            int dateSelected = (int)doubleDateSelected;
            SearchDate searchWithin = (SearchDate)cbxWithinValue.SelectedItem;
            SearchDate.DateType selectedWithin = searchWithin.Type;

            switch (selectedWithin)
            {
                case SearchDate.DateType.Days:
                    {
                        DateTime subDays = DateTime.Today.AddDays(dateSelected * -1);
                        return subDays.ToShortDateString();
                    }
                case SearchDate.DateType.Weeks:
                    {
                        DateTime subWeeks = DateTime.Today.AddDays(dateSelected * -7);
                        return subWeeks.ToShortDateString();
                    }
                case SearchDate.DateType.Months:
                    {
                        DateTime subMonths = DateTime.Today.AddMonths(dateSelected * -1);
                        return subMonths.ToShortDateString();
                    }
                case SearchDate.DateType.Years:
                    {
                        DateTime subYears = DateTime.Today.AddYears(dateSelected * -1);
                        return subYears.ToShortDateString();
                    }
                // Reached only for a unit outside the four added in InitPanels.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Ignores any criteria not in AvailableCriteria; setting SelectedItem also fires the
        /// selection handler, which reloads the conditions.
        /// </summary>
        public Criteria SelectedCriteria
        {
            get { return selectedCriteria; }
            set
            {
                if(availCriteria.Contains(value))
                {
                    selectedCriteria = value;
                    cbxCriteria.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Replacing the list selects the first item, cascading through both handlers so the row
        /// always has a criteria, condition and visible editor when the list is non-empty.
        /// </summary>
        public System.Collections.Generic.List<Criteria> AvailableCriteria
        {
            get { return availCriteria; }
            set
            {
                availCriteria = value;
                cbxCriteria.ItemsSource = value;

                if (cbxCriteria.Items.Count > 0)
                {
                    cbxCriteria.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Builds "field operator value" from DBFieldId, the condition's Value and the visible
        /// editor; date conditions add a second bound and wrap the whole in parentheses. Returns
        /// empty when no criteria is chosen.
        /// </summary>
        private string GenerateExpression()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (selectedCriteria == null)
                return string.Empty;

            sb.Append(selectedCriteria.DBFieldId + " " + selectedCondition.Value + " ");

            switch (selectedCondition.Type)
            {
                case Condition.ConditionType.Is:
                case Condition.ConditionType.IsNot:
                case Condition.ConditionType.IsBefore:
                case Condition.ConditionType.IsAfter:
                {
                    // Visibility stands in for field type here: text is quoted, a date is a short
                    // date string, an enum contributes its Id.
                    if (txtBoxStringValue.Visibility == Visibility.Visible)
                    {
                        sb.Append("\"" + EscapeLiteral(txtBoxStringValue.Text) + "\"");
                    }
                    else if (datePickerSingle.Visibility == Visibility.Visible)
                    {
                        sb.Append(datePickerSingle.SelectedDate.Value.ToShortDateString());
                    }
                    else if(cbxValues.Visibility == Visibility.Visible)
                    {
                        SearchValue value = (SearchValue)cbxValues.SelectedItem;
                        sb.Append(value.Id);
                    }
                    break;
                }
                case Condition.ConditionType.Contains:
                case Condition.ConditionType.DoesNotContain:
                    {
                        if (txtBoxStringValue.Visibility == Visibility.Visible)
                        {
                            // Contains and DoesNotContain both wrap in percent signs, so abc
                            // becomes "%abc%"; only the condition's Value tells them apart.
                            sb.Append("\"%" + EscapeLiteral(txtBoxStringValue.Text) + "%\"");
                        }

                        break;
                    }
                case Condition.ConditionType.StartsWith:
                    {
                        if (txtBoxStringValue.Visibility == Visibility.Visible)
                        {
                            // abc becomes "abc%" here and "%abc" for EndsWith below.
                            sb.Append("\"" + EscapeLiteral(txtBoxStringValue.Text) + "%\"");
                        }

                        break;
                    }
                case Condition.ConditionType.EndsWith:
                    {
                        if (txtBoxStringValue.Visibility == Visibility.Visible)
                        {
                            sb.Append("\"%" + EscapeLiteral(txtBoxStringValue.Text) + "\"");
                        }

                        break;
                    }
                case Condition.ConditionType.IsInTheLast:
                    {
                        if (pnlWithinDate.Visibility == Visibility.Visible)
                        {
                            // Gives "(F op D AND F <= T)", with D from GetWithinDate and T today,
                            // so the range has both a lower and an upper bound.
                            sb.Insert(0, "(");
                            sb.Append(GetWithinDate() + " AND " + selectedCriteria.DBFieldId + " <= " + DateTime.Today.ToShortDateString()+")");
                        }

                        break;
                    }
                case Condition.ConditionType.IsNotInTheLast:
                    {
                        if (pnlWithinDate.Visibility == Visibility.Visible)
                        {
                            // Only the single boundary date is appended here, with no parentheses
                            // or second clause.
                            sb.Append(GetWithinDate());
                        }

                        break;
                    }
                case Condition.ConditionType.IsBetween:
                    {
                        if (pnlBetweenDate.Visibility == Visibility.Visible)
                        {
                            // Same shape as the in-the-last case, with both bounds taken from the
                            // range pickers.
                            sb.Insert(0, "(");
                            sb.Append(datePickerFirst.SelectedDate.Value.ToShortDateString() + " AND " + selectedCriteria.DBFieldId + " <= " + datePickerLast.SelectedDate.Value.ToShortDateString() + ")");
                        }
                        break;
                    }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Doubles any double quote so the text stays inside its quoted literal.
        /// </summary>
        private static string EscapeLiteral(string text)
        {
            return text.Replace("\"", "\"\"");
        }

        public string Expression
        {
            get { return GenerateExpression(); }
        }

        /// <summary>
        /// Captures the row as field id, condition type and one value whose runtime type records
        /// which editor was visible, which SetValues reads back. Returns null when no criteria is
        /// chosen.
        /// </summary>
        private SavedExpression GenerateSavedExpression()
        {
            SavedExpression saved = new SavedExpression();

            if (selectedCriteria == null)
                return null;

            saved.CriteriaDBFieldId = selectedCriteria.DBFieldId;
            saved.ConditionType = selectedCondition.Type;

            if (txtBoxStringValue.Visibility == Visibility.Visible)
            {
                saved.Value = txtBoxStringValue.Text;
            }
            else if (datePickerSingle.Visibility == Visibility.Visible)
            {
                // Stored as a boxed DateTime so SetValues' type test picks the single date picker
                // again.
                saved.Value = (object)datePickerSingle.SelectedDate.Value;
            }
            else if (pnlWithinDate.Visibility == Visibility.Visible)
            {
                WithinDate within = new WithinDate();
                // Keeps the raw double, untruncated; truncation happens only when the expression
                // is built.
                within.IntervalValue = (double)txtBoxWithinValue.Value;
                SearchDate date = cbxWithinValue.SelectedItem as SearchDate;
                within.IntervalType = date.Type;

                saved.Value = within;
            }
            else if (pnlBetweenDate.Visibility == Visibility.Visible)
            {
                BetweenDates between = new BetweenDates();
                between.FirstDate = datePickerFirst.SelectedDate.Value;
                between.LastDate = datePickerLast.SelectedDate.Value;

                saved.Value = between;
            }
            else if (cbxValues.Visibility == Visibility.Visible)
            {
                SearchValue value = cbxValues.SelectedItem as SearchValue;
                saved.Value = value;
            }

            return saved;
        }

        public SavedExpression SavedExpression
        {
            get { return GenerateSavedExpression(); }
        }

        /// <summary>
        /// Readable counterpart of GenerateExpression: it uses display names instead of ids and
        /// operators, shows the interval as typed rather than as a date, and adds no wildcards or
        /// parentheses.
        /// </summary>
        private string GenerateToolTip()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (selectedCriteria == null)
                return string.Empty;

            sb.Append(selectedCriteria.DisplayName + " " + selectedCondition.DisplayName + " ");

            switch (selectedCondition.Type)
            {
                case Condition.ConditionType.Is:
                case Condition.ConditionType.IsNot:
                case Condition.ConditionType.IsBefore:
                case Condition.ConditionType.IsAfter:
                case Condition.ConditionType.Contains:
                case Condition.ConditionType.DoesNotContain:
                case Condition.ConditionType.StartsWith:
                case Condition.ConditionType.EndsWith:
                    {
                        if (txtBoxStringValue.Visibility == Visibility.Visible)
                        {
                            sb.Append("\"" + txtBoxStringValue.Text + "\"");
                        }
                        else if (datePickerSingle.Visibility == Visibility.Visible)
                        {
                            sb.Append(datePickerSingle.SelectedDate.Value.ToShortDateString());
                        }
                        else if(cbxValues.Visibility == Visibility.Visible)
                        {
                            SearchValue value = (SearchValue)cbxValues.SelectedItem;
                            sb.Append(value.DisplayName);
                        }
                        break;
                    }
                case Condition.ConditionType.IsInTheLast:
                case Condition.ConditionType.IsNotInTheLast:
                    {
                        if (pnlWithinDate.Visibility == Visibility.Visible)
                        {
                            double withinValue = (double)txtBoxWithinValue.Value;
                            // The number then the unit's display name, for example 3 and Weeks
                            // give "3 " followed by that unit's name.
                            sb.Append(withinValue.ToString() + " ");
                            SearchDate withinDate = (SearchDate)cbxWithinValue.SelectedItem;
                            sb.Append(withinDate.DisplayName);
                        }

                        break;
                    }
                case Condition.ConditionType.IsBetween:
                    {
                        if (pnlBetweenDate.Visibility == Visibility.Visible)
                        {
                            sb.Append(datePickerFirst.SelectedDate.Value.ToShortDateString() + " AND " + datePickerLast.SelectedDate.Value.ToShortDateString());
                        }
                        break;
                    }
            }

            return sb.ToString();
        }

        public string ExpressionToolTip
        {
            get { return GenerateToolTip(); }
        }

        /// <summary>
        /// Only toggles the remove button; the host must reset it on the remaining row when rows
        /// are added or removed.
        /// </summary>
        public bool IsSolePanel
        {
            get { return isSolePanel; }
            set
            {
                isSolePanel = value;

                if (isSolePanel)
                {
                    btnRemove.IsEnabled = false;
                }
                else
                {
                    btnRemove.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// SelectedItem can be null when the list is cleared; in that case the condition list keeps
        /// its old items.
        /// </summary>
        private void cbxCriteria_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            selectedCriteria = (Criteria)cbxCriteria.SelectedItem;

            if (selectedCriteria != null)
            {
                cbxCondition.ItemsSource = selectedCriteria.ValidConditions;

                // Selecting the first condition fires cbxCondition_SelectionChanged, so a new
                // criteria always shows a fitting editor.
                if (cbxCondition.Items.Count > 0)
                    cbxCondition.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Decides which single value editor is visible; everything that reads the row relies on
        /// exactly one being shown.
        /// </summary>
        private void cbxCondition_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

            selectedCondition = (Condition)cbxCondition.SelectedItem;

            // A null selection, such as while the items are being replaced, leaves the current
            // editor as it is.
            if (selectedCondition == null)
                return;

            // Collapses all editors first, so a field type matched by no case below leaves none
            // visible.
            foreach (UIElement control in gridValues.Children)
            {
                control.Visibility = Visibility.Collapsed;
            }

            // Picks by the criteria's FieldType text, which must exactly match one of these three
            // lowercase strings.
            switch (selectedCriteria.FieldType)
            {
                case "string":
                    txtBoxStringValue.Visibility = Visibility.Visible;
                    break;
                case "datetime":
                    {
                        if (selectedCondition.Type == Condition.ConditionType.Is || selectedCondition.Type == Condition.ConditionType.IsNot || 
                            selectedCondition.Type == Condition.ConditionType.IsAfter || selectedCondition.Type == Condition.ConditionType.IsBefore)
                        {
                            var test = datePickerSingle.DisplayDate;
                            datePickerSingle.Visibility = Visibility.Visible;
                        }
                        else if (selectedCondition.Type == Condition.ConditionType.IsInTheLast || selectedCondition.Type == Condition.ConditionType.IsNotInTheLast)
                            pnlWithinDate.Visibility = Visibility.Visible;
                        else if (selectedCondition.Type == Condition.ConditionType.IsBetween)
                            pnlBetweenDate.Visibility = Visibility.Visible;
                        break;
                    }
                case "enum":
                    {
                        // Reloads only when the criteria's list differs from the current one, so
                        // changing just the condition keeps the user's chosen value.
                        if (cbxValues.ItemsSource != selectedCriteria.ValidValues)
                        {
                            cbxValues.ItemsSource = selectedCriteria.ValidValues;

                            if (cbxValues.Items.Count > 0)
                                cbxValues.SelectedIndex = 0;
                        }
                        cbxValues.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        /// <summary>
        /// The row does not remove itself; the subscribed host does the removal.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            OnRemovePanel(this);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            OnAddPanel(this);
        }

        /// <summary>
        /// Enter in the text box lets the host run the search without a click; other editors raise
        /// nothing.
        /// </summary>
        private void txtBoxStringValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OnValueEntered();
            }
        }
    }
}
