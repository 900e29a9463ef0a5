using System;
using System.Collections.Generic;

namespace MasterEditor.CredentialsService
{
    public class GetPayloadListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetPayloadListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetPayloadCompletedEventArgs : ServiceCompletedEventArgs<CredentialsPayload>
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

    public class GetIdentityCertListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetIdentityCertListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetRootCertListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public GetRootCertListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetCredDetailsCompletedEventArgs : ServiceCompletedEventArgs<CertificateDetails>
    {
        public GetCredDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class GetDetailsFromByteArrCompletedEventArgs : ServiceCompletedEventArgs<CertificateDetails>
    {
        public GetDetailsFromByteArrCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
