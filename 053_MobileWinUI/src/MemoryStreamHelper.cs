/*
 * Reads values in sequence from a MemoryStream. The constructor rewinds to the start, and each
 * call moves the shared position forward, so callers must read fields in the order they were
 * written.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Mobile.WinUI
{
    /*
     * A helper class to parse memory stream, such as the response
     * from web service CheckLDClientConfig. If other web services
     * do the same, the class this class can be used for all of them.
     */
    public class MemoryStreamHelper
    {
        private MemoryStream _stream;

        public MemoryStreamHelper(MemoryStream stream)
        {
            _stream = stream;
            _stream.Position = 0;
        }

        public int GetInt()
        {
            // BitConverter decodes the four bytes in the machine's byte order, little-endian on
            // x86, so bytes 01 00 00 00 give 1.
            byte[] bytes = new byte[4];
            _stream.Read(bytes, 0, bytes.Length);
            return BitConverter.ToInt32(bytes, 0);
        }

        public string GetString(long length, bool isUtf8 /*otherwise it's ASCII*/)
        {
            var bytes = new byte[length];
            _stream.Read(bytes, 0, bytes.Length);
            return 
                isUtf8
                    ?Encoding.UTF8.GetString(bytes, 0, bytes.Length)
                    :Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        }
    }
}
