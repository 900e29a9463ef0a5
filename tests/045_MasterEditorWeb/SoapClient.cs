using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Tests.MasterEditorWeb
{
    /// <summary>
    /// A plain SOAP 1.1 client for the payload editor's services on the suite's web host
    /// (web/start-web.sh), which it starts when nothing answers yet.
    /// </summary>
    public static class SoapClient
    {
        public const string Tempuri = "http://tempuri.org/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly string BaseUrl =
            (Environment.GetEnvironmentVariable("SUITE_WEB_URL") ?? "http://127.0.0.1:18080") + "/MasterEditor/Services/";
        static bool started;

        /// <summary>Posts one operation; returns the HTTP status and the first element of the SOAP body.</summary>
        public static XElement Call(string svc, string contract, string op, string args, out HttpStatusCode status)
        {
            EnsureHost();
            string envelope = "<s:Envelope xmlns:s=\"" + Soap.NamespaceName + "\"><s:Body><" + op + " xmlns=\"" + Tempuri + "\">"
                + args + "</" + op + "></s:Body></s:Envelope>";
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + svc);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + Tempuri + contract + "/" + op + "\"";
            byte[] data = Encoding.UTF8.GetBytes(envelope);
            using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            {
                status = response.StatusCode;
                return XDocument.Load(response.GetResponseStream()).Root.Element(Soap + "Body").Elements().First();
            }
        }

        /// <summary>Calls an operation that must succeed and returns its result element.</summary>
        public static XElement Result(string svc, string contract, string op, string args = "")
        {
            HttpStatusCode status;
            XElement body = Call(svc, contract, op, args, out status);
            if (body.Name.LocalName == "Fault") throw new InvalidOperationException(svc + " " + op + ": " + (string)body.Element("faultstring"));
            return body.Element(XName.Get(op + "Result", Tempuri));
        }

        public static string Arg(string name, object value, Type type)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new DataContractSerializer(type, name, Tempuri).WriteObject(w, value);
            return sb.ToString();
        }

        public static object Read(XElement element, Type type)
        {
            using (XmlReader r = element.CreateReader())
                return new DataContractSerializer(type, element.Name.LocalName, Tempuri).ReadObject(r);
        }

        static void EnsureHost()
        {
            if (started) return;
            started = true;
            try { using (new WebClient().OpenRead(BaseUrl + "MEConfigService.svc")) return; } catch (WebException) { }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "web", "start-web.sh"))) dir = Path.GetDirectoryName(dir);
            if (dir == null) return;
            using (Process p = Process.Start(new ProcessStartInfo("bash", "web/start-web.sh") { WorkingDirectory = dir, UseShellExecute = false }))
                p.WaitForExit();
        }
    }
}
