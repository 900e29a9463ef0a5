using System;
using System.Security;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    public static class Program
    {
        /// <summary>
        /// CyviVia.ManagementSuite.WinConsole.exe [-p] [console user] [tool type name...]: signs the
        /// user in (none: the account it runs under), then shows the console with those tools open.
        /// -p: the user (DOMAIN\name) signs in with the password of the standard input's first line,
        /// through the default sign-in at the core's web service.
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
            int first = args.Length > 0 && args[0] == "-p" ? 1 : 0;
            SecureString password = null;
            if (first == 1)
            {
                password = new SecureString();
                foreach (char c in Console.ReadLine() ?? "")
                    password.AppendChar(c);
            }
            if (!main.Login(args.Length > first ? args[first] : null, password))
            {
                Console.Error.WriteLine("Sign-in failed; see the log for the reason.");
                return 1;
            }
            // The records the console saves are the signed-in user's (a task's scope user, who saved it).
            CyviVia.ManagementSuite.Data.Exportable.CurrentUserName = main.NTUser.UserName;
            for (int i = first + 1; i < args.Length; i++)
                main.StartTools.Add(args[i]);
            // An error left by a window's event is shown and the console goes on (Abort ends it), as .NET does
            // by default: Mono's default ends every window.
            Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
            {
                using (ThreadExceptionDialog dialog = new ThreadExceptionDialog(e.Exception))
                    if (dialog.ShowDialog() == DialogResult.Abort)
                        Application.Exit();
            };
            Application.Run(main);
            return 0;
        }
    }
}
