/*
 * Provides a SOAP web service that queues push-notification requests for devices and returns
 * feedback records. PushDevice turns one device's fields into a single delimited string and sends
 * it to a message queue whose path comes from configuration. PushDevices calls PushDevice once per
 * device and counts the successes. GetFeedback reads token and timestamp pairs from the files in a
 * configured folder and deletes each file it reads.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Messaging;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.IO;

namespace Selmelin.APNSWS
{
	[WebService (Namespace = "http://tempuri.org/")]
	[WebServiceBinding (ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	public class APNSWS : System.Web.Services.WebService
	{
	    /// <summary>
	    /// Build and return a message that contains the device information.
	    /// </summary>
	    /// <param name="deviceInfo">Device information</param>
	    /// <returns>Concatenated string ready to send in a message</returns>
	    private string CreateMessage(DeviceInfo deviceInfo)
	    {
            // For Udid A, Token B and Magic C the body is PUSH:::A:::B:::C.
            string strMessage = string.Format("PUSH:::{0}:::{1}:::{2}", deviceInfo.Udid, deviceInfo.Token, deviceInfo.Magic);
            Log("Message: [" + strMessage + "]");
            return strMessage;
	    }

	    private void Log(string message)
	    {
            // The logger is looked up on every call, and everything is written at Debug level.
            var log = NLog.LogManager.GetCurrentClassLogger();
            if (log != null)
            {
                log.Log(NLog.LogLevel.Debug, message);
            }
	    }

		/// <summary>
		/// Returns 1 once Send succeeds, and 0 if opening the queue, building the message or
		/// sending fails.
		/// </summary>
		[WebMethod]
        public int PushDevice(string siteserverid, DeviceInfo deviceInfo)
		{
            Log("in PushDevice.  UDID: " + deviceInfo.Udid + ", MAGIC: " + deviceInfo.Magic + ", TOKEN: " + deviceInfo.Token);
			int result = 0;
			Message message = null;
			MessageQueue queue = null;
			string messageQueuePath = ".\\Private$\\APNSQueue";
			try
			{
				// If the APNSQueue key is missing, the indexer returns null and ToString throws,
				// so the catch keeps the default path.
				messageQueuePath = ConfigurationManager.AppSettings["APNSQueue"].ToString();
			}
			catch(Exception ex)
			{
				Log("Exception getting messagequeuepath: " + ex.Message);
				Log("Assuming " + messageQueuePath);
			}
			try
			{
				Log("Creating message queue access");
				queue = new MessageQueue(messageQueuePath, QueueAccessMode.Send);
				queue.MessageReadPropertyFilter.AppSpecific = true;
				Log("Creating message");
				// The label carries the device Udid so that queued messages can be told apart.
				message = new Message
					{
                        Label = "Push." + deviceInfo.Udid.ToString(),
						AppSpecific = 0,
						Priority = MessagePriority.Normal,
						Body = CreateMessage(deviceInfo)
					};
				Log("Sending message");
				queue.Send(message);
				result = 1;
			}
			catch(Exception ex)
			{
				Log("Error sending message: " + ex.Message);
			}
			finally
			{
				// The finally block disposes the message and the queue whether or not sending
				// succeeded.
				if (message != null)
				{
					message.Dispose();
				}
				message = null;
				if (queue != null)
				{
					queue.Dispose();
				}
			}

			return result;
		}


		/// <summary>
		/// Each device goes out as its own message, so three devices with one failed send return 2.
		/// </summary>
		[WebMethod]
		public int PushDevices(string siteserverid, DeviceInfo[] deviceInfos)
		{
			int count = 0;
			foreach (DeviceInfo deviceInfo in deviceInfos)
			{
				if (PushDevice(siteserverid, deviceInfo) == 1)
				{
					count++;
				}
			}
			return count;
		}


		[WebMethod]
		public Feedback[] GetFeedback(string siteserverid)
		{
		    System.Collections.Generic.List<Feedback> feedbacks = new System.Collections.Generic.List<Feedback>();

		    // This read has no catch, so a missing FeedbackPath setting throws to the caller.
		    string feedbackPath = ConfigurationManager.AppSettings["FeedbackPath"].ToString();

            DirectoryInfo info = new DirectoryInfo(feedbackPath);
			FileInfo[] files = info.GetFiles();
			for (int i = 0; i < files.Length; i++)
			{
                try
                {
                    Feedback fb = new Feedback();
                    using (StreamReader file = new StreamReader(files[i].FullName))
                    {
                        fb.Token = file.ReadLine();
                        // The second line is parsed with DateTime.Parse under the current culture.
                        fb.Timestamp = DateTime.Parse(file.ReadLine());
                    }
                    feedbacks.Add(fb);
                    // A file is deleted only after both lines were read and the record was added;
                    // a file that fails to open or parse is skipped and stays in the folder.
                    File.Delete(files[i].FullName);
                }
                catch (Exception)
                {
                }
			}
            return feedbacks.ToArray();
		}
	}
}
