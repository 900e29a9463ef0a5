// Stand-in for the core's alert.exe (raises an alert to the core's alerting service), as 049's
// discovery starts it: alert.exe [-C] [-s severity] [-p name=value]... alertname [severity].
// It records the alert in the core database's AlertLog table, which the console's alert history
// lists: its name, severity, the core, the device it came from (-C: the core itself, else this
// machine) and its name=value pairs joined with "; ". Exit code 0 when recorded, 1 otherwise.
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;

namespace AlertExe
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool onCore = false;
            int severity = 0;
            List<string> pairs = new List<string>();
            List<string> positional = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-C")
                    onCore = true;
                else if (args[i] == "-s" && i + 1 < args.Length)
                    int.TryParse(args[++i], out severity);
                else if (args[i] == "-p" && i + 1 < args.Length)
                    pairs.Add(args[++i]);
                else
                    positional.Add(args[i]);
            }
            if (positional.Count == 0)
            {
                Console.Error.WriteLine("usage: alert.exe [-C] [-s severity] [-p name=value]... alertname [severity]");
                return 1;
            }
            if (positional.Count > 1)
                int.TryParse(positional[1], out severity);
            try
            {
                if (!CyviViaDatabase.IsOpen && !CyviViaDatabase.OpenFromRegistry())
                {
                    Console.Error.WriteLine("alert.exe: no core database settings");
                    return 1;
                }
                CyviViaDatabase db = CyviViaDatabase.Get();
                db.ExecuteNonQueryP("INSERT INTO AlertLog (AlertName, Severity, CoreName, DeviceName, Pairs) VALUES (?, ?, ?, ?, ?)",
                    positional[0], severity, db.CoreName, onCore ? db.CoreName : Environment.MachineName, string.Join("; ", pairs.ToArray()));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("alert.exe: " + ex.Message);
                return 1;
            }
        }
    }
}
