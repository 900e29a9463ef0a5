/*
 * Binds the inherited list, load, save and delete operations to ProvisioningProfilePayload, served
 * through IMEProvisioningProfileService.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using MasterPolicyEditorLib;
namespace MasterEditor.Web
{
    public class MEProvisioningProfileService : MEBaseService<ProvisioningProfilePayload>, IMEProvisioningProfileService
    {
        
    }
}
