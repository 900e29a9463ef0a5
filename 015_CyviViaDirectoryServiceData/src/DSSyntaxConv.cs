/*
 * Converts directory attribute values between raw bytes and strings, by default treating the bytes
 * as UTF-8 text. GetAsString and GetAsByteArray are virtual, so the two search-result helpers
 * decode through whichever subclass they are called on. The helpers pull values out of a
 * SearchResultEntry and turn lookup failures into a null result instead of an exception.
 */
using System;
using System.Text;
using System.DirectoryServices.Protocols;

// See also: Win32 SDK, LDAP Programming, LDAP Attribute and Value Syntaxes
// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/ldap/ldap/ldap_attributes_and_value_syntaxes.asp

// Level 3 Deprecated, do not use
// http://www.faqs.org/rfcs/rfc1778.html

// See also
// http://www.ietf.org/rfc/rfc2712.txt
// http://www.ietf.org/rfc/rfc2713.txt


namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// DSSyntaxConv converts attribute name / value pairs (strings) to and from attribute values. Default implementation treats all values as UTF-8-encoded strings.
    /// </summary>
    /// <example>
    /// <code>
    /// // example shows one way to specify schema-driven syntax conversion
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
    /// 
    /// <seealso cref="DSSyntaxConv_HexString"/>
    /// <seealso cref="DSSyntaxConv_Base64"/>
    /// <seealso cref="DSSyntaxConverter"/>
    public class DSSyntaxConv
    {
        /// <summary>
        /// Construct a new DSSyntaxConv object.
        /// </summary>
        public DSSyntaxConv() { }

        /// <summary>
        /// Convert an attribute value, represented as array of bytes, to a string.
        /// </summary>
        /// <param name="bytes">Bytes that encode a directory attribute value</param>
        /// <returns>String representation of the directory attribute value</returns>
        public virtual string GetAsString(byte[] bytes)
        {
            // Null in gives null out, and that holds in every subclass too, which the helpers
            // below rely on.
            string str = null;
            if (null != bytes)
            {
                // Decodes as UTF-8 with no validation; invalid byte sequences become replacement
                // characters rather than errors.
                str = System.Text.Encoding.UTF8.GetString(bytes);
            }
            return str;
        }

        /// <summary>
        /// Convert a string to bytes that encode attribute value.
        /// </summary>
        /// <param name="str">String representation of the directory attribute value</param>
        /// <returns>Bytes that encode a directory attribute value</returns>
        public virtual byte[] GetAsByteArray(string str)
        {
            // Null in gives null out; an empty string gives an empty array.
            byte[] bytes = null;
            if (null != str)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(str);
            }
            return bytes;
        }

        public string[] GetSearchResultEntryValuesAsStringArray(string attributeName, SearchResultEntry searchResultEntry)
        {
            string[] values = null;
            try
            {
                // The attribute indexer returns null when the entry lacks the attribute, and the
                // method then returns null rather than an empty array.
                DirectoryAttribute da = searchResultEntry.Attributes[attributeName];
                if (null != da)
                {
                    values = new string[da.Count];
                    for (int i = 0; i < da.Count; ++i)
                    {
                        // A value held as a string is turned back into its UTF-8 bytes before
                        // decoding. Because GetAsString
                        // is virtual, calling this on the hex converter turns the bytes {0x0A,
                        // 0xFF} into "0AFF".
                        values[i] = GetAsString(da[i] as System.Byte[] ?? Encoding.UTF8.GetBytes(da[i] as string));
                    }
                }
            }
            catch (System.NullReferenceException) { }
            catch (System.DirectoryServices.Protocols.DirectoryException) { }
            // A null entry causes a NullReferenceException, which is caught, as are directory
            // errors, so the result is null in those cases.
            return values;
        }

        public string GetFirstSearchResultEntryValue(string attributeName, SearchResultEntry searchResultEntry)
        {
            string value = null;
            try
            {
                // A missing attribute makes the indexer return null, and the [0] access then
                // throws a NullReferenceException that is caught, so the caller sees null. Only
                // the first value is decoded.
                value = GetAsString(searchResultEntry.Attributes[attributeName].GetValues(typeof(System.Byte[]))[0] as System.Byte[]);
            }
            catch (System.NullReferenceException) { }
            catch (System.DirectoryServices.Protocols.DirectoryException) { }
            return value;
        }
    }
}
