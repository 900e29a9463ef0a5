/*
 * Raised by Values when the requested application/key has no row, in the database or, after a
 * refresh, in the cache.
 */
using System;
using System.Runtime.Serialization;

namespace CyviVia.ManagementSuite.KeyValue
{
	[Serializable]
	public class KeyValueException : Exception
	{
		public KeyValueException() : base("The requested key/value was not found.")
		{
		}

		protected KeyValueException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
