using System;
using System.Collections.Generic;

namespace MasterEditor.MDMService
{
    public class MEMDMServiceClient : MEPayloadServiceClient<IMEMDMService, MDMPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MEMDMServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }
}
