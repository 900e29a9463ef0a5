/*
 * Reads and writes device configurations held in two tables. MobileDeviceConfigSettings rows keep
 * each configuration serialized by DeviceConfig.ToTypeAndXml and encrypted by an
 * ISecurityProvider. O_MobileProfileConfigItem rows hold general payloads keyed by PayloadUUID.
 * Writes pass through ToEncryptedXml before any insert or update, and reads reverse it through the
 * GetDeviceConfigAsEncryptedString, GetDeviceConfigAsXml and GetDeviceConfigImpl overloads, which
 * decrypt and rebuild the object from the stored type name. Each method opens and disposes its own
 * database instance, so no state is kept between calls, and methods taking an object identity
 * choose the table by its runtime type.
 */
using System;
using System.Collections.Generic;
using System.Security;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using Mobile.Public;
using Mobile.Public.Configurations;
using System.Data;
using System.Linq;


namespace Mobile.Business.Database
{
	public class DeviceConfigSettingsDb : IDeviceConfigSettingsDb
	{
		/// <summary>
		/// Returns a new instance on every call; nothing is cached or shared between instances.
		/// </summary>
		public static IDeviceConfigSettingsDb GetInstance()
		{
			return new DeviceConfigSettingsDb();
		}

		/// <summary>
		/// Gets the general device configuration information
		/// </summary>
		/// <returns></returns>
		public DeviceConfigInfo GetDeviceConfigInformation()
		{
			// Reads metadata only and never the DeviceConfigXml column, so no security provider is
			// needed and nothing is decrypted here.
			DeviceConfigInfo info = new DeviceConfigInfo();
			using( var icoreDB = DBProvider.GetDatabaseInstance() )
			{
				DataTable table = icoreDB.ExecuteDataTable(@"SELECT dcs.MobileDeviceConfigSettings_Idn, dcs.DeviceConfigName, dcs.DeviceConfigTypeName,
					dcs.MultipleAllowedPerPolicy, dcs.DeviceConfigType FROM MobileDeviceConfigSettings dcs" );

				foreach( DataRow row in table.Rows )
				{
					EvritraDeviceConfigInfo lInfo = new EvritraDeviceConfigInfo();
					var rowHelper = new DataRowHelper( row );

					lInfo.Identity = rowHelper.GetInt( "MobileDeviceConfigSettings_Idn", 0 );
					lInfo.ConfigType = rowHelper.GetString( "DeviceConfigTypeName" );
					// DeviceConfigType is stored as an int and cast to the TargetDevice enum; a
					// value with no matching member still casts without error.
					lInfo.ConfigDevice = (DeviceConfigInfo.PayloadSource.TargetDevice) rowHelper.GetInt( "DeviceConfigType", 0 );
					lInfo.Name = rowHelper.GetString( "DeviceConfigName" );
					lInfo.MultipleOfThisTypeAllowedPerPolicy = rowHelper.GetBool( "MultipleAllowedPerPolicy" );

					info.EvritraConfigList.Add( lInfo );
				}

				// Any failure while reading payloads is caught and dropped, so the caller still
				// gets the settings list plus whatever payloads were added before the failure.
				try
				{
					// Selects every column, so each field below is read by column name rather than
					// by position.
					table = icoreDB.ExecuteDataTable(@"SELECT * FROM O_MobileProfileConfigItem" );

					foreach( DataRow row in table.Rows )
					{
						GeneralDeviceConfigInfo gInfo = new GeneralDeviceConfigInfo();
						var rowHelper = new DataRowHelper( row );

						gInfo.PayloadUUID = rowHelper.GetString( "PayloadUUID" );
						gInfo.PayloadIdentifier = rowHelper.GetString( "PayloadIdentifier" );
						gInfo.PayloadDisplayName = rowHelper.GetString( "PayloadDisplayName" );
						gInfo.PayloadDescription = rowHelper.GetString( "PayloadDescription" );
						gInfo.PayloadOrganization = rowHelper.GetString( "PayloadOrganization" );
						gInfo.PayloadType = rowHelper.GetString( "PayloadType" );
						gInfo.PayloadVersion = rowHelper.GetInt( "PayloadVersion" );
						gInfo.PayloadBlob = rowHelper.GetString( "PayloadBlob" );
						gInfo.ModifiedDateTime = rowHelper.GetDateTime( "ModifiedDateTime" );

						info.GeneralConfigList.Add( gInfo );
					}
				}
				catch( Exception ) { }
			}

			return info;
		}
		
		public void GetDeviceConfigurations(ISecurityProvider securityProvider, out DeviceConfigInfo info, out DeviceConfig[] configs)
		{
			using( var icoreDB = DBProvider.GetDatabaseInstance() )
			{
				// Takes full rows including the encrypted XML, so every configuration is
				// decrypted; a failure on any row propagates and neither out parameter is
				// assigned.
				DataTable table = icoreDB.ExecuteDataTable(@"SELECT dcs.* FROM MobileDeviceConfigSettings dcs");

				DeviceConfigInfo tmpInfo = new DeviceConfigInfo();
				List<DeviceConfig> tmpConfigs = new List<DeviceConfig>();

				foreach( DataRow row in table.Rows )
				{
					var drh = new DataRowHelper( row );

					EvritraDeviceConfigInfo cDevicInfo = new EvritraDeviceConfigInfo();
					// The object created above is replaced through the out parameter; the decrypt
					// path does not set Identity, which is why it is filled in from the row
					// afterwards.
					var deviceConfig = GetDeviceConfig( drh, securityProvider, out cDevicInfo );

					cDevicInfo.Identity = drh.GetInt( "MobileDeviceConfigSettings_Idn", 0 );
					cDevicInfo.ConfigType = drh.GetString( "DeviceConfigTypeName" );
					cDevicInfo.Name = drh.GetString( "DeviceConfigName" );
					cDevicInfo.ConfigDevice = (DeviceConfigInfo.PayloadSource.TargetDevice) drh.GetInt( "DeviceConfigType", 0 );
					cDevicInfo.MultipleOfThisTypeAllowedPerPolicy = drh.GetBool( "MultipleAllowedPerPolicy" );

					tmpInfo.EvritraConfigList.Add( cDevicInfo );
					tmpConfigs.Add( deviceConfig );
				}

				// Both outputs are built in row order, so configs[i] belongs to
				// info.EvritraConfigList[i].
				info = tmpInfo;
				configs = tmpConfigs.ToArray();
			}
		}

		/// <summary>
		/// Serializes the configuration with DeviceConfig.ToTypeAndXml, which also yields the type
		/// name, the multiple-per-policy flag and the target device, then encrypts the XML; a null
		/// or empty result throws ApplicationException, and because callers encrypt before opening
		/// the database, nothing is written on failure.
		/// </summary>
		void ToEncryptedXml( DeviceConfig config, ISecurityProvider securityProvider, out string configType,
			out bool multipleAllowedPerPolicy, out string encryptedXml, out Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetedDevice )
		{
			string xml = null;
			DeviceConfig.ToTypeAndXml(config, out configType, out multipleAllowedPerPolicy, out xml, out targetedDevice);

			encryptedXml = securityProvider.EncryptSecureString(xml.ToSecureString());
			if ( encryptedXml == null || encryptedXml.Length == 0 )
			{
				throw new ApplicationException( "Encryption of the configuration failed" );
			}
		}

		/// <summary>
		/// Adds a new device configuration to the database.
		/// </summary>
		/// <param name="configName"></param>
		/// <param name="config"> configuration object </param>
		/// <returns> returns added configuration id </returns>
		public int AddDeviceConfig( string configName, DeviceConfig config, ISecurityProvider securityProvider )
		{
			string configType;
			bool multipleAllowedPerPolicy;
			string configXml;
			Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetedDevice;

			ToEncryptedXml(config, securityProvider, out configType, out multipleAllowedPerPolicy, out configXml, out targetedDevice);

			// Column names and values are matched by index; the flag is stored as 1 or 0 and the
			// target device as its int value.
			var columnNames = new[] { "DeviceConfigName", "DeviceConfigTypeName", "MultipleAllowedPerPolicy", "DeviceConfigXml", "DeviceConfigType" };
			object[] values = new object[] { configName, configType, multipleAllowedPerPolicy ? 1 : 0, configXml, (int)targetedDevice };

			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				return icoreDB.ExecuteInsert("MobileDeviceConfigSettings",columnNames ,values);
			}
		}

