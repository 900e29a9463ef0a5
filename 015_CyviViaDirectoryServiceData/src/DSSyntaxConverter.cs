/*
 * Looks up a value converter by LDAP attribute name. A single static table, filled once by the
 * static constructor, maps attribute names to converter instances held in the nested Converters
 * class. The indexer reads that static table, so every instance, including the public Converter
 * field, gives the same answer. The converters it returns have no fields, so one instance of each
 * is shared by all callers. Only objectGuid maps to the hex converter; every other name falls back
 * to the UTF-8 default.
 */
using System;
using System.Collections;

namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// DSSyntaxConverter provides (singleton) access to the library of DSSyntaxConv, syntax converter,
    /// objects. The defacto singleton access object, DSSyntaxConverter.Converter, provides lookup
    /// by ldap attribute name. The Converters
    /// class holds static members that reference singleton objects that 
    /// run specific converter algorithms.
    /// </summary>
    /// <example>
    /// <code>
    /// // example shows how to use attribute schema to determine proper attribute value conversions
    ///
    /// string[] attributeValue_ObjectGuid;
    /// 
    /// // the value for the AD objectGuid attribute is given as a hex string in DsQuery's output;
    /// // the hex string must be converted to a byte array and passed to the directory
    /// attributeValue_ObjectGuid = DSSyntaxConverter.Converter["objectGuid"].GetAsByteArray(attribute.Value);
    ///
    /// // the value for the AD name (cn, among others) attribute is sourced AS PLAIN UTF-8 TEXT
    /// // and no conversion is required; the value is already an acceptable array of bytes
    /// attributeValue_ObjectName = DSSyntaxConverter.Converter["name"].GetAsByteArray(attribute.Value);
    /// </code>
    /// Note that the "objectGuid" and "name" attributes from Active Directory are used in this example. Note also that the direction
    /// of conversion, from and to byte arrays and strings, is with respect to what the converter produces FROM the underlying data
    /// source. In this example "name" is sourced by the same UTF-8 strings that are associated with LDAP directory attributes, so 
    /// no conversion is required to present it to the LDAP driver. On the other hand, the String rendering of the value of the 
    /// "objectGuid" attribute from AD by way of DsQuery is a hex-encoded string, i.e. a string that encodes a byte array. In this
    /// case it must be converted to a byte array before it is to be given to the LDAP driver, so the hex-to-byte-array conversion
    /// (DSSyntaxConv_HexString.GetAsByteArray) is used to convert from String to byte[].
    /// </example>
    /// <seealso cref="DSSyntaxConv"/>
    /// <seealso cref="DSSyntaxConv_HexString"/>
    /// <seealso cref="DSSyntaxConv_Base64"/>
    public class DSSyntaxConverter
    {
        /// <summary>
        /// Include only objects that are listed directly as converters for named syntax.
        /// </summary>
        public static class Converters
        {
            /// <summary>
            /// The object that is used when no other algorithm is known for the syntax required.
            /// </summary>
            public static readonly DSSyntaxConv Dft = new DSSyntaxConv();

            /// <summary>
            /// The object that is used to convert to and from byte[] of UTF-8-encoded hex string
            /// representations of byte[], stored as Strings. This is the reverse of how the actual 
            /// byte[] are stored in Active Directory binary attribute values.
            /// </summary>
            /// <seealso cref="DSSyntaxConv_Base64"/>
            public static readonly DSSyntaxConv_HexString HexString = new DSSyntaxConv_HexString();

            /// <summary>
            /// The object that is used to convert to and from byte[] of base-64-encoded String
            /// representations of byte[], stored as Strings.
            /// </summary>
            public static readonly DSSyntaxConv_Base64 Base64 = new DSSyntaxConv_Base64();
        }

        /// <summary>
        /// The DSSyntaxConverter singleton to use in the client implementation.
        /// </summary>
        public static DSSyntaxConverter Converter = new DSSyntaxConverter();

        /// <summary>
        /// Holds no state of its own; all lookups go through the static table.
        /// </summary>
        public DSSyntaxConverter() { }

        /// <summary>
        /// Built with the default comparer, so keys are case-sensitive: "objectGUID" does not match
        /// "objectGuid" and gets the default converter.
        /// </summary>
        private static Hashtable m_converters;
        static DSSyntaxConverter()
        {
            // Runs once, before the indexer is first used, so the table is always built by the
            // time any lookup happens.
            m_converters = new Hashtable();
            // Touching Converters.HexString here also initializes the nested class's static
            // converters.
            m_converters["objectGuid"] = DSSyntaxConverter.Converters.HexString;
        }


        /// <summary>
        /// Return an object that converts data according to the syntax of the attribute provided.
        /// Returns the default syntax converter if the attribute syntax is not known.
        /// </summary>
        /// <example>
        /// <seealso cref="DSSyntaxConverter"/> example.
        /// </example>
        /// <seealso cref="DSSyntaxConverter"/>
        public DSSyntaxConv this [string attributeName]
        {
            get
            {
                // The null check comes first because Hashtable.Contains throws on a null key.
                if(null != attributeName && m_converters.Contains(attributeName))
                {
                    return m_converters[attributeName] as DSSyntaxConv;
                }
                // Any unknown or null name gets the shared UTF-8 converter.
                return DSSyntaxConverter.Converters.Dft;
            }
        }
    }
}
