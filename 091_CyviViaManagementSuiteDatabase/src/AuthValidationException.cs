/*
 * An ApplicationException subtype for authorization failures, with the three usual constructors
 * passing the message and inner exception to the base class.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Authorization Exception
	/// </summary>
	public class AuthValidationException : System.ApplicationException
	{
		public AuthValidationException() 
		{
		}
		public AuthValidationException(string message)
			: base(message) 
		{
		}
		public AuthValidationException(string message, Exception inner)
			: base(message,inner) 
		{
		}
	}
}
