/*
 * Base exception for this data layer, carrying a message and optionally the exception that caused
 * it.
 */
using System;

namespace CyviVia.DirectoryService.Data
{
	public class DSDataException : ApplicationException
	{
		public DSDataException(string msg) : base(msg) { }
		public DSDataException(
			string msg,
			Exception innerException
		) : base(msg, innerException) {}
	}
}
