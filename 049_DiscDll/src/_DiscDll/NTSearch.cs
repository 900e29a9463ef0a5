/*
 * Extends SearchThread to enumerate NT domain machines, resolve them through DNS and then, when
 * enabled, detect their operating systems with the supplied credentials. SearchProc runs the two
 * passes in order. OsCallBack collects each detection result into _listTemp under the shared mutex
 * and signals completion.
 */
using System;
using System.Threading;

namespace _DiscDll
{
    public class NTSearch : SearchThread
    {
        private bool bOsDetect_ByFinger;
        private bool bOsDetect_ByDomain = true;
        private OsDetectionType _type;

        public NTSearch()
        {
            _searcher = new NTSearcher();
        }

        public void Start(string server, string user, string password, string detectionTypes)
        {
            if (detectionTypes.Length >= 3)
            {
                // A character 0 of 'N' turns domain-based detection off, and a character 2 of 'Y'
                // turns fingerprinting on. Character 1 is ignored, and a string shorter than three
                // keeps the defaults of domain on and fingerprint off.
                bOsDetect_ByDomain = detectionTypes[0] == 'N' ? false : true;
                bOsDetect_ByFinger = detectionTypes[2] == 'Y' ? true : false;
            }

            Start(server, user, password);
        }

        protected override Thread GetTempThread(bool bForDNS, SearchInfo info)
        {
            if (bForDNS)
                return base.GetTempThread(bForDNS, info);

            //Info info not dns, use user/password to get os
            OsDetection os = new OsDetection();
            // The detection type used here is the _type set in SearchProc before the second pass
            // starts.
            Thread tmpThread = os.Start(info, User, Password, _type, new osEventHandler(OsCallBack));

            return tmpThread;
        }

        protected override void SearchProc()
        {
            try
            {
                _searcher.Search();
                // An empty result still sends the search-over message, so listeners are not left
                // waiting.
                if (_searcher.Count == 0)
                {
                    SendSearchOverMessage();
                    return;
                }

                SyncForGetDetailedInfo(true, 32);   //measure Dns get running times
                CopySearcherList();     //sync for _searcher per thread

                _type = OsDetectionType.None;

                // With both flags off, the OS pass is skipped and only the DNS results are kept.
                if (bOsDetect_ByDomain) _type |= OsDetectionType.DomainBased;
                if (bOsDetect_ByFinger) _type |= OsDetectionType.FingerprintBased;

                //os detection search by NT
                if (_type != OsDetectionType.None)
                {

                    SyncForGetDetailedInfo(false, 16);
                    CopySearcherList();     //sync for _searcher per thread
                    GC.Collect();
                }

                SendSearchOverMessage();
            }
            catch (ThreadAbortException e)
            {
                Console.WriteLine("SearchProc - caught ThreadAbortException - resetting.");
                Console.WriteLine("Exception message: {0}", e.Message);
                // ResetAbort lets the thread end normally, but in that case no search-over message
                // is sent.
                Thread.ResetAbort();
            }
        }

        public void OsCallBack(object sender, EventArgs e, OsDetection osdetect)
        {
            // Results that arrive after a stop are ignored.
            if( _bStop )
                return;

            _mut.WaitOne();
            try
            {
                // The device is looked up by DNS name and its OS overwritten. A missing entry
                // throws and the exception is swallowed, but the thread is still removed and
                // completion still signalled.
                SearchInfo netInfo = (SearchInfo)((this._searcher.GetDeviceList())[osdetect.Info.DnsName]);
                SearchInfo osInfo = osdetect.Info;
                //re-write os information
                netInfo.Os = osInfo.Os;

                _listTemp.Add(netInfo);
            }
            catch
            { }

            _listThreads.Remove(osdetect.workThread);
            _mut.ReleaseMutex();
            this.waitEvent.Set();       //for NT os detection completed
            TimerReset();

            // After this notification, allDone is set only when no detection threads remain and
            // _nTotal is zero.
            SendEventNofity(new DomainEventArgs(DomainEventArgs.Type.NT, osdetect.Info.Name, osdetect.Info.Os, _listTemp.Count));

            //when _listThreads == 0 && _nTotal == 0 means search end
            if (_listThreads.Count == 0 && _nTotal == 0)
                base.allDone.Set();
        }
    }
}
