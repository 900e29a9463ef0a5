using System.Security.Principal;
using System.ServiceModel;
using System.Web;

namespace Mobile.WcfService
{
    /// <summary>
    /// The account a call runs for, as the rights checks name it: the caller's account that the web
    /// server's Windows authentication handed to the request (HttpContext.User; here the stand-in of
    /// stubs/WindowsAuthentication). Mono's WCF carries no ServiceSecurityContext.WindowsIdentity; the
    /// request's HttpContext stays in its request context. A call without an account is anonymous
    /// (an empty name, as .NET's anonymous Windows identity), which has no console rights.
    /// </summary>
    internal static class CallerIdentity
    {
        public static string Name
        {
            get
            {
                object context = Property(Property(OperationContext.Current.RequestContext, "Context"), "Source");
                IPrincipal user = context is HttpContext ? ((HttpContext)context).User : null;
                return user != null && user.Identity.IsAuthenticated ? user.Identity.Name : string.Empty;
            }
        }

        private static object Property(object target, string name)
        {
            System.Reflection.PropertyInfo property = target == null ? null : target.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(target, null);
        }
    }
}
