/*
 * Starts the Windows service process by handing one Inventory_Service to ServiceBase.Run, which
 * blocks until the service stops.
 */
using System.ServiceProcess;

namespace Selmelin.MDM.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new Inventory_Service()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
