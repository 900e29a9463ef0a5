/*
 * Holds a search to keep: the All or Any operator that joins its expressions and the list of
 * SavedExpression rows.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Controls.SearchBuilder;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    /// <summary>
    /// Object to represent a search (including multiple SearchExpressions and a SearchOperator).
    /// </summary>
    public class SavedSearch
    {
        /// <summary>
        /// OperatorType defaults to All, the first enum value, and the expression list starts empty
        /// and can be replaced.
        /// </summary>
        public SavedSearch()
        {

        }

        /// <summary>
        /// Gets/Sets the OperatorType for this SavedSearch.
        /// </summary>
        public Operator.OperatorType OperatorType { get; set; }

        /// <summary>
        /// Gets/Sets the List of SavedExpressions that make up this SavedSearch.
        /// </summary>
        private List<SavedExpression> savedExpressions = new List<SavedExpression>();
        public List<SavedExpression> SavedExpressions
        {
            get { return savedExpressions; }
            set { savedExpressions = value; }
        }
    }
}
