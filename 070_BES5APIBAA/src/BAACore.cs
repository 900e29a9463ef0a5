// The BAACore service contract of the administration web service, with the message contracts and
// the request and response types of its operations in the shape the generated client BAACoreClient
// uses (each request and response type holds the members its callers use; the classes are partial),
// and the DTO base types and DTO types the other generated types of this assembly name.
namespace BES5API.BAA {
    using System.ComponentModel;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class BAANamespaces {
        public const string Core = "http://www.rim.com/com.rim.bes.bas.baaws";
        public const string Dto = "http://www.rim.com/com.rim.bes.bas.dto";
    }

    [ServiceContract(Namespace = BAANamespaces.Core, ConfigurationName = "BES5API.BAA.BAACore")]
    public interface BAACore {
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        addGroupToGroupResponse1 addGroupToGroup(addGroupToGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        addUserToGroupResponse1 addUserToGroup(addUserToGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        addUsersToGroupResponse1 addUsersToGroup(addUsersToGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        assignVPNConfigurationToUserResponse1 assignVPNConfigurationToUser(assignVPNConfigurationToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        assignWLANConfigurationToUserResponse1 assignWLANConfigurationToUser(assignWLANConfigurationToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        attachITPolicyToGroupResponse1 attachITPolicyToGroup(attachITPolicyToGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        attachITPolicyToUserResponse1 attachITPolicyToUser(attachITPolicyToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        attachSoftwareConfigurationToGroupResponse1 attachSoftwareConfigurationToGroup(attachSoftwareConfigurationToGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        attachSoftwareConfigurationToUserResponse1 attachSoftwareConfigurationToUser(attachSoftwareConfigurationToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        cancelKillHandheldResponse1 cancelKillHandheld(cancelKillHandheldRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        createADAuthenticatedAdministratorUserResponse1 createADAuthenticatedAdministratorUser(createADAuthenticatedAdministratorUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        createBASAuthenticatedAdministratorUserResponse1 createBASAuthenticatedAdministratorUser(createBASAuthenticatedAdministratorUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        createGroupResponse1 createGroup(createGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        createUserResponse1 createUser(createUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        createUsersResponse1 createUsers(createUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        deleteGroupResponse1 deleteGroup(deleteGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        deleteUserResponse1 deleteUser(deleteUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        deleteUsersResponse1 deleteUsers(deleteUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        detachITPolicyFromGroupResponse1 detachITPolicyFromGroup(detachITPolicyFromGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        detachITPolicyFromUserResponse1 detachITPolicyFromUser(detachITPolicyFromUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        detachSoftwareConfigurationFromGroupResponse1 detachSoftwareConfigurationFromGroup(detachSoftwareConfigurationFromGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        detachSoftwareConfigurationFromUserResponse1 detachSoftwareConfigurationFromUser(detachSoftwareConfigurationFromUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        disableBlackBerryServiceForUserResponse1 disableBlackBerryServiceForUser(disableBlackBerryServiceForUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        disableBlackBerryServiceForUsersResponse1 disableBlackBerryServiceForUsers(disableBlackBerryServiceForUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        disableBlackBerryUserAndDeleteUserResponse1 disableBlackBerryUserAndDeleteUser(disableBlackBerryUserAndDeleteUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findCapabilityDefinitionsResponse1 findCapabilityDefinitions(findCapabilityDefinitionsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findDeviceForUserResponse1 findDeviceForUser(findDeviceForUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findGroupsResponse1 findGroups(findGroupsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findITPoliciesResponse1 findITPolicies(findITPoliciesRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findITPoliciesForGroupResponse1 findITPoliciesForGroup(findITPoliciesForGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findITPoliciesForUserResponse1 findITPoliciesForUser(findITPoliciesForUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findITPolicyTemplateItemsResponse1 findITPolicyTemplateItems(findITPolicyTemplateItemsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findReconciledApplicationsForUserResponse1 findReconciledApplicationsForUser(findReconciledApplicationsForUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findResolvedUserCapabilitiesResponse1 findResolvedUserCapabilities(findResolvedUserCapabilitiesRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findRolesResponse1 findRoles(findRolesRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findServerByHostNameResponse1 findServerByHostName(findServerByHostNameRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findServiceInstancesByServerResponse1 findServiceInstancesByServer(findServiceInstancesByServerRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findServiceInstancesByServiceResponse1 findServiceInstancesByService(findServiceInstancesByServiceRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findServicesResponse1 findServices(findServicesRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findSoftwareConfigurationApplicationsResponse1 findSoftwareConfigurationApplications(findSoftwareConfigurationApplicationsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findSoftwareConfigurationsResponse1 findSoftwareConfigurations(findSoftwareConfigurationsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findSoftwareConfigurationsForGroupResponse1 findSoftwareConfigurationsForGroup(findSoftwareConfigurationsForGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findSoftwareConfigurationsForUserResponse1 findSoftwareConfigurationsForUser(findSoftwareConfigurationsForUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findUsersResponse1 findUsers(findUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findVPNConfigurationsResponse1 findVPNConfigurations(findVPNConfigurationsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findWLANConfigurationsResponse1 findWLANConfigurations(findWLANConfigurationsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getGroupResponse1 getGroup(getGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getUserResponse1 getUser(getUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        isKillHandheldPendingResponse1 isKillHandheldPending(isKillHandheldPendingRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        killHandheldResponse1 killHandheld(killHandheldRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        manualFailoverResponse1 manualFailover(manualFailoverRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        moveUserResponse1 moveUser(moveUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        moveUsersResponse1 moveUsers(moveUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        removeGroupFromGroupResponse1 removeGroupFromGroup(removeGroupFromGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        removeUserFromGroupResponse1 removeUserFromGroup(removeUserFromGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        removeUsersFromGroupResponse1 removeUsersFromGroup(removeUsersFromGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        resendPeerToPeerKeyToUserResponse1 resendPeerToPeerKeyToUser(resendPeerToPeerKeyToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        resendPeerToPeerKeyToUsersResponse1 resendPeerToPeerKeyToUsers(resendPeerToPeerKeyToUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        resendReconciledApplicationsToUserResponse1 resendReconciledApplicationsToUser(resendReconciledApplicationsToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        resendServiceBookToUserResponse1 resendServiceBookToUser(resendServiceBookToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        resendServiceBookToUsersResponse1 resendServiceBookToUsers(resendServiceBookToUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendMessageToUserResponse1 sendMessageToUser(sendMessageToUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        sendMessageToUsersResponse1 sendMessageToUsers(sendMessageToUsersRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setDeviceOwnerInfoResponse1 setDeviceOwnerInfo(setDeviceOwnerInfoRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setDevicePasswordResponse1 setDevicePassword(setDevicePasswordRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setGroupResponse1 setGroup(setGroupRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        setUserResponse1 setUser(setUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        testResponse1 test(testRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        unassignVPNConfigurationFromUserResponse1 unassignVPNConfigurationFromUser(unassignVPNConfigurationFromUserRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        unassignWLANConfigurationFromUserResponse1 unassignWLANConfigurationFromUser(unassignWLANConfigurationFromUserRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public partial class addGroupToGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addGroupToGroup addGroupToGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class addGroupToGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addGroupToGroupResponse addGroupToGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addGroupToGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addGroupToGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class addUserToGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addUserToGroup addUserToGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class addUserToGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addUserToGroupResponse addUserToGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addUserToGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addUserToGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class addUsersToGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addUsersToGroup addUsersToGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class addUsersToGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public addUsersToGroupResponse addUsersToGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addUsersToGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class addUsersToGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class assignVPNConfigurationToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public assignVPNConfigurationToUser assignVPNConfigurationToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class assignVPNConfigurationToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public assignVPNConfigurationToUserResponse assignVPNConfigurationToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class assignVPNConfigurationToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class assignVPNConfigurationToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class assignWLANConfigurationToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public assignWLANConfigurationToUser assignWLANConfigurationToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class assignWLANConfigurationToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public assignWLANConfigurationToUserResponse assignWLANConfigurationToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class assignWLANConfigurationToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class assignWLANConfigurationToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachITPolicyToGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachITPolicyToGroup attachITPolicyToGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachITPolicyToGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachITPolicyToGroupResponse attachITPolicyToGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachITPolicyToGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachITPolicyToGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachITPolicyToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachITPolicyToUser attachITPolicyToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachITPolicyToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachITPolicyToUserResponse attachITPolicyToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachITPolicyToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachITPolicyToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachSoftwareConfigurationToGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachSoftwareConfigurationToGroup attachSoftwareConfigurationToGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachSoftwareConfigurationToGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachSoftwareConfigurationToGroupResponse attachSoftwareConfigurationToGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachSoftwareConfigurationToGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachSoftwareConfigurationToGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachSoftwareConfigurationToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachSoftwareConfigurationToUser attachSoftwareConfigurationToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class attachSoftwareConfigurationToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public attachSoftwareConfigurationToUserResponse attachSoftwareConfigurationToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachSoftwareConfigurationToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class attachSoftwareConfigurationToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class cancelKillHandheldRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public cancelKillHandheld cancelKillHandheld;
    }

    [MessageContract(IsWrapped = false)]
    public partial class cancelKillHandheldResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public cancelKillHandheldResponse cancelKillHandheldResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class cancelKillHandheld {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class cancelKillHandheldResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class createADAuthenticatedAdministratorUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createADAuthenticatedAdministratorUser createADAuthenticatedAdministratorUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class createADAuthenticatedAdministratorUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createADAuthenticatedAdministratorUserResponse createADAuthenticatedAdministratorUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createADAuthenticatedAdministratorUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createADAuthenticatedAdministratorUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class createBASAuthenticatedAdministratorUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createBASAuthenticatedAdministratorUser createBASAuthenticatedAdministratorUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class createBASAuthenticatedAdministratorUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createBASAuthenticatedAdministratorUserResponse createBASAuthenticatedAdministratorUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createBASAuthenticatedAdministratorUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createBASAuthenticatedAdministratorUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class createGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createGroup createGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class createGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createGroupResponse createGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class createUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createUser createUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class createUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createUserResponse createUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class createUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createUsers createUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class createUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public createUsersResponse createUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createUsers {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class createUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public deleteGroup deleteGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public deleteGroupResponse deleteGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class deleteGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class deleteGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public deleteUser deleteUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public deleteUserResponse deleteUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class deleteUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class deleteUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public int[] deleteUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class deleteUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public deleteUsersResponse deleteUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class deleteUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachITPolicyFromGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachITPolicyFromGroup detachITPolicyFromGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachITPolicyFromGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachITPolicyFromGroupResponse detachITPolicyFromGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachITPolicyFromGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachITPolicyFromGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachITPolicyFromUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachITPolicyFromUser detachITPolicyFromUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachITPolicyFromUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachITPolicyFromUserResponse detachITPolicyFromUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachITPolicyFromUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachITPolicyFromUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachSoftwareConfigurationFromGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachSoftwareConfigurationFromGroup detachSoftwareConfigurationFromGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachSoftwareConfigurationFromGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachSoftwareConfigurationFromGroupResponse detachSoftwareConfigurationFromGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachSoftwareConfigurationFromGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachSoftwareConfigurationFromGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachSoftwareConfigurationFromUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachSoftwareConfigurationFromUser detachSoftwareConfigurationFromUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class detachSoftwareConfigurationFromUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public detachSoftwareConfigurationFromUserResponse detachSoftwareConfigurationFromUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachSoftwareConfigurationFromUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class detachSoftwareConfigurationFromUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryServiceForUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryServiceForUser disableBlackBerryServiceForUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryServiceForUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryServiceForUserResponse disableBlackBerryServiceForUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryServiceForUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryServiceForUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryServiceForUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryServiceForUsers disableBlackBerryServiceForUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryServiceForUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryServiceForUsersResponse disableBlackBerryServiceForUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryServiceForUsers {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryServiceForUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryUserAndDeleteUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryUserAndDeleteUser disableBlackBerryUserAndDeleteUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class disableBlackBerryUserAndDeleteUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public disableBlackBerryUserAndDeleteUserResponse disableBlackBerryUserAndDeleteUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryUserAndDeleteUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class disableBlackBerryUserAndDeleteUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findCapabilityDefinitionsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findCapabilityDefinitions findCapabilityDefinitions;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findCapabilityDefinitionsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findCapabilityDefinitionsResponse findCapabilityDefinitionsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findCapabilityDefinitions {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findCapabilityDefinitionsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findDeviceForUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findDeviceForUser findDeviceForUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findDeviceForUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findDeviceForUserResponse findDeviceForUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findDeviceForUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findDeviceForUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findGroupsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findGroups findGroups;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findGroupsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findGroupsResponse findGroupsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findGroups {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findGroupsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPolicies findITPolicies;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPoliciesResponse findITPoliciesResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPolicies {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPoliciesResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesForGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPoliciesForGroup findITPoliciesForGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesForGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPoliciesForGroupResponse findITPoliciesForGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPoliciesForGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPoliciesForGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesForUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPoliciesForUser findITPoliciesForUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPoliciesForUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPoliciesForUserResponse findITPoliciesForUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPoliciesForUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPoliciesForUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPolicyTemplateItemsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPolicyTemplateItems findITPolicyTemplateItems;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findITPolicyTemplateItemsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findITPolicyTemplateItemsResponse findITPolicyTemplateItemsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPolicyTemplateItems {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findITPolicyTemplateItemsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findReconciledApplicationsForUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findReconciledApplicationsForUser findReconciledApplicationsForUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findReconciledApplicationsForUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findReconciledApplicationsForUserResponse findReconciledApplicationsForUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findReconciledApplicationsForUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findReconciledApplicationsForUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findResolvedUserCapabilitiesRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findResolvedUserCapabilities findResolvedUserCapabilities;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findResolvedUserCapabilitiesResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findResolvedUserCapabilitiesResponse findResolvedUserCapabilitiesResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findResolvedUserCapabilities {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findResolvedUserCapabilitiesResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findRolesRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findRoles findRoles;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findRolesResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findRolesResponse findRolesResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findRoles {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findRolesResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServerByHostNameRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServerByHostName findServerByHostName;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServerByHostNameResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServerByHostNameResponse findServerByHostNameResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServerByHostName {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServerByHostNameResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServiceInstancesByServerRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServiceInstancesByServer findServiceInstancesByServer;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServiceInstancesByServerResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServiceInstancesByServerResponse findServiceInstancesByServerResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServiceInstancesByServer {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServiceInstancesByServerResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServiceInstancesByServiceRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServiceInstancesByService findServiceInstancesByService;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServiceInstancesByServiceResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServiceInstancesByServiceResponse findServiceInstancesByServiceResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServiceInstancesByService {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServiceInstancesByServiceResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServicesRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServices findServices;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findServicesResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findServicesResponse findServicesResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServices {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findServicesResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationApplicationsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationApplications findSoftwareConfigurationApplications;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationApplicationsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationApplicationsResponse findSoftwareConfigurationApplicationsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationApplications {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationApplicationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurations findSoftwareConfigurations;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationsResponse findSoftwareConfigurationsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurations {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsForGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationsForGroup findSoftwareConfigurationsForGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsForGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationsForGroupResponse findSoftwareConfigurationsForGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationsForGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationsForGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsForUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationsForUser findSoftwareConfigurationsForUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findSoftwareConfigurationsForUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findSoftwareConfigurationsForUserResponse findSoftwareConfigurationsForUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationsForUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findSoftwareConfigurationsForUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findUsers findUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findUsersResponse findUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findUsers {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findVPNConfigurationsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findVPNConfigurations findVPNConfigurations;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findVPNConfigurationsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findVPNConfigurationsResponse findVPNConfigurationsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findVPNConfigurations {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findVPNConfigurationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class findWLANConfigurationsRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findWLANConfigurations findWLANConfigurations;
    }

    [MessageContract(IsWrapped = false)]
    public partial class findWLANConfigurationsResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public findWLANConfigurationsResponse findWLANConfigurationsResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findWLANConfigurations {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class findWLANConfigurationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class getGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public getGroup getGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class getGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public getGroupResponse getGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class getGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class getGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class getUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public getUser getUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class getUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public getUserResponse getUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class getUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class getUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class isKillHandheldPendingRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public isKillHandheldPending isKillHandheldPending;
    }

    [MessageContract(IsWrapped = false)]
    public partial class isKillHandheldPendingResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public isKillHandheldPendingResponse isKillHandheldPendingResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class isKillHandheldPending {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class isKillHandheldPendingResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class killHandheldRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public killHandheld killHandheld;
    }

    [MessageContract(IsWrapped = false)]
    public partial class killHandheldResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public killHandheldResponse killHandheldResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class killHandheld {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class killHandheldResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class manualFailoverRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public manualFailover manualFailover;
    }

    [MessageContract(IsWrapped = false)]
    public partial class manualFailoverResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public manualFailoverResponse manualFailoverResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class manualFailover {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class manualFailoverResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class moveUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public moveUser moveUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class moveUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public moveUserResponse moveUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class moveUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class moveUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class moveUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public moveUsers moveUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class moveUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public moveUsersResponse moveUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class moveUsers {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class moveUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeGroupFromGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeGroupFromGroup removeGroupFromGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeGroupFromGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeGroupFromGroupResponse removeGroupFromGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeGroupFromGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeGroupFromGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeUserFromGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeUserFromGroup removeUserFromGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeUserFromGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeUserFromGroupResponse removeUserFromGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeUserFromGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeUserFromGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeUsersFromGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeUsersFromGroup removeUsersFromGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class removeUsersFromGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public removeUsersFromGroupResponse removeUsersFromGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeUsersFromGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class removeUsersFromGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendPeerToPeerKeyToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendPeerToPeerKeyToUser resendPeerToPeerKeyToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendPeerToPeerKeyToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendPeerToPeerKeyToUserResponse resendPeerToPeerKeyToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendPeerToPeerKeyToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendPeerToPeerKeyToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendPeerToPeerKeyToUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public int[] resendPeerToPeerKeyToUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendPeerToPeerKeyToUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendPeerToPeerKeyToUsersResponse resendPeerToPeerKeyToUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendPeerToPeerKeyToUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendReconciledApplicationsToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendReconciledApplicationsToUser resendReconciledApplicationsToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendReconciledApplicationsToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendReconciledApplicationsToUserResponse resendReconciledApplicationsToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendReconciledApplicationsToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendReconciledApplicationsToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendServiceBookToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendServiceBookToUser resendServiceBookToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendServiceBookToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendServiceBookToUserResponse resendServiceBookToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendServiceBookToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendServiceBookToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendServiceBookToUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public int[] resendServiceBookToUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class resendServiceBookToUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public resendServiceBookToUsersResponse resendServiceBookToUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class resendServiceBookToUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class sendMessageToUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public sendMessageToUser sendMessageToUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class sendMessageToUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public sendMessageToUserResponse sendMessageToUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class sendMessageToUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class sendMessageToUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class sendMessageToUsersRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public sendMessageToUsers sendMessageToUsers;
    }

    [MessageContract(IsWrapped = false)]
    public partial class sendMessageToUsersResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public sendMessageToUsersResponse sendMessageToUsersResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class sendMessageToUsers {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class sendMessageToUsersResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class setDeviceOwnerInfoRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setDeviceOwnerInfo setDeviceOwnerInfo;
    }

    [MessageContract(IsWrapped = false)]
    public partial class setDeviceOwnerInfoResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setDeviceOwnerInfoResponse setDeviceOwnerInfoResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setDeviceOwnerInfo {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setDeviceOwnerInfoResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class setDevicePasswordRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setDevicePassword setDevicePassword;
    }

    [MessageContract(IsWrapped = false)]
    public partial class setDevicePasswordResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setDevicePasswordResponse setDevicePasswordResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setDevicePassword {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setDevicePasswordResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class setGroupRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setGroup setGroup;
    }

    [MessageContract(IsWrapped = false)]
    public partial class setGroupResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setGroupResponse setGroupResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setGroup {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setGroupResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class setUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setUser setUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class setUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public setUserResponse setUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class setUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class testRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public test test;
    }

    [MessageContract(IsWrapped = false)]
    public partial class testResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public testResponse testResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class test {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class testResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class unassignVPNConfigurationFromUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public unassignVPNConfigurationFromUser unassignVPNConfigurationFromUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class unassignVPNConfigurationFromUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public unassignVPNConfigurationFromUserResponse unassignVPNConfigurationFromUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class unassignVPNConfigurationFromUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class unassignVPNConfigurationFromUserResponse {
    }

    [MessageContract(IsWrapped = false)]
    public partial class unassignWLANConfigurationFromUserRequest {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public unassignWLANConfigurationFromUser unassignWLANConfigurationFromUser;
    }

    [MessageContract(IsWrapped = false)]
    public partial class unassignWLANConfigurationFromUserResponse1 {
        [MessageBodyMember(Namespace = BAANamespaces.Core, Order = 0)]
        public unassignWLANConfigurationFromUserResponse unassignWLANConfigurationFromUserResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class unassignWLANConfigurationFromUser {
    }

    [XmlType(AnonymousType = true, Namespace = BAANamespaces.Core)]
    public partial class unassignWLANConfigurationFromUserResponse {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public abstract class BASBaseDTO : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public abstract class ServiceInstanceType : BASBaseDTO {
    }

    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public abstract class MDSSHostServiceInstanceType : ServiceInstanceType {
    }

    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    public class MDSCSServiceInstance : MDSCSServiceInstanceType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EnterpriseServicePolicyManufacturers : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EnterpriseServicePolicyModels : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EnterpriseServicePolicyPINRanges : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EnterpriseServicePolicyPINs : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EnterpriseServicePolicyPINsForUpdate : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class LDAPServerSettings : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class LoggingSettings : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class MDSCSServiceConfigurationSet : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class OCSPSettings : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class ProxyConfig : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class StatisticsConfiguration : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class SupportedBES : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class SupportedMDSCS : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum DatabaseTypeEnumType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum LicenseKeyCategoryTypeEnumType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum RunningStatusEnumType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum ServerStatusEnumType {
    }
}
