/*
 * Edits one VPN payload taken from the tree node context stored in the session. OnNavigatedTo
 * picks up that context and hooks the shared Save and Cancel buttons. PopulatePage copies the
 * payload into the controls and starts the certificate lookups, and DoDataExchange rebuilds the
 * sub-payloads from the controls once ValidatePage passes on Save. The type chosen in
 * comboBoxVpnConnType decides which StackPanels are shown, which payload fields are read and
 * written, and whether the on-demand grid holds IPSec or EVPN entries. identityBank links
 * certificate and SCEP display names to UUIDs and is filled by two chained asynchronous calls, the
 * second of which closes the loading window, while nearly every edit handler funnels into
 * SetPageDirty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Text;
using System.Text.RegularExpressions;
using MasterEditor;
using MasterEditor.Validation;
using MasterEditor.VPNService;
using MasterEditor.CredentialsService;
using MasterEditor.SCEPService;
using BasicPayload = MasterEditor.VPNService.BasicPayload;
using GetPayloadListCompletedEventArgs = MasterEditor.SCEPService.GetPayloadListCompletedEventArgs;
using ComponentArt.Silverlight.UI.Navigation;
using MasterPolicyEditorLib;

using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using ComponentArt.Silverlight.UI.Layout;
using System.Windows.Input;
using MasterEditor.TreeViewObjects;
using System.Collections.ObjectModel;
using System.Linq;

namespace MasterPolicyEditor
{
    public partial class VPN : Page
    {
        /// <summary>
        /// Tree node context read from the session in OnNavigatedTo. Its Payload is cast to
        /// VPNPayload or BasicPayload throughout, and save, cancel and validation use its
        /// StateController, AssociatedNode and error list, so every handler after navigation
        /// assumes it has been set.
        /// </summary>
        MasterEditor.TreeViewObjects.TreeViewNodeContext context;
        /// <summary>
        /// Save and Cancel belong to the parent tree view, not to this page. They are found by name
        /// on navigation, their Click handlers are attached there, and OnNavigatedFrom detaches
        /// them.
        /// </summary>
        Button btnSave;
        Button btnCancel;
        /// <summary>
        /// Shared dirty-state holder taken from the context. It stays null until OnNavigatedTo
        /// runs, which is why SetPageDirty checks it before doing anything.
        /// </summary>
        PageStateControl pageState;
        /// <summary>
        /// Maps the display name shown in comboBoxIdentCert to the certificate or SCEP payload UUID
        /// that is written into PayloadCertificateUUID. Both service callbacks fill it, each display
        /// name once; a SCEP name already listed is skipped. Its Keys collection is the combo box
        /// source, and a reverse lookup by value reselects the stored UUID on load.
        /// </summary>
        private Dictionary<string, string> identityBank = new Dictionary<string, string>();
        private bool credListFailed = false;
        /// <summary>
        /// Created on the first PopulatePage call and kept for the page's lifetime, with its
        /// endpoint address rewritten for the iOs device platform.
        /// </summary>
        private MECredentialsServiceClient credService;
        /// <summary>
        /// Created in the same way as credService. The SCEP list request is started only from the
        /// identity certificate callback, never directly from PopulatePage.
        /// </summary>
        private MESCEPServiceClient scepService;
        /// <summary>
        /// Opened in PopulatePage and closed only in the SCEP list callback, so it stays open for
        /// the whole two-call lookup chain.
        /// </summary>
        private ComponentArt.Silverlight.UI.Layout.Window loadingWindow;
        /// <summary>
        /// Border brush of tbName, captured right after InitializeComponent and before any
        /// validation can recolour a box. The validation helpers receive it so that a box which
        /// passes can get its normal border back.
        /// </summary>
        private Brush tbDefaultBorderBrush;
        public VPN()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Copies the current payload into the controls and starts the certificate lookups.
        /// Assigning text, passwords and selections fires change handlers that mark the page dirty.
        /// The dirty flag is therefore captured first and restored at the end, so a page that was
        /// clean before loading is still clean afterwards.
        /// </summary>
        private void PopulatePage()
        {

            // Read before any control is touched, because the assignments below flip the state to
            // dirty through the change handlers.
            bool dirty = pageState.IsDirty;
            VPNPayload payload = (VPNPayload)context.Payload;

            // With a null payload every control stays empty and the loading window is never
            // opened; nothing else on the page is set up.
            if (payload == null)
                return;

            loadingWindow = (ComponentArt.Silverlight.UI.Layout.Window)FindName("wdwLoading");
            if (loadingWindow != null)
                loadingWindow.IsOpen = true;

            // Name and description are assigned the same way for every connection type, ahead of
            // the type-specific switch.
            tbName.Text = payload.PayloadDisplayName;
            tbDesc.Text = payload.PayloadDescription;

            // Each enum-backed combo gets its item list and its data context before any
            // type-specific selection below. comboBoxVpnConnType_SelectionChanged runs once the
            // connection type is bound at the end, and it calls ToString on the SelectedItem of
            // comboBoxUserAuth and comboBoxMachineAuthType, so both must already have a selection.
            comboBoxMachineAuthType.ItemsSource = Converters.EnumValueCache.GetValues(payload.IPSec.AuthenticationMethod.EnumVal.GetType());
            comboBoxMachineAuthType.DataContext = payload.IPSec.AuthenticationMethod;

            // The user auth combo binds EnumVal on the EVPN AuthenticationMethod wrapper, so the
            // user-facing method always lives in the EVPN sub-payload, whatever the connection
            // type.
            comboBoxUserAuth.ItemsSource = Converters.EnumValueCache.GetValues(payload.EVPN.AuthenticationMethod.EnumVal.GetType());
            comboBoxUserAuth.DataContext = payload.EVPN.AuthenticationMethod;

            //do an async credential get call so we can populate the identity cert box and select the right item
            comboBoxIdentCert.ItemsSource = identityBank.Keys;

            // The proxy combo binds ProxyConfigType.EnumVal, a path one level down from its data
            // context, so the data context is the whole Proxies payload rather than the enum
            // wrapper.
            comboBoxVpnProxy.ItemsSource = Converters.EnumValueCache.GetValues(payload.Proxies.ProxyConfigType.EnumVal.GetType());
            comboBoxVpnProxy.DataContext = payload.Proxies;


            // The on-demand grid shows the IPSec list only for IPSec connections and the EVPN list
            // for every other type. The add, remove and type-change handlers keep to the same
            // split.
            if (payload.VPNAllType.Equals(VPNPayload.VPNAllTypes.IPSec))
            {
                // The grid is given the payload's own collection here. The add and remove handlers
                // later replace it with new lists, so grid edits never reach the payload until
                // DoDataExchange copies them.
                dgSearchGrid.ItemsSource = payload.IPSec.OnDemandVPNEntryList;
            }
            else
            {
                dgSearchGrid.ItemsSource = payload.EVPN.OnDemandVPNEntryList;
            }

            // Custom key and value rows are loaded for every type, although the panel that holds
            // them is shown only for Custom.
            dgCustomDataGrid.ItemsSource = payload.VendorConfig.CustomDataDict;


            // The client is created only on the first call; later loads reuse the same client and
            // its rewritten endpoint address.
            if (credService == null)
            {
                credService =
                ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
                credService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(
                    credService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }


            // The SCEP client is created alongside the credential client even though its first
            // request waits for the certificate list to return.
            if (scepService == null)
            {
                scepService =
                ServiceClientNegotiator.GetSCEPServiceClient(Application.Current.Host.Source);
                scepService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(
                    scepService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }

            // Starts the lookup chain. The identity certificate callback fills identityBank and
            // then requests the SCEP list, and the SCEP callback closes the loading window.
            identityBank.Clear();
            credService.GetIdentityCertListCompleted -= new EventHandler<GetIdentityCertListCompletedEventArgs>(credService_GetIdentityCertListCompleted);
            credService.GetIdentityCertListCompleted += new EventHandler<GetIdentityCertListCompletedEventArgs>(credService_GetIdentityCertListCompleted);
            credService.GetIdentityCertListAsync();

            // Fills the type-specific fields from the sub-payload each type uses. L2TP and PPTP
            // read PPP and IPSec, IPSec reads IPSec, and Cisco, F5Edge, Juniper and Custom read
            // EVPN plus VendorConfig. Controls that a branch does not name keep whatever they held
            // before.
            switch (payload.VPNAllType)
            {
                case VPNPayload.VPNAllTypes.L2TP:

                    //L2TP type
                    tbVpnServer.Text = payload.PPP.CommRemoteAddress;
                    // The account comes from PPP.AuthName for both PPP-based types, L2TP and PPTP.
                    tbVpnAcct.Text = payload.PPP.AuthName;
                    // RSA SecurID is shown as chosen only when both AuthEAPPlugins and
                    // AuthProtocol equal true. Any other combination, including unset values,
                    // selects Password through the next line.
                    rbVpnUserAuthRSA.IsChecked = payload.PPP.AuthEAPPlugins == true && payload.PPP.AuthProtocol == true;
                    rbVpnUserAuthPwd.IsChecked = !rbVpnUserAuthRSA.IsChecked;
                    tbVpnSharedSecret.Password = payload.IPSec.SharedSecret;
                    // For L2TP and PPTP, Send All Traffic mirrors IPv4.OverridePrimary. The other
                    // types force it on.
                    cbVpnSendAll.IsChecked = payload.IPv4.OverridePrimary;
                    break;

                case VPNPayload.VPNAllTypes.Cisco:

                    // The EVPN-based types always show Send All Traffic as checked, matching
                    // DoDataExchange, which writes OverridePrimary as true for them whatever the
                    // box says.
                    cbVpnSendAll.IsChecked = true;
                    tbVpnAcct.Text = payload.EVPN.AuthName;
                    // The password is set through PasswordBox.Password, which raises
                    // PasswordChanged and so dirties the page until the flag is restored at the
                    // end.
                    tbVpnPswd.Password = payload.EVPN.AuthPassword;
                    tbVpnServer.Text = payload.EVPN.RemoteAddress;

                    // The on-demand checkbox is loaded, but the grid's enabled state is set later
                    // by the type-change handler from this same checkbox.
                    cbVpnVPNOnDemand.IsChecked = payload.EVPN.OnDemandEnabled;
                    comboBoxMachineAuthType.SelectedIndex = (int)payload.EVPN.AuthenticationMethod.EnumVal;
                    tbVpnGroupName.Text = payload.VendorConfig.Group;

                    break;

                case VPNPayload.VPNAllTypes.F5Edge:

                    cbVpnSendAll.IsChecked = true;
                    tbVpnAcct.Text = payload.EVPN.AuthName;
                    tbVpnPswd.Password = payload.EVPN.AuthPassword;
                    tbVpnServer.Text = payload.EVPN.RemoteAddress;

                    // F5Edge loads only the common EVPN fields; none of the VendorConfig values is
                    // read for it.
                    cbVpnVPNOnDemand.IsChecked = payload.EVPN.OnDemandEnabled;

                    break;

                case VPNPayload.VPNAllTypes.IPSec:

                    // For IPSec the group name box holds LocalIdentifier, and the same box is
                    // written back to LocalIdentifier on save when the machine method is not
                    // Certificate.
                    tbVpnSharedSecret.Password = payload.IPSec.SharedSecret;
                    tbVpnGroupName.Text = payload.IPSec.LocalIdentifier;
                    cbVpnUseHybridAuth.IsChecked = payload.IPSec.HybridAuthentication;

                    // Selects by position, taking the machine auth item whose index equals the
                    // enum's numeric value. This relies on EnumValueCache listing the values in
                    // numeric order starting at zero.
                    comboBoxMachineAuthType.SelectedIndex = (int)payload.IPSec.AuthenticationMethod.EnumVal;
                    tbVpnServer.Text = payload.IPSec.RemoteAddress;
                    tbVpnAcct.Text = payload.IPSec.XAuthName;
                    // The Prompt for Password box shows XAuthPasswordEncryption, the field it is
                    // written back to on save.
                    cbVpnPromptPswd.IsChecked = payload.IPSec.XAuthPasswordEncryption;
                    cbVpnInclUserPin.IsChecked = payload.IPSec.PromptForVPNPIN;
                    cbVpnVPNOnDemand.IsChecked = payload.IPSec.OnDemandEnabled;
                    cbVpnSendAll.IsChecked = true;

                    break;

                case VPNPayload.VPNAllTypes.Juniper:
                    cbVpnSendAll.IsChecked = true;
                    tbVpnAcct.Text = payload.EVPN.AuthName;
                    tbVpnPswd.Password = payload.EVPN.AuthPassword;
                    tbVpnServer.Text = payload.EVPN.RemoteAddress;
                    cbVpnVPNOnDemand.IsChecked = payload.EVPN.OnDemandEnabled;
                    // Juniper and Custom both load realm and role from VendorConfig; only Custom
                    // also loads the identifier.
                    tbVpnRealm.Text = payload.VendorConfig.Realm;
                    tbVpnRole.Text = payload.VendorConfig.Role;
                    break;

                case VPNPayload.VPNAllTypes.PPTP:

                    //PPTP type
                    tbVpnServer.Text = payload.PPP.CommRemoteAddress;
                    tbVpnAcct.Text = payload.PPP.AuthName;
                    rbVpnUserAuthRSA.IsChecked = payload.PPP.AuthEAPPlugins == true && payload.PPP.AuthProtocol == true;
                    rbVpnUserAuthPwd.IsChecked = !rbVpnUserAuthRSA.IsChecked;

                    // 40-bit wins when both flags are set. CCPMPPE40Enabled true gives index 1
                    // (40-bit); otherwise CCPMPPE128Enabled true gives 2 (128-bit); otherwise the
                    // result is 0 (None). With 40 false and 128 true the index is 2.
                    comboBoxVpnEncryptLvl.SelectedIndex = (payload.PPP.CCPMPPE40Enabled == true) ? 1 : ((payload.PPP.CCPMPPE128Enabled == true) ? 2 : 0);

                    // PPTP shows the IPSec shared secret as well, although its panel is hidden for
                    // this type.
                    tbVpnSharedSecret.Password = payload.IPSec.SharedSecret;
                    cbVpnSendAll.IsChecked = payload.IPv4.OverridePrimary;

                    break;

                case VPNPayload.VPNAllTypes.Custom:

                    cbVpnSendAll.IsChecked = true;
                    tbVpnAcct.Text = payload.EVPN.AuthName;
                    tbVpnPswd.Password = payload.EVPN.AuthPassword;
                    tbVpnServer.Text = payload.EVPN.RemoteAddress;
                    cbVpnVPNOnDemand.IsChecked = payload.EVPN.OnDemandEnabled;
                    tbVpnRealm.Text = payload.VendorConfig.Realm;
                    tbVpnRole.Text = payload.VendorConfig.Role;
                    // Custom is the only type that loads the identifier box.
                    tbVpnIdentifier.Text = payload.VendorConfig.Identifier;

                    break;
            }

            // The stored proxy type is compared as an MPEEnum wrapper. Manual fills the server,
            // port, user name and password boxes, Automatic fills only the configuration URL, and
            // None fills nothing.
            if (payload.Proxies.ProxyConfigType.Equals((MPEEnum<VPNPayload.ProxiesPayload.ProxyConfigTypes>)VPNPayload.ProxiesPayload.ProxyConfigTypes.Manual))
            {
                tbVpnProxyName.Text = payload.Proxies.HTTPProxy;
                // The port is shown as text, so a stored port of 8080 appears as "8080" and is
                // turned back into a number by int.Parse on save.
                tbVpnProxyPort.Text = payload.Proxies.HTTPPort.ToString();
                tbVpnUserName.Text = payload.Proxies.HTTPProxyUsername;
                tbVpnProxyPswd.Password = payload.Proxies.HTTPProxyPassword;
            }
            else if (payload.Proxies.ProxyConfigType.Equals((MPEEnum<VPNPayload.ProxiesPayload.ProxyConfigTypes>)VPNPayload.ProxiesPayload.ProxyConfigTypes.Automatic))
            {
                // The URL box is filled only for Automatic; with Manual or None it keeps its
                // previous text.
                tbVpnAutoProxy.Text = payload.Proxies.ProxyAutoConfigURLString;
            }


            // This combo is bound after everything else. Once the item list and the payload data
            // context are both set, the two-way binding selects the payload's type, and
            // comboBoxVpnConnType_SelectionChanged lays out the panels using the user auth and
            // machine auth selections made above.
            comboBoxVpnConnType.ItemsSource = Converters.EnumValueCache.GetValues(payload.VPNAllType.GetType());
            comboBoxVpnConnType.DataContext = payload;

            // Undoes the dirtying caused by the change handlers while the controls were filled,
            // returning the page to the state captured at the start.
            SetPageDirty(dirty);
        }

        /// <summary>
        /// Copies the values of the UI into the payload of the node.
        /// </summary>
        public void DoDataExchange()
        {
            // Rebuilds the payload from the controls. Each sub-payload is created new with every
            // field freshly allocated. Only the fields the chosen type uses are filled and flagged
            // Utilized, so data entered earlier for another connection type is dropped on save.
            // Needs a selection in comboBoxVpnConnType and comboBoxVpnProxy, and in the user or
            // machine auth combo for the types that read it, because SelectedItem is dereferenced.
            VPNPayload payload = (VPNPayload)context.Payload;
            payload.PayloadDisplayName = payload.UserDefinedName = tbName.Text;
            // Name and description are written straight into the payload, before any sub-payload
            // is swapped.
            payload.PayloadDescription = tbDesc.Text;

            // Fresh EVPN sub-payload with every member allocated, so the cases below can assign
            // and flag fields without null checks.
            VPNPayload.EVPNPayload evpn = new VPNPayload.EVPNPayload();
            evpn.AuthenticationMethod = new MPEEnum<VPNPayload.EVPNPayload.AuthenticationMethods>();
            evpn.AuthName = new MPEString();
            evpn.AuthPassword = new MPEString();
            evpn.OnDemandEnabled = new MPEBool();
            evpn.PayloadCertificateUUID = new MPEString();
            evpn.RemoteAddress = new MPEString();
            evpn.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>();

            VPNPayload.PPPPayload ppp = new VPNPayload.PPPPayload();
            ppp.AuthEAPPlugins = new MPEBool();
            ppp.AuthName = new MPEString();
            ppp.AuthPassword = new MPEString();
            ppp.AuthProtocol = new MPEBool();
            ppp.CCPEnabled = new MPEBool();
            ppp.CCPMPPE128Enabled = new MPEBool();
            ppp.CCPMPPE40Enabled = new MPEBool();
            ppp.CommRemoteAddress = new MPEString();
            ppp.TokenCard = new MPEBool();

            // The IPSec sub-payload is rebuilt the same way. L2TP and PPTP also use it, for the
            // shared secret and the machine method.
            VPNPayload.IPSecPayload ipsec = new VPNPayload.IPSecPayload();
            ipsec.AuthenticationMethod = new MPEEnum<VPNPayload.IPSecPayload.AuthenticationMethods>();
            ipsec.HybridAuthentication = new MPEBool();
            ipsec.LocalIdentifier = new MPEString();
            ipsec.LocalIdentifierType = new MPEBool();
            ipsec.OnDemandEnabled = new MPEBool();
            ipsec.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.IPSecPayload.OnDemandVPNEntry>();
            ipsec.PayloadCertificateUUID = new MPEString();
            ipsec.PromptForVPNPIN = new MPEBool();
            ipsec.RemoteAddress = new MPEString();
            ipsec.SharedSecret = new MPEString();
            ipsec.XAuthEnabled = new MPEBool();
            ipsec.XAuthName = new MPEString();
            ipsec.XAuthPasswordEncryption = new MPEBool();

            // IPv4 carries only OverridePrimary, which holds the Send All Traffic choice.
            VPNPayload.IPv4Payload ipv4 = new VPNPayload.IPv4Payload();
            ipv4.OverridePrimary = new MPEBool();

            // VendorConfig gets empty strings objects and an empty custom data collection, so
            // types that skip the custom grid save no custom rows.
            VPNPayload.VendorConfigPayload vendorConfig = new VPNPayload.VendorConfigPayload();
            vendorConfig.Group = new MPEString();
            vendorConfig.Realm = new MPEString();
            vendorConfig.Role = new MPEString();
            vendorConfig.Identifier = new MPEString();
            vendorConfig.CustomDataDict = new ObservableCollection<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>();

            // Every enum combo holds converter strings. Sending a selection back through
            // EnumValuesConverter and parsing the result yields the enum value. On a failed parse,
            // Enum.TryParse writes the enum's default value to the out variable.
            Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
            VPNPayload.VPNAllTypes eVPNType = VPNPayload.VPNAllTypes.L2TP;
            // Throws if no connection type is selected, because SelectedItem.ToString is called
            // unguarded.
            Enum.TryParse(evc.ConvertBack(comboBoxVpnConnType.SelectedItem.ToString(), typeof(VPNPayload.VPNAllTypes), null, null).ToString(), out eVPNType);

            VPNPayload.EVPNPayload.AuthenticationMethods userAuthMethod;
            VPNPayload.IPSecPayload.AuthenticationMethods machineAuthMethod;

            // Each case sets the VPNType and VPNSubType pair, copies its controls into the
            // sub-payloads, and then flags the fields it filled as Utilized in a second block.
            switch (eVPNType)
            {
                // L2TP puts server, account and the RSA flags into PPP, the shared secret into
                // IPSec with SharedSecret as the machine method, and Send All Traffic into
                // IPv4.OverridePrimary.
                case VPNPayload.VPNAllTypes.L2TP:
                    payload.VPNType = VPNPayload.VPNTypes.L2TP;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.None;
                    // Server and account share the PPP fields with PPTP, so both types load and
                    // save them in the same way.
                    ppp.CommRemoteAddress = tbVpnServer.Text;
                    ppp.AuthName = tbVpnAcct.Text;
                    ppp.AuthEAPPlugins = rbVpnUserAuthPwd.IsChecked;
                    ppp.AuthEAPPlugins = payload.PPP.AuthProtocol;
                    ppp.AuthEAPPlugins = ppp.AuthProtocol = rbVpnUserAuthRSA.IsChecked;
                    ppp.TokenCard = true;
                    ipsec.SharedSecret = tbVpnSharedSecret.Password;
                    ipsec.AuthenticationMethod = VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret;
                    // Only the PPP-based types take OverridePrimary from the checkbox.
                    ipv4.OverridePrimary = cbVpnSendAll.IsChecked;

                    ppp.CommRemoteAddress.Utilized = true;
                    ppp.AuthName.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.TokenCard.Utilized = true;
                    ipsec.SharedSecret.Utilized = true;
                    ipsec.AuthenticationMethod.Utilized = true;
                    ipv4.OverridePrimary.Utilized = true;
                    break;

                // Cisco puts the account, password and server into EVPN and the group name into
                // VendorConfig.Group, and it writes OverridePrimary as true.
                case VPNPayload.VPNAllTypes.Cisco:
                    payload.VPNType = VPNPayload.VPNTypes.VPN;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.Cisco;
                    ipv4.OverridePrimary = true;
                    evpn.AuthName = tbVpnAcct.Text;
                    evpn.AuthPassword = tbVpnPswd.Password;
                    // The server box feeds EVPN.RemoteAddress for every EVPN-based type.
                    evpn.RemoteAddress = tbVpnServer.Text;

                    userAuthMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    // The user method is read back from comboBoxUserAuth the same way as the
                    // connection type.
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out userAuthMethod);
                    evpn.AuthenticationMethod = userAuthMethod;

                    if (comboBoxUserAuth.SelectedItem.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate.ToString()))
                    {
                        // With no certificate chosen, the new UUID field stays empty. Otherwise
                        // the selected display name is looked up in identityBank and its UUID is
                        // stored.
                        if (comboBoxIdentCert.SelectedValue != null)
                            evpn.PayloadCertificateUUID = identityBank[comboBoxIdentCert.SelectedValue.ToString()];

                        // On-demand is written only inside the certificate branch. With password
                        // authentication, OnDemandEnabled stays as freshly constructed.
                        evpn.OnDemandEnabled = cbVpnVPNOnDemand.IsChecked;
                    }

                    // The grid rows are copied into a new collection. OfType keeps only EVPN
                    // entries, so any IPSec entries still in the grid are dropped.
                    evpn.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());
                    // Cisco is the only EVPN-based type that saves the group name.
                    vendorConfig.Group = tbVpnGroupName.Text;

                    ipv4.OverridePrimary.Utilized = true;
                    evpn.AuthName.Utilized = true;
                    evpn.AuthPassword.Utilized = true;
                    evpn.RemoteAddress.Utilized = true;
                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        evpn.PayloadCertificateUUID.Utilized = true;
                        evpn.OnDemandEnabled.Utilized = true;
                    }
                    vendorConfig.Group.Utilized = true;
                    break;

                // F5Edge saves the same EVPN fields as Cisco but no VendorConfig values.
                case VPNPayload.VPNAllTypes.F5Edge:
                    payload.VPNType = VPNPayload.VPNTypes.VPN;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.F5Edge;
                    ipv4.OverridePrimary = true;
                    evpn.AuthName = tbVpnAcct.Text;
                    evpn.AuthPassword = tbVpnPswd.Password;
                    // The account, password and server are taken as typed, with no emptiness
                    // check; ValidatePage checks only the name and the proxy port.
                    evpn.RemoteAddress = tbVpnServer.Text;

                    userAuthMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out userAuthMethod);
                    evpn.AuthenticationMethod = userAuthMethod;

                    if (comboBoxUserAuth.SelectedItem.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate.ToString()))
                    {
                        if (comboBoxIdentCert.SelectedItem != null)
                            evpn.PayloadCertificateUUID = identityBank[comboBoxIdentCert.SelectedValue.ToString()];

                        // As in the other EVPN cases, on-demand is written only together with a
                        // certificate.
                        evpn.OnDemandEnabled = cbVpnVPNOnDemand.IsChecked;
                    }

                    evpn.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());

                    ipv4.OverridePrimary.Utilized = true;
                    evpn.AuthName.Utilized = true;
                    evpn.AuthPassword.Utilized = true;
                    evpn.RemoteAddress.Utilized = true;
                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        evpn.PayloadCertificateUUID.Utilized = true;
                        evpn.OnDemandEnabled.Utilized = true;
                    }
                    break;

                // For IPSec, XAuth is always enabled with the account as XAuthName. The machine
                // method then chooses between the certificate branch (certificate UUID, PIN
                // prompt, on-demand) and the shared secret branch (secret, group name as
                // LocalIdentifier, hybrid auth, password prompt).
                case VPNPayload.VPNAllTypes.IPSec:
                    payload.VPNType = VPNPayload.VPNTypes.IPSec;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.None;
                    ipsec.RemoteAddress = tbVpnServer.Text;
                    ipsec.XAuthEnabled = true;
                    // XAuthName takes the account box on both branches of the machine method.
                    ipsec.XAuthName = tbVpnAcct.Text;

                    machineAuthMethod = VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret;
                    Enum.TryParse(evc.ConvertBack(comboBoxMachineAuthType.SelectedItem.ToString(), typeof(VPNPayload.IPSecPayload.AuthenticationMethods), null, null).ToString(), out machineAuthMethod);
                    ipsec.AuthenticationMethod = machineAuthMethod;

                    if (machineAuthMethod.Equals(VPNPayload.IPSecPayload.AuthenticationMethods.Certificate))
                    {
                        if (comboBoxIdentCert.SelectedItem != null)
                            ipsec.PayloadCertificateUUID = identityBank[comboBoxIdentCert.SelectedValue.ToString()];

                        ipsec.PromptForVPNPIN = cbVpnInclUserPin.IsChecked;
                        // On-demand for IPSec is saved only on the certificate branch, matching
                        // the layout that shows the on-demand panels only for certificates.
                        ipsec.OnDemandEnabled = cbVpnVPNOnDemand.IsChecked;
                    }
                    else
                    {
                        // The shared secret branch is taken for every machine method other than
                        // Certificate.
                        ipsec.SharedSecret = tbVpnSharedSecret.Password;
                        ipsec.LocalIdentifier = tbVpnGroupName.Text;
                        ipsec.HybridAuthentication = cbVpnUseHybridAuth.IsChecked;
                        ipsec.LocalIdentifierType = true;
                        ipsec.XAuthPasswordEncryption = cbVpnPromptPswd.IsChecked;
                    }

                    ipsec.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.IPSecPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.IPSecPayload.OnDemandVPNEntry>());
                    // IPSec always routes all traffic, like the EVPN-based types.
                    ipv4.OverridePrimary = true;

                    ipsec.RemoteAddress.Utilized = true;
                    ipsec.XAuthEnabled.Utilized = true;
                    ipsec.XAuthName.Utilized = true;
                    if (machineAuthMethod.Equals(VPNPayload.IPSecPayload.AuthenticationMethods.Certificate))
                    {
                        ipsec.PayloadCertificateUUID.Utilized = true;
                        ipsec.PromptForVPNPIN.Utilized = true;
                        ipsec.OnDemandEnabled.Utilized = true;
                    }
                    else
                    {
                        ipsec.SharedSecret.Utilized = true;
                        ipsec.LocalIdentifier.Utilized = true;
                        ipsec.HybridAuthentication.Utilized = true;
                        ipsec.LocalIdentifierType.Utilized = true;
                        ipsec.XAuthPasswordEncryption.Utilized = true;
                    }
                    ipv4.OverridePrimary.Utilized = true;
                    break;

                // Juniper saves the common EVPN fields plus realm and role in VendorConfig.
                case VPNPayload.VPNAllTypes.Juniper:
                    payload.VPNType = VPNPayload.VPNTypes.VPN;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.Juniper;
                    ipv4.OverridePrimary = true;
                    evpn.AuthName = tbVpnAcct.Text;
                    evpn.AuthPassword = tbVpnPswd.Password;
                    evpn.RemoteAddress = tbVpnServer.Text;

                    userAuthMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out userAuthMethod);
                    evpn.AuthenticationMethod = userAuthMethod;

                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        if (comboBoxIdentCert.SelectedItem != null)
                            evpn.PayloadCertificateUUID = identityBank[comboBoxIdentCert.SelectedValue.ToString()];

                        evpn.OnDemandEnabled = cbVpnVPNOnDemand.IsChecked;
                    }

                    evpn.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());
                    // Realm and role are saved as typed, even when empty.
                    vendorConfig.Realm = tbVpnRealm.Text;
                    vendorConfig.Role = tbVpnRole.Text;

                    ipv4.OverridePrimary.Utilized = true;
                    evpn.AuthName.Utilized = true;
                    evpn.AuthPassword.Utilized = true;
                    evpn.RemoteAddress.Utilized = true;
                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        evpn.PayloadCertificateUUID.Utilized = true;
                        evpn.OnDemandEnabled.Utilized = true;
                    }
                    vendorConfig.Realm.Utilized = true;
                    vendorConfig.Role.Utilized = true;
                    break;

                // PPTP is handled like L2TP plus the encryption level.
                case VPNPayload.VPNAllTypes.PPTP:
                    payload.VPNType = VPNPayload.VPNTypes.PPTP;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.None;
                    ppp.CommRemoteAddress = tbVpnServer.Text;
                    ppp.AuthName = tbVpnAcct.Text;
                    ppp.AuthEAPPlugins = rbVpnUserAuthPwd.IsChecked;
                    ppp.AuthEAPPlugins = payload.PPP.AuthProtocol;
                    ppp.AuthEAPPlugins = ppp.AuthProtocol = rbVpnUserAuthRSA.IsChecked;
                    ppp.TokenCard = true;
                    // The encryption index maps to three flags. Index 0 clears all of them, 1 sets
                    // CCPEnabled and CCPMPPE40Enabled, and 2 sets CCPEnabled and
                    // CCPMPPE128Enabled, which is the reverse of the mapping in PopulatePage.
                    ppp.CCPEnabled = comboBoxVpnEncryptLvl.SelectedIndex != 0;
                    ppp.CCPMPPE40Enabled = comboBoxVpnEncryptLvl.SelectedIndex == 1;
                    ppp.CCPMPPE128Enabled = comboBoxVpnEncryptLvl.SelectedIndex == 2;
                    ipsec.SharedSecret = tbVpnSharedSecret.Password;
                    ipsec.AuthenticationMethod = VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret;
                    // As with L2TP, PPTP takes Send All Traffic from the checkbox.
                    ipv4.OverridePrimary = cbVpnSendAll.IsChecked;

                    ppp.CommRemoteAddress.Utilized = true;
                    ppp.AuthName.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.AuthEAPPlugins.Utilized = true;
                    ppp.TokenCard.Utilized = true;
                    ipsec.SharedSecret.Utilized = true;
                    ipsec.AuthenticationMethod.Utilized = true;
                    ipv4.OverridePrimary.Utilized = true;
                    break;

                // Custom saves the EVPN fields plus the identifier and the custom key and value
                // rows in VendorConfig. Role, Realm and Group are flagged without being assigned
                // here.
                case VPNPayload.VPNAllTypes.Custom:
                    payload.VPNType = VPNPayload.VPNTypes.VPN;
                    payload.VPNSubType = VPNPayload.VPNSubTypes.Custom;
                    ipv4.OverridePrimary = true;
                    evpn.AuthName = tbVpnAcct.Text;
                    evpn.AuthPassword = tbVpnPswd.Password;
                    evpn.RemoteAddress = tbVpnServer.Text;

                    userAuthMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out userAuthMethod);
                    evpn.AuthenticationMethod = userAuthMethod;

                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        if (comboBoxIdentCert.SelectedItem != null)
                            evpn.PayloadCertificateUUID = identityBank[comboBoxIdentCert.SelectedValue.ToString()];

                        evpn.OnDemandEnabled = cbVpnVPNOnDemand.IsChecked;
                    }

                    evpn.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());
                    // The custom rows are copied into a new collection. OfType keeps only
                    // VendorConfigCustomDataItem entries.
                    vendorConfig.CustomDataDict = new ObservableCollection<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>(
                        dgCustomDataGrid.ItemsSource.OfType<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>());
                    // The identifier is saved only for Custom, matching the only layout that shows
                    // its box.
                    vendorConfig.Identifier = tbVpnIdentifier.Text;

                    ipv4.OverridePrimary.Utilized = true;
                    evpn.AuthName.Utilized = true;
                    evpn.AuthPassword.Utilized = true;
                    evpn.RemoteAddress.Utilized = true;
                    if (userAuthMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                    {
                        evpn.PayloadCertificateUUID.Utilized = true;
                        evpn.OnDemandEnabled.Utilized = true;
                    }
                    vendorConfig.Identifier.Utilized = true;
                    vendorConfig.Role.Utilized = true;
                    vendorConfig.Realm.Utilized = true;
                    vendorConfig.Group.Utilized = true;
                    break;
            }

            // The proxy settings are rebuilt from scratch in the same way, independently of the
            // connection type.
            VPNPayload.ProxiesPayload proxies = new VPNPayload.ProxiesPayload();
            proxies.HTTPEnable = new MPEBool();
            proxies.HTTPPort = new MPEInt();
            proxies.HTTPProxy = new MPEString();
            proxies.HTTPProxyPassword = new MPEString();
            proxies.HTTPProxyUsername = new MPEString();
            proxies.HTTPSEnable = new MPEBool();
            proxies.HTTPSPort = new MPEInt();
            proxies.HTTPSProxy = new MPEString();
            proxies.ProxyAutoConfigEnable = new MPEBool();
            proxies.ProxyAutoConfigURLString = new MPEString();
            proxies.ProxyAutoDiscoveryEnable = new MPEBool();
            // The type wrapper is allocated first and then replaced by the parsed value two lines
            // below.
            proxies.ProxyConfigType = new MPEEnum<VPNPayload.ProxiesPayload.ProxyConfigTypes>();

            VPNPayload.ProxiesPayload.ProxyConfigTypes proxyType = VPNPayload.ProxiesPayload.ProxyConfigTypes.None;
            // Throws if the proxy combo has no selection, because SelectedItem.ToString is called
            // unguarded.
            Enum.TryParse(evc.ConvertBack(comboBoxVpnProxy.SelectedItem.ToString(), typeof(VPNPayload.ProxiesPayload.ProxyConfigTypes), null, null).ToString(), out proxyType);
            proxies.ProxyConfigType = proxyType;

            // Manual uses the same server and port for both HTTP and HTTPS, and writes auto-config
            // and auto-discovery as false.
            if (proxyType.Equals(VPNPayload.ProxiesPayload.ProxyConfigTypes.Manual))
            {
                proxies.ProxyAutoConfigEnable = false;
                proxies.ProxyAutoDiscoveryEnable = false;
                proxies.HTTPEnable = true;
                proxies.HTTPSEnable = true;
                proxies.HTTPProxy = tbVpnProxyName.Text;

                // An empty port box is written back as "0" so int.Parse gets a number. int.Parse
                // throws on text that is not a whole number, such as "80a". On the Save path,
                // ValidatePage checks this box's range first.
                if (tbVpnProxyPort.Text.Length <= 0)
                    tbVpnProxyPort.Text = "0";

                // The parsed port is stored as an MPEInt. For example, "443" becomes 443 for both
                // HTTPPort and HTTPSPort.
                proxies.HTTPPort = int.Parse(tbVpnProxyPort.Text);
                proxies.HTTPSProxy = tbVpnProxyName.Text;
                proxies.HTTPSPort = int.Parse(tbVpnProxyPort.Text);
                proxies.HTTPProxyUsername = tbVpnUserName.Text;
                proxies.HTTPProxyPassword = tbVpnProxyPswd.Password;

                proxies.ProxyAutoConfigEnable.Utilized = true;
                proxies.ProxyAutoDiscoveryEnable.Utilized = true;
                proxies.HTTPEnable.Utilized = true;
                proxies.HTTPSEnable.Utilized = true;
                proxies.HTTPProxy.Utilized = true;
                proxies.HTTPPort.Utilized = true;
                proxies.HTTPSProxy.Utilized = true;
                proxies.HTTPSPort.Utilized = true;
                proxies.HTTPProxyUsername.Utilized = true;
                proxies.HTTPProxyPassword.Utilized = true;
            }
            else if (proxyType.Equals(VPNPayload.ProxiesPayload.ProxyConfigTypes.Automatic))
            {
                // Automatic writes only the configuration URL, with HTTP, HTTPS and auto-discovery
                // switched off.
                proxies.HTTPEnable = false;
                proxies.HTTPSEnable = false;
                proxies.ProxyAutoDiscoveryEnable = false;
                proxies.ProxyAutoConfigEnable = true;
                proxies.ProxyAutoConfigURLString = tbVpnAutoProxy.Text;

                proxies.HTTPEnable.Utilized = true;
                proxies.HTTPSEnable.Utilized = true;
                proxies.ProxyAutoDiscoveryEnable.Utilized = true;
                proxies.ProxyAutoConfigEnable.Utilized = true;
                proxies.ProxyAutoConfigURLString.Utilized = true;
            }
            else
            {
                // With None, all four switches are written as false and flagged, and no server
                // data is kept.
                proxies.HTTPEnable = false;
                proxies.HTTPSEnable = false;
                proxies.ProxyAutoConfigEnable = false;
                proxies.ProxyAutoDiscoveryEnable = false;

                proxies.HTTPEnable.Utilized = true;
                proxies.HTTPSEnable.Utilized = true;
                proxies.ProxyAutoConfigEnable.Utilized = true;
                proxies.ProxyAutoDiscoveryEnable.Utilized = true;
            }

            // The sub-payloads are swapped in only here, so an exception above leaves the old ones
            // in place. The name, VPNType and VPNSubType have already been written by that point.
            payload.EVPN = evpn;
            payload.PPP = ppp;
            payload.IPSec = ipsec;
            payload.IPv4 = ipv4;
            payload.VendorConfig = vendorConfig;
            payload.Proxies = proxies;

            if (DidNameChange())
                UpdateName();
        }

        #region Identity Certificates/SCEP methods

        /// <summary>
        /// Handles the identity certificate list. On success, each result pair goes into
        /// identityBank with the service's value as the display key and its key as the UUID. On
        /// error nothing is added, the SCEP request is still made, and the error is reported at the
        /// end.
        /// </summary>
        private void credService_GetIdentityCertListCompleted(object sender, GetIdentityCertListCompletedEventArgs e)
        {
            credListFailed = e.Error != null;
            if (e.Error == null)
            foreach (KeyValuePair<string, string> item in e.Result)
            {
                // Key and value are swapped on insertion, so the UUID becomes the dictionary value
                // that DoDataExchange stores.
                identityBank.Add(item.Value, item.Key);
            }

            // A dictionary key collection raises no change notifications. The source is therefore
            // cleared and then set again so the combo box reads the new names.
            comboBoxIdentCert.ItemsSource = null;
            comboBoxIdentCert.ItemsSource = identityBank.Keys;
            // The UUID to reselect comes from IPSec for IPSec connections and from EVPN for every
            // other type, matching where DoDataExchange writes it.
            VPNPayload pl = (VPNPayload)context.Payload;
            String sCertUUID =
                pl.VPNAllType.Equals(VPNPayload.VPNAllTypes.IPSec) ?
                pl.IPSec.PayloadCertificateUUID : pl.EVPN.PayloadCertificateUUID;

            // Reverse lookup selects the display name whose value equals the stored UUID.
            // SingleOrDefault throws if two names map to the same UUID. For example, with "Corp
            // cert" mapped to "A1" and a stored "A1", "Corp cert" is selected.
            if (!String.IsNullOrEmpty(sCertUUID) && identityBank.ContainsValue(sCertUUID))
            {
                //sets the right item in the combobox when the page is loaded
                comboBoxIdentCert.SelectedValue =
                    identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals(sCertUUID));

                // Selecting the item fires comboBox_SelectionChanged, which dirties the page, so
                // the page is set back to clean here because the selection only reflects stored
                // data.
                SetPageDirty(false);
            }

            //gather SCEP servers
            scepService.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(scepService_GetPayloadListCompleted);
            scepService.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(scepService_GetPayloadListCompleted);
            // The SCEP request is chained here so that the two lists load one after the other, and
            // the SCEP callback, which closes the loading window, always comes last.
            scepService.GetPayloadListAsync();

            //log any errors
            if (e.Error != null)
                LogErrrorToUser("Error while getting Identity Certificates: " + e.Error.Message, MainPage.ZENBEVIAErrorType.Error);
        }

        /// <summary>
        /// Merges SCEP server payloads into the same identityBank, so certificates and SCEP servers
        /// share one combo box and one set of names. A SCEP name already listed is skipped.
        /// </summary>
        private void scepService_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            // The payload is read before the merge because both the reselection and the
            // missing-reference check below use it.
            VPNPayload pl = (VPNPayload)context.Payload;

            if (e.Error == null)
            foreach (KeyValuePair<string, string> item in e.Result)
            {
                if (!identityBank.ContainsKey(item.Value))
                    identityBank.Add(item.Value, item.Key);
            }

            comboBoxIdentCert.ItemsSource = null;
            comboBoxIdentCert.ItemsSource = identityBank.Keys;
            // Runs the same reselection as the certificate callback, now over the combined list,
            // so a stored UUID that belongs to a SCEP server is found here.
            String sCertUUID =
                pl.VPNAllType.Equals(VPNPayload.VPNAllTypes.IPSec) ?
                pl.IPSec.PayloadCertificateUUID : pl.EVPN.PayloadCertificateUUID;

            // As before, selecting the matching entry is treated as loading, not editing, and
            // leaves the page clean.
            if (!String.IsNullOrEmpty(sCertUUID) && identityBank.ContainsValue(sCertUUID))
            {
                //sets the right item in the combobox when the page is loaded
                comboBoxIdentCert.SelectedValue =
                    identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals(sCertUUID));

                SetPageDirty(false);
            }

            // The loading window closes here whether or not the SCEP call failed, ending the
            // lookup chain started in PopulatePage.
            if (loadingWindow != null)
                loadingWindow.IsOpen = false;

            if (e.Error != null)
            {
                LogErrrorToUser("Error while gathering SCEP server list: " + e.Error.Message, MainPage.ZENBEVIAErrorType.Error);
            }
            else
            {
                // After both lists have loaded, a stored IPSec certificate UUID with nothing
                // selected means no loaded entry has that UUID. The user gets a warning naming the
                // UUID, and the page is left dirty.
                if (!credListFailed && comboBoxIdentCert.SelectedValue == null
                && !String.IsNullOrEmpty((String)pl.IPSec.PayloadCertificateUUID))
                {
                    // The warning carries the UUID itself because no display name exists for it.
                    StringBuilder sb = new StringBuilder("The Credential or SCEP server with UUID of ");
                    sb.Append((String)pl.IPSec.PayloadCertificateUUID);
                    sb.Append(" no longer exists.  This credential reference will be removed when a save is performed.");
                    LogErrrorToUser(sb.ToString(), MainPage.ZENBEVIAErrorType.Warning);

                    SetPageDirty(true); //we'll need to save to remove the invalid cert reference
                }
            }
        }

        #endregion

        /// <summary>
        /// Sends a message to the status panel of the application's root MainPage. A null root
        /// silently drops the message, and a root of another type makes the cast throw.
        /// </summary>
        private void LogErrrorToUser(string sErr, MainPage.ZENBEVIAErrorType eType)
        {
            // The root visual is read on every call, so messages always go to whichever MainPage
            // is current.
            MainPage mp = (MainPage)Application.Current.RootVisual;
            if (mp != null)
                mp.AddErrorToStatusPanel(sErr, eType);
        }

        //lets only digits and the navigation keys through
        private void Numclient_KeyDown(object sender, KeyEventArgs e)
        {
            // Top-row digits pass unless Shift is held, since Shift with a digit types a symbol
            // such as '%'. Keypad digits, Backspace, Shift and Tab also pass. Every other key,
            // including Delete and the arrows, is swallowed by setting Handled. For example, Shift
            // then 5 lets the Shift through but blocks the 5.
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                // Handled stops the key from reaching the text box, so the character never
                // appears.
                if ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Back && e.Key != Key.Shift && e.Key != Key.Tab)
                    e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Reached only for a top-row digit while Shift is down.
                e.Handled = true;
            }
        }


        /// <summary>
        /// Executes when the user navigates to this page.
        /// Registers event listener for Save and Cancel buttons.
        /// Populates data in the UI.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Get data from session object.
            if (MasterEditor.SessionManager.SessionObj.ContainsKey("context"))
            {
                // The context comes from the session dictionary under "context". Without that key,
                // or with a null value, nothing is wired and the page stays empty.
                context = (TreeViewNodeContext)MasterEditor.SessionManager.SessionObj["context"];
                if (context != null)
                {
                    //set up event handlers for Save and Cancel buttons
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    // A handler attached here must be removed in OnNavigatedFrom; otherwise the
                    // shared buttons would keep calling into a page that is no longer shown.
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    // Cancel is wired the same way, so both buttons act on whichever VPN page is
                    // currently shown.
                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // pageState must be assigned before PopulatePage, since SetPageDirty does
                    // nothing while it is null.
                    pageState = context.StateController;

                    //populate data that goes with this Node
                    PopulatePage();
                }    
            }
        }

        /// <summary>
        /// Pushes the saved payload through the tree node's UpdateNode and then refreshes the node
        /// text.
        /// </summary>
        public void UpdateToServer()
        {
            //update Tree Node
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            // UpdateName runs after UpdateNode, so the tree shows the display name just written
            // into the payload.
            UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Old error marks are cleared first, so only problems from this validation remain
            // visible.
            context.RemoveAllErrors();
            if (ValidatePage())
            {
                // HasBeenSaved later decides what Cancel does: refresh the node from its saved
                // state instead of deleting it.
                context.HasBeenSaved = true;
                // The page is set clean before SaveChanges copies the controls into the payload.
                SetPageDirty(false);
                SaveChanges();
            }
        }

        private bool ValidatePage()
        {
            // Both checks run even when the first one fails, so every invalid box is marked in one
            // pass.
            bool valid = true;

            // The name is the only required text. Other fields may be saved empty.
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
                valid = false;

            // The port box is range-checked only while the manual proxy panel shows it; a hidden
            // empty box is saved as "0".
            if (spManualProxySetup.Visibility == Visibility.Visible && !ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbVpnProxyPort, "Port must be from 0 - 65535", context, tbDefaultBorderBrush))
                valid = false;

            // Any failed check blocks the save, and the page stays dirty.
            return valid;
        }

        private void SetPageDirty(bool isDirty)
        {
            //sets page as being dirty and whether or not save and cancel buttons are enabled
            if (pageState != null)
            {
                // Save and Cancel are enabled exactly when the page is dirty. Before navigation
                // sets pageState this method does nothing, so change events fired while the page
                // is built are ignored.
                pageState.SetDirty(isDirty);
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            // A node that was saved before is rebuilt from its stored state by RefreshNode. A node
            // that was never saved is removed from the tree, and its parent is selected.
            if (context.HasBeenSaved)
            {
                //Remove traces of the unsaved changes
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                //node has never been saved before, just delete it
                ComponentArt.Silverlight.UI.Navigation.TreeView tree_view = context.AssociatedNode.ParentTreeView;
                // The parent is read before removal because the selected node is the one being
                // removed. This relies on the selected tree node being the node this page edits.
                TreeViewNode parent = tree_view.SelectedNode.ParentNode;
                if (parent != null)
                    parent.Items.Remove(tree_view.SelectedNode);
                else
                    tree_view.Items.Remove(tree_view.SelectedNode);
                SetPageDirty(false);

                // Selecting the parent moves the tree away from the deleted node.
                tree_view.SelectedNode = parent;
            }

            // Leaves the page clean whichever branch ran.
            SetPageDirty(false);
        }

        private void SaveChanges()
        {
            // The controls are copied into the payload before UpdateToServer, so the node is
            // updated with the new values.
            DoDataExchange();
            // The state is set directly, leaving the buttons as btnSave_Click already set them.
            pageState.SetDirty(false);

            //this calls node.UpdateNode()
            UpdateToServer();
        }

        private bool DidNameChange()
        {
            BasicPayload payload = (BasicPayload)context.Payload;
            // Compares the payload's stored name with the text box. Equals throws if the stored
            // name is null.
            bool didNameChange = !payload.PayloadDisplayName.Equals(tbName.Text);
            return didNameChange;
        }

        private void UpdateName()
        {
            BasicPayload payload = (BasicPayload)context.Payload;
            // The tree node is found by element name equal to the payload UUID, so tree nodes must
            // be named with their UUID.
            TreeViewNode retNode = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(
                payload.PayloadUUID);
            // The node text takes the payload's display name, not the text box, so it shows only
            // what has reached the payload.
            retNode.Text = payload.PayloadDisplayName;
        }

        // Executes when the user navigates away from this page.
        // Removes the event handlers for Save and Cancel.
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // A new delegate for the same method on the same instance compares equal to the
            // attached one, so these lines detach the handlers added in OnNavigatedTo.
            if (btnSave != null) btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (btnCancel != null) btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
        }

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload pl = (BasicPayload)context.Payload;

            // An empty name only shows the validation error and leaves the payload as it was.
            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    // When focus leaves a changed, non-empty name box, the name is written to the
                    // payload at once, before any save.
                    SetPageDirty(true);
                    pl.PayloadDisplayName = tbName.Text;
                }
            }
        }

        #region event handling methods

        //textbox text changed
        private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every plain text box edit, including the name, server and proxy fields, marks the
            // page dirty.
            SetPageDirty(true);
        }

        //checkbox checked/unchecked
        private void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Covers the radio buttons and checkboxes that have no extra behaviour; On Demand has
            // its own handler.
            SetPageDirty(true);
        }

        //combobox selection changed
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Used by the encryption level and identity certificate combos; the enum-bound combos
            // have their own handlers.
            SetPageDirty(true);
        }

        //passwordbox password changed
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Shared by the VPN password, shared secret and proxy password boxes.
            SetPageDirty(true);
        }

        #endregion

        #region event handling for dynamic elements
        /// <summary>
        /// Gets called when the OnDemand "plus" button (adds a new gridview entry) is clicked.
        /// It also enables the "minus" button used to remove a row.
        /// It also calls SetPageDirty(true) to dirty the page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddSearchSetting_Click(object sender, RoutedEventArgs e)
        {
            // The grid's list type follows the connection type, so the new row is built as an
            // IPSec or an EVPN entry to match.
            Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
            VPNPayload.VPNAllTypes eVPNType = VPNPayload.VPNAllTypes.L2TP;
            Enum.TryParse(evc.ConvertBack(comboBoxVpnConnType.SelectedItem.ToString(), typeof(VPNPayload.VPNAllTypes), null, null).ToString(), out eVPNType);

            if (eVPNType.Equals(VPNPayload.VPNAllTypes.IPSec))
            {
                // The current rows are copied into a new list, one row is appended, and the list
                // is set as the source again. A plain List raises no change notification, so only
                // a new source makes the grid show the added row.
                List<VPNPayload.IPSecPayload.OnDemandVPNEntry> newItemList =
                    new List<VPNPayload.IPSecPayload.OnDemandVPNEntry>(
                    dgSearchGrid.ItemsSource.OfType<VPNPayload.IPSecPayload.OnDemandVPNEntry>());

                newItemList.Add(
                    new VPNPayload.IPSecPayload.OnDemandVPNEntry()
                    {
                        RemoteAddress = "Untitled 1",
                        VPNDemandAction = VPNPayload.IPSecPayload.OnDemandVPNEntryActions.AlwaysEstablish
                    });

                // Every added row starts as "Untitled 1" with AlwaysEstablish, so several rows can
                // share that address until they are edited.
                dgSearchGrid.ItemsSource = newItemList;

            }
            else
            {

                List<VPNPayload.EVPNPayload.OnDemandVPNEntry> newItemList =
                    new List<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                    dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());

                newItemList.Add(
                    new VPNPayload.EVPNPayload.OnDemandVPNEntry()
                    {
                        RemoteAddress = "Untitled 1",
                        VPNDemandAction = VPNPayload.EVPNPayload.OnDemandVPNEntryActions.AlwaysEstablish
                    });

                dgSearchGrid.ItemsSource = newItemList;
            }

            // After an add there is at least one row, so the minus button is enabled.
            btnRemoveSearchSetting.IsEnabled = true;
            // The new rows reach the payload only through DoDataExchange on Save.
            SetPageDirty(true);

        }

        /// <summary>
        /// Gets called when the OnDemand "minus" button (removes a new gridview entry) is clicked.
        /// It also disables the "minus" button used to remove a row if the grid is now empty.
        /// It also calls SetPageDirty(true) to dirty the page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveSearchSetting_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens while no row is selected, when the index is -1.
            if (dgSearchGrid.SelectedIndex >= 0)
            {
                int index = dgSearchGrid.SelectedIndex;

                Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
                VPNPayload.VPNAllTypes eVPNType = VPNPayload.VPNAllTypes.L2TP;
                Enum.TryParse(evc.ConvertBack(comboBoxVpnConnType.SelectedItem.ToString(), typeof(VPNPayload.VPNAllTypes), null, null).ToString(), out eVPNType);

                if (eVPNType.Equals(VPNPayload.VPNAllTypes.IPSec))
                {
                    List<VPNPayload.IPSecPayload.OnDemandVPNEntry> newItemList =
                        new List<VPNPayload.IPSecPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.IPSecPayload.OnDemandVPNEntry>());

                    // Removes by position, which relies on the grid listing rows in the same order
                    // as its source.
                    newItemList.RemoveAt(index);
                    dgSearchGrid.ItemsSource = newItemList;

                    // The minus button is disabled once the last row is gone, so it cannot be
                    // pressed on an empty grid.
                    if (newItemList.Count == 0)
                        btnRemoveSearchSetting.IsEnabled = false;
                }
                else
                {
                    List<VPNPayload.EVPNPayload.OnDemandVPNEntry> newItemList =
                        new List<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                        dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());

                    newItemList.RemoveAt(index);
                    dgSearchGrid.ItemsSource = newItemList;

                    if (newItemList.Count == 0)
                        btnRemoveSearchSetting.IsEnabled = false;
                }

                // The page is dirtied only when a row was actually removed.
                SetPageDirty(true);
            }
        }

        /// <summary>
        /// Gets called when the selection of the VPN connection type is changed.
        /// It also sets the visibility of most controls and dynamic container StackPanels.
        /// It also calls SetPageDirty(true) to dirty the page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxVpnConnType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox sel = sender as ComboBox;

            Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
            VPNPayload.VPNAllTypes eVPNType = VPNPayload.VPNAllTypes.L2TP;
            Enum.TryParse(evc.ConvertBack(sel.SelectedItem.ToString(), typeof(VPNPayload.VPNAllTypes), null, null).ToString(), out eVPNType);

            // Switching type first converts the grid's rows. OfType keeps only entries of the kind
            // the new type uses, so moving between IPSec and any other type empties the on-demand
            // list. For example, two EVPN rows become zero on switching to IPSec, while switching
            // between EVPN-based types keeps them.
            if (eVPNType.Equals(VPNPayload.VPNAllTypes.IPSec))
            {
                dgSearchGrid.ItemsSource =
                    new List<VPNPayload.IPSecPayload.OnDemandVPNEntry>(
                    dgSearchGrid.ItemsSource.OfType<VPNPayload.IPSecPayload.OnDemandVPNEntry>());
            }
            else
            {
                dgSearchGrid.ItemsSource =
                    new List<VPNPayload.EVPNPayload.OnDemandVPNEntry>(
                    dgSearchGrid.ItemsSource.OfType<VPNPayload.EVPNPayload.OnDemandVPNEntry>());
            }

                // Each branch hides the panels its type does not use and shows those it does. A
                // panel not named in a branch keeps its previous visibility.
                if (eVPNType.Equals(VPNPayload.VPNAllTypes.Cisco))
                {
                    // The Cisco layout shows the user auth combo, and the chosen method then
                    // decides between the password panel and the certificate and on-demand panels.
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spUserAuthButtons.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spSendAllTraffic.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Visible;
                    comboBoxUserAuth.Visibility = Visibility.Visible;

                    // Reads the current user method so the layout matches it without waiting for a
                    // change in that combo.
                    VPNPayload.EVPNPayload.AuthenticationMethods authMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                    // Password shows only the password box. Any other user method shows the
                    // certificate picker and on-demand panels instead, the same split as
                    // comboBoxUserAuth_SelectionChanged.
                    if (authMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Password))
                    {
                        spPswd.Visibility = Visibility.Visible;
                        spVPNOnDemand.Visibility = Visibility.Collapsed;
                        spDemandActions.Visibility = Visibility.Collapsed;
                        spIdentCert.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spPswd.Visibility = Visibility.Collapsed;
                        spVPNOnDemand.Visibility = Visibility.Visible;
                        spDemandActions.Visibility = Visibility.Visible;
                        spIdentCert.Visibility = Visibility.Visible;
                    }

                    // Hybrid authentication and password prompt are enabled only with a non-empty
                    // group name, the same rule tbVpnGroupName_TextChanged applies while typing.
                    bool isGroupNameSet = !tbVpnGroupName.Text.Equals(String.Empty);
                    cbVpnUseHybridAuth.IsEnabled = isGroupNameSet;
                    cbVpnPromptPswd.IsEnabled = isGroupNameSet;
                    // The on-demand grid and its add button follow the On Demand checkbox.
                    // IsChecked.Value throws if the box is ever indeterminate.
                    dgSearchGrid.IsEnabled = cbVpnVPNOnDemand.IsChecked.Value;
                    btnAddSearchSetting.IsEnabled = dgSearchGrid.IsEnabled;
                }
                else if (eVPNType.Equals(VPNPayload.VPNAllTypes.F5Edge))
                {
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spUserAuthButtons.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spGroupName.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Visible;
                    comboBoxUserAuth.Visibility = Visibility.Visible;

                    VPNPayload.EVPNPayload.AuthenticationMethods authMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                    if (authMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Password))
                    {
                        spPswd.Visibility = Visibility.Visible;
                        spVPNOnDemand.Visibility = Visibility.Collapsed;
                        spDemandActions.Visibility = Visibility.Collapsed;
                        spIdentCert.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spPswd.Visibility = Visibility.Collapsed;
                        spVPNOnDemand.Visibility = Visibility.Visible;
                        spDemandActions.Visibility = Visibility.Visible;
                        spIdentCert.Visibility = Visibility.Visible;
                    }

                    spSendAllTraffic.Visibility = Visibility.Collapsed;
                    dgSearchGrid.IsEnabled = cbVpnVPNOnDemand.IsChecked.Value;
                }
                else if (eVPNType.Equals(VPNPayload.VPNAllTypes.IPSec))
                {
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spPswd.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Collapsed;
                    spSendAllTraffic.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Visible;

                    // For IPSec the machine method chooses between the shared secret panels (group
                    // name, secret, password prompt, hybrid) and the certificate panels
                    // (certificate, PIN, on-demand).
                    VPNPayload.IPSecPayload.AuthenticationMethods authMethod = VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret;
                    Enum.TryParse(evc.ConvertBack(comboBoxMachineAuthType.SelectedItem.ToString(), typeof(VPNPayload.IPSecPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                    if (authMethod.Equals(VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret))
                    {
                        spGroupName.Visibility = Visibility.Visible;
                        spSharedSecret.Visibility = Visibility.Visible;
                        spPromptPswd.Visibility = Visibility.Visible;
                        spHybridAuth.Visibility = Visibility.Visible;
                        spVPNIncUserPin.Visibility = Visibility.Collapsed;
                        spVPNOnDemand.Visibility = Visibility.Collapsed;
                        spDemandActions.Visibility = Visibility.Collapsed;
                        spIdentCert.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spGroupName.Visibility = Visibility.Collapsed;
                        spSharedSecret.Visibility = Visibility.Collapsed;
                        spPromptPswd.Visibility = Visibility.Collapsed;
                        spHybridAuth.Visibility = Visibility.Collapsed;
                        spVPNIncUserPin.Visibility = Visibility.Visible;
                        spVPNOnDemand.Visibility = Visibility.Visible;
                        spDemandActions.Visibility = Visibility.Visible;
                        spIdentCert.Visibility = Visibility.Visible;
                    }

                    // The group name rule is reapplied here so the checkboxes match text that was
                    // loaded before the layout ran.
                    bool isGroupNameSet = !tbVpnGroupName.Text.Equals(String.Empty);
                    cbVpnUseHybridAuth.IsEnabled = isGroupNameSet;
                    cbVpnPromptPswd.IsEnabled = isGroupNameSet;
                    dgSearchGrid.IsEnabled = cbVpnVPNOnDemand.IsChecked.Value;
                    btnAddSearchSetting.IsEnabled = dgSearchGrid.IsEnabled;
                }
                else if (eVPNType.Equals(VPNPayload.VPNAllTypes.Juniper))
                {
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spUserAuthButtons.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spGroupName.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spSendAllTraffic.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Visible;
                    comboBoxUserAuth.Visibility = Visibility.Visible;

                    VPNPayload.EVPNPayload.AuthenticationMethods authMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                    if (authMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Password))
                    {
                        spPswd.Visibility = Visibility.Visible;
                        spVPNOnDemand.Visibility = Visibility.Collapsed;
                        spDemandActions.Visibility = Visibility.Collapsed;
                        spIdentCert.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spPswd.Visibility = Visibility.Collapsed;
                        spVPNOnDemand.Visibility = Visibility.Visible;
                        spDemandActions.Visibility = Visibility.Visible;
                        spIdentCert.Visibility = Visibility.Visible;
                    }

                    // Juniper is the only layout that shows Realm and Role.
                    spRealm.Visibility = Visibility.Visible;
                    spRole.Visibility = Visibility.Visible;
                    dgSearchGrid.IsEnabled = cbVpnVPNOnDemand.IsChecked.Value;
                    btnAddSearchSetting.IsEnabled = dgSearchGrid.IsEnabled;
                }
                else if (eVPNType.Equals(VPNPayload.VPNAllTypes.PPTP))
                {
                    // PPTP shows the radio buttons, encryption level and Send All Traffic, without
                    // the user auth combo.
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spPswd.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spGroupName.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    comboBoxUserAuth.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Visible;
                    spUserAuthButtons.Visibility = Visibility.Visible;
                    spEncrypLvl.Visibility = Visibility.Visible;
                    // PPTP leaves the on-demand grid's enabled state untouched, since its panel is
                    // hidden.
                    spSendAllTraffic.Visibility = Visibility.Visible;
                    
                }
                else if (eVPNType.Equals(VPNPayload.VPNAllTypes.Custom))
                {
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spUserAuthButtons.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spGroupName.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spSendAllTraffic.Visibility = Visibility.Collapsed;
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spUserAuth.Visibility = Visibility.Visible;
                    comboBoxUserAuth.Visibility = Visibility.Visible;
                    spIdentifier.Visibility = Visibility.Visible;

                    VPNPayload.EVPNPayload.AuthenticationMethods authMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                    Enum.TryParse(evc.ConvertBack(comboBoxUserAuth.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                    if (authMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Password))
                    {
                        spPswd.Visibility = Visibility.Visible;
                        spVPNOnDemand.Visibility = Visibility.Collapsed;
                        spDemandActions.Visibility = Visibility.Collapsed;
                        spIdentCert.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spPswd.Visibility = Visibility.Collapsed;
                        spVPNOnDemand.Visibility = Visibility.Visible;
                        spDemandActions.Visibility = Visibility.Visible;
                        spIdentCert.Visibility = Visibility.Visible;
                    }

                    // Custom is the only layout that shows the custom data grid, with the
                    // identifier box shown above it.
                    spCustomData.Visibility = Visibility.Visible;
                    dgSearchGrid.IsEnabled = cbVpnVPNOnDemand.IsChecked.Value;
                    btnAddSearchSetting.IsEnabled = dgSearchGrid.IsEnabled;

                }
                else
                {
                    spRealm.Visibility = Visibility.Collapsed;
                    spRole.Visibility = Visibility.Collapsed;
                    spEncrypLvl.Visibility = Visibility.Collapsed;
                    spPswd.Visibility = Visibility.Collapsed;
                    spMachineAuth.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;

                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    comboBoxUserAuth.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spGroupName.Visibility = Visibility.Collapsed;
                    spCustomData.Visibility = Visibility.Collapsed;
                    spIdentifier.Visibility = Visibility.Collapsed;
                    // Every other type, L2TP included, shows the radio buttons, shared secret and
                    // Send All Traffic, with no password field.
                    spUserAuthButtons.Visibility = Visibility.Visible;
                    spSharedSecret.Visibility = Visibility.Visible;
                    spUserAuth.Visibility = Visibility.Visible;
                    spSendAllTraffic.Visibility = Visibility.Visible;
                }

            SetPageDirty(true);
        }

        private void comboBoxVpnProxy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox sel = sender as ComboBox;

            // The handler does nothing while spProxyInfo is still null.
            if(this.spProxyInfo != null)
            {
                // The selection is compared with the enum name text. Manual shows the server, port
                // and credential boxes, Automatic shows the URL box, and anything else hides the
                // whole proxy area.
                if (sel.SelectedItem.Equals(VPNPayload.ProxiesPayload.ProxyConfigTypes.Manual.ToString()))
                {
                    spProxyInfo.Visibility = Visibility.Visible;
                    spManualProxySetup.Visibility = Visibility.Visible;
                    spAutoProxySetup.Visibility = Visibility.Collapsed;
                }
                else if (sel.SelectedItem.Equals(VPNPayload.ProxiesPayload.ProxyConfigTypes.Automatic.ToString()))
                {
                    spProxyInfo.Visibility = Visibility.Visible;
                    spManualProxySetup.Visibility = Visibility.Collapsed;
                    spAutoProxySetup.Visibility = Visibility.Visible;
                }
                else
                {
                    // For None all three proxy panels are collapsed, although their boxes keep
                    // their text.
                    spProxyInfo.Visibility = Visibility.Collapsed;
                    spManualProxySetup.Visibility = Visibility.Collapsed;
                    spAutoProxySetup.Visibility = Visibility.Collapsed;
                }

                cbVpnSendAll.Focus();
                SetPageDirty(true);
            }




        }

        /// <summary>
        /// Gets called when the selection of the User Auth combobox is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxUserAuth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox sel = sender as ComboBox;

            // Acts only while the user auth panel is visible. While IPSec hides it, a change of
            // user method leaves the layout alone, and the type-change handler applies the same
            // rule when the type changes.
            if (spUserAuth.Visibility == Visibility.Visible)
            {
                Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
                VPNPayload.EVPNPayload.AuthenticationMethods authMethod = VPNPayload.EVPNPayload.AuthenticationMethods.Password;
                Enum.TryParse(evc.ConvertBack(sel.SelectedItem.ToString(), typeof(VPNPayload.EVPNPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                if (authMethod.Equals(VPNPayload.EVPNPayload.AuthenticationMethods.Certificate))
                {
                    // Certificate shows the picker and on-demand panels and hides the password.
                    // Any other method reverses this.
                    spIdentCert.Visibility = Visibility.Visible;
                    spDemandActions.Visibility = Visibility.Visible;
                    spVPNOnDemand.Visibility = Visibility.Visible;
                    spPswd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    spPswd.Visibility = Visibility.Visible;
                }

                tbVpnGroupName.Focus();
                SetPageDirty(true);
            }
        }

        /// <summary>
        /// Gets called when the selection of the Machine Auth combobox is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxMachineAuthType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox sel = sender as ComboBox;

            // Acts only while the machine auth panel is visible, which only the IPSec layout
            // allows.
            if (spMachineAuth.Visibility == Visibility.Visible)
            {
                Converters.EnumValuesConverter evc = new Converters.EnumValuesConverter();
                VPNPayload.IPSecPayload.AuthenticationMethods authMethod = VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret;
                Enum.TryParse(evc.ConvertBack(sel.SelectedItem.ToString(), typeof(VPNPayload.IPSecPayload.AuthenticationMethods), null, null).ToString(), out authMethod);

                if (authMethod.Equals(VPNPayload.IPSecPayload.AuthenticationMethods.Certificate))
                {
                    // Certificate hides the shared secret group and shows the certificate, PIN and
                    // on-demand panels. Any other method reverses this.
                    spGroupName.Visibility = Visibility.Collapsed;
                    spSharedSecret.Visibility = Visibility.Collapsed;
                    spHybridAuth.Visibility = Visibility.Collapsed;
                    spPromptPswd.Visibility = Visibility.Collapsed;
                    spIdentCert.Visibility = Visibility.Visible;
                    spVPNIncUserPin.Visibility = Visibility.Visible;
                    spDemandActions.Visibility = Visibility.Visible;
                    spVPNOnDemand.Visibility = Visibility.Visible;
                }
                else
                {
                    spIdentCert.Visibility = Visibility.Collapsed;
                    spVPNIncUserPin.Visibility = Visibility.Collapsed;
                    spDemandActions.Visibility = Visibility.Collapsed;
                    spVPNOnDemand.Visibility = Visibility.Collapsed;
                    // The non-certificate side matches the SharedSecret layout in the type-change
                    // handler.
                    spGroupName.Visibility = Visibility.Visible;
                    spSharedSecret.Visibility = Visibility.Visible;
                    spHybridAuth.Visibility = Visibility.Visible;
                    spPromptPswd.Visibility = Visibility.Visible;
                }

                SetPageDirty(true);
            }
        }

        private void tbVpnGroupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox sel = sender as TextBox;

            bool isGroupNameSet = !sel.Text.Equals(String.Empty);
            // Both checkboxes are enabled only while the group name box holds text, checked on
            // every keystroke.
            cbVpnUseHybridAuth.IsEnabled = isGroupNameSet;
            cbVpnPromptPswd.IsEnabled = isGroupNameSet;

            SetPageDirty(true);
        }

        private void cbVpnVPNOnDemand_Clicked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            dgSearchGrid.IsEnabled = cb.IsChecked.Value;
            // The add button is enabled only while the grid is enabled. The minus button is left
            // to the grid's selection handler.
            btnAddSearchSetting.IsEnabled = dgSearchGrid.IsEnabled;

            SetPageDirty(true);
        }

        #region CustomData delegates

        private void btnRemoveCustomData_Click(object sender, RoutedEventArgs e)
        {
            // Same copy, remove and reassign pattern as the on-demand grid. Nothing happens
            // without a selected row.
            if (dgCustomDataGrid.SelectedIndex >= 0)
            {
                int index = dgCustomDataGrid.SelectedIndex;

                List<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem> newItemList =
                    new List<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>(
                    dgCustomDataGrid.ItemsSource.OfType<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>());

                // Removes by position in the copied list, matching the grid's row order.
                newItemList.RemoveAt(index);
                dgCustomDataGrid.ItemsSource = newItemList;

                // Disables the minus button once the grid is empty.
                if (newItemList.Count == 0)
                    btnRemoveCustomData.IsEnabled = false;

                SetPageDirty(true);
            }
        }

        private void btnAddCustomData_Click(object sender, RoutedEventArgs e)
        {
            List<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem> newItemList =
                    new List<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>(
                    dgCustomDataGrid.ItemsSource.OfType<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>());

            // Each new row starts with key "key 1" and value "value", so several rows can share a
            // key until they are edited.
            newItemList.Add(
                new VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem()
                {
                    Key = "key 1",
                    Value = "value"
                });

            // A new source is assigned because the List raises no change notification.
            dgCustomDataGrid.ItemsSource = newItemList;
            // After an add there is at least one row, so removal is enabled.
            btnRemoveCustomData.IsEnabled = true;

            SetPageDirty(true);
        }

        private void dgCustomDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid sel = sender as DataGrid;
            // The minus button follows the selection, enabled with a selected row and disabled
            // with none. The add and remove handlers also set it.
            btnRemoveCustomData.IsEnabled = (sel.SelectedItem == null) ? false : true;
        }

        #endregion

        private void dgSearchGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid sel = sender as DataGrid;
            // Same selection rule for the on-demand grid's minus button.
            btnRemoveSearchSetting.IsEnabled = (sel.SelectedItem == null) ? false : true;
        }

        private void tbVpnServer_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tbVpnProxyPort_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs the range check as soon as focus leaves the port box, so the box is marked at
            // once. The result is ignored here, and Save checks again.
            ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbVpnProxyPort, "Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }
        #endregion

        
    }
}
