using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using Selmelin.SoapCompression;
using Xunit;

namespace Tests.SoapCompressionPart
{
    /// <summary>Drives the extension as the asmx pipeline does: request stream, then reply stream, on one instance.</summary>
    public class SoapCompressionExtensionTests
    {
        static readonly byte[] Request = Encoding.UTF8.GetBytes("<soap:Envelope><soap:Body><Add><a>2</a></Add></soap:Body></soap:Envelope>");
        static readonly byte[] Reply = Encoding.UTF8.GetBytes("<soap:Envelope><soap:Body><AddResponse>5</AddResponse></soap:Body></soap:Envelope>");

        static SoapCompressionExtension Start(string contentEncoding, string acceptEncoding)
        {
            HttpRequest request = new HttpRequest("", "http://localhost/Service.asmx", "");
            NameValueCollection headers = request.Headers;
            PropertyInfo readOnly = typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            readOnly.SetValue(headers, false);
            headers.Add("Content-Encoding", contentEncoding);
            headers.Add("Accept-Encoding", acceptEncoding);
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));

            SoapCompressionExtension extension = new SoapCompressionExtension();
            extension.Initialize(extension.GetInitializer(typeof(object)));
            return extension;
        }

        static SoapMessage At(SoapMessageStage stage)
        {
            SoapMessage message = (SoapMessage)FormatterServices.GetUninitializedObject(typeof(SoapServerMessage));
            typeof(SoapMessage).GetMethod("SetStage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(message, new object[] { stage });
            return message;
        }

        static byte[] Zip(byte[] data, bool gzip)
        {
            MemoryStream output = new MemoryStream();
            using (Stream zip = gzip ? (Stream)new GZipStream(output, CompressionMode.Compress) : new DeflateStream(output, CompressionMode.Compress))
                zip.Write(data, 0, data.Length);
            return output.ToArray();
        }

        static byte[] Unzip(byte[] data, bool gzip)
        {
            MemoryStream output = new MemoryStream();
            using (Stream zip = gzip ? (Stream)new GZipStream(new MemoryStream(data), CompressionMode.Decompress) : new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                zip.CopyTo(output);
            return output.ToArray();
        }

        static byte[] Reply_Through(SoapCompressionExtension extension, MemoryStream wire)
        {
            Stream stream = extension.ChainStream(wire);
            extension.ProcessMessage(At(SoapMessageStage.BeforeSerialize));
            stream.Write(Reply, 0, Reply.Length);
            extension.ProcessMessage(At(SoapMessageStage.AfterSerialize));
            return wire.ToArray();
        }

        [Fact]
        public void GzippedRequestIsInflatedAndReplyIsGzipped()
        {
            SoapCompressionExtension extension = Start("gzip", "gzip");

            Stream request = extension.ChainStream(new MemoryStream(Zip(Request, true)));
            extension.ProcessMessage(At(SoapMessageStage.BeforeDeserialize));
            Assert.Equal(Request, new BinaryReader(request).ReadBytes(Request.Length + 1));

            Assert.Equal(Reply, Unzip(Reply_Through(extension, new MemoryStream()), true));
            Assert.Equal("gzip", HttpContext.Current.Response.Headers["Content-Encoding"]);
        }

        [Fact]
        public void ContentEncodingMustMatchExactlyAndAcceptEncodingPrefersDeflate()
        {
            SoapCompressionExtension extension = Start("GZIP", "gzip, deflate");

            MemoryStream wireRequest = new MemoryStream(Request);
            Assert.Same(wireRequest, extension.ChainStream(wireRequest));
            extension.ProcessMessage(At(SoapMessageStage.BeforeDeserialize));

            Assert.Equal(Reply, Unzip(Reply_Through(extension, new MemoryStream()), false));
            Assert.Equal("deflate", HttpContext.Current.Response.Headers["Content-Encoding"]);
        }

        [Fact]
        public void ReplyPassesThroughWhenTheClientAcceptsNoCompression()
        {
            SoapCompressionExtension extension = Start("deflate", "identity");
            extension.ChainStream(new MemoryStream(Zip(Request, false)));
            extension.ProcessMessage(At(SoapMessageStage.BeforeDeserialize));

            Assert.Equal(Reply, Reply_Through(extension, new MemoryStream()));
            Assert.Null(HttpContext.Current.Response.Headers["Content-Encoding"]);
        }
    }
}
