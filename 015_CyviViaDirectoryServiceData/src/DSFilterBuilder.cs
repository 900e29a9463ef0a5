/*
 * Builds an LDAP search filter string by inserting clauses inside a single AND or OR wrapper. The
 * builder starts as "(&)" or "(|)" and keeps an insertion index just before the closing
 * parenthesis. Every clause is inserted there and the index moves past it, so clauses keep the
 * order they were added in. Each Match and Insert method returns the builder itself so that calls
 * can be chained.
 */
using System.Text;

namespace CyviVia.DirectoryService.Data
{
    public class DSFilterBuilder
    {
        public static DSFilterBuilder NewAndBlock()
        {
            return new DSFilterBuilder(true);
        }

        public static DSFilterBuilder NewOrBlock()
        {
            return new DSFilterBuilder(false);
        }

        public DSFilterBuilder(bool andBlock)
        {
            m_filter = new StringBuilder();
            if(andBlock)
            {
                // An AND builder; the text "(&)" is three characters long, which is why 3 is the
                // emptiness threshold below.
                m_filter.Append("(&)");
            }
            else
            {
                m_filter.Append("(|)");
            }
            // Index 2 is just inside the closing parenthesis.
            current = 2;
        }

        public bool Empty
        {
            get
            {
                // Any clause raises current above 3, so 3 or less means nothing has been inserted
                // yet.
                return current <= 3;
            }
        }

        public bool NotEmpty
        {
            get
            {
                return current > 3;
            }
        }

        public string Filter
        {
            get
            {
                // An empty builder yields "" rather than "(&)", so callers can tell that no
                // condition was added.
                return current > 3 ? m_filter.ToString() : string.Empty;
            }
        }

        public StringBuilder m_filter;

        public DSFilterBuilder MatchAttributeValue(string attrName, string value)
        {
            // From a new AND builder, MatchAttributeValue("cn","pc1") gives "(&(cn=pc1))" and
            // moves current from 2 to 9.
            InsertStringAndAdvanceCurrent(string.Format("({0}={1})",attrName, value));
            return this;
        }

        public DSFilterBuilder MatchAttributePresent(string attrName)
        {
            return MatchAttributeValue(attrName, "*");
        }

        public DSFilterBuilder MatchAttributeNotPresent(string attrName)
        {
            InsertStringAndAdvanceCurrent(string.Format("(!({0}=*))", attrName));
            return this;
        }

        public DSFilterBuilder MatchAttributeValues(string ldapLogicalOperator, string attrName, string[] values)
        {
            if(null != attrName && null != values && values.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                // A single value gets no operator wrapper: {"a"} gives "(cn=a)", while {"a","b"}
                // with "|" gives "(|(cn=a)(cn=b))". A null name, null values or an empty array
                // leave the filter unchanged.
                if(values.Length == 1)
                {
                    sb.AppendFormat("({0}={1})",attrName,values[0]);
                }
                else
                {
                    sb.Append("(");
                    sb.Append(ldapLogicalOperator);
                    foreach(string value in values)
                    {
                        sb.AppendFormat("({0}={1})",attrName,value);
                    }
                    sb.Append(")");
                }
                InsertStringAndAdvanceCurrent(sb);
            }

            return this;
        }

        public DSFilterBuilder MatchAnyAttributeValues(string attrName, string[] values)
        {
            return MatchAttributeValues("|", attrName, values);
        }

        public DSFilterBuilder MatchAllAttributeValues(string attrName, string[] values)
        {
            return MatchAttributeValues("&", attrName, values);
        }

        public DSFilterBuilder InsertSubFilter(string subFilter)
        {
            // Strings of three characters or fewer, such as an empty "(&)", are skipped; a null
            // string throws.
            if (subFilter.Length > 3)
            {
                InsertStringAndAdvanceCurrent(subFilter);
            }
            return this;
        }

        public DSFilterBuilder InsertSubFilter(DSFilterBuilder subFilter)
        {
            if (subFilter.NotEmpty)
            {
                // An OR builder holding (a=1)(b=2), inserted into an empty AND builder, gives
                // "(&(|(a=1)(b=2)))". Empty sub-builders are skipped.
                InsertStringAndAdvanceCurrent(subFilter.m_filter);
            }
            return this;
        }

        private void InsertStringAndAdvanceCurrent(string str)
        {
            // Advancing by the inserted length keeps current just before the closing parenthesis.
            m_filter.Insert(current, str);
            current += str.Length;
        }

        private void InsertStringAndAdvanceCurrent(StringBuilder str)
        {
            m_filter.Insert(current, str);
            current += str.Length;
        }

        private int current;

    }
}
