/*
 * Wraps one search condition type and gives its localized label. Criteria builds lists of these to
 * state which comparisons a field allows, while SavedExpression stores only the bare
 * ConditionType.
 */
using System;
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class Condition
    {
        /// <summary>
        /// Leaves Type at its default, Contains, which is the enum's first value.
        /// </summary>
        public Condition()
        {
        }

        public Condition(ConditionType type)
        {
            Type = type;
        }

        /// <summary>
        /// Enum of the condition types. Each type also
        /// has a display name that can be accessed.
        /// </summary>
        public enum ConditionType
        {
            Contains,
            StartsWith,
            EndsWith,
            Is,
            IsNot,
            DoesNotContain,
            IsBefore,
            IsAfter,
            IsInTheLast,
            IsNotInTheLast,
            IsBetween,
        }

        /// <summary>
        /// The conditiontype that this object represents.
        /// </summary>
        public ConditionType Type { get; set; }

        /// <summary>
        /// Reads the resource string on every access, so the label follows the resource culture in
        /// effect at that moment. A value outside the enum, such as a cast integer, gets an empty
        /// string.
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Type)
                {
                    case ConditionType.Contains:
                        return ObdeNorStrings.CONDITION_CONTAINS;
                    case ConditionType.StartsWith:
                        return ObdeNorStrings.CONDITION_STARTS_WITH;
                    case ConditionType.EndsWith:
                        return ObdeNorStrings.CONDITION_ENDS_WITH;
                    case ConditionType.Is:
                        return ObdeNorStrings.CONDITION_IS;
                    case ConditionType.IsNot:
                        return ObdeNorStrings.CONDITION_IS_NOT;
                    case ConditionType.DoesNotContain:
                        return ObdeNorStrings.CONDITION_DOES_NOT_CONTAIN;
                    case ConditionType.IsBefore:
                        return ObdeNorStrings.CONDITION_IS_BEFORE;
                    case ConditionType.IsAfter:
                        return ObdeNorStrings.CONDITION_IS_AFTER;
                    case ConditionType.IsInTheLast:
                        return ObdeNorStrings.CONDITION_IS_IN_THE_LAST;
                    case ConditionType.IsNotInTheLast:
                        return ObdeNorStrings.CONDITION_IS_NOT_IN_THE_LAST;
                    case ConditionType.IsBetween:
                        return ObdeNorStrings.CONDITION_IS_BETWEEN;
                }
                return "";
            }
        }
    }
}
