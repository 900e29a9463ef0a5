/*
 * Reads and writes the SMTP settings stored for one task, mapping a data-layer row to an Smtp
 * object and back. Each instance fixes its task ID at construction and reuses one data-layer
 * object built from the connection string. The two static lookups instead build a fresh data-layer
 * object on every call.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport;

using CyviVia.ManagementSuite.SmtpEmail;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport
{
	public class SmtpConfig
	{
		private CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig _smtpConfig;
		private int _taskId;

		public SmtpConfig(string connectionString, int taskId)
		{
			_taskId = taskId;
			_smtpConfig = new CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig(connectionString);
		}

		public static ArrayList GetDistinctHostNames(string connectionString)
		{
			CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig data = new CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig(connectionString);
			return data.GetDistinctHostNames();
		}

		public static int GetMostRecentTaskIDFromHostName(string connectionString, string hostName)
		{
			CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig _smtpConfig = new CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.SmtpConfig(connectionString);
			return _smtpConfig.GetMostRecentTaskIDFromHostName(hostName);
		}

		/// <summary>
		/// If the task has no row, the Smtp comes back with its default values untouched. Enum
		/// fields are stored as integers, and UseSsl is read as an integer and passed through
		/// Convert.ToBoolean, so 0 gives false and any other number gives true.
		/// </summary>
		public Smtp GetTaskSmtp()
		{
			Smtp smtp = new Smtp();
			DataRow dr = _smtpConfig.GetTaskSmtp(_taskId);
			if (dr != null)
			{
                smtp.ReplyEmail = Convert.ToString(dr["ReplyEmail"]);
                smtp.SendUsing = (CdoSendUsing) Convert.ToInt32(dr["SendUsing"]);
     			smtp.Host = Convert.ToString(dr["Host"]);
                smtp.Port = Convert.ToInt32(dr["Port"]);
                smtp.AuthenticationProtocol = (CdoProtocolsAuthentication) Convert.ToInt32(dr["AuthenticationProtocol"]);
				smtp.UserName = Convert.ToString(dr["UserName"]);
				smtp.Password = Convert.ToString(dr["Password"]);
                smtp.UseSsl = Convert.ToBoolean(Convert.ToInt32(dr["UseSsl"]));
			}
			return smtp;
		}

		/// <summary>
		/// Applies the inverse mapping: enums go in as their integer values and UseSsl as 1 or 0,
		/// so settings written here read back the same through GetTaskSmtp.
		/// </summary>
		public void Update(Smtp smtp)
		{
            _smtpConfig.Update(_taskId, smtp.ReplyEmail, Convert.ToInt32(smtp.SendUsing), smtp.Host, smtp.Port, 
                Convert.ToInt32(smtp.AuthenticationProtocol), smtp.UserName, smtp.Password, Convert.ToInt32(smtp.UseSsl));
		}
	}
}
