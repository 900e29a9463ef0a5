/*
 * Wraps a string together with the shared set/unset flag, gives read access to its characters and
 * length, and converts implicitly to and from string. The wrapper-to-wrapper == and
 * Equals(MPEString) require matching text and a matching flag, while comparisons against a plain
 * string look at the text only. Ordering sorts by text first and, when the text is equal, puts a
 * set value before an unset one.
 */
using System;

namespace MasterPolicyEditorLib
{
    public class MPEString : MPEBaseClass, IComparable, IComparable<MPEString>, IEquatable<MPEString>
    {
        private string m_base = "";

        public char this[int index] { get { return m_base[index]; } }
        public int Length { get { return m_base.Length; } }
        public string Value { get { return m_base; } set { m_base = value; } }

        public MPEString()
        {
            m_base = string.Empty;
            m_utilized = false;
        }
        public MPEString(MPEString s)
        {
            m_base = s.m_base;
            m_utilized = s.m_utilized;
        }
        /// <summary>
        /// Leaves Utilized false, so a string that is converted implicitly always produces an unset
        /// wrapper.
        /// </summary>
        public MPEString(string s) { m_base = s; }

        public static implicit operator MPEString(string value) { return new MPEString(value); }
        public static implicit operator string(MPEString value) { return value.m_base; }

        public static bool operator !=(MPEString left, MPEString right) { return !(left == right); }
        public static bool operator ==(MPEString left, MPEString right)
        {
            return left.m_base.Equals(right.m_base) && left.m_utilized == right.m_utilized;
        }

        public static bool operator !=(MPEString left, string right) { return !(left == right); }
        /// <summary>
        /// Uses string.Equals, which is ordinal and case-sensitive, and ignores Utilized.
        /// </summary>
        public static bool operator ==(MPEString left, string right) { return left.m_base.Equals(right); }

        public static bool operator !=(string left, MPEString right) { return !(left == right); }
        public static bool operator ==(string left, MPEString right) { return left.Equals(right.m_base); }

        public bool Equals(MPEString other) { return m_base.Equals(other.m_base) && m_utilized == other.m_utilized; }
        public override bool Equals(object obj)
        {
            if(m_base == null) 
            {
                throw new NullReferenceException();
            }
            MPEString o = obj as MPEString;

            // An argument that is null or not an MPEString is never equal to this instance.
            if((object)o == null) 
            {
                return false;
            }
            return object.ReferenceEquals(this, obj) || this.Equals(o);
        }

        public int CompareTo(object value)
        {
            if (value == null)
                return 1;

            if (!(value is MPEString))
                throw new ArgumentException("Argument must be an MPEString");
            
            // Compares the text only, so two wrappers with equal text but different flags give 0.
            return m_base.CompareTo((string)(MPEString)value);
        }
        public int CompareTo(MPEString strB)
        {
            // A null argument always ranks below this instance.
            if ((object)strB == null)
                return 1;
            // Any result from string.CompareTo other than 1 or 0 falls through to -1.
            if (m_base.CompareTo(strB.m_base) == 1)
                return 1;
            else if (m_base.CompareTo(strB.m_base) == 0) {
                // When the text is equal, false.CompareTo(true) is -1, so an unset instance
                // compared with a set argument returns 1; set values therefore sort first.
                if (m_utilized.CompareTo(strB.m_utilized) == -1)
                    return 1;
                else if (m_utilized.CompareTo(strB.m_utilized) == 1)
                    return -1;
                else return m_utilized.CompareTo(strB.m_utilized);
            }
            else return -1;
        }

        public override string ToString()
        {
            return m_base;
        }

        public override int GetHashCode()
        {
            return m_base == null ? 0 : m_base.GetHashCode();
        }
    }
}
