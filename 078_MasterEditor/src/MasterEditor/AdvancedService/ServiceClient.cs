using System;
using System.Collections.Generic;

namespace MasterEditor.AdvancedService
{
    public class MEAdvancedServiceClient : MEPayloadServiceClient<IMEAdvancedService, AdvancedPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MEAdvancedServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }
}
