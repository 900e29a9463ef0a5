/*
 * Binds the inherited list, load, save and delete operations to WifiPayload.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using MasterPolicyEditorLib;
namespace MasterEditor.Web
{
    public class MEWifiService : MEBaseService<WifiPayload>, IMEWifiService
    {
        
    }
}
