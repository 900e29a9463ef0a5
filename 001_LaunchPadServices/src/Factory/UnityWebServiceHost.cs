/*
 * A WebServiceHost that adds UnityServiceBehavior to the service description before opening. That
 * behavior routes instance creation through UnityInstanceProvider and adds request timing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common;
using LaunchPad.Dependencies;

namespace LaunchPad.Services.Factory
{
    [IgnoreCoverage("Contains untestable .Net code")]
    public class UnityWebServiceHost : WebServiceHost
    {
        public UnityWebServiceHost()
            : base()
        {
        }
        public UnityWebServiceHost(Type serviceType, params Uri[] baseAddress)
            : base(serviceType, baseAddress)
        {

        }
        protected override void OnOpening()
        {
            try
            {
                // The Find check leaves an existing behavior of this type in place, so only one is
                // applied. It is added before base.OnOpening so that it is part of the description
                // when the host is opened.
                if (Description.Behaviors.Find<UnityServiceBehavior>() == null)
                {
                    Description.Behaviors.Add(new UnityServiceBehavior());
                }

                base.OnOpening();
            }
            catch (Exception ex)
            {
                // The error is logged at debug level and rethrown, so the host does not open.
                Logging.GetDefault().DebugFormat("Service Host - Error: {0}", ex);
                throw;
            }
        }
    }
}
