/*
 * Turns any exception into a FriendlyException that keeps the original as its inner exception. The
 * message is the localized generic error text, then a blank line, then the original message.
 */
using System;
using System.Data.OleDb;
using CyviVia.DirectoryService.Business;

namespace CyviVia.DirectoryService.Business
{
	/// <summary>
	/// Summary description for FriendlyExceptionThrower.
	/// </summary>
	public class FriendlyExceptionThrower
	{
		public static string DEFAULT_MESSAGE = BusinessResource.ResourceManager.GetString("ErrorOccurred");
		public static void Throw( Exception ex )
		{
			Throw( ex, null  );
		}

		public static void Throw( Exception ex, object[] args )
		{
			string message = DEFAULT_MESSAGE;
			ThrowFriendlyException(message, ex, args);
		}

		private static void ThrowFriendlyException( string message, Exception ex, object[] args)
		{
			if(args != null)
			{
				// The text is formatted only when arguments are given, so any braces in it are
				// otherwise left unchanged.
				message = string.Format(message, args);
			}

			message += "\n\n" + ex.Message;
			throw new FriendlyException(message, ex);
		}
	}
}
