/*
 * Wraps one search condition type and gives its localized label. Criteria builds lists of these to
 * state which comparisons a field allows, while SavedExpression stores only the bare
 * ConditionType.
 * Value is its operator token such as "=" or "LIKE", worked out again from Type on every read, so
 * changing Type changes it; a value outside the enum gives an empty string rather than an exception.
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

        /// <summary>
        /// Several kinds share a token: Contains, StartsWith and EndsWith all give LIKE, and
        /// IsInTheLast and IsBetween both give &gt;=. A caller that must tell these cases apart has
        /// to read Type as well as Value.
        /// </summary>
        public string Value
        {
            get
            {
                switch (Type)
                {
                    case ConditionType.Is:
                        return "=";
                    case ConditionType.IsNot:
                        return "<>";
                    case ConditionType.IsBefore:
                        return "<";
                    case ConditionType.IsAfter:
                        return ">";
                    // IsInTheLast and IsNotInTheLast give the complementary operators >= and <, so
                    // the same cutoff operand splits values between the two cases.
                    case ConditionType.IsInTheLast:
                        return ">=";
                    case ConditionType.IsNotInTheLast:
                        return "<";
                    // IsBetween yields only the lower-bound operator; the token itself carries no
                    // upper bound.
                    case ConditionType.IsBetween:
                        return ">=";
                    case ConditionType.Contains:
                        return "LIKE";
                    case ConditionType.DoesNotContain:
                        return "NOT LIKE";
                    case ConditionType.StartsWith:
                        return "LIKE";
                    case ConditionType.EndsWith:
                        return "LIKE";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
