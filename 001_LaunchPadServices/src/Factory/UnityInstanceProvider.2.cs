/*
 * Supplies WCF with service objects. For ConsoleService it asks DependencyRegistrar for the four
 * stores and builds a new ConsoleService with the default logger. Any other service type is logged
 * and gets null. UnityServiceBehavior installs one provider per host, holding the service type it
 * was built with, and ReleaseInstance does nothing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using LaunchPad.Business.Database;
using LaunchPad.Business.Dependencies;
using LaunchPad.Dependencies;
using Microsoft.Practices.Unity;

namespace LaunchPad.Services.Factory
{
    class UnityInstanceProvider : IInstanceProvider
    {
        public UnityInstanceProvider(Type serviceType)
        {
            _serviceType = serviceType;
        }

        #region IInstanceProvider Members

        /// <summary>
        /// WCF calls this whenever it needs a service instance. How often that happens depends on
        /// the service's instance mode, which this class does not set.
        /// </summary>
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            try
            {
                //Leaking abstraction below...
                if (_serviceType == typeof (ConsoleService))
                {
                    var catalogDb = DependencyRegistrar.GetRegisteredType<ICatalogDb>();
                    var categoryDb = DependencyRegistrar.GetRegisteredType<ICategoryDb>();
                    var contentDb = DependencyRegistrar.GetRegisteredType<IContentDb>(); 
                    var platformDb = DependencyRegistrar.GetRegisteredType<IPlatformDb>();
                    
                   return new ConsoleService(catalogDb, categoryDb, contentDb, platformDb,
                         Logging.GetDefault());
                }
                
                Logging.GetDefault().ErrorFormat("Could not find Service Type: {0}", _serviceType);
                return null;
            }
            catch (Exception ex)
            {
                Logging.GetDefault().ErrorFormat("GetInstance Error: {0}", ex);
                // Resolution errors are logged and rethrown so WCF reports the failure.
                throw;
            }
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // The message is not used, so both overloads behave alike.
            return GetInstance(instanceContext, null);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            //Do nothing
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Fixed at construction; only typeof(ConsoleService) leads to an instance.
        /// </summary>
        private readonly Type _serviceType;
        #endregion
    }
}
