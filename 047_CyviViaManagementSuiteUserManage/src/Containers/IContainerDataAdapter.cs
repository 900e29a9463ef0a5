/*
 * Declares generic container operations keyed by an integer idn; the methods that return container
 * instances also need a parameterless constructor, while Delete, Update and ToArray only need
 * IContainer.
 */
using System.Collections.Generic;

using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.UserManagement.Data.Containers
{
	public interface IContainerDataAdapter
	{
		T Add<T>()
			where T : IContainer, new();

		List<T> GetAll<T>()
			where T : IContainer, new();

		List<T> GetNonDefaults<T>()
			where T : IContainer, new();

		T Get<T>(int idn)
			where T : IContainer, new();

		/// <summary>
		/// Takes an array of idns, so one call can remove several containers.
		/// </summary>
		void Delete<T>(int[] idns)
			where T : IContainer;

		void Update<T>(int idn)
			where T : IContainer;

		object[] ToArray<T>()
			where T : IContainer;
	}
}
