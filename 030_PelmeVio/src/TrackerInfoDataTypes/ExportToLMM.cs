/*
 * Registers a mobile device as a server resource by sending an escaped resource XML as a query
 * string in a GET request. Only when that request returns HTTP 200 does it build an inventory
 * event message for the device and pass it to Exporting.HttpPostEvent. A non-OK status is logged
 * through Exporting.LogException with code 105 and a thrown exception with code 102, and
 * Exporting.LogServer is called after every attempt. The return value reflects registration alone:
 * a failure while building or posting the inventory message is caught and leaves it unchanged.
 */
using System.Net;
using System.Security;
using System.Text;
using System.IO;
using System;

namespace PelmeVio.TrackerInfoDataTypes
{
	public static class ExportToLMM
	{

		/// <summary>
		/// Returns true only when the create-resource request gets HTTP 200 and its body has been
		/// read; the inventory post that follows never changes the result.
		/// </summary>
		public static bool RegisterDevice(deviceRecord sample)
		{
            bool rc = false;
			
			try
			{
				// Make sure there is an SI Server Resource 
                StringBuilder sb = new StringBuilder();
				StringBuilder sb_url = new StringBuilder();
				// The resource XML is kept apart from the URL because the whole document must be
				// percent-escaped as one value before it is appended after xml=.
				StringBuilder sb_xml = new StringBuilder();
                byte[] buffer = new byte[8192];

				// Build the full URL first
				sb_url.Append(Exporting.GetNsUrl());
				sb_url.Append("/ns/agent/createresource.aspx?xml=");
                // Every attribute value goes through SecurityElement.Escape, so quotes, ampersands
                // and angle brackets in device data become entities instead of breaking the
                // markup.
                sb_xml.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\" name=\"" + SecurityElement.Escape(Convert.ToString(sample.deviceName)) + "\">");
				sb_xml.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(Convert.ToString(sample.deviceId)) + "\" />");

				// The ?? fallback makes a null userField1 count as empty, so the extra key is
				// written only for a non-empty value.
				if((sample.userField1 ?? "") != "")
					sb_xml.Append("<key name=\"mobile.easid\" value=\"" + SecurityElement.Escape(Convert.ToString(sample.userField1)) + "\" />");
				
				sb_xml.Append("</resource>");
				// EscapeDataString turns characters such as <, ", = and spaces into %XX sequences,
				// so the whole XML survives as a single query parameter.
				sb_url.Append(Uri.EscapeDataString(sb_xml.ToString()));

				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sb_url.ToString());
				request.KeepAlive = false;
				
