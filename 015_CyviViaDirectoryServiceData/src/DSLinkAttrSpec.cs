/*
 * Describes a pair of directory link attributes, a forward one and its back link, under one
 * canonical name. The display name for that canonical name is looked up in the string resources.
 * Each side is stored as a DSLinkAttrDesc built from an attribute name and a multi-valued flag.
 * Three ready-made specs and an Empty spec are built once, when the type is first used.
 */
using System;
using System.Text;

namespace CyviVia.DirectoryService.Data
{
	public class DSLinkAttrSpec
	{
		public string canonicalName;
		public string canonicalDisplayName;
		public DSLinkAttrDesc fwd; // forward link (aka. "member");
		public DSLinkAttrDesc bk; // backward link (aka. "member of");


		public DSLinkAttrSpec(
			string linkCanonicalName,
			string forwardLinkAttributeName,
			bool forwardLinkMultiple,
			string backLinkAttributeName,
            bool backLinkMultiple
        ) {
            // Only the two attribute names are checked here. linkCanonicalName is not checked, but
            // it must be non-null because GetResourceString lowercases it.
            if(forwardLinkAttributeName == null || forwardLinkAttributeName.Length == 0 ||
               backLinkAttributeName == null || backLinkAttributeName.Length == 0) 
            {
                throw new DSLinkAttrInvalidException();
            }
            canonicalName = linkCanonicalName;
            canonicalDisplayName = GetResourceString(canonicalName);
            fwd = new DSLinkAttrDesc(forwardLinkAttributeName, forwardLinkMultiple);
            bk = new DSLinkAttrDesc(backLinkAttributeName, backLinkMultiple);
		}

        protected internal static string GetResourceString(string name) {
            // ToLower uses the current culture, and GetString is called without Resource.Culture,
            // so the thread's UI culture picks the text. A missing key yields null, so the raw
            // name is returned: "group" gives its resource text, while an unknown "foo" comes back
            // as "foo".
            return Resource.ResourceManager.GetString(name.ToLower()) ?? name;
        }

        public DSLinkAttrSpec() {
            canonicalName = string.Empty;
            fwd = DSLinkAttrDesc.dft;
            bk = DSLinkAttrDesc.dft;
        }

        /// <summary>
        /// Canonical names are compared with ordinal string equality and both sides by value; the
        /// display name is not compared, and a null rhs throws NullReferenceException.
        /// </summary>
        public bool MyValueEquals(DSLinkAttrSpec rhs)
        {
            return
                this.canonicalName == rhs.canonicalName &&
                this.fwd.MyValueEquals(rhs.fwd) &&
                this.bk.MyValueEquals(rhs.bk)
                ;
        }

        public bool Valid {
            get {
                return canonicalName != null && fwd.Valid && bk.Valid;
            }
        }

        /// <summary>
        /// These presets are built during type initialization, so if any constructor call here
        /// threw, the whole type would fail to load with TypeInitializationException.
        /// </summary>
        public readonly static DSLinkAttrSpec GroupLinkAttrSpec =
            new DSLinkAttrSpec(
            linkCanonicalName: "group",
            forwardLinkAttributeName: "member",
            forwardLinkMultiple: true,
            backLinkAttributeName: "memberOf",
            backLinkMultiple: true
        );

        public readonly static DSLinkAttrSpec OrgViewLinkAttrSpec =
            new DSLinkAttrSpec(
                linkCanonicalName: "orgview",
                forwardLinkAttributeName: "manager",
                forwardLinkMultiple: false,
                backLinkAttributeName: "directReports",
                backLinkMultiple: true
        );

        public readonly static DSLinkAttrSpec ObjectManagementLinkAttrSpec =
            new DSLinkAttrSpec(
                linkCanonicalName: "objmgmt",
                forwardLinkAttributeName: "managedBy",
                forwardLinkMultiple: false,
                backLinkAttributeName: "managedObjects",
                backLinkMultiple: true
        );

        public readonly static DSLinkAttrSpec Empty =
            new DSLinkAttrSpec();
    }
}
