using System;
using System.Collections.Generic;

namespace MasterEditor.AndroidDeviceOptionsService
{
    public class ME_AndroidDeviceOptionsServiceClient : MEPayloadServiceClient<IME_AndroidDeviceOptionsService, AndroidDeviceOptionsPayload, GetPayloadListCompletedEventArgs, GetPayloadCompletedEventArgs, UpdatePayloadCompletedEventArgs, RemovePayloadCompletedEventArgs>
    {
        public ME_AndroidDeviceOptionsServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
    }
}
