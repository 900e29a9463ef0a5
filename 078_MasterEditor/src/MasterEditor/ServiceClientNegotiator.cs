using System;
using System.Linq;
using System.ServiceModel;

using MasterEditor.TreeViewObjects;
using MasterEditor.CredentialsService;
using MasterEditor.SCEPService;
using MasterEditor.RestrictionsService;
using MasterEditor.AdvancedService;
using MasterEditor.CalDAVService;
using MasterEditor.CardDAVService;
using MasterEditor.EASService;
using MasterEditor.EmailService;
using MasterEditor.LDAPService;
using MasterEditor.MDMService;
using MasterEditor.PasscodeService;
using MasterEditor.ProvisioningProfileService;
using MasterEditor.SubscribedCalsService;
using MasterEditor.VPNService;
using MasterEditor.WifiService;
using MasterEditor.WebClipsService;
using MasterEditor.AndroidPasscodeService;
using MasterEditor.AndroidDeviceOptionsService;
namespace MasterEditor
{
    /// <summary>
    /// Class to appropriately set up the service client/endpoint address for devices appropriately
    /// </summary>
    public static class ServiceClientNegotiator
    {
        /// <summary>
        /// Public method to negotiate the endpoint address
        /// </summary>
        /// <param name="original">The original endpoint address</param>
        /// <param name="platform">The card/platform that the endpoint should reference</param>
        /// <returns>An EndpointAddress that references the necessary card</returns>
        public static EndpointAddress GetEndpointAddress(EndpointAddress original, MasterEditorTreeViewNode.DevicePlatformType platform)
        {
            //get the new path
            string EndpointPath = System.Windows.Application.Current.Host.Source.AbsolutePath.Substring(0, System.Windows.Application.Current.Host.Source.AbsolutePath.LastIndexOf("/ClientBin"));
            EndpointPath += MainPage.EndpointVitrualPath + platform.ToString() + "/";

            //and the appropriate web service name
            string serviceName = original.Uri.AbsolutePath.Substring(original.Uri.AbsolutePath.LastIndexOf('/'));

            //set it up
            return new EndpointAddress(new Uri(System.Windows.Application.Current.Host.Source, EndpointPath + serviceName));
        }


        /// <summary>
        /// Gets the CredentialServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The CredentialServiceClient with appropriate security arragements.</returns>
        public static MECredentialsServiceClient GetCredentialServiceClient(Uri endpoint)
        {
            if (endpoint.ToString().ToLower().Contains("https://"))
            {
                return new MECredentialsServiceClient("BasicHttpsBinding_IMECredentialsService",
                    new Uri(endpoint, "../iOs/MECredentialsService.svc").AbsoluteUri);
            }
            else
            {
                return new MECredentialsServiceClient("BasicHttpBinding_IMECredentialsService",
                    new Uri(endpoint, "../iOs/MECredentialsService.svc").AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets the SCEPServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The SCEPServiceClient with appropriate security arragements.</returns>
        public static MESCEPServiceClient GetSCEPServiceClient(Uri endpoint)
        {
            // Application.Current.Host.Source is the address the application package was loaded
            // from, so the secure or plain choice follows the page that hosts the editor.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                // Under https the SCEP client gets the BasicHttpsBinding_IMESCEPService
                // configuration and an address in the iOs folder next to the ClientBin folder.
                return new MESCEPServiceClient("BasicHttpsBinding_IMESCEPService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MESCEPService.svc").AbsoluteUri);
            }
            else
            {
                return new MESCEPServiceClient("BasicHttpBinding_IMESCEPService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MESCEPService.svc").AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets the RestrictionsServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The RestrictionsServiceClient with appropriate security arragements.</returns>
        public static MERestrictionsServiceClient GetRestrictionsServiceClient(Uri endpoint)
        {
            // The secure and plain branches differ only in the configuration name; both resolve
            // the same relative path against the same source.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MERestrictionsServiceClient("BasicHttpsBinding_IMERestrictionsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MERestrictionsService.svc").AbsoluteUri);
            }
            else
            {
                return new MERestrictionsServiceClient("BasicHttpBinding_IMERestrictionsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MERestrictionsService.svc").AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets the AdvancedServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The AdvancedServiceClient with appropriate security arragements.</returns>
        public static MEAdvancedServiceClient GetAdvancedServiceClient(Uri endpoint)
        {
            // Each call builds a new client, and nothing here caches it; a caller that wants one
            // shared client must keep the instance itself.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEAdvancedServiceClient("BasicHttpsBinding_IMEAdvancedService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEAdvancedService.svc").AbsoluteUri);
            }
            else
            {
                // The plain configuration name pairs the http binding with the IMEAdvancedService
                // contract, and the address points at MEAdvancedService.svc in the iOs folder.
                return new MEAdvancedServiceClient("BasicHttpBinding_IMEAdvancedService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEAdvancedService.svc").AbsoluteUri);
            }
        }
        
        /// <summary>
        /// Gets the CalDAVServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The CalDAVServiceClient with appropriate security arragements.</returns>
        public static MECalDavServiceClient GetCalDavServiceClient(Uri endpoint)
        {
            // The configuration name and the file name both use the spelling "MECalDav", and the
            // same spelling must exist in the client configuration and on the server.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MECalDavServiceClient("BasicHttpsBinding_IMECalDavService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MECalDavService.svc").AbsoluteUri);
            }
            else
            {
                return new MECalDavServiceClient("BasicHttpBinding_IMECalDavService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MECalDavService.svc").AbsoluteUri);
            }
        }
     
