/*
 * The mail server a task's reports are sent through: host and port, how the message is handed on
 * and how the sender signs in (the numbers of CDO's cdoSendUsing and cdoProtocolsAuthentication,
 * as the task's SMTP row stores them), account and reply address.
 */
namespace CyviVia.ManagementSuite.SmtpEmail
{
	public enum CdoSendUsing
	{
		cdoSendUsingPickup = 1,
		cdoSendUsingPort = 2
	}

	public enum CdoProtocolsAuthentication
	{
		cdoAnonymous = 0,
		cdoBasic = 1,
		cdoNTLM = 2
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

		/// <summary>
		/// Sends a message through this server: to its host and port (signing in as the account unless
		/// anonymous), or into the local pickup folder.
		/// </summary>
		public void Send(System.Web.Mail.MailMessage message)
		{
			using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient())
			{
				if (SendUsing == CdoSendUsing.cdoSendUsingPickup)
					client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.PickupDirectoryFromIis;
				else
				{
					client.Host = Host;
					if (Port > 0)
						client.Port = Port;
					client.EnableSsl = UseSsl;
					if (AuthenticationProtocol == CdoProtocolsAuthentication.cdoNTLM)
						client.UseDefaultCredentials = true;
					else if (AuthenticationProtocol == CdoProtocolsAuthentication.cdoBasic)
						client.Credentials = new System.Net.NetworkCredential(UserName, Password);
				}
				System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage(message.From, message.To, message.Subject, message.Body);
				if (!string.IsNullOrEmpty(ReplyEmail))
					mail.ReplyToList.Add(ReplyEmail);
				client.Send(mail);
			}
		}
	}
}
