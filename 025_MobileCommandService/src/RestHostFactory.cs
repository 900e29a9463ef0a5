/*
 * Hosts the REST service for MobileCommandService.svc: Mono's stock ServiceHostFactory cannot
 * create hosts, so this one makes the WebServiceHost itself, with a webHttp endpoint per base
 * address for the service class, its own contract (Mono adds endpoints for interfaces only, and
 * takes only public methods as its operations). A request the service cannot read is answered as
 * .NET's web endpoint answers it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace MobileCommandService
{
    public class RestHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = typeof(RestHostFactory).Assembly.GetType(constructorString, true);
            WebServiceHost host = new WebServiceHost(serviceType, baseAddresses);
            foreach (Uri address in baseAddresses)
                host.AddServiceEndpoint(serviceType, new WebHttpBinding(), address);
            host.Description.Behaviors.Add(new BadRequestReply());
            return host;
        }

        /// <summary>
        /// A request the operation cannot take (033's unmanage notice, a body without a Content-Type
        /// that the web host hands on as raw bytes) is answered 400 with the error, as .NET's web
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
    }
}
