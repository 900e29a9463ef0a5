/*
 * VPN payload service; MEBaseService<VPNPayload> supplies every IMEVPNService operation.
 */
using System.ServiceModel;

namespace MasterEditor.Web
{
    public class MEVPNService : MEBaseService<VPNPayload>, IMEVPNService
    {
    }
}
