using System;
using System.Collections.Generic;

namespace MasterEditor.WebClipsService
{
    public class MEWebClipsServiceClient : MEPayloadServiceClient<IMEWebClipsService, WebClipsPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MEWebClipsServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }
}
