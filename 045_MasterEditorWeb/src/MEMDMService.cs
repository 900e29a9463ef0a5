/*
 * Exposes the shared base service operations for MDM payloads unchanged.
 */
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    public class MEMDMService: MEBaseService<MDMPayload>, IMEMDMService
    {
    }
}
