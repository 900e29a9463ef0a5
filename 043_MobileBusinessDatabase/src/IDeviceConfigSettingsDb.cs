/*
 * Storage for device configurations, keyed by integer identity. Reads and writes of full
 * configurations take an ISecurityProvider. Delete and name lookup take an object identity, and
 * general payload lookups take string identities or types. One reader returns a configuration
 * together with its info record through an out parameter.
 */
using Mobile.Public;
using Mobile.Public.Configurations;
namespace Mobile.Business.Database
{
	public interface IDeviceConfigSettingsDb
	{
		DeviceConfigInfo GetDeviceConfigInformation();

		/// <summary>
		/// Returns the shared info record and all configurations together through out parameters.
		/// </summary>
		void GetDeviceConfigurations(ISecurityProvider securityProvider, out DeviceConfigInfo info, out DeviceConfig[] configs);

		int AddDeviceConfig(string configName, DeviceConfig config, ISecurityProvider securityProvider);

		void OverwriteDeviceConfig(int identity, DeviceConfig config, ISecurityProvider securityProvider);

		void RenameDeviceConfig(int identity, string newName);

		void DeleteDeviceConfig( object identity );

		string GetDeviceConfigName( object identity );

		EvritraDeviceConfigInfo GetEvritraDeviceConfigInfo(int identity);

		GeneralDeviceConfigInfo GetGeneralDeviceConfigInfo(string identity);

		GeneralDeviceConfigDetails GetGeneralDeviceConfigDetails(string type);

		GeneralDeviceConfigAll GetGeneralDeviceConfigAll(string identity);

		int GetDeviceConfigIdentity(string deviceConfigName);

		DeviceConfig GetEvritraDeviceConfig(int identity, ISecurityProvider securityProvider, out EvritraDeviceConfigInfo configInfo);
	}
}
