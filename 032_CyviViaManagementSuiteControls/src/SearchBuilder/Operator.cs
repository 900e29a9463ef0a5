/*
 * Wraps the All/Any choice that joins the expressions of a search and gives its localized label.
 * Type is set in the constructor and can be changed later. DisplayName reads the resource string
 * each time it is read.
 */
using System;
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class Operator
    {
        /// <summary>
        /// An operator object
        /// </summary>
        /// <param name="type">the OperatorType</param>
        public Operator(OperatorType type)
        {
            Type = type;

        }

        public enum OperatorType
        {
            /// <summary>
            /// All is value 0, so an OperatorType that was never set, such as in a new SavedSearch,
            /// is All.
            /// </summary>
            All,
            Any
        }
        /// <summary>
        /// The operator type
        /// </summary>
        public OperatorType Type { get; set; }

        /// <summary>
        /// The display name for the operator
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Type)
                {
                    case OperatorType.All:
                        return ObdeNorStrings.OPERATOR_ALL;

                    case OperatorType.Any:
                        return ObdeNorStrings.OPERATOR_ANY;
                }

                // Reached only for a value outside the enum, such as a cast integer, which gets an
                // empty label.
                return "";
            }
        }
}
}
