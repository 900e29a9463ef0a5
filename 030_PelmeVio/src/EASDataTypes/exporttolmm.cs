/*
 * Turns each mobile-device record from the ActiveSync side into inventory messages for the
 * management server. LogDeviceInfo picks a display name for each record and hands it to
 * SaveInformation. SaveInformation derives an OS label, OEM text and platform label, then takes
 * one of three paths: Windows-type, Apple iOS, or everything else. The first two paths send only
 * the sync-detail message when DeviceGuidExists finds a resource keyed by mobile.easid equal to
 * the DeviceId; otherwise they register the device through createresource.aspx, and only when
 * their agentless setting allows it. The third path always registers. After a successful
 * registration five XML messages are posted in a fixed order, all keyed by the same mobile.easid
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.IO;
using System.Security;
using System.Xml;

namespace PelmeVio.EASDataTypes
{
	/// <summary>
	/// Holds no fields, so everything known about a device lives in the locals of SaveInformation
	/// for one call, and records processed one after another share no state inside this class.
	/// </summary>
	public static class ExportToLMM
	{
		/// <summary>
		/// Walks the records in array order and sends each one through SaveInformation. A null or
		/// empty array does nothing and logs nothing. Any exception that escapes SaveInformation is
		/// logged with the uuid and deviceName of the record being processed and then rethrown, so
		/// records after the failing one are not processed in this call.
		/// </summary>
		public static void LogDeviceInfo(EASDeviceInfo[] logData)
		{
			// Declared outside the loop so the catch block can report the identifiers of the
			// record that failed; if the failure came before the first assignment they are still
			// empty strings.
			string uuid = string.Empty;
			string deviceName = string.Empty;
			
			if (logData != null && logData.Length > 0)
            {
                try
                {
                    // Each record is handled completely, including its network calls, before the
                    // next one starts; there is no batching across records.
                    foreach (EASDeviceInfo item in logData)
                    {
                        // The DeviceId becomes the mobile.easid key value for every lookup,
                        // registration and message about this record, so it must be stable for a
                        // device across runs.
                        uuid = item.DeviceId;
                        // Picks the name in this order: phone number, then friendly name, then
                        // DeviceId, with null and empty both counting as missing. For example, an
                        // empty phone number and the friendly name "Sales Tablet" give "Sales
                        // Tablet"; if both are empty the DeviceId itself is used.
                        if (item.DevicePhoneNumber == null || item.DevicePhoneNumber == "")
                        {
                            if (item.DeviceFriendlyName == null || item.DeviceFriendlyName == "")
                            {
                                deviceName = item.DeviceId;
                            }
                            else
                            {
                                deviceName = item.DeviceFriendlyName;
                            }

                        }
                        else
                        {
                            deviceName = item.DevicePhoneNumber;
                        }
                        // deviceName fills the DeviceName, Name and c1 attributes and the log
                        // entries, while uuid is the lookup and message key.
                        SaveInformation(item, uuid, deviceName);
						
                    }
                }
                catch (Exception ex)
                {
                    // Logged as a Warning with code 101 under the SYSTEMINFO tag; throw without an
                    // argument keeps the original stack trace for the caller.
                    Exporting.LogException(ex, uuid, "Warning", "101", "Log Data Missing EAS-SystemInfo", "", deviceName, "SYSTEMINFO");
                    throw;
                }
            }
		}
		
		/// <summary>
		/// Derives display and platform text from one record, then picks a branch. windowsPhone is
		/// tested first and appleIOS second, so a record that sets both is handled as Windows.
		/// Failures during registration and inside the sync-detail and tracker try blocks are
		/// handled here. The identification, AeX AC and OS message posts are not wrapped, so an
		/// exception from them propagates to LogDeviceInfo, which rethrows it.
		/// </summary>
		private static void SaveInformation(EASDeviceInfo sample, string uuid, string deviceName)
		{
			string displayName = string.Empty;
			string Os_FullNameString = string.Empty;
			string Os_PlatformIdString = string.Empty;
			string Os_OEMInfo = string.Empty;
			// windowsPhone and appleIOS select the branch. resourceExists becomes true only after
			// registration returns HTTP 200, and it gates all follow-up messages on the
			// registration paths.
			bool windowsPhone = false;
			bool appleIOS = false;
			bool resourceExists = false;
			string result = string.Empty;

			// One builder is reused throughout: it first collects the registration response body,
			// and is then cleared or replaced before each message is built.
			StringBuilder postData = new StringBuilder();

			// A record counts as Windows-type when DeviceType is PocketPC or SmartPhone, the user
			// agent starts with MSFT, or the OS string starts with Windows. DeviceType WP is
			// excluded even when one of those tests matches, so such a record goes to the Apple
			// path or the generic path instead.
			if (sample.DeviceType == "PocketPC" || sample.DeviceType == "SmartPhone" || (sample.DeviceUserAgent != null && sample.DeviceUserAgent.StartsWith("MSFT")) || (sample.DeviceOS != null && sample.DeviceOS.StartsWith("Windows")))
			{
				if (sample.DeviceType != "WP")
				{
					windowsPhone = true;
				}
				
			}

			// Builds the OS label that the platform tests below scan. PocketPC and SmartPhone get
			// the type appended; for example, DeviceOS "OS 6" with type SmartPhone gives "OS 6
			// (SmartPhone)". WP uses DeviceOS alone. Otherwise the user agent is used, or
			// DeviceType when the agent is null or empty.
			if (sample.DeviceType == "PocketPC" || sample.DeviceType == "SmartPhone")
			{
				Os_FullNameString = sample.DeviceOS + " (" + sample.DeviceType + ")";
			}
			else if (sample.DeviceType == "WP")
			{
				Os_FullNameString = sample.DeviceOS ?? string.Empty;
			}
			else if (sample.DeviceUserAgent == null || sample.DeviceUserAgent == "")
			{
				Os_FullNameString = sample.DeviceType;
			}
			else
			{
				Os_FullNameString = sample.DeviceUserAgent;
			}
			
			// The OEM text defaults to the model and falls back to DeviceType only when the model
			// is exactly empty. A null model stays null here and is written as an empty attribute
			// later by XmlEscape. The Apple and Nokia cases below overwrite this value.
			if (sample.DeviceModel == "")
			{
				Os_OEMInfo = sample.DeviceType;
			}
			else
			{
				Os_OEMInfo = sample.DeviceModel;
			}
			
			// The platform is chosen by the first case-insensitive substring match in this order:
			// Android, iPhone, iPad, iPod, Palm, Nokia, then PocketPC, SmartPhone or Windows, and
			// Unknown if none match. The order matters: a label containing both ANDROID and
			// WINDOWS is classed Android. Only the three Apple matches set appleIOS.
			if (Os_FullNameString.ToUpper().Contains("ANDROID"))
			{
				Os_PlatformIdString = "Android";
			}
			else if (Os_FullNameString.ToUpper().Contains("IPHONE"))
			{
				Os_PlatformIdString = "Apple";
				// Apple devices report a fixed family name as OEM text instead of the model
				// string, so OEMInfo comes out as "Apple (iPhone)", "Apple (iPad)" or "Apple
				// (iPod)".
				Os_OEMInfo = "iPhone";
				appleIOS = true;
			}
			else if (Os_FullNameString.ToUpper().Contains("IPAD"))
			{
				Os_PlatformIdString = "Apple";
				Os_OEMInfo = "iPad";
				appleIOS = true;
			}
			else if (Os_FullNameString.ToUpper().Contains("IPOD"))
			{
				Os_PlatformIdString = "Apple";
				Os_OEMInfo = "iPod";
				appleIOS = true;
			}
			else if (Os_FullNameString.ToUpper().Contains("PALM"))
			{
				Os_PlatformIdString = "Palm";
			}
			else if (Os_FullNameString.ToUpper().Contains("NOKIA"))
			{
				Os_PlatformIdString = "Nokia";
				// For Nokia the OEM text is cut from the model when one is present; otherwise it
				// is cut from the user agent. If both are empty, the earlier model-or-DeviceType
				// value is kept.
				if (!string.IsNullOrEmpty(sample.DeviceModel))
				{
					// Drops the first five characters of the model; for example, "NokiaE71"
					// becomes "E71".
					Os_OEMInfo = sample.DeviceModel.Length >= 5 ? sample.DeviceModel.Remove(0, 5) : sample.DeviceModel;
				}
				else if (!string.IsNullOrEmpty(sample.DeviceUserAgent) && sample.DeviceUserAgent.IndexOf("/") >= 5)
				{
					// Takes the text from character 5 up to the first slash of the user agent; for
					// example, "NokiaE71/1.0" gives a length of 8 - 5 = 3 and so "E71".
					Os_OEMInfo = sample.DeviceUserAgent.Substring(5, sample.DeviceUserAgent.IndexOf("/") - 5);
				}
			}
			else if (Os_FullNameString.ToUpper().Contains("POCKETPC") ||
				Os_FullNameString.ToUpper().Contains("SMARTPHONE") ||
				Os_FullNameString.ToUpper().Contains("WINDOWS"))
			{
				// This case is also reached by WP records whose DeviceOS text contains WINDOWS.
				// Such records are labelled Windows but still take the generic path, because
				// windowsPhone stays false for them.
				Os_PlatformIdString = "Windows";
			}
			else
			{
				// The label does not choose the branch. A record whose user agent starts with MSFT
				// but matches none of the words above is Unknown yet still takes the Windows-type
				// path. The label affects only OEMInfo, c3 to c5 and OsPlatformIdString.
				Os_PlatformIdString = "Unknown";
			}
			

			// Mailbox display name, OS label and device name joined by hyphens, for example
			// "Sales-Android-Tablet". It is used only as the resource name at registration, never
			// in the inventory rows.
			displayName = sample.MailboxDisplayName + "-" + Os_FullNameString + "-" + deviceName;
			
			// Windows-type devices have three outcomes. An already-registered resource only gets
			// its sync details refreshed. An unknown device is registered and fully inventoried
			// when AllowAgentlessWM is enabled. Otherwise a warning is logged and nothing is sent.
			if (windowsPhone)
			{
				// Any lookup failure counts as not found, so a network error sends an existing
				// device down the registration path, provided the agentless setting allows it.
				if (DeviceGuidExists("mobile.easid", uuid))
				{
					try
					{
						result = string.Empty;
                        // Every message shares the same envelope: a recipient id, a subject, a
                        // from block holding the resource key, dateCreated and dateSent in UTC,
                        // and then a single inventory row in one data class.
                        postData = new StringBuilder();
                        postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>Mobile Device</subject>");
                        postData.Append("<from>");
                        // The from block carries only the mobile.easid key. This key is what ties
                        // the message to the device resource, so it must equal the value used at
                        // registration and in DeviceGuidExists.
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        // The "s" pattern writes yyyy-MM-ddTHH:mm:ss with no zone suffix, so only
                        // the preceding UTC conversion makes these values UTC. The two stamps are
                        // read separately and can differ by the time between the calls.
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
                        postData.Append("<dataClass guid=\"4498449d-d7dd-452a-aba3-2642945fe9a9\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
                        // Attributes are appended one at a time, each followed by a space, and the
                        // row is closed by "/>" after the last one. A new attribute must keep that
                        // trailing space and go through XmlEscape unless its value is numeric,
                        // boolean or a fixed literal.
                        postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
                        // A timestamp equal to DateTime.MinValue is treated as unset, and its
                        // attribute is omitted rather than sent as an empty or minimum date. The
                        // same rule applies to the wipe and mailbox timestamps below.
                        if (sample.FirstSyncTime != DateTime.MinValue)
						{
							postData.Append("TimeSync=\"" + Convert.ToDateTime(sample.FirstSyncTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateTime != DateTime.MinValue)
						{
							postData.Append("PolUpdt=\"" + Convert.ToDateTime(sample.LastPolicyUpdateTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateRequestTime != DateTime.MinValue)
						{
							postData.Append("PolReq=\"" + Convert.ToDateTime(sample.LastPolicyUpdateRequestTime).ToString("s") + "\" ");
						}
						if (sample.LastSyncAttemptTime != DateTime.MinValue)
						{
							postData.Append("SyncAtt=\"" + Convert.ToDateTime(sample.LastSyncAttemptTime).ToString("s") + "\" ");
						}
						if (sample.LastSuccessSync != DateTime.MinValue)
						{
							postData.Append("SyncSucc=\"" + Convert.ToDateTime(sample.LastSuccessSync).ToString("s") + "\" ");
						}
						// Text fields pass through Convert.ToString and then XmlEscape, so a null
						// field becomes an empty attribute instead of an exception, and quotes or
						// ampersands in it cannot break the attribute.
						postData.Append("SyncResp=\"" + XmlEscape(Convert.ToString(sample.LastSyncResponseStatus)) + "\" ");
						// Converted to an integer and written unescaped, since the digits of a
						// number contain no XML special characters.
						postData.Append("LastPing=\"" + Convert.ToInt32(sample.LastPingHeartbeat) + "\" ");
						postData.Append("DevType=\"" + XmlEscape(Convert.ToString(sample.DeviceType)) + "\" ");
						postData.Append("DevUsrAg=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
						if (sample.DeviceWipeSentTime != DateTime.MinValue)
						{
							postData.Append("WipeSent=\"" + Convert.ToDateTime(sample.DeviceWipeSentTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeRequestTime != DateTime.MinValue)
						{
							postData.Append("WipeReq=\"" + Convert.ToDateTime(sample.DeviceWipeRequestTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeAckTime != DateTime.MinValue)
						{
							postData.Append("WipeAck=\"" + Convert.ToDateTime(sample.DeviceWipeAckTime).ToString("s") + "\" ");
						}
						postData.Append("DevModel=\"" + XmlEscape(Convert.ToString(sample.DeviceModel)) + "\" ");
						postData.Append("DevIMEI=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						postData.Append("OprNetw=\"" + XmlEscape(Convert.ToString(sample.DeviceOperatorNetwork)) + "\" ");
						postData.Append("DevName=\"" + XmlEscape(Convert.ToString(sample.DeviceFriendlyName)) + "\" ");
						postData.Append("DeviceOS=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
						postData.Append("DevOsAg=\"" + XmlEscape(Convert.ToString(sample.DeviceOSAgent)) + "\" ");
						postData.Append("DevLang=\"" + XmlEscape(Convert.ToString(sample.DeviceOSLanguage)) + "\" ");
						postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("DevIdent=\"" + XmlEscape(Convert.ToString(sample.DeviceIdentity)) + "\" ");
						// Written through the same escaping path as the other text fields;
						// whatever text the record holds is sent as it is.
						postData.Append("RecvPass=\"" + XmlEscape(Convert.ToString(sample.RecoveryPassword)) + "\" ");
						postData.Append("MBName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
						postData.Append("MBDispNm=\"" + XmlEscape(Convert.ToString(sample.MailboxDisplayName)) + "\" ");
						postData.Append("MBIdent=\"" + XmlEscape(Convert.ToString(sample.MailboxIdentity)) + "\" ");
						if (sample.MailboxWhenChanged != DateTime.MinValue)
						{
							postData.Append("MBChange=\"" + Convert.ToDateTime(sample.MailboxWhenChanged).ToString("s") + "\" ");
						}
						if (sample.MailboxWhenCreated != DateTime.MinValue)
						{
							postData.Append("MCCreate=\"" + Convert.ToDateTime(sample.MailboxWhenCreated).ToString("s") + "\" ");
						}
						postData.Append("SmtpAddr=\"" + XmlEscape(Convert.ToString(sample.PrimarySmtpAddress)) + "\" ");
						postData.Append("SamName=\"" + XmlEscape(Convert.ToString(sample.SamAccountName)) + "\" ");
						postData.Append("SrvName=\"" + XmlEscape(Convert.ToString(sample.ServerName)) + "\" ");
						postData.Append("ASMBpol=\"" + XmlEscape(Convert.ToString(sample.ActiveSyncMailboxPolicy)) + "\" ");
						// Convert.ToBoolean followed by string concatenation writes True or False
						// with a capital first letter.
						postData.Append("ASMBDef=\"" + Convert.ToBoolean(sample.ActiveSyncMailboxPolicyIsDefaulted) + "\" ");
						postData.Append("ExchVer=\"" + XmlEscape(Convert.ToString(sample.ExchangeVersion)) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
                        postData.Append("</dataClass>");
                        postData.Append("</inventory>");
                        postData.Append("</body>");
                        postData.Append("</message>");

                        // Sent under the EASINFO tag. The success status is logged only after this
                        // call returns, so an exception skips it and goes to the catch below.
                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EASINFO");

                        //Log Success status
                        Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", Convert.ToString(deviceName), "EASINFO");						
					
					}
					catch (Exception ex)
					{
						// Logged as error 102 and not rethrown, so a failed detail update for one
						// device does not stop LogDeviceInfo from going on to the next record.
						Exporting.LogException(ex, sample.DeviceId, "Error", "102", "Mobile-Device-EAS error:", "", deviceName, "EASINFO");
					}
				}
				else if (Convert.ToBoolean(CommonSettings.GetSetting("AllowAgentlessWM")))
				{
					// Reached only when the resource was not found and AllowAgentlessWM converts
					// to true. Registration, logging and the follow-up messages all happen in this
					// block.
					try
					{
						// Registers the device with a GET to createresource.aspx, passing the
						// resource XML in the xml query parameter. The name attribute is the
						// hyphenated displayName, and the key is mobile.easid with the DeviceId,
						// matching the key every later message uses.
						StringBuilder postRequest = new StringBuilder();
						byte[] buff = new byte[8192];
						
						postRequest.Append(Exporting.GetNsUrl());
						postRequest.Append("/ns/agent/createresource.aspx?xml=");
						// Each fragment is XML-escaped first and then URL-escaped with
						// Uri.EscapeDataString, so quotes, ampersands and spaces reach the server
						// intact inside the query string.
						postRequest.Append(Uri.EscapeDataString("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\" name=\"" + XmlEscape(displayName) + "\">"));
						postRequest.Append(Uri.EscapeDataString("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />"));
						postRequest.Append(Uri.EscapeDataString("</resource>"));
						HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(postRequest.ToString());
						// KeepAlive false closes the connection after this single request instead
						// of keeping it for reuse.
						httpReq.KeepAlive = false;
						// GetResponse throws a WebException for error statuses such as 404 or 500,
						// which goes to the catch below; the else branch sees only non-200 replies
						// that do not throw.
						HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();

						// Only HTTP 200 counts as a successful registration and unlocks the five
						// follow-up messages.
						if (httpRes.StatusCode == HttpStatusCode.OK)
						{
							Stream resStream = httpRes.GetResponseStream();
							string tempStr = null;
							int count = 0;

							// Reads the body in chunks of up to 8192 bytes, decoded as ASCII,
							// until Read returns 0. The collected text sits in postData until the
							// builder is cleared at the start of the identification message.
							do
							{
								count = resStream.Read(buff, 0, buff.Length);

								if (count != 0)
								{
									tempStr = Encoding.ASCII.GetString(buff, 0, count);
									postData.Append(tempStr);
								}
							} while (count > 0);

							resStream.Close();
							result = "resource added";
							resourceExists = true;
						}
						else
						{
							// A non-200 reply is turned into an exception carrying the status code
							// and description, and logged as error 105 under the TRACKERINFO tag
							// together with the full request URL.
							Exception ex = new Exception(httpRes.StatusCode.ToString() + "-" + httpRes.StatusDescription);
							Exporting.LogException(ex, sample.DeviceId, "Error", "105", "EAS-TrackerInfo RegisterDevice error: " + postRequest.ToString(), "", deviceName, "TRACKERINFO");
							resourceExists = false;
						}

						// Closing the response releases the connection for both the 200 and the
						// non-200 outcome.
						httpRes.Close();
					}
					catch (Exception ex)
					{
						// Any failure during registration is logged as error 102 and leaves
						// resourceExists false, so this device gets no inventory in this pass.
						Exporting.LogException(ex, sample.DeviceId, "Error", "102", "EAS-TrackerInfo RegisterDevice error:", "", deviceName, "TRACKERINFO");
						resourceExists = false;
					}
					
					// Runs whether registration succeeded or not, before the success check.
					Exporting.LogEasServer(uuid);

					// On success five messages follow in a fixed order: identification, tracker,
					// AeX AC identification, operating system, and sync details.
					if (resourceExists)
					{
						// Splits DeviceOS into version parts for the AeX AC and OS messages. A
						// plain integer such as "8" is kept as it is and splits to ["8"].
						// Otherwise every ASCII letter is removed; for example, "iOS 7.1.2"
						// becomes " 7.1.2" and splits to [" 7", "1", "2"], keeping the leading
						// space in the major part.
						string osVersion = sample.DeviceOS ?? string.Empty;
						if (!IsNumber(osVersion))
						{
							osVersion = System.Text.RegularExpressions.Regex.Replace(osVersion, "[a-zA-Z]", "");
						}
						string[] strOSversion = osVersion.Split('.');
						
						// Setting Length to 0 reuses the builder and discards the registration
						// response text before the first message is built.
						postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
						postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
						postData.Append("<subject>Mobile Device Identification</subject>");
						postData.Append("<from>");
						postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
						postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
						postData.Append("</resource>");
						postData.Append("</from>");
						postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
						postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
						postData.Append("<body>");
						postData.Append("<inventory>");
						// The identification row names the device and the owner mailbox, uses the
						// IMEI as the alternate id, and writes OEMInfo as the platform followed by
						// the OEM text, for example "Nokia (E71)". It is sent under EAS-SYSTEMINFO
						// without a surrounding try.
						postData.Append("<dataClass guid=\"b9524514-bb11-4646-84bd-9e15b7d07ba4\" >");
						postData.Append("<data>");
						postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						// SampleDateTime is the moment of this post, not a time taken from the
						// record.
						postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
						postData.Append("DeviceName=\"" + XmlEscape(deviceName) + "\" ");
						postData.Append("DeviceDescription=\"" + XmlEscape(sample.DeviceIdentity) + "\" ");
						postData.Append("OwnerName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
						postData.Append("AlternateId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						// Os_PlatformIdString is written unescaped because it always holds one of
						// the fixed literals assigned above.
						postData.Append("OEMInfo=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
						postData.Append("PhoneNumber=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
						postData.Append("</inventory>");
						postData.Append("</body>");
						postData.Append("</message>");

						Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");
						
						// The tracker message is the only one addressed to the second recipient
						// id. It carries name, phone, IMEI and client string, with Created set to
						// now. Any exception here, including one from logging the success status,
						// is swallowed so the remaining messages are still sent.
						try
						{
							result = string.Empty;
                            postData = new StringBuilder();
                            postData.Append("<?xml version=\"1.0\" ?>");
                            postData.Append("<message>");
							postData.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                            postData.Append("<subject>Mobile Device</subject>");
                            postData.Append("<from>");
                            postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                            postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                            postData.Append("</resource>");
                            postData.Append("</from>");
                            postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                            postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                            postData.Append("<body>");
                            postData.Append("<inventory>");
							postData.Append("<dataClass guid=\"bfc06bff-75ad-42cc-b56c-f633372a58fc\" >");
							postData.Append("<data>");
                            postData.Append("<resource partialUpdate=\"false\" >");
							postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
							postData.Append("Name=\"" + XmlEscape(deviceName) + "\" ");
							postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
							postData.Append("AltId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
							postData.Append("Client=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
							postData.Append("Created=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
							postData.Append("/>");
							postData.Append("</resource>");
							postData.Append("</data>");
							postData.Append("</dataClass>");
                            postData.Append("</inventory>");
                            postData.Append("</body>");
                            postData.Append("</message>");

                            Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-TRACKERINFO");

                            //Log Success status
                            Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", deviceName, "EAS-TRACKERINFO");						
						}
						catch (Exception)
						{
						}

						// The builder here is the one created in the tracker block, so clearing
						// its length is enough to start fresh.
						postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>AeX AC Identification</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"c74002b6-c7b9-47bb-a5d6-3031af73bb8d\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						// The AeX AC row uses positional column names. c0 is the value
						// Exporting.GetDeviceGuid returns for this uuid and is inserted without
						// escaping. c4 and c5 both repeat the platform label, c6 is the raw OS
						// string, c10 is now, and c21 is the DeviceId.
						postData.Append("<row c0=\"" + Exporting.GetDeviceGuid(uuid) + "\" ");
						postData.Append("c1=\"" + XmlEscape(deviceName) + "\" ");
						postData.Append("c3=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
						postData.Append("c4=\"" + Os_PlatformIdString + "\" ");
						postData.Append("c5=\"" + Os_PlatformIdString + "\" ");
						postData.Append("c6=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
						postData.Append("c10=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");

						// The version columns appear only when DeviceOS is non-empty. Split always
						// returns at least one element, so only the minor and build columns need
						// length checks. For "7.1.2" this writes c11=7, c12=1 and c13=2; for "8"
						// it writes only c11=8.
						if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
						{
                            postData.Append("c11=\"" + XmlEscape(strOSversion[0]) + "\" ");
                            if (strOSversion.Length > 1)
							{
                                postData.Append("c12=\"" + XmlEscape(strOSversion[1]) + "\" ");
							}
                            if (strOSversion.Length > 2)
							{
                                postData.Append("c13=\"" + XmlEscape(strOSversion[2]) + "\" ");
                            }
                        }
						postData.Append("c21=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
						postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                        postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>Mobile Device Operating System</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"4d8d0223-8525-4f2e-aa7d-89c531a7f779\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
						
						if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
						{
                            postData.Append("OsMajorVersion=\"" + XmlEscape(strOSversion[0]) + "\" ");	
                            if (strOSversion.Length > 1)
							{
                                postData.Append("OsMinorVersion=\"" + XmlEscape(strOSversion[1]) + "\" ");
							}
                            if (strOSversion.Length > 2)
							{
                                postData.Append("OsBuildNumber=\"" + XmlEscape(strOSversion[2]) + "\" ");
                            }
							// OsVersionString keeps the original DeviceOS text, letters included,
							// alongside the split numeric parts.
							postData.Append("OsVersionString=\"" + XmlEscape(sample.DeviceOS) + "\" ");
						}
						
						// OsPlatformId is the constant 1 for every platform; only
						// OsPlatformIdString changes between devices.
						postData.Append("OsPlatformId=\"1\" ");
						postData.Append("OsPlatformIdString=\"" + Os_PlatformIdString + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
						postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                        // The sync-detail message goes last, once the resource exists, with the
                        // same attribute set as the already-registered path, so both paths produce
                        // rows with the same columns.
                        try
						{
							result = string.Empty;
                            postData = new StringBuilder();
                            postData.Append("<?xml version=\"1.0\" ?>");
                            postData.Append("<message>");
							postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                            postData.Append("<subject>Mobile Device</subject>");
                            postData.Append("<from>");
                            postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                            postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                            postData.Append("</resource>");
                            postData.Append("</from>");
                            postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                            postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                            postData.Append("<body>");
                            postData.Append("<inventory>");
							postData.Append("<dataClass guid=\"4498449d-d7dd-452a-aba3-2642945fe9a9\" >");
							postData.Append("<data>");
                            postData.Append("<resource partialUpdate=\"false\" >");
							postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
							if (sample.FirstSyncTime != DateTime.MinValue)
							{
								postData.Append("TimeSync=\"" + Convert.ToDateTime(sample.FirstSyncTime).ToString("s") + "\" ");
							}
							if (sample.LastPolicyUpdateTime != DateTime.MinValue)
							{
								postData.Append("PolUpdt=\"" + Convert.ToDateTime(sample.LastPolicyUpdateTime).ToString("s") + "\" ");
							}
							if (sample.LastPolicyUpdateRequestTime != DateTime.MinValue)
							{
								postData.Append("PolReq=\"" + Convert.ToDateTime(sample.LastPolicyUpdateRequestTime).ToString("s") + "\" ");
							}
							if (sample.LastSyncAttemptTime != DateTime.MinValue)
							{
								postData.Append("SyncAtt=\"" + Convert.ToDateTime(sample.LastSyncAttemptTime).ToString("s") + "\" ");
							}
							if (sample.LastSuccessSync != DateTime.MinValue)
							{
								postData.Append("SyncSucc=\"" + Convert.ToDateTime(sample.LastSuccessSync).ToString("s") + "\" ");
							}
							postData.Append("SyncResp=\"" + XmlEscape(Convert.ToString(sample.LastSyncResponseStatus)) + "\" ");
							postData.Append("LastPing=\"" + Convert.ToInt32(sample.LastPingHeartbeat) + "\" ");
							postData.Append("DevType=\"" + XmlEscape(Convert.ToString(sample.DeviceType)) + "\" ");
							postData.Append("DevUsrAg=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
							if (sample.DeviceWipeSentTime != DateTime.MinValue)
							{
								postData.Append("WipeSent=\"" + Convert.ToDateTime(sample.DeviceWipeSentTime).ToString("s") + "\" ");
							}
							if (sample.DeviceWipeRequestTime != DateTime.MinValue)
							{
								postData.Append("WipeReq=\"" + Convert.ToDateTime(sample.DeviceWipeRequestTime).ToString("s") + "\" ");
							}
							if (sample.DeviceWipeAckTime != DateTime.MinValue)
							{
								postData.Append("WipeAck=\"" + Convert.ToDateTime(sample.DeviceWipeAckTime).ToString("s") + "\" ");
							}
							postData.Append("DevModel=\"" + XmlEscape(Convert.ToString(sample.DeviceModel)) + "\" ");
							postData.Append("DevIMEI=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
							postData.Append("OprNetw=\"" + XmlEscape(Convert.ToString(sample.DeviceOperatorNetwork)) + "\" ");
							postData.Append("DevName=\"" + XmlEscape(Convert.ToString(sample.DeviceFriendlyName)) + "\" ");
							postData.Append("DeviceOS=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
							postData.Append("DevOsAg=\"" + XmlEscape(Convert.ToString(sample.DeviceOSAgent)) + "\" ");
							postData.Append("DevLang=\"" + XmlEscape(Convert.ToString(sample.DeviceOSLanguage)) + "\" ");
							postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
							postData.Append("DevIdent=\"" + XmlEscape(Convert.ToString(sample.DeviceIdentity)) + "\" ");
							postData.Append("RecvPass=\"" + XmlEscape(Convert.ToString(sample.RecoveryPassword)) + "\" ");
							postData.Append("MBName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
							postData.Append("MBDispNm=\"" + XmlEscape(Convert.ToString(sample.MailboxDisplayName)) + "\" ");
							postData.Append("MBIdent=\"" + XmlEscape(Convert.ToString(sample.MailboxIdentity)) + "\" ");
							if (sample.MailboxWhenChanged != DateTime.MinValue)
							{
								postData.Append("MBChange=\"" + Convert.ToDateTime(sample.MailboxWhenChanged).ToString("s") + "\" ");
							}
							if (sample.MailboxWhenCreated != DateTime.MinValue)
							{
								postData.Append("MCCreate=\"" + Convert.ToDateTime(sample.MailboxWhenCreated).ToString("s") + "\" ");
							}
							postData.Append("SmtpAddr=\"" + XmlEscape(Convert.ToString(sample.PrimarySmtpAddress)) + "\" ");
							postData.Append("SamName=\"" + XmlEscape(Convert.ToString(sample.SamAccountName)) + "\" ");
							postData.Append("SrvName=\"" + XmlEscape(Convert.ToString(sample.ServerName)) + "\" ");
							postData.Append("ASMBpol=\"" + XmlEscape(Convert.ToString(sample.ActiveSyncMailboxPolicy)) + "\" ");
							postData.Append("ASMBDef=\"" + Convert.ToBoolean(sample.ActiveSyncMailboxPolicyIsDefaulted) + "\" ");
							postData.Append("ExchVer=\"" + XmlEscape(Convert.ToString(sample.ExchangeVersion)) + "\" ");
							postData.Append("/>");
							postData.Append("</resource>");
							postData.Append("</data>");
							postData.Append("</dataClass>");
                            postData.Append("</inventory>");
                            postData.Append("</body>");
                            postData.Append("</message>");

                            Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EASINFO");

                            //Log Success status
                            Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", Convert.ToString(deviceName), "EASINFO");						
						}
						catch (Exception ex)
						{
							// Unlike the tracker block, a failure here is recorded as error 102
							// before the method returns.
							Exporting.LogException(ex, sample.DeviceId, "Error", "102", "Mobile-Device-EAS error:", "", deviceName, "EASINFO");
						}

					}
				}
				else
				{
					// Reached when the device is not registered and agentless Windows inventory is
					// off. It is logged through LogExceptionOnly as a warning without throwing,
					// and no message is sent for the device.
					Exception ex = new Exception("EAS Inventory on this device requires full Mobile Management Agent");
					Exporting.LogExceptionOnly(ex, uuid, "Warning", "102", "Mobile_Device_EAS Inventory", uuid, deviceName, "EASINFO");
				}
			}
			else if (appleIOS)
			{
				// Apple devices make the same three-way decision as the Windows-type path, but
				// registration is gated by AllowAgentlessIOS instead of AllowAgentlessWM.
				if (DeviceGuidExists("mobile.easid", uuid))
				{
					try
					{
						result = string.Empty;
                        postData = new StringBuilder();
                        postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>Mobile Device</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
                        // The attribute list matches the other sync-detail messages exactly, so
                        // the server gets the same columns whichever path produced the row.
                        postData.Append("<dataClass guid=\"4498449d-d7dd-452a-aba3-2642945fe9a9\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
                        postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
                        if (sample.FirstSyncTime != DateTime.MinValue)
						{
							postData.Append("TimeSync=\"" + Convert.ToDateTime(sample.FirstSyncTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateTime != DateTime.MinValue)
						{
							postData.Append("PolUpdt=\"" + Convert.ToDateTime(sample.LastPolicyUpdateTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateRequestTime != DateTime.MinValue)
						{
							postData.Append("PolReq=\"" + Convert.ToDateTime(sample.LastPolicyUpdateRequestTime).ToString("s") + "\" ");
						}
						if (sample.LastSyncAttemptTime != DateTime.MinValue)
						{
							postData.Append("SyncAtt=\"" + Convert.ToDateTime(sample.LastSyncAttemptTime).ToString("s") + "\" ");
						}
						if (sample.LastSuccessSync != DateTime.MinValue)
						{
							postData.Append("SyncSucc=\"" + Convert.ToDateTime(sample.LastSuccessSync).ToString("s") + "\" ");
						}
						postData.Append("SyncResp=\"" + XmlEscape(Convert.ToString(sample.LastSyncResponseStatus)) + "\" ");
						postData.Append("LastPing=\"" + Convert.ToInt32(sample.LastPingHeartbeat) + "\" ");
						postData.Append("DevType=\"" + XmlEscape(Convert.ToString(sample.DeviceType)) + "\" ");
						postData.Append("DevUsrAg=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
						if (sample.DeviceWipeSentTime != DateTime.MinValue)
						{
							postData.Append("WipeSent=\"" + Convert.ToDateTime(sample.DeviceWipeSentTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeRequestTime != DateTime.MinValue)
						{
							postData.Append("WipeReq=\"" + Convert.ToDateTime(sample.DeviceWipeRequestTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeAckTime != DateTime.MinValue)
						{
							postData.Append("WipeAck=\"" + Convert.ToDateTime(sample.DeviceWipeAckTime).ToString("s") + "\" ");
						}
						postData.Append("DevModel=\"" + XmlEscape(Convert.ToString(sample.DeviceModel)) + "\" ");
						postData.Append("DevIMEI=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						postData.Append("OprNetw=\"" + XmlEscape(Convert.ToString(sample.DeviceOperatorNetwork)) + "\" ");
						postData.Append("DevName=\"" + XmlEscape(Convert.ToString(sample.DeviceFriendlyName)) + "\" ");
						postData.Append("DeviceOS=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
						postData.Append("DevOsAg=\"" + XmlEscape(Convert.ToString(sample.DeviceOSAgent)) + "\" ");
						postData.Append("DevLang=\"" + XmlEscape(Convert.ToString(sample.DeviceOSLanguage)) + "\" ");
						postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("DevIdent=\"" + XmlEscape(Convert.ToString(sample.DeviceIdentity)) + "\" ");
						postData.Append("RecvPass=\"" + XmlEscape(Convert.ToString(sample.RecoveryPassword)) + "\" ");
						postData.Append("MBName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
						postData.Append("MBDispNm=\"" + XmlEscape(Convert.ToString(sample.MailboxDisplayName)) + "\" ");
						postData.Append("MBIdent=\"" + XmlEscape(Convert.ToString(sample.MailboxIdentity)) + "\" ");
						if (sample.MailboxWhenChanged != DateTime.MinValue)
						{
							postData.Append("MBChange=\"" + Convert.ToDateTime(sample.MailboxWhenChanged).ToString("s") + "\" ");
						}
						if (sample.MailboxWhenCreated != DateTime.MinValue)
						{
							postData.Append("MCCreate=\"" + Convert.ToDateTime(sample.MailboxWhenCreated).ToString("s") + "\" ");
						}
						postData.Append("SmtpAddr=\"" + XmlEscape(Convert.ToString(sample.PrimarySmtpAddress)) + "\" ");
						postData.Append("SamName=\"" + XmlEscape(Convert.ToString(sample.SamAccountName)) + "\" ");
						postData.Append("SrvName=\"" + XmlEscape(Convert.ToString(sample.ServerName)) + "\" ");
						postData.Append("ASMBpol=\"" + XmlEscape(Convert.ToString(sample.ActiveSyncMailboxPolicy)) + "\" ");
						postData.Append("ASMBDef=\"" + Convert.ToBoolean(sample.ActiveSyncMailboxPolicyIsDefaulted) + "\" ");
						postData.Append("ExchVer=\"" + XmlEscape(Convert.ToString(sample.ExchangeVersion)) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
                        postData.Append("</dataClass>");
                        postData.Append("</inventory>");
                        postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EASINFO");

                        //Log Success status
                        Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", Convert.ToString(deviceName), "EASINFO");						
					
					}
					catch (Exception ex)
					{
						// Logged without rethrowing, so one failed refresh does not stop the rest
						// of the batch.
						Exporting.LogException(ex, sample.DeviceId, "Error", "102", "Mobile-Device-EAS error:", "", deviceName, "EASINFO");
					}
				}
				else if (Convert.ToBoolean(CommonSettings.GetSetting("AllowAgentlessIOS")))
				{
					// Reached only when the resource is missing and AllowAgentlessIOS converts to
					// true. The registration request is identical to the Windows-type one.
					try
					{
						StringBuilder postRequest = new StringBuilder();
						byte[] buff = new byte[8192];
						
						postRequest.Append(Exporting.GetNsUrl());
						postRequest.Append("/ns/agent/createresource.aspx?xml=");
						postRequest.Append(Uri.EscapeDataString("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\" name=\"" + XmlEscape(displayName) + "\">"));
						postRequest.Append(Uri.EscapeDataString("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />"));
						postRequest.Append(Uri.EscapeDataString("</resource>"));
						HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(postRequest.ToString());
						httpReq.KeepAlive = false;
						HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();

						if (httpRes.StatusCode == HttpStatusCode.OK)
						{
							Stream resStream = httpRes.GetResponseStream();
							string tempStr = null;
							int count = 0;

							do
							{
								count = resStream.Read(buff, 0, buff.Length);

								if (count != 0)
								{
									tempStr = Encoding.ASCII.GetString(buff, 0, count);
									postData.Append(tempStr);
								}
							} while (count > 0);

							resStream.Close();
							result = "resource added";
							resourceExists = true;
						}
						else
						{
							Exception ex = new Exception(httpRes.StatusCode.ToString() + "-" + httpRes.StatusDescription);
							Exporting.LogException(ex, sample.DeviceId, "Error", "105", "EAS-TrackerInfo RegisterDevice error: " + postRequest.ToString(), "", deviceName, "TRACKERINFO");
							resourceExists = false;
						}

						httpRes.Close();
					}
					catch (Exception ex)
					{
						Exporting.LogException(ex, sample.DeviceId, "Error", "102", "EAS-TrackerInfo RegisterDevice error:", "", deviceName, "TRACKERINFO");
						resourceExists = false;
					}
					
					// As on the Windows path, this runs before the result of registration is
					// checked.
					Exporting.LogEasServer(uuid);

					if (resourceExists)
					{
						// For Apple labels, any letters in the OS string are stripped before
						// splitting; a value such as "7.0" is not an integer, so it also goes
						// through the regular expression, which leaves it unchanged.
						string osVersion = sample.DeviceOS ?? string.Empty;
						if (!IsNumber(osVersion))
						{
							osVersion = System.Text.RegularExpressions.Regex.Replace(osVersion, "[a-zA-Z]", "");
						}
						string[] strOSversion = osVersion.Split('.');
						
						postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
						postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
						postData.Append("<subject>Mobile Device Identification</subject>");
						postData.Append("<from>");
						postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
						postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
						postData.Append("</resource>");
						postData.Append("</from>");
						postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
						postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
						postData.Append("<body>");
						postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"b9524514-bb11-4646-84bd-9e15b7d07ba4\" >");
						postData.Append("<data>");
						postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
						postData.Append("DeviceName=\"" + XmlEscape(deviceName) + "\" ");
						postData.Append("DeviceDescription=\"" + XmlEscape(sample.DeviceIdentity) + "\" ");
						postData.Append("OwnerName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
						postData.Append("AlternateId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						// For Apple devices this always reads "Apple (iPhone)", "Apple (iPad)" or
						// "Apple (iPod)", because the family name replaced the model earlier.
						postData.Append("OEMInfo=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
						postData.Append("PhoneNumber=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
						postData.Append("</inventory>");
						postData.Append("</body>");
						postData.Append("</message>");

						Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");
						
						try
						{
							result = string.Empty;
                            postData = new StringBuilder();
                            postData.Append("<?xml version=\"1.0\" ?>");
                            postData.Append("<message>");
							postData.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                            postData.Append("<subject>Mobile Device</subject>");
                            postData.Append("<from>");
                            postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                            postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                            postData.Append("</resource>");
                            postData.Append("</from>");
                            postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                            postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                            postData.Append("<body>");
                            postData.Append("<inventory>");
							postData.Append("<dataClass guid=\"bfc06bff-75ad-42cc-b56c-f633372a58fc\" >");
							postData.Append("<data>");
                            postData.Append("<resource partialUpdate=\"false\" >");
							postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
							postData.Append("Name=\"" + XmlEscape(deviceName) + "\" ");
							postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
							postData.Append("AltId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
							postData.Append("Client=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
							postData.Append("Created=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
							postData.Append("/>");
							postData.Append("</resource>");
							postData.Append("</data>");
							postData.Append("</dataClass>");
                            postData.Append("</inventory>");
                            postData.Append("</body>");
                            postData.Append("</message>");

                            // Tracker data goes out under the EAS-TRACKERINFO tag; an exception in
                            // this block is discarded without a log entry.
                            Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-TRACKERINFO");

                            //Log Success status
                            Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", deviceName, "EAS-TRACKERINFO");						
						}
						catch (Exception)
						{
						}

						postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>AeX AC Identification</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"c74002b6-c7b9-47bb-a5d6-3031af73bb8d\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						// c0 comes from Exporting.GetDeviceGuid after registration, in the same
						// position as on the Windows-type path.
						postData.Append("<row c0=\"" + Exporting.GetDeviceGuid(uuid) + "\" ");
						postData.Append("c1=\"" + XmlEscape(deviceName) + "\" ");
						postData.Append("c3=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
						postData.Append("c4=\"" + Os_PlatformIdString + "\" ");
						postData.Append("c5=\"" + Os_PlatformIdString + "\" ");
						postData.Append("c6=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
						postData.Append("c10=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");

						if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
						{
                            postData.Append("c11=\"" + XmlEscape(strOSversion[0]) + "\" ");
                            if (strOSversion.Length > 1)
							{
                                postData.Append("c12=\"" + XmlEscape(strOSversion[1]) + "\" ");
							}
                            if (strOSversion.Length > 2)
							{
                                postData.Append("c13=\"" + XmlEscape(strOSversion[2]) + "\" ");
                            }
                        }
						postData.Append("c21=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
						postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                        postData.Length = 0;
						postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>Mobile Device Operating System</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"4d8d0223-8525-4f2e-aa7d-89c531a7f779\" >");
                        postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
						
						if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
						{
                            postData.Append("OsMajorVersion=\"" + XmlEscape(strOSversion[0]) + "\" ");	
                            if (strOSversion.Length > 1)
							{
                                postData.Append("OsMinorVersion=\"" + XmlEscape(strOSversion[1]) + "\" ");
							}
                            if (strOSversion.Length > 2)
							{
                                postData.Append("OsBuildNumber=\"" + XmlEscape(strOSversion[2]) + "\" ");
                            }
							postData.Append("OsVersionString=\"" + XmlEscape(sample.DeviceOS) + "\" ");
						}
						
						// The constant platform id is sent for Apple devices too; the platform
						// string carries the distinction.
						postData.Append("OsPlatformId=\"1\" ");
						postData.Append("OsPlatformIdString=\"" + Os_PlatformIdString + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
						postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                        try
						{
							result = string.Empty;
                            postData = new StringBuilder();
                            postData.Append("<?xml version=\"1.0\" ?>");
                            postData.Append("<message>");
							postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                            postData.Append("<subject>Mobile Device</subject>");
                            postData.Append("<from>");
                            postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                            postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                            postData.Append("</resource>");
                            postData.Append("</from>");
                            postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                            postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                            postData.Append("<body>");
                            postData.Append("<inventory>");
							postData.Append("<dataClass guid=\"4498449d-d7dd-452a-aba3-2642945fe9a9\" >");
							postData.Append("<data>");
                            postData.Append("<resource partialUpdate=\"false\" >");
							postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
							if (sample.FirstSyncTime != DateTime.MinValue)
							{
								postData.Append("TimeSync=\"" + Convert.ToDateTime(sample.FirstSyncTime).ToString("s") + "\" ");
							}
							if (sample.LastPolicyUpdateTime != DateTime.MinValue)
							{
								postData.Append("PolUpdt=\"" + Convert.ToDateTime(sample.LastPolicyUpdateTime).ToString("s") + "\" ");
							}
							if (sample.LastPolicyUpdateRequestTime != DateTime.MinValue)
							{
								postData.Append("PolReq=\"" + Convert.ToDateTime(sample.LastPolicyUpdateRequestTime).ToString("s") + "\" ");
							}
							if (sample.LastSyncAttemptTime != DateTime.MinValue)
							{
								postData.Append("SyncAtt=\"" + Convert.ToDateTime(sample.LastSyncAttemptTime).ToString("s") + "\" ");
							}
							if (sample.LastSuccessSync != DateTime.MinValue)
							{
								postData.Append("SyncSucc=\"" + Convert.ToDateTime(sample.LastSuccessSync).ToString("s") + "\" ");
							}
							postData.Append("SyncResp=\"" + XmlEscape(Convert.ToString(sample.LastSyncResponseStatus)) + "\" ");
							postData.Append("LastPing=\"" + Convert.ToInt32(sample.LastPingHeartbeat) + "\" ");
							postData.Append("DevType=\"" + XmlEscape(Convert.ToString(sample.DeviceType)) + "\" ");
							postData.Append("DevUsrAg=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
							if (sample.DeviceWipeSentTime != DateTime.MinValue)
							{
								postData.Append("WipeSent=\"" + Convert.ToDateTime(sample.DeviceWipeSentTime).ToString("s") + "\" ");
							}
							if (sample.DeviceWipeRequestTime != DateTime.MinValue)
							{
								postData.Append("WipeReq=\"" + Convert.ToDateTime(sample.DeviceWipeRequestTime).ToString("s") + "\" ");
							}
							if (sample.DeviceWipeAckTime != DateTime.MinValue)
							{
								postData.Append("WipeAck=\"" + Convert.ToDateTime(sample.DeviceWipeAckTime).ToString("s") + "\" ");
							}
							postData.Append("DevModel=\"" + XmlEscape(Convert.ToString(sample.DeviceModel)) + "\" ");
							postData.Append("DevIMEI=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
							postData.Append("OprNetw=\"" + XmlEscape(Convert.ToString(sample.DeviceOperatorNetwork)) + "\" ");
							postData.Append("DevName=\"" + XmlEscape(Convert.ToString(sample.DeviceFriendlyName)) + "\" ");
							postData.Append("DeviceOS=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
							postData.Append("DevOsAg=\"" + XmlEscape(Convert.ToString(sample.DeviceOSAgent)) + "\" ");
							postData.Append("DevLang=\"" + XmlEscape(Convert.ToString(sample.DeviceOSLanguage)) + "\" ");
							postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
							postData.Append("DevIdent=\"" + XmlEscape(Convert.ToString(sample.DeviceIdentity)) + "\" ");
							postData.Append("RecvPass=\"" + XmlEscape(Convert.ToString(sample.RecoveryPassword)) + "\" ");
							postData.Append("MBName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
							postData.Append("MBDispNm=\"" + XmlEscape(Convert.ToString(sample.MailboxDisplayName)) + "\" ");
							postData.Append("MBIdent=\"" + XmlEscape(Convert.ToString(sample.MailboxIdentity)) + "\" ");
							if (sample.MailboxWhenChanged != DateTime.MinValue)
							{
								postData.Append("MBChange=\"" + Convert.ToDateTime(sample.MailboxWhenChanged).ToString("s") + "\" ");
							}
							if (sample.MailboxWhenCreated != DateTime.MinValue)
							{
								postData.Append("MCCreate=\"" + Convert.ToDateTime(sample.MailboxWhenCreated).ToString("s") + "\" ");
							}
							postData.Append("SmtpAddr=\"" + XmlEscape(Convert.ToString(sample.PrimarySmtpAddress)) + "\" ");
							postData.Append("SamName=\"" + XmlEscape(Convert.ToString(sample.SamAccountName)) + "\" ");
							postData.Append("SrvName=\"" + XmlEscape(Convert.ToString(sample.ServerName)) + "\" ");
							postData.Append("ASMBpol=\"" + XmlEscape(Convert.ToString(sample.ActiveSyncMailboxPolicy)) + "\" ");
							postData.Append("ASMBDef=\"" + Convert.ToBoolean(sample.ActiveSyncMailboxPolicyIsDefaulted) + "\" ");
							postData.Append("ExchVer=\"" + XmlEscape(Convert.ToString(sample.ExchangeVersion)) + "\" ");
							postData.Append("/>");
							postData.Append("</resource>");
							postData.Append("</data>");
							postData.Append("</dataClass>");
                            postData.Append("</inventory>");
                            postData.Append("</body>");
                            postData.Append("</message>");

                            Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EASINFO");

                            //Log Success status
                            Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", Convert.ToString(deviceName), "EASINFO");						
						}
						catch (Exception ex)
						{
							Exporting.LogException(ex, sample.DeviceId, "Error", "102", "Mobile-Device-EAS error:", "", deviceName, "EASINFO");
						}

					}
				}
				else
				{
					// Logged as a warning without throwing; the message names the iOS agent so an
					// administrator can tell the two refusal cases apart.
					Exception ex = new Exception("EAS Inventory on this device requires full iOS Mobile Management Agent");
					Exporting.LogExceptionOnly(ex, uuid, "Warning", "102", "Mobile_Device_EAS Inventory", uuid, deviceName, "EASINFO");
				}
			}
			else
			{
				// All remaining devices, such as Android, Palm, Nokia, and WP records that are not
				// Windows-type, skip both the existence check and any setting. Every pass
				// re-issues createresource for them before sending the five messages.
				try
				{
					StringBuilder postRequest = new StringBuilder();
					byte[] buff = new byte[8192];
					
					postRequest.Append(Exporting.GetNsUrl());
					postRequest.Append("/ns/agent/createresource.aspx?xml=");
					postRequest.Append(Uri.EscapeDataString("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\" name=\"" + XmlEscape(displayName) + "\">"));
					postRequest.Append(Uri.EscapeDataString("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />"));
					postRequest.Append(Uri.EscapeDataString("</resource>"));
					// The request URL is built in the same way as in the other two registration
					// blocks, with the resource XML in the xml query parameter.
					HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(postRequest.ToString());
					httpReq.KeepAlive = false;
					HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();

					if (httpRes.StatusCode == HttpStatusCode.OK)
					{
						Stream resStream = httpRes.GetResponseStream();
						string tempStr = null;
						int count = 0;

						do
						{
							count = resStream.Read(buff, 0, buff.Length);

							if (count != 0)
							{
								tempStr = Encoding.ASCII.GetString(buff, 0, count);
								postData.Append(tempStr);
							}
						} while (count > 0);

						resStream.Close();
						result = "resource added";
						resourceExists = true;
					}
					else
					{
						Exception ex = new Exception(httpRes.StatusCode.ToString() + "-" + httpRes.StatusDescription);
						// The full request URL in the log entry shows exactly which name and key
						// were refused.
						Exporting.LogException(ex, sample.DeviceId, "Error", "105", "EAS-TrackerInfo RegisterDevice error: " + postRequest.ToString(), "", deviceName, "TRACKERINFO");
						resourceExists = false;
					}

					httpRes.Close();
				}
				catch (Exception ex)
				{
					Exporting.LogException(ex, sample.DeviceId, "Error", "102", "EAS-TrackerInfo RegisterDevice error:", "", deviceName, "TRACKERINFO");
					resourceExists = false;
				}
				
				// Runs for every generic device on every pass, whatever the registration outcome.
				Exporting.LogEasServer(uuid);

				// A failed registration means none of the five messages below are sent for this
				// device.
				if (resourceExists)
				{
					string osVersion = sample.DeviceOS ?? string.Empty;
					if (!IsNumber(osVersion))
					{
						osVersion = System.Text.RegularExpressions.Regex.Replace(osVersion, "[a-zA-Z]", "");
					}
					// For example, an Android OS string such as "Android 4.4" loses its letters,
					// leaving a leading space, and splits into " 4" and "4".
					string[] strOSversion = osVersion.Split('.');

					postData.Length = 0;
					postData.Append("<?xml version=\"1.0\" ?>");
					postData.Append("<message>");
					postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
					postData.Append("<subject>Mobile Device Identification</subject>");
					postData.Append("<from>");
					postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
					postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
					postData.Append("</resource>");
					postData.Append("</from>");
					postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
					postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
					postData.Append("<body>");
					postData.Append("<inventory>");
					postData.Append("<dataClass guid=\"b9524514-bb11-4646-84bd-9e15b7d07ba4\" >");
					postData.Append("<data>");
					postData.Append("<resource partialUpdate=\"false\" >");
					postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
					postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
					postData.Append("DeviceName=\"" + XmlEscape(deviceName) + "\" ");
					postData.Append("DeviceDescription=\"" + XmlEscape(sample.DeviceIdentity) + "\" ");
					postData.Append("OwnerName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
					postData.Append("AlternateId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
					postData.Append("OEMInfo=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
					postData.Append("PhoneNumber=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
					postData.Append("/>");
					postData.Append("</resource>");
					postData.Append("</data>");
					postData.Append("</dataClass>");
					postData.Append("</inventory>");
					postData.Append("</body>");
					postData.Append("</message>");

					// Posted without a try, so an exception here ends SaveInformation and reaches
					// LogDeviceInfo, which stops the batch.
					Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");
					
					try
					{
						result = string.Empty;
                        postData = new StringBuilder();
                        postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                        postData.Append("<subject>Mobile Device</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"bfc06bff-75ad-42cc-b56c-f633372a58fc\" >");
						postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						postData.Append("Name=\"" + XmlEscape(deviceName) + "\" ");
						postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("AltId=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						postData.Append("Client=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
						postData.Append("Created=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
                        postData.Append("</body>");
                        postData.Append("</message>");

                        // Same recipient and data class as the tracker message on the other paths;
                        // its failure is swallowed.
                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-TRACKERINFO");

                        //Log Success status
                        Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", deviceName, "EAS-TRACKERINFO");						
					}
					catch (Exception)
					{
					}

					postData.Length = 0;
					postData.Append("<?xml version=\"1.0\" ?>");
                    postData.Append("<message>");
					postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                    postData.Append("<subject>AeX AC Identification</subject>");
                    postData.Append("<from>");
                    postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                    postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                    postData.Append("</resource>");
                    postData.Append("</from>");
                    postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    postData.Append("<body>");
                    postData.Append("<inventory>");
					postData.Append("<dataClass guid=\"c74002b6-c7b9-47bb-a5d6-3031af73bb8d\" >");
                    postData.Append("<data>");
                    postData.Append("<resource partialUpdate=\"false\" >");
					// Same positional columns as before: c0 from GetDeviceGuid, c3 platform with
					// OEM text, c4 and c5 the bare platform label.
					postData.Append("<row c0=\"" + Exporting.GetDeviceGuid(uuid) + "\" ");
					postData.Append("c1=\"" + XmlEscape(deviceName) + "\" ");
					postData.Append("c3=\"" + Os_PlatformIdString + " (" + XmlEscape(Os_OEMInfo) + ")\" ");
					postData.Append("c4=\"" + Os_PlatformIdString + "\" ");
					postData.Append("c5=\"" + Os_PlatformIdString + "\" ");
					postData.Append("c6=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
					postData.Append("c10=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");

					if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
					{
                        postData.Append("c11=\"" + XmlEscape(strOSversion[0]) + "\" ");
                        if (strOSversion.Length > 1)
						{
                            postData.Append("c12=\"" + XmlEscape(strOSversion[1]) + "\" ");
						}
                        if (strOSversion.Length > 2)
						{
                            postData.Append("c13=\"" + XmlEscape(strOSversion[2]) + "\" ");
                        }
                    }
					postData.Append("c21=\"" + XmlEscape(uuid) + "\" ");
					postData.Append("/>");
					postData.Append("</resource>");
					postData.Append("</data>");
					postData.Append("</dataClass>");
                    postData.Append("</inventory>");
					postData.Append("</body>");
                    postData.Append("</message>");

                    Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                    postData.Length = 0;
					postData.Append("<?xml version=\"1.0\" ?>");
                    postData.Append("<message>");
					postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                    postData.Append("<subject>Mobile Device Operating System</subject>");
                    postData.Append("<from>");
                    postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                    postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                    postData.Append("</resource>");
                    postData.Append("</from>");
                    postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    postData.Append("<body>");
                    postData.Append("<inventory>");
					postData.Append("<dataClass guid=\"4d8d0223-8525-4f2e-aa7d-89c531a7f779\" >");
                    postData.Append("<data>");
                    postData.Append("<resource partialUpdate=\"false\" >");
					postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
					postData.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
					
					// DeviceOS must be non-empty for any version attribute to appear; with an
					// empty string only the sample time and the platform fields are written.
					if (sample.DeviceOS != null && sample.DeviceOS.Length > 0)
					{
                        postData.Append("OsMajorVersion=\"" + XmlEscape(strOSversion[0]) + "\" ");	
                        if (strOSversion.Length > 1)
						{
                            postData.Append("OsMinorVersion=\"" + XmlEscape(strOSversion[1]) + "\" ");
						}
                        if (strOSversion.Length > 2)
						{
                            postData.Append("OsBuildNumber=\"" + XmlEscape(strOSversion[2]) + "\" ");
                        }
						postData.Append("OsVersionString=\"" + XmlEscape(sample.DeviceOS) + "\" ");
					}
					
					postData.Append("OsPlatformId=\"1\" ");
					postData.Append("OsPlatformIdString=\"" + Os_PlatformIdString + "\" ");
					postData.Append("/>");
					postData.Append("</resource>");
					postData.Append("</data>");
					postData.Append("</dataClass>");
                    postData.Append("</inventory>");
					postData.Append("</body>");
                    postData.Append("</message>");

                    Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EAS-SYSTEMINFO");

                    // The final sync-detail post for generic devices, followed by a success log
                    // when it returns.
                    try
					{
						result = string.Empty;
                        postData = new StringBuilder();
                        postData.Append("<?xml version=\"1.0\" ?>");
                        postData.Append("<message>");
						postData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                        postData.Append("<subject>Mobile Device</subject>");
                        postData.Append("<from>");
                        postData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                        postData.Append("<key name=\"mobile.easid\" value=\"" + XmlEscape(uuid) + "\" />");
                        postData.Append("</resource>");
                        postData.Append("</from>");
                        postData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                        postData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                        postData.Append("<body>");
                        postData.Append("<inventory>");
						postData.Append("<dataClass guid=\"4498449d-d7dd-452a-aba3-2642945fe9a9\" >");
						postData.Append("<data>");
                        postData.Append("<resource partialUpdate=\"false\" >");
						postData.Append("<row DeviceId=\"" + XmlEscape(uuid) + "\" ");
						if (sample.FirstSyncTime != DateTime.MinValue)
						{
							postData.Append("TimeSync=\"" + Convert.ToDateTime(sample.FirstSyncTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateTime != DateTime.MinValue)
						{
							postData.Append("PolUpdt=\"" + Convert.ToDateTime(sample.LastPolicyUpdateTime).ToString("s") + "\" ");
						}
						if (sample.LastPolicyUpdateRequestTime != DateTime.MinValue)
						{
							postData.Append("PolReq=\"" + Convert.ToDateTime(sample.LastPolicyUpdateRequestTime).ToString("s") + "\" ");
						}
						if (sample.LastSyncAttemptTime != DateTime.MinValue)
						{
							postData.Append("SyncAtt=\"" + Convert.ToDateTime(sample.LastSyncAttemptTime).ToString("s") + "\" ");
						}
						if (sample.LastSuccessSync != DateTime.MinValue)
						{
							postData.Append("SyncSucc=\"" + Convert.ToDateTime(sample.LastSuccessSync).ToString("s") + "\" ");
						}
						postData.Append("SyncResp=\"" + XmlEscape(Convert.ToString(sample.LastSyncResponseStatus)) + "\" ");
						postData.Append("LastPing=\"" + Convert.ToInt32(sample.LastPingHeartbeat) + "\" ");
						postData.Append("DevType=\"" + XmlEscape(Convert.ToString(sample.DeviceType)) + "\" ");
						postData.Append("DevUsrAg=\"" + XmlEscape(Convert.ToString(sample.DeviceUserAgent)) + "\" ");
						if (sample.DeviceWipeSentTime != DateTime.MinValue)
						{
							postData.Append("WipeSent=\"" + Convert.ToDateTime(sample.DeviceWipeSentTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeRequestTime != DateTime.MinValue)
						{
							postData.Append("WipeReq=\"" + Convert.ToDateTime(sample.DeviceWipeRequestTime).ToString("s") + "\" ");
						}
						if (sample.DeviceWipeAckTime != DateTime.MinValue)
						{
							postData.Append("WipeAck=\"" + Convert.ToDateTime(sample.DeviceWipeAckTime).ToString("s") + "\" ");
						}
						postData.Append("DevModel=\"" + XmlEscape(Convert.ToString(sample.DeviceModel)) + "\" ");
						postData.Append("DevIMEI=\"" + XmlEscape(Convert.ToString(sample.DeviceIMEI)) + "\" ");
						postData.Append("OprNetw=\"" + XmlEscape(Convert.ToString(sample.DeviceOperatorNetwork)) + "\" ");
						postData.Append("DevName=\"" + XmlEscape(Convert.ToString(sample.DeviceFriendlyName)) + "\" ");
						postData.Append("DeviceOS=\"" + XmlEscape(Convert.ToString(sample.DeviceOS)) + "\" ");
						postData.Append("DevOsAg=\"" + XmlEscape(Convert.ToString(sample.DeviceOSAgent)) + "\" ");
						postData.Append("DevLang=\"" + XmlEscape(Convert.ToString(sample.DeviceOSLanguage)) + "\" ");
						postData.Append("Phone=\"" + XmlEscape(Convert.ToString(sample.DevicePhoneNumber)) + "\" ");
						postData.Append("DevIdent=\"" + XmlEscape(Convert.ToString(sample.DeviceIdentity)) + "\" ");
						postData.Append("RecvPass=\"" + XmlEscape(Convert.ToString(sample.RecoveryPassword)) + "\" ");
						postData.Append("MBName=\"" + XmlEscape(Convert.ToString(sample.MailboxName)) + "\" ");
						postData.Append("MBDispNm=\"" + XmlEscape(Convert.ToString(sample.MailboxDisplayName)) + "\" ");
						postData.Append("MBIdent=\"" + XmlEscape(Convert.ToString(sample.MailboxIdentity)) + "\" ");
						if (sample.MailboxWhenChanged != DateTime.MinValue)
						{
							postData.Append("MBChange=\"" + Convert.ToDateTime(sample.MailboxWhenChanged).ToString("s") + "\" ");
						}
						if (sample.MailboxWhenCreated != DateTime.MinValue)
						{
							postData.Append("MCCreate=\"" + Convert.ToDateTime(sample.MailboxWhenCreated).ToString("s") + "\" ");
						}
						postData.Append("SmtpAddr=\"" + XmlEscape(Convert.ToString(sample.PrimarySmtpAddress)) + "\" ");
						postData.Append("SamName=\"" + XmlEscape(Convert.ToString(sample.SamAccountName)) + "\" ");
						postData.Append("SrvName=\"" + XmlEscape(Convert.ToString(sample.ServerName)) + "\" ");
						postData.Append("ASMBpol=\"" + XmlEscape(Convert.ToString(sample.ActiveSyncMailboxPolicy)) + "\" ");
						postData.Append("ASMBDef=\"" + Convert.ToBoolean(sample.ActiveSyncMailboxPolicyIsDefaulted) + "\" ");
						postData.Append("ExchVer=\"" + XmlEscape(Convert.ToString(sample.ExchangeVersion)) + "\" ");
						postData.Append("/>");
						postData.Append("</resource>");
						postData.Append("</data>");
						postData.Append("</dataClass>");
                        postData.Append("</inventory>");
                        postData.Append("</body>");
                        postData.Append("</message>");

                        Exporting.HttpPostEvent(postData.ToString(), uuid, "", deviceName, "EASINFO");

                        //Log Success status
                        Exporting.LogEASStatus(uuid, "Information", "100", "Success EAS-Tracker", "", Convert.ToString(deviceName), "EASINFO");						
					}
					catch (Exception ex)
					{
						// Error 102 under the EASINFO tag; the method then returns normally.
						Exporting.LogException(ex, sample.DeviceId, "Error", "102", "Mobile-Device-EAS error:", "", deviceName, "EASINFO");
					}

				}
			}
		}
		
		/// <summary>
		/// Asks GetClientPolicies.aspx about one resource identified by a key/value pair and
		/// reports whether the reply lists it. Returns true only when the XML response contains a
		/// resource element under response/resources. A missing element, an HTTP error, an
		/// unreachable server or unparsable XML all return false.
		/// </summary>
		private static bool DeviceGuidExists(string key, string value)
        {
            // Assume resource doesn't exist until proven otherwise
            bool exists = false;

            // The request is a URL with the query XML embedded directly in the query string.
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append(Exporting.GetNsUrl());
                sb.Append("/ns/agent/GetClientPolicies.aspx");
                // Spaces in the fixed markup are pre-encoded as %20. Only the key and the value
                // are XML-escaped and then URL-escaped; for example, a value "a&b" becomes a&amp;b
                // and then a%26amp%3Bb.
                sb.Append("?xml=<Request><resources>");
                sb.Append("<resource%20typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sb.Append("<key%20name=\"");
                sb.Append(Uri.EscapeDataString(XmlEscape(key)));
                sb.Append("\"%20value=\"");
                sb.Append(Uri.EscapeDataString(XmlEscape(value)));
                sb.Append("\"/></resource></resources></Request>");

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(sb.ToString());
                // The lookup is a plain GET; no body is sent.
                req.Method = "GET";

                // The response stream is handed straight to the XML loader, so a non-XML reply
                // ends in the catch and returns false.
                HttpWebResponse httpResponse = req.GetResponse() as HttpWebResponse;
                Stream r_data = httpResponse.GetResponseStream();

                XmlDocument resXml = new XmlDocument();
                // A null XmlResolver stops the loader from fetching any external DTD or entity
                // that the response refers to.
                resXml.XmlResolver = null;
                try
                {
                    resXml.Load(r_data);
                }
                finally
                {
                    httpResponse.Close();
                }

                //See if the resource data is present in the response
                if (resXml != null)
                {
                    // The leading // matches a response element at any depth, and a single
                    // resource child is enough to count as found.
                    XmlNode n = resXml.SelectSingleNode("//response/resources/resource");
                    if (n != null)
                    {
                        //The resource was found
                        exists = true;
                    }
                }
            }
            catch
            {
                // Any exception, such as a WebException for an error status or an XmlException for
                // bad markup, is treated as not found.
                exists = false;
            }

            // exists changes only on the found path, so any other outcome returns its initial
            // false.
            return exists;
        }

		/// <summary>
		/// True only when the whole string parses as an Int32: "8", " 8" and "-3" are true, while
		/// "8.1", "iOS 8", "99999999999" (overflow), empty and null are false. A false result sends
		/// the callers into letter stripping before the split.
		/// </summary>
		private static bool IsNumber(string value)
        {
            int output;
            // TryParse uses the current culture and integer number styles, which allow surrounding
            // whitespace and a leading sign but no decimal point.
            return int.TryParse(value, out output);
        }

		/// <summary>
		/// Every free-text attribute value and query value passes through here before it is placed
		/// inside double quotes.
		/// </summary>
		private static string XmlEscape(string value)
        {
            // Maps null to an empty string; otherwise SecurityElement.Escape replaces <, >, &,
            // double quote and apostrophe with their XML entities, so it's "A&B" becomes it&apos;s
            // &quot;A&amp;B&quot;.
            return value == null ? string.Empty : SecurityElement.Escape(value);
        }
	}
}
