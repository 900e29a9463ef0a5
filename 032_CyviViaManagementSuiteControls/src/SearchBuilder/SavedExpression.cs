/*
 * Holds one saved search row: the criteria's database field id, the chosen condition type, a value
 * of any type and an expression string.
 */
using System;
using CyviVia.ManagementSuite.Controls.SearchBuilder;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    /// <summary>
    /// Object to represent a search expression
    /// </summary>
    public class SavedExpression
    {
        public SavedExpression()
        {
        }

        public string CriteriaDBFieldId { get; set; }

        public Condition.ConditionType ConditionType { get; set; }

        public object Value { get; set; }

        public string SearchExpression { get; set; }

    }
}
