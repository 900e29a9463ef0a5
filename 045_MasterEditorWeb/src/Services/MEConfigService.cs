/*
 * Returns a fixed configuration built new on each call: both platforms enabled, only the MDM
 * feature disabled for iOS, no Android features disabled, and endpoints rooted at the relative
 * path /Services/.
 */
using MasterEditor.Web;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;

namespace MasterEditor.Web.Services
{
    public class MEConfigService : IMEConfigService
    {
        public MEConfig GetMEConfigItems()
        {
            MEConfig cfg = new MEConfig();
            cfg.EnableAndroid = true;
            cfg.EnableIos = true;
            cfg.DisabledIosFeatures = new List<IOS_FEATURES> {
                IOS_FEATURES.MDM
            };

            cfg.DisabledAndroidFeatures = new List<ANDROID_FEATURES> {
            };

            cfg.EndpointBaseUriAddress = "/Services/";
            return (cfg);
        }
    }
}
