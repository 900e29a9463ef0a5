/*
 * Maps abstract object class names to concrete ones and back, with case-insensitive lookups in
 * both directions. Add writes both tables at once: the abstract name points to the first concrete
 * name, and each concrete name points back to the abstract name. The lookups return null for an
 * unmapped name unless pass-through is asked for, in which case the input comes back unchanged.
 * GlobalMap is one shared, preloaded instance, so an Add on it is seen by every user of the map.
 */
using System;
using System.Collections;

namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// DSSchemaMap binds (maps) abstract and concrete object class names used in a data source.
    /// </summary>
    public class DSSchemaMap
    {
        /// <summary>
        /// Create a DSSchemaMap object in a blank state with no mappings.
        /// </summary>
        public DSSchemaMap()
        {
            // Builds both tables empty.
            Initialize(false);
        }

        /// <summary>
        /// Create a DSSchemaMap object. If <code>True</code> is passed in to indicate that the 
        /// object should initialize to the default values required to map objectClasses for Active Directory.
        /// Paseed <code>False</code> to indicate that the object should initialize to a blank state with
        /// no mappings.
        /// </summary>
        public DSSchemaMap(bool setDefaultNames)
        {
            Initialize(setDefaultNames);
        }

        private void Initialize(bool setDefaultNames)
        {
            // Both tables use invariant-culture case-insensitive keys, so "User" and "user" are
            // the same entry.
            abstractToConcreteClassNames = new Hashtable(8, StringComparer.InvariantCultureIgnoreCase);
            concreteToAbstractClassNames = new Hashtable(8, StringComparer.InvariantCultureIgnoreCase);
            if (setDefaultNames)
            {
                // With these defaults, GetConcreteName("user") returns "user", while
                // GetAbstractName("person") and GetAbstractName("user") both return "user".
                Add("user", new string[] {"user", "person"});
                Add("computer", new string[] {"computer"});
            }
        }

        /// <summary>
        /// The global DSSchemaMap, initialized to the default mappings for Active Directory.
        /// </summary>
        public static DSSchemaMap GlobalMap = new DSSchemaMap(true);

        /// <summary>
        /// Add a mapping between an abstract object name and a set of concrete names.
        /// </summary>
        /// <remarks>
        /// Notice that both the abstract and concrete names are themsleves class names; 
        /// the term abstract is therfore used to describe the layer that resolves into concrete
        /// names rather than the definition of abstract object classes in <code>objectClass</code>
        /// semantics. It does not limit anything to be or not be a candidate for the value of any
        /// <code>objectClass</code> attribute, and nothing is correlated with underlying
        /// <code>objectClass</code> or LDAP subClassOf semantics. The binding between abstract
        /// and concrete names is wholly a user-defined facility in terms of local APIs.
        /// 
        /// The abstract name resolves to the first of the concrete names; each concrete name
        /// resolves to the abstract name.
        /// </remarks>
        public void Add(string abstractName, string[] concreteNames)
        {
            // Indexer assignment overwrites, so adding an abstract name again replaces its
            // concrete name. An empty array throws here, before either table has changed.
            abstractToConcreteClassNames[abstractName] = concreteNames[0];
            foreach(string concreteName in concreteNames)
            {
                // A concrete name that already belongs to another abstract name is moved to the
                // new one, but the old abstract name keeps its forward mapping.
                concreteToAbstractClassNames[concreteName] = abstractName;
            }
        }

        /// <summary>
        /// Return the concrete name for <code>abstractName</code>, if defined for <code>this</code> DSSchemaMap.
        /// </summary>
        /// <param name="abstractName">The schema object name by which data sources implementing containees are
        /// known. This is the "generic" schema object type, and can be declared by the target data source.
        /// </param>
        /// <returns><code>Null</code> if <code>abstractName</code> is not defined for <code>this</code> DSSchemaMap.
        /// The first concrete name mapped to <code>abstractName</code> otherwise.
        /// </returns>
        public string GetConcreteName(string abstractName)
        {
            return GetConcreteName(abstractName, false);
        }

        /// <summary>
        /// Return the concrete name for <code>abstractName</code>, if defined for <code>this</code> DSSchemaMap.
        /// </summary>
        /// <param name="abstractName">The schema object name by which data sources implementing containees are
        /// known. This is the "generic" schema object type, and can be declared by the target data source.
        /// </param>
        /// <param name="passThroughIfUnMapped">Indicate if <code>abstractName</code> should be returned when no concrete name
        /// is found for <code>abstractName</code>.</param>
        /// <returns><code>Null</code> if <code>abstractName</code> is not defined for <code>this</code> DSSchemaMap and
        /// <code>passThroughIfUnMapped</code> is False; <code>abstractName</code> if <code>abstractName</code> is not
        /// defined for <code>this</code> DSSchemaMap and <code>passThroughIfUnMapped</code> is True. The first concrete
        /// name mapped to <code>abstractName</code> otherwise.
        /// </returns>
        public string GetConcreteName(string abstractName, bool passThroughIfUnMapped)
        {
            string concreteName = null;
            if (null != abstractName)
            {
                // Hashtable throws on a null key, hence the guard. The as cast gives null for a
                // missing key.
                concreteName = abstractToConcreteClassNames[abstractName] as string; 
            }
            if (null == concreteName)
            {
                // Pass-through returns the input unchanged: GetConcreteName("group", true) gives
                // "group", while with false it gives null. A null input stays null either way.
                if (passThroughIfUnMapped)
                {
                    concreteName = abstractName;
                }
            }
            return concreteName;
        }

        /// <summary>
        /// Return the abstract name for <code>concreteName</code>, if defined for <code>this</code> DSSchemaMap.
        /// </summary>
        /// <param name="concreteName">The schema object name by which a data source providing objects is known.
        /// He is the most specialized element of the schema definition of the object type..
        /// </param>
        /// <returns><code>Null</code> if <code>concreteName</code> is not defined for <code>this</code> DSSchemaMap.
        /// The abstract, or generic, containee name of the containee type defined by the target data source.
        /// </returns>
        public string GetAbstractName(string concreteName)
        {
            return GetAbstractName(concreteName, false);
        }

        /// <summary>
        /// Return the abstract name for <code>concreteName</code>, if defined for <code>this</code> DSSchemaMap.
        /// </summary>
        /// <param name="concreteName">The schema object name by which a data source providing objects is known.
        /// He is the most specialized element of the schema definition of the object type..
        /// </param>
        /// <param name="passThroughIfUnMapped">Indicate if <code>concreteName</code> should be returned when no abstract name
        /// is found for <code>concreteName</code>.</param>
        /// <returns><code>Null</code> if <code>concreteName</code> is not defined for <code>this</code> DSSchemaMap and <code>passThroughIfUnMapped</code>
        /// is false; <code>concreteName</code> if <code>concreteName</code> is not defined for <code>this</code> DSSchemaMap and <code>passThroughIfUnMapped</code>
        /// is True.The abstract, or generic, containee name of the containee type defined by the target data source.
        /// </returns>
        public string GetAbstractName(string concreteName, bool passThroughIfUnMapped)
        {
            string abstractName = null;
            if (null != concreteName)
            {
                // Reverse lookup with the same null guard; GetAbstractName("PERSON") gives "user"
                // under the default map.
                abstractName = concreteToAbstractClassNames[concreteName] as string;
            }
            if (null == abstractName)
            {
                if (passThroughIfUnMapped)
                {
                    abstractName = concreteName;
                }
            }
            return abstractName;
        }

        /// <summary>
        /// The two tables are kept in step only by Add; there is no removal path.
        /// </summary>
        private Hashtable abstractToConcreteClassNames;
        private Hashtable concreteToAbstractClassNames;
    }
}
