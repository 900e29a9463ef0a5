/*
 * Wraps a bool together with the shared set/unset flag and converts implicitly to and from bool.
 * Equality between two wrappers requires both the value and the flag to match. Comparisons against
 * a bool or a bool? look at the value alone. Ordering returns 0 for equal wrappers; otherwise a
 * false value ranks below a true one, and with matching values a set wrapper ranks below an unset one.
 */
using System;

namespace MasterPolicyEditorLib
{
    public class MPEBool : MPEBaseClass, IComparable, IComparable<MPEBool>, IEquatable<MPEBool>
    {
        private bool m_base = false;
        public bool Value { get { return m_base; } set { m_base = value; } }

        public MPEBool() { }
        /// <summary>
        /// Leaves Utilized false, so a bool that is converted implicitly always produces an unset
        /// wrapper.
        /// </summary>
        public MPEBool(bool bVal) { m_base = bVal; }
        public MPEBool(MPEBool bVal)
        {
            m_base = bVal.m_base;
            m_utilized = bVal.m_utilized;
        }

        public static implicit operator MPEBool(bool value) { return new MPEBool(value); }
        public static implicit operator bool(MPEBool value) { return value.m_base; }

        public static bool operator ==(MPEBool left, MPEBool right)
        {
            return left.m_base == right.m_base && left.m_utilized == right.m_utilized;
        }
        public static bool operator !=(MPEBool left, MPEBool right)
        {
            return !(left == right);
        }

        public static bool operator ==(MPEBool left, System.Boolean right)
        {
            return left.m_base == right;
        }

        public static bool operator !=(MPEBool left, System.Boolean right)
        {
            return !(left == right);
        }

        public static bool operator ==(System.Boolean left, MPEBool right)
        {
            return left == right.m_base;
        }

        public static bool operator !=(System.Boolean left, MPEBool right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Requires a non-null right operand, because reading Value on a null bool? throws
        /// InvalidOperationException.
        /// </summary>
        public static bool operator ==(MPEBool left, System.Boolean? right)
        {
            return left.m_base == right.Value;
        }

        public static bool operator !=(MPEBool left, Boolean? right)
        {
            return !(left == right.Value);
        }

        /// <summary>
        /// Likewise requires a non-null left operand.
        /// </summary>
        public static bool operator ==(Boolean? left, MPEBool right)
        {
            return left.Value == right.m_base;
        }

        public static bool operator !=(Boolean? left, MPEBool right)
        {
            return !(left.Value == right);
        }

        /// <summary>
        /// A null argument makes this instance rank above it (1), and any argument that is not an
        /// MPEBool throws ArgumentException. Equality uses ==, so the flag counts: a set false
        /// compared with an unset false is unequal, and because this flag is set the result is
        /// -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                if (!(obj is MPEBool))
                    throw new System.ArgumentException("Argument must be of type MPEBool.");

                return CompareTo((MPEBool)obj);
            }
            return 1;
        }
        /// <summary>
        /// Applies the same rule without the null check. Two instances whose values match but whose
        /// flags differ are ordered by the flag, the set one ranking below the unset one.
        /// </summary>
        public int CompareTo(MPEBool other)
        {
            if (this == other) return 0;
            else if (m_base != other.m_base) return m_base ? 1 : -1;
            else return m_utilized ? -1 : 1;
        }

        public bool Equals(MPEBool other)
        {
            return (this == other);
        }

        public override bool Equals(object obj)
        {
            if (obj is MPEBool)
                return this == (MPEBool)obj;

            return false;
        }

        public override string ToString()
        {
            // Produces the same "True" or "False" text as bool.ToString().
            string ret = "True";
            if (!m_base)
                ret = "False";
            return ret;
        }

        public override int GetHashCode()
        {
            return m_base.GetHashCode();
        }
    }
}
