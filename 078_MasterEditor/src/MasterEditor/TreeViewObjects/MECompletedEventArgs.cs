/*
 * The outcome of a tree node's service call as the node passes it on through its events, whatever
 * the payload service: the results array holds the service result, or null when the call failed.
 */
using System;
using System.Collections.Generic;

namespace MasterEditor.TreeViewObjects
{
    public class MEGetPayloadListCompletedEventArgs : ServiceCompletedEventArgs<Dictionary<string, string>>
    {
        public MEGetPayloadListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class MEGetPayloadCompletedEventArgs : ServiceCompletedEventArgs<object>
    {
        public MEGetPayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class MEUpdatePayloadCompletedEventArgs : ServiceCompletedEventArgs<int>
    {
        public MEUpdatePayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public class MERemovePayloadCompletedEventArgs : ServiceCompletedEventArgs<int>
    {
        public MERemovePayloadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
