/*
 * Maps each search-filter comparison kind to two strings. One is a localized label read from the
 * resource class, and the other is an operator token such as "=" or "LIKE". A Condition stores
 * only its kind, so both strings are worked out again from Type on every read, and changing Type
 * changes both. A value outside the enum falls to the default branch of each switch and yields an
 * empty string rather than an exception.
 */
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class Condition
    {
        public enum ConditionType
        {
            Is,
            IsNot,
            IsBefore,
            IsAfter,
            IsInTheLast,
            IsNotInTheLast,
            IsBetween,
            Contains,
            DoesNotContain,
            StartsWith,
            EndsWith
        };

        public Condition(ConditionType type)
        {
            Type = type;
        }

        public ConditionType Type { get; set; }

        /// <summary>
        /// Each label comes from a static resource string keyed by the kind, so the text shown to
        /// the user is kept apart from the operator returned by Value.
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Type)
                {
                    case ConditionType.Is:
                        return ObdeNorStrings.CONDITION_IS;
                    case ConditionType.IsNot:
                        return ObdeNorStrings.CONDITION_IS_NOT;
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
                    case ConditionType.Contains:
                        return ObdeNorStrings.CONDITION_CONTAINS;
                    case ConditionType.DoesNotContain:
                        return ObdeNorStrings.CONDITION_DOES_NOT_CONTAIN;
                    case ConditionType.StartsWith:
                        return ObdeNorStrings.CONDITION_STARTS_WITH;
                    case ConditionType.EndsWith:
                        return ObdeNorStrings.CONDITION_ENDS_WITH;
                    default:
                        return string.Empty;
                }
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
