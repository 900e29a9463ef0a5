/*
 * Exposes the shared base service operations for advanced payloads unchanged.
 */
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    public class MEAdvancedService : MEBaseService<AdvancedPayload>, IMEAdvancedService
    {
    }
}
