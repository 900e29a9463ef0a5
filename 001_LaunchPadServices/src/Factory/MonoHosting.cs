/*
 * What Mono's WCF needs so that a REST call cannot end the shared web host, where .NET copes by
 * itself: an empty POST body (the web console deletes a catalog with one) is read as an empty
 * message; a void operation's reply, which Mono fails to write from its empty buffer, goes
 * without a body; an unhandled error is answered with HTTP 500 and its message as a JSON string,
 * since Mono cannot write the fault it would make of it. Each call runs with its caller, whom the web
 * server's Windows authentication signed in (HttpContext.User), as Thread.CurrentPrincipal, as .NET's WCF
 * sets it: Mono's runs the call on a thread of its own and sets none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;
using System.Web;

namespace LaunchPad.Services.Factory
{
    class MonoHosting : IServiceBehavior, IDispatchMessageInspector, IErrorHandler, ICallContextInitializer
    {
        /// <summary>The webHttp endpoints WebServiceHost would add, one per contract and base address, with the encoder below.</summary>
        public static void Apply(ServiceHost host)
        {
            foreach (Uri address in host.BaseAddresses)
                foreach (Type contract in host.Description.ServiceType.GetInterfaces().Where(i => i.IsDefined(typeof(ServiceContractAttribute), false)))
                    host.AddServiceEndpoint(contract, new CustomBinding(new EmptyBodyEncoding(new WebMessageEncodingBindingElement()),
                        new HttpTransportBindingElement { ManualAddressing = true }), address);
            host.Description.Behaviors.Add(new MonoHosting());
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        /// <summary>The address templates of the void operations, each with its endpoint's address.</summary>
        private readonly List<KeyValuePair<Uri, UriTemplate>> _voidOperations = new List<KeyValuePair<Uri, UriTemplate>>();

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ServiceEndpoint endpoint in description.Endpoints)
                foreach (OperationDescription op in endpoint.Contract.Operations.Where(o => o.SyncMethod.ReturnType == typeof(void)))
                {
                    WebGetAttribute get = op.SyncMethod.GetCustomAttributes(typeof(WebGetAttribute), false).OfType<WebGetAttribute>().FirstOrDefault();
                    WebInvokeAttribute invoke = op.SyncMethod.GetCustomAttributes(typeof(WebInvokeAttribute), false).OfType<WebInvokeAttribute>().FirstOrDefault();
                    string template = get != null ? get.UriTemplate : invoke != null ? invoke.UriTemplate : null;
                    _voidOperations.Add(new KeyValuePair<Uri, UriTemplate>(endpoint.Address.Uri, new UriTemplate(template ?? op.Name)));
                }
            foreach (ChannelDispatcher channel in host.ChannelDispatchers.OfType<ChannelDispatcher>())
            {
                channel.ErrorHandlers.Add(this);
                foreach (EndpointDispatcher endpoint in channel.Endpoints)
                {
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
                    foreach (DispatchOperation operation in endpoint.DispatchRuntime.Operations)
                        operation.CallContextInitializers.Add(this);
                }
            }
        }

        /// <summary>The request's signed-in user (anonymous when none) as the call's principal; the thread's own comes back after it.</summary>
        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            IPrincipal before = Thread.CurrentPrincipal;
            // Mono's request context holds the ASP.NET request it came with (Context.Source).
            object context = Property(Property(OperationContext.Current.RequestContext, "Context"), "Source");
            IPrincipal user = context is HttpContext ? ((HttpContext)context).User : null;
            Thread.CurrentPrincipal = user != null && user.Identity.IsAuthenticated ? user : new GenericPrincipal(new GenericIdentity(""), new string[0]);
            return before;
        }

        public void AfterInvoke(object correlationState)
        {
            Thread.CurrentPrincipal = (IPrincipal)correlationState;
        }

        private static object Property(object target, string name)
        {
            System.Reflection.PropertyInfo property = target == null ? null : target.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(target, null);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            Uri to = request.Headers.To;
            return to != null && _voidOperations.Any(v => v.Value.Match(v.Key, to) != null);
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

        public bool HandleError(Exception error)
        {
            // Mono sends no reply at all for an error a handler claims.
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

        private class EmptyBodyEncoding : MessageEncodingBindingElement
        {
            private readonly WebMessageEncodingBindingElement _inner;

            public EmptyBodyEncoding(WebMessageEncodingBindingElement inner) { _inner = inner; }

            public override MessageVersion MessageVersion { get { return _inner.MessageVersion; } set { _inner.MessageVersion = value; } }

            public override MessageEncoderFactory CreateMessageEncoderFactory() { return new Factory(new Encoder(_inner.CreateMessageEncoderFactory().Encoder)); }

            public override BindingElement Clone() { return new EmptyBodyEncoding((WebMessageEncodingBindingElement)_inner.Clone()); }

            public override T GetProperty<T>(BindingContext context) { return _inner.GetProperty<T>(context); }

            public override bool CanBuildChannelListener<TChannel>(BindingContext context) { return context.CanBuildInnerChannelListener<TChannel>(); }

            public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
            {
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelListener<TChannel>();
            }
        }

        private class Factory : MessageEncoderFactory
        {
            private readonly MessageEncoder _encoder;
            public Factory(MessageEncoder encoder) { _encoder = encoder; }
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
            public override bool IsContentTypeSupported(string contentType) { return _inner.IsContentTypeSupported(contentType); }
            public override T GetProperty<T>() { return _inner.GetProperty<T>(); }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                return buffer.Count == 0 ? Message.CreateMessage(MessageVersion, (string)null) : _inner.ReadMessage(buffer, bufferManager, contentType);
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                var body = new MemoryStream();
                stream.CopyTo(body);
                if (body.Length == 0)
                    return Message.CreateMessage(MessageVersion, (string)null);
                body.Position = 0;
                return _inner.ReadMessage(body, maxSizeOfHeaders, contentType);
            }

            public override void WriteMessage(Message message, Stream stream) { _inner.WriteMessage(message, stream); }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }
        }
    }
}
