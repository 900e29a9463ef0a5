/*
 * Reads 32-bit integers in the machine's byte order, and fixed-length strings, one after another
 * from a memory stream. The stream is rewound on construction so that parsing starts at offset
 * zero.
 */
using System;
using System.IO;
using System.Text;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class MemoryStreamHelper
    {
        private MemoryStream _stream;

        public MemoryStreamHelper(MemoryStream stream)
        {
            this._stream = stream;
            this._stream.Position = 0L;
        }

        public int GetInt()
        {
            byte[] buffer = new byte[4];
            // Bytes that are not available leave zeros in the buffer, so reading past the end
            // returns 0.
            this._stream.Read(buffer, 0, buffer.Length);
            return BitConverter.ToInt32(buffer, 0);
        }

        public string GetString(long length, bool isUtf8)
        {
            byte[] buffer = new byte[length];
            this._stream.Read(buffer, 0, buffer.Length);
            if (isUtf8)
            {
                return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }
            return Encoding.ASCII.GetString(buffer, 0, buffer.Length);
        }
    }
}
