using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Principal;

namespace Mobile.WcfService
{
    /// <summary>
    /// The account a call runs for, as the rights checks name it: the caller's Windows identity
    /// where the channel carries one. Mono's WCF carries none (no Windows authentication, and no
    /// ServiceSecurityContext.WindowsIdentity); there the service's own account stands in, as
    /// PushCommand does for a call without a security context.
    /// </summary>
    internal static class CallerIdentity
    {
        public static string Name
        {
            get
            {
                MessageProperties properties = OperationContext.Current.IncomingMessageProperties;
                if (properties.Security == null)
                {
                    return WindowsIdentity.GetCurrent().Name;
                }
                return properties.Security.ServiceSecurityContext.WindowsIdentity.Name;
            }
        }
    }
}
