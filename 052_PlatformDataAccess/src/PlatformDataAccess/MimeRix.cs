/*
 * Reads device and inventory rows from a VistaDB database and fetches configuration profiles and
 * payloads through a remote caller object, mapping both into DeviceInfo, ProfileInfo and
 * ProfilePayload results. Each database method first asks GetDBConnectionString for the configured
 * string and skips all database work when it is null or empty. Otherwise the method opens its own
 * connection for that one call and disposes it at the end. The remote methods share the
 * MDMSecureClientCaller property, which is fetched on first use, reused afterwards and reset to
 * null by Clear. Errors are logged through the inherited logging helpers rather than thrown, so a
 * caller gets a default or partly filled result.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;

namespace PlatformDataAccess
{
	public class MimeRix : PlatformDataAccessClass
	{
		/// <summary>
		/// Class constructor.
		/// </summary>
		static MimeRix()
		{
			// The static constructor runs before the type is first used, so the shared Instance
			// already holds a MimeRix when any other code reads it.
			Instance = new MimeRix();
		}

		/// <summary>
		/// Cached remote caller shared by GetConfigurationProfileList, GetConfigurationProfile,
		/// GetGeneralPayload and FeedbackDeviceUnmanaged; each of them calls GetCaller only while
		/// this is null.
		/// </summary>
		public Mobile.MDMSecureClient.Caller MDMSecureClientCaller { get; set; }

		/// <summary>
		/// Class constructor.
		/// </summary>
		public MimeRix() : base()
		{ }

		/// <summary>
		/// Clear things out to make debugging easier.
		/// </summary>
		public override void Clear()
		{
			// Dropping the cached caller makes the next remote call fetch a new one through
			// GetCaller.
			MDMSecureClientCaller = null;

			base.Clear();
		}

		public string GetDBConnectionString()
		{
			// Stays null if reading the setting throws, which the finally block below then
			// reports.
			string connectionString = null;
			try
			{
				connectionString = Properties.Settings.Default.MDM_ConnectionString;
			}
			catch (Exception ex)
			{
				LogException(NLog.LogLevel.Error, String.Format("GetDBConnectionString() : Exception."), ex);
			}
			finally
			{
				// Runs after both a normal read and a caught exception, so a missing value is
				// logged in either case; callers treat the null return as a signal to skip the
				// database.
				if (connectionString == null)
				{
					Log(NLog.LogLevel.Error, "GetDBConnectionString() : Properties.Settings.Default.MDM_ConnectionString was not found.");
				}
			}
			return connectionString;
		}

		public override int GetDeviceCount(string siteserverid, int platformtype)
		{
			// The count stays 0 when there is no connection string, when no row comes back, or
			// when any exception is caught below.
			int count = 0;
			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{

					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							// Only devices that are managed, registered and carry both an MDMToken
							// and an MDMMagic are counted; GetDevices uses the same filter, so the
							// count matches the rows it can page through.
							cmd.CommandText = "SELECT Count(*) AS Count FROM Device WHERE PlatformType=@platformtype AND Managed=1 AND Registered=1 AND (NOT MDMToken IS NULL) AND (NOT MDMMagic IS NULL)";
							cmd.Parameters.Add("@platformtype", platformtype);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								if (dr.HasRows && dr.Read())
								{
									count = dr.GetInt32(0);
								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBSQLException ex)
				{
					// siteserverid is not part of the query and only appears in this log text.
					string reason = String.Format("GetDeviceCount({0},{1}) Failed.", siteserverid, platformtype);
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("GetDeviceCount({0},{1}) Failed.", siteserverid, platformtype);
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (VistaDB.Diagnostic.VistaDBException ex)
				{
					string reason = String.Format("GetDeviceCount({0},{1}) Failed.", siteserverid, platformtype);
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = String.Format("GetDeviceCount({0},{1}) Failed.", siteserverid, platformtype);
					LogException(NLog.LogLevel.Error, reason, ex);
				}

			}

			return count;
		}

		public override List<DeviceInfo> GetDevices(string siteserverid, int platformtype, int start, int count)
		{
			List<DeviceInfo> devices = new List<DeviceInfo>();

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{
					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							// Same filter as GetDeviceCount; no ORDER BY is given, so the row
							// order that the paging below relies on is whatever the provider
							// returns.
							cmd.CommandText = "SELECT DeviceID,PlatformType,UDID,UserID,MDMMagic,MDMToken,AuthToken,AgentToken,UnlockToken,ManagementServer FROM Device WHERE PlatformType=@platformtype AND Managed=1 AND Registered=1 AND (NOT MDMToken IS NULL) AND (NOT MDMMagic IS NULL)";
							cmd.Parameters.Add("@platformtype", platformtype);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								if (dr.HasRows)
								{
									// Paging happens on the client: rows are read and skipped
									// rather than limited in SQL.
									int index = 0;
									while (dr.Read())
									{
										// Example with start 2 and count 3: rows 0 and 1 are
										// skipped, rows 2, 3 and 4 are added, and at row 5 the
										// list already holds 3, so the loop stops. A start of 0 or
										// less skips nothing.
										if (index++ < start)
										{
											continue;
										}
										// Checked after the skip, so a count of 0 or less ends the
										// loop at the first row that is not skipped and returns an
										// empty list.
										if (devices.Count >= count)
										{
											break;
										}
										DeviceInfo dInfo = new DeviceInfo();
										dInfo.DeviceId = dr.GetString(0);
										// Taken from the argument rather than the PlatformType
										// column, which the WHERE clause already fixes to the same
										// value.
										dInfo.DeviceType = platformtype;
										// DeviceID and UDID are read without a NULL check; if
										// either column holds NULL the reader throws and the catch
										// keeps only the devices added so far.
										dInfo.Udid = dr.GetString(2);
										if (!dr.IsDBNull(3))
										{
											dInfo.UserId = dr.GetString(3);
										}

										if (!dr.IsDBNull(4))
										{
											dInfo.MdmMagic = dr.GetString(4);
										}
										if (!dr.IsDBNull(5))
										{
											dInfo.MdmToken = dr.GetString(5);
										}

										if (!dr.IsDBNull(6))
										{
											dInfo.AuthToken = dr.GetString(6);
										}

										if (!dr.IsDBNull(7))
										{
											dInfo.AgentToken = dr.GetString(7);
										}

										if (!dr.IsDBNull(8))
										{
											dInfo.UnlockToken = dr.GetString(8);
										}

										if (!dr.IsDBNull(9))
										{
											dInfo.ManagementServer = dr.GetString(9);
										}
										// If an exception is thrown on a later row, the devices
										// already added here are still returned.
										devices.Add(dInfo);


									}
								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format(" Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = "GetDevices() Failed.";
					LogException(NLog.LogLevel.Error, reason, ex);
				}
			}
			return devices;
		}

		public override DeviceInfo GetDeviceByDeviceId(string deviceId)
		{
			// Remains null when there is no connection string, no matching row, or a failure
			// before the object is created.
			DeviceInfo dInfo = null;

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{
					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							cmd.CommandText = "SELECT DeviceID,PlatformType,UDID,UserID,MDMMagic,MDMToken,AuthToken,AgentToken,UnlockToken,ManagementServer FROM Device WHERE DeviceID=@deviceId";
							cmd.Parameters.Add("@deviceId", deviceId);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								// Only the first matching row is mapped; any further rows with the
								// same DeviceID are ignored.
								if (dr.HasRows && dr.Read())
								{
									dInfo = new DeviceInfo();

									// Copied from the argument, so it has the caller's exact
									// spelling rather than the stored column value.
									dInfo.DeviceId = deviceId;
									dInfo.DeviceType = (Int32)dr.GetInt32(1);
									dInfo.Udid = dr.GetString(2);
									if (!dr.IsDBNull(3))
									{
										dInfo.UserId = dr.GetString(3);
									}

									if (!dr.IsDBNull(4))
									{
										dInfo.MdmMagic = dr.GetString(4);
									}

									if (!dr.IsDBNull(5))
									{
										dInfo.MdmToken = dr.GetString(5);
									}

									if (!dr.IsDBNull(6))
									{
										dInfo.AuthToken = dr.GetString(6);
									}

									if (!dr.IsDBNull(7))
									{
										dInfo.AgentToken = dr.GetString(7);
									}

									if (!dr.IsDBNull(8))
									{
										dInfo.UnlockToken = dr.GetString(8);
									}
									if (!dr.IsDBNull(9))
									{
										dInfo.ManagementServer = dr.GetString(9);
									}
								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("GetDeviceByDeviceId() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = "GetDeviceByDeviceId() Failed.";
					LogException(NLog.LogLevel.Error, reason, ex);
				}
			}
			return dInfo;
		}

		public override DeviceInfo GetDeviceByUdId(string udId)
		{
			// Remains null when there is no connection string or no UDID match; a failure after
			// the object is created returns it partly filled.
			DeviceInfo dInfo = null;

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{
					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							cmd.CommandText = "SELECT DeviceID,PlatformType,UDID,UserID,MDMMagic,MDMToken,AuthToken,AgentToken,UnlockToken,ManagementServer FROM Device WHERE UDID=@udId";
							cmd.Parameters.Add("@udId", udId);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								if (dr.HasRows && dr.Read())
								{
									dInfo = new DeviceInfo();

									dInfo.DeviceId = dr.GetString(0);
									dInfo.DeviceType = dr.GetInt32(1);
									// Copied from the argument instead of column 2.
									dInfo.Udid = udId;
									if (!dr.IsDBNull(3))
									{
										dInfo.UserId = dr.GetString(3);
									}
									if (!dr.IsDBNull(4))
									{
										dInfo.MdmMagic = dr.GetString(4);
									}
									if (!dr.IsDBNull(5))
									{
										dInfo.MdmToken = dr.GetString(5);
									}
									if (!dr.IsDBNull(6))
									{
										dInfo.AuthToken = dr.GetString(6);
									}

									if (!dr.IsDBNull(7))
									{
										dInfo.AgentToken = dr.GetString(7);
									}

									if (!dr.IsDBNull(8))
									{
										dInfo.UnlockToken = dr.GetString(8);
									}

									if (!dr.IsDBNull(9))
									{
										dInfo.ManagementServer = dr.GetString(9);
									}

								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("GetDeviceByUdId() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = "GetDeviceByUdId() Failed.";
					LogException(NLog.LogLevel.Error, reason, ex);
				}
			}
			return dInfo;
		}

		public override DeviceInfo GetDeviceByXId(string xId)
		{
			DeviceInfo dInfo = null;

			return dInfo;
		}

		public override List<ProfileInfo> GetInventoryProfileList(DeviceInfo dInfo)
		{
			List<ProfileInfo> inventoryProfileList = new List<ProfileInfo>();

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{
					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							cmd.CommandText = "SELECT DeviceID,InventoryType,InventoryData FROM Inventory WHERE DeviceId=@deviceId AND InventoryType='ProfileList'";
							// A null dInfo throws here inside the try, so the method logs the
							// error and returns an empty list.
							cmd.Parameters.Add("@deviceId", dInfo.DeviceId);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								// Only the first ProfileList inventory row for the device is used.
								if (dr.HasRows && dr.Read())
								{
									// InventoryData holds a compressed, base64-encoded plist; it
									// is unpacked by DecompressString and then parsed by
									// ProfileListResponse.
									String profilesXmlPlist = DecompressString(dr.GetString(2));
									var pList = new EvdeVio.Response.ProfileListResponse(profilesXmlPlist);

									Log(NLog.LogLevel.Trace, String.Format("GetInventoryProfileList  Failed."));

									foreach (var profile in pList.Profiles)
									{
										Log(NLog.LogLevel.Trace, String.Format("GetInventoryProfileList [{0}, {1}] Failed.", profile.PayloadIdentifier, profile.PayloadUUID));

										// Profiles whose PayloadUUID lacks the "Athena+LD+" prefix
										// are left out of the result.
										if (!profile.PayloadUUID.StartsWith("Athena+LD+")) continue;

										ProfileInfo pInfo = new ProfileInfo();
										pInfo.ProfileIdentifier = profile.PayloadIdentifier;
										pInfo.ProfileUUID = profile.PayloadUUID;
										// Example: "Athena+LD+S+abc" is kept with Signed true,
										// "Athena+LD+abc" is kept with Signed false, and "abc"
										// never reaches this line.
										pInfo.Signed = pInfo.ProfileUUID.StartsWith("Athena+LD+S+");
										inventoryProfileList.Add(pInfo);
									}
								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("GetInventoryProfileList() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = String.Format("GetInventoryProfileList() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
			}
			return inventoryProfileList;
		}

		public override List<string> GetInventoryProvisionProfiles(DeviceInfo dInfo)
		{
			List<string> iProvisionProfileList = new List<string>();

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{
					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							cmd.CommandText = "SELECT DeviceID,InventoryType,InventoryData FROM Inventory WHERE DeviceId=@deviceId AND InventoryType='ProvisioningProfileList'";
							cmd.Parameters.Add("@deviceId", dInfo.DeviceId);

							using (VistaDB.Provider.VistaDBDataReader dr = cmd.ExecuteReader())
							{
								// Read returns false on an empty result, so no HasRows check is
								// needed; only the first ProvisioningProfileList row is used.
								if (dr.Read())
								{


									String ProvisioningProfileXmlPlist = DecompressString(dr.GetString(2));
									EvdeVio.Response.ProvisioningProfileListResponse pList = new EvdeVio.Response.ProvisioningProfileListResponse(ProvisioningProfileXmlPlist);

									foreach (EvdeVio.Response.ProvisioningProfileListResponse.ProvisioningProfile profile in pList.ProvisioningProfiles)
									{
										// Only each provisioning profile's UUID is kept, in the
										// order the parsed list gives them.
										iProvisionProfileList.Add(profile.UUID);
									}
								}
							}
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("GetInventoryProvisionProfiles() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = String.Format("GetInventoryProvisionProfiles() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}

			}
			return iProvisionProfileList;
		}

		public override int SetDeviceUnmanaged(string deviceid)
		{
			// Holds the number of rows affected: 1 for a single matching device, and 0 when
			// nothing matches, there is no connection string, or the update fails.
			int retVal = 0;

			string connectionString = GetDBConnectionString();
			if (!String.IsNullOrEmpty(connectionString))
			{
				try
				{

					using (VistaDB.Provider.VistaDBConnection conn = new VistaDB.Provider.VistaDBConnection(connectionString))
					{
						conn.Open();
						using (VistaDB.Provider.VistaDBCommand cmd = new VistaDB.Provider.VistaDBCommand())
						{
							cmd.Connection = conn;
							// Setting Managed and Registered to 0 takes the device out of both
							// GetDeviceCount and GetDevices, which require both columns to be 1.
							cmd.CommandText = "UPDATE Device SET Enrolled=2, Managed=0, Registered=0 WHERE DeviceID=@deviceid";
							cmd.Parameters.Add("@deviceid", deviceid);

							retVal = cmd.ExecuteNonQuery();
						}
					}
				}
				catch (VistaDB.Diagnostic.VistaDBDataTableException ex)
				{
					string reason = String.Format("SetDeviceUnmanaged() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}
				catch (Exception ex)
				{
					string reason = String.Format("SetDeviceUnmanaged() Failed.");
					LogException(NLog.LogLevel.Error, reason, ex);
				}

			}

			return retVal;
		}

		/// <summary>
		/// Decompress and return a string value.  
		/// </summary>
		/// <param name="compressedText"></param>
		/// <returns></returns>
		public static string DecompressString(string compressedText)
		{
			// Expected layout after base64 decoding: a 4-byte length of the decompressed text
			// followed by a gzip stream. A buffer shorter than 4 bytes makes BitConverter throw,
			// and the calling methods catch that exception.
			byte[] gzBuffer = Convert.FromBase64String(compressedText);
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				// Read in the machine's byte order; for example, a prefix of 5 followed by the
				// gzip form of "hello" produces a 5-byte buffer.
				int msgLength = BitConverter.ToInt32(gzBuffer, 0);
				// The length prefix is left out so that the memory stream starts with the gzip
				// header.
				ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

				byte[] buffer = new byte[msgLength];

				// Writing left the position at the end of the stream; without this rewind the
				// GZipStream would find nothing to read.
				ms.Position = 0;
				using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
				{
					int offset = 0;
					int read;
					// A single Read may return fewer bytes than requested, so the loop continues
					// until the buffer is full or the stream ends; if the stream ends early, the
					// remaining bytes stay zero and are decoded along with the rest.
					while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
					{
						offset += read;
					}
				}

				return System.Text.Encoding.UTF8.GetString(buffer);
			}
		}

		public override List<string> GetConfigurationProfileList(DeviceInfo dInfo)
		{
			List<string> configProfileList = new List<string>();

			//  Get configuration profile list via callout
			try
			{
				// The caller is fetched lazily and then cached in the shared property for later
				// calls.
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Trace, "GetConfigurationProfileList:  GetCaller()");
					MDMSecureClientCaller = Mobile.MDMSecureClient.Caller.GetCaller();
				}
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Error, "GetConfigurationProfileList:  MDMSecureClientCaller is Null");
					// Returns an empty list without throwing when no caller can be obtained.
					return configProfileList;
				}

				Log(NLog.LogLevel.Trace, "GetConfigurationProfileList:  MDMDeviceProfileIDs({0}) = {1}", dInfo.DeviceId, MDMSecureClientCaller);
				Mobile.Public.Profiles.GeneralDeviceProfileIDs gdpIDs = MDMSecureClientCaller.MDMDeviceProfileIDs(dInfo.DeviceId);

				Log(NLog.LogLevel.Trace, "GetConfigurationProfileList:  Count = {0}", gdpIDs.ProfileIDs.Count);

				foreach (int id in gdpIDs.ProfileIDs)
				{
					// The integer profile ids are turned into strings; GetConfigurationProfile
					// parses them back with Int32.Parse.
					configProfileList.Add(id.ToString());
				}

			}
			catch (Exception ex)
			{
				LogException(NLog.LogLevel.Error, "GetConfigurationProfileList Failed.", ex);
			}

			return configProfileList;
		}

		public override ProfileInfo GetConfigurationProfile(string profileIdentifier)
		{
			// A caller that cannot be obtained gives back this empty object, while any exception
			// gives back null.
			ProfileInfo cInfo = new ProfileInfo();

			try
			{
				// A non-numeric identifier throws FormatException here before any remote call is
				// made, and the method then returns null.
				Int32 profileNumber = Int32.Parse(profileIdentifier);
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Trace, "GetConfigurationProfile:  GetCaller()");
					MDMSecureClientCaller = Mobile.MDMSecureClient.Caller.GetCaller();
				}
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Error, "GetConfigurationProfile:  MDMSecureClientCaller is Null");
					return cInfo;
				}

				Log(NLog.LogLevel.Trace, "GetConfigurationProfile:  MDMDeviceProfile({0}) = {1}", profileIdentifier, MDMSecureClientCaller);
				Mobile.Public.Profiles.GeneralDeviceProfile gdp = MDMSecureClientCaller.MDMDeviceProfile(profileNumber);

				Log(NLog.LogLevel.Trace, "GetConfigurationProfile:  Name = {0}", gdp.Name);

				cInfo.ProfileIdentifier = profileIdentifier;
				cInfo.ProfileUUID = gdp.ID.ToString();
				cInfo.ProfileDisplayName = gdp.Name;
				cInfo.ProfileDescription = gdp.Description;
				cInfo.ProfileOrganization = gdp.Organization;
				cInfo.dt = gdp.LastModified;
				cInfo.Signed = gdp.iOSSettings.DoSign;
				cInfo.IsEncrypted = gdp.iOSSettings.DoEncrypt;
				cInfo.Passcode = gdp.iOSSettings.Password;
				cInfo.HasRemovalPasscode = gdp.iOSSettings.RequirePassword;
				// The flag is inverted: a profile the user may remove is stored with
				// RemovalDisallowed false.
				cInfo.RemovalDisallowed = !gdp.iOSSettings.UserRemovable;
				cInfo.RootCertUUID = gdp.iOSSettings.RootCertUUID;
				cInfo.SigningCertUUID = gdp.iOSSettings.SigningCertUUID;
				cInfo.EncryptionCertUUID = gdp.iOSSettings.EncryptionCertUUID;

				foreach (Mobile.Public.Configurations.GeneralDeviceConfigInfo gdci in gdp.GeneralPayloads)
				{
					ProfilePayload pp = new ProfilePayload();
					pp.PayloadIdentifier = gdci.PayloadIdentifier;
					pp.PayloadUUID = gdci.PayloadUUID;
					pp.PayloadDisplayName = gdci.PayloadDisplayName;
					pp.PayloadType = gdci.PayloadType;
					pp.PayloadBlob = gdci.PayloadBlob;

                    // A blob that looks like namespaced XML is kept as it is; anything else is
                    // treated as base64 text to decrypt. A null blob throws here, and the method
                    // then returns null.
                    if (gdci.PayloadBlob.StartsWith("<") && gdci.PayloadBlob.EndsWith(">") && gdci.PayloadBlob.Contains("xmlns="))
                    {
                        pp.PayloadBlob = gdci.PayloadBlob;
                    }
                    else
                    {
                        pp.PayloadBlob = Selmelin.StringEncryption.Decrypt(gdci.PayloadBlob);
                    }

                    // The prefix match ignores case, so payloads of the provisioning-profile type
                    // go to ProvisioningPayloads and all others go to Payloads.
                    if (gdci.PayloadType.StartsWith("com.apple.profile.provision", StringComparison.OrdinalIgnoreCase))
					{
						cInfo.ProvisioningPayloads.Add(pp);
					}
					else
					{
						cInfo.Payloads.Add(pp);
					}
				}

			}
			catch (Exception ex)
			{
				// Any profile built so far is discarded, so a caller never receives a profile with
				// only part of its payloads.
				cInfo = null;
				LogException(NLog.LogLevel.Error, "GetConfigurationProfile Failed.", ex);
			}

			return cInfo;
		}

		public override ProfilePayload GetGeneralPayload(string PayloadUUID)
		{
			ProfilePayload pp = new ProfilePayload();

			try
			{
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Trace, "GetGeneralPayload:  GetCaller()");
					MDMSecureClientCaller = Mobile.MDMSecureClient.Caller.GetCaller();
				}
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Error, "GetGeneralPayload:  MDMSecureClientCaller is Null");
					// An empty payload is returned without throwing when no caller can be
					// obtained; any exception below returns null instead.
					return pp;
				}

				Log(NLog.LogLevel.Trace, "GetGeneralPayload:  MDMGeneralPayload({0}) = {1}", PayloadUUID, MDMSecureClientCaller);
				Mobile.Public.Configurations.GeneralDeviceConfigInfo gdci = MDMSecureClientCaller.MDMGeneralPayload(PayloadUUID);

				Log(NLog.LogLevel.Trace, "GetGeneralPayload:  {0}", gdci);

				pp.PayloadIdentifier = gdci.PayloadIdentifier;
				pp.PayloadUUID = gdci.PayloadUUID;
				pp.PayloadDisplayName = gdci.PayloadDisplayName;
				pp.PayloadType = gdci.PayloadType;
				pp.PayloadBlob = gdci.PayloadBlob;

                // Uses the same XML-or-decrypt rule as GetConfigurationProfile.
                if (gdci.PayloadBlob.StartsWith("<") && gdci.PayloadBlob.EndsWith(">") && gdci.PayloadBlob.Contains("xmlns="))
                {
                    pp.PayloadBlob = gdci.PayloadBlob;
                }
                else
                {
                    pp.PayloadBlob = Selmelin.StringEncryption.Decrypt(gdci.PayloadBlob);
                }

            }
			catch (Exception ex)
			{
				pp = null;
				LogException(NLog.LogLevel.Error, "GetGeneralPayload Failed.", ex);
			}

			return pp;
		}

		/// <summary>
		/// Works only through the remote caller and does not touch the Device table;
		/// SetDeviceUnmanaged is the database update.
		/// </summary>
		public override bool FeedbackDeviceUnmanaged(string token)
		{
			bool status = false;

			try
			{
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Trace, "FeedbackDeviceUnmanaged:  GetCaller()");
					MDMSecureClientCaller = Mobile.MDMSecureClient.Caller.GetCaller();
				}
				if (MDMSecureClientCaller == null)
				{
					Log(NLog.LogLevel.Error, "FeedbackDeviceUnmanaged:  MDMSecureClientCaller is Null");
					return status;
				}

				Log(NLog.LogLevel.Trace, "FeedbackDeviceUnmanaged:  Unmanage({0}) = {1}", token, MDMSecureClientCaller);
				MDMSecureClientCaller.UnManage(token);
				// Becomes true only when UnManage returns without throwing; no result value from
				// the call is checked.
				status = true;

				Log(NLog.LogLevel.Trace, "FeedbackDeviceUnmanaged:  {0}", status);

			}
			catch (Exception ex)
			{
				LogException(NLog.LogLevel.Error, "FeedbackDeviceUnmanaged Failed.", ex);
			}

			return status;
		}

		public override List<string> GetConfigurationProvisioningProfileList(DeviceInfo dInfo)
		{
			List<string> configProvProfileList = new List<string>();

			return configProvProfileList;
		}

		public override ProfilePayload GetConfigurationProvisioningProfile(string ProvisioningProfileUUID)
		{
			return null;
		}
	}
}
