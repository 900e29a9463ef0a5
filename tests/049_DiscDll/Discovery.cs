using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using _DiscDll;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using INIReaderAPI;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests.DiscDllPart
{
    /// <summary>The discovery dialog as the console opens it, its stored configurations and the nodes its scans store.</summary>
    internal static class Discovery
    {
        /// <summary>Configurations made here are named so, and sort before any other in the dialog's list.</summary>
        internal const string Prefix = "0049 ";

        internal static string ConsoleFolder
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../src/CyviVia.ManagementSuite.WinConsole/bin/Debug")); }
        }

        internal static FormMain SignIn(params CannedRights[] rights)
        {
            return ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeviceDiscovery, rights));
        }

        /// <summary>A network scan of one range (the dialog's simplified form), stored as a configuration of its own.</summary>
        internal static SCANSettings Range(string start, string end, string mask)
        {
            SCANSettings settings = new SCANSettings();
            settings.Networkscan = true;
            settings.subnetList.Add(new IPUtil.subnetInfo(start, end, mask));
            return settings;
        }

        internal static string Store(SCANSettings settings)
        {
            OpenDatabase();
            DeleteConfigurations();
            DeviceGroupInfo groups = new DeviceGroupInfo(null);
            string made = string.Empty;
            Assert.True(groups.AddTaskConfiguration(settings, ref made));
            string name = Prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(0, groups.ModifyTaskConfiguration(made, name, settings));
            return name;
        }

        internal static void DeleteConfigurations()
        {
            ArrayList names = new ArrayList();
            new DeviceGroupInfo(null).GetCfgList(names);
            foreach (string name in names)
            {
                if (name.StartsWith(Prefix))
                    new DeviceGroupInfo(null).DeleteTaskConfiguration(name);
            }
        }

        internal static void OpenDatabase()
        {
            if (!CyviViaDatabase.IsOpen)
                Assert.True(CyviViaDatabase.OpenFromRegistry());
        }

        internal static _DiscMainWnd Open(FormMain main)
        {
            _DiscMainWnd wnd = main.OpenTool("_DiscMainWnd") as _DiscMainWnd;
            Assert.NotNull(wnd);
            Pump(300);
            return wnd;
        }

        internal static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Runs the message loop a while, so that the dialog's timers refresh its buttons.</summary>
        internal static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Raises a key on the configuration list, as a user moving through it does.</summary>
        internal static void SelectFirstConfiguration(_DiscMainWnd wnd)
        {
            ListView list = Get<ListView>(wnd, "lvScanningConfiguration");
            list.Items[0].Selected = true;
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Down) });
        }

        /// <summary>Counts and closes the message boxes that the action shows.</summary>
        internal static int MessageBoxes(Action action)
        {
            int shown = 0;
            Timer guard = new Timer { Interval = 100 };
            guard.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToArray())
                {
                    shown++;
                    box.Close();
                }
            };
            guard.Start();
            try
            {
                action();
                Pump(300);
            }
            finally
            {
                guard.Dispose();
            }
            return shown;
        }

        /// <summary>Clicks Scan now and closes the status window once the scan is over (cancelling it after three minutes).</summary>
        internal static void ScanNow(_DiscMainWnd wnd)
        {
            Button scan = Get<Button>(wnd, "btnScanNow");
            Pump(200);
            Assert.True(scan.Enabled);
            DateTime deadline = DateTime.Now.AddMinutes(3);
            Timer watch = new Timer { Interval = 200 };
            watch.Tick += delegate
            {
                foreach (scanstatusForm status in Application.OpenForms.OfType<scanstatusForm>().Where(f => f.Visible).ToArray())
                {
                    if (wnd.currentSCANOPER == 14 && status.btnStopScanning.Text == _DiscDll.Resources.GetString("CLOSEFORM"))
                    {
                        watch.Stop();
                        status.btnStopScanning.PerformClick();
                    }
                    else if (DateTime.Now > deadline)
                    {
                        watch.Stop();
                        wnd.CancelScanning();
                        status.Close();
                    }
                }
            };
            watch.Start();
            try
            {
                scan.PerformClick();
            }
            finally
            {
                watch.Dispose();
            }
            Assert.True(DateTime.Now < deadline, "the scan did not end");
        }

        internal static void Close(FormMain main, _DiscMainWnd wnd)
        {
            MessageBoxes(delegate
            {
                if (wnd != null && !wnd.IsDisposed)
                    wnd.Close();
                main.Close();
            });
        }

        internal static DataRow Node(string ip)
        {
            return CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM UnManagedNodes WHERE IPAddress = ?", UnManagedNodesApi.TaskApiUtility.PadIPAddress(ip));
        }

        internal static void DeleteNodes(params string[] ips)
        {
            OpenDatabase();
            foreach (string ip in ips)
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM UnManagedNodes WHERE IPAddress = ?", UnManagedNodesApi.TaskApiUtility.PadIPAddress(ip));
        }

        /// <summary>Runs a program to its end and returns its exit code.</summary>
        internal static int Run(string program, string arguments, string input, string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            if (folder != null)
                start.WorkingDirectory = folder;
            using (Process process = Process.Start(start))
            {
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEndAsync();
                process.StandardInput.Write(input ?? string.Empty);
                process.StandardInput.Close();
                if (!process.WaitForExit(180000))
                {
                    process.Kill();
                    return -1;
                }
                return process.ExitCode;
            }
        }
    }
}
