#pragma warning disable 1591

namespace BES5API.BAA {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BAACoreClient : System.ServiceModel.ClientBase<BAACore>, BAACore {
        public BAACoreClient() {
        }
        
        public BAACoreClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public BAACoreClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BAACoreClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BAACoreClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addGroupToGroupResponse1 BES5API.BAA.BAACore.addGroupToGroup(addGroupToGroupRequest request) {
            return base.Channel.addGroupToGroup(request);
        }

        public addGroupToGroupResponse addGroupToGroup(addGroupToGroup addGroupToGroup1) {
            addGroupToGroupRequest inValue = new addGroupToGroupRequest();
            inValue.addGroupToGroup = addGroupToGroup1;
            addGroupToGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).addGroupToGroup(inValue);
            return retVal.addGroupToGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addUserToGroupResponse1 BES5API.BAA.BAACore.addUserToGroup(addUserToGroupRequest request) {
            return base.Channel.addUserToGroup(request);
        }

        public addUserToGroupResponse addUserToGroup(addUserToGroup addUserToGroup1) {
            addUserToGroupRequest inValue = new addUserToGroupRequest();
            inValue.addUserToGroup = addUserToGroup1;
            addUserToGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).addUserToGroup(inValue);
            return retVal.addUserToGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addUsersToGroupResponse1 BES5API.BAA.BAACore.addUsersToGroup(addUsersToGroupRequest request) {
            return base.Channel.addUsersToGroup(request);
        }

        public addUsersToGroupResponse addUsersToGroup(addUsersToGroup addUsersToGroup1) {
            addUsersToGroupRequest inValue = new addUsersToGroupRequest();
            inValue.addUsersToGroup = addUsersToGroup1;
            addUsersToGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).addUsersToGroup(inValue);
            return retVal.addUsersToGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        assignVPNConfigurationToUserResponse1 BES5API.BAA.BAACore.assignVPNConfigurationToUser(assignVPNConfigurationToUserRequest request) {
            return base.Channel.assignVPNConfigurationToUser(request);
        }

        public assignVPNConfigurationToUserResponse assignVPNConfigurationToUser(assignVPNConfigurationToUser assignVPNConfigurationToUser1) {
            assignVPNConfigurationToUserRequest inValue = new assignVPNConfigurationToUserRequest();
            inValue.assignVPNConfigurationToUser = assignVPNConfigurationToUser1;
            assignVPNConfigurationToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).assignVPNConfigurationToUser(inValue);
            return retVal.assignVPNConfigurationToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        assignWLANConfigurationToUserResponse1 BES5API.BAA.BAACore.assignWLANConfigurationToUser(assignWLANConfigurationToUserRequest request) {
            return base.Channel.assignWLANConfigurationToUser(request);
        }

        public assignWLANConfigurationToUserResponse assignWLANConfigurationToUser(assignWLANConfigurationToUser assignWLANConfigurationToUser1) {
            assignWLANConfigurationToUserRequest inValue = new assignWLANConfigurationToUserRequest();
            inValue.assignWLANConfigurationToUser = assignWLANConfigurationToUser1;
            assignWLANConfigurationToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).assignWLANConfigurationToUser(inValue);
            return retVal.assignWLANConfigurationToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        attachITPolicyToGroupResponse1 BES5API.BAA.BAACore.attachITPolicyToGroup(attachITPolicyToGroupRequest request) {
            return base.Channel.attachITPolicyToGroup(request);
        }

        public attachITPolicyToGroupResponse attachITPolicyToGroup(attachITPolicyToGroup attachITPolicyToGroup1) {
            attachITPolicyToGroupRequest inValue = new attachITPolicyToGroupRequest();
            inValue.attachITPolicyToGroup = attachITPolicyToGroup1;
            attachITPolicyToGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).attachITPolicyToGroup(inValue);
            return retVal.attachITPolicyToGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        attachITPolicyToUserResponse1 BES5API.BAA.BAACore.attachITPolicyToUser(attachITPolicyToUserRequest request) {
            return base.Channel.attachITPolicyToUser(request);
        }

        public attachITPolicyToUserResponse attachITPolicyToUser(attachITPolicyToUser attachITPolicyToUser1) {
            attachITPolicyToUserRequest inValue = new attachITPolicyToUserRequest();
            inValue.attachITPolicyToUser = attachITPolicyToUser1;
            attachITPolicyToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).attachITPolicyToUser(inValue);
            return retVal.attachITPolicyToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        attachSoftwareConfigurationToGroupResponse1 BES5API.BAA.BAACore.attachSoftwareConfigurationToGroup(attachSoftwareConfigurationToGroupRequest request) {
            return base.Channel.attachSoftwareConfigurationToGroup(request);
        }

        public attachSoftwareConfigurationToGroupResponse attachSoftwareConfigurationToGroup(attachSoftwareConfigurationToGroup attachSoftwareConfigurationToGroup1) {
            attachSoftwareConfigurationToGroupRequest inValue = new attachSoftwareConfigurationToGroupRequest();
            inValue.attachSoftwareConfigurationToGroup = attachSoftwareConfigurationToGroup1;
            attachSoftwareConfigurationToGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).attachSoftwareConfigurationToGroup(inValue);
            return retVal.attachSoftwareConfigurationToGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        attachSoftwareConfigurationToUserResponse1 BES5API.BAA.BAACore.attachSoftwareConfigurationToUser(attachSoftwareConfigurationToUserRequest request) {
            return base.Channel.attachSoftwareConfigurationToUser(request);
        }

