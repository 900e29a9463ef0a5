/*
 * Exposes the shared base service operations for email payloads unchanged.
 */
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    public class MEEmailService: MEBaseService<EmailPayload>, IMEEmailService
    {
    }
}
