/*
 * Hosts the REST service for MobileCommandService.svc: Mono's stock ServiceHostFactory cannot
 * create hosts, so this one makes the WebServiceHost itself, with a webHttp endpoint per base
 * address for the service class, its own contract (Mono adds endpoints for interfaces only, and
 * takes only public methods as its operations). A request the service cannot read is answered as
 * .NET's web endpoint answers it; a raw body posted to an operation that takes one string is that string.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;

namespace MobileCommandService
{
    public class RestHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = typeof(RestHostFactory).Assembly.GetType(constructorString, true);
            WebServiceHost host = new WebServiceHost(serviceType, baseAddresses);
            foreach (Uri address in baseAddresses)
            {
                ServiceEndpoint endpoint = host.AddServiceEndpoint(serviceType, new WebHttpBinding(), address);
                endpoint.Behaviors.Add(new WebHttpBehavior());
                endpoint.Behaviors.Add(new RawTextRequest());
            }
            host.Description.Behaviors.Add(new BadRequestReply());
            return host;
        }

        /// <summary>
        /// A request the operation cannot take is answered 400 with the error, as .NET's web
        /// endpoint answers it; Mono would write the fault without an envelope, fail, and end the web host.
        /// </summary>
        private class BadRequestReply : IServiceBehavior, IErrorHandler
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
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                fault = Message.CreateMessage(version, null, error.Message, new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(string)));
                fault.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                var response = new HttpResponseMessageProperty { StatusCode = System.Net.HttpStatusCode.BadRequest };
                response.Headers[System.Net.HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
                fault.Properties[HttpResponseMessageProperty.Name] = response;
            }
        }

        /// <summary>
        /// 033's unmanage notice: WebClient.UploadString posts the MDM token as the body, without a
        /// Content-Type, which the web host hands on as raw bytes (application/octet-stream). A raw
        /// body posted to an operation whose one parameter is a string is read as that string's text.
        /// </summary>
        private class RawTextRequest : IEndpointBehavior
        {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters) { }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { }

            public void Validate(ServiceEndpoint endpoint) { }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
            {
                foreach (OperationDescription op in endpoint.Contract.Operations)
                {
                    MessagePartDescriptionCollection parts = op.Messages[0].Body.Parts;
                    if (op.SyncMethod.IsDefined(typeof(WebInvokeAttribute), false) && parts.Count == 1 && parts[0].Type == typeof(string))
                    {
                        DispatchOperation dispatch = dispatcher.DispatchRuntime.Operations[op.Name];
                        dispatch.Formatter = new RawTextFormatter(dispatch.Formatter);
                    }
                }
            }
        }

        private class RawTextFormatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter _inner;

            public RawTextFormatter(IDispatchMessageFormatter inner)
            {
                _inner = inner;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                object format;
                if (message.IsEmpty || !message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out format)
                    || ((WebBodyFormatMessageProperty)format).Format != WebContentFormat.Raw)
                {
                    _inner.DeserializeRequest(message, parameters);
                    return;
                }
                // Mono's raw message holds the body as a Stream, which its body reader does not
                // show; .NET's shows it as the base64 content of one Binary element.
                PropertyInfo stream = message.GetType().GetProperty("Stream");
                Stream body = stream != null ? (Stream)stream.GetValue(message, null)
                    : new MemoryStream(message.GetReaderAtBodyContents().ReadElementContentAsBase64());
                using (StreamReader text = new StreamReader(body, Encoding.UTF8))
                    parameters[0] = text.ReadToEnd();
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return _inner.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
