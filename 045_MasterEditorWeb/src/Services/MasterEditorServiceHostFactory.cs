using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Net;
using System.Xml;


namespace MasterEditor.Web.Services {
    /// <summary>
    /// This class provides an override for ServiceHostFactory.
    /// </summary>
    public class MasterEditorServiceHostFactory
      : ServiceHostFactory {
            /// <summary>
            /// Override to create the ServiceHost.
            /// </summary>                
            protected override ServiceHost CreateServiceHost(Type serviceType,
                                    Uri[] baseAddresses) {

                ServiceHost host = new ServiceHost(serviceType, baseAddresses);

                host.Description.Behaviors.Add(new HttpStatusCode200Behavior());

                return (host);
        }

            // The .svc names the service type; Mono's base class leaves this overload unimplemented.
            public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses) {
                return CreateServiceHost(typeof(MasterEditorServiceHostFactory).Assembly.GetType(constructorString, true), baseAddresses);
            }
    }

    /// <summary>
    /// This error handler modifies the error response to use HTTP status code 200.
    /// </summary>
    public class HttpStatusCode200ErrorHandler : IErrorHandler {

        public Type ServiceType {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceType">Type of the service 
        /// being handled by this error handler.</param>
        public HttpStatusCode200ErrorHandler(Type serviceType) {
            ServiceType = serviceType;
        }

        public bool HandleError(Exception error) { return (false); }

        public virtual void ProvideFault(Exception error,
                                         MessageVersion version,
                                         ref Message fault) {

            // Mono hands in no fault, and answers 500 to a message flagged as a fault: build the fault
            // .NET would (a FaultException keeps its reason) and send it as a plain message body.
            if (fault == null) {
                FaultException fe = error as FaultException ?? new FaultException("The server was unable to process the request due to an internal error.");
                MemoryStream body = new MemoryStream();
                XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(body);
                MessageFault.CreateFault(new FaultCode("Sender"), fe.Reason).WriteTo(writer, version.Envelope);
                writer.Flush();
                body.Position = 0;
                fault = Message.CreateMessage(version, fe.Action, XmlDictionaryReader.CreateTextReader(body, XmlDictionaryReaderQuotas.Max));
                fault.Headers.Action = null;
            }

            MessageProperties messageProperties = fault.Properties;

            string messageName = HttpResponseMessageProperty.Name;

            HttpResponseMessageProperty respProperty = new HttpResponseMessageProperty();

            respProperty.StatusCode = HttpStatusCode.OK;

            messageProperties[messageName] = respProperty;

        }  //end of ProvideFault
    }

    /// <summary>
    /// This custom behavior ensures that every call into the service returns 
    /// HTTP code 200 so that Silverlight can access a detailed error message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HttpStatusCode200Behavior : Attribute, IServiceBehavior {
        public void AddBindingParameters(ServiceDescription serviceDescription,
                                         ServiceHostBase serviceHostBase,
                                         System.Collections.ObjectModel.Collection<ServiceEndpoint>
                                         endpoints,
                                         BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior
        (ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) {
            foreach (ChannelDispatcher cd in serviceHostBase.ChannelDispatchers)
                cd.ErrorHandlers.Add(new HttpStatusCode200ErrorHandler
                    (serviceDescription.ServiceType));
        }

        public void Validate(ServiceDescription serviceDescription,
                             ServiceHostBase serviceHostBase) { }
    }
}
