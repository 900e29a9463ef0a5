using System;
using System.Threading;

namespace MobilityServers
{
    /// <summary>
    /// Runs the two stand-ins until killed:
    /// MobilityServers.exe exchangePort exchangeUser exchangePassword besPort besUser besPassword
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: MobilityServers.exe exchangePort exchangeUser exchangePassword besPort besUser besPassword");
                return 2;
            }
            new ExchangePowerShellServer(int.Parse(args[0]), args[1], args[2]).Start();
            new BlackBerryAdminServer(int.Parse(args[3]), args[4], args[5]).Start();
            Console.WriteLine("Exchange PowerShell on 127.0.0.1:{0}, BlackBerry administration service on 127.0.0.1:{1}", args[0], args[3]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
