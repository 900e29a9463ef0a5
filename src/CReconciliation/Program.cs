using System;
using CyviVia.ManagementSuite.Database;
using _DiscDll;

namespace CReconciliation
{
    /// <summary>
    /// The scheduler's handler of the "Unmanaged Device Discovery" task snap-in (049 registers it
    /// as CReconciliation.exe): CReconciliation.exe /TASKID=n runs task n's discovery scan hidden,
    /// stores the devices it finds and raises the alert, then ends (exit code 0, else 1).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (!CyviViaDatabase.IsOpen && !CyviViaDatabase.OpenFromRegistry())
            {
                Console.Error.WriteLine("No core database settings.");
                return 1;
            }
            int taskid = 0;
            if (!_DiscMainWnd.BackgroundInitScanSettingObj(string.Join(" ", args), ref taskid))
            {
                Console.Error.WriteLine("No discovery task in \"{0}\".", string.Join(" ", args));
                return 1;
            }
            int rc = _DiscMainWnd.BackgroundMain(taskid) ? 0 : 1;
            // the scan's worker threads (NetBIOS, SNMP, nmap) may still hold the process open
            Environment.Exit(rc);
            return rc;
        }
    }
}
