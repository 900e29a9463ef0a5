/*
 * The OS fingerprint scan: the addresses added are scanned by one NmapRunner, on a thread of its
 * own when made asynchronous, else within StartScan. Each host found is kept and handed to
 * resultNodeHandler; progress observers get the runner's progress (sender: the runner), and
 * finishedHandler fires when the scan has ended, also when it was aborted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _DiscDll.Nmap;

namespace _DiscDll
{
    public class NmapResultNodeEventArgs : EventArgs
    {
        public NmapResultNodeEventArgs(NmapResultNode results)
        {
            Results = results;
        }

        public NmapResultNode Results { get; private set; }
    }

    public class NmapFingerprinter : CancelableScanner
    {
        private readonly bool _asynchronous;
        private readonly NmapScanList _scanList = new NmapScanList();
        private readonly List<NmapResultNode> _results = new List<NmapResultNode>();
        private readonly NmapRunner _runner;

        public event EventHandler finishedHandler;
        public event EventHandler<NmapResultNodeEventArgs> resultNodeHandler;

        protected NmapFingerprinter(bool asynchronous)
        {
            _asynchronous = asynchronous;
            _runner = new NmapRunner(_scanList);
            _runner.HostScanned += delegate(NmapResultNode node)
            {
                lock (_results)
                    _results.Add(node);
                EventHandler<NmapResultNodeEventArgs> handler = resultNodeHandler;
                if (handler != null)
                    handler(this, new NmapResultNodeEventArgs(node));
            };
        }

        public static NmapFingerprinter getInstance(bool asynchronous)
        {
            return new NmapFingerprinter(asynchronous);
        }

        public bool haveValidExecutable
        {
            get { return NmapRunner.FindExecutable() != null; }
        }

        /// <summary>An IPv4 address or CIDR subnet; FormatException for anything else.</summary>
        public void AddScanItem(string item)
        {
            _scanList.Add(item);
        }

        public void AddProgressObserver(EventHandler<NmapProgressEventArgs> observer)
        {
            _runner.Progress += observer;
        }

        public void RemoveProgressObserver(EventHandler<NmapProgressEventArgs> observer)
        {
            _runner.Progress -= observer;
        }

        public List<NmapResultNode> GetResultsList()
        {
            lock (_results)
                return new List<NmapResultNode>(_results);
        }

        public void StartScan()
        {
            if (!_asynchronous)
            {
                Scan();
                return;
            }
            Thread thread = new Thread(Scan);
            thread.Name = "NmapFingerprinter thread";
            thread.IsBackground = true;
            thread.Start();
        }

        private void Scan()
        {
            try
            {
                if (!_runner.Run())
                    CyviVia.ManagementSuite.Database.RollingLog.Log("nmap scan of {0} items ended without success", _scanList.GetCount());
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Database.RollingLog.Log("nmap scan failed: {0}", ex.Message);
            }
            EventHandler finished = finishedHandler;
            if (finished != null)
                finished(this, EventArgs.Empty);
        }

        /// <summary>The dialog's cancel: takes itself off the cancel event and aborts the scan.</summary>
        public void CancelScan(ref CancelScanHandler theCancelEvent)
        {
            RemoveCancelHandler(ref theCancelEvent, new CancelScanHandler(CancelScan));
            AbortScan();
        }

        public void AbortScan()
        {
            _runner.Abort();
        }
    }
}
