/*
 * Wraps any exception in a FriendlyException. Its message is the localized default text, formatted
 * with args when they are given, then a blank line and the original exception's message. The
 * original stays attached as the inner exception, and ex must not be null.
 */
using System;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
public class FriendlyException : Exception
    {
        public FriendlyException (string message, Exception ex) 
            : base (message, ex)
        {
        }
    }

    public class FriendlyExceptionThrower
    {
		/// <summary>
		/// Read once from L10n when the type is first used. Because it is a public writable field,
		/// assigning it changes the text of every later throw.
		/// </summary>
		public static string DEFAULT_MESSAGE = L10n.GetString("ErrorOccurred");
        public static void Throw (Exception ex)
        {
            FriendlyExceptionThrower.Throw (ex, null);
        }
        public static void Throw (Exception ex, object[] args)
        {
            string message = DEFAULT_MESSAGE;

            FriendlyExceptionThrower.ThrowFriendlyException (message, ex, args);
        }

        private static void ThrowFriendlyException (string message, Exception ex, object[] args)
        {
            if (args != null)
            {
                message = String.Format (message, args);
            }
            message = message + "\n\n" + ex.Message;
            throw new FriendlyException (message, ex);
        }
    }
}
