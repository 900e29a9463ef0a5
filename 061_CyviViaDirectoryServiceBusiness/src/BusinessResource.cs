/*
 * Typed access to this assembly's localized strings (BusinessResource.resx): the messages of the
 * friendly exceptions and the data layer's error keys that SaveQuery turns into messages.
 */
namespace CyviVia.DirectoryService.Business {
    using System;

    internal class BusinessResource {

        private static global::System.Resources.ResourceManager resourceMan;

        internal BusinessResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CyviVia.DirectoryService.Business.BusinessResource", typeof(BusinessResource).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
