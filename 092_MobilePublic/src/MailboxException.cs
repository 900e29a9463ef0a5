/*
 * Plain holder pairing an exception name with a server type and a numeric kind.
 */
namespace Mobile.Public
{
	public class MailboxException
    {
		public string ExceptionName { get; set; }

        public string ServerType { get; set; }

        public int ExceptionType { get; set; }
    }
}
