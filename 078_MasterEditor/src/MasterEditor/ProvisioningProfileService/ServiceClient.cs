using System;
using System.Collections.Generic;

namespace MasterEditor.ProvisioningProfileService
{
    public class MEProvisioningProfileServiceClient : MEPayloadServiceClient<IMEProvisioningProfileService, ProvisioningProfilePayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MEProvisioningProfileServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }

    public class GetPayloadListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetPayloadListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetPayloadCompletedEventArgs : ServiceCompletedEventArgs<ProvisioningProfilePayload>
    {
        public GetPayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class UpdatePayloadCompletedEventArgs : ServiceCompletedEventArgs<int>
    {
        public UpdatePayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class RemovePayloadCompletedEventArgs : ServiceCompletedEventArgs<int>
    {
        public RemovePayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
