/*
 * Exposes the shared base service operations for CalDAV payloads unchanged.
 */
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    public class MECalDavService: MEBaseService<CalDAVPayload>, IMECalDavService
    {
    }
}
