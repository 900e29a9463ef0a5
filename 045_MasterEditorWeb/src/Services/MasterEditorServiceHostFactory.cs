using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Net;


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
