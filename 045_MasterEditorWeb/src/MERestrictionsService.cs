/*
 * Exposes the shared base service operations for restrictions payloads unchanged.
 */
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    public class MERestrictionsService: MEBaseService<RestrictionsPayload>, IMERestrictionsService
    {
    }
}
