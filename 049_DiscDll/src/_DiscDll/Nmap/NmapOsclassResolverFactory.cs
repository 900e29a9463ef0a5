/*
 * Lazily creates one shared factory whose getInstance calls a replaceable delegate, by default
 * NmapOsclassFamilyizedResolver.getInstance. Assigning GetInstanceDelegate on the shared factory
 * changes which resolver every later getInstance call returns.
 */
namespace _DiscDll.Nmap
{
	/// <summary>
	/// Summary description for NmapOsclassResolverFactory.
	/// </summary>
	public class NmapOsclassResolverFactory
	{
		protected static NmapOsclassResolverFactory defaultFactory = null;
		protected ResolverGetInstance getInstanceDelegate;

		public static NmapOsclassResolverFactory getDefaultFactory ()
		{
			if (null == defaultFactory)
			{
				defaultFactory = new NmapOsclassResolverFactory (new ResolverGetInstance(NmapOsclassFamilyizedResolver.getInstance));
			}
			return defaultFactory;
		}

		protected NmapOsclassResolverFactory(ResolverGetInstance getInstanceDelegate)
		{
			GetInstanceDelegate = getInstanceDelegate;
		}

		public ResolverGetInstance GetInstanceDelegate
		{
			get 
			{
				return getInstanceDelegate;
			}
			set
			{
				getInstanceDelegate = value;
			}
		}

		public INmapOsclassResolver getInstance()
		{			
			return getInstanceDelegate();
		}
	}
}
