using System;
using System.Collections.Generic;

namespace MasterEditor.RestrictionsService
{
    public class MERestrictionsServiceClient : MEPayloadServiceClient<IMERestrictionsService, RestrictionsPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public MERestrictionsServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }

    public class GetPayloadListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetPayloadListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetPayloadCompletedEventArgs : ServiceCompletedEventArgs<RestrictionsPayload>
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
