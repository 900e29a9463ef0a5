using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Compilation;
using System.Xml;
using CyviVia.ManagementSuite.Diagnostics;

namespace Mobile.WcfService
{
    /// <summary>
    /// Builds the REST host (WebServiceHost) for the service named in a .svc file: the mobile web
    /// service and the MDM secure service. Mono's stock factories leave
    /// CreateServiceHost(string, Uri[]) unimplemented. The host also keeps Mono's WCF from ending
    /// the shared web host on an empty or unreadable request, a void reply or a fault, logs the
    /// faults, and reads and writes wrapped JSON bodies as .NET does.
    /// </summary>
    public class MobileWebServiceHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = BuildManager.GetType(constructorString, true);
            var host = new WebServiceHost(serviceType, baseAddresses);
            // The endpoints WebServiceHost would add by default (webHttp binding, one per contract
            // and base address), with an encoder that also takes an empty POST body.
            foreach (Uri address in baseAddresses)
                foreach (Type contract in serviceType.GetInterfaces().Where(i => i.IsDefined(typeof(ServiceContractAttribute), false)))
                {
                    ServiceEndpoint endpoint = host.AddServiceEndpoint(contract, EmptyBodyEncodingElement.Binding(address), address);
                    endpoint.Behaviors.Add(new WebHttpBehavior());
                    endpoint.Behaviors.Add(new WrappedJsonBehavior());
                }
            host.Description.Behaviors.Add(new EmptyReplyBehavior());
            host.Description.Behaviors.Add(new ErrorReplyBehavior());
            return host;
        }

        /// <summary>
        /// Mono's web message encoder throws on an empty POST body (a client calling an operation
        /// that has no body parameter), outside any handler, and that ends the web host; an empty
        /// body is read here as an empty message, as .NET reads it, and a body the webHttp encoder
        /// refuses goes on as raw bytes.
        /// </summary>
        private class EmptyBodyEncodingElement : MessageEncodingBindingElement
        {
            private readonly WebMessageEncodingBindingElement _inner;

            private EmptyBodyEncodingElement(WebMessageEncodingBindingElement inner) { _inner = inner; }

            /// <summary>A webHttp binding (defaults of WebHttpBinding) for an http or https address.</summary>
            public static Binding Binding(Uri address)
            {
                HttpTransportBindingElement transport = address.Scheme == Uri.UriSchemeHttps ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
                transport.ManualAddressing = true;
                return new CustomBinding(new EmptyBodyEncodingElement(new WebMessageEncodingBindingElement()), transport);
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
                set { _inner.MessageVersion = value; }
            }

            public override MessageEncoderFactory CreateMessageEncoderFactory()
            {
                return new Factory(_inner.CreateMessageEncoderFactory());
            }

            public override BindingElement Clone()
            {
                return new EmptyBodyEncodingElement((WebMessageEncodingBindingElement)_inner.Clone());
            }

            public override T GetProperty<T>(BindingContext context)
            {
                return _inner.GetProperty<T>(context);
            }

            public override bool CanBuildChannelListener<TChannel>(BindingContext context)
            {
                return context.CanBuildInnerChannelListener<TChannel>();
            }

            public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
            {
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelListener<TChannel>();
            }

            private class Factory : MessageEncoderFactory
            {
                private readonly MessageEncoder _encoder;

                public Factory(MessageEncoderFactory inner) { _encoder = new Encoder(inner.Encoder); }

                public override MessageEncoder Encoder { get { return _encoder; } }

                public override MessageVersion MessageVersion { get { return _encoder.MessageVersion; } }
            }

            private class Encoder : MessageEncoder
            {
                private readonly MessageEncoder _inner;

                public Encoder(MessageEncoder inner) { _inner = inner; }

                public override string ContentType { get { return _inner.ContentType; } }

                public override string MediaType { get { return _inner.MediaType; } }

                public override MessageVersion MessageVersion { get { return _inner.MessageVersion; } }

                public override bool IsContentTypeSupported(string contentType)
                {
                    return _inner.IsContentTypeSupported(contentType);
                }

                public override T GetProperty<T>()
                {
                    return _inner.GetProperty<T>();
                }

                public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
                {
                    if (buffer.Count == 0)
                        return Message.CreateMessage(MessageVersion, (string)null);
                    return _inner.ReadMessage(buffer, bufferManager, contentType);
                }

                public override Message ReadMessage(System.IO.Stream stream, int maxSizeOfHeaders, string contentType)
                {
                    var body = new System.IO.MemoryStream();
                    stream.CopyTo(body);
                    if (body.Length == 0)
                        return Message.CreateMessage(MessageVersion, (string)null);
                    body.Position = 0;
                    try
                    {
                        return _inner.ReadMessage(body, maxSizeOfHeaders, contentType);
                    }
                    catch (Exception)
                    {
                        // A body the webHttp encoder cannot take (a post without a Content-Type,
                        // say) also ends the host when thrown from here; it goes on as raw bytes,
                        // which the operation's formatter refuses within the handlers above.
                        Message raw = Message.CreateMessage(MessageVersion, null, new RawBody(body.ToArray()));
                        raw.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Raw);
                        return raw;
                    }
                }

                private class RawBody : BodyWriter
                {
                    private readonly byte[] _bytes;

                    public RawBody(byte[] bytes) : base(true) { _bytes = bytes; }

                    protected override void OnWriteBodyContents(System.Xml.XmlDictionaryWriter writer)
                    {
                        writer.WriteStartElement("Binary");
                        writer.WriteBase64(_bytes, 0, _bytes.Length);
                        writer.WriteEndElement();
                    }
                }

                public override void WriteMessage(Message message, System.IO.Stream stream)
                {
                    _inner.WriteMessage(message, stream);
                }

                public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
                {
                    return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
                }
            }
        }

        /// <summary>
        /// Mono writes the fault for an unhandled service or deserialization error with an
        /// envelope-less message version, fails on the fault code's empty namespace, and the failure
        /// ends the whole web host. Errors are answered instead with HTTP 500 and the exception
        /// message as a JSON string, much as .NET's web endpoint answers with an error page.
        /// </summary>
        private class ErrorReplyBehavior : IServiceBehavior, IErrorHandler
        {
            public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

            public void Validate(ServiceDescription description, ServiceHostBase host) { }

            public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
            {
                foreach (ChannelDispatcher channel in host.ChannelDispatchers.OfType<ChannelDispatcher>())
                    channel.ErrorHandlers.Add(this);
            }

            public bool HandleError(Exception error)
            {
                RollingLog.Log("Fault of the web service: {0}", error);
                // Mono sends no reply at all when a handler claims the error, so it never does.
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                fault = Message.CreateMessage(version, null, error.Message, new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(string)));
                fault.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                var response = new HttpResponseMessageProperty { StatusCode = System.Net.HttpStatusCode.InternalServerError };
                response.Headers[System.Net.HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
                fault.Properties[HttpResponseMessageProperty.Name] = response;
            }
        }

        /// <summary>
        /// Mono's HTTP reply writes the body from offset 0 of its buffer and throws when the buffer is
        /// empty, as it is for a void operation with a bare response; the failed reply then ends the
        /// web host. Such replies are sent without a body.
        /// </summary>
        private class EmptyReplyBehavior : IServiceBehavior, IDispatchMessageInspector
        {
            private readonly HashSet<string> _voidBareOperations = new HashSet<string>();

            public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

            public void Validate(ServiceDescription description, ServiceHostBase host) { }

            public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
            {
                foreach (OperationDescription op in description.Endpoints.SelectMany(e => e.Contract.Operations))
                {
                    string template;
                    WebMessageBodyStyle style = BodyStyle(op, out template);
                    if (op.SyncMethod.ReturnType == typeof(void) && (style == WebMessageBodyStyle.Bare || style == WebMessageBodyStyle.WrappedRequest))
                        _voidBareOperations.Add(op.Name);
                }
                foreach (ChannelDispatcher channel in host.ChannelDispatchers.OfType<ChannelDispatcher>())
                    foreach (EndpointDispatcher endpoint in channel.Endpoints)
                        endpoint.DispatchRuntime.MessageInspectors.Add(this);
            }

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                Uri to = request.Headers.To;
                return to != null && _voidBareOperations.Contains(to.Segments.Last());
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                if (reply == null || reply.IsFault || !(bool)correlationState)
                    return;
                object property;
                if (!reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
                    reply.Properties[HttpResponseMessageProperty.Name] = property = new HttpResponseMessageProperty();
                ((HttpResponseMessageProperty)property).SuppressEntityBody = true;
            }
        }

        /// <summary>The body style and the UriTemplate of an operation's WebGet or WebInvoke.</summary>
        private static WebMessageBodyStyle BodyStyle(OperationDescription op, out string template)
        {
            WebGetAttribute get = (WebGetAttribute)op.SyncMethod.GetCustomAttributes(typeof(WebGetAttribute), false).FirstOrDefault();
            WebInvokeAttribute invoke = (WebInvokeAttribute)op.SyncMethod.GetCustomAttributes(typeof(WebInvokeAttribute), false).FirstOrDefault();
            template = get != null ? get.UriTemplate : invoke != null ? invoke.UriTemplate : null;
            return get != null ? get.BodyStyle : invoke != null ? invoke.BodyStyle : WebMessageBodyStyle.Bare;
        }

        /// <summary>Puts the WrappedJsonFormatter in front of the webHttp formatter of the operations it serves.</summary>
        private class WrappedJsonBehavior : IEndpointBehavior
        {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters) { }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { }

            public void Validate(ServiceEndpoint endpoint) { }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
            {
                foreach (OperationDescription op in endpoint.Contract.Operations)
                {
                    string template;
                    WebMessageBodyStyle style = BodyStyle(op, out template);
                    if (style != WebMessageBodyStyle.Bare)
                    {
                        DispatchOperation dispatch = dispatcher.DispatchRuntime.Operations[op.Name];
                        dispatch.Formatter = new WrappedJsonFormatter(dispatch.Formatter, op, style, template);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes wrapped JSON bodies as .NET's web endpoint does where Mono's formatter
        /// falls short: Mono unescapes the whole query before it splits it, so a value holding '=' or
        /// '&amp;' (a distinguished name) is cut; it reads one parameter only from a wrapped body; and
        /// its replies leave out the out and ref parameters. A parameter comes from the query, by its
        /// name in the UriTemplate, or else from the wrapped body; a reply with out or ref parameters
        /// carries the result as "&lt;operation&gt;Result" and each of them by its name.
        /// </summary>
        private class WrappedJsonFormatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter _inner;
            private readonly OperationDescription _operation;
            private readonly bool _wrappedRequest;
            private readonly bool _wrappedReply;
            private readonly Dictionary<string, string> _queryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public WrappedJsonFormatter(IDispatchMessageFormatter inner, OperationDescription operation, WebMessageBodyStyle style, string template)
            {
                _inner = inner;
                _operation = operation;
                _wrappedRequest = style == WebMessageBodyStyle.Wrapped || style == WebMessageBodyStyle.WrappedRequest;
                _wrappedReply = style == WebMessageBodyStyle.Wrapped || style == WebMessageBodyStyle.WrappedResponse;
                foreach (MessagePartDescription part in operation.Messages[0].Body.Parts)
                    _queryNames[part.Name] = part.Name;
                if (template != null && template.Contains("?"))
                    foreach (string[] pair in template.Substring(template.IndexOf('?') + 1).Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2))
                        _queryNames[pair[1].Trim('{', '}')] = pair[0];
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                object format;
                if (!_wrappedRequest || (!message.IsEmpty && (!message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out format)
                    || ((WebBodyFormatMessageProperty)format).Format != WebContentFormat.Json)))
                {
                    _inner.DeserializeRequest(message, parameters);
                    return;
                }
                MessagePartDescriptionCollection parts = _operation.Messages[0].Body.Parts;
                if (!message.IsEmpty)
                {
                    XmlDictionaryReader body = message.GetReaderAtBodyContents();
                    body.ReadStartElement("root");
                    while (body.IsStartElement())
                    {
                        MessagePartDescription part = parts.FirstOrDefault(p => p.Name == body.LocalName);
                        if (part == null)
                            body.Skip();
                        else
                            parameters[parts.IndexOf(part)] = Serializer(part).ReadObject(body, true);
                    }
                }
                System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(message.Headers.To.Query);
                QueryStringConverter converter = new QueryStringConverter();
                for (int i = 0; i < parameters.Length; i++)
                {
                    string value = query[_queryNames[parts[i].Name]];
                    if (value != null)
                        parameters[i] = converter.ConvertStringToValue(value, parts[i].Type);
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                MessageDescription output = _operation.Messages[1];
                if (!_wrappedReply || output.Body.Parts.Count == 0)
                    return _inner.SerializeReply(messageVersion, parameters, result);
                Message reply = Message.CreateMessage(messageVersion, null, new JsonBody(writer =>
                {
                    writer.WriteStartElement("root");
                    writer.WriteAttributeString("type", "object");
                    if (output.Body.ReturnValue != null && output.Body.ReturnValue.Type != typeof(void))
                        Serializer(output.Body.ReturnValue).WriteObject(writer, result);
                    for (int i = 0; i < output.Body.Parts.Count; i++)
                        Serializer(output.Body.Parts[i]).WriteObject(writer, parameters[i]);
                    writer.WriteEndElement();
                }));
                reply.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                var response = new HttpResponseMessageProperty();
                response.Headers[System.Net.HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
                reply.Properties[HttpResponseMessageProperty.Name] = response;
                return reply;
            }

            private System.Runtime.Serialization.Json.DataContractJsonSerializer Serializer(MessagePartDescription part)
            {
                return new System.Runtime.Serialization.Json.DataContractJsonSerializer(part.Type, part.Name, _operation.KnownTypes);
            }

            private class JsonBody : BodyWriter
            {
                private readonly Action<XmlDictionaryWriter> _write;

                public JsonBody(Action<XmlDictionaryWriter> write) : base(true) { _write = write; }

                protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
                {
                    _write(writer);
                }
            }
        }
    }
}
