/*
 * Builds the licence manager that LicenseManager and other callers forward to: the legacy
 * manager, which answers from the stored authorization record, holding the AMP licensing proxy.
 * With a server name the proxy points at that licensing server, on the proxy's own scheme and
 * port; without one it keeps the proxy's default address.
 */
using System;
using Dranenex.AMP.Licensing;

namespace CyviVia.ManagementSuite.Database
{
    public class LicenseFactory
    {
        public static ILicenseManager GetLicenseManagerInstance()
        {
            return new LicenseManagerLegacy(new LicensingProxy());
        }

        public static ILicenseManager GetLicenseManagerInstance(string licensing_server)
        {
            LicensingProxy proxy = new LicensingProxy();
            if (!String.IsNullOrEmpty(licensing_server))
            {
                UriBuilder url = new UriBuilder(proxy.baseAmpHostURL);
                url.Host = licensing_server;
                proxy.baseAmpHostURL = url.Uri.ToString();
            }
            return new LicenseManagerLegacy(proxy);
        }
    }
}
