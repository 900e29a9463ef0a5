using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyviVia.ManagementSuite.Controls.SearchBuilder;
using Xunit;
using Controls = System.Windows.Controls;

namespace Tests.ManagementSuiteControls
{
    /// <summary>
    /// The search builder as its host uses it, its pages loaded from their XAML: a saved search run
    /// again gives the filter text of its rows joined by the saved operator and one summary per
    /// criteria; a row without a value stops the search.
    /// </summary>
    public class SearchBuilderTests
    {
        static List<Criteria> Criteria()
        {
            var os = new Criteria { DisplayName = "OS", DBFieldId = "Computer.OSType", FieldType = "enum" };
            os.ValidValues.Add(new SearchValue { DisplayName = "iOS", Id = "2" });
            os.ValidValues.Add(new SearchValue { DisplayName = "Android", Id = "3" });
            return new List<Criteria>
            {
                new Criteria { DisplayName = "Name", DBFieldId = "Computer.DeviceName", FieldType = "String" },
                os,
                new Criteria { DisplayName = "Last scan", DBFieldId = "Computer.LastScan", FieldType = "DateTime" },
            };
        }

        [Fact]
        public void Saved_search_runs_again_as_the_filter_of_its_rows_joined_by_its_operator()
        {
            var builder = new SearchBuilder { SearchCriteria = Criteria() };
            int applied = 0;
            builder.OnSearchApplied += () => applied++;
            var saved = new SavedSearch { OperatorType = Operator.OperatorType.Any };
            saved.SavedExpressions.Add(new SavedExpression { CriteriaDBFieldId = "Computer.DeviceName", ConditionType = Condition.ConditionType.StartsWith, Value = "web" });
            saved.SavedExpressions.Add(new SavedExpression { CriteriaDBFieldId = "Computer.OSType", ConditionType = Condition.ConditionType.IsNot, Value = new SearchValue { Id = "3" } });
            saved.SavedExpressions.Add(new SavedExpression { CriteriaDBFieldId = "Computer.LastScan", ConditionType = Condition.ConditionType.IsInTheLast, Value = new WithinDate { IntervalValue = 3, IntervalType = SearchDate.DateType.Weeks } });

            builder.RunSavedSearch(saved);

            Assert.Equal("Computer.DeviceName LIKE \"web%\" OR Computer.OSType <> 3 OR (Computer.LastScan >= "
                + DateTime.Today.AddDays(-21).ToShortDateString() + " AND Computer.LastScan <= " + DateTime.Today.ToShortDateString() + ")",
                builder.SearchExpression);
            Assert.Equal(1, applied);
            Assert.Equal(Operator.OperatorType.Any, builder.SavedSearchObject.OperatorType);
            Assert.Equal(new object[] { "web", "3", 3.0 }, builder.SavedSearchObject.SavedExpressions.Select(e =>
                e.Value is SearchValue ? ((SearchValue)e.Value).Id : e.Value is WithinDate ? (object)((WithinDate)e.Value).IntervalValue : e.Value));
            var summaries = ((Controls.Panel)builder.FindName("pnlFilters")).Children.Cast<FilterSummary>();
            Assert.Equal(new[] { "Name", "OS", "Last scan" }, summaries.Select(s => ((Controls.TextBlock)s.FindName("txtBlkFilterName")).Text));
            Assert.Equal(Visibility.Visible, ((FrameworkElement)builder.FindName("pnlSearchSummary")).Visibility);
        }

        [Fact]
        public void Search_button_shows_the_summary_of_the_criteria_it_applied()
        {
            var builder = new SearchBuilder { SearchCriteria = Criteria() };
            var row = (ExpressionPanel)((Controls.ItemsControl)builder.FindName("itemsControlCriteria")).Items[0];
            ((Controls.TextBox)row.FindName("txtBoxStringValue")).Text = "web";

            ((Controls.Button)builder.FindName("btnSearch")).PerformClick();

            Assert.Equal(Visibility.Collapsed, ((FrameworkElement)builder.FindName("pnlSearchBuilder")).Visibility);
            Assert.Equal(Visibility.Visible, ((FrameworkElement)builder.FindName("pnlSearchSummary")).Visibility);
            var summary = Assert.Single(((Controls.Panel)builder.FindName("pnlFilters")).Children.Cast<FilterSummary>());
            Assert.Equal("Name", ((Controls.TextBlock)summary.FindName("txtBlkFilterName")).Text);
        }

        [Fact]
        public void Row_without_a_value_stops_the_search()
        {
            var builder = new SearchBuilder { SearchCriteria = Criteria() };
            int applied = 0;
            builder.OnSearchApplied += () => applied++;

            ((Controls.Button)builder.FindName("btnSearch")).PerformClick();

            Assert.Equal("", builder.SearchExpression);
            Assert.Equal(0, applied);
            Assert.Empty(((Controls.Panel)builder.FindName("pnlFilters")).Children);
        }
    }
}
