/*
 * Collects byte arrays in order and joins them on demand: PushFront and Append only add references
 * to a list, while GetAll concatenates every chunk into a new array and Length sums the chunk
 * lengths on each read.
 */
using System.Collections.Generic;

namespace Mobile.Business
{
    public class ByteBuffer
    {
        private List<byte[]> _buffers = new List<byte[]>();

        public ByteBuffer() { }

        public void PushFront(byte[] bytes)
        {
            _buffers.Insert(0, bytes);
        }

        public void Append(byte[] bytes)
        {
            _buffers.Add(bytes);
        }

        /// <summary>
        /// Adds the other buffer's arrays themselves, not copies, so later changes to them show in
        /// both buffers.
        /// </summary>
        public void Append(ByteBuffer byteBuffer)
        {
            foreach (var item in byteBuffer._buffers)
            {
                _buffers.Add(item);
            }
        }

        public byte[] GetAll()
        {
            var retVal = new List<byte>();
            foreach (var b in this._buffers)
            {
                retVal.AddRange(b);
            }
            return retVal.ToArray();
        }

        public int Length
        {
            get
            {
                int length = 0;
                foreach (byte[] bytes in this._buffers)
                {
                    length += bytes.Length;
                }
                return length;
            }
        }
    }
}