        public attachSoftwareConfigurationToUserResponse attachSoftwareConfigurationToUser(attachSoftwareConfigurationToUser attachSoftwareConfigurationToUser1) {
            attachSoftwareConfigurationToUserRequest inValue = new attachSoftwareConfigurationToUserRequest();
            inValue.attachSoftwareConfigurationToUser = attachSoftwareConfigurationToUser1;
            attachSoftwareConfigurationToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).attachSoftwareConfigurationToUser(inValue);
            return retVal.attachSoftwareConfigurationToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        cancelKillHandheldResponse1 BES5API.BAA.BAACore.cancelKillHandheld(cancelKillHandheldRequest request) {
            return base.Channel.cancelKillHandheld(request);
        }

        public cancelKillHandheldResponse cancelKillHandheld(cancelKillHandheld cancelKillHandheld1) {
            cancelKillHandheldRequest inValue = new cancelKillHandheldRequest();
            inValue.cancelKillHandheld = cancelKillHandheld1;
            cancelKillHandheldResponse1 retVal = ((BES5API.BAA.BAACore)(this)).cancelKillHandheld(inValue);
            return retVal.cancelKillHandheldResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createADAuthenticatedAdministratorUserResponse1 BES5API.BAA.BAACore.createADAuthenticatedAdministratorUser(createADAuthenticatedAdministratorUserRequest request) {
            return base.Channel.createADAuthenticatedAdministratorUser(request);
        }

        public createADAuthenticatedAdministratorUserResponse createADAuthenticatedAdministratorUser(createADAuthenticatedAdministratorUser createADAuthenticatedAdministratorUser1) {
            createADAuthenticatedAdministratorUserRequest inValue = new createADAuthenticatedAdministratorUserRequest();
            inValue.createADAuthenticatedAdministratorUser = createADAuthenticatedAdministratorUser1;
            createADAuthenticatedAdministratorUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).createADAuthenticatedAdministratorUser(inValue);
            return retVal.createADAuthenticatedAdministratorUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createBASAuthenticatedAdministratorUserResponse1 BES5API.BAA.BAACore.createBASAuthenticatedAdministratorUser(createBASAuthenticatedAdministratorUserRequest request) {
            return base.Channel.createBASAuthenticatedAdministratorUser(request);
        }

        public createBASAuthenticatedAdministratorUserResponse createBASAuthenticatedAdministratorUser(createBASAuthenticatedAdministratorUser createBASAuthenticatedAdministratorUser1) {
            createBASAuthenticatedAdministratorUserRequest inValue = new createBASAuthenticatedAdministratorUserRequest();
            inValue.createBASAuthenticatedAdministratorUser = createBASAuthenticatedAdministratorUser1;
            createBASAuthenticatedAdministratorUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).createBASAuthenticatedAdministratorUser(inValue);
            return retVal.createBASAuthenticatedAdministratorUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createGroupResponse1 BES5API.BAA.BAACore.createGroup(createGroupRequest request) {
            return base.Channel.createGroup(request);
        }

        public createGroupResponse createGroup(createGroup createGroup1) {
            createGroupRequest inValue = new createGroupRequest();
            inValue.createGroup = createGroup1;
            createGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).createGroup(inValue);
            return retVal.createGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserResponse1 BES5API.BAA.BAACore.createUser(createUserRequest request) {
            return base.Channel.createUser(request);
        }

        public createUserResponse createUser(createUser createUser1) {
            createUserRequest inValue = new createUserRequest();
            inValue.createUser = createUser1;
            createUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).createUser(inValue);
            return retVal.createUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUsersResponse1 BES5API.BAA.BAACore.createUsers(createUsersRequest request) {
            return base.Channel.createUsers(request);
        }

        public createUsersResponse createUsers(createUsers createUsers1) {
            createUsersRequest inValue = new createUsersRequest();
            inValue.createUsers = createUsers1;
            createUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).createUsers(inValue);
            return retVal.createUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupResponse1 BES5API.BAA.BAACore.deleteGroup(deleteGroupRequest request) {
            return base.Channel.deleteGroup(request);
        }

        public deleteGroupResponse deleteGroup(deleteGroup deleteGroup1) {
            deleteGroupRequest inValue = new deleteGroupRequest();
            inValue.deleteGroup = deleteGroup1;
            deleteGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).deleteGroup(inValue);
            return retVal.deleteGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteUserResponse1 BES5API.BAA.BAACore.deleteUser(deleteUserRequest request) {
            return base.Channel.deleteUser(request);
        }

        public deleteUserResponse deleteUser(deleteUser deleteUser1) {
            deleteUserRequest inValue = new deleteUserRequest();
            inValue.deleteUser = deleteUser1;
            deleteUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).deleteUser(inValue);
            return retVal.deleteUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteUsersResponse1 BES5API.BAA.BAACore.deleteUsers(deleteUsersRequest request) {
            return base.Channel.deleteUsers(request);
        }

        public deleteUsersResponse deleteUsers(int[] deleteUsers1) {
            deleteUsersRequest inValue = new deleteUsersRequest();
            inValue.deleteUsers = deleteUsers1;
            deleteUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).deleteUsers(inValue);
            return retVal.deleteUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        detachITPolicyFromGroupResponse1 BES5API.BAA.BAACore.detachITPolicyFromGroup(detachITPolicyFromGroupRequest request) {
            return base.Channel.detachITPolicyFromGroup(request);
        }

        public detachITPolicyFromGroupResponse detachITPolicyFromGroup(detachITPolicyFromGroup detachITPolicyFromGroup1) {
            detachITPolicyFromGroupRequest inValue = new detachITPolicyFromGroupRequest();
            inValue.detachITPolicyFromGroup = detachITPolicyFromGroup1;
            detachITPolicyFromGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).detachITPolicyFromGroup(inValue);
            return retVal.detachITPolicyFromGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        detachITPolicyFromUserResponse1 BES5API.BAA.BAACore.detachITPolicyFromUser(detachITPolicyFromUserRequest request) {
            return base.Channel.detachITPolicyFromUser(request);
        }

        public detachITPolicyFromUserResponse detachITPolicyFromUser(detachITPolicyFromUser detachITPolicyFromUser1) {
            detachITPolicyFromUserRequest inValue = new detachITPolicyFromUserRequest();
            inValue.detachITPolicyFromUser = detachITPolicyFromUser1;
            detachITPolicyFromUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).detachITPolicyFromUser(inValue);
            return retVal.detachITPolicyFromUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        detachSoftwareConfigurationFromGroupResponse1 BES5API.BAA.BAACore.detachSoftwareConfigurationFromGroup(detachSoftwareConfigurationFromGroupRequest request) {
            return base.Channel.detachSoftwareConfigurationFromGroup(request);
        }

        public detachSoftwareConfigurationFromGroupResponse detachSoftwareConfigurationFromGroup(detachSoftwareConfigurationFromGroup detachSoftwareConfigurationFromGroup1) {
            detachSoftwareConfigurationFromGroupRequest inValue = new detachSoftwareConfigurationFromGroupRequest();
            inValue.detachSoftwareConfigurationFromGroup = detachSoftwareConfigurationFromGroup1;
            detachSoftwareConfigurationFromGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).detachSoftwareConfigurationFromGroup(inValue);
            return retVal.detachSoftwareConfigurationFromGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        detachSoftwareConfigurationFromUserResponse1 BES5API.BAA.BAACore.detachSoftwareConfigurationFromUser(detachSoftwareConfigurationFromUserRequest request) {
            return base.Channel.detachSoftwareConfigurationFromUser(request);
        }

        public detachSoftwareConfigurationFromUserResponse detachSoftwareConfigurationFromUser(detachSoftwareConfigurationFromUser detachSoftwareConfigurationFromUser1) {
            detachSoftwareConfigurationFromUserRequest inValue = new detachSoftwareConfigurationFromUserRequest();
            inValue.detachSoftwareConfigurationFromUser = detachSoftwareConfigurationFromUser1;
            detachSoftwareConfigurationFromUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).detachSoftwareConfigurationFromUser(inValue);
            return retVal.detachSoftwareConfigurationFromUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        disableBlackBerryServiceForUserResponse1 BES5API.BAA.BAACore.disableBlackBerryServiceForUser(disableBlackBerryServiceForUserRequest request) {
            return base.Channel.disableBlackBerryServiceForUser(request);
        }

        public disableBlackBerryServiceForUserResponse disableBlackBerryServiceForUser(disableBlackBerryServiceForUser disableBlackBerryServiceForUser1) {
            disableBlackBerryServiceForUserRequest inValue = new disableBlackBerryServiceForUserRequest();
            inValue.disableBlackBerryServiceForUser = disableBlackBerryServiceForUser1;
            disableBlackBerryServiceForUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).disableBlackBerryServiceForUser(inValue);
            return retVal.disableBlackBerryServiceForUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        disableBlackBerryServiceForUsersResponse1 BES5API.BAA.BAACore.disableBlackBerryServiceForUsers(disableBlackBerryServiceForUsersRequest request) {
            return base.Channel.disableBlackBerryServiceForUsers(request);
        }

        public disableBlackBerryServiceForUsersResponse disableBlackBerryServiceForUsers(disableBlackBerryServiceForUsers disableBlackBerryServiceForUsers1) {
            disableBlackBerryServiceForUsersRequest inValue = new disableBlackBerryServiceForUsersRequest();
            inValue.disableBlackBerryServiceForUsers = disableBlackBerryServiceForUsers1;
            disableBlackBerryServiceForUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).disableBlackBerryServiceForUsers(inValue);
            return retVal.disableBlackBerryServiceForUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        disableBlackBerryUserAndDeleteUserResponse1 BES5API.BAA.BAACore.disableBlackBerryUserAndDeleteUser(disableBlackBerryUserAndDeleteUserRequest request) {
            return base.Channel.disableBlackBerryUserAndDeleteUser(request);
        }

        public disableBlackBerryUserAndDeleteUserResponse disableBlackBerryUserAndDeleteUser(disableBlackBerryUserAndDeleteUser disableBlackBerryUserAndDeleteUser1) {
            disableBlackBerryUserAndDeleteUserRequest inValue = new disableBlackBerryUserAndDeleteUserRequest();
            inValue.disableBlackBerryUserAndDeleteUser = disableBlackBerryUserAndDeleteUser1;
            disableBlackBerryUserAndDeleteUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).disableBlackBerryUserAndDeleteUser(inValue);
            return retVal.disableBlackBerryUserAndDeleteUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findCapabilityDefinitionsResponse1 BES5API.BAA.BAACore.findCapabilityDefinitions(findCapabilityDefinitionsRequest request) {
            return base.Channel.findCapabilityDefinitions(request);
        }

        public findCapabilityDefinitionsResponse findCapabilityDefinitions(findCapabilityDefinitions findCapabilityDefinitions1) {
            findCapabilityDefinitionsRequest inValue = new findCapabilityDefinitionsRequest();
            inValue.findCapabilityDefinitions = findCapabilityDefinitions1;
            findCapabilityDefinitionsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findCapabilityDefinitions(inValue);
            return retVal.findCapabilityDefinitionsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findDeviceForUserResponse1 BES5API.BAA.BAACore.findDeviceForUser(findDeviceForUserRequest request) {
            return base.Channel.findDeviceForUser(request);
        }

        public findDeviceForUserResponse findDeviceForUser(findDeviceForUser findDeviceForUser1) {
            findDeviceForUserRequest inValue = new findDeviceForUserRequest();
            inValue.findDeviceForUser = findDeviceForUser1;
            findDeviceForUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findDeviceForUser(inValue);
            return retVal.findDeviceForUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findGroupsResponse1 BES5API.BAA.BAACore.findGroups(findGroupsRequest request) {
            return base.Channel.findGroups(request);
        }

        public findGroupsResponse findGroups(findGroups findGroups1) {
            findGroupsRequest inValue = new findGroupsRequest();
            inValue.findGroups = findGroups1;
            findGroupsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findGroups(inValue);
            return retVal.findGroupsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findITPoliciesResponse1 BES5API.BAA.BAACore.findITPolicies(findITPoliciesRequest request) {
            return base.Channel.findITPolicies(request);
        }

        public findITPoliciesResponse findITPolicies(findITPolicies findITPolicies1) {
            findITPoliciesRequest inValue = new findITPoliciesRequest();
            inValue.findITPolicies = findITPolicies1;
            findITPoliciesResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findITPolicies(inValue);
            return retVal.findITPoliciesResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findITPoliciesForGroupResponse1 BES5API.BAA.BAACore.findITPoliciesForGroup(findITPoliciesForGroupRequest request) {
            return base.Channel.findITPoliciesForGroup(request);
        }

        public findITPoliciesForGroupResponse findITPoliciesForGroup(findITPoliciesForGroup findITPoliciesForGroup1) {
            findITPoliciesForGroupRequest inValue = new findITPoliciesForGroupRequest();
            inValue.findITPoliciesForGroup = findITPoliciesForGroup1;
            findITPoliciesForGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findITPoliciesForGroup(inValue);
            return retVal.findITPoliciesForGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findITPoliciesForUserResponse1 BES5API.BAA.BAACore.findITPoliciesForUser(findITPoliciesForUserRequest request) {
            return base.Channel.findITPoliciesForUser(request);
        }

        public findITPoliciesForUserResponse findITPoliciesForUser(findITPoliciesForUser findITPoliciesForUser1) {
            findITPoliciesForUserRequest inValue = new findITPoliciesForUserRequest();
            inValue.findITPoliciesForUser = findITPoliciesForUser1;
            findITPoliciesForUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findITPoliciesForUser(inValue);
            return retVal.findITPoliciesForUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findITPolicyTemplateItemsResponse1 BES5API.BAA.BAACore.findITPolicyTemplateItems(findITPolicyTemplateItemsRequest request) {
            return base.Channel.findITPolicyTemplateItems(request);
        }

        public findITPolicyTemplateItemsResponse findITPolicyTemplateItems(findITPolicyTemplateItems findITPolicyTemplateItems1) {
            findITPolicyTemplateItemsRequest inValue = new findITPolicyTemplateItemsRequest();
            inValue.findITPolicyTemplateItems = findITPolicyTemplateItems1;
            findITPolicyTemplateItemsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findITPolicyTemplateItems(inValue);
            return retVal.findITPolicyTemplateItemsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findReconciledApplicationsForUserResponse1 BES5API.BAA.BAACore.findReconciledApplicationsForUser(findReconciledApplicationsForUserRequest request) {
            return base.Channel.findReconciledApplicationsForUser(request);
        }

        public findReconciledApplicationsForUserResponse findReconciledApplicationsForUser(findReconciledApplicationsForUser findReconciledApplicationsForUser1) {
            findReconciledApplicationsForUserRequest inValue = new findReconciledApplicationsForUserRequest();
            inValue.findReconciledApplicationsForUser = findReconciledApplicationsForUser1;
            findReconciledApplicationsForUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findReconciledApplicationsForUser(inValue);
            return retVal.findReconciledApplicationsForUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findResolvedUserCapabilitiesResponse1 BES5API.BAA.BAACore.findResolvedUserCapabilities(findResolvedUserCapabilitiesRequest request) {
            return base.Channel.findResolvedUserCapabilities(request);
        }

        public findResolvedUserCapabilitiesResponse findResolvedUserCapabilities(findResolvedUserCapabilities findResolvedUserCapabilities1) {
            findResolvedUserCapabilitiesRequest inValue = new findResolvedUserCapabilitiesRequest();
            inValue.findResolvedUserCapabilities = findResolvedUserCapabilities1;
            findResolvedUserCapabilitiesResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findResolvedUserCapabilities(inValue);
            return retVal.findResolvedUserCapabilitiesResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findRolesResponse1 BES5API.BAA.BAACore.findRoles(findRolesRequest request) {
            return base.Channel.findRoles(request);
        }

        public findRolesResponse findRoles(findRoles findRoles1) {
            findRolesRequest inValue = new findRolesRequest();
            inValue.findRoles = findRoles1;
            findRolesResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findRoles(inValue);
            return retVal.findRolesResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findServerByHostNameResponse1 BES5API.BAA.BAACore.findServerByHostName(findServerByHostNameRequest request) {
            return base.Channel.findServerByHostName(request);
        }

        public findServerByHostNameResponse findServerByHostName(findServerByHostName findServerByHostName1) {
            findServerByHostNameRequest inValue = new findServerByHostNameRequest();
            inValue.findServerByHostName = findServerByHostName1;
            findServerByHostNameResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findServerByHostName(inValue);
            return retVal.findServerByHostNameResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findServiceInstancesByServerResponse1 BES5API.BAA.BAACore.findServiceInstancesByServer(findServiceInstancesByServerRequest request) {
            return base.Channel.findServiceInstancesByServer(request);
        }

        public findServiceInstancesByServerResponse findServiceInstancesByServer(findServiceInstancesByServer findServiceInstancesByServer1) {
            findServiceInstancesByServerRequest inValue = new findServiceInstancesByServerRequest();
            inValue.findServiceInstancesByServer = findServiceInstancesByServer1;
            findServiceInstancesByServerResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findServiceInstancesByServer(inValue);
            return retVal.findServiceInstancesByServerResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findServiceInstancesByServiceResponse1 BES5API.BAA.BAACore.findServiceInstancesByService(findServiceInstancesByServiceRequest request) {
            return base.Channel.findServiceInstancesByService(request);
        }

        public findServiceInstancesByServiceResponse findServiceInstancesByService(findServiceInstancesByService findServiceInstancesByService1) {
            findServiceInstancesByServiceRequest inValue = new findServiceInstancesByServiceRequest();
            inValue.findServiceInstancesByService = findServiceInstancesByService1;
            findServiceInstancesByServiceResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findServiceInstancesByService(inValue);
            return retVal.findServiceInstancesByServiceResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findServicesResponse1 BES5API.BAA.BAACore.findServices(findServicesRequest request) {
            return base.Channel.findServices(request);
        }

        public findServicesResponse findServices(findServices findServices1) {
            findServicesRequest inValue = new findServicesRequest();
            inValue.findServices = findServices1;
            findServicesResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findServices(inValue);
            return retVal.findServicesResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findSoftwareConfigurationApplicationsResponse1 BES5API.BAA.BAACore.findSoftwareConfigurationApplications(findSoftwareConfigurationApplicationsRequest request) {
            return base.Channel.findSoftwareConfigurationApplications(request);
        }

        public findSoftwareConfigurationApplicationsResponse findSoftwareConfigurationApplications(findSoftwareConfigurationApplications findSoftwareConfigurationApplications1) {
            findSoftwareConfigurationApplicationsRequest inValue = new findSoftwareConfigurationApplicationsRequest();
            inValue.findSoftwareConfigurationApplications = findSoftwareConfigurationApplications1;
            findSoftwareConfigurationApplicationsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findSoftwareConfigurationApplications(inValue);
            return retVal.findSoftwareConfigurationApplicationsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findSoftwareConfigurationsResponse1 BES5API.BAA.BAACore.findSoftwareConfigurations(findSoftwareConfigurationsRequest request) {
            return base.Channel.findSoftwareConfigurations(request);
        }

        public findSoftwareConfigurationsResponse findSoftwareConfigurations(findSoftwareConfigurations findSoftwareConfigurations1) {
            findSoftwareConfigurationsRequest inValue = new findSoftwareConfigurationsRequest();
            inValue.findSoftwareConfigurations = findSoftwareConfigurations1;
            findSoftwareConfigurationsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findSoftwareConfigurations(inValue);
            return retVal.findSoftwareConfigurationsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findSoftwareConfigurationsForGroupResponse1 BES5API.BAA.BAACore.findSoftwareConfigurationsForGroup(findSoftwareConfigurationsForGroupRequest request) {
            return base.Channel.findSoftwareConfigurationsForGroup(request);
        }

        public findSoftwareConfigurationsForGroupResponse findSoftwareConfigurationsForGroup(findSoftwareConfigurationsForGroup findSoftwareConfigurationsForGroup1) {
            findSoftwareConfigurationsForGroupRequest inValue = new findSoftwareConfigurationsForGroupRequest();
            inValue.findSoftwareConfigurationsForGroup = findSoftwareConfigurationsForGroup1;
            findSoftwareConfigurationsForGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findSoftwareConfigurationsForGroup(inValue);
            return retVal.findSoftwareConfigurationsForGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findSoftwareConfigurationsForUserResponse1 BES5API.BAA.BAACore.findSoftwareConfigurationsForUser(findSoftwareConfigurationsForUserRequest request) {
            return base.Channel.findSoftwareConfigurationsForUser(request);
        }

        public findSoftwareConfigurationsForUserResponse findSoftwareConfigurationsForUser(findSoftwareConfigurationsForUser findSoftwareConfigurationsForUser1) {
            findSoftwareConfigurationsForUserRequest inValue = new findSoftwareConfigurationsForUserRequest();
            inValue.findSoftwareConfigurationsForUser = findSoftwareConfigurationsForUser1;
            findSoftwareConfigurationsForUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findSoftwareConfigurationsForUser(inValue);
            return retVal.findSoftwareConfigurationsForUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findUsersResponse1 BES5API.BAA.BAACore.findUsers(findUsersRequest request) {
            return base.Channel.findUsers(request);
        }

        public findUsersResponse findUsers(findUsers findUsers1) {
            findUsersRequest inValue = new findUsersRequest();
            inValue.findUsers = findUsers1;
            findUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findUsers(inValue);
            return retVal.findUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findVPNConfigurationsResponse1 BES5API.BAA.BAACore.findVPNConfigurations(findVPNConfigurationsRequest request) {
            return base.Channel.findVPNConfigurations(request);
        }

        public findVPNConfigurationsResponse findVPNConfigurations(findVPNConfigurations findVPNConfigurations1) {
            findVPNConfigurationsRequest inValue = new findVPNConfigurationsRequest();
            inValue.findVPNConfigurations = findVPNConfigurations1;
            findVPNConfigurationsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findVPNConfigurations(inValue);
            return retVal.findVPNConfigurationsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findWLANConfigurationsResponse1 BES5API.BAA.BAACore.findWLANConfigurations(findWLANConfigurationsRequest request) {
            return base.Channel.findWLANConfigurations(request);
        }

        public findWLANConfigurationsResponse findWLANConfigurations(findWLANConfigurations findWLANConfigurations1) {
            findWLANConfigurationsRequest inValue = new findWLANConfigurationsRequest();
            inValue.findWLANConfigurations = findWLANConfigurations1;
            findWLANConfigurationsResponse1 retVal = ((BES5API.BAA.BAACore)(this)).findWLANConfigurations(inValue);
            return retVal.findWLANConfigurationsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getGroupResponse1 BES5API.BAA.BAACore.getGroup(getGroupRequest request) {
            return base.Channel.getGroup(request);
        }

        public getGroupResponse getGroup(getGroup getGroup1) {
            getGroupRequest inValue = new getGroupRequest();
            inValue.getGroup = getGroup1;
            getGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).getGroup(inValue);
            return retVal.getGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUserResponse1 BES5API.BAA.BAACore.getUser(getUserRequest request) {
            return base.Channel.getUser(request);
        }

        public getUserResponse getUser(getUser getUser1) {
            getUserRequest inValue = new getUserRequest();
            inValue.getUser = getUser1;
            getUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).getUser(inValue);
            return retVal.getUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        isKillHandheldPendingResponse1 BES5API.BAA.BAACore.isKillHandheldPending(isKillHandheldPendingRequest request) {
            return base.Channel.isKillHandheldPending(request);
        }

        public isKillHandheldPendingResponse isKillHandheldPending(isKillHandheldPending isKillHandheldPending1) {
            isKillHandheldPendingRequest inValue = new isKillHandheldPendingRequest();
            inValue.isKillHandheldPending = isKillHandheldPending1;
            isKillHandheldPendingResponse1 retVal = ((BES5API.BAA.BAACore)(this)).isKillHandheldPending(inValue);
            return retVal.isKillHandheldPendingResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        killHandheldResponse1 BES5API.BAA.BAACore.killHandheld(killHandheldRequest request) {
            return base.Channel.killHandheld(request);
        }

        public killHandheldResponse killHandheld(killHandheld killHandheld1) {
            killHandheldRequest inValue = new killHandheldRequest();
            inValue.killHandheld = killHandheld1;
            killHandheldResponse1 retVal = ((BES5API.BAA.BAACore)(this)).killHandheld(inValue);
            return retVal.killHandheldResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        manualFailoverResponse1 BES5API.BAA.BAACore.manualFailover(manualFailoverRequest request) {
            return base.Channel.manualFailover(request);
        }

        public manualFailoverResponse manualFailover(manualFailover manualFailover1) {
            manualFailoverRequest inValue = new manualFailoverRequest();
            inValue.manualFailover = manualFailover1;
            manualFailoverResponse1 retVal = ((BES5API.BAA.BAACore)(this)).manualFailover(inValue);
            return retVal.manualFailoverResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        moveUserResponse1 BES5API.BAA.BAACore.moveUser(moveUserRequest request) {
            return base.Channel.moveUser(request);
        }

        public moveUserResponse moveUser(moveUser moveUser1) {
            moveUserRequest inValue = new moveUserRequest();
            inValue.moveUser = moveUser1;
            moveUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).moveUser(inValue);
            return retVal.moveUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        moveUsersResponse1 BES5API.BAA.BAACore.moveUsers(moveUsersRequest request) {
            return base.Channel.moveUsers(request);
        }

        public moveUsersResponse moveUsers(moveUsers moveUsers1) {
            moveUsersRequest inValue = new moveUsersRequest();
            inValue.moveUsers = moveUsers1;
            moveUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).moveUsers(inValue);
            return retVal.moveUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        removeGroupFromGroupResponse1 BES5API.BAA.BAACore.removeGroupFromGroup(removeGroupFromGroupRequest request) {
            return base.Channel.removeGroupFromGroup(request);
        }

        public removeGroupFromGroupResponse removeGroupFromGroup(removeGroupFromGroup removeGroupFromGroup1) {
            removeGroupFromGroupRequest inValue = new removeGroupFromGroupRequest();
            inValue.removeGroupFromGroup = removeGroupFromGroup1;
            removeGroupFromGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).removeGroupFromGroup(inValue);
            return retVal.removeGroupFromGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        removeUserFromGroupResponse1 BES5API.BAA.BAACore.removeUserFromGroup(removeUserFromGroupRequest request) {
            return base.Channel.removeUserFromGroup(request);
        }

        public removeUserFromGroupResponse removeUserFromGroup(removeUserFromGroup removeUserFromGroup1) {
            removeUserFromGroupRequest inValue = new removeUserFromGroupRequest();
            inValue.removeUserFromGroup = removeUserFromGroup1;
            removeUserFromGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).removeUserFromGroup(inValue);
            return retVal.removeUserFromGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        removeUsersFromGroupResponse1 BES5API.BAA.BAACore.removeUsersFromGroup(removeUsersFromGroupRequest request) {
            return base.Channel.removeUsersFromGroup(request);
        }

        public removeUsersFromGroupResponse removeUsersFromGroup(removeUsersFromGroup removeUsersFromGroup1) {
            removeUsersFromGroupRequest inValue = new removeUsersFromGroupRequest();
            inValue.removeUsersFromGroup = removeUsersFromGroup1;
            removeUsersFromGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).removeUsersFromGroup(inValue);
            return retVal.removeUsersFromGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resendPeerToPeerKeyToUserResponse1 BES5API.BAA.BAACore.resendPeerToPeerKeyToUser(resendPeerToPeerKeyToUserRequest request) {
            return base.Channel.resendPeerToPeerKeyToUser(request);
        }

        public resendPeerToPeerKeyToUserResponse resendPeerToPeerKeyToUser(resendPeerToPeerKeyToUser resendPeerToPeerKeyToUser1) {
            resendPeerToPeerKeyToUserRequest inValue = new resendPeerToPeerKeyToUserRequest();
            inValue.resendPeerToPeerKeyToUser = resendPeerToPeerKeyToUser1;
            resendPeerToPeerKeyToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).resendPeerToPeerKeyToUser(inValue);
            return retVal.resendPeerToPeerKeyToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resendPeerToPeerKeyToUsersResponse1 BES5API.BAA.BAACore.resendPeerToPeerKeyToUsers(resendPeerToPeerKeyToUsersRequest request) {
            return base.Channel.resendPeerToPeerKeyToUsers(request);
        }

        public resendPeerToPeerKeyToUsersResponse resendPeerToPeerKeyToUsers(int[] resendPeerToPeerKeyToUsers1) {
            resendPeerToPeerKeyToUsersRequest inValue = new resendPeerToPeerKeyToUsersRequest();
            inValue.resendPeerToPeerKeyToUsers = resendPeerToPeerKeyToUsers1;
            resendPeerToPeerKeyToUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).resendPeerToPeerKeyToUsers(inValue);
            return retVal.resendPeerToPeerKeyToUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resendReconciledApplicationsToUserResponse1 BES5API.BAA.BAACore.resendReconciledApplicationsToUser(resendReconciledApplicationsToUserRequest request) {
            return base.Channel.resendReconciledApplicationsToUser(request);
        }

        public resendReconciledApplicationsToUserResponse resendReconciledApplicationsToUser(resendReconciledApplicationsToUser resendReconciledApplicationsToUser1) {
            resendReconciledApplicationsToUserRequest inValue = new resendReconciledApplicationsToUserRequest();
            inValue.resendReconciledApplicationsToUser = resendReconciledApplicationsToUser1;
            resendReconciledApplicationsToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).resendReconciledApplicationsToUser(inValue);
            return retVal.resendReconciledApplicationsToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resendServiceBookToUserResponse1 BES5API.BAA.BAACore.resendServiceBookToUser(resendServiceBookToUserRequest request) {
            return base.Channel.resendServiceBookToUser(request);
        }

        public resendServiceBookToUserResponse resendServiceBookToUser(resendServiceBookToUser resendServiceBookToUser1) {
            resendServiceBookToUserRequest inValue = new resendServiceBookToUserRequest();
            inValue.resendServiceBookToUser = resendServiceBookToUser1;
            resendServiceBookToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).resendServiceBookToUser(inValue);
            return retVal.resendServiceBookToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resendServiceBookToUsersResponse1 BES5API.BAA.BAACore.resendServiceBookToUsers(resendServiceBookToUsersRequest request) {
            return base.Channel.resendServiceBookToUsers(request);
        }

        public resendServiceBookToUsersResponse resendServiceBookToUsers(int[] resendServiceBookToUsers1) {
            resendServiceBookToUsersRequest inValue = new resendServiceBookToUsersRequest();
            inValue.resendServiceBookToUsers = resendServiceBookToUsers1;
            resendServiceBookToUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).resendServiceBookToUsers(inValue);
            return retVal.resendServiceBookToUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendMessageToUserResponse1 BES5API.BAA.BAACore.sendMessageToUser(sendMessageToUserRequest request) {
            return base.Channel.sendMessageToUser(request);
        }

        public sendMessageToUserResponse sendMessageToUser(sendMessageToUser sendMessageToUser1) {
            sendMessageToUserRequest inValue = new sendMessageToUserRequest();
            inValue.sendMessageToUser = sendMessageToUser1;
            sendMessageToUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).sendMessageToUser(inValue);
            return retVal.sendMessageToUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendMessageToUsersResponse1 BES5API.BAA.BAACore.sendMessageToUsers(sendMessageToUsersRequest request) {
            return base.Channel.sendMessageToUsers(request);
        }

        public sendMessageToUsersResponse sendMessageToUsers(sendMessageToUsers sendMessageToUsers1) {
            sendMessageToUsersRequest inValue = new sendMessageToUsersRequest();
            inValue.sendMessageToUsers = sendMessageToUsers1;
            sendMessageToUsersResponse1 retVal = ((BES5API.BAA.BAACore)(this)).sendMessageToUsers(inValue);
            return retVal.sendMessageToUsersResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setDeviceOwnerInfoResponse1 BES5API.BAA.BAACore.setDeviceOwnerInfo(setDeviceOwnerInfoRequest request) {
            return base.Channel.setDeviceOwnerInfo(request);
        }

        public setDeviceOwnerInfoResponse setDeviceOwnerInfo(setDeviceOwnerInfo setDeviceOwnerInfo1) {
            setDeviceOwnerInfoRequest inValue = new setDeviceOwnerInfoRequest();
            inValue.setDeviceOwnerInfo = setDeviceOwnerInfo1;
            setDeviceOwnerInfoResponse1 retVal = ((BES5API.BAA.BAACore)(this)).setDeviceOwnerInfo(inValue);
            return retVal.setDeviceOwnerInfoResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setDevicePasswordResponse1 BES5API.BAA.BAACore.setDevicePassword(setDevicePasswordRequest request) {
            return base.Channel.setDevicePassword(request);
        }

        public setDevicePasswordResponse setDevicePassword(setDevicePassword setDevicePassword1) {
            setDevicePasswordRequest inValue = new setDevicePasswordRequest();
            inValue.setDevicePassword = setDevicePassword1;
            setDevicePasswordResponse1 retVal = ((BES5API.BAA.BAACore)(this)).setDevicePassword(inValue);
            return retVal.setDevicePasswordResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setGroupResponse1 BES5API.BAA.BAACore.setGroup(setGroupRequest request) {
            return base.Channel.setGroup(request);
        }

        public setGroupResponse setGroup(setGroup setGroup1) {
            setGroupRequest inValue = new setGroupRequest();
            inValue.setGroup = setGroup1;
            setGroupResponse1 retVal = ((BES5API.BAA.BAACore)(this)).setGroup(inValue);
            return retVal.setGroupResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setUserResponse1 BES5API.BAA.BAACore.setUser(setUserRequest request) {
            return base.Channel.setUser(request);
        }

        public setUserResponse setUser(setUser setUser1) {
            setUserRequest inValue = new setUserRequest();
            inValue.setUser = setUser1;
            setUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).setUser(inValue);
            return retVal.setUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        testResponse1 BES5API.BAA.BAACore.test(testRequest request) {
            return base.Channel.test(request);
        }

        public testResponse test(test test1) {
            testRequest inValue = new testRequest();
            inValue.test = test1;
            testResponse1 retVal = ((BES5API.BAA.BAACore)(this)).test(inValue);
            return retVal.testResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unassignVPNConfigurationFromUserResponse1 BES5API.BAA.BAACore.unassignVPNConfigurationFromUser(unassignVPNConfigurationFromUserRequest request) {
            return base.Channel.unassignVPNConfigurationFromUser(request);
        }

        public unassignVPNConfigurationFromUserResponse unassignVPNConfigurationFromUser(unassignVPNConfigurationFromUser unassignVPNConfigurationFromUser1) {
            unassignVPNConfigurationFromUserRequest inValue = new unassignVPNConfigurationFromUserRequest();
            inValue.unassignVPNConfigurationFromUser = unassignVPNConfigurationFromUser1;
            unassignVPNConfigurationFromUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).unassignVPNConfigurationFromUser(inValue);
            return retVal.unassignVPNConfigurationFromUserResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unassignWLANConfigurationFromUserResponse1 BES5API.BAA.BAACore.unassignWLANConfigurationFromUser(unassignWLANConfigurationFromUserRequest request) {
            return base.Channel.unassignWLANConfigurationFromUser(request);
        }

        public unassignWLANConfigurationFromUserResponse unassignWLANConfigurationFromUser(unassignWLANConfigurationFromUser unassignWLANConfigurationFromUser1) {
            unassignWLANConfigurationFromUserRequest inValue = new unassignWLANConfigurationFromUserRequest();
            inValue.unassignWLANConfigurationFromUser = unassignWLANConfigurationFromUser1;
            unassignWLANConfigurationFromUserResponse1 retVal = ((BES5API.BAA.BAACore)(this)).unassignWLANConfigurationFromUser(inValue);
            return retVal.unassignWLANConfigurationFromUserResponse;
        }
    }
}
#pragma warning restore 1591
