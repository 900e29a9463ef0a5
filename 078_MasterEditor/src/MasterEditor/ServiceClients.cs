/*
 * The event-based shape of the editor's WCF clients, as the Silverlight service references generate
 * them: each operation is started by its ...Async method and ends in its ...Completed event, raised
 * on the synchronization context of the caller, with the result wrapped in the operation's
 * ...CompletedEventArgs. The operations are called by name through WCF's ChannelBase, as the
 * generated clients do. The clients are built with a configuration name (ServiceReferences.ClientConfig)
 * and the service address.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading;

namespace MasterEditor
{
    /// <summary>
    /// Completion of a service call; Result is the call's return value and throws when the call
    /// failed or was cancelled.
    /// </summary>
    public class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public ServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (T)results[0];
            }
        }
    }

    public class MEServiceClient<TChannel> : ClientBase<TChannel> where TChannel : class
    {
        private OperationChannel channel;

        public MEServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Starts the named operation; when it ends, completed gets its outcome as TArgs.
        /// </summary>
        protected void InvokeAsync<TArgs>(string operation, object[] args, Action<TArgs> completed, object userState)
            where TArgs : AsyncCompletedEventArgs
        {
            if (channel == null)
            {
                channel = new OperationChannel(this);
            }
            // The completion goes to the caller's context (the UI thread), as ClientBase does on
            // .NET; Mono's ClientBase calls it on the thread that received the reply.
            SynchronizationContext caller = SynchronizationContext.Current;
            InvokeAsync((inValues, callback, state) => channel.Begin(operation, inValues, callback, state), args,
                result => new object[] { channel.End(operation, result) },
                state =>
                {
                    InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                    TArgs outcome = (TArgs)Activator.CreateInstance(typeof(TArgs), e.Results, e.Error, e.Cancelled, e.UserState);
                    if (caller != null)
                    {
                        caller.Post(x => completed(outcome), null);
                    }
                    else
                    {
                        completed(outcome);
                    }
                },
                userState);
        }

        private class OperationChannel : ChannelBase<TChannel>
        {
            public OperationChannel(ClientBase<TChannel> client) : base(client) { }

            public IAsyncResult Begin(string operation, object[] args, AsyncCallback callback, object state)
            {
                return BeginInvoke(operation, args, callback, state);
            }

            public object End(string operation, IAsyncResult result)
            {
                return EndInvoke(operation, new object[0], result);
            }
        }
    }

    /// <summary>
    /// Client of a payload service: the list of stored payloads (UUID to display name), one payload,
    /// saving one (new or changed) and removing one.
    /// </summary>
    public class MEPayloadServiceClient<TChannel, TPayload, TListArgs, TGetArgs, TUpdateArgs, TRemoveArgs> : MEServiceClient<TChannel>
        where TChannel : class
        where TListArgs : AsyncCompletedEventArgs
        where TGetArgs : AsyncCompletedEventArgs
        where TUpdateArgs : AsyncCompletedEventArgs
        where TRemoveArgs : AsyncCompletedEventArgs
    {
        public event EventHandler<TListArgs> GetPayloadListCompleted;
        public event EventHandler<TGetArgs> GetPayloadCompleted;
        public event EventHandler<TUpdateArgs> UpdatePayloadCompleted;
        public event EventHandler<TRemoveArgs> RemovePayloadCompleted;

        public MEPayloadServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public void GetPayloadListAsync()
        {
            InvokeAsync<TListArgs>("GetPayloadList", new object[0], e => GetPayloadListCompleted?.Invoke(this, e), null);
        }

        public void GetPayloadAsync(string itemGuid)
        {
            GetPayloadAsync(itemGuid, null);
        }

        /// <summary>userState comes back as the completion's UserState, telling the callers that
        /// share this client which call ended.</summary>
        public void GetPayloadAsync(string itemGuid, object userState)
        {
            InvokeAsync<TGetArgs>("GetPayload", new object[] { itemGuid }, e => GetPayloadCompleted?.Invoke(this, e), userState);
        }

        public void UpdatePayloadAsync(TPayload bp)
        {
            UpdatePayloadAsync(bp, null);
        }

        public void UpdatePayloadAsync(TPayload bp, object userState)
        {
            InvokeAsync<TUpdateArgs>("UpdatePayload", new object[] { bp }, e => UpdatePayloadCompleted?.Invoke(this, e), userState);
        }

        public void RemovePayloadAsync(string itemGuid)
        {
            RemovePayloadAsync(itemGuid, null);
        }

        public void RemovePayloadAsync(string itemGuid, object userState)
        {
            InvokeAsync<TRemoveArgs>("RemovePayload", new object[] { itemGuid }, e => RemovePayloadCompleted?.Invoke(this, e), userState);
        }
    }
}