		public void RenameDeviceConfig(Int32 identity, string newName)
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				icoreDB.ExecuteNonQuery("UPDATE MobileDeviceConfigSettings SET DeviceConfigName = ? WHERE MobileDeviceConfigSettings_Idn = ?", newName, identity);
			}
		}
		/// <summary>
		/// Looks up the existing row first, so an unknown identity throws before any encryption or
		/// update is attempted.
		/// </summary>
		public void OverwriteDeviceConfig(int identity, DeviceConfig config, ISecurityProvider securityProvider)
		{
			EvritraDeviceConfigInfo info = GetEvritraDeviceConfigInfo(identity);

			string configType;
			bool multipleAllowedPerPolicy;
			string configXml;
			Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetedDevice;

			ToEncryptedXml(config, securityProvider, out configType, out multipleAllowedPerPolicy, out configXml, out targetedDevice);

			// The type name is compared with exact, case-sensitive string equality; a mismatch
			// throws and the row is left untouched.
			if (configType != info.ConfigType )
			{
				throw new Exception(string.Format("Cannot change type of configuration in OverwriteDeviceConfig from {0} to {1}", info.ConfigType, configType));
			}

			// Only DeviceConfigXml is updated; the stored name, multiple-per-policy flag and
			// target device keep their existing values even if the new configuration reports
			// different ones.
			string[] columnNames = new[] { "DeviceConfigXml" };
			object[] values = new object[] { configXml };

			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				for (int i = 0; i < columnNames.Count(); i++)
				{
					// The column name is formatted into the statement from the constant array
					// above, while the value and the identity are passed as parameters.
					string updateStatement = string.Format("UPDATE MobileDeviceConfigSettings SET {0} = ? WHERE MobileDeviceConfigSettings_Idn = ?", columnNames[i]);
					icoreDB.ExecuteNonQuery(updateStatement, values[i], identity);
				}
			}
		}

		public void DeleteDeviceConfig( object identity )
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				// An int deletes a settings row and a string deletes a payload by UUID; any other
				// runtime type, a boxed long for example, deletes nothing.
				if(identity is int)
				{		
					icoreDB.ExecuteNonQuery("DELETE FROM MobileDeviceConfigSettings WHERE MobileDeviceConfigSettings_Idn = ?", (int)identity);
				}
				else if (identity is string)
				{
					icoreDB.ExecuteNonQuery("DELETE FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", (string)identity);
				}
			}
		}

		public string GetDeviceConfigName( object identity )
		{
			string name = String.Empty;

			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				// Uses the same dispatch as DeleteDeviceConfig: a missing row throws, and an
				// identity that is neither int nor string returns String.Empty without a query.
				if ( identity is int )
				{
					System.Data.DataRow row = icoreDB.ExecuteRow( "select dcs.DeviceConfigName from MobileDeviceConfigSettings dcs where dcs.MobileDeviceConfigSettings_Idn = ?", (int)identity );

					if ( row == null )
					{
						throw new Exception( string.Format( "Configuration {0} not found in database.", identity ) );
					}

					var helpr = new DataRowHelper( row );
					name = helpr.GetString( "DeviceConfigName", null );				
				}
				else if (identity is string)
				{
					System.Data.DataRow row = icoreDB.ExecuteRow("SELECT PayloadDisplayName FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", (string)identity);

					if ( row == null )
					{
						throw new Exception( string.Format( "Configuration {0} not found in database.", identity ) );
					}

					var helpr = new DataRowHelper( row );
					name = helpr.GetString( "PayloadDisplayName", null );
				}
				
			}
			return name;
		}

		/// <summary>
		/// Gets the identity of a device configuration by its name.
		/// </summary>
		/// <param name="deviceConfigName"></param>
		/// <returns></returns>
		public int GetDeviceConfigIdentity( string deviceConfigName )
		{
			using( IDatabase icoreDB = DBProvider.GetDatabaseInstance() )
			{
				System.Data.DataRow row = icoreDB.ExecuteRow( "select dcs.MobileDeviceConfigSettings_Idn from MobileDeviceConfigSettings dcs where dcs.DeviceConfigName = ?", deviceConfigName );
		
				// Names are matched by SQL equality; when no row matches, an exception naming the
				// configuration is thrown.
				if ( row == null )
				{
					throw new Exception( string.Format( "Configuration {0} not found in database.", deviceConfigName ) );
				}

				var helpr = new DataRowHelper( row );
				return helpr.GetInt( "MobileDeviceConfigSettings_Idn" );
			}
		}

		public EvritraDeviceConfigInfo GetEvritraDeviceConfigInfo( int identity )
		{
			using( IDatabase icoreDB = DBProvider.GetDatabaseInstance() )
			{
				System.Data.DataRow row = icoreDB.ExecuteRow( "select dcs.DeviceConfigName, dcs.DeviceConfigTypeName, dcs.MultipleAllowedPerPolicy, dcs.DeviceConfigType from MobileDeviceConfigSettings dcs where dcs.MobileDeviceConfigSettings_Idn = ?", identity );
		
				if ( row == null )
				{
					throw new Exception( string.Format( "Configuration {0} not found in database.", identity ) );
				}

				var helpr = new DataRowHelper( row );

				// Identity is not part of the query, so it is left at its default in the returned
				// object; the caller already holds it.
				return new EvritraDeviceConfigInfo()
				{
					Name = helpr.GetString( "DeviceConfigName" ),
					ConfigType = helpr.GetString( "DeviceConfigTypeName" ),
					ConfigDevice = (DeviceConfigInfo.PayloadSource.TargetDevice) helpr.GetInt( "DeviceConfigType", 0 ),
					MultipleOfThisTypeAllowedPerPolicy = helpr.GetBool( "MultipleAllowedPerPolicy" ),
				};
			}
		}

		//Gets information about a general payload with a given PayloadUUID
		public GeneralDeviceConfigInfo GetGeneralDeviceConfigInfo( string identity )
		{		

			GeneralDeviceConfigInfo generalDeviceInfo = new GeneralDeviceConfigInfo();

			// A null or empty UUID returns an empty object without a query, whereas a non-empty
			// UUID with no row throws.
			if (string.IsNullOrEmpty(identity))
				return generalDeviceInfo;
			
			using( IDatabase icoreDB = DBProvider.GetDatabaseInstance() )
			{
				System.Data.DataRow row = icoreDB.ExecuteRow(@"SELECT PayloadIdentifier, PayloadDisplayName, PayloadDescription, PayloadOrganization, PayloadType, PayloadVersion,
																PayloadBlob, ModifiedDateTime FROM O_MobileProfileConfigItem where PayloadUUID = ?"
																, identity);
				
				if ( row == null )
				{
					throw new Exception( string.Format( "Configuration {0} not found in database.", identity ) );
				}
				var helpr = new DataRowHelper( row );

				// PayloadUUID is copied from the argument rather than read from the row.
				generalDeviceInfo = new GeneralDeviceConfigInfo()
				{
					PayloadUUID = identity,
					PayloadIdentifier = helpr.GetString("PayloadIdentifier"),
					PayloadDisplayName = helpr.GetString( "PayloadDisplayName" ),
					PayloadDescription = helpr.GetString( "PayloadDescription" ),
					PayloadOrganization = helpr.GetString( "PayloadOrganization" ),
					PayloadType = helpr.GetString( "PayloadType" ),
					PayloadVersion = helpr.GetInt( "PayloadVersion" ),
					PayloadBlob = helpr.GetString( "PayloadBlob" ),
					ModifiedDateTime = helpr.GetDateTime("ModifiedDateTime")
				};
			}

			return generalDeviceInfo;
		}

		//Gets details about a general payload type
		public Mobile.Public.Configurations.GeneralDeviceConfigDetails GetGeneralDeviceConfigDetails( string type )
		{

			Mobile.Public.Configurations.GeneralDeviceConfigDetails generalDeviceDetails = new Mobile.Public.Configurations.GeneralDeviceConfigDetails();

			// As with GetGeneralDeviceConfigInfo, an empty type returns an empty object and an
			// unknown type throws.
			if (string.IsNullOrEmpty(type))
				return generalDeviceDetails;

			using (IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				System.Data.DataRow row = icoreDB.ExecuteRow("SELECT * FROM O_MobileProfileConfigInfo where PayloadType = ?", type);

				if (row == null)
				{
					throw new Exception(string.Format("Payload details for type {0} not found in database.", type));
				}
				var helpr = new DataRowHelper(row);


				// Maps the single O_MobileProfileConfigInfo row for this PayloadType to its
				// identity, operating system and maximum payload count.
				generalDeviceDetails = new Mobile.Public.Configurations.GeneralDeviceConfigDetails()
				{
					Identity = helpr.GetInt("O_MobileProfileConfigInfo_Idn"),
					PayloadType = type,
					PayloadOS = helpr.GetString("PayloadOS"),
					MaxPayloads = helpr.GetInt("MaxPayloads")
				};
			}

			return generalDeviceDetails;
		}

		//Gets a general payload together with the details of its payload type
		public GeneralDeviceConfigAll GetGeneralDeviceConfigAll(string identity)
		{
			GeneralDeviceConfigAll generalDeviceAll = new GeneralDeviceConfigAll();
			// Every exception is swallowed. For an unknown UUID, Info is never assigned. If the
			// payload is found but its type details are missing, Info is set and Details stays
			// unset.
			try
			{
				generalDeviceAll.Info = GetGeneralDeviceConfigInfo(identity);

				// Details are only looked up when the payload has a type; an empty UUID yields an
				// empty Info, so this step is skipped.
				if (!string.IsNullOrEmpty(generalDeviceAll.Info.PayloadType))
				{
					generalDeviceAll.Details = GetGeneralDeviceConfigDetails(generalDeviceAll.Info.PayloadType);
				}
			}
			catch { }

			return generalDeviceAll;
		}

		/// <summary>
		/// Fills the metadata and returns the XML still encrypted; Identity is not set here.
		/// </summary>
		static void GetDeviceConfigAsEncryptedString( DataRowHelper rowHelper, out EvritraDeviceConfigInfo configInfo, out string configXml )
		{
			configInfo = new EvritraDeviceConfigInfo();

			configInfo.Name = rowHelper.GetString( "DeviceConfigName" );
			configInfo.ConfigType = rowHelper.GetString( "DeviceConfigTypeName" );
			configInfo.MultipleOfThisTypeAllowedPerPolicy = rowHelper.GetBool( "MultipleAllowedPerPolicy" );
			configXml = rowHelper.GetString( "DeviceConfigXml" );
			configInfo.ConfigDevice = (DeviceConfigInfo.PayloadSource.TargetDevice) rowHelper.GetInt( "DeviceConfigType", 0 );
		}

		static void GetDeviceConfigAsEncryptedString( Int32 identity, out EvritraDeviceConfigInfo configInfo, out string configXml )
		{
			using( IDatabase icoreDB = DBProvider.GetDatabaseInstance() )
			{
				// Loads the whole row so the shared row-based overload can read both the metadata
				// and the encrypted XML.
				System.Data.DataRow row = icoreDB.ExecuteRow( "select dcs.* from MobileDeviceConfigSettings dcs where dcs.MobileDeviceConfigSettings_Idn = ?", identity );
		
				if ( row == null )
				{
					throw new Exception( string.Format( "Configuration {0} not found in database.", identity ) );
				}

				var helpr = new DataRowHelper( row );
				GetDeviceConfigAsEncryptedString(helpr, out configInfo, out configXml);
			}
		}

		static void GetDeviceConfigAsXml( DataRowHelper rowHelper, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo, out SecureString configXml )
		{
			string encryptedXml;

			GetDeviceConfigAsEncryptedString( rowHelper, out configInfo, out encryptedXml );
			// Decryption yields a SecureString, which is kept until DeviceConfig.FromTypeAndXml
			// needs plain text.
			configXml = securityProvider.DecryptString( encryptedXml );
		}

		static void GetDeviceConfigAsXml( Int32 identity, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo, out SecureString configXml )
		{
			string encryptedXml;

			GetDeviceConfigAsEncryptedString( identity, out configInfo, out encryptedXml );
			configXml = securityProvider.DecryptString( encryptedXml );
		}

		static DeviceConfig GetDeviceConfigImpl( DataRowHelper rowHelper, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo )
		{
			SecureString configXml;

			GetDeviceConfigAsXml( rowHelper, securityProvider, out configInfo, out configXml );
			// The stored type name selects which configuration class FromTypeAndXml builds from
			// the decrypted XML.
			return DeviceConfig.FromTypeAndXml( configInfo.ConfigType, configXml.ToUnsecureString() );
		}

		static DeviceConfig GetDeviceConfigImpl( Int32 identity, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo )
		{
			SecureString configXml;

			GetDeviceConfigAsXml( identity, securityProvider, out configInfo, out configXml );
			return DeviceConfig.FromTypeAndXml( configInfo.ConfigType, configXml.ToUnsecureString() );
		}


		DeviceConfig GetDeviceConfig( DataRowHelper rowHelper, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo )
		{
			return GetDeviceConfigImpl( rowHelper, securityProvider, out configInfo );
		}

		public DeviceConfig GetEvritraDeviceConfig( Int32 identity, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo )
		{
			return GetDeviceConfigImpl( identity, securityProvider, out configInfo );
		}

		/// <summary>
		/// Uses a direct cast, so asking for a type that does not match the stored configuration
		/// throws InvalidCastException instead of returning null.
		/// </summary>
		public T GetDeviceConfigAs<T>( Int32 identity, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo )
			where T : DeviceConfig
		{
			DeviceConfig tmp = GetDeviceConfigImpl( identity, securityProvider, out configInfo );

			return (T) tmp;
		}
	}
}
