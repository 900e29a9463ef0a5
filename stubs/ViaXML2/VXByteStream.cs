// Stand-in for the ViaXML2 COM byte stream: holds one buffer and deflates or gzips it in place.
using System;
using System.IO;
using System.IO.Compression;

namespace ViaXML2
{
	/// <summary>
	/// Method codes as the caller passes them: 1 is deflate (raw, as DeflateStream writes it), 2 is gzip.
	/// </summary>
	public class VXByteStream
	{
		private byte[] m_Buffer = new byte[0];

		public void AttachBuffer(byte[] buffer) { m_Buffer = buffer; }

		public byte[] DetachBuffer()
		{
			byte[] result = m_Buffer;
			m_Buffer = new byte[0];
			return result;
		}

		public void Compress(int method)
		{
			MemoryStream output = new MemoryStream();
			using(Stream zip = Open(output, CompressionMode.Compress, method))
				zip.Write(m_Buffer, 0, m_Buffer.Length);
			m_Buffer = output.ToArray();
		}

		public void Decompress(int method)
		{
			MemoryStream output = new MemoryStream();
			using(Stream zip = Open(new MemoryStream(m_Buffer), CompressionMode.Decompress, method))
				zip.CopyTo(output);
			m_Buffer = output.ToArray();
		}

		private static Stream Open(Stream stream, CompressionMode mode, int method)
		{
			switch(method)
			{
				case 1: return new DeflateStream(stream, mode);
				case 2: return new GZipStream(stream, mode);
				default: throw new ArgumentException("Unknown compression method " + method, "method");
			}
		}
	}
}
