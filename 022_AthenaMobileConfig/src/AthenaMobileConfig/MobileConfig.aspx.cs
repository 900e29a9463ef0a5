/*
 * Builds and serves an iOS MDM enrollment profile as a configuration-profile download. Page_Load
 * gets enrollment settings through the MDM web API caller and creates a root general payload. It
 * adds an MDM payload filled from those settings and the configured server URL. It then adds the
 * identity credential and each extra payload: each blob is decrypted if it is not plain XML,
 * deserialized by its PayloadType in ConvertContentDetail, and normalized. The finished tree is
 * written to the response as XML. The configuration and SQL helpers each read one source and
 * return empty or false on failure instead of throwing.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;


namespace AthenaMobileConfig
{
	/// <summary>
	/// This class creates the iOS MDM enrollment Profile
	/// </summary>
	public partial class MobileConfig : System.Web.UI.Page
	{
		/// <summary>
		/// One logger per class, shared by every method here for trace, debug and error output.
		/// </summary>
		private NLog.Logger m_logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// iOS hands a response with this content type to the profile installer instead of showing
		/// it as a page, so it must be set before the body is written.
		/// </summary>
		private const string MOBILECONFIG_MIMETYPE = "application/x-apple-aspen-config";

		#region private member variables for MDM profile info
		/// <summary>
		/// These fields are set only by GetMdmProfileInfo, one column each, and stay null or false
		/// until a row has been read.
		/// </summary>
		private string m_MDMProfileIdentifier;
		private string m_MDMCryptCredUUID;
		private string m_MDMPushCertSubj;
		private bool m_MDMUseDevAPNS;
		#endregion

		/// <summary>
		/// A blob that starts with '&lt;', ends with '&gt;' and contains "xmlns=" is taken to be
		/// plain XML and returned as is. Anything else goes to StringEncryption.Decrypt, which
		/// base64-decodes it and decrypts it to a UTF-8 string. For example, "&lt;X xmlns=...&gt;"
		/// is returned unchanged, but the same text with a leading space fails the check and is
		/// decrypted. Decrypt throws on text that is not base64, and nothing here catches that. A
		/// null blob throws at StartsWith.
		/// </summary>
		private string GetDecryptedPayloadBlob(string payloadblob)
		{
			// All three tests must hold. Text with '<' and '>' but no "xmlns=" is still sent for
			// decryption.
			if(payloadblob.StartsWith("<") && payloadblob.EndsWith(">") && payloadblob.Contains("xmlns="))
			{
				//this one isn't encrypted
				return payloadblob;
			}

			return Selmelin.StringEncryption.Decrypt(payloadblob);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			m_logger.Trace("MobileConfig.Page_Load enter");
			// Discards anything already buffered so the body holds only the profile XML.
			Response.Clear();
			Response.ContentType = MOBILECONFIG_MIMETYPE;
			m_logger.Trace("contenttype set to {0}", MOBILECONFIG_MIMETYPE);

			// Yields an empty string, never null, when the query string has no udid. The value is
			// only logged here.
			string udid = GetUDIDQueryString();
			m_logger.Debug("UDID: {0}", udid);

			Mobile.MDMSecureClient.Caller mdmWebApiCaller = Mobile.MDMSecureClient.Caller.GetCaller();

			// Every setting used below comes from this one object: name, description,
			// organization, push subject, development flag, credential UUID, credential payload
			// and the list of extra payloads.
			Mobile.Public.Profiles.iOSEnrollmentSettings enrollmentSettings = mdmWebApiCaller.MDMEnrollmentSettings(0);

			//create the root payload and load the header info
			SolraNor.GeneralPayload generalPayload = new SolraNor.GeneralPayload();
			generalPayload.PayloadDisplayName = enrollmentSettings.Name;
			generalPayload.PayloadDescription = enrollmentSettings.Description;
			generalPayload.PayloadIdentifier = "com.cyvivia.mdm.enrollment";
			generalPayload.PayloadOrganization = enrollmentSettings.Organization;
			// A fixed constant, so every generated profile carries the same root UUID whatever the
			// settings or udid.
			generalPayload.PayloadUUID = "8BA5CAF6-FDD2-46A8-BC1A-7C6972017AF7";

			//create the main MDM Payload settings
			SolraNor.MobileDeviceManagementPayload mdmSettingsPayload = new SolraNor.MobileDeviceManagementPayload();
			// Also fixed. The identifier on the following lines is built from it, so changing it
			// changes that identifier too.
			mdmSettingsPayload.PayloadUUID = "a3d982c8-5e38-454d-9839-0957dfa62a9d";
			mdmSettingsPayload.PayloadVersion = 1;
			mdmSettingsPayload.PayloadOrganization = enrollmentSettings.Organization;
			// The identifier is a fixed prefix followed by this payload's UUID, so the two stay in
			// step.
			mdmSettingsPayload.PayloadIdentifier = "com.cyvivia.mdm." + mdmSettingsPayload.PayloadUUID;
			mdmSettingsPayload.PayloadDisplayName = "MDM";
			mdmSettingsPayload.PayloadDescription = "Mobile Device Management";

			//get the MDM Url and store in the payload.
			string mdmUrl = GetMDMUrl();
			// GetMDMUrl returns an empty string when the MDMUrl setting is missing. In that case
			// ServerURL below is empty and the profile is still produced.
			m_logger.Debug("MDM Url: " + mdmUrl);

			//setup the other required properties for payload.
			mdmSettingsPayload.Applications = true;
			mdmSettingsPayload.ChangePassword = true;
			// Left empty, so no separate check-in URL is given apart from ServerURL.
			mdmSettingsPayload.CheckInURL = "";
			mdmSettingsPayload.General = true;
			mdmSettingsPayload.Network = true;
			mdmSettingsPayload.QueryConfigurationProfiles = true;
			mdmSettingsPayload.QueryProvisioningProfiles = true;
			mdmSettingsPayload.RemoteWipe = true;
			mdmSettingsPayload.Restriction = true;
			mdmSettingsPayload.Security = true;
			mdmSettingsPayload.ServerURL = mdmUrl;
			mdmSettingsPayload.SignMessage = false;
			// The push topic is taken from the certificate subject held in the enrollment
			// settings.
			mdmSettingsPayload.Topic = enrollmentSettings.PushCertSubject;
			// Copied from the settings; it selects whether the development push environment is
			// used.
			mdmSettingsPayload.UseDevelopmentAPNS = enrollmentSettings.UseDevAPNS;
			mdmSettingsPayload.AddRemoveConfigurationProfiles = true;
			mdmSettingsPayload.AddRemoveProvisioningProfiles = true;
			// In the MDM payload format this UUID names the payload in the same profile that
			// supplies the device identity. The credential payload added below carries its own
			// UUID from CryptoCredentialPayload.
			mdmSettingsPayload.IdentityCertificateUUID = enrollmentSettings.CryptoCredentialUUID;

			//add the MDM payload to the parent payload
			generalPayload.AddPayload(mdmSettingsPayload);

			//build the identity credential payload
			Selmelin.MDM.Service.IOSProfileItem credProfileItem = new Selmelin.MDM.Service.IOSProfileItem();
			// Decryption runs before any other field is copied, so a bad blob raises an exception
			// here and no profile is written.
			credProfileItem.PayloadBlob = GetDecryptedPayloadBlob(enrollmentSettings.CryptoCredentialPayload.PayloadBlob);

			credProfileItem.PayloadDisplayName = enrollmentSettings.CryptoCredentialPayload.PayloadDisplayName;
			credProfileItem.PayloadIdentifier = enrollmentSettings.CryptoCredentialPayload.PayloadIdentifier;
			credProfileItem.PayloadType = enrollmentSettings.CryptoCredentialPayload.PayloadType;
			credProfileItem.PayloadUUID = enrollmentSettings.CryptoCredentialPayload.PayloadUUID;

			// Returns null for an unrecognized PayloadType or when deserialization fails. The
			// profile is then sent without the credential, and only the log records it.
			SolraNor.BasicPayload assetCertPayload = ConvertContentDetail(credProfileItem);
			if (assetCertPayload != null)
			{
				m_logger.Debug("Credential payload: " + assetCertPayload.PayloadDisplayName);

				generalPayload.AddPayload(assetCertPayload);
			}
			else
			{
				m_logger.Error("Credential payload returned from ConvertContentDetail is null! Payload to convert: " + credProfileItem.PayloadIdentifier + " of type: " + credProfileItem.PayloadType);
			}

			//loop through the provided payloads
			Selmelin.MDM.Service.IOSProfileItem profileItem = null;
			// Each extra payload goes through the same decrypt, convert and add steps. They are
			// added after the MDM and credential payloads, in the order the settings enumerate
			// them.
			foreach (Mobile.Public.Configurations.GeneralDeviceConfigInfo providedPayload in enrollmentSettings.Payloads)
			{
				#region Build Athena payloads
				// A new item for each pass, so no field carries over from the previous payload.
				profileItem = new Selmelin.MDM.Service.IOSProfileItem();
				profileItem.PayloadBlob = GetDecryptedPayloadBlob(providedPayload.PayloadBlob);
				profileItem.PayloadDisplayName = providedPayload.PayloadDisplayName;
				profileItem.PayloadIdentifier = providedPayload.PayloadIdentifier;
				profileItem.PayloadType = providedPayload.PayloadType;
				profileItem.PayloadUUID = providedPayload.PayloadUUID;
				m_logger.Debug("Additional payload: " + profileItem.PayloadDisplayName);

				//get the payload and add it to the parent payload
				SolraNor.BasicPayload resultPayload = ConvertContentDetail(profileItem);
				// A null result skips only this payload. The loop goes on with the rest.
				if (resultPayload != null)
				{
					generalPayload.AddPayload(resultPayload);
				}
				else
				{
					// Any exception thrown while building or writing this log message is
					// swallowed, so one bad payload cannot stop the loop.
					try
					{
						m_logger.Error("Payload returned from ConvertContentDetail is null!  Payload to convert: " + profileItem.PayloadIdentifier + " of type: " + profileItem.PayloadType);
					}
					catch
					{
					}
				}

				#endregion
			}

			// The writer wraps the response stream directly. Closing the writer also closes that
			// stream, so nothing can be written to the response after this method.
			StreamWriter writer = new StreamWriter(Response.OutputStream);

			// GetXmlString turns the whole payload tree, with every added child, into the profile
			// document.
			writer.Write(generalPayload.GetXmlString());

			// Flush pushes the buffered text into the response before Close.
			writer.Flush();
			writer.Close();

		}

		/// <summary>
		/// Reads "udid" from the query string. A missing parameter (null) or an exception becomes
		/// an empty string, so callers never see null.
		/// </summary>
		private string GetUDIDQueryString()
		{
			string udid = string.Empty;
			try
			{
				udid = Request.QueryString["udid"];
			}
			catch (Exception ex)
			{
				m_logger.ErrorException("Error in GetUDIDQueryString - assuming empty", ex);
				udid = string.Empty;
			}

			if (udid == null) udid = string.Empty;
			return udid;
		}

		/// <summary>
		/// ConnectionStrings returns null for a missing entry. Reading .ConnectionString then
		/// throws, the catch logs it, and "" is returned.
		/// </summary>
		private string GetAthenaConnectionString()
		{
			string connectionString = "";
			try
			{
				connectionString = ConfigurationManager.ConnectionStrings["SqlServerConnectionString"].ConnectionString;
			}
			catch (Exception ex)
			{
				m_logger.ErrorException("GetAthenaConnectionString exception.", ex);
			}
			return connectionString;
		}

		/// <summary>
		/// AppSettings returns null for a missing key, so ToString throws. The catch logs it and
		/// the method returns "".
		/// </summary>
		public string GetMDMUrl()
		{
			string mdmURL = "";
			try
			{
				mdmURL = ConfigurationManager.AppSettings["MDMUrl"].ToString();
			}
			catch (Exception ex)
			{
				m_logger.ErrorException("GetMDMUrl exception.", ex);
			}

			return mdmURL;
		}

		/// <summary>
		/// Returns true only when a row was read and all four columns were stored. Each read column
		/// is assigned at once, so if GetString throws on a NULL in a later column, the earlier
		/// fields keep their new values while the result stays false. For example, a NULL
		/// PushCertificateSubject leaves the identifier and UUID set and returns false.
		/// </summary>
		public bool GetMdmProfileInfo(string sqlConnectionString)
		{
			bool result = false;
			// The using block closes the connection even when the catch handles an open or query
			// failure.
			using (SqlConnection conn = new SqlConnection(sqlConnectionString))
			{
				try
				{
					conn.Open();
					using (SqlCommand cmd = conn.CreateCommand())
					{
						// No WHERE or ORDER BY, so with several rows only the first one SQL Server
						// returns is used.
						cmd.CommandText = "SELECT ProfileIdentifier, CryptCredUUID, PushCertificateSubject, UseDevAPNS FROM IosMdmEnrollment";
						using (SqlDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								//read info to member variables.
								m_MDMProfileIdentifier = reader.GetString(0);
								m_MDMCryptCredUUID = reader.GetString(1);
								m_MDMPushCertSubj = reader.GetString(2);
								m_MDMUseDevAPNS = reader.GetBoolean(3);
								m_logger.Debug("MDM Profile Info: {0}, {1}, {2}, {3}", m_MDMProfileIdentifier, m_MDMCryptCredUUID,
															m_MDMPushCertSubj, m_MDMUseDevAPNS);
								result = true;
							}
						}
					}
				}
				catch (SqlException se)
				{
					m_logger.ErrorException("GetMdmProfileInfo encountered a SqlException.", se);
				}
				catch (Exception ex)
				{
					m_logger.ErrorException("GetMdmProfileInfo encountered an Exception.", ex);
				}
			}

			return result;
		}

		/// <summary>
		/// This method looks up the UserID in the Athena database that corresponds to the 
		/// device that requested the Enrollment Profile.
		/// </summary>
		/// <param name="udid">udid of the device</param>
		/// <param name="sqlConnectionString">SQL server connection string.</param>
		/// <returns>username;  Empty string means no username was found for the udid.</returns>
		private string GetEnrollmentUsername(string udid, string sqlConnectionString)
		{
			// Stays empty unless a matching row with a non-NULL UserId is found. Errors are logged
			// and also give an empty result.
			string username = "";
			string deviceId = string.Empty;
			string foundUdid = string.Empty;

			m_logger.Debug("Looking up enrollment username for device {0}", udid);

			using (SqlConnection conn = new SqlConnection(sqlConnectionString))
			{
				try
				{
					conn.Open();
					using (SqlCommand cmd = conn.CreateCommand())
					{
						// The udid is passed as a parameter, not joined into the SQL text. Only
						// the first matching row is read.
						cmd.CommandText = "SELECT DeviceId, Udid, UserId FROM DeviceIos WHERE UdId = @UdId";
						cmd.Parameters.Add("@UdId", SqlDbType.NVarChar).Value = udid;

						using (SqlDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								// DeviceId is used only in log messages. A NULL there makes
								// GetString throw, and the catch returns "".
								deviceId = reader.GetString(0);
								//if no userid was specified, empty string is used.
								if (reader.IsDBNull(2))
								{
									m_logger.Warn("UserId is null for device {0}", deviceId);
									username = "";
								}
								else
								{
									// Despite the variable's name, this holds the UserId column,
									// which becomes the returned username.
									foundUdid = reader.GetString(2);
									m_logger.Debug("UserId Found for device {0}: {1}", deviceId, foundUdid);
									username = foundUdid;
								}
							}
						}
					}
				}
				catch (SqlException se)
				{
					m_logger.ErrorException("GetEnrollmentUsername encountered a SqlException.", se);
				}
				catch (Exception ex)
				{
					m_logger.ErrorException("GetEnrollmentUsername encountered an Exception.", ex);
				}
			}
			return username;
		}

		/// <summary>
		/// This method looks up the Challenge in the Athena database that corresponds to the 
		/// device that requested the Enrollment Profile.
		/// </summary>
		/// <param name="udid">udid of the device</param>
		/// <param name="sqlConnectionString">SQL server connection string.</param>
		/// <returns>SCEP Challenge;  Empty string means no Challenge was found for the udid.</returns>
		private string GetOneTimeSCEPChallenge(string udid, string sqlConnectionString)
		{
			// Same pattern as GetEnrollmentUsername, but it returns the ChallengeToken column. An
			// empty result covers a missing row, a NULL token and any error.
			string challenge = "";
			string deviceId = string.Empty;
			string foundUdid = string.Empty;

			m_logger.Debug("Looking up challenge for device {0}", udid);

			using (SqlConnection conn = new SqlConnection(sqlConnectionString))
			{
				try
				{
					conn.Open();
					using (SqlCommand cmd = conn.CreateCommand())
					{
						// Only the first row for the udid is read. A second row for the same udid
						// is ignored.
						cmd.CommandText = "SELECT DeviceId, Udid, ChallengeToken FROM DeviceIos WHERE UdId = @UdId";
						cmd.Parameters.Add("@UdId", SqlDbType.NVarChar).Value = udid;

						using (SqlDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								deviceId = reader.GetString(0);
								//if no challenge was specified, empty string is used.
								if (reader.IsDBNull(2))
								{
									m_logger.Warn("Challenge is null for device {0}", deviceId);
									challenge = "";
								}
								else
								{
									foundUdid = reader.GetString(2);
									// Only the device id is logged, never the challenge value.
									m_logger.Debug("Challenge Found for device {0}", deviceId);
									challenge = foundUdid;
								}
							}
						}
					}
				}
				catch (SqlException se)
				{
					m_logger.ErrorException("GetOneTimeSCEPChallenge encountered a SqlException.", se);
				}
				catch (Exception ex)
				{
					m_logger.ErrorException("GetOneTimeSCEPChallenge encountered an Exception.", ex);
				}
			}
			return challenge;
		}

		#region Conversion methods for Athena subpayloads.
		/// <summary>
		/// Writes the blob text into a memory stream with a UTF-8 StreamWriter and rewinds it. It
		/// then picks the DataContract type that matches PayloadType, deserializes it, converts it
		/// with the normalizer and overwrites PayloadIdentifier with the item's own. An unknown
		/// type or any exception gives null. PayloadType matching is an exact, case-sensitive
		/// string comparison.
		/// </summary>
		private SolraNor.BasicPayload ConvertContentDetail(Selmelin.MDM.Service.IOSProfileItem payloadItem)
		{
			SolraNor.BasicPayload outPayload = null;

			try
			{
				m_logger.Debug(payloadItem.PayloadIdentifier + " : " + payloadItem.PayloadType + " : " + payloadItem.PayloadUUID);

				// The stream and writer are not disposed here; they are left for garbage
				// collection.
				MemoryStream ms = new MemoryStream();

				StreamWriter writer = new StreamWriter(ms);
				writer.Write(payloadItem.PayloadBlob);
				// Without Flush the writer's buffer may still hold the text, and ReadObject would
				// see an empty stream.
				writer.Flush();
				// Rewinding is needed because writing left the position at the end, where
				// ReadObject would find no data.
				ms.Position = 0;

				switch (payloadItem.PayloadType)
				{
					#region Apple Push Notification
					case "com.apple.apn.managed":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.AdvancedPayload));
							MasterEditor.Web.AdvancedPayload apnpayload = (MasterEditor.Web.AdvancedPayload)dserializer.ReadObject(ms);
							// The normalizer maps the deserialized editor type onto the output
							// payload type. Any exception it throws lands in the catch below.
							SolraNor.AdvancedPayload newApnPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertAdvanced(apnpayload);

							//override the properties which are not in the output.
							newApnPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							// Every case ends the same way: PayloadIdentifier is taken from the
							// item, not from the converted payload, and the result goes to
							// outPayload.
							outPayload = newApnPayload;
						}

						break;
					#endregion
					#region Calendar (CalDAV)
					case "com.apple.caldav.account":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.CalDAVPayload));
							MasterEditor.Web.CalDAVPayload caldavpayload = (MasterEditor.Web.CalDAVPayload)dserializer.ReadObject(ms);
							SolraNor.CalDAVPayload newCalDavPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertCalDAV(caldavpayload);

							//override the properties which are not in the output.
							newCalDavPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newCalDavPayload;
						}
						break;
					#endregion
					#region Contacts (CardDAV)
					case "com.apple.carddav.account":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.CardDAVPayload));
							MasterEditor.Web.CardDAVPayload cardDAVpayload = (MasterEditor.Web.CardDAVPayload)dserializer.ReadObject(ms);
							SolraNor.CardDAVPayload newCardDAVPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertCardDAV(cardDAVpayload);

							//override the properties which are not in the output.
							newCardDAVPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newCardDAVPayload;
						}
						break;
					#endregion
					#region Certificates
					// All four certificate type strings share one case and one CredentialsPayload
					// contract, so they deserialize and convert the same way.
					case "com.apple.security.pkcs1":
					case "com.apple.security.pkcs12":
					case "com.apple.security.root":
					case "com.apple.security.unknown":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.CredentialsPayload));
							MasterEditor.Web.CredentialsPayload credentialsPayload = (MasterEditor.Web.CredentialsPayload)dserializer.ReadObject(ms);
							SolraNor.CertificatePayload newCertPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertCertificates(credentialsPayload);

							//override the properties which are not in the output.
							newCertPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newCertPayload;
						}
						break;
					#endregion
					#region Exchange (EAS)
					case "com.apple.eas.account":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.EASPayload));
							MasterEditor.Web.EASPayload easPayload = (MasterEditor.Web.EASPayload)dserializer.ReadObject(ms);
							SolraNor.EASPayload newEASPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertEAS(easPayload);

							//override the properties which are not in the output.
							newEASPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newEASPayload;
						}
						break;
					#endregion
					#region email
					case "com.apple.mail.managed":
						// In this section and a few others, the locals are declared before the
						// braces. Their scope is the whole switch block, so their names must
						// differ from those in every other section.
						MasterEditor.Web.EmailPayload emailAthenaPayload;
						SolraNor.EmailPayload emailPayload;
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.EmailPayload));
							emailAthenaPayload = (MasterEditor.Web.EmailPayload)dserializer.ReadObject(ms);
							emailPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertEmail(emailAthenaPayload);

							//override the properties which are not in the output.
							emailPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = emailPayload;

						}
						break;
					#endregion
					#region LDAP
					case "com.apple.ldap.account":
						MasterEditor.Web.LDAPPayload ldapAthenaPayload;
						SolraNor.LDAPPayload ldapPayload;
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.LDAPPayload));
							ldapAthenaPayload = (MasterEditor.Web.LDAPPayload)dserializer.ReadObject(ms);
							ldapPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertLDAP(ldapAthenaPayload);

							//override the properties which are not in the output.
							ldapPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = ldapPayload;
						}
						break;
					#endregion
					#region Restrictions
					case "com.apple.applicationaccess":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.RestrictionsPayload));
							MasterEditor.Web.RestrictionsPayload restrictionsPayload = (MasterEditor.Web.RestrictionsPayload)dserializer.ReadObject(ms);
							SolraNor.RestrictionPayload newRestrictionsPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertRestrictions(restrictionsPayload);

							//override the properties which are not in the output.
							newRestrictionsPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newRestrictionsPayload;
						}
						break;
					#endregion
					#region Passcode
					case "com.apple.passcode.managed":
						MasterEditor.Web.PasscodePayload passcodeAthenaPayload;
						SolraNor.PasscodePayload passcodePayload;
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.PasscodePayload));
							passcodeAthenaPayload = (MasterEditor.Web.PasscodePayload)dserializer.ReadObject(ms);
							passcodePayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertPasscode(passcodeAthenaPayload);

							//override the properties which are not in the output.
							passcodePayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = passcodePayload;

						}
						break;
					#endregion
					#region SCEP
					// The SCEP payload is converted straight from the blob. The one-time challenge
					// lookup above is not applied to it here.
					case "com.apple.security.scep":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.SCEPPayload));
							MasterEditor.Web.SCEPPayload scepPayload = (MasterEditor.Web.SCEPPayload)dserializer.ReadObject(ms);
							SolraNor.SCEPPayload newSCEPulator = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertSCEP(scepPayload);

							//override the properties which are not in the output.
							newSCEPulator.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newSCEPulator;
						}
						break;
					#endregion
					#region Calendar Subscriptions

					case "com.apple.subscribedcalendar.account":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.SubscribedCalsPayload));
							MasterEditor.Web.SubscribedCalsPayload subscribedCalsPayload = (MasterEditor.Web.SubscribedCalsPayload)dserializer.ReadObject(ms);
							SolraNor.SubscribedCalendarPayload newSubscribedCalendarPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertSubscribedCalendars(subscribedCalsPayload);

							//override the properties which are not in the output.
							newSubscribedCalendarPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newSubscribedCalendarPayload;
						}
						break;
					#endregion
					#region VPN
					case "com.apple.vpn.managed":

						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.VPNPayload));
							MasterEditor.Web.VPNPayload vpnPayload = (MasterEditor.Web.VPNPayload)dserializer.ReadObject(ms);
							SolraNor.VPNPayload newVPNPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertVPN(vpnPayload);

							//override the properties which are not in the output.
							newVPNPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newVPNPayload;
						}
						break;
					#endregion
					#region Webclip
					// The match is case-sensitive, so "com.apple.webclip.managed" written all in
					// lower case would reach the default case and return null.
					case "com.apple.webClip.managed":

						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.WebClipsPayload));
							MasterEditor.Web.WebClipsPayload webClipPayload = (MasterEditor.Web.WebClipsPayload)dserializer.ReadObject(ms);
							SolraNor.WebClipsPayload newWebClipPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertWebClips(webClipPayload);

							//override the properties which are not in the output.
							newWebClipPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newWebClipPayload;
						}
						break;

					#endregion
					#region WiFi
					case "com.apple.wifi.managed":
						{
							DataContractSerializer dserializer = new DataContractSerializer(typeof(MasterEditor.Web.WifiPayload));
							MasterEditor.Web.WifiPayload wifiPayload = (MasterEditor.Web.WifiPayload)dserializer.ReadObject(ms);
							SolraNor.WiFiPayload newWiFiPayload = Selmelin.MDM.Service.OSIiOsPayloadNormalizer.ConvertWifi(wifiPayload);

							//override the properties which are not in the output.
							newWiFiPayload.PayloadIdentifier = payloadItem.PayloadIdentifier;

							outPayload = newWiFiPayload;
						}
						break;
					#endregion
					// Unknown types are logged at debug level only and leave outPayload null.
					// Callers log this as an error.
					default:
						m_logger.Debug("Unknown PayloadType: {0} : {1}", payloadItem.PayloadType, payloadItem.PayloadUUID);
						break;

				}
			}
			catch (Exception ex)
			{
				// Catches deserialization and conversion failures alike, so a single malformed
				// blob turns into a null result instead of ending the request.
				m_logger.ErrorException("GenerateInstallProfileCommand: encountered an exception on a profile. (" + payloadItem.PayloadIdentifier + ":" + payloadItem.PayloadUUID + ")", ex);
			}

			return outPayload;

		}
		#endregion


	}
}
