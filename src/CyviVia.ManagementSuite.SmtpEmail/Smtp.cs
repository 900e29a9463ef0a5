/*
 * The mail server a task's reports are sent through: host and port, how the message is handed on
 * and how the sender signs in (the numbers of CDO's cdoSendUsing and cdoProtocolsAuthentication,
 * as the task's SMTP row stores them), account and reply address.
 */
namespace CyviVia.ManagementSuite.SmtpEmail
{
	public enum CdoSendUsing
	{
	}

	public enum CdoProtocolsAuthentication
	{
	}

	public class Smtp
	{
		public string ReplyEmail { get; set; }
		public CdoSendUsing SendUsing { get; set; }
		public string Host { get; set; }
		public int Port { get; set; }
		public CdoProtocolsAuthentication AuthenticationProtocol { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool UseSsl { get; set; }
	}
}
