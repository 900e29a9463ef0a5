using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	/// <summary>
	/// Container.ToStringList in the form the web service (037) calls it: on the list.
	/// </summary>
	public static class ContainerExtensions
	{
		public static List<string> ToStringList<T>(this List<T> objs)
		{
			return Container.ToStringList(objs);
		}
	}
}
