/*
 * Forwards software-distribution policy status reports to a separate handler executable over a
 * local named pipe. The reports arrive through the COM-visible Update method. Update formats each
 * report as one line of key=value pairs and writes it to the pipe, starting the handler on first
 * use. The handler is restarted every N messages, where N comes from the RenewCount setting in
 * apmservice.ini beside the assembly. After an IOException, the pipe and handler are recreated and
 * the message is resent once. _proc, _clientPipe and _counter are instance state kept across
 * calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CyviVia.ManagementSuite.APM.Interfaces;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("520E9F7E-2BB3-46a5-A983-64F628D6F043")]
    [ComVisible(true)]
    public class APMPolicyStatusObserver : IPolicyStatusObserver
    {
        private const int _bufSize = 512;
        private UTF8Encoding _encoding;
        /// <summary>
        /// Counts messages sent since the handler was last started; Update restarts the handler
        /// whenever this value is a multiple of the renew count.
        /// </summary>
        private int _counter;
        private Process _proc;
        private NamedPipeClientStream _clientPipe;

        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnString, int nSize, string lpFilename);

        public APMPolicyStatusObserver()
        {
            _encoding = new UTF8Encoding();
        }

        /// <summary>
        /// Counts the bytes before the first zero byte. The buffer must contain a zero, otherwise
        /// indexing runs past its end and throws.
        /// </summary>
        private int UTF8StringLength(byte[] buf)
        {
            int length = 0;
            while (buf[length] != 0)
            {
                length++;
            }
            return length;
        }

        /// <summary>
        /// Writes the UTF-8 bytes of the message with no terminator or length prefix. InitPipe must
        /// have connected _clientPipe first.
        /// </summary>
        private void SendMessageToHandler(string msg)
        {
            byte[] bytes = _encoding.GetBytes(msg);
            _clientPipe.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Shuts down any running handler by sending it the shutdown message and waiting for it to
        /// exit, and only then closes the old pipe, so the message still has an open pipe to travel
        /// on. It then starts the handler from the assembly's directory and blocks in Connect until
        /// the handler's pipe server accepts.
        /// </summary>
        private void InitPipe()
        {
            if (_proc != null)
            {
                SendMessageToHandler("$$ShutDown$$");
                _proc.WaitForExit();
                _proc.Dispose();
                _proc = null;
            }
            if (_clientPipe != null)
            {
                _clientPipe.Close();
                _clientPipe.Dispose();
                _clientPipe = null;
            }
            string handlerPath = Assembly.GetExecutingAssembly().Location;
            handlerPath = handlerPath.Substring(0, handlerPath.LastIndexOf('\\') + 1);
            handlerPath = Path.Combine(handlerPath, "ApmStatusUpdateHandler.exe");
            _proc = Process.Start(handlerPath);
            _clientPipe = new NamedPipeClientStream(".", "___CyviVia_WSD_APM_Status_Pipe___", PipeDirection.InOut);
            _clientPipe.Connect();
        }

        /// <summary>
        /// Reads RenewCount from the Config section, defaulting to 2, and never returns less than
        /// 100: a value of 2 or 100 gives 100, and 250 gives 250. A non-numeric value makes
        /// Convert.ToInt32 throw, which Update reports by returning false.
        /// </summary>
        private static int GetRenewCount()
        {
            StringBuilder renewCount = new StringBuilder(256);
            string iniPath = Assembly.GetExecutingAssembly().Location;
            iniPath = iniPath.Substring(0, iniPath.LastIndexOf('\\') + 1);
            iniPath = Path.Combine(iniPath, "apmservice.ini");
            GetPrivateProfileString("Config", "RenewCount", "2", renewCount, 256, iniPath);
            int count = Convert.ToInt32(renewCount.ToString());
            if (count > 100)
            {
                return count;
            }
            return 100;
        }

        [MTAThread]
        public bool Update(IPolicyStatus status)
        {
            string message = "";
            try
            {
                int renewCount = GetRenewCount();
                message = string.Format("taskid={0} packageid={1} complete={2} retcode={3} devideid=\"{4}\" ldapinfo=\"{5}\" custmessage=\"{6}\" statustime=\"{7}\" logfile=\"{8}\" file=\"{9}\"",
                    status.TaskID(),
                    status.PackageId(),
                    status.Completed().ToString(),
                    status.RetCode(),
                    status.DeviceId(),
                    status.LDAPInformation(),
                    status.CustomMessage(),
                    status.StatusTime(),
                    status.LogFile(),
                    status.StatusFileName());
                // On the first call _proc is null. After that, with a renew count of 100, the
                // handler is restarted when _counter reaches 100, 200 and so on.
                if (_proc == null || (_proc != null && _counter % renewCount == 0))
                {
                    InitPipe();
                }
                SendMessageToHandler(message);
                _counter++;
                return true;
            }
            catch (IOException ex)
            {
                RollingLog.Log("IOException: {0}", ex.Message);
                RollingLog.Log("Recreate pipe");
                // Clearing _proc makes InitPipe skip the shutdown handshake, which would need the
                // broken pipe. Resetting the counter means the next renewal comes a full cycle
                // later.
                if (_proc != null)
                {
                    try
                    {
                        if (!_proc.HasExited)
                        {
                            _proc.Kill();
                            _proc.WaitForExit();
                        }
                    }
                    catch (Exception killEx)
                    {
                        RollingLog.Log("sdstatus handler stop exception: {0}", killEx.Message);
                    }
                    _proc.Dispose();
                }
                _proc = null;
                _counter = 0;
                try
                {
                    InitPipe();
                    SendMessageToHandler(message);
                    _counter++;
                    return true;
                }
                catch (Exception retryEx)
                {
                    RollingLog.Log("sdstatus update exception: {0}", retryEx.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("sdstatus update exception: {0}", ex.Message);
                return false;
            }
        }
    }
}
