/*
 * Bundles the settings for an attribute scoped query: the link attribute to follow, plus flags for
 * emulation, including the base object and search direction. Its fields are written only by the
 * constructors and by CopyTo from another instance. SearchParams uses the copy constructor so each
 * search owns its own ASQ settings.
 */
using System;
namespace CyviVia.DirectoryService.Data
{
	/// <summary>
	/// Encapsulates the parameters needed for an Attribute Scoped Query (ASQ)
	/// </summary>
	public class AttributeScopedQueryInfo
	{
        /// <summary>
        /// Copies all parameters into the given object
        /// </summary>
        /// <param name="targetQueryInfo"></param>
        public void CopyTo(AttributeScopedQueryInfo targetQueryInfo) {
            // Overwrites all four fields of the target, so any values it held are lost; a null
            // target throws NullReferenceException.
            targetQueryInfo.m_attrName = m_attrName;
            targetQueryInfo.m_emulateIfNotSupported = m_emulateIfNotSupported;
            targetQueryInfo.m_includeBase = m_includeBase;
            targetQueryInfo.m_subtree = m_subtree;
        }

        #region Public Properties
        /// <summary>
        /// Returns true if the AttributeScopedQueryInfo object represents valid ASQ paramters.
        /// </summary>
        public bool Valid {
            // Only the name is checked, so an empty string counts as valid. An object copied from
            // a null source, or built with a null name, is not valid.
            get { return m_attrName != null; }
        }

        /// <summary>
        /// The name of the link attribute on which an ASQ is performed.
        /// </summary>
        public string AttrName {
            get { return m_attrName; }
        }

        /// <summary>
        /// ASQ Emulation allows the search query to just rely on equality filters ignoring the scope args
        /// Unfortunately this is not supported by many domain controllers for several link attributes.
        /// If ASQ is requested on an attribute not supporting it, the fell-back behavior
        /// will be to emulate ASQ using the "filter" argument of the search as if it were an equality
        /// filter and to ignore all the other search arguments except for the base dn.
        /// SUGGESTION: set emulation to "false" and try out your query.  If it comes back happy, emulation
        /// was not required.
        /// </summary>
        public bool Emulation {
            get {return m_emulateIfNotSupported;}
        }

        /// <summary>
        /// Where the search should incude the base DN or not
        /// </summary>
        public bool IncludeBase {
            get {return m_includeBase;}
        }

        /// <summary>
        /// Where the search is directions is "subtree".  If this is false, then
        /// the search direction is "ancestors"
        /// </summary>
        public bool Subtree {
            get {return m_subtree;}
        }
        #endregion

        #region constructor
        /// <summary>
        /// Constructor for attribute scoped query info
        /// </summary>
        /// <param name="attrName">Attribute be queried (e.g. "directReports")</param>
        /// <param name="emulateIfNotSupported">Enable/Disable ASQ emulaton</param>
        /// <param name="includeBase">Include cn=base,... in the query</param>
        /// <param name="subtree">This query is subtree.  Use false for ancestors query</param>
        public AttributeScopedQueryInfo(
            string attrName,
            bool emulateIfNotSupported,
            bool includeBase,
            bool subtree
        ) {

            m_attrName = attrName;
            m_emulateIfNotSupported = emulateIfNotSupported;
            m_includeBase = includeBase;
            m_subtree = subtree;
        }

        /// <summary>
        /// Minimun valid parameters to include in the ASQ parameter object
        /// </summary>
        /// <param name="attrName"></param>
        public AttributeScopedQueryInfo(string attrName)
        {
            // The three flags keep their default, so Emulation, IncludeBase and Subtree all read
            // false.
            m_attrName = attrName;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="rhs"></param>
        public AttributeScopedQueryInfo(AttributeScopedQueryInfo rhs) {
            // A null source leaves the name null and every flag false, giving an object whose
            // Valid is false.
            if (rhs != null) {
                rhs.CopyTo(this);
            }
        }
        #endregion

        private string m_attrName; // link attribute, e.g. “member” or “memberOf”
        private bool m_emulateIfNotSupported;
        private bool m_includeBase;
        private bool m_subtree;
    }
}
