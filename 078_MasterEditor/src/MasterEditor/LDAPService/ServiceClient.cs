using System;
using System.Collections.Generic;

namespace MasterEditor.LDAPService
{
    public class MELDAPServiceClient : MEPayloadServiceClient<IMELDAPService, LDAPPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MELDAPServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }
}
