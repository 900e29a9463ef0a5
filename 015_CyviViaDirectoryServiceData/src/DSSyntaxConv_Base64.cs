/*
 * Converts attribute bytes to and from Base64 text with the framework's Convert methods, passing
 * null through as null.
 */
using System;

namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// DSSyntaxConv_Base64 converts attribute name / value pairs (strings) to and from base-64-encoded strings / attribute values.
    /// </summary>
    /// <seealso cref="DSSyntaxConv"/>
    /// <seealso cref="DSSyntaxConv_HexString"/>
    /// <seealso cref="DSSyntaxConverter"/>
    public class DSSyntaxConv_Base64 : DSSyntaxConv
    {
        /// <summary>
        /// Construct a new DSSyntaxConv_Base64 object.
        /// </summary>
        public DSSyntaxConv_Base64() { }

        /// <summary>
        /// Convert an attribute value, represented as array of bytes, to a string.
        /// </summary>
        /// <param name="bytes">Bytes that encode a directory attribute value</param>
        /// <returns>String representation of the directory attribute value</returns>
        public override string GetAsString(byte[] bytes)
        {
            string str = null;
            if(null != bytes)
            {
                // Three bytes become four characters, so {1, 2, 3} gives "AQID".
                str = System.Convert.ToBase64String(bytes);
            }
            return str;
        }

        /// <summary>
        /// Convert a string to bytes that encode attribute value.
        /// </summary>
        /// <param name="str">String representation of the directory attribute value</param>
        /// <returns>Bytes that encode a directory attribute value</returns>
        public override byte[] GetAsByteArray(string str)
        {
            byte[] bytes = null;
            if (null != str)
            {
                // Text that is not valid Base64 throws a FormatException from Convert, which is
                // not caught here.
                bytes = System.Convert.FromBase64String(str);
            }
            return bytes;
        }
    }
}
