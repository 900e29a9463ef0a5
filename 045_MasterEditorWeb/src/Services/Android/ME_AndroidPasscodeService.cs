/*
 * Android passcode service; every IME_AndroidPasscodeService operation is inherited from
 * MEBaseService<AndroidPasscodePayload>.
 */
using MasterEditor.Web.Services.Android;
using System.ServiceModel;

namespace MasterEditor.Web.Services.Android
{
    public class ME_AndroidPasscodeService : MEBaseService<AndroidPasscodePayload>, IME_AndroidPasscodeService
    {
    }
}
