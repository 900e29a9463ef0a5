/*
 * Supplies WCF service objects by resolving the configured service type from one static Unity
 * container. GetContainer builds that container on its first call under LockObject and returns the
 * same one afterwards. GetInstance calls GetContainer on every request and then resolves
 * ServiceType, so all providers share the same registrations and the same registered instances.
 * Both paths log any exception through the default logger and rethrow it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using LaunchPad.Business.Client;
using LaunchPad.Business.Database;
using LaunchPad.Business.Dependencies;
using LaunchPad.Business.Factory;
using LaunchPad.Common;
using LaunchPad.Common.DataContracts;
using LaunchPad.Dependencies;
using Microsoft.Practices.Unity;

namespace LaunchPad.Services.Factory
{
    [IgnoreCoverage("Contains untestable .Net code")]
    public class UnityInstanceProvider : IInstanceProvider
    {
        #region Properties
        /// <summary>
        /// Shared by every provider; null until GetContainer first runs, and assigned only there.
        /// </summary>
        public static IUnityContainer InstanceContainer { get; private set; }

        /// <summary>
        /// Set once by the constructor and resolved for every instance request.
        /// </summary>
        public Type ServiceType { get; private set; }
        #endregion

        #region Ctor
        public UnityInstanceProvider(Type serviceType)
        {
            ServiceType = serviceType;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Init or get unity container
        /// </summary>
        /// <returns>Loaded unity container</returns>
        public static IUnityContainer GetContainer()
        {
            // Stops two concurrent first calls from each building a container; later calls still
            // take the lock but leave at the null check.
            lock (LockObject)
            {
                if (InstanceContainer != null) return InstanceContainer;
                try
                {
                    // Construct container
                    InstanceContainer = new UnityContainer();

                    // Register generic factory
                    InstanceContainer.RegisterInstance<IGenericFactory>(new GenericFactory(InstanceContainer));
                    // RegisterInstance hands this same logger, like the GenericFactory above, to
                    // every type that resolves ILogging.
                    InstanceContainer.RegisterInstance<ILogging>(Logging.GetDefault());
                    // Types registered without a lifetime manager get a new object on each
                    // resolve.
                    InstanceContainer.RegisterType<IDatabase, Database>();
                    InstanceContainer.RegisterType<IDirMan, DirMan>();
                    InstanceContainer.RegisterType<ICategoryDb, CategoryDb>(new InjectionConstructor(new ResolvedParameter<IGenericFactory>()));
                    // ResolvedParameter entries are looked up at resolve time, so IPlatformDb can
                    // be named here before its registration on the next line.
                    InstanceContainer.RegisterType<IContentDb, ContentDb>(new InjectionConstructor(new ResolvedParameter<IGenericFactory>(), new ResolvedParameter<ICategoryDb>(), new ResolvedParameter<IPlatformDb>()));
                    InstanceContainer.RegisterType<IPlatformDb, PlatformDb>(new InjectionConstructor(new ResolvedParameter<IGenericFactory>()));
                    InstanceContainer.RegisterType<ICatalogDb, CatalogDb>(new InjectionConstructor(new ResolvedParameter<IGenericFactory>(), new ResolvedParameter<IContentDb>()));
                    // One UserManagement object is shared by every resolve of IUserManagement.
                    InstanceContainer.RegisterInstance<IUserManagement>(new UserManagement());
                    InstanceContainer.RegisterType<IPackageCreator, PackageCreator>(new InjectionConstructor(new ResolvedParameter<IDirMan>(), new ResolvedParameter<ICatalogDb>(), new ResolvedParameter<ICategoryDb>(), new ResolvedParameter<IContentDb>()));
                    // Resolving IClientService builds a new PackageCreator, and with it DirMan,
                    // CatalogDb, CategoryDb and ContentDb, each ContentDb bringing its own
                    // PlatformDb.
                    InstanceContainer.RegisterType<IClientService, ClientService>(new InjectionConstructor(new ResolvedParameter<IPackageCreator>(), new ResolvedParameter<ILogging>()));
                    InstanceContainer.RegisterType<IConsoleService, ConsoleService>(new InjectionConstructor(new ResolvedParameter<ICatalogDb>(), new ResolvedParameter<ICategoryDb>(), new ResolvedParameter<IContentDb>(), new ResolvedParameter<IPlatformDb>(), new ResolvedParameter<ILogging>()));

                    return InstanceContainer;
                }
                catch (Exception ex)
                {
                    Logging.GetDefault().ErrorFormat("Unity Provider - Error: {0}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Create instance
        /// </summary>
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            var container = GetContainer();
            try
            {
                // ServiceType must be one of the registered interfaces or a type Unity can
                // construct.
                return container.Resolve(ServiceType);
            }
            catch (Exception ex)
            {
                Logging.GetDefault().ErrorFormat("Unity Provider - Error: {0}", ex);
                throw;
            }
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // Both overloads ignore the context and message and resolve only by ServiceType.
            return this.GetInstance(instanceContext, message: null);
        }

        /// <summary>
        /// Does nothing with the released instance.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }
        #endregion

        #region Static stuff
        public static readonly object LockObject = new object();
        #endregion
    }
}
