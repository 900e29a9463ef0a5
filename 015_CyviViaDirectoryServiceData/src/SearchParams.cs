/*
 * Holds the settings of one LDAP search and turns them into a SearchRequest. The settings are base
 * DN, filter, scope, attribute list, types-only flag, page size, NetBIOS name and an optional
 * attribute scoped query. Set-style methods change the object in place and return it so calls can
 * be chained. The properties route through the same setters. CopyTo and the copy constructor give
 * the target its own attribute array and its own ASQ object, so later edits to one do not reach
 * the other.
 */
using System;
using System.DirectoryServices.Protocols;


namespace CyviVia.DirectoryService.Data
{
	public class SearchParams : Object
	{
		/// <summary>
		/// The source's attribute array must not be null, since its Length is read.
		/// </summary>
		public void CopyTo(SearchParams lhs)
		{
			lhs.m_baseDn = m_baseDn;
			lhs.m_filter = m_filter;
			lhs.m_attributes = new string[m_attributes.Length];
			m_attributes.CopyTo(lhs.m_attributes, 0);
			lhs.m_attributeNamesOnly = m_attributeNamesOnly;
			lhs.m_pagedResultSize = m_pagedResultSize;
			lhs.m_scope = m_scope;
			lhs.m_netbiosName = m_netbiosName;
			if (m_asq != null) {
			    lhs.m_asq = new AttributeScopedQueryInfo(m_asq);
			}
			else {
			    lhs.m_asq = null;
			}
		}
		public SearchParams()
		{
			m_attributes = new string[0];
			// A fresh object matches any entry that has an objectCategory value. It has a null
			// base DN and scope Base, the zero value of SearchScope.
			m_filter = "(objectCategory=*)";
		}
		public SearchParams(SearchParams rhs)
		{
			rhs.CopyTo(this);
		}

		public SearchParams(
			string baseDn,
			string filter,
			string[] attributes,
			bool attributeNamesOnly,
			int  pagedResultSize
		) 
		{
			m_baseDn = baseDn;
			m_filter = filter;
			if (attributes != null) {
				// Cloned so the caller's later edits to its array do not change this search.
				m_attributes = (string[])attributes.Clone();
			}
			else {
				m_attributes = new string[0];
			}
			m_attributeNamesOnly = attributeNamesOnly;
			m_pagedResultSize = pagedResultSize;
		}

		#region Set-Style Methods
		public SearchParams SetBaseDn(string baseDn)
		{
			m_baseDn = baseDn;
			return this;
		}
		public SearchParams SetAttributeNamesOnly(bool state)
		{
			m_attributeNamesOnly = state;
			return this;
		}

		public SearchParams SetFilter(string filter)
		{
			m_filter = filter;
			return this;
		}
		public SearchParams SetScope(SearchScope scope)
		{
			m_scope = scope;
			return this;
		}
		public SearchParams SetScopeBase() {
			m_scope = SearchScope.Base;
			return this;
		}
		public SearchParams SetScopeOneLevel() {
			m_scope = SearchScope.OneLevel;
			return this;
		}
		public SearchParams SetScopeSubtree() {
			m_scope = SearchScope.Subtree;
			return this;
		}
		public SearchParams SetNetbiosName(string netbiosName)
		{
			m_netbiosName = netbiosName;
			return this;
		}
		public SearchParams AddAttributes(params string[] attributes)
		{
			// Appends without checking for duplicates, so ["cn"] plus ("mail", "cn") gives ["cn",
			// "mail", "cn"].
			string[] newAttributes = new string[m_attributes.Length + attributes.Length];

			m_attributes.CopyTo(newAttributes, 0);
			attributes.CopyTo(newAttributes, m_attributes.Length);
			m_attributes = newAttributes;
			return this;
		}
		public SearchParams AddAttribute(string attribute)
		{
			// Skips names already present using case-sensitive ==, so "CN" is still added next to
			// "cn".
			bool add = true;

			foreach (string attrib in m_attributes) {
				if (attrib == attribute) {
					add = false;
					break;
				}
			}
			if (add) {
				string[] newAttributes = new string[m_attributes.Length + 1];
				m_attributes.CopyTo(newAttributes, 0);
				newAttributes[m_attributes.Length] = attribute;
				m_attributes = newAttributes;
			}
			return this;
		}
		public SearchParams SetPagedResultSize(int pageSize)
		{
			m_pagedResultSize = pageSize;
			return this;
		}
		#endregion
		#region Public Properties
		public bool AttributeScopedQueryValid
		{
			get {
				return (m_asq != null) && m_asq.Valid;
			}
		}

		public AttributeScopedQueryInfo AttributeScopedQuery
		{
			get {
				return m_asq;
			}
		}

		public SearchParams SetAttributeScopedQuery(string attrName)
		{
			m_asq = new AttributeScopedQueryInfo(attrName);
			return this;
		}

		public SearchParams SetAttributeScopedQuery(
			string attrName,
			bool emulateIfNotSupported,
			bool includeBase,
			bool subtree
		)
		{
			m_asq = new AttributeScopedQueryInfo(
				attrName, emulateIfNotSupported, includeBase, subtree
			);
			return this;
		}

		public string BaseDn
		{
			get { return m_baseDn;}
			set { SetBaseDn(value); }
		}

		public string NetbiosName
		{
			get { return m_netbiosName;}
			set { SetNetbiosName(value); }
		}

		public string Filter
		{
			get { return m_filter;}
			set { SetFilter(value); }
		}

		public string[] Attributes
		{
			get { return m_attributes;}
			// Stores the given array itself, not a copy, so the caller and this object share it.
			set { m_attributes = value; }
		}

		public bool AttributeNamesOnly
		{
			get {return m_attributeNamesOnly;}
			set { SetAttributeNamesOnly(value); }
		}

		public SearchScope Scope
		{
			get {return m_scope;}
			set { m_scope = value;}
		}

		public bool ScopeBase
		{
			get { return m_scope == SearchScope.Base; }
		}

		public bool ScopeOneLevel
		{
			get { return m_scope == SearchScope.OneLevel; }
		}

		public bool ScopeSubtree
		{
			get { return m_scope == SearchScope.Subtree; }
		}

		public int PagedResultsSize
		{
			get { return m_pagedResultSize; }
			set { SetPagedResultSize(value); }
		}

		public bool UsingPagedResults
		{
			// Any nonzero size counts, including negative values.
			get { return m_pagedResultSize != 0; }
		}

        /// <summary>
        /// Only base DN, filter, scope, attributes and the types-only flag go on the request; page
        /// size, NetBIOS name and the ASQ settings are not put on it.
        /// </summary>
        public SearchRequest GetSearchRequest() {
            SearchRequest request = new SearchRequest(m_baseDn, m_filter, m_scope, m_attributes);
            request.TypesOnly = m_attributeNamesOnly;
            return request;
        }
    #endregion

        private string			m_baseDn;
        private string			m_filter;
        private string[]		m_attributes;
        private bool			m_attributeNamesOnly;
        private int				m_pagedResultSize;
        private SearchScope		m_scope;
        private string			m_netbiosName;
        private AttributeScopedQueryInfo m_asq;
    }
}
