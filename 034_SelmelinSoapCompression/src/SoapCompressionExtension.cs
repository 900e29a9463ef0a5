/*
 * Compresses and decompresses SOAP message bodies by swapping in a memory stream in ChainStream
 * and copying bytes between it and the wire stream in ProcessMessage. GetInitializer looks up the
 * COM helper type, and Initialize stores it on each instance. If that type is null, every stream
 * passes through untouched. The first ChainStream call picks a method from the request's
 * Content-Encoding and the second from Accept-Encoding. ProcessMessage then decodes the request
 * before deserialization or encodes the reply after serialization through ProcessBuffer.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Runtime.InteropServices;

namespace Selmelin.SoapCompression
{
	public class SoapCompressionExtension : SoapExtension
	{
		/// <summary>
		/// Index plus one is the method code passed to the helper and stored in
		/// m_CompressionMethod, where 0 means none; earlier entries win.
		/// </summary>
		private static readonly string[] s_CompressionMethods = { "deflate", "gzip" };

		private Type m_ByteStreamType = null;
		/// <summary>
		/// Counts ChainStream calls: 1 is the request and 2 is the reply, and any later calls pass
		/// through.
		/// </summary>
		private int m_ChainStreamCount = 0;

		private int m_CompressionMethod = 0;
		private Stream m_OldStream = null;
		private Stream m_NewStream = null;

		public override object GetInitializer(Type serviceType ) { return GetByteStreamType(); }
		public override object GetInitializer( LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute ) { return GetByteStreamType(); }
		public override void Initialize( object initializer )
		{
			if(initializer != null)
				m_ByteStreamType = (Type)initializer;

			// Clear out the response headers.
			System.Web.HttpContext.Current.Response.ClearHeaders();
		}

		public override Stream ChainStream( Stream stream )
		{
			m_CompressionMethod = 0;

			// We can only do this if the byte stream object exists and we haven't previously done this for this message.
			if(m_ByteStreamType != null && m_ChainStreamCount < 2)
			{
				// Check the request headers for content encoding.
				switch(++m_ChainStreamCount)
				{
					case 1:
						// Only an exact match counts: "gzip" gives code 2, while "GZIP" or "gzip,
						// x" gives 0 and the request is read unchanged.
						string contentEncoding = System.Web.HttpContext.Current.Request.Headers["Content-Encoding"];
						if(contentEncoding != null)
							for(int i = 0; i < s_CompressionMethods.Length && m_CompressionMethod == 0; i++)
								if(contentEncoding.Equals(s_CompressionMethods[i]))
									m_CompressionMethod = i + 1;
						break;

					case 2:
						// Check the request headers for accept encoding.
						string acceptEncoding = System.Web.HttpContext.Current.Request.Headers["Accept-Encoding"];
						// A substring match is enough and deflate is tried first, so "gzip,
						// deflate" yields code 1, deflate.
						if(acceptEncoding != null)
							for(int i = 0; i < s_CompressionMethods.Length && m_CompressionMethod == 0; i++)
								if(acceptEncoding.IndexOf(s_CompressionMethods[i]) >= 0)
									m_CompressionMethod = i + 1;
						break;
				}

				// If needed, replace the stream with a new one for our use.
				if(m_CompressionMethod != 0)
				{
					m_OldStream = stream;
					// The framework reads or writes the returned memory stream, and the original
					// is kept for ProcessMessage to copy to or from.
					stream = m_NewStream = new MemoryStream();
				}
			}

			return stream;
		}

		public override void ProcessMessage( SoapMessage message )
		{
			switch(message.Stage)
			{
				case SoapMessageStage.BeforeDeserialize:
					// Decompress the message.
					if(m_CompressionMethod != 0)
					{
						// The whole compressed request is read from the start and inflated, then
						// the memory stream is rewound so deserialization begins at its first
						// byte.
						byte[] buffer = new byte[m_OldStream.Length];
						m_OldStream.Position = 0;
						m_OldStream.Read(buffer, 0, buffer.Length);
						buffer = ProcessBuffer(buffer, "Decompress", m_CompressionMethod);
						m_NewStream.Write(buffer, 0, buffer.Length);
						m_NewStream.Position = 0;
					}
					break;

				case SoapMessageStage.BeforeSerialize:
					// Clear the message's content encoding.
					try {
						// Any failure here, such as the property being absent, is ignored.
						message.GetType().InvokeMember("ContentEncoding", BindingFlags.SetProperty, null, message, new object[] { null });
					} catch(Exception) { }
					break;

				case SoapMessageStage.AfterSerialize:
					// Compress the message.
					if(m_CompressionMethod != 0)
					{
						byte[] buffer = new byte[m_NewStream.Length];
						m_NewStream.Position = 0;
						m_NewStream.Read(buffer, 0, buffer.Length);
						buffer = ProcessBuffer(buffer, "Compress", m_CompressionMethod);
						m_OldStream.Write(buffer, 0, buffer.Length);
						
						// The header names the same method used to compress, for example code 2
						// gives gzip.
						System.Web.HttpContext.Current.Response.AddHeader("Content-Encoding", s_CompressionMethods[m_CompressionMethod - 1]);
					}
					break;
			}
		}

		private object GetByteStreamType()
		{
			Type result = null;

			try
			{
				// Try to get our helper utility.
				result = Type.GetTypeFromProgID("ViaXML2.VXByteStream");
			} catch { result = Type.GetType("ViaXML2.VXByteStream, ViaXML2", false); } // no COM activation (Mono): the managed ViaXML2

			return result;
		}

		private byte[] ProcessBuffer(byte[] buffer, string action, int method)
		{
			object byteStream = null;
			byte[] newBuffer = null;
			try
			{
				// A fresh COM object is made per call, and the finally block releases it even when
				// a call throws; the exception still propagates.
				byteStream = Activator.CreateInstance(m_ByteStreamType);
				m_ByteStreamType.InvokeMember("AttachBuffer", BindingFlags.InvokeMethod, null, byteStream, new object[] { buffer });
				m_ByteStreamType.InvokeMember(action, BindingFlags.InvokeMethod, null, byteStream, new object[] { method });
				newBuffer = (byte[])m_ByteStreamType.InvokeMember("DetachBuffer", BindingFlags.InvokeMethod, null, byteStream, null);
			}
			finally
			{
				// Release the COM object.
				if(byteStream != null && Marshal.IsComObject(byteStream))
					Marshal.ReleaseComObject(byteStream);
			}
			return newBuffer;
		}
	}
}