				// GetResponse throws WebException for most error statuses, so those reach the
				// catch block and are logged with code 102 rather than 105.
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				try
				{
				if (response.StatusCode == HttpStatusCode.OK)
				{
					Stream resStream = response.GetResponseStream();
					string local_tmp = null;
					int count = 0;
					// Reads the body in chunks of up to 8192 bytes, decoded as ASCII, until Read
					// returns 0 at the end of the stream.
					do
					{
						count = resStream.Read(buffer, 0, buffer.Length);
						if (count != 0)
						{
							local_tmp = Encoding.ASCII.GetString(buffer, 0, count);
							sb.Append(local_tmp);
						}
					}
					while (count > 0);
					
					resStream.Close();
					rc = true;
				}
				else
				{
					Exception xe = new Exception(response.StatusCode.ToString() + "-" + response.StatusDescription);
					Exporting.LogException(xe, sample.deviceId, "Error", "105", "TrackerInfo RegisterDevice error: " + sb_url.ToString(),sample.macAddress,sample.ipAddress, "TRACKERINFO");
					rc = false;
				}

				}
				finally
				{
					// Closing the response also closes its stream.
					response.Close();
				}

			}

			catch (Exception xfc) // Registration failure
			{
				Exporting.LogException(xfc, sample.deviceId, "Error", "102", "TrackerInfo RegisterDevice error:",sample.macAddress,sample.ipAddress, "TRACKERINFO");
				rc = false;
			}
			// Runs whether registration succeeded or failed, and always with the original
			// deviceId.
			Exporting.LogServer(sample.deviceId);

			if (rc)
			{
			   // Send System Information if resource created properly
				try
				{
                    string aliasId = String.Empty;

                    // Decisions on how to handle alternate deviceId
                    try
                    {
                        // If the setting is true and alternateId is non-empty, the alternate ID
                        // keys the message. Otherwise, or when reading or converting the setting
                        // throws, deviceId is used. The same aliasId is used as the sender key,
                        // the row DeviceId and the ID that is logged.
                        if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromAltId")) == true)
                        {
                            if ((sample.alternateId ?? "") != "")
                                aliasId = sample.alternateId;
                            else
                                aliasId = sample.deviceId;
                        }
                        else
                            aliasId = sample.deviceId;
                    }
                    catch
                    {
                        aliasId = sample.deviceId;
                    }
                    

                    System.Text.StringBuilder sbBody = new System.Text.StringBuilder();
                    sbBody.Append("<?xml version=\"1.0\" ?>");
                    sbBody.Append("<message>");
                    sbBody.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                    sbBody.Append("<subject>Mobile Device</subject>");
                    sbBody.Append("<from>");
                    sbBody.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                    sbBody.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(aliasId) + "\" />");
                    sbBody.Append("</resource>");
                    sbBody.Append("</from>");
                    // Both timestamps use the current UTC time in the sortable "s" format
                    // (yyyy-MM-ddTHH:mm:ss), with no zone suffix.
                    sbBody.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sbBody.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sbBody.Append("<body>");
                    sbBody.Append("<inventory>");
                    sbBody.Append("<dataClass guid=\"bfc06bff-75ad-42cc-b56c-f633372a58fc\" >");
                    sbBody.Append("<data>");
                    sbBody.Append("<resource partialUpdate=\"false\" >");
                    sbBody.Append("<row DeviceId=\"" + SecurityElement.Escape(aliasId) + "\" ");
                    sbBody.Append("Name=\"" + SecurityElement.Escape(Convert.ToString(sample.deviceName)) + "\" ");
                    sbBody.Append("Host=\"" + SecurityElement.Escape(Convert.ToString(sample.hostName)) + "\" ");
                    sbBody.Append("HostIP=\"" + SecurityElement.Escape(Convert.ToString(sample.hostIpAddress)) + "\" ");
                    sbBody.Append("IP=\"" + SecurityElement.Escape(Convert.ToString(sample.ipAddress)) + "\" ");
                    sbBody.Append("Port=\"" + SecurityElement.Escape(Convert.ToString(sample.port)) + "\" ");
                    sbBody.Append("SSLPort=\"" + SecurityElement.Escape(Convert.ToString(sample.sslport)) + "\" ");
                    sbBody.Append("MAC=\"" + SecurityElement.Escape(Convert.ToString(sample.macAddress)) + "\" ");
                    sbBody.Append("Phone=\"" + SecurityElement.Escape(Convert.ToString(sample.phoneNumber)) + "\" ");
                    sbBody.Append("AltId=\"" + SecurityElement.Escape(Convert.ToString(sample.alternateId)) + "\" ");
                    sbBody.Append("LocaleId=\"" + SecurityElement.Escape(Convert.ToString(sample.localeId)) + "\" ");
                    sbBody.Append("AnsiPage=\"" + SecurityElement.Escape(Convert.ToString(sample.ansiCodePage)) + "\" ");
                    sbBody.Append("OemPage=\"" + SecurityElement.Escape(Convert.ToString(sample.oemCodePage)) + "\" ");
                    sbBody.Append("Client=\"" + SecurityElement.Escape(Convert.ToString(sample.clientVersion)) + "\" ");
                    // Created and Updated are not escaped. Convert.ToDateTime throws on text it
                    // cannot parse, which lands in the catch below, so no event is posted and no
                    // success is logged while rc stays true.
                    sbBody.Append("Created=\"" + Convert.ToDateTime(sample.createdDateTime).ToString("s") + "\" ");
                    sbBody.Append("Updated=\"" + Convert.ToDateTime(sample.lastUpdatedDateTime).ToString("s") + "\" ");
                    sbBody.Append("User1=\"" + SecurityElement.Escape(Convert.ToString(sample.userField1)) + "\" ");
                    sbBody.Append("User2=\"" + SecurityElement.Escape(Convert.ToString(sample.userField2)) + "\" ");
                    sbBody.Append("User3=\"" + SecurityElement.Escape(Convert.ToString(sample.userField3)) + "\" ");
                    sbBody.Append("User4=\"" + SecurityElement.Escape(Convert.ToString(sample.userField4)) + "\" ");
                    sbBody.Append("User5=\"" + SecurityElement.Escape(Convert.ToString(sample.userField5)) + "\" ");
                    sbBody.Append("User6=\"" + SecurityElement.Escape(Convert.ToString(sample.userField6)) + "\" ");
                    sbBody.Append("User7=\"" + SecurityElement.Escape(Convert.ToString(sample.userField7)) + "\" ");
                    sbBody.Append("User8=\"" + SecurityElement.Escape(Convert.ToString(sample.userField8)) + "\" ");
                    sbBody.Append("User9=\"" + SecurityElement.Escape(Convert.ToString(sample.userField9)) + "\" ");
                    sbBody.Append("User10=\"" + SecurityElement.Escape(Convert.ToString(sample.userField10)) + "\" ");
                    sbBody.Append("/>");
                    sbBody.Append("</resource>");
                    sbBody.Append("</data>");
                    sbBody.Append("</dataClass>");
                    sbBody.Append("</inventory>");
                    sbBody.Append("</body>");
                    sbBody.Append("</message>");
					Exporting.HttpPostEvent(sbBody.ToString(),aliasId,sample.ipAddress,sample.macAddress, "TRACKERINFO");
                    // The success status is logged only when HttpPostEvent returns without
                    // throwing.
                    Exporting.LogStatus(aliasId, "Information", "100", "Success Tracker", System.Convert.ToString(sample.macAddress), System.Convert.ToString(sample.ipAddress), "TRACKERINFO");
				}
				catch (Exception)
				{ // Event Post Failure
				}
			}
			return rc;
		}
	}
}
