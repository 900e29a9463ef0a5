using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Mobile.WinUI.Framework;

namespace Tests.MobileWinUIPart
{
    /// <summary>The plug-in's services as a licensed core would answer them: every licence question says yes.</summary>
    internal class LicensedServices : RealProxy
    {
        private LicensedServices()
            : base(typeof(IMobileServices))
        {
        }

        public static IMobileServices Create()
        {
            return (IMobileServices)new LicensedServices().GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object result = call.MethodName.EndsWith("Licensed") ? true : call.MethodBase.Invoke(MobileServices.GetInstance(), call.Args);
            return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
