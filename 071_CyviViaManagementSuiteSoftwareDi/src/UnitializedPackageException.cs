/*
 * Parameterless ApplicationException subclass carrying only the default message and no extra data.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Exception thrown when a required member of Index is null
	/// </summary>
	public class UnitializedPackageException : ApplicationException
	{
		public UnitializedPackageException()
		{
		}
	}

}
