/*
 * Wraps an int together with the shared set/unset flag and converts implicitly to and from int.
 * The < and > operators and both CompareTo methods look only at the numbers. By contrast, ==
 * between two wrappers and both Equals methods also require the flags to match. Comparisons
 * against a plain int use the number alone.
 */
using System;

namespace MasterPolicyEditorLib
{
    public class MPEInt : MPEBaseClass, IComparable, IComparable<MPEInt>, IEquatable<MPEInt>
    {
        /// <summary>
        /// Equal to Int32's own limits; the value constructor checks against them and names them in
        /// its exception message.
        /// </summary>
        public const int MaxValue = Int32.MaxValue;
        public const int MinValue = Int32.MinValue;

        private int m_base = 0;

        public int Value { get { return m_base; } set { m_base = value; } }

        public MPEInt() { }
        /// <summary>
        /// Leaves Utilized false, so an int that is converted implicitly always produces an unset
        /// wrapper.
        /// </summary>
        public MPEInt(int newInt)
        {
            if (newInt <= MaxValue && newInt >= MinValue) m_base = newInt;
            else throw new System.ArgumentException("Value must be between " + MinValue + " and " + MaxValue + "!");
        }
        public MPEInt(MPEInt newInt)
        {
            m_base = newInt.m_base;
            m_utilized = newInt.Utilized;
        }

        public static implicit operator MPEInt(int value) { return new MPEInt(value); }
        public static implicit operator int(MPEInt value) { return value.m_base; }

        /// <summary>
        /// Negates ==, so two wrappers are unequal here when either their numbers or their flags
        /// differ.
        /// </summary>
        public static bool operator !=(MPEInt left, MPEInt right) { return !(left == right); }
        public static bool operator <(MPEInt left, MPEInt right) { return left.m_base < right.m_base; }
        public static bool operator >(MPEInt left, MPEInt right) { return left.m_base > right.m_base; }
        public static bool operator ==(MPEInt left, MPEInt right)
        {
            return left.m_base == right.m_base && left.m_utilized == right.m_utilized;
        }

        public static bool operator !=(MPEInt left, int right) { return !(left.m_base == right); }
        public static bool operator <(MPEInt left, int right) { return left.m_base < right; }
        public static bool operator >(MPEInt left, int right) { return left.m_base > right; }
        public static bool operator ==(MPEInt left, int right) { return left.m_base == right; }

        public static bool operator !=(int left, MPEInt right) { return !(left == right.m_base); }
        public static bool operator <(int left, MPEInt right) { return left < right.m_base; }
        public static bool operator >(int left, MPEInt right) { return left > right.m_base; }
        public static bool operator ==(int left, MPEInt right) { return left == right.m_base; }

        /// <summary>
        /// Returns 1 for null and throws ArgumentException for anything that is not an MPEInt,
        /// including a boxed int. For example, 3 compared against 7 returns -1 through the &lt;
        /// operator.
        /// </summary>
        public int CompareTo(object value)
        {
            if (value == null)
                return 1;

            if (!(value is MPEInt))
                throw new ArgumentException("Argument must be an MPEInt!");

            MPEInt i = (MPEInt)value;

            if (this < i) return -1;
            else if (this > i) return 1;

            return 0;
        }
        /// <summary>
        /// Applies the same ordering without the null or type checks. Two wrappers holding 5 give 0
        /// even when only one of them is marked set.
        /// </summary>
        public int CompareTo(MPEInt value)
        {
            if (this < value) return -1;
            else if (this > value) return 1;

            else return 0;
        }

        /// <summary>
        /// Anything that is not an MPEInt, such as a boxed int, yields false; otherwise both the
        /// number and the flag must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MPEInt)
                return this == (MPEInt)obj;

            return false;
        }
        public bool Equals(MPEInt obj) { return this == obj; }

        public override string ToString()
        {
            return m_base.ToString();
        }

        public override int GetHashCode()
        {
            return m_base.GetHashCode();
        }
    }
}
