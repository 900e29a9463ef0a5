/*
 * Storage for device policies, keyed by integer identity, with a rank that orders them. The rank
 * order is used when the caller asks for it. Policies carry iOS settings, enrollment settings and
 * enrollment payload lists. Certificate and iOS payloads come back as general config info records.
 */
using Mobile.Public;
using Mobile.Public.Profiles;
using Mobile.Public.IOSSettings;
using Mobile.Public.Configurations;
using System.Collections.Generic;

namespace Mobile.Business.Database
{
	public interface IDevicePolicySettingsDb
	{
		int[] GetDevicePolicyIdentities( bool orderByRank );

		int AddDevicePolicy( MobileDevicePolicy policy );

		void RenamePolicy( int identity, string newName, string newDescription );

		/// <summary>
		/// Exchanges the ranks of two policies, which changes the order returned by ranked identity
		/// lists.
		/// </summary>
		void SwapRank( int firstId, int secondId );

		bool CheckupOnSelmelin();

		void OverwriteDevicePolicy( int identity, MobileDevicePolicy policy );

		void DeleteDevicePolicy( int identity );

		string GetDevicePolicyName( int identity );

		int GetDevicePolicyRanking( int identity );

		/// <summary>
		/// The target-device filter limits which payloads are loaded into the returned policy.
		/// </summary>
		MobileDevicePolicy GetDevicePolicy( int identity, DeviceConfigInfo.PayloadSource.TargetDevice deviceTypeFilter );

		int GetDefaultPolicyID();

		iOSSettings GetIOSSettings( int identity );

		void UpdateIOSSettings(iOSSettings settings);

		iOSEnrollmentSettings GetIOSEnrollmentSettings( int identity );

		void UpdateIOSEnrollmentSettings( iOSEnrollmentSettings settings );

		List<GeneralDeviceConfigInfo> GetCertificatePayloads(CertificatePayloadTypes.PayloadType type);
		List<GeneralDeviceConfigInfo> GetiOSPayloads(bool filtered);

		List<string> GetEnrollmentPayloads(int identity);
		void UpdateEnrollmentPayloads(List<string> payloads);
		GeneralDeviceConfigInfo GetGeneralPayload(string payloadIdentity);
	}
}
