/*
 * Binds MEBaseService to AndroidDeviceOptionsPayload behind IME_AndroidDeviceOptionsService and
 * declares no members of its own.
 */
using System.ServiceModel;
using MasterPolicyEditorLib;
using System.Web;

namespace MasterEditor.Web.Services.Android {
    public class ME_AndroidDeviceOptionsService : MEBaseService<AndroidDeviceOptionsPayload>, IME_AndroidDeviceOptionsService {
        
    }
}
