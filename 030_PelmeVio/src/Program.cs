/*
 * Entry point that hands a single Service1 instance to the Windows service control manager;
 * ServiceBase.Run blocks until the service stops.
 */
using System.ServiceProcess;


namespace PelmeVio
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[]
			{
				new Service1 ()
			};
            ServiceBase.Run(servicesToRun);
        }


    }
}
