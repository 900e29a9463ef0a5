using System;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    public static class Program
    {
        /// <summary>
        /// CyviVia.ManagementSuite.WinConsole.exe [console user] [tool type name...]: signs the
        /// user in (none: the account it runs under), then shows the console with those tools open.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Windows names every process's processor architecture; the tools read it (the agent
            // configuration's 64-bit registry view).
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", Environment.Is64BitOperatingSystem ? "AMD64" : "x86");
            Application.EnableVisualStyles();
            FormMain main = FormMain.CreateFormMain();
            if (!main.Login(args.Length > 0 ? args[0] : null))
            {
                Console.Error.WriteLine("Sign-in failed; see the log for the reason.");
                return 1;
            }
            for (int i = 1; i < args.Length; i++)
                main.StartTools.Add(args[i]);
            Application.Run(main);
            return 0;
        }
    }
}
