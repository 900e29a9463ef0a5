/*
 * Binds MEBaseService to WebClipsPayload behind IMEWebClipsService and adds no members.
 */
using System.ServiceModel;
using MasterPolicyEditorLib;
using System.Web;

namespace MasterEditor.Web {
    public class MEWebClipsService : MEBaseService<WebClipsPayload>, IMEWebClipsService {
    }
}
