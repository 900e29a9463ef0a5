/*
 * The data layer's own display strings (DataResources.resx): the default names of the package
 * root groups and the names of the delivery method kinds. A name without a string is returned
 * as is.
 */
using System.Resources;

namespace CyviVia.ManagementSuite.Data
{
	public static class DataResources
	{
		private static readonly ResourceManager _resources = new ResourceManager(typeof(DataResources));

		public static string GetString(string name)
		{
			return _resources.GetString(name) ?? name;
		}
	}
}
