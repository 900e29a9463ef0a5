/*
 * Handles enrollment requests that a device agent sends as XML to this ASP.NET page, keeping all
 * per-request state in fields of the page instance. A POST body is sanitized and parsed into those
 * fields, and a fresh session GUID is stored as the device's AuthToken. The request is then
 * optionally authenticated through a remote service and checked against directory groups, device
 * type and OS version. An authenticated device is upserted into the VistaDB Device table with a
 * generated inventory XML document, its Inventory rows are cleared and its id is queued on MSMQ.
 * The reply is either a 403 reason or a 200 configuration document carrying the session cookie;
 * GET gets a plain success reply and other methods a reset, and failures are reported through
 * NLog, the Windows event log and e-mail.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.DirectoryServices;
using System.Diagnostics;
using System.Reflection;
using System.Messaging;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;
using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using NLog;

namespace SelraRia
{

	public class RegisterDevice : System.Web.UI.Page 
	{
		private string userHostIPaddr = "";
		private string userHostName = "";
		/// <summary>
		/// Device name from the payload; it only feeds log, event-log and notification text, never
		/// a database column.
		/// </summary>
		private string deviceName = "";
		private string ipAddr = "";
		private string macAddr = "";
		private string ssid = "";
		private string bssid = "";
		private string wifiIn = "";
		private string wifiOut = "";
		private string wanIn = "";
		private string wanOut = "";
		private string wanIp = "";
		private string carrierName = "";
		private string carrierCountry = "";
		private string carrierNetwork = "";
		private string geoLat = "";
		private string geoLong = "";
		/// <summary>
		/// E-mail from the payload's email element, written to the Email column of the Device row.
		/// </summary>
		private string email = "";

		// to validate special characters
		private Regex _Regex = null;
		// default to not allow jailbroken devices
		private bool allowJailbreak = false;
		// enable user authentication
		private bool authenticate = true;
		private bool scepAuthenticate = true;
		// Default reporting frequency
		private int reportFrequency = 0;
		// RSS feed url for this agent
		private string rssUrl = String.Empty;
		// Reserved for future use (control profile on device through xml document)
		private string configUrl = String.Empty;
		// Eula text file url
		private string eulaUrl = String.Empty;
		// eula file extension
		private string eulaExt = String.Empty;
		// support reporting url to root of agent virtual directory
		private string reportUrl = String.Empty;
		// agent communication token
		private string sessionGuid = String.Empty;
		// support info company name
		private string supportCompany = String.Empty;
		// support info phone number
		private string supportPhone = String.Empty;
		// support info wb location
		private string supportUrl = String.Empty;
		// string of incoming xml request document
		private string requestXml = String.Empty;
		// clean incoming xml document off bad xml entities
		private string cleanXml = String.Empty;
		// user id without domain
		private string uid = String.Empty;
		// user id with domain 
		private string userName = String.Empty;
		// default domain 
		private string domainName = String.Empty;
		// user password
		private string pw = String.Empty;
		// device type
		private string deviceType = String.Empty;
		// os version
		private string osVersion = String.Empty;
		// os build number
		private string osBuild = String.Empty;
		// client version
		private string clientVersion = String.Empty;
		// agent cookie/token
		private string cookie = String.Empty;
		// device udid
		private string udid = String.Empty;
		// device id
		private string deviceid = String.Empty;
		// jailbroken flag
		private bool jailbreak = true;
		// tampered with agent flag
		private bool validAgent = false;
		// geo location tracking is enabled flag
		private bool geoEnabled = false;
		// eula accepted flag
		private bool eulaAccepted = false;
		// device token
		private string deviceToken = String.Empty;
		// device language
		private string language = String.Empty;
		// device uptime in seconds
		private string uptime = String.Empty;
		// storage total space in bytes
		private string totalStorage = String.Empty;
		// storage free space in bytes
		private string freeStorage = String.Empty;
		// battery state of charge
		private string batteryLevel = String.Empty;
		// battery charge conditions
		private string batteryStatus = String.Empty;
		// password timeout
		private string authTimeout = String.Empty;
		// password retries
		private int authRetries = 0;
		// new session flag
		private bool newSession = true;
		// authenticated flag
		private bool authenticated = false;
		// valid incoming xml payload
		private bool validPayload = false;
		// no xml file will be generated until all enrollment elements are valid
		private bool genFile = true;
		// valid device flag
		private bool isValidDevice = false;
		// valid os flag
		private bool isValidOs = false;
		// valid user flag - check for members of required groups to report
		private bool isValidUser = true;
		// agent enrollment status
		private int isAgentEnrolled = 0;
		// user's domain name
		private string domain = String.Empty;
		// MSMQ:
		private string msgQueueName = String.Empty;
		/// <summary>
		/// Opened per enrollment just before the queue message is sent, then disposed and set back
		/// to null in the same finally block, so it never outlives one request.
		/// </summary>
		private System.Messaging.MessageQueue msgQueue = null;

		/// <summary>
		/// Created again in Page_Load; the null checks in Log and LogException keep logging calls
		/// harmless if it were ever unset.
		/// </summary>
		private Logger logger = LogManager.GetCurrentClassLogger();

		// delimiters used in agent* string output
		private const string crlf = "\r\n";

		/// <summary>
		/// Creates a new instance of the RegisterDevice
		/// </summary>
		public RegisterDevice()
		{
		}

		/// <summary>
		/// Handles the page's Load event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Page_Load is the only entry point: it reads settings into fields, then branches on
			// the HTTP method, and every later step reads the fields filled here.
			logger = LogManager.GetCurrentClassLogger();

			// Matches any single UTF-16 code unit outside the XML 1.0 character ranges (tab, LF,
			// CR, U+0020 to U+D7FF, U+E000 to U+FFFD), and CleanXmlString replaces each match with
			// '?'. Surrogate halves fall outside these ranges, so a character beyond the basic
			// plane becomes '??', and a control character such as U+0001 becomes '?', which lets
			// LoadXml accept the text.
			_Regex = new Regex(@"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD]", RegexOptions.IgnoreCase);

			userHostIPaddr = Request.UserHostAddress;
			userHostName = Request.UserHostName;

			// read configuration parameters

			try
			{
				// Each setting is read in its own try block, but AppSettings returns null for a
				// missing key instead of throwing and Convert.ToString passes that null through,
				// so a fallback such as "default" applies only when reading the configuration
				// itself throws.
				domainName = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-DomainName"]);
			}
			catch
			{
				domainName = "default";
			}

			try
			{
				// Convert.ToBoolean turns a missing key (null) into false, so authentication runs
				// only when the value parses as "true"; the catch's true applies only to a present
				// value that is not a boolean, such as "yes".
				authenticate = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSAuthenticate"]);
			}
			catch
			{
				authenticate = true;
			}
			
			try
			{
				scepAuthenticate = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSSCEPAuthenticate"]);
			}
			catch
			{
				scepAuthenticate = true;
			}

			try
			{
				// A missing key gives false and an unparsable value also falls back to false, so
				// jailbroken devices are refused unless the setting is "true".
				allowJailbreak = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSAllowJailbreak"]);
			}
			catch
			{
				allowJailbreak = false;
			}

			try
			{
				// A missing key gives 0 through Convert.ToInt32(null); only a non-numeric value
				// such as "daily" reaches the fallback of 96. The value is sent back unchanged in
				// the frequency element.
				reportFrequency = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSReportFrequency"]);
			}
			catch
			{
				reportFrequency = 96;
			}

			try
			{
				rssUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSRssUrl"]);
			}
			catch
			{
				rssUrl = "";
			}

			try
			{
				configUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSConfigurationUrl"]);
			}
			catch
			{
				configUrl = "";
			}

			try
			{
				eulaUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSEulaUrl"]);
			}
			catch
			{
				eulaUrl = "";
			}

			try
			{
				// Joined with eulaUrl and the device language in the success reply; the "html"
				// fallback applies only when reading the configuration throws, not when the key is
				// absent.
				eulaExt = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSEulaExtension"]);
			}
			catch
			{
				eulaExt = "html";
			}
			
			try
			{
				reportUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSReportUrl"]);
			}
			catch
			{
				reportUrl = "";
			}

			try
			{
				authTimeout = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSAuthenticationTimeout"]);
			}
			catch
			{
				authTimeout = "";
			}

			try
			{
				// Sent back in the retries element of an authentication failure reply; a missing
				// key gives 0 and a non-numeric value gives 3.
				authRetries = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSAuthenticationRetries"]);
			}
			catch
			{
				authRetries = 3;
			}

			try
			{
				supportCompany = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSSupportCompany"]);
			}
			catch
			{
				supportCompany = "";
			}

			try
			{
				supportPhone = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSSupportPhone"]);
			}
			catch
			{
				supportPhone = "";
			}

			try
			{
				supportUrl = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSSupportUrl"]);
			}
			catch
			{
				supportUrl = "";
			}

			try
			{
				// Unlike the settings above, ?? supplies the default queue path when the key is
				// absent, so the queue name is never null.
				msgQueueName = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-Queue"] ?? @".\Private$\CyviVia";
			}
			catch
			{
				msgQueueName = @".\Private$\CyviVia";
			}			


			// see what kind of request this is

			if (Request.RequestType.ToString().ToUpper() == "POST")
			{
				// Only POST carries an enrollment payload; the whole body is read as UTF-8 before
				// any parsing.
				try
				{
					using (StreamReader sr = new StreamReader(Request.InputStream, Encoding.UTF8))
					{
						requestXml = sr.ReadToEnd();

						// Order matters: every '&' is escaped first, then characters XML 1.0
						// forbids become '?'. For example 'A&B' becomes 'A&amp;B' and parses back
						// to 'A&B', while an already escaped '&lt;' becomes '&amp;lt;' and parses
						// to the literal text '&lt;'.
						cleanXml = CleanXmlString(RemoveAmp(requestXml));

					}
				}
				catch (Exception ex)
				{
					LogException(ex, deviceid, "Error", "2900", "Error in Request", deviceName, udid);

					// The failure is logged and rethrown, so a stream read error ends the request
					// with an exception instead of an XML reply; no payload fields are set yet, so
					// the log shows empty device values.
					throw;
				}

				try
				{
					// Load xml

					XmlDocument doc = new XmlDocument();
					// A null resolver keeps LoadXml from fetching any external DTD or entity that
					// the payload refers to.
					doc.XmlResolver = null;
					doc.LoadXml(cleanXml);

					// Get root node

					XmlNodeList assets = doc.GetElementsByTagName("asset");

					// Fields are read only when an asset element exists somewhere in the document;
					// without one, parsing still succeeds and validPayload becomes true with every
					// field left at its default.
					if (assets.Count > 0)
					{
						// get device id

						XmlNodeList deviceidList = doc.GetElementsByTagName("device-id");
						if (deviceidList.Count > 0)
						{
							// GetElementsByTagName searches the whole document at any depth, so
							// each lookup here and below takes the first matching element wherever
							// it sits.
							deviceid = deviceidList.Item(0).InnerText.Trim();
						}

						// get user id

						XmlNodeList uidList = doc.GetElementsByTagName("uid");
						if (uidList.Count > 0)
						{
							userName = uidList.Item(0).InnerText.Trim();

							// A user name without a backslash is paired with the configured
							// default domain.
							if (userName.IndexOf('\\') == -1)
							{
								Log(LogLevel.Trace, String.Format("Process Payload - Domain not provided(DeviceID[{0}])", deviceid));

								// use default domain

								domain = domainName;
								uid = userName;
							}
							else
							{
								Log(LogLevel.Trace, String.Format("Process Payload - Domain provided(DeviceID[{0}], Username[{1}], Length[{2}])", deviceid, userName, userName.Length.ToString()));

								domain = userName.Substring(0, userName.IndexOf('\\'));
								uid = userName.Substring(userName.IndexOf('\\') + 1, userName.Length - userName.IndexOf('\\') - 1);
							}

							Log(LogLevel.Trace, String.Format("Process Payload(DeviceID[{0}], Domain[{1}], User[{2}])", deviceid, domain, uid));
						}

						// get email

						XmlNodeList emailList = doc.GetElementsByTagName("email");
						if (emailList.Count > 0)
						{
							email = emailList.Item(0).InnerText.Trim();
						}

						// get pw

						XmlNodeList pwList = doc.GetElementsByTagName("pw");
						if (pwList.Count > 0)
						{
							pw = pwList.Item(0).InnerText.Trim();
						}

						// get model

						XmlNodeList deviceList = doc.GetElementsByTagName("device");
						if (deviceList.Count > 0)
						{
							deviceType = deviceList.Item(0).InnerText.Trim();
						}

						// get os version

						XmlNodeList osVersionList = doc.GetElementsByTagName("os-version");
						if (osVersionList.Count > 0)
						{
							osVersion = osVersionList.Item(0).InnerText.Trim();
						}

						// get build version

						XmlNodeList osBuildList = doc.GetElementsByTagName("os-build");
						if (osBuildList.Count > 0)
						{
							osBuild = osBuildList.Item(0).InnerText.Trim();
						}

						// get cookie

						XmlNodeList cookieList = doc.GetElementsByTagName("cookie");
						if (cookieList.Count > 0)
						{
							cookie = cookieList.Item(0).InnerText.Trim();
						}

						// get udid

						XmlNodeList udidList = doc.GetElementsByTagName("udid");
						if (udidList.Count > 0)
						{
							udid = udidList.Item(0).InnerText.Trim();
						}

						// get device jailbreak flag

						XmlNodeList jailbreakList = doc.GetElementsByTagName("jailbreak");
						if (jailbreakList.Count > 0)
						{
							// Only the exact text 'no' clears the flag; any other value, including
							// an empty element, marks the device jailbroken, and a missing element
							// keeps the initial true.
							if (jailbreakList.Item(0).InnerText.Trim() == "no")
								jailbreak = false;
							else
								jailbreak = true;
						}

						// get agent integrity flag

						XmlNodeList integrityList = doc.GetElementsByTagName("integrity");
						if (integrityList.Count > 0)
						{
							// The reverse rule from jailbreak: only 'yes' marks the agent intact,
							// and a missing element leaves validAgent false, which leads to the
							// reset reply below.
							if (integrityList.Item(0).InnerText.Trim() == "yes")
								validAgent = true;
							else
								validAgent = false;
						}

						// get device geo enabled flag

						XmlNodeList geoEnabledList = doc.GetElementsByTagName("geo-enabled");
						if (geoEnabledList.Count > 0)
						{
							if (geoEnabledList.Item(0).InnerText.Trim() == "no")
								geoEnabled = false;
							else
								geoEnabled = true;
						}

						// get eula accepted flag

						XmlNodeList eulaList = doc.GetElementsByTagName("eula");
						if (eulaList.Count > 0)
						{
							// Any value except 'no' counts as accepted; a missing element leaves
							// the flag false.
							if (eulaList.Item(0).InnerText.Trim() == "no")
								eulaAccepted = false;
							else
								eulaAccepted = true;
						}

						// get device token

						XmlNodeList deviceTokenList = doc.GetElementsByTagName("device-token");
						if (deviceTokenList.Count > 0)
						{
							deviceToken = deviceTokenList.Item(0).InnerText.Trim();
						}

						// get language
						
						XmlNodeList languageList = doc.GetElementsByTagName("language");
						if (languageList.Count > 0)
						{
							language = languageList.Item(0).InnerText.Trim();
						}

						// get uptime
						
						XmlNodeList uptimeList = doc.GetElementsByTagName("uptime");
						if (uptimeList.Count > 0)
						{
							uptime = uptimeList.Item(0).InnerText.Trim();
						}

						// get device name
						
						XmlNodeList deviceNameList = doc.GetElementsByTagName("device-name");
						if (deviceNameList.Count > 0)
						{
							deviceName = deviceNameList.Item(0).InnerText.Trim();
						}

						// get client version
						
						XmlNodeList clientVersionList = doc.GetElementsByTagName("agent-version");
						if (clientVersionList.Count > 0)
						{
							clientVersion = clientVersionList.Item(0).InnerText.Trim();
						}

						// get storage total and free
						
						XmlNodeList storageList = doc.GetElementsByTagName("storage");
						if (storageList.Count > 0)
						{
							// An attribute lookup returns null when the attribute is missing, so a
							// storage element without total or free throws here and the catch
							// below treats the whole payload as invalid. The battery, carrier,
							// location and network elements follow the same rule.
							totalStorage = storageList[0].Attributes["total"].InnerText.Trim();
							freeStorage = storageList[0].Attributes["free"].InnerText.Trim();
						}

						// get battery level and status
						
						XmlNodeList batteryList = doc.GetElementsByTagName("battery");
						if (batteryList.Count > 0)
						{
							batteryLevel = batteryList[0].Attributes["level"].InnerText.Trim();
							batteryStatus = batteryList[0].Attributes["status"].InnerText.Trim();
						}

						// get carrier info
						
						XmlNodeList carrierList = doc.GetElementsByTagName("carrier");
						if (carrierList.Count > 0)
						{
							carrierName = carrierList[0].Attributes["code"].InnerText.Trim();
							carrierCountry = carrierList[0].Attributes["country"].InnerText.Trim();
							carrierNetwork = carrierList[0].Attributes["network"].InnerText.Trim();
						}

						// get location longitude and latitude
						
						XmlNodeList locationList = doc.GetElementsByTagName("location");
						if (locationList.Count > 0)
						{
							geoLat = locationList[0].Attributes["lat"].InnerText.Trim();
							geoLong = locationList[0].Attributes["lon"].InnerText.Trim();
						}

						// get network params
						
						XmlNodeList networkList = doc.GetElementsByTagName("network");
						// Every network element is visited, so when several share a name the last
						// one wins. Names are compared upper-cased, so 'wifi' and 'WiFi' both
						// match WIFI; other names are ignored, but each element still needs a name
						// attribute or the payload fails.
						for (int i = 0; i < networkList.Count; i++)
						{
							if (networkList[i].Attributes["name"].InnerText.Trim().ToUpper() == "WIFI")
							{
								ipAddr = networkList[i].Attributes["ip"].InnerText.Trim();
								ssid = networkList[i].Attributes["ssid"].InnerText.Trim();
								bssid = networkList[i].Attributes["bssid"].InnerText.Trim();
								macAddr = networkList[i].Attributes["mac"].InnerText.Trim();
								wifiIn = networkList[i].Attributes["in"].InnerText.Trim();
								wifiOut = networkList[i].Attributes["out"].InnerText.Trim();
							}

							if (networkList[i].Attributes["name"].InnerText.Trim().ToUpper() == "WWAN")
							{
								wanIp = networkList[i].Attributes["ip"].InnerText.Trim();
								wanIn = networkList[i].Attributes["in"].InnerText.Trim();
								wanOut = networkList[i].Attributes["out"].InnerText.Trim();
							}
						}

					}

					// Reached only when every lookup above completed without an exception.
					validPayload = true;

				}
				catch (Exception ex)
				{
					// Any parse or attribute failure lands here. In the logged copy of the payload
					// each pw element's text is replaced by '*': the lazy single-line pattern
					// turns '<pw>abc</pw>' into '<pw>*</pw>', even when the password spans lines.
					validPayload = false;

					// log exception

					LogException(ex, deviceid, "Error", "2900", Regex.Replace(cleanXml, "<pw>.*?</pw>", "<pw>*</pw>", RegexOptions.Singleline), deviceName, udid);

					// send back apple invalid payload response

					Response.Clear();

					// Every reply in this page uses the same setup: XML content type, UTF-8
					// without a byte order mark, buffered output, then the status code.
					Response.ContentType = "text/xml";
					UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
					Response.ContentEncoding = utf8WOBOM;
					Response.BufferOutput = true;

					Response.StatusCode = 403;

					// Replies are written as bare elements with no XML declaration; several
					// replies below write sibling elements with no common root.
					using (Stream output = Response.OutputStream)
					using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
					{
						XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
						xmlAgentResponse.WriteStartElement("reason");
						xmlAgentResponse.WriteString("Invalid payload");
						xmlAgentResponse.WriteEndElement();

						xmlAgentResponse.Flush();
						xmlAgentResponse.Close();
					}
				}

				// A valid payload always starts a new session: a fresh GUID is stored as the
				// device's AuthToken before any agent or user check, so even a request refused
				// below replaces the stored token.
				if (validPayload)
				{
					// this is the start of a new session
					//  1. create a new session guid
					//  2. persist the guid in the database
					//  3. send response
					sessionGuid = System.Guid.NewGuid().ToString();
					// SaveCookie inserts a bare Device row holding only DeviceID and AuthToken
					// when none exists, otherwise it updates the token; the full row is written
					// later by the inventory upsert.
					SaveCookie(deviceid, sessionGuid);
					newSession = true;
					authenticated = false;

					// Checks run in order, agent integrity first and then the stored token. Either
					// failure sets genFile to false, which skips authentication, storage and
					// queueing, and the agent gets a 403 with reset set to yes.
					if (!validAgent)
					{
						genFile = false;

						// write exception

						LogException(new Exception(deviceName), deviceid, "Warning", "1900", "Agent invalid", deviceName, udid);

						// send reset response

						Response.Clear();

						Response.ContentType = "text/xml";
						UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
						Response.ContentEncoding = utf8WOBOM;
						Response.BufferOutput = true;

						Response.StatusCode = 403;

						using (Stream output = Response.OutputStream)
						using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
						{
							XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
							xmlAgentResponse.WriteStartElement("reset");
							xmlAgentResponse.WriteString("yes");
							xmlAgentResponse.WriteEndElement();
							xmlAgentResponse.WriteStartElement("reason");
							xmlAgentResponse.WriteString("Invalid agent");
							xmlAgentResponse.WriteEndElement();

							xmlAgentResponse.Flush();
							xmlAgentResponse.Close();
						}

					}
					else if (!newSession && cookie != GetCurrentCookie(deviceid))
					{
						// Reached only when newSession is false and the agent's cookie differs
						// from the AuthToken stored for this device id.
						genFile = false;

						// write exception

						LogException(new Exception(deviceName), deviceid, "Warning", "1900", "Authentication token failure", deviceName, udid);

						// send reset response

						Response.Clear();

						Response.ContentType = "text/xml";
						UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
						Response.ContentEncoding = utf8WOBOM;
						Response.BufferOutput = true;

						Response.StatusCode = 403;

						using (Stream output = Response.OutputStream)
						using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
						{
							XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
							xmlAgentResponse.WriteStartElement("reset");
							xmlAgentResponse.WriteString("yes");
							xmlAgentResponse.WriteEndElement();
							xmlAgentResponse.WriteStartElement("reason");
							xmlAgentResponse.WriteString("Authentication token failure");
							xmlAgentResponse.WriteEndElement();

							xmlAgentResponse.Flush();
							xmlAgentResponse.Close();
						}
					}

					if (genFile)
					{
						// With authentication on, the credentials go to the remote service and the
						// group check runs only after it succeeds. With it off, authenticated is
						// forced true and isValidUser keeps its initial true, so no directory
						// lookup happens.
						if (authenticate)
						{
							if (!authenticated)
							{
								authenticated = CyviViaAuthenticateADUser(domain, uid, pw);

								if (authenticated)
									isValidUser = ValidUser(uid);
							}
						}
						else
							authenticated = true;

						if (authenticated)
						{
							// determine device status

							isValidDevice = ValidDevice(deviceType);
							// Both checks accept the device when their setting is missing or
							// cannot be read.
							isValidOs = ValidOS(osVersion);

							// save device information out

							string sConnStrInventory = null;
							VistaDBConnection cnnInventory = null;
							VistaDBCommand cmdInventory = null;
							int saveQuery = -1;
							int InvResult = -1;

							XmlTextWriter xmlInventory = null;
							// The inventory document is built in memory, then read back as a
							// string for the InventoryData column.
							MemoryStream memoryStream = new MemoryStream();
							StreamReader memoryReader = null;

							// get insert or update SQL for inventory

							try
							{
								xmlInventory = new XmlTextWriter(memoryStream, Encoding.UTF8);

								xmlInventory.WriteStartDocument();
								// The comment records the executing assembly's version inside the
								// stored document.
								xmlInventory.WriteComment("iOS Enrollment (" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ")");
								xmlInventory.WriteStartElement("iosdevice");

								// write supplementary inventory info out - for cyvivia core ingestion

								// xxx status

								xmlInventory.WriteStartElement("status");

								xmlInventory.WriteStartElement("sampledatetime");
								// UTC time with no zone marker; the queue label further down uses
								// local time instead.
								xmlInventory.WriteString(DateTime.Now.ToUniversalTime().ToString("s")); // format: 2010-10-25T20:47:43
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("jailbreakFlag");
								// The stored flag means jailbroken and not allowed: a jailbroken
								// device writes false when allowJailbreak is true. The same
								// condition picks the jailbreak refusal after storage.
								if (jailbreak && !allowJailbreak)
									xmlInventory.WriteString("true");
								else
									xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("eulaFlag");
								if (eulaAccepted)
									xmlInventory.WriteString("true");
								else
									xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("validDevice");
								if (isValidDevice)
									xmlInventory.WriteString("true");
								else
									xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("validOS");
								if (isValidOs)
									xmlInventory.WriteString("true");
								else
									xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("validUser");
								if (isValidUser)
									xmlInventory.WriteString("true");
								else
									xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								// agentStatus, managed and registered are fixed here and match the
								// Enrolled = 1, Managed = true and Registered = false written to
								// the Device row.
								xmlInventory.WriteStartElement("agentStatus");
								xmlInventory.WriteString("1");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("managed");
								xmlInventory.WriteString("true");
								xmlInventory.WriteEndElement();

								xmlInventory.WriteStartElement("registered");
								xmlInventory.WriteString("false");
								xmlInventory.WriteEndElement();

								// After status closes, WriteInventoryPayload parses cleanXml again
								// and appends the payload's root element, without any status
								// elements, as the next child of iosdevice.
								xmlInventory.WriteEndElement();
								// xxx /status

								WriteInventoryPayload(xmlInventory, cleanXml);

								xmlInventory.WriteEndDocument();
								// Flush is needed before reading, because XmlTextWriter buffers
								// its output; the stream is then rewound to position 0.
								xmlInventory.Flush();

								// detectEncoding lets the reader consume the UTF-8 byte order mark
								// that Encoding.UTF8 makes the writer emit, so the string starts
								// at the XML declaration.
								memoryReader = new StreamReader(memoryStream, System.Text.Encoding.UTF8, true);
								memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

								string cookedInventory = memoryReader.ReadToEnd();


								logger.Trace("iOS Enrollment Open : " + deviceid);

								sConnStrInventory = this.GetDBConnectionString();

								cnnInventory = new VistaDBConnection(sConnStrInventory);
								cnnInventory.Open();
								cmdInventory = new VistaDBCommand();

								// One statement upserts by DeviceID: it inserts when no row
								// exists, otherwise updates every column, filling in the bare row
								// SaveCookie created earlier in this request.
								cmdInventory.Connection = cnnInventory;

								// check if [DeviceID] exists for update : else insert

								cmdInventory.CommandText = @"IF NOT EXISTS (SELECT [DeviceID] FROM [Device] WHERE [DeviceID] = @DeviceID) " +
									"INSERT INTO [Device] ([DeviceID], [UDID], [UserID], [Domain], [PlatformType], [ManagementServer], [Enrolled], [Managed], [Registered], [Email], [AgentToken], [AuthToken], [InventoryData]) " +
									"VALUES (@DeviceID, @UDID, @UserID, @Domain, @PlatformType, @ManagementServer, @Enrolled, @Managed, @Registered, @Email, @AgentToken, @AuthToken, @InventoryData) " +
									"ELSE " +
									"UPDATE [Device] SET [UDID] = @UDID, [UserID] = @UserID, [Domain] = @Domain, [PlatformType] = @PlatformType, [ManagementServer] = @ManagementServer, [Enrolled] = @Enrolled, [Managed] = @Managed, [Registered] = @Registered, [Email] = @Email, [AgentToken] = @AgentToken, [AuthToken] = @AuthToken, [InventoryData] = @InventoryData WHERE [DeviceID] = @DeviceID";

								// Declared sizes are 100 characters for ids, names and e-mail, 256
								// for the two tokens, and Text for the inventory document.
								cmdInventory.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@UDID", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@UserID", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@Domain", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@PlatformType", VistaDBType.Int);
								cmdInventory.Parameters.Add("@ManagementServer", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@Enrolled", VistaDBType.Int);
								cmdInventory.Parameters.Add("@Managed", VistaDBType.Bit);
								cmdInventory.Parameters.Add("@Registered", VistaDBType.Bit);
								cmdInventory.Parameters.Add("@Email", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters.Add("@AgentToken", VistaDBType.NVarChar, 256);
								cmdInventory.Parameters.Add("@AuthToken", VistaDBType.NVarChar, 256);
								cmdInventory.Parameters.Add("@InventoryData", VistaDBType.Text);

								cmdInventory.Parameters["@DeviceID"].Value = deviceid;
								cmdInventory.Parameters["@UDID"].Value = udid;
								cmdInventory.Parameters["@UserID"].Value = uid;
								cmdInventory.Parameters["@Domain"].Value = domain;
								// PlatformType takes the first two characters of the device id, so
								// '12AB34' gives '12'. A device id shorter than two characters
								// throws here, nothing is saved and InvResult becomes -3.
								cmdInventory.Parameters["@PlatformType"].Value = deviceid.Substring(0, 2).ToString();
								// Host name of this server plus the configured DNS suffix.
								cmdInventory.Parameters["@ManagementServer"].Value = GetManagementPoint();
								cmdInventory.Parameters["@Enrolled"].Value = 1;
								cmdInventory.Parameters["@Managed"].Value = true;
								cmdInventory.Parameters["@Registered"].Value = false;
								cmdInventory.Parameters["@Email"].Value = email;
								cmdInventory.Parameters["@AgentToken"].Value = deviceToken;
								// The same session GUID that SaveCookie stored and that the cookie
								// element returns to the agent.
								cmdInventory.Parameters["@AuthToken"].Value = sessionGuid;
								cmdInventory.Parameters["@InventoryData"].Value = cookedInventory;

								saveQuery = cmdInventory.ExecuteNonQuery();
								InvResult = saveQuery;

							}
							catch (VistaDBDataTableException dbex)
							{
								// -2 marks a VistaDB table error and -3 any other failure; in both
								// cases processing goes on to the inventory clear, the queue
								// message and the reply.
								LogException(NLog.LogLevel.Error, String.Format("Save Device Info (DeviceID[{0}]) : DBException.", deviceid), (Exception)dbex);
								InvResult = -2;
							}
							catch (Exception ex)
							{
								LogException(NLog.LogLevel.Error, String.Format("Save Device Info (DeviceID[{0}]) : Exception.", deviceid), ex);
								InvResult = -3;
							}
							finally
							{
								if (cmdInventory != null)
								{
									cmdInventory.Dispose();
									cmdInventory = null;
								}
								if (cnnInventory != null)
								{
									cnnInventory.Close();
									cnnInventory.Dispose();
									cnnInventory = null;
								}
								// Closing the XML writer also closes the underlying memoryStream.
								if (xmlInventory != null)
									xmlInventory.Close();
								if (memoryReader != null)
									memoryReader.Close();
								if (memoryStream != null)
									memoryStream.Close();

								this.logger.Trace("iOS Enrollment Close : " + deviceid);
							}


							// clear device inventory
							try
							{

								// Second stage: deletes every Inventory row for this device id
								// over its own connection, and it runs even when the Device upsert
								// above failed.
								this.logger.Trace("iOS Enrollment Clear Inventory Open: " + deviceid);

								sConnStrInventory = this.GetDBConnectionString();

								cnnInventory = new VistaDBConnection(sConnStrInventory);
								cnnInventory.Open();
								cmdInventory = new VistaDBCommand();

								cmdInventory.Connection = cnnInventory;

								// get delete SQL for inventory
								cmdInventory.CommandText = "DELETE FROM INVENTORY WHERE [DeviceID] = @DeviceID";

								cmdInventory.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
								cmdInventory.Parameters["@DeviceID"].Value = deviceid;

								saveQuery = cmdInventory.ExecuteNonQuery();
								InvResult = saveQuery;

							}
							catch (VistaDBDataTableException dbex)
							{
								LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Clear Inventory (DeviceID[{0}]) : DBException.", deviceid), (Exception)dbex);
								InvResult = -2;
							}
							catch (Exception ex)
							{
								LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Clear Inventory (DeviceID[{0}]) : Exception.", deviceid), ex);
								InvResult = -3;
							}
							finally
							{
								if (cmdInventory != null)
								{
									cmdInventory.Dispose();
									cmdInventory = null;
								}
								if (cnnInventory != null)
								{
									cnnInventory.Close();
									cnnInventory.Dispose();
									cnnInventory = null;
								}

								this.logger.Trace("iOS Enrollment Clear Inventory Close : " + deviceid);
							}

							// Label built from the device id and local time; 'hh' is the 12-hour
							// hour with no AM/PM marker, so 1:05:09 PM gives the time part
							// '010509'.
							string deviceLabel = "IosEnroll-WELVAVEX." + deviceid + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss") + ".xml";
							System.Messaging.Message mq = null;

							try
							{
								// MSMQ: 
								msgQueue = new MessageQueue(msgQueueName, System.Messaging.QueueAccessMode.SendAndReceive);
								// Asks the queue to read the AppSpecific property; the message
								// below sets it to 0.
								msgQueue.MessageReadPropertyFilter.AppSpecific = true;
								mq = new System.Messaging.Message();
								// The body is the device id serialized as an XML string, so a
								// reader needs an XmlMessageFormatter for string to get it back.
								mq.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
								mq.Priority = System.Messaging.MessagePriority.Highest;
								mq.Label = deviceLabel;
								mq.AppSpecific = 0;
								mq.Body = deviceid;
								// A send failure is only logged; the reply to the agent does not
								// depend on the queue.
								msgQueue.Send(mq);
							}
							catch (Exception qex)
							{
								LogException(NLog.LogLevel.Error, String.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", deviceid, msgQueueName), (Exception)qex);
							}
							finally
							{
								if (mq != null)
								{
									mq.Dispose();
									mq = null;
								}

								if (msgQueue != null)
								{
									msgQueue.Dispose();
									msgQueue = null;
								}
							}

							// The decision comes after storage and queueing, so a refused device
							// is still saved and queued with its flags. Checks run in order
							// jailbreak, user group, device type, OS; only the first failing one
							// is reported, and the success reply needs all four to pass.
							if (jailbreak && !allowJailbreak)
							{
								// write exception

								LogException(new Exception(deviceName), deviceid, "Warning", "1900", "Jailbroken device detected", deviceName, udid);

								// send back 403 response

								Response.Clear();

								Response.ContentType = "text/xml";
								UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
								Response.ContentEncoding = utf8WOBOM;
								Response.BufferOutput = true;

								Response.StatusCode = 403;

								using (Stream output = Response.OutputStream)
								using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
								{

									XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
									xmlAgentResponse.WriteStartElement("reason");
									xmlAgentResponse.WriteString("Unable to enroll device - contact administrator");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.Flush();
									xmlAgentResponse.Close();
								}
							}
							else if (!isValidUser)
							{
								// write exception

								LogException(new Exception(uid), deviceid, "Warning", "1900", "Unauthorized user detected", deviceName, udid);

								// send back 403 response

								Response.Clear();

								Response.ContentType = "text/xml";
								UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
								Response.ContentEncoding = utf8WOBOM;
								Response.BufferOutput = true;

								Response.StatusCode = 403;

								using (Stream output = Response.OutputStream)
								using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
								{

									XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
									xmlAgentResponse.WriteStartElement("reason");
									xmlAgentResponse.WriteString("Unauthorized user detected");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.Flush();
									xmlAgentResponse.Close();
								}
							}
							else if (!isValidDevice)
							{
								// write exception

								LogException(new Exception(deviceType), deviceid, "Warning", "1900", "Unauthorized device type detected", deviceName, udid);

								// send back 403 response

								Response.Clear();

								Response.ContentType = "text/xml";
								UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
								Response.ContentEncoding = utf8WOBOM;
								Response.BufferOutput = true;

								Response.StatusCode = 403;

								using (Stream output = Response.OutputStream)
								using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
								{

									XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
									xmlAgentResponse.WriteStartElement("reason");
									xmlAgentResponse.WriteString("Unauthorized device type detected");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.Flush();
									xmlAgentResponse.Close();
								}
							}
							else if (!isValidOs)
							{
								// write exception

								LogException(new Exception(osVersion), deviceid, "Warning", "1900", "Unauthorized device OS detected", deviceName, udid);

								// send back 403 response

								Response.Clear();

								Response.ContentType = "text/xml";
								UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
								Response.ContentEncoding = utf8WOBOM;
								Response.BufferOutput = true;

								Response.StatusCode = 403;

								using (Stream output = Response.OutputStream)
								using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
								{

									XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
									xmlAgentResponse.WriteStartElement("reason");
									xmlAgentResponse.WriteString("Unauthorized device OS detected");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.Flush();
									xmlAgentResponse.Close();
								}
							}
							else
							{
								// send OK response

								Response.Clear();

								Response.ContentType = "text/xml";
								UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
								Response.ContentEncoding = utf8WOBOM;
								Response.BufferOutput = true;

								Response.StatusCode = 200;

								using (Stream output = Response.OutputStream)
								using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
								{

									XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
									// The success reply writes profile (empty), frequency,
									// enroll-state, rss, eula, report-url and cookie as sibling
									// elements, then an optional support-info group.
									xmlAgentResponse.WriteStartElement("profile");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.WriteStartElement("frequency");
									xmlAgentResponse.WriteString(reportFrequency.ToString());
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.WriteStartElement("enroll-state");
									xmlAgentResponse.WriteString("0"); // hibernate until enroll state = 1
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.WriteStartElement("rss");
									xmlAgentResponse.WriteString(rssUrl);
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.WriteStartElement("eula");
									// With eulaUrl 'eula', language 'en' and extension 'html' this
									// writes 'eula-en.html'; an empty eulaUrl writes an empty
									// element.
									if (eulaUrl != "")
										xmlAgentResponse.WriteString(eulaUrl + "-" + language + "." + eulaExt);
									else
										xmlAgentResponse.WriteString("");
									xmlAgentResponse.WriteEndElement();

									xmlAgentResponse.WriteStartElement("report-url");
									xmlAgentResponse.WriteString(reportUrl);
									xmlAgentResponse.WriteEndElement();

									// The agent receives the new session GUID, the same value
									// stored as AuthToken.
									xmlAgentResponse.WriteStartElement("cookie");
									xmlAgentResponse.WriteString(sessionGuid);
									xmlAgentResponse.WriteEndElement();

									// support-info is written only when at least one of its three
									// settings is non-empty, and each child only when its own
									// value is non-empty.
									if (supportCompany != "" || supportPhone != "" || supportUrl != "")
									{
										xmlAgentResponse.WriteStartElement("support-info");
										if (supportCompany != "")
										{
											xmlAgentResponse.WriteStartElement("company");
											xmlAgentResponse.WriteString(supportCompany);
											xmlAgentResponse.WriteEndElement();
										}

										if (supportPhone != "")
										{
											xmlAgentResponse.WriteStartElement("phone");
											xmlAgentResponse.WriteString(supportPhone);
											xmlAgentResponse.WriteEndElement();
										}

										if (supportUrl != "")
										{
											xmlAgentResponse.WriteStartElement("url");
											xmlAgentResponse.WriteString(supportUrl);
											xmlAgentResponse.WriteEndElement();
										}
										xmlAgentResponse.WriteEndElement();
									}

									xmlAgentResponse.Flush();
									xmlAgentResponse.Close();
								}
							}
						}
						else
						{
							// write exception

							LogException(new Exception("User authentication failure"), deviceid, "Warning", "1900", "User: " + uid, deviceName, udid);

							// send back 403 response

							Response.Clear();

							Response.ContentType = "text/xml";
							UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
							Response.ContentEncoding = utf8WOBOM;
							Response.BufferOutput = true;

							Response.StatusCode = 403;

							using (Stream output = Response.OutputStream)
							using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
							{


								XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
								// Authentication failure: the agent gets the configured timeout
								// and retry count along with the reason, and no reset element.
								xmlAgentResponse.WriteStartElement("reason");
								xmlAgentResponse.WriteString("Authentication failure");
								xmlAgentResponse.WriteEndElement();
								xmlAgentResponse.WriteStartElement("timeout");
								xmlAgentResponse.WriteString(authTimeout);
								xmlAgentResponse.WriteEndElement();
								xmlAgentResponse.WriteStartElement("retries");
								xmlAgentResponse.WriteString(authRetries.ToString());
								xmlAgentResponse.WriteEndElement();

								xmlAgentResponse.Flush();
								xmlAgentResponse.Close();
							}
						}
					}
				}
				else
				{
					// write exception

					LogException(new Exception("Invalid payload"), deviceid, "Warning", "1900", "Invalid payload", deviceName, udid);

					// send back 403 Forbidden response

					Response.Clear();

					Response.ContentType = "text/xml";
					UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
					Response.ContentEncoding = utf8WOBOM;
					Response.BufferOutput = true;

					Response.StatusCode = 403;

					using (Stream output = Response.OutputStream)
					using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
					{
						XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
						// This reply also sets reset to yes, unlike the 'Invalid payload' reply
						// written in the parse catch.
						xmlAgentResponse.WriteStartElement("reset");
						xmlAgentResponse.WriteString("yes");
						xmlAgentResponse.WriteEndElement();
						xmlAgentResponse.WriteStartElement("reason");
						xmlAgentResponse.WriteString("Invalid payload");
						xmlAgentResponse.WriteEndElement();

						xmlAgentResponse.Flush();
						xmlAgentResponse.Close();
					}
				}
			}
			else if (Request.RequestType.ToString().ToUpper() == "GET")
			{
				// send OK response

				Response.Clear();

				Response.ContentType = "text/xml";
				UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
				Response.ContentEncoding = utf8WOBOM;
				Response.BufferOutput = true;

				// GET needs no payload or authentication and answers 200 with result success.
				Response.StatusCode = 200;

				using (Stream output = Response.OutputStream)
				using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
				{

					XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
					xmlAgentResponse.WriteStartElement("result");
					xmlAgentResponse.WriteString("success");
					xmlAgentResponse.WriteEndElement();

					xmlAgentResponse.Flush();
					xmlAgentResponse.Close();
				}
			}
			else
			{
				// write exception

				LogException(new Exception("Invalid message"), deviceid, "Warning", "1900", "Invalid message", deviceName, udid);

				// send back 403 Forbidden response

				Response.Clear();

				Response.ContentType = "text/xml";
				UTF8Encoding utf8WOBOM = new UTF8Encoding(false);
				Response.ContentEncoding = utf8WOBOM;
				Response.BufferOutput = true;

				Response.StatusCode = 403;

				using (Stream output = Response.OutputStream)
				using (TextWriter writer = new StreamWriter(output, utf8WOBOM))
				{

					XmlTextWriter xmlAgentResponse = new XmlTextWriter(writer);
					// Any method other than POST or GET is logged and refused with 403 and a
					// reset.
					xmlAgentResponse.WriteStartElement("reset");
					xmlAgentResponse.WriteString("yes");
					xmlAgentResponse.WriteEndElement();
					xmlAgentResponse.WriteStartElement("reason");
					xmlAgentResponse.WriteString("Invalid message");
					xmlAgentResponse.WriteEndElement();

					xmlAgentResponse.Flush();
					xmlAgentResponse.Close();
				}
			}


		}

		/// <summary>
		/// Authenticate AD user credential
		/// </summary>
		/// <returns>bool</returns>
		public bool CyviViaAuthenticateADUser(string domain, string username, string password)
		{
			// Returns true whenever the GET completes with a success status, whatever the body
			// says, and false on any exception; HttpWebRequest throws WebException for error
			// statuses such as 401, so rejected credentials end as false.
			try
			{
				string coreServer = GetCoreServerName();
				// The host comes from the registry through GetCoreServerName; when that is empty
				// the URL has no host, creating the request throws, and the method returns false.
				string targetUrl = @"https://" + coreServer + "/cyvivia/Mobility/MobileWebService.svc/WindowsAuthSvc";

				HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(targetUrl);
				webReq.Method = "GET";

				// Every request is routed through a proxy on the loopback address at port 9592.
				WebProxy myProxy = new WebProxy("127.0.0.1", 9592);
				webReq.Proxy = myProxy;

				NetworkCredential networkCredential = new NetworkCredential();
				networkCredential.Domain = domain;
				networkCredential.UserName = username;
				networkCredential.Password = password;

				// This sets a process-wide callback: from here on every HttpWebRequest in the
				// application accepts a server certificate only when SslPolicyErrors is None.
				ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
				CredentialCache nccCache = new CredentialCache();
				// The credential is bound to this exact URL and the NTLM scheme, so it is offered
				// only when the server asks for NTLM at this address.
				nccCache.Add(new Uri(targetUrl), "NTLM", networkCredential);
				webReq.Credentials = nccCache;

				HttpWebResponse httpWebResponse = (HttpWebResponse)webReq.GetResponse();
				Stream stream = httpWebResponse.GetResponseStream();
				StreamReader reader = new StreamReader(stream);
				string xmlRes = reader.ReadToEnd();

				Console.WriteLine(String.Format("Got back: {0}", xmlRes));

				reader.Close();
				stream.Close();
				httpWebResponse.Close();

			}
			catch (Exception ex)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Get Management Server computer name from registry
		/// </summary>
		/// <returns>Management Server computer name as string</returns>
		public static string GetCoreServerName()
		{

			// Reads the CoreServer string value from the native registry view first and the
			// Wow6432Node view second, returning an empty string when neither yields a value.
			string coreServer = String.Empty;
			string ldwmCoreServerRegValue = String.Empty;

			#region read "LDWM" :: "CoreServer"
			try
			{
				// Registry.GetValue returns null when the key is missing, or the null default when
				// the value is absent, which triggers the second lookup. A non-string value makes
				// the cast throw; the catch then leaves String.Empty, which is not null, so the
				// second path is skipped and the result is empty.
				ldwmCoreServerRegValue = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Intel\\CyviVia\\LDWM", "CoreServer", null);
			}
			catch
			{ ; }
			if (ldwmCoreServerRegValue == null)
			{
				try
				{
					ldwmCoreServerRegValue = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Intel\\CyviVia\\LDWM", "CoreServer", null);
				}
				catch (Exception sqle) { ; }
			}
			if (ldwmCoreServerRegValue != null)
			{
				coreServer = ldwmCoreServerRegValue;
			}
			#endregion read "LDWM" :: "CoreServer"

			return coreServer;
		}


		/// <summary>
		/// Provides a remote certificate validation procedure for HttpWebRequest instance.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="certificate"></param>
		/// <param name="chain"></param>
		/// <param name="sslPolicyErrors"></param>
		/// <returns></returns>
		private static bool MyRemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// Accepts a certificate only when the chain, name and availability checks all passed;
			// any SslPolicyErrors flag rejects it and the request fails.
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}


		/// <summary>
		/// Authenticate AD user credential
		/// </summary>
		/// <returns>bool</returns>
		public bool AuthenticateADUser(string domain, string username, string password)
		{
			string DomainName = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-DomainName"];
			string DomainExtension = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-DomainExtension"];

			// build user string
			string userString = username + "@" + DomainName + "." + DomainExtension;

			// get ldap server - if a server is not specified, use localhost

			string sLdapServer = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-ActiveDirectoryServer"];

			// Only a missing key falls back to localhost; an empty value is kept as it is.
			if (sLdapServer == null)
			{
				sLdapServer = "localhost";
			}

			string sDomainName = "DC=" + DomainName + ",DC=" + DomainExtension;

			string sUserContainer = "CN=" + System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-LDAPUserContainer"];

			string sADPath = "LDAP://" + sLdapServer + "/" + sUserContainer + ";" + sDomainName;

			// AuthenticationTypes.None requests a plain bind with the given user and password.
			AuthenticationTypes atype = AuthenticationTypes.None;

			try
			{
				DirectoryEntry entry = new System.DirectoryServices.DirectoryEntry(sADPath, 
					userString, 
					password,
					atype);

				// DirectoryEntry binds lazily; reading NativeObject forces the bind, which throws
				// when the server rejects the credentials, so reaching the return means the bind
				// succeeded.
				object nativeObject = entry.NativeObject;

				return true;
			}
			catch (Exception ex)
			{
				// The log text includes the user string and LDAP path but not the password.
				LogException(ex, deviceid, "Warning", "1900", "AuthenticateADUser User: " + userString + " Server: " + sADPath, deviceName, udid);

				return false;
			}
		}

		/// <summary>
		/// Authenticate AD user credential
		/// </summary>
		/// <returns>bool</returns>
		public bool AuthenticateADUserEX(string domain, string userName, string password)
		{
			bool isUser = true;
			domain = null;

			return isUser;
		}

		#region Get Attribute Methods
		/// <summary>
		/// Collects the values of a multi-valued attribute of a directory object
		/// </summary>
		/// <param name="attributeName"></param>
		/// <param name="objectDn"></param>
		/// <param name="valuesCollection"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		public ArrayList AttributeValuesMultiString(string attributeName, string objectDn, ArrayList valuesCollection, bool recursive)
		{
			// Fills valuesCollection with the first RDN value of each DN held in attributeName,
			// following each new DN recursively when asked, and returns the same list it was
			// given.
			DirectoryEntry ent = null;
			try
			{
				ent = new DirectoryEntry(objectDn);

				PropertyValueCollection ValueCollection = ent.Properties[attributeName];

				IEnumerator enumerator = ValueCollection.GetEnumerator();

				int iFirstEqual = 0; // used to determine "objectClass", instead of "objectCategory"
				int iFirstComma = 0;
				string sExtChar = string.Empty;

				while (enumerator.MoveNext())
				{
					if (enumerator.Current != null)
					{
						// For 'CN=Sales,OU=Groups,DC=corp' the '=' is at 2 and the ',' at 8, so
						// Substring(3, 5) gives 'Sales'; both searches start at index 1. A value
						// with no comma makes the length negative, Substring throws, and the catch
						// stops the scan of this entry with what was collected so far.
						iFirstEqual = enumerator.Current.ToString().IndexOf("=", 1);
						iFirstComma = enumerator.Current.ToString().IndexOf(",", 1);
						sExtChar = enumerator.Current.ToString().Substring(iFirstEqual + 1, iFirstComma - iFirstEqual - 1);
						// The Contains check both removes duplicates and ends recursion on groups
						// already seen, so cyclic nesting cannot loop forever. Matching is by the
						// extracted name, so two groups with the same CN in different containers
						// count as one and only the first is followed.
						if (!valuesCollection.Contains(sExtChar))
						{
							valuesCollection.Add(sExtChar);
							if (recursive)
							{
								// Recursion reads the same attribute on the group object itself,
								// such as the group's own memberOf, to collect its parent groups.
								AttributeValuesMultiString(attributeName, "LDAP://" + enumerator.Current.ToString(), valuesCollection, true);
							}
						}
					}
				}

				ent.Close();
				ent.Dispose();
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed; the caller still gets the list as far as it was
				// filled.
				LogException(e, deviceid, "Warning", "1900", "(AttributeValuesMultiString)Invalid User: " + objectDn, deviceName, udid);
			}
			finally
			{
				if (ent != null)
					ent.Dispose();
			}
			return valuesCollection;
		}

		/// <summary>
		/// Get an AD user's group membership (memberOf attribute)
		/// </summary>
		/// <param name="userDn">User's distinguished name</param>
		/// <param name="recursive">Extend to grandparent groups</param>
		/// <returns>Arraylist of group names as strings</returns>
		public ArrayList GetADGroups(string userDn, bool recursive)
		{
			ArrayList groupList = new ArrayList();

			try
			{
				// Starts from a new empty list; null comes back only if AttributeValuesMultiString
				// throws outside its own catch.
				return (AttributeValuesMultiString("memberOf", userDn, groupList, recursive));
			}
			catch (Exception e)
			{
				LogException(e, deviceid, "Warning", "1900", "(GetADGroups)Invalid User: " + userDn, deviceName, udid);
				return null;
			}
		}

		/// <summary>
		/// Validate if user is a member of one of the configured report groups
		/// </summary>
		/// <returns>bool</returns>
		private bool ValidUser(string uid)
		{
			// Return True if No Group is Checked, or
			// Return True if member is in an AD security group (valid users only)
			bool isValidUser = false;
			// A pipe-separated list of group names such as 'Sales|IT'; when it is missing or empty
			// every user is valid.
			string securityGroups = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSReportGroups"];

			string DomainName = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-DomainName"];

			if (!string.IsNullOrEmpty(securityGroups))
			{
				try
				{
					// Parse Security Groups..
					string[] reportGroups = securityGroups.Split('|');

					// Get all user's ancestor AD Groups from memberOf attribute
					ArrayList sList = new ArrayList();

					// Searches from the root named by the DomainName setting for the account whose
					// sAMAccountName equals uid, escaped so that '*' or parentheses in the name
					// are matched literally.
					using (DirectoryEntry parent = new DirectoryEntry("LDAP://" + DomainName))
					{
						using (DirectorySearcher search = new DirectorySearcher(parent))
						{
							search.Filter = "(sAMAccountName=" + EscapeLdapFilterValue(uid) + ")";
							search.PropertiesToLoad.Add("distinguishedname");
							// FindOne returns null when no account matches; the property access
							// then throws and the catch reports the user as invalid.
							SearchResult sr = search.FindOne();
							ResultPropertyValueCollection user = sr.Properties["distinguishedname"];
							string userDN = user[0].ToString();
							// The distinguished name is turned back into an LDAP path to collect
							// every group the user belongs to, including groups of groups.
							sList = GetADGroups("LDAP://" + userDN, true);
						}
					}

					// See If User DN memberOf List Contains Group
					foreach (string reportGroup in reportGroups)
					{
						// ArrayList.Contains uses string equality, so a configured name must match
						// the group's CN exactly, case included: 'IT' matches 'CN=IT,...' but 'it'
						// does not.
						if (sList.Contains(reportGroup))
						{
							isValidUser = true;
							break;
						}
					}

				}
				catch (Exception groupException)
				{
					// Any directory failure, including a null group list, rejects the user.
					LogException(groupException, deviceid, "Warning", "1900", "(ValidUser)Invalid User: " + uid + "," + DomainName, deviceName, udid);

					return (isValidUser = false);
				}
			}
			else
			{
				isValidUser = true;
			}

			return isValidUser;
		}

		/// <summary>
		/// Escapes the special characters of a value used in an LDAP search filter
		/// </summary>
		private static string EscapeLdapFilterValue(string value)
		{
			if (value == null)
				return value;

			StringBuilder escaped = new StringBuilder();
			foreach (char c in value)
			{
				// Each of the five filter specials becomes a backslash and two hex digits, so
				// 'a*b(c)' becomes 'a\2ab\28c\29'; every other character passes through.
				switch (c)
				{
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(c); break;
				}
			}
			return escaped.ToString();
		}

		/// <summary>
		/// Determine agent status
		/// </summary>
		/// <returns>int value of enrollment status</returns>
		private int AgentStatus(string deviceid)
		{
			int isAgentEnrolled = 1;
			return isAgentEnrolled;
		}

		/// <summary>
		/// Determine if device is MDM registered
		/// </summary>
		/// <returns>bool</returns>
		private bool isMdmRegistered(string deviceid)
		{
			bool isMdmRegistered = false;
			return isMdmRegistered;
		}

		/// <summary>
		/// Validate if device type is allowed to enroll
		/// </summary>
		/// <returns>bool</returns>
		private bool ValidDevice(string deviceType)
		{
			bool isValidDevice = true;
			try
			{
				string nonApprovedPlatforms = System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSNonApprovedPlatforms"];
				// A missing setting makes Split throw on null and the catch keeps the device
				// valid. Otherwise the pipe-separated entries are compared by exact,
				// case-sensitive equality: with 'A|B', device type 'B' is refused and 'b' is not.
				string[] deviceTypeList = nonApprovedPlatforms.Split('|');

				// get forbidden device list into array
				for (int i = 0; i < deviceTypeList.Length; i++)
				{
					if (deviceTypeList[i] == deviceType)
					{
						isValidDevice = false;
						break;
					}
				}
			}
			catch
			{
				isValidDevice = true;
			}
			return isValidDevice;
		}


		/// <summary>
		/// Validate if os version is allowed to enroll
		/// </summary>
		/// <returns>bool</returns>
		private bool ValidOS(string version)
		{
			bool isValid = true;
			try
			{
				// A missing or malformed minimum version throws and leaves the OS valid.
				System.Version minimumOSVerion = new System.Version(System.Configuration.ConfigurationManager.AppSettings["WELVAVEX-iOSMinimumOSVersion"]);

				// check if the version is a number - emulators add letters such as 'R'
				if (!IsNumber(version))
				{
					// Letters are stripped when the version is not a plain integer, so '8.1R'
					// becomes '8.1'.
					version = System.Text.RegularExpressions.Regex.Replace(version, "[a-zA-Z]", "");
				}

				// System.Version needs at least major and minor parts: '7' passes IsNumber but
				// throws here, and the catch accepts it. '6.1.3' against a minimum of '7.0'
				// compares major 6 below 7 and is refused.
				System.Version osVersion = new System.Version(version);

				if (osVersion >= minimumOSVerion)
					isValid = true;
				else
					isValid = false;
			}
			catch
			{
				isValid = true;
			}
			return isValid;
		}

		/// <summary>
		/// Retrieve the current agent token stored in DB by deviceID
		/// </summary>
		/// <returns>string value of cookie</returns>
		private string GetCurrentCookie(string deviceid)
		{
			string sConnString = null;
			VistaDBConnection cnnAthena = null;
			VistaDBCommand cmdAthena = null;
			string hash = null;

			Log(LogLevel.Trace, "IN GetCurrentCookie(String deviceid).");

			// Returns null for an empty device id, a missing connection string, no matching row or
			// any database error, so callers cannot tell these cases apart.
			if (!String.IsNullOrEmpty(deviceid))
			{
				sConnString = this.GetDBConnectionString();
				if (null == sConnString)
				{
					this.logger.Warn("GetCurrentCookie(String deviceid): (ConnectionString == null).");
				}
				else
				{
					try
					{
						this.logger.Trace("Android Enrollment GetCurrentCookie() Open : " + deviceid);

						cnnAthena = new VistaDBConnection(sConnString);
						cnnAthena.Open();
						cmdAthena = new VistaDBCommand();

						cmdAthena.Connection = cnnAthena;
						cmdAthena.CommandText = "SELECT AuthToken FROM Device WHERE DeviceID=@deviceid";
						cmdAthena.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
						cmdAthena.Parameters["@DeviceID"].Value = deviceid;

						// ExecuteScalar yields null when no row exists; a NULL AuthToken comes
						// back as DBNull, the cast throws, and the catch returns null.
						hash = (string)cmdAthena.ExecuteScalar();
					}
					catch (VistaDBDataTableException dbex)
					{
						LogException(NLog.LogLevel.Error, String.Format("GetCurrentCookie(DeviceID[{0}]) : DBException.", deviceid), (Exception)dbex);
						hash = null;
					}
					catch (Exception ex)
					{
						LogException(NLog.LogLevel.Error, String.Format("GetCurrentCookie(DeviceID[{0}]) : Exception.", deviceid), ex);
						hash = null;
					}
					finally
					{
						if (cmdAthena != null)
						{
							cmdAthena.Dispose();
							cmdAthena = null;
						}
						if (cnnAthena != null)
						{
							cnnAthena.Close();
							cnnAthena.Dispose();
							cnnAthena = null;
						}

						this.logger.Trace("Android Enrollment GetCurrentCookie() Close : " + deviceid);
					}
				}
			}

			return hash;
		}

		/// <summary>
		/// Store the current agent token in DB by DeviceID
		/// </summary>
		private void SaveCookie(string deviceid, string token)
		{
			string sConnString = null;
			VistaDBConnection cnnAthena = null;
			VistaDBCommand cmdAthena = null;
			int saveQuery = -1;
			int result = -1;

			try
			{
				const int MAX_DB_INPUT_STRING_LEN = 100;
				const int MAX_DB_INPUT_STRING_LEN_AUTH_HASH = 256;


				this.logger.Trace("iOS Enrollment SaveCookie() Open : " + deviceid);

				sConnString = this.GetDBConnectionString();
				cnnAthena = new VistaDBConnection(sConnString);
				cnnAthena.Open();
				cmdAthena = new VistaDBCommand();

				// Upserts only AuthToken for the device id, leaving other columns of an existing
				// row untouched; failures are logged and not reported to the caller.
				cmdAthena.Connection = cnnAthena;

				// get insert or update SQL for athena

				// check if [DeviceID] exists for update : else insert

				cmdAthena.CommandText = @"IF NOT EXISTS (SELECT [DeviceID] FROM [Device] WHERE [DeviceID] = @DeviceID) " +
					"INSERT INTO [Device] ([DeviceID], [AuthToken]) VALUES (@DeviceID, @AuthToken) ELSE " +
					"UPDATE [Device] SET [AuthToken] = @AuthToken WHERE [DeviceID] = @DeviceID";

				cmdAthena.Parameters.Add("@DeviceID", VistaDBType.NVarChar, MAX_DB_INPUT_STRING_LEN);
				cmdAthena.Parameters.Add("@AuthToken", VistaDBType.NVarChar, MAX_DB_INPUT_STRING_LEN_AUTH_HASH);

				cmdAthena.Parameters["@DeviceID"].Value = deviceid;
				cmdAthena.Parameters["@AuthToken"].Value = token;

				saveQuery = cmdAthena.ExecuteNonQuery();
				result = saveQuery;

			}
			catch (VistaDBDataTableException dbex)
			{
				LogException(NLog.LogLevel.Error, String.Format("SaveCookie(DeviceID[{0}]) : DBException.", deviceid), (Exception)dbex);
				result = -2;
			}
			catch (Exception ex)
			{
				LogException(NLog.LogLevel.Error, String.Format("SaveCookie(DeviceID[{0}]) : Exception.", deviceid), ex);
				result = -3;
			}
			finally
			{
				if (cmdAthena != null)
				{
					cmdAthena.Dispose();
					cmdAthena = null;
				}
				if (cnnAthena != null)
				{
					cnnAthena.Close();
					cnnAthena.Dispose();
					cnnAthena = null;
				}

				this.logger.Trace("iOS Enrollment SaveCookie() Close : " + deviceid);
			}
		}

		/// <summary>
		/// Determines whether value is numeric
		/// </summary>
		/// <returns>bool</returns>
		private static bool IsNumber(string value)
		{
			int number;
			// True only for text int.TryParse accepts, such as '7' or ' -7'; '7.0' and values
			// beyond the Int32 range give false.
			return int.TryParse(value, out number);
		}

		/// <summary>
		/// Removes braces and quotes and escapes ampersands
		/// </summary>
		public static string RemoveQuotes(string quotedString)
		{
			// Strips every brace and double quote, then escapes '&', so '{"a&b"}' becomes
			// 'a&amp;b'.
			string bareString = quotedString.Replace("{", "");
			bareString = bareString.Replace("}", "");
			bareString = bareString.Replace("\"", "");
			bareString = bareString.Replace("&", "&amp;");
			return bareString;
		}

		/// <summary>
		/// Escapes ampersands
		/// </summary>
		public static string RemoveAmp(string quotedString)
		{
			// Escapes every '&' with no check for existing entities, so '&amp;' becomes
			// '&amp;amp;'.
			string bareString = quotedString.Replace("&", "&amp;");

			return bareString;
		}


		/// <summary>
		/// Removes special characters from string
		/// </summary>
		private string CleanXmlString(string s)
		{
			// clean the string before parsing

			if (_Regex.IsMatch(s))
			{
				// Each disallowed code unit is replaced by one '?', so the string keeps its
				// length.
				s = _Regex.Replace(s, "?");
			}

			return s;
		}

		/// <summary>
		/// Writes the device payload as a child element, leaving out status elements
		/// </summary>
		private static void WriteInventoryPayload(XmlWriter writer, string payload)
		{
			// Parses the already cleaned payload a second time with external resolution off; a
			// parse failure here propagates to the inventory catch in Page_Load, which records -3.
			XmlDocument payloadDoc = new XmlDocument();
			payloadDoc.XmlResolver = null;
			payloadDoc.LoadXml(payload);

			// GetElementsByTagName returns a live list that shrinks as nodes are removed, so the
			// matches are copied first; removing from last to first takes nested status elements
			// out before their ancestors.
			ArrayList statusNodes = new ArrayList();
			foreach (XmlNode node in payloadDoc.GetElementsByTagName("status"))
			{
				statusNodes.Add(node);
			}
			for (int i = statusNodes.Count - 1; i >= 0; i--)
			{
				XmlNode node = (XmlNode)statusNodes[i];
				if (node.ParentNode != null)
					node.ParentNode.RemoveChild(node);
			}

			// Only the root element is written, so the payload's XML declaration and any comments
			// or processing instructions outside the root are left out.
			if (payloadDoc.DocumentElement != null)
				payloadDoc.DocumentElement.WriteTo(writer);
		}

		/// <summary>
		/// Converts a string from Hex string to Int string
		/// </summary>
		private string convertHexToIntString(string hexVal)
		{
			int result = 0;

			try
			{
				// 'ff' gives '255', and 'FFFFFFFF' gives '-1' because hex input fills the 32 bits
				// directly; invalid or longer input leaves 0, so the result is '0'.
				result = int.Parse(hexVal, System.Globalization.NumberStyles.HexNumber);
			}
			catch
			{
				// nothing to do
			}

			return result.ToString();
		}

		/// <summary>
		/// Return true if userHostName does NOT equal the local machine name for database connection
		/// </summary>
		private bool IsMachineName(string userHostIp, string userHostName)
		{
			string MachineName = userHostName;

			// Drops a port suffix first, so 'host:8080' becomes 'host'. The result is false when
			// the name equals the client IP or is 'localhost' and true otherwise; for an IPv6
			// address the cut at the first colon keeps only its first group.
			if (userHostName.IndexOf(":") > -1)
			{
				MachineName = userHostName.Substring(0, userHostName.IndexOf(":"));
			}

			if (MachineName == userHostIp)
				return false;
			else if (MachineName == "localhost")
				return false;
			else
				return true;
		}

		#endregion Get Attribute Methods

		public void Log(NLog.LogLevel level, string message, params object[] args)
		{
			if (logger != null)
			{
				// Passes args through to NLog, which uses them to format message.
				logger.Log(level, message, args);
			}
		}

		public void LogException(NLog.LogLevel level, string message, Exception exception)
		{
			if (logger != null)
			{
				logger.LogException(level, message, exception);
			}
		}

		/// <summary>
		/// Log event to windows application event log
		/// </summary>
		private void LogException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr)
		{
			// The event log entry is written only when the LogEvent setting parses as true, and a
			// missing key gives false; the notification at the end is sent either way.
			if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
			{
				EventLog log = new EventLog();
				log.Source = "CyviVia Mobile Management Service";

				// Callers pass the udid as the last argument, which is printed under the UDID
				// label; the entry holds Device, Name and UDID lines, then the description and the
				// exception message.
				string msg = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf + description + " : " + ex.Message;

				// eventid is text such as '1900' or '2900' converted to the numeric event id; type
				// 'Error' selects the error level and any other value a warning.
				if (type == "Error")
					log.WriteEntry(msg, EventLogEntryType.Error, Convert.ToInt32(eventid));
				else
					log.WriteEntry(msg, EventLogEntryType.Warning, Convert.ToInt32(eventid));
			}
			SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
		}

		/// <summary>
		/// Log event to windows application event log - extended
		/// </summary>
		private void LogSqlException(SqlException sqlex, string device, string type, string eventid, string description, string deviceName, string ipAddr)
		{
			string msg = "";

			if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
			{
				EventLog log = new EventLog();
				log.Source = "CyviVia Mobile Management Service";

				msg = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf +
					description + " -> Number : " + sqlex.Number + " (" + sqlex.Message + ")";
				if (type == "Error")
					log.WriteEntry(msg, EventLogEntryType.Error, Convert.ToInt32(eventid));
				else
					log.WriteEntry(msg, EventLogEntryType.Warning, Convert.ToInt32(eventid));

				// After the summary entry, each SqlError in the exception gets its own entry with
				// no event id.
				foreach (SqlError sqler in sqlex.Errors)
				{
					msg = "Message: " + sqler.Message + " Number: " + sqler.Number + " Procedure: " + sqler.Procedure +
						" Server: " + sqler.Server + " Source: " + sqler.Source + " State: " + sqler.State +
						" Severity: " + sqler.Class + " LineNumber: " + sqler.LineNumber + " Device: " + device + crlf;

					if (type == "Error")
						log.WriteEntry(msg, EventLogEntryType.Error);
					else
						log.WriteEntry(msg, EventLogEntryType.Warning);
				}
			}
			SendNotification(sqlex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
		}

		/// <summary>
		/// Send error notification to email address
		/// </summary>
		private void SendNotification(string msg, string element, string device)
		{
			try
			{
				// A missing EmailNotify key is null, which passes this comparison; the MailAddress
				// constructor then throws and the catch below handles it like any failed send.
				if (System.Configuration.ConfigurationManager.AppSettings["EmailNotify"] != "")
				{
					System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(System.Configuration.ConfigurationManager.AppSettings["EmailNotify"]);
					System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress(@"notifications@mailhost.example");
					System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage(from, to);

					email.Subject = "Athena Error";

					// The body is HTML: the message, an arrow, the element text, then the device
					// lines that callers join with <br>.
					String body = "<strong>Athena Error</strong><br>" + msg + " -> " + element + "<p><strong>Device</strong><br>" + device;

					System.Net.Mail.AlternateView htmlView;
					// The body goes out only as a text/html alternate view; the message has no
					// plain-text body.
					htmlView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(body, null, "text/html");
					email.AlternateViews.Add(htmlView);

					System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpServer"]);
					smtp.Send(email);
				}
			}
			catch
			{
				// log if email send failed

				if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
				{
					// A failed send is recorded as a warning under a different event source from
					// LogException's, and only when LogEvent is true.
					EventLog log = new EventLog();
					log.Source = "Athena";

					string msgEmail = "Error : SMTP Notification unable to be processed. \r\n" + msg + " -> " + element + " Device: " + device;

					log.WriteEntry(msgEmail, EventLogEntryType.Warning);
				}
			}
		}

		/// <summary>
		/// Initialize the page's basic properties
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so that Page_Load is attached to the
			// Load event before the page lifecycle raises it.
			base.OnInit(e);
		}

		/// <summary>
		/// Initializes the child controls
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Retrieve the database connect string from web.config
		/// </summary>
		/// <returns>string value</returns>
		public string GetDBConnectionString()
		{
			String connString = null;

			try
			{
				// The connection string is read from appSettings, not connectionStrings; a missing
				// key returns null, which the finally block logs and the method returns.
				connString = System.Configuration.ConfigurationManager.AppSettings["Inventory-SqlConnectionString"];

			}
			catch (System.Configuration.ConfigurationErrorsException cfgex)
			{
				LogException(NLog.LogLevel.Error, String.Format("GetDBConnectionString() : ConfigurationErrorsException."), (Exception)cfgex);

			}
			catch (Exception ex)
			{
				LogException(NLog.LogLevel.Error, String.Format("GetDBConnectionString() : Exception."), ex);

			}
			finally
			{

				if (null == connString)
				{
					Log(NLog.LogLevel.Error, "GetDBConnectionString() : ConfigurationManager.AppSettings['Inventory-SQLConnectionString'] was not found in WebConfig.");
				}
			}

			return connString;
		}
		
		private string GetManagementPoint()
		{
			string sReturn = string.Empty;
			try
			{
				sReturn = Environment.MachineName;
				string sDnsSuffix = GetDnsSuffix();
				// Machine name plus suffix, so 'SRV1' with setting 'corp.local' gives
				// 'SRV1.corp.local'; with no suffix the bare machine name is returned.
				if (sDnsSuffix.Length > 0) sReturn += sDnsSuffix;
			}
			catch { ; }
			return sReturn;
		}

		private string GetDnsSuffix()
		{
			string sReturn = string.Empty;
			try
			{
				// A missing key makes ToString throw on null, and the empty catch leaves an empty
				// suffix.
				sReturn = ConfigurationManager.AppSettings["DnsSuffix"].ToString();
			}
			catch { ; }
			if (sReturn.Length > 0)
			{
				sReturn = "." + sReturn;
			}
			return sReturn;
		}
	}
}
