/*
 * The Windows service Program.Main runs: OnStart starts the inventory loop, the policy loop and
 * the on-demand command loop; OnStop signals all three, then waits for each to end.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace Selmelin.MDM.Service
{
    public class Inventory_Service : ServiceBase
    {
        InventoryThreadManager _InventoryThreadManager;
        ProfileThreadManager _ProfileThreadManager;
        DemandCommandThreadManager _DemandCommandThreadManager;

        public Inventory_Service()
        {
            this.ServiceName = "SelmelinProfileService";
        }

        protected override void OnStart(string[] args)
        {
            _InventoryThreadManager = new InventoryThreadManager();
            _ProfileThreadManager = new ProfileThreadManager();
            _DemandCommandThreadManager = new DemandCommandThreadManager();
            _InventoryThreadManager.Start();
            _ProfileThreadManager.Start();
            _DemandCommandThreadManager.Start();
        }

        protected override void OnStop()
        {
            _InventoryThreadManager.Stop();
            _ProfileThreadManager.Stop();
            _DemandCommandThreadManager.Stop();
            _InventoryThreadManager.Stopped();
            _ProfileThreadManager.Stopped();
            _DemandCommandThreadManager.Stopped();
            // Mono's message queue client keeps foreground threads alive: end the process once
            // the service host has finished its own stop (and removed its lock file).
            new Thread(() => { Thread.Sleep(2000); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
    }
}
