/*
 * Binds MEBaseService to PasscodePayload behind IMEPasscodeService and adds no members.
 */
using System.ServiceModel;
using MasterPolicyEditorLib;
using System.Web;

namespace MasterEditor.Web {
    public class MEPasscodeService : MEBaseService<PasscodePayload>, IMEPasscodeService {

    }
}
