using System;
using System.Collections.Generic;

namespace MasterEditor.AndroidPasscodeService
{
    public class ME_AndroidPasscodeServiceClient : MEPayloadServiceClient<IME_AndroidPasscodeService, AndroidPasscodePayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public ME_AndroidPasscodeServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }

    public class GetPayloadListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetPayloadListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetPayloadCompletedEventArgs : ServiceCompletedEventArgs<AndroidPasscodePayload>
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
