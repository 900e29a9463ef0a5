/*
 * Pings a stream of targets with a bounded number of workers. BatchPingAsync returns at once; each
 * worker takes the next target from GetTargetDelegate, pings it with its own IcmpPinger (Mono's
 * Ping) and reports the round trip, or uint.MaxValue when no reply came back, through
 * resultsEventHander. When the delegate has no more targets and the last worker ends,
 * completedEventHandler fires once.
 */
using System;
using System.Threading;

namespace UddPing
{
    public class IcmpBatchPinger
    {
        public delegate bool GetNextTargetDelegate(out IPUtil.IPv4Address targetAddress, out object userData);
        public delegate void PingResultEventHandler(IPUtil.IPv4Address target, object userData, uint msRoundTrip);
        public delegate void ScanCompletedEventHandler();

        public GetNextTargetDelegate GetTargetDelegate;
        public event PingResultEventHandler resultsEventHander;
        public event ScanCompletedEventHandler completedEventHandler;

        private readonly uint _maxThreads;
        private int _running;

        protected IcmpBatchPinger(uint maxThreads)
        {
            _maxThreads = Math.Max(1, maxThreads);
        }

        public static IcmpBatchPinger getInstance(uint maxThreads)
        {
            return new IcmpBatchPinger(maxThreads);
        }

        public void BatchPingAsync()
        {
            _running = (int)_maxThreads;
            for (uint i = 0; i < _maxThreads; i++)
            {
                Thread worker = new Thread(Work);
                worker.Name = "IcmpBatchPinger worker " + i;
                worker.IsBackground = true;
                worker.Start();
            }
        }

        private void Work()
        {
            try
            {
                while (true)
                {
                    IPUtil.IPv4Address target;
                    object userData;
                    lock (this)
                    {
                        if (GetTargetDelegate == null || !GetTargetDelegate(out target, out userData))
                            break;
                    }
                    IcmpPinger pinger = IcmpPinger.getInstance();
                    pinger.targetAddress = target;
                    pinger.userData = userData;
                    uint roundTrip = pinger.Ping();
                    PingResultEventHandler results = resultsEventHander;
                    if (results != null)
                        results(target, userData, roundTrip);
                }
            }
            finally
            {
                if (Interlocked.Decrement(ref _running) == 0)
                {
                    ScanCompletedEventHandler completed = completedEventHandler;
                    if (completed != null)
                        completed();
                }
            }
        }
    }
}
