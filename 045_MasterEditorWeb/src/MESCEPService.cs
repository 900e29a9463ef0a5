/*
 * Binds MEBaseService to SCEPPayload behind IMESCEPService and adds no members.
 */
using System.ServiceModel;
using MasterPolicyEditorLib;
using System.Web;

namespace MasterEditor.Web {
    public class MESCEPService : MEBaseService<SCEPPayload>, IMESCEPService {

    }
}
