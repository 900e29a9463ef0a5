/*
 * Times each request to the service. AfterReceiveRequest starts a stopwatch and returns it,
 * together with the target address, in a StatsTransport. WCF hands that object back to
 * BeforeSendReply as the correlation state, and BeforeSendReply stops the watch and logs the
 * elapsed milliseconds. Because the timing state travels with each request, one inspector instance
 * can serve all endpoints and concurrent calls.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common;
using LaunchPad.Dependencies;

namespace LaunchPad.Services.Factory
{
    [IgnoreCoverage("Contains untestable .Net code")]
    class StatsTransport
    {
        /// <summary>
        /// Pairs the running stopwatch with the request's target address so that the finishing log
        /// line names the same operation.
        /// </summary>
        public StatsTransport(Stopwatch stopwatch, string to)
        {
            Stopwatch = stopwatch;
            To = to;
        }

        public Stopwatch Stopwatch { get; set; }
        public string To { get; set; }
    }

    public class StatsDispatchMessageInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            Logging.GetDefault().DebugFormat("{0} started at {1}", request.Headers.To, DateTime.Now);
            // The returned object becomes the correlation state. The To address is kept as text
            // for the finishing log line.
            return new StatsTransport(Stopwatch.StartNew(), request.Headers.To.ToString());
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // The cast relies on the state having been created by AfterReceiveRequest above.
            var hold = (StatsTransport) correlationState;
            hold.Stopwatch.Stop();
            // Covers the time from receiving the request to just before the reply is sent.
            var elapsedTime = hold.Stopwatch.ElapsedMilliseconds;
            Logging.GetDefault().DebugFormat("{0} finished at {1} with a total of {2} milliseconds", hold.To, DateTime.Now, elapsedTime);
        }
    }
}
