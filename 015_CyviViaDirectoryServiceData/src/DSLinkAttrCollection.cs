/*
 * Holds link-attribute specs keyed by canonical name, each pairing a forward and a back
 * descriptor. Every add or remove rebuilds two index-aligned arrays, attribute names and display
 * names, that callers read through AttributeNames and DisplayNames and that GetLinkAttrDisplayName
 * searches. GetPairedLinkAttr takes either side of a pair and returns the opposite side.
 * WellKnownLinkAttrs is a shared static instance preloaded with three specs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols; 

namespace CyviVia.DirectoryService.Data
{
    ///<summary>
    /// DSLinkAttrCollection describes link attribute relationships independent of
    /// agent type and other extensible details.
    ///</summary>
    public class DSLinkAttrCollection
    {
        public DSLinkAttrCollection()
        {
            // Canonical names are compared case-insensitively under the invariant culture.
            m_linkSpecs = new Dictionary<string, DSLinkAttrSpec>(8,StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Construct a DSLinkAttrCollection with a given set of link attribute specs.
        /// </summary>
        /// <param name="linkAttrSpecs">Array of DSLinkAttrSpec 
        /// objects</param>
        /// <seealso cref="AddLinkSpec(DSLinkAttrSpec)">AddLinkSpec(DSLinkAttrSpec )
        /// Method</seealso>
        public DSLinkAttrCollection(params DSLinkAttrSpec[] linkAttrSpecs)
        {
            m_linkSpecs = new Dictionary<string, DSLinkAttrSpec>(8,StringComparer.InvariantCultureIgnoreCase);
            // Specs are added one at a time, so a later spec whose canonical name repeats an
            // earlier one is ignored.
            foreach(DSLinkAttrSpec linkSpec in linkAttrSpecs)
            {
                AddLinkSpec(linkSpec);
            }
        }

        /// <summary>
        /// Get the list of link attribute names contained in this collection of
        /// link attributes.
        /// </summary>
        /// <value>Array containing link attribute names.</value>
        public string[] AttributeNames
        {
            // Returns the internal array itself, not a copy; it is empty, not null, before any
            // spec is added.
            get { return m_ldapAttributeList; }
        }

        /// <summary>
        /// Get the list of link attribute display names contained in this collection of link attributes.
        /// </summary>
        /// <value>The set of link attribute display names</value>
        public string[] DisplayNames
        {
            get { return m_ldapAttributeDisplayNames; }
        }

        /// <summary>
        /// PRIVATE: Rebuild Ldap attribute lists. Must be called after adding or removing link specs.
        /// </summary>
        private void RebuildLdapAttributeList()
        {
            // Keyed by display name, so two descriptors that share a display name collapse to the
            // one seen last.
            Hashtable hash = new Hashtable((m_linkSpecs.Count+1)*2);
            foreach(DSLinkAttrSpec linkSpec in m_linkSpecs.Values)
            {
                // Each spec adds both its forward and its back descriptor.
                hash[linkSpec.fwd.DisplayName] = linkSpec.fwd.LinkAttr;
                hash[linkSpec.bk.DisplayName] = linkSpec.bk.LinkAttr;
            }
            m_ldapAttributeList = new string[hash.Count];
            m_ldapAttributeDisplayNames = new string[hash.Count];
            // A Hashtable enumerates Values and Keys in the same order, so index i of the two
            // arrays always belongs to the same descriptor.
            hash.Values.CopyTo(m_ldapAttributeList, 0);
            hash.Keys.CopyTo(m_ldapAttributeDisplayNames, 0);
        }

        /// <summary>
        /// Get the DisplayName for a link attribute.
        /// </summary>
        /// <param name="linkAttr">The link attribute name</param>
        /// <returns>DisplayName of the linkAttr or NULL if inapplicable</returns>
        public string GetLinkAttrDisplayName(string linkAttr)
        {
            string RetValue = null;
            // A linear scan; with empty arrays the upper bound is -1, the loop never runs, and the
            // result is null.
            for (int i = 0; i <= m_ldapAttributeList.GetUpperBound(0); i++)
            {
                // The == comparison is exact and case-sensitive, unlike the canonical-name
                // dictionary.
                if (m_ldapAttributeList[i] == linkAttr)
                {
                    RetValue = m_ldapAttributeDisplayNames[i];
                    break;
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Add a properly formed DSLinkAttrSpec to the collection.
        /// DSLinkAttrSpec structures are immutable; RemoveLinkSpec (canonicalName) and
        /// AddLinkSpec (new DSLinkAttrSpec).
        /// </summary>
        /// <param name="canonicalName">Canonical name of link pair</param>
        /// <param name="forwardLinkAttributeName">Name of fwd link attribute</param>
        /// <param name="forwardLinkMultiple">Fwd link attribute may have multiple values</param>
        /// <param name="backLinkAttributeName">Name of bk link attribute</param>
        /// <param name="backLinkMultiple">Bk link attribute may have multiple values</param>
        /// <returns>True if the new link spec created from args is successfully added; false otherwise.</returns>
        /// <seealso cref="RemoveLinkSpec(string)">RemoveLinkSpec(string) Method</seealso>
        /// <seealso cref="AddLinkSpec(DSLinkAttrSpec)">AddLinkSpec(DSLinkAttrSpec) Method</seealso>
        public bool AddLinkSpec(string canonicalName,
                                     string forwardLinkAttributeName, bool forwardLinkMultiple,
                                     string backLinkAttributeName, bool backLinkMultiple)
        {
            // Checks for the name before building the spec, so a duplicate never constructs one;
            // the delegated overload checks again.
            if(!m_linkSpecs.ContainsKey(canonicalName))
            {
                DSLinkAttrSpec linkSpec = new DSLinkAttrSpec(canonicalName, 
                                                        forwardLinkAttributeName, forwardLinkMultiple,
                                                        backLinkAttributeName, backLinkMultiple);
                return AddLinkSpec(linkSpec);
            }
            return false;
        }

        /// <summary>
        /// Add a properly formed DSLinkAttrSpec to the collection.
        /// DSLinkAttrSpec structures are immutable; RemoveLinkSpec (canonicalName) and
        /// AddLinkSpec (new DSLinkAttrSpec).
        /// </summary>
        /// <param name="linkSpec">A link attribute specification to add.</param>
        /// <returns>True if linkSpec is successfully added; false otherwise.</returns>
        public bool AddLinkSpec(DSLinkAttrSpec linkSpec)
        {
            // An existing canonical name is never replaced; callers remove the old spec first and
            // then add the new one.
            if(!m_linkSpecs.ContainsKey(linkSpec.canonicalName))
            {
                m_linkSpecs[linkSpec.canonicalName] = linkSpec;
                // The rebuild is what keeps AttributeNames, DisplayNames and the display-name
                // lookup in step with the dictionary.
                RebuildLdapAttributeList();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the link attribute specification given its canonical name.
        /// </summary>
        /// <param name="canonicalName">The canonical name for the link attribute spec to return</param>
        /// <returns>A DSLinkAttrSpec or DSLinkAttrSpec.Empty if no link attribute by the given canonicalName
        /// exists.</returns>
        public DSLinkAttrSpec GetLinkSpec(string canonicalName)
        {
            DSLinkAttrSpec linkSpec;
            // A missing name returns DSLinkAttrSpec.Empty instead of null; a null name throws from
            // the dictionary.
            if(!m_linkSpecs.TryGetValue(canonicalName, out linkSpec) || null == linkSpec)
            {
                linkSpec = DSLinkAttrSpec.Empty;
            }
            return linkSpec;
        }

        /// <summary>
        /// Get all link attribute specificatiosn as an array.
        /// </summary>
        /// <returns>An array of DSLinkAttrSpec objects in <code>this</code> collection.</returns>
        public DSLinkAttrSpec[] GetLinkSpecs()
        {
            // Order follows the dictionary's enumeration, not the order in which specs were added.
            DSLinkAttrSpec[] linkSpecs = new DSLinkAttrSpec[m_linkSpecs.Count];
            int i = 0;
            foreach(DSLinkAttrSpec linkSpec in m_linkSpecs.Values)
            {
                linkSpecs[i++] = linkSpec;
            }            
            return linkSpecs;
        }

        /// <summary>
        /// Remove a link attribute specification.
        /// </summary>
        /// <param name="canonicalName">The canonical name of the link attribute spec to delete</param>
        public void RemoveLinkSpec(string canonicalName)
        {
            // Removing a name that isn't there is a no-op, but the arrays are rebuilt either way.
            m_linkSpecs.Remove(canonicalName);
            RebuildLdapAttributeList();
        }

        /// <summary>
        /// The number of link attribute specificaitons in <code>this</code> collection.
        /// </summary>
        public int Count
        {
            get { return m_linkSpecs.Count; }
        }

        /// <summary>
        /// Determine whether <code>this</code> collection has an entry for a specific canonical name.
        /// </summary>
        /// <param name="canonicalName">The canonical name of the link attribute spec to test</param>
        /// <returns>True if <code>this</code> collection contains a link spec with <code>canonicalName</code> as
        /// its canonical name and False otherwise.</returns>
        public bool HasLinkSpec(string canonicalName)
        {
            return m_linkSpecs.ContainsKey(canonicalName);
        }

        /// <summary>
        /// Returns true with the opposite descriptor of the first pair that has linkAttrName on
        /// either side. The out flag tells whether that returned descriptor is the forward one.
        /// </summary>
        public bool GetPairedLinkAttr(string linkAttrName, out DSLinkAttrDesc linkAttrDesc, out bool isFwdLink)
        {
            linkAttrDesc = null;
            isFwdLink = false;
            foreach(DSLinkAttrSpec attrSpec in m_linkSpecs.Values)
            {
                // CompareTo is culture-sensitive and case-sensitive; a null linkAttrName compares
                // as unequal, so it ends with false.
                if(0 == attrSpec.fwd.LinkAttr.CompareTo(linkAttrName))
                {
                    linkAttrDesc = attrSpec.bk;
                    isFwdLink = false;
                    break;
                }
                // Matching the back side returns the forward descriptor with isFwdLink true;
                // matching the forward side returns the back descriptor with isFwdLink false.
                if(0 == attrSpec.bk.LinkAttr.CompareTo(linkAttrName))
                {
                    linkAttrDesc = attrSpec.fwd;
                    isFwdLink = true;
                    break;
                }
            }
            // Success is decided by whether any descriptor was found.
            return null != linkAttrDesc;
        }

        /// <summary>
        /// The collection used internally to store link attribute spec objects.
        /// </summary>
        private Dictionary<String, DSLinkAttrSpec> m_linkSpecs;

        /// <summary>
        /// The array of link attribute names used to load LDAP attribute collections on Active Directory.
        /// </summary>
        private string[] m_ldapAttributeList = new string[0];

        /// <summary>
        /// The array of display names used to map LDAP Attribute entries back to display
        /// labels for GUI renderings of group membership.
        /// </summary>
        private string[] m_ldapAttributeDisplayNames = new string[0];

        /// <summary>
        /// The <code>DSLinkAttrCollection</code> that consitits of the well known link attributes that are
        /// special to this client.
        /// </summary>
        public static DSLinkAttrCollection WellKnownLinkAttrs = new DSLinkAttrCollection(DSLinkAttrSpec.GroupLinkAttrSpec, 
                                                                                         DSLinkAttrSpec.OrgViewLinkAttrSpec,
                                                                                         DSLinkAttrSpec.ObjectManagementLinkAttrSpec);
    }
}
