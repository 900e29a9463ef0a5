/*
 * Creates objects in two ways: by reflection through Activator, or by resolving them from the
 * Unity container given at construction.
 */
using System;
using LaunchPad.Business.Dependencies;
using Microsoft.Practices.Unity;

namespace LaunchPad.Business.Factory
{
    public class GenericFactory : IGenericFactory
    {
        private IUnityContainer _unityContainer;
        /// <summary>
        /// The getter throws ArgumentException when no container was set, so a null constructor
        /// argument only fails once Resolve is called.
        /// </summary>
        private IUnityContainer UnityContainer {
            get
            {
                if (_unityContainer == null)
                {
                    throw new ArgumentException("No valid UnityContainer Found");
                }
                return _unityContainer;
            }
            set
            {
                _unityContainer = value;
            }
             
        }


        public GenericFactory(IUnityContainer unityContainer)
        {
            this.UnityContainer = unityContainer;
        }

        public I Create<I,C>(params object[] args)
        {
            // Activator picks the constructor of C that matches args, or the parameterless one
            // when args is empty; C does not have to be registered in the container. If C does not
            // implement I, the cast throws InvalidCastException.
            var instance = Activator.CreateInstance(typeof(C), args);
            return (I) instance;
        }

        public I Resolve<I>()
        {
            return UnityContainer.Resolve<I>();
        }
    }
}
