/*
 * Declares the WCF service contract that clients call over HTTP with JSON to upload discovered
 * mobile devices, queue push requests against devices or users, and read or edit device policies,
 * device configurations, mailbox exceptions, stored credentials and discovery settings. Every
 * operation is exposed through WebGet, which answers HTTP GET, or WebInvoke, which answers POST
 * when no Method is given, and every one uses JSON for both request and response. Several push
 * requests come in three matching forms: a data object plus a ServerTypes value, an array of
 * computer ids, or an array of user names. GET operations bind their parameters from the query
 * string. POST operations with a wrapped body read one JSON object whose member names match the
 * parameter names.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

using Mobile.Public.Configurations;
using Mobile.Public.IOSSettings;
using Mobile.Public.Profiles;

namespace Mobile.Public {
	/// <summary>
	/// ServiceKnownType registers string and string[] with the serializer for all operations of
	/// this contract, so values of those types can be read and written where a member is declared
	/// with a more general type.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(String))]
	[ServiceKnownType(typeof(String[]))]
	public interface IMobileWebService {
		/// <summary>
		/// With a wrapped request body the POST carries one object keyed by parameter name, for
		/// example {"presentDevices":[...],"handlerName":"h","handlerVersion":"1"}. The ErrorCodes
		/// result comes back wrapped as {"UploadDeviceDiscoveryResult":n}, where n is the enum's
		/// numeric value.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		ErrorCodes UploadDeviceDiscovery(List<Device> presentDevices, string handlerName, string handlerVersion);
		
		/// <summary>
		/// Single-device counterpart of UploadDeviceDiscovery with the same handler fields. The
		/// lone device still has to be sent under the member name "device" because the body is
		/// wrapped.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		ErrorCodes UploadDevice(Device device, string handlerName, string handlerVersion);

		/// <summary>
		/// Has no UriTemplate or BodyStyle, so the default template applies: GET on a path named
		/// after the method, with no query values. Because it returns void, the response body is
		/// empty.
		/// </summary>
		[OperationContract]
		[WebGet(RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void PushGetDevicesRequest();
		
		/// <summary>
		/// First of three wipe forms. Here the targets come inside WipeDeviceCommandData, and
		/// serverType is a ServerTypes enum that is sent as its numeric value in the JSON body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void PushWipeDeviceRequest(WipeDeviceCommandData data, ServerTypes serverType);
		
		/// <summary>
		/// Targets devices by computer id instead of a data object, for example
		/// {"computerIdns":[12,15]}. No ServerTypes value is passed in this form.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushWipeDeviceRequestUsingComputerIdns(int[] computerIdns);
		
		/// <summary>
		/// Targets devices by owning user name, for example {"userNames":["u1","u2"]}. Like the id
		/// form, it takes no ServerTypes value.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushWipeDeviceRequestForUsers(string[] userNames);
		
		/// <summary>
		/// Cancel counterpart of PushWipeDeviceRequest, with the same data type and server type, so
		/// a cancel can be built from the same payload that queued the wipe.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushCancelWipeDeviceRequest(WipeDeviceCommandData data, ServerTypes serverType);

		/// <summary>
		/// Cancel form keyed by computer ids, matching PushWipeDeviceRequestUsingComputerIdns.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushCancelWipeDeviceRequestUsingComputerIdns(int[] computerIdns);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushCancelWipeDeviceRequestForUsers(string[] userNames);
		
		/// <summary>
		/// Remove-partnership requests repeat the three-form pattern: a data object with
		/// ServerTypes, computer ids, or user names.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void PushRemovePartnershipRequest(RemovePartnershipCommandData data, ServerTypes serverType);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void PushRemovePartnershipRequestUsingComputerIdns(int[] computerIdns);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void PushRemovePartnershipRequestForUsers(string[] userNames);
		
		/// <summary>
		/// Whole-mailbox allow or deny. In the data-object form the flag travels inside
		/// ActiveSyncAllowedData. The id and user forms below take it as a separate allowed member.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncPermissionRequest(ActiveSyncAllowedData allowedData, ServerTypes serverType);
		
		/// <summary>
		/// Example body: {"computerIdns":[7,9],"allowed":false} sends one flag that is applied to
		/// both ids.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncPermissionRequestUsingComputerIdns(int[] computerIdns, bool allowed);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncPermissionRequestForUsers(string[] userNames, bool allowed);
		
		// *** WhiteList *** //
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDeviceWhiteListRequest(DeviceListData allowedDevices, ServerTypes serverType);
		
		/// <summary>
		/// Targets are integer computer ids, but the allowed device ids are strings, so the two
		/// arrays have unrelated element types and lengths.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDeviceWhiteListRequestUsingComputerIdns(int[] computerIdns, string[] allowedDeviceIDs);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDeviceWhiteListRequestForUsers(string[] userNames, string[] allowedDeviceIDs);
		
		
		/// <summary>
		/// Unlike the whitelist operations above, this family carries allowed and denied device ids
		/// together.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDevicePermissionRequest(ActiveSyncDevicePermissionData data, ServerTypes serverType);
		
		/// <summary>
		/// Example body: {"computerIdns":[3],"allowedDeviceIDs":["a"],"deniedDeviceIDs":["b","c"]}.
		/// The contract does not require the arrays to have matching lengths.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDevicePermissionRequestUsingComputerIdns(int[] computerIdns, string[] allowedDeviceIDs, string[] deniedDeviceIDs);
		
		/// <summary>
		/// User-name form of the allowed/denied permission push, with the same two independent
		/// string arrays.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetMailboxActiveSyncDevicePermissionRequestForUsers(string[] userNames, string[] allowedDeviceIDs, string[] deniedDeviceIDs);



		// *** WhiteList for Access Rule design *** //

		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushAddActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType);
		
		/// <summary>
		/// Add, Update, Remove and Get of access rules all take the same
		/// ActiveSyncDeviceAccessRuleData plus ServerTypes shape. The contract does not say which
		/// fields each one reads.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushUpdateActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType);
		
		/// <summary>
		/// Removal uses the same rule data type as add and update, so a rule object obtained
		/// elsewhere can be posted back unchanged.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushRemoveActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType);

		/// <summary>
		/// Returns void like the other Push operations, so the HTTP response carries no rule data
		/// even though the request asks to get rules.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushGetActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType);
		
		
		/// <summary>
		/// Also returns void, so organization settings are not returned in this response.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushGetActiveSyncOrganizationSettingsRequest(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType);

		/// <summary>
		/// Set counterpart of PushGetActiveSyncOrganizationSettingsRequest, with the same
		/// ActiveSyncOrganizationSettingsData and ServerTypes inputs.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void PushSetActiveSyncOrganizationSettingsRequest(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType);
		
		/// <summary>
		/// The UriTemplate path is PolicyAssignment rather than the method name, so clients call
		/// GET .../PolicyAssignment?adIdentity=x. Here adIdentity is a string, whereas
		/// GetActiveDirectoryPolicyID takes it as an int.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="PolicyAssignment?adIdentity={adIdentity}",
			  BodyStyle=WebMessageBodyStyle.Wrapped, 
			  RequestFormat=WebMessageFormat.Json, 
			  ResponseFormat=WebMessageFormat.Json)]
		List<AssignedPolicy> GetPoliciesAssignment(string adIdentity);

		/// <summary>
		/// ADTypeFilter is a complex type, which the default query-string converter cannot bind, so
		/// this lookup is a POST with the filter in the body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int[] GetActiveDirectoryEntryIDsWithPolicy(ADTypeFilter filter);
		
		/// <summary>
		/// adIdentity is parsed from the query text into an int. A non-numeric value such as
		/// adIdentity=abc fails conversion, and the method is never invoked.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetActiveDirectoryPolicyID?adIdentity={adIdentity}", 
						BodyStyle = WebMessageBodyStyle.Wrapped, 
						RequestFormat = WebMessageFormat.Json, 
						ResponseFormat = WebMessageFormat.Json)]
		int GetActiveDirectoryPolicyID(int adIdentity);
		
		/// <summary>
		/// The ADEntry result arrives wrapped as {"GetActiveDirectoryEntryResult":{...}}, and
		/// clients must unwrap that member.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetActiveDirectoryEntry?identity={identity}", 
						BodyStyle = WebMessageBodyStyle.Wrapped, 
						RequestFormat = WebMessageFormat.Json, 
						ResponseFormat = WebMessageFormat.Json)]
		ADEntry GetActiveDirectoryEntry(int identity);
		
		/// <summary>
		/// Takes a whole ADEntry object, so an entry read with GetActiveDirectoryEntry can be
		/// posted back here together with a policyID.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json,
				    ResponseFormat=WebMessageFormat.Json)]
		void SetADEntryPolicy(ADEntry entry, int policyID);
		
		/// <summary>
		/// A state-changing call exposed as GET, keyed only by the integer identity in the query
		/// string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="DeleteADEntryPolicy?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void DeleteADEntryPolicy(int identity);
		
		/// <summary>
		/// The pretty default policy name and description are passed on this call and on most
		/// policy calls below. As query values they must be URL-encoded when they contain spaces,
		/// &amp; or =.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetDevicePolicyIdentities?prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		int[] GetDevicePolicyIdentities(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);

		/// <summary>
		/// No BodyStyle is set, so the default bare style applies and the response is a plain JSON
		/// number such as 3, not {"GetDefaultPolicyIDResult":3} as with the wrapped operations
		/// around it.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetDefaultPolicyID?prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}", 
				  RequestFormat=WebMessageFormat.Json, 
				  ResponseFormat=WebMessageFormat.Json)]
		int GetDefaultPolicyID(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);
		
		/// <summary>
		/// The int result comes back as AddDevicePolicyResult inside the wrapped response.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		int AddDevicePolicy(MobileDevicePolicy policy, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);
		
		/// <summary>
		/// identity selects the policy to replace, and the full MobileDevicePolicy travels in the
		/// same wrapped body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void OverwriteDevicePolicy(int identity, MobileDevicePolicy policy, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);
		
		/// <summary>
		/// Delete is a GET with three query values, identity plus the two pretty default strings.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "DeleteDevicePolicy?identity={identity}&prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		void DeleteDevicePolicy(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);

		[OperationContract]
		[WebGet(UriTemplate = "GetDevicePolicyName?identity={identity}&prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		string GetDevicePolicyName(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);

		/// <summary>
		/// All five values, including the new name and description, travel in the query string, so
		/// each needs URL-encoding.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="RenameDevicePolicy?identity={identity}&newName={newName}&newDescription={newDescription}&prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void RenameDevicePolicy(int identity, string newName, string newDescription, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);
		
		/// <summary>
		/// The query key is filter, but the template binds it to the deviceTypeFilter parameter, so
		/// clients send filter=..., not deviceTypeFilter=.... The value is converted from query
		/// text into the nested TargetDevice enum.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetDevicePolicy?identity={identity}&prettyDefaultPolicyName={prettyDefaultPolicyName}&prettyDefaultPolicyDescription={prettyDefaultPolicyDescription}&filter={deviceTypeFilter}", 
			  BodyStyle = WebMessageBodyStyle.Wrapped, 
			  RequestFormat = WebMessageFormat.Json, 
			  ResponseFormat = WebMessageFormat.Json)]
		MobileDevicePolicy GetDevicePolicy(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription, Configurations.DeviceConfigInfo.PayloadSource.TargetDevice deviceTypeFilter);
		
	    /// <summary>
	    /// The JSON serializer writes a Dictionary&lt;string,int&gt; as an array of key/value
	    /// objects, for example [{"Key":"CN=x","Value":4}], not as a plain JSON object.
	    /// </summary>
	    [OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		Dictionary<string, int> GetDistinguishedNameToPolicyMap();
		
		/// <summary>
		/// The map parameter takes the same Key/Value array shape that
		/// GetDistinguishedNameToPolicyMap returns. With a wrapped body the two out parameters come
		/// back next to the bool, for example
		/// {"GetPolicyNameResult":true,"policyName":"p","inheritedFrom":"CN=y"}.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool GetPolicyName(string domainName, string userName, string password, string distinguishedName, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription, 
		Dictionary<string, int> distinguishedNameToPolicyMap,
		out string policyName, out string inheritedFrom);
		
		/// <summary>
		/// A state-changing GET that takes two policy identities from the query string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="SwapPolicyRanks?firstIdentity={firstIdentity}&secondIdentity={secondIdentity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void SwapPolicyRanks(int firstIdentity, int secondIdentity);
		
		/// <summary>
		/// A parameterless POST. Its bool result is returned as CheckupOnSelmelinResult.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool CheckupOnSelmelin();
		
		/// <summary>
		/// Forms an enrolled/unenrolled pair with DeviceHasUnEnrolled below. Both take an integer
		/// deviceIdentity from the query string and return a bool.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "DeviceHasEnrolled?deviceIdentity={deviceIdentity}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		bool DeviceHasEnrolled(int deviceIdentity);
		
		[OperationContract]
		[WebGet(UriTemplate = "DeviceHasUnEnrolled?deviceIdentity={deviceIdentity}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		bool DeviceHasUnEnrolled(int deviceIdentity);
		
		/// <summary>
		/// The string result is a JSON string value, so any structured text it contains arrives
		/// escaped inside that string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "MDMGetDeviceConfiguration?deviceIdentity={deviceIdentity}", 
						BodyStyle = WebMessageBodyStyle.Wrapped, 
						RequestFormat = WebMessageFormat.Json, 
						ResponseFormat = WebMessageFormat.Json)]
		string MDMGetDeviceConfiguration(int deviceIdentity);
		
		/// <summary>
		/// Takes no parameters and returns a wrapped string.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					  RequestFormat=WebMessageFormat.Json, 
					  ResponseFormat=WebMessageFormat.Json)]
		string WindowsAuthSvc();
		
		/// <summary>
		/// Returns only the DeviceConfigInfo, while GetDeviceConfigurations below returns it
		/// together with the configuration array.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceConfigInfo GetDeviceConfigInformation();
		
		/// <summary>
		/// Returns void with two out parameters, so the wrapped response holds only those members,
		/// for example {"info":{...},"configs":[...]}, and has no GetDeviceConfigurationsResult
		/// member.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void GetDeviceConfigurations(out DeviceConfigInfo info, out DeviceConfig[] configs);

		/// <summary>
		/// The int result comes back as AddDeviceConfigResult. configName is a separate member of
		/// the body, not a field read from config.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int AddDeviceConfig(string configName, DeviceConfig config);
		
		/// <summary>
		/// Replaces the configuration stored under the integer identity with the posted
		/// DeviceConfig.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		void OverwriteDeviceConfig(int identity, DeviceConfig config);
		
		/// <summary>
		/// Device configs are keyed by int identity, while the general config operations just below
		/// use string identities.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="DeleteDeviceConfig?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteDeviceConfig(int identity);

		/// <summary>
		/// identity here is a string taken as-is from the query, so no numeric conversion happens
		/// for this family.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="DeleteDeviceGeneralConfig?identity={identity}",
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteDeviceGeneralConfig(string identity);
		
		/// <summary>
		/// Name lookup by int identity. GetDeviceConfigIdentity does the reverse, by name.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetDeviceConfigName?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped,
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		string GetDeviceConfigName(int identity);
		
		[OperationContract]
		[WebGet(UriTemplate="GetDeviceGeneralConfigName?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped,
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		string GetDeviceGeneralConfigName(string identity);

		/// <summary>
		/// WebInvoke with a UriTemplate but no Method defaults to POST, so this read must be sent
		/// as a POST even though its only input, identity, is in the query string. The same holds
		/// for the next four operations.
		/// </summary>
		[OperationContract]
		[WebInvoke(UriTemplate="GetEvritraDeviceConfigInfo?identity={identity}",
						BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		EvritraDeviceConfigInfo GetEvritraDeviceConfigInfo(int identity);
		
		[OperationContract]
		[WebInvoke(UriTemplate="GetGeneralDeviceConfigInfo?identity={identity}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		GeneralDeviceConfigInfo GetGeneralDeviceConfigInfo(string identity);
		
		/// <summary>
		/// The type query value is passed through as a string and returns the details for that
		/// type.
		/// </summary>
		[OperationContract]
		[WebInvoke(UriTemplate="GetGeneralDeviceConfigDetails?type={type}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		GeneralDeviceConfigDetails GetGeneralDeviceConfigDetails(string type);
		
		[OperationContract]
		[WebInvoke(UriTemplate="GetGeneralDeviceConfigAll?identity={identity}",
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		GeneralDeviceConfigAll GetGeneralDeviceConfigAll(string identity);
		
		/// <summary>
		/// Also a default POST with both values in the query string, whereas RenameDevicePolicy is
		/// a GET.
		/// </summary>
		[OperationContract]
		[WebInvoke(UriTemplate="RenameDeviceConfig?identity={identity}&newName={newName}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void RenameDeviceConfig(int identity, string newName);
		
		/// <summary>
		/// The response carries the DeviceConfig as GetDeviceConfigResult and the out configInfo as
		/// its own member. configInfo has the same type that GetEvritraDeviceConfigInfo returns.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceConfig GetDeviceConfig(int identity, out EvritraDeviceConfigInfo configInfo);

		/// <summary>
		/// deviceConfigName needs URL-encoding when it contains reserved characters.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetDeviceConfigIdentity?deviceConfigName={deviceConfigName}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int GetDeviceConfigIdentity(string deviceConfigName);
		
		/// <summary>
		/// The block type is read as a string. SetBlockType below takes the same string through the
		/// enumBlockType query value and reports its outcome as a bool.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		string GetBlockType();
		
		[OperationContract]
		[WebGet(UriTemplate="SetBlockType?enumBlockType={enumBlockType}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool SetBlockType(string enumBlockType);
		
		/// <summary>
		/// A string getter paired with SetNotificationEmailAddress, which returns a bool.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		string GetNotificationEmailAddress();
		
		/// <summary>
		/// The address is sent in the query string, so characters such as + must be URL-encoded or
		/// they will be read as spaces.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="SetNotificationEmailAddress?emailAddress={emailAddress}", 
					BodyStyle=WebMessageBodyStyle.Wrapped,
						RequestFormat=WebMessageFormat.Json,
						ResponseFormat=WebMessageFormat.Json)]
		bool SetNotificationEmailAddress(string emailAddress);
		
		/// <summary>
		/// Follows the same string get and bool set pair as the block type and notification
		/// address.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		string GetGrandfather();
		
		[OperationContract]
		[WebGet(UriTemplate="SetGrandfather?grandFather={grandFather}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool SetGrandfather(string grandFather);
		
		/// <summary>
		/// Posts the whole ActiveSyncDeviceTypeAccessDataList. GetDeviceTypeList returns the same
		/// type, so a list can be read, edited and posted back.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateDeviceTypeList(ActiveSyncDeviceTypeAccessDataList data);

		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		ActiveSyncDeviceTypeAccessDataList GetDeviceTypeList();

		/// <summary>
		/// Another string get paired with a bool-returning set, this one for the MDM server value.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		string GetMDMServer();
		
		[OperationContract]
		[WebGet(UriTemplate="SetMDMServer?mdmServer={mdmServer}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool SetMDMServer(string mdmServer);
		
		/// <summary>
		/// Takes an integer deviceIdentity from the query string and returns a bool.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="UnblockDevice?deviceIdentity={deviceIdentity}", 
						BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		bool UnblockDevice(int deviceIdentity);
		
		/// <summary>
		/// A POST for the same reason as GetActiveDirectoryEntryIDsWithPolicy: the ADTypeFilter
		/// argument cannot be bound from the query string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int[] GetIdentitiesWithException(ADTypeFilter filter);
		
		/// <summary>
		/// Both ids are integers parsed from the query string. A non-numeric value fails before the
		/// method runs.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="SetException?identity={identity}&exceptionID={exceptionID}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void SetException(int identity, int exceptionID);
		
		[OperationContract]
		[WebGet(UriTemplate="FindException?identity={identity}&exceptionID={exceptionID}", 
					BodyStyle=WebMessageBodyStyle.Wrapped,
					RequestFormat=WebMessageFormat.Json,
					ResponseFormat=WebMessageFormat.Json)]
		bool FindException(int identity, ref int exceptionID);
		
		/// <summary>
		/// Removes by entry identity. DeleteAllWithExceptionID below removes by exception id
		/// instead.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="DeleteException?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteException(int identity);
		
		[OperationContract]
		[WebGet(UriTemplate="DeleteAllWithExceptionID?exceptionID={exceptionID}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteAllWithExceptionID(int exceptionID);
		
		/// <summary>
		/// Bare response, because no BodyStyle is set, so the result is a plain JSON number.
		/// </summary>
		[OperationContract]
		[WebGet(RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int GetDefaultExceptionIdentity();
			
		/// <summary>
		/// Also bare, so the result is a top-level JSON array of strings.
		/// </summary>
		[OperationContract]
		[WebGet(RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		string[] GetExceptionNames();
		
		[OperationContract]
		[WebGet(UriTemplate="GetIdentityByName?name={name}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int GetIdentityByName(string name);
		
		/// <summary>
		/// Returns the MailboxException for an integer identity. UpdateMailboxException posts that
		/// type back together with the same identity.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetMailboxException?identity={identity}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		MailboxException GetMailboxException(int identity);
		
		/// <summary>
		/// serverType is a plain string here, not the ServerTypes enum that the push operations
		/// use.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="AddMailboxException?exceptionName={exceptionName}&serverType={serverType}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		int AddMailboxException(string exceptionName, string serverType);
		
		/// <summary>
		/// Deletes by exception name, while update and get work by integer identity.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="DeleteMailboxException?name={name}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteMailboxException(string name);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateMailboxException(int identity, MailboxException data);
		
		/// <summary>
		/// Rule lists are keyed by exceptionIdn and use ActiveSyncDevicePermissionData, the same
		/// type that PushSetMailboxActiveSyncDevicePermissionRequest accepts.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="GetMailboxRuleList?exceptionIdn={exceptionIdn}", 
			  BodyStyle=WebMessageBodyStyle.Wrapped, 
			  RequestFormat=WebMessageFormat.Json, 
			  ResponseFormat=WebMessageFormat.Json)]
		ActiveSyncDevicePermissionData GetMailboxRuleList(int exceptionIdn);
		
		/// <summary>
		/// Posts a full permission data object for one exception id. ClearMailboxRuleList takes
		/// only the id.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateMailboxRuleList(int exceptionIdn, ActiveSyncDevicePermissionData data);
		
		[OperationContract]
		[WebGet(UriTemplate="ClearMailboxRuleList?exceptionIdn={exceptionIdn}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void ClearMailboxRuleList(int exceptionIdn);
		
		/// <summary>
		/// Parameterless GET. The array comes back wrapped under GetWipedDevicesInfoResult.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		WipedDeviceUIData[] GetWipedDevicesInfo();

		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		GetDevicesUIData[] Get_GetDevices_Info();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped,
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		string[] GetUsersNames();
		
		/// <summary>
		/// Single-user lookup uses GET with the name in the query string. The multi-user form below
		/// needs POST because an array cannot be bound from the query string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetDevicesForUserName?userName={userName}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesForUserName(string userName);
		
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesForUserNames(string[] userNames);
		
		/// <summary>
		/// Like the next four lookups, takes no parameters and returns a DeviceUIData array.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetRecentlyDiscoveredDevices();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetOwnedDevices();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesNotOwned();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesAboutToBeWiped();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
						RequestFormat=WebMessageFormat.Json, 
						ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesThatHaveBeenWiped();
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetAllDevices();
		
		/// <summary>
		/// Integer ids in the POST body, for example {"computerIds":[4,8]}. Here the parameter is
		/// named computerIds, not computerIdns, and the JSON member must match that spelling.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		DeviceUIData[] GetDevicesForComputerIds(int[] computerIds);
		
		/// <summary>
		/// The member name here is computerIdns, unlike computerIds in GetDevicesForComputerIds.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteMobileDevices(int[] computerIdns);
		
		/// <summary>
		/// Command guids are sent as strings. GetLogData below takes one such guid from the query
		/// string.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void DeleteCommands(string[] commandGuids);

		[OperationContract]
		[WebGet(UriTemplate = "GetLogData?commandGuid={commandGuid}", 
					BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		string GetLogData(string commandGuid);
		
		/// <summary>
		/// Both values are bound from the query string of a GET.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="StoreExchange2007Credentials?userName={userName}&password={password}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void StoreExchange2007Credentials(string userName, string password);
		
		/// <summary>
		/// Returns the stored Credentials object, wrapped under GetExchange2007CredentialsResult.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		Credentials GetExchange2007Credentials();

		/// <summary>
		/// No BodyStyle is set, so the iOSSettings result is returned bare, as the top-level JSON
		/// object.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetIOSSettings?identity={identity}",
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		iOSSettings GetIOSSettings(int identity);

		/// <summary>
		/// Takes only the settings object and no separate identity, unlike GetIOSSettings.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateIOSSettings(iOSSettings settings);

		/// <summary>
		/// Bare response like GetIOSSettings, keyed by an integer identity.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetIOSEnrollmentSettings?identity={identity}",
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		iOSEnrollmentSettings GetIOSEnrollmentSettings(int identity);

		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateIOSEnrollmentSettings(iOSEnrollmentSettings settings);

		/// <summary>
		/// type is converted from the query text into the CertificatePayloadTypes.PayloadType enum
		/// before the call, and the list comes back bare.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetCertificatePayloads?type={type}",
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		List<GeneralDeviceConfigInfo> GetCertificatePayloads(CertificatePayloadTypes.PayloadType type);
		
		/// <summary>
		/// filtered is parsed as a bool, so values like true or false are accepted and other text
		/// fails conversion.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetiOSPayloads?filtered={filtered}",
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		List<GeneralDeviceConfigInfo> GetiOSPayloads(bool filtered);

		/// <summary>
		/// Read by integer identity, but UpdateEnrollmentPayloads below posts only the list, with
		/// no identity.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "GetEnrollmentPayloads?identity={identity}",
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		List<string> GetEnrollmentPayloads(int identity);

		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void UpdateEnrollmentPayloads(List<string> payloads);

		/// <summary>
		/// Unlike the store call, the credentials to check travel as one Credentials object in the
		/// POST body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool CheckExchange2007Credentials(Credentials credentials);
		
		/// <summary>
		/// Adds serverName to the fields the 2007 variant takes. All three values come from the
		/// query string.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate="StoreExchange2010Credentials?serverName={serverName}&userName={userName}&password={password}", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void StoreExchange2010Credentials(string serverName, string userName, string password);
		
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		Credentials GetExchange2010Credentials();

		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool CheckExchange2010Credentials(Credentials credentials);
		
		/// <summary>
		/// The body member must be named Creds, matching the parameter's spelling, and it holds an
		/// array of Credentials objects.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void StoreBESCredentials(Credentials[] Creds);

		/// <summary>
		/// The leading slash makes the path the same as the default template, GET
		/// .../GetBESCredentials.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "/GetBESCredentials",
					  BodyStyle = WebMessageBodyStyle.Wrapped, 
					  RequestFormat = WebMessageFormat.Json, 
					  ResponseFormat = WebMessageFormat.Json)]
		Credentials[] GetBESCredentials();

		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		bool CheckBESCredentials(Credentials credentials);

		/// <summary>
		/// Parameterless GET that returns void.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle = WebMessageBodyStyle.Wrapped, 
					RequestFormat = WebMessageFormat.Json, 
					ResponseFormat = WebMessageFormat.Json)]
		void DeleteAllBESCredentials();

		/// <summary>
		/// taskName is a string and userId an int, both from the query string. The int result is
		/// returned as ScheduleRecurringDiscoveryResult.
		/// </summary>
		[OperationContract]
		[WebGet(UriTemplate = "ScheduleRecurringDiscovery?taskName={taskName}&userId={userId}", 
						BodyStyle = WebMessageBodyStyle.Wrapped, 
						RequestFormat = WebMessageFormat.Json, 
						ResponseFormat = WebMessageFormat.Json)]
		int ScheduleRecurringDiscovery(string taskName, int userId);
		
		/// <summary>
		/// Returns the RecentlyDiscoveredInterval that SetRecentlyDiscoveredInterval below accepts,
		/// so a value read here can be posted back.
		/// </summary>
		[OperationContract]
		[WebGet(BodyStyle=WebMessageBodyStyle.Wrapped,
			RequestFormat=WebMessageFormat.Json,
			ResponseFormat=WebMessageFormat.Json)]
		RecentlyDiscoveredInterval GetRecentlyDiscoveredInterval();
			
		/// <summary>
		/// Posts the interval object wrapped under the member name interval.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method="POST", 
					BodyStyle=WebMessageBodyStyle.Wrapped, 
					RequestFormat=WebMessageFormat.Json, 
					ResponseFormat=WebMessageFormat.Json)]
		void SetRecentlyDiscoveredInterval(RecentlyDiscoveredInterval interval);
	}
}
