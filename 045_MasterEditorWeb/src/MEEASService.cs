/*
 * Binds MEBaseService to EASPayload behind IMEEASService and adds no members.
 */
using System.ServiceModel;
using MasterPolicyEditorLib;
using System.Web;

namespace MasterEditor.Web {
    public class MEEASService : MEBaseService<EASPayload>, IMEEASService {

    }
}