        /// <summary>
        /// Gets the CardDAVServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The CardDAVServiceClient with appropriate security arragements.</returns>
        public static MECardDavServiceClient GetCardDavServiceClient(Uri endpoint)
        {
            // A query string on the host source does not carry over, because a relative path
            // reference replaces both the path and the query during resolution.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MECardDavServiceClient("BasicHttpsBinding_IMECardDavService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MECardDavService.svc").AbsoluteUri);
            }
            else
            {
                // The plain branch reaches MECardDavService.svc in the same iOs folder under the
                // BasicHttpBinding_IMECardDavService configuration.
                return new MECardDavServiceClient("BasicHttpBinding_IMECardDavService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MECardDavService.svc").AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets the EASServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The EASServiceClient with appropriate security arragements.</returns>
        public static MEEASServiceClient GetEASServiceClient(Uri endpoint)
        {
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEEASServiceClient("BasicHttpsBinding_IMEEASService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEEASService.svc").AbsoluteUri);
            }
            else
            {
                // The EAS client under http uses BasicHttpBinding_IMEEASService and the address
                // .../iOs/MEEASService.svc, one folder above the package folder.
                return new MEEASServiceClient("BasicHttpBinding_IMEEASService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEEASService.svc").AbsoluteUri);
            }
        }
        
        /// <summary>
        /// Gets the EmailServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The EmailServiceClient with appropriate security arragements.</returns>
        public static MEEmailServiceClient GetEmailServiceClient(Uri endpoint)
        {
            // The choice is made again on every call, but Host.Source is read each time, so
            // repeated calls in one session give the same branch.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                // The secure email client gets BasicHttpsBinding_IMEEmailService; as in the other
                // methods, the returned AbsoluteUri is the fully resolved string, not a relative
                // one.
                return new MEEmailServiceClient("BasicHttpsBinding_IMEEmailService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEEmailService.svc").AbsoluteUri);
            }
            else
            {
                return new MEEmailServiceClient("BasicHttpBinding_IMEEmailService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEEmailService.svc").AbsoluteUri);
            }
        }
       

        /// <summary>
        /// Gets the LDAPServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The LDAPServiceClient with appropriate security arragements.</returns>
        public static MELDAPServiceClient GetLDAPServiceClient(Uri endpoint)
        {
            // The LDAP client follows the same pattern: the configuration name comes from the
            // scheme test, and the address comes from resolving against the host source.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MELDAPServiceClient("BasicHttpsBinding_IMELDAPService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MELDAPService.svc").AbsoluteUri);
            }
            else
            {
                return new MELDAPServiceClient("BasicHttpBinding_IMELDAPService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MELDAPService.svc").AbsoluteUri);
            }
        }
       

        /// <summary>
        /// Gets the MDMServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The MDMServiceClient with appropriate security arragements.</returns>
        public static MEMDMServiceClient GetMDMServiceClient(Uri endpoint)
        {
            // The MDM service uses the same iOs folder as the other Apple settings services; only
            // the Android getters below use another folder.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEMDMServiceClient("BasicHttpsBinding_IMEMDMService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEMDMService.svc").AbsoluteUri);
            }
            else
            {
                return new MEMDMServiceClient("BasicHttpBinding_IMEMDMService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEMDMService.svc").AbsoluteUri);
            }
        }
        
        /// <summary>
        /// Gets the PasscodeServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The PasscodeServiceClient with appropriate security arragements.</returns>
        public static MEPasscodeServiceClient GetPasscodeServiceClient(Uri endpoint)
        {
            // This iOS passcode client is separate from the Android passcode client below, which
            // uses other contract names and the Android folder.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEPasscodeServiceClient("BasicHttpsBinding_IMEPasscodeService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEPasscodeService.svc").AbsoluteUri);
            }
            else
            {
                // Plain http gives the BasicHttpBinding_IMEPasscodeService configuration and the
                // address .../iOs/MEPasscodeService.svc.
                return new MEPasscodeServiceClient("BasicHttpBinding_IMEPasscodeService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEPasscodeService.svc").AbsoluteUri);
            }
        }
    
        /// <summary>
        /// Gets the ProvisioningProfileServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The ProvisioningProfileServiceClient with appropriate security arragements.</returns>
        public static MEProvisioningProfileServiceClient GetProvisioningProfileServiceClient(Uri endpoint)
        {
            // The provisioning profile client keeps the same rule: the configuration name prefix
            // is BasicHttpsBinding_ for https and BasicHttpBinding_ otherwise.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEProvisioningProfileServiceClient("BasicHttpsBinding_IMEProvisioningProfileService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEProvisioningProfileService.svc").AbsoluteUri);
            }
            else
            {
                return new MEProvisioningProfileServiceClient("BasicHttpBinding_IMEProvisioningProfileService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEProvisioningProfileService.svc").AbsoluteUri);
            }
        }
       

        /// <summary>
        /// Gets the SubscribedCalendarsServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The SubscribedCalendarsServiceClient with appropriate security arragements.</returns>
        public static MESubscribedCalendarsServiceClient GetSubscribedCalendarsServiceClient(Uri endpoint)
        {
            // The configuration names and the .svc file spell the service
            // "MESubscribedCalendarsService" in full.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                // The secure subscribed-calendars client is built with
                // BasicHttpsBinding_IMESubscribedCalendarsService and the resolved iOs address.
                return new MESubscribedCalendarsServiceClient("BasicHttpsBinding_IMESubscribedCalendarsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MESubscribedCalendarsService.svc").AbsoluteUri);
            }
            else
            {
                return new MESubscribedCalendarsServiceClient("BasicHttpBinding_IMESubscribedCalendarsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MESubscribedCalendarsService.svc").AbsoluteUri);
            }
        }
        
        /// <summary>
        /// Gets the VPNServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The VPNServiceClient with appropriate security arragements.</returns>
        public static MEVPNServiceClient GetVPNServiceClient(Uri endpoint)
        {
            // The VPN tree node calls this once and keeps the client in a static field, so the
            // branch chosen here lasts for every VPN node.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                // The VPN node replaces this address right away through GetEndpointAddress; only
                // its last segment, "/MEVPNService.svc", and the chosen configuration survive.
                return new MEVPNServiceClient("BasicHttpsBinding_IMEVPNService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEVPNService.svc").AbsoluteUri);
            }
            else
            {
                return new MEVPNServiceClient("BasicHttpBinding_IMEVPNService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEVPNService.svc").AbsoluteUri);
            }
        }
        
        /// <summary>
        /// Gets the WebClipsServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The WebClipsServiceClient with appropriate security arragements.</returns>
        public static MEWebClipsServiceClient GetWebClipsServiceClient(Uri endpoint)
        {
            // The web clips client follows the same scheme test and folder layout as the other iOS
            // getters.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEWebClipsServiceClient("BasicHttpsBinding_IMEWebClipsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEWebClipsService.svc").AbsoluteUri);
            }
            else
            {
                return new MEWebClipsServiceClient("BasicHttpBinding_IMEWebClipsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEWebClipsService.svc").AbsoluteUri);
            }
        }
       

        /// <summary>
        /// Gets the WifiServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The WifiServiceClient with appropriate security arragements.</returns>
        public static MEWifiServiceClient GetWifiServiceClient(Uri endpoint)
        {
            // The Wi-Fi client's transport also follows the host page's scheme, not any setting in
            // the payload.
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new MEWifiServiceClient("BasicHttpsBinding_IMEWifiService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEWifiService.svc").AbsoluteUri);
            }
            else
            {
                // Under http the Wi-Fi address resolves to .../iOs/MEWifiService.svc beside the
                // other iOS services.
                return new MEWifiServiceClient("BasicHttpBinding_IMEWifiService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../iOs/MEWifiService.svc").AbsoluteUri);
            }
        }

        #region 

        /// <summary>
        /// Gets the ME_AndroidPasscodeServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The ME_AndroidPasscodeServiceClient with appropriate security arragements.</returns>
        public static ME_AndroidPasscodeServiceClient GetAndroidPasscodeServiceClient(Uri endpoint)
        {
            // Android clients use the same scheme test but resolve into the Android folder, and
            // their contract names carry an underscore after "ME".
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new ME_AndroidPasscodeServiceClient("BasicHttpsBinding_IME_AndroidPasscodeService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../Android/ME_AndroidPasscodeService.svc").AbsoluteUri);
            }
            else
            {
                return new ME_AndroidPasscodeServiceClient("BasicHttpBinding_IME_AndroidPasscodeService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../Android/ME_AndroidPasscodeService.svc").AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets the ME_AndroidDeviceOptionsServiceClient with security appropriately set up, matching the source site (http or https).
        /// </summary>
        /// <param name="endpoint">Expected to be System.Windows.Application.Current.Host.Source</param>
        /// <returns>The ME_AndroidDeviceOptionsServiceClient with appropriate security arragements.</returns>
        public static ME_AndroidDeviceOptionsServiceClient GetAndroidDeviceOptionsServiceClient(Uri endpoint)
        {
            // The Android device options client is chosen the same way; a GetEndpointAddress call
            // with an Android platform would keep only "/ME_AndroidDeviceOptionsService.svc".
            if (System.Windows.Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                return new ME_AndroidDeviceOptionsServiceClient("BasicHttpsBinding_IME_AndroidDeviceOptionsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../Android/ME_AndroidDeviceOptionsService.svc").AbsoluteUri);
            }
            else
            {
                // Plain http gives BasicHttpBinding_IME_AndroidDeviceOptionsService and
                // .../Android/ME_AndroidDeviceOptionsService.svc.
                return new ME_AndroidDeviceOptionsServiceClient("BasicHttpBinding_IME_AndroidDeviceOptionsService",
                    new Uri(System.Windows.Application.Current.Host.Source, "../Android/ME_AndroidDeviceOptionsService.svc").AbsoluteUri);
            }
        }

        #endregion 
    }
}
