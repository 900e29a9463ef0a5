/*
 * Stand-in for the OS deployment tool's provisioning facade (the tool is not part of this console):
 * a target's provisioning history is that tool's window, so here it only says so.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole.Tools.OSDEnhance
{
    public interface IProvisioningFacade
    {
        void DisplayComputerProvisioningHistory(int taskId, int targetId);
    }

    public static class OSDInterfaces
    {
        public static IProvisioningFacade GetProvisioningFacade()
        {
            return new ProvisioningFacade();
        }

        private class ProvisioningFacade : IProvisioningFacade
        {
            public void DisplayComputerProvisioningHistory(int taskId, int targetId)
            {
                MessageBox.Show(string.Format("No provisioning history of device {0} in task {1}: the OS deployment tool is not installed.", targetId, taskId),
                    Global.ApplicationTitle);
            }
        }
    }
}
