/*
 * Entry point that hands one APNSService instance to the service control manager; ServiceBase.Run
 * blocks until the service stops.
 */
using System.ServiceProcess;

namespace Selmelin.APNSService
{
    static class Program
    {
        /// <summary>The main entry point for the application.</summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new APNSService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
