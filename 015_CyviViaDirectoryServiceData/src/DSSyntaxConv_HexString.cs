/*
 * Renders attribute bytes as uppercase hexadecimal text and parses such text back into bytes,
 * overriding the UTF-8 default.
 */
using System;
using System.Text;
using System.Globalization;

namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// DSSyntaxConv_HexString converts attribute name / value pairs (strings) to and from hex strings / attribute values.
    /// </summary>
    /// <seealso cref="DSSyntaxConv"/>
    /// <seealso cref="DSSyntaxConv_Base64"/>
    /// <seealso cref="DSSyntaxConverter"/>
    public class DSSyntaxConv_HexString : DSSyntaxConv
    {
        /// <summary>
        /// Construct a new DSSyntaxConv_HexString object.
        /// </summary>
        public DSSyntaxConv_HexString() { }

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
                // The capacity is exact: two characters per byte.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(bytes.Length*2);
                foreach(byte b in bytes)
                {
                    // X2 gives two uppercase digits with a leading zero, so {0x0A, 0xFF} becomes
                    // "0AFF".
                    sb.Append(b.ToString("X2"));
                }
                str = sb.ToString();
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
            if(null != str)
            {
                int length = str.Length;
                // Odd-length input returns null without throwing; "ABC" gives null, and "" gives
                // an empty array.
                if(0 == length%2)
                {
                    length /= 2;
                    bytes = new byte[length];
                    for(int i=0; i<length; ++i)
                    {
                        // Parses each two-character pair. AllowHexSpecifier accepts both cases, so
                        // "0aFF" gives {0x0A, 0xFF}; a non-hex character throws a FormatException.
                        bytes[i] = System.Byte.Parse(str.Substring(i*2,2),System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                }
            }
            return bytes;
        }
    }
}
