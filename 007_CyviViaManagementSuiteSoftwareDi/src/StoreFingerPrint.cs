/*
 * Looks up the IP addresses of managed or unmanaged devices in the database and, for each address,
 * runs a given executable from the setup directory with the address as its whole argument string.
 * One Process object is reused for every run. RunExeForLinux and a helper thread running
 * ThreadJobError share two fields: the thread reads the process's first error line and sets
 * procStdErrClose, while RunExeForLinux polls that flag and counts its polls in Count. The node
 * loops start runs one after another, and each run resets both fields before it starts the
 * process.
 */
using System;
using System.Collections;
using System.Data;

using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using System.Threading;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class StoreFingerPrint
    {
        /// <summary>
        /// Reused across runs: each RunExeForLinux call overwrites its StartInfo and closes it
        /// afterwards, and ThreadJobError reads and writes its redirected streams.
        /// </summary>
        private Process proc = new Process();

        private string _ldmainpath = string.Empty;

        /// <summary>
        /// Set on the helper thread once the host-key prompt has been answered; RunExeForLinux
        /// polls it to end its wait early.
        /// </summary>
        private bool procStdErrClose = false;

        private int Count;

        [ObsoleteAttribute("This method is no longer used, use DB.SetupPath")]
        public string LDMainPath
        {
            get
            {
                return DB.SetupPath;
            }
        }

        public string FormatIP(string IPAddress)
        {
            string rtnString = string.Empty;
            string[] parts = IPAddress.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string octet = parts[i].TrimStart('0');
                if (octet.Length == 0 && parts[i].Length > 0)
                {
                    octet = "0";
                }
                if (i == 0)
                {
                    rtnString = octet;
                }
                else
                {
                    rtnString = rtnString + "." + octet;
                }
            }

            return rtnString;
        }

        /// <summary>
        /// Starts the executable with stdin and stderr redirected and waits at most three polls of
        /// 250 ms, 750 ms in all, for the helper thread to answer the prompt. If the flag is still
        /// unset after that, the thread is aborted. The process is closed on every path, including
        /// after an exception, which is swallowed.
        /// </summary>
        public string RunExeForLinux(string args, string file)
        {
            string rtnString = string.Empty;
            procStdErrClose = false;
            Count = 0;
            try
            {
                if (proc != null)
                {
                    proc.StartInfo.FileName = Path.Combine(DB.SetupPath, file);
                    proc.StartInfo.Arguments = args;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardInput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WorkingDirectory = DB.SetupPath;
                    if (proc.Start())
                    {

                        ThreadStart start = new ThreadStart(ThreadJobError);
                        Thread m = new Thread(start);
                        m.Start();
                        while (!procStdErrClose && Count < 3)
                        {
                            Thread.Sleep(250);
                            Count++;
                        }

                        if (!procStdErrClose)
                        {
                            m.Abort();
                        }
                        proc.Close();
                    }
                }
            }
            catch (Exception)
            {
                if (proc != null)
                {
                    proc.Close();
                }

            }

            return rtnString;
        }

        /// <summary>
        /// Reads one line from standard error. If that line contains the host-key-not-cached
        /// message, it closes stderr, sends "yes" on stdin and sets the flag that ends
        /// RunExeForLinux's wait. Exceptions are swallowed, including the one raised when stderr
        /// ends and ReadLine returns null.
        /// </summary>
        public void ThreadJobError()
        {
            try
            {
                string result = string.Empty;
                result = proc.StandardError.ReadLine();
                if (result.IndexOf("server's host key is not cached") >= 0)
                {
                    proc.StandardError.Close();
                    proc.StandardInput.WriteLine("yes");
                    proc.StandardInput.Flush();
                    proc.StandardInput.Close();
                    procStdErrClose = true;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE and returns it through ToString. A missing key or
        /// value yields an empty string rather than null.
        /// </summary>
        public string ReadFromRegistry(string path, string key)
        {
            string rtnString = string.Empty;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
            if (rk != null)
            {
                object objReg = rk.GetValue(key);
                if (objReg != null)
                {
                    rtnString = objReg.ToString();
                }

                rk.Close();
            }

            return rtnString;
        }

        /// <summary>
        /// Returns the Member_Idn of every CUSTOMGROUPCOMPUTER row for the group, as boxed database
        /// values. A group with no rows gives an empty list.
        /// </summary>
        public ArrayList GetDeviceListFromGroup(string connectionString, int groupID)
        {
            DataTable dt = new DataTable();
            ArrayList arrDeviceID = new ArrayList();
            string sql = "SELECT * FROM CUSTOMGROUPCOMPUTER WHERE CUSTOMGROUP_IDN = ?";
            DatabaseProvider databaseProvider = new DatabaseProvider(connectionString);
            using (CyviViaDatabase database = databaseProvider.Database)
            {
                dt = database.ExecuteDataTableP(sql, groupID);
            }

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    arrDeviceID.Add(dr["Member_Idn"]);
                }
            }

            return arrDeviceID;
        }

        public void RunPLINKonManagedNodes(string connectionString, ArrayList ManagedList, string PLINK)
        {
            DataTable dt = new DataTable();
            ArrayList arrIP = new ArrayList();
            string sql = string.Empty;
            string placeholders = string.Empty;
            DatabaseProvider databaseProvider = new DatabaseProvider(connectionString);
            // Builds one ? per ID for the IN clause, so three IDs give "?,?,?", matching the array
            // later passed as parameters.
            for (int i = 0; i < ManagedList.Count; i++)
            {
                if (i == 0)
                {
                    placeholders = "?";
                }
                else
                {
                    placeholders = placeholders + ",?";
                }
            }

            // An empty list would produce "IN ()", so the method returns before touching the
            // database.
            if (ManagedList.Count == 0)
            {
                return;
            }

            sql = "SELECT * FROM TCP WHERE COMPUTER_IDN in (" + placeholders + ")";
            using (CyviViaDatabase database = databaseProvider.Database)
            {
                dt = database.ExecuteDataTableP(sql, ManagedList.ToArray());
            }

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each address is normalised by FormatIP before it is passed to the
                    // executable.
                    arrIP.Add(FormatIP(dr["Address"].ToString()));
                }
            }

            foreach (string ip in arrIP)
            {
                RunExeForLinux(ip, PLINK);
            }
        }

        /// <summary>
        /// Follows the same flow as RunPLINKonManagedNodes, but matches the IDs against
        /// UNMANAGEDNODES and takes each address from its IPADDRESS column.
        /// </summary>
        public void RunPLINKonUnmanagedNodes(string connectionString, ArrayList unmanagedList, string PLINK)
        {
            DataTable dt = new DataTable();
            ArrayList arrIP = new ArrayList();
            string sql = string.Empty;
            string placeholders = string.Empty;
            DatabaseProvider databaseProvider = new DatabaseProvider(connectionString);
            for (int i = 0; i < unmanagedList.Count; i++)
            {
                if (i == 0)
                {
                    placeholders = "?";
                }
                else
                {
                    placeholders = placeholders + ",?";
                }
            }

            if (unmanagedList.Count == 0)
            {
                return;
            }

            sql = "SELECT * FROM UNMANAGEDNODES WHERE UNMANAGEDNODES_IDN in (" + placeholders + ")";
            using (CyviViaDatabase database = databaseProvider.Database)
            {
                dt = database.ExecuteDataTableP(sql, unmanagedList.ToArray());
            }

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    arrIP.Add(FormatIP(dr["IPADDRESS"].ToString()));
                }
            }

            foreach (string ip in arrIP)
            {
                RunExeForLinux(ip, PLINK);
            }
        }
    }
}
