using System;

namespace CyviVia.DirectoryService.Business
{
	/// <summary>
	/// Represents the base exception for user viewable exceptions.
	/// </summary>
	public class FriendlyException : System.Exception
	{
		/// <summary>
		/// Constructs the friendly exception with a friendly message and inner exception.
		/// </summary>
        /// <param name="message">User friendly message to display.</param>
		/// <param name="ex">Original source exception.</param>
		public FriendlyException( string message, Exception ex ) : base( message, ex )
		{}
	}
}
