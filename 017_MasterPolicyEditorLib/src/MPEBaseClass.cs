/*
 * Holds a setting value together with a flag that records whether the value was set. The abstract
 * base supplies that flag, and MPEEnum<T> builds on it to wrap an enumeration value. Converting a
 * plain enum value in creates a wrapper whose flag is false, and converting back returns the
 * stored value. The == operator between two wrappers checks both value and flag, while == between
 * a wrapper and a plain value checks the value only.
 */
namespace MasterPolicyEditorLib
{
    public enum colors { red, green, blue }

    public abstract class MPEBaseClass
    {
        /// <summary>
        /// Read and written through Utilized; the derived copy constructors copy it, and the
        /// wrapper-to-wrapper == operators compare it.
        /// </summary>
        protected bool m_utilized;

        public bool Utilized { get { return m_utilized; } set { m_utilized = value; } }

        public MPEBaseClass() { }
    }

    public class MPEEnum<T> : MPEBaseClass
    {
        private T m_base;

        public T EnumVal { get { return m_base; } set { m_base = value; } }

        public MPEEnum() { }
        /// <summary>
        /// Throws ArgumentException unless newVal's runtime type is an enum, so the implicit
        /// conversion from T applies the same check; Utilized stays false.
        /// </summary>
        public MPEEnum(T newVal)
        {
            if (newVal.GetType().IsEnum) m_base = newVal;
            else throw new System.ArgumentException("Argument must be an Enum type.");
        }
        public MPEEnum(MPEEnum<T> newVal)
        {
            m_base = newVal.m_base;
            m_utilized = newVal.m_utilized;
        }

        public static implicit operator MPEEnum<T> (T value) { return new MPEEnum<T>(value); }
        public static implicit operator T(MPEEnum<T> value) { return value.m_base; }

        public static bool operator ==(MPEEnum<T> left, MPEEnum<T> right)
        {
            // Both parts must match: a green wrapper marked set is not equal to a green wrapper
            // left unset.
            return left.m_base.Equals(right.m_base) && left.m_utilized == right.m_utilized;
        }
        public static bool operator !=(MPEEnum<T> left, MPEEnum<T> right)
        {
            return !(left == right);
        }

        public static bool operator ==(MPEEnum<T> left, T right)
        {
            return left.m_base.Equals(right);
        }
        public static bool operator !=(MPEEnum<T> left, T right)
        {
            return !(left == right);
        }

        public static bool operator ==(T left, MPEEnum<T> right)
        {
            return left.Equals(right.m_base);
        }
        public static bool operator !=(T left, MPEEnum<T> right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return m_base.ToString();
        }

        public override int GetHashCode()
        {
            return m_base.GetHashCode();
        }

        /// <summary>
        /// For colors this returns Int32, the default underlying type of an enum.
        /// </summary>
        public System.Type GetEnumType()
        {
            return System.Enum.GetUnderlyingType(typeof(T));
        }

        /// <summary>
        /// Compares the hash codes of the two values and ignores Utilized, so two wrappers holding
        /// colors.green are equal here even when only one of them is marked set.
        /// </summary>
        public bool Equals(MPEEnum<T> other)
        {
            T a = this.EnumVal;
            return (a.GetHashCode() == other.EnumVal.GetHashCode());
        }
        public override bool Equals(object obj)
        {
            if (obj is MPEEnum<T>)
                return Equals((MPEEnum<T>)obj);

            return false;
        }
    }
}
