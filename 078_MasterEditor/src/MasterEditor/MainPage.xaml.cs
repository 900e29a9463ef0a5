/*
 * Hosts the editor shell. On construction it asks the configuration service which platforms and
 * features are enabled, then builds the iOS and Android section trees, with a TreeViewNodeContext
 * on each node's Tag. Selecting a root section fetches its saved payloads as child nodes.
 * Selecting a payload fetches its details and points the frame at a page named after the parent
 * section. One shared PageStateControl dirty flag sends every selection change through the
 * unsaved-changes window, and the session's "context" entry carries the selected node's context to
 * the frame pages. A modal loading window stays open from selection until the node's completion
 * callback runs, and failures are shown in the status panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Reflection;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.TreeViewObjects;
using MasterEditor.TreeViewObjects.iOs;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using ComponentArt.Silverlight.UI.Layout;
using System.Text;
using MasterEditor.ConfigService;
using Window = ComponentArt.Silverlight.UI.Layout.Window;

namespace MasterEditor
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Severity of a status panel entry. AddErrorToStatusPanel picks the colour and icon from
        /// it and stores it on the entry's Tag, so RemoveAllErrorTypeFromStatusPanel can filter by
        /// it.
        /// </summary>
        public enum ZENBEVIAErrorType { Info = 0, Warning, Error, Debug };
        /// <summary>
        /// Has the same signature as AddErrorToStatusPanel. MainPage_NodePopoulated hands an
        /// instance of it to each payload's context, so code holding only the context can add
        /// status panel entries.
        /// </summary>
        public delegate void LogErrorToUser(String p, ZENBEVIAErrorType oSIErrorType);
        /// <summary>
        /// Has the same signature as RemoveAllErrorsFromStatusPanel and is handed to payload
        /// contexts in the same way.
        /// </summary>
        public delegate void RemoveAllErrors();

        /// <summary>
        /// Base service address copied from the configuration result, or "/Services/" when the
        /// configuration call fails. It is static, so it can be read without a MainPage reference.
        /// </summary>
        public static string EndpointVitrualPath { get; set; }
        /// <summary>
        /// Context of the node most recently selected. It is null until the first NodeSelected, and
        /// navBar1_BeforeItemSelect reads it to pick the node that Save returns to.
        /// </summary>
        private TreeViewNodeContext m_currentContext = null;
        /// <summary>
        /// The single dirty-state object for the whole editor. Every selected context is given this
        /// same instance as its StateController, so the IsDirty checks in the selection handlers
        /// see whatever state is set through that context.
        /// </summary>
        private PageStateControl m_pageState;

        /// <summary>
        /// InitializeComponent must run first so the named controls exist. Both trees stay empty
        /// until the asynchronous configuration call completes and its handler builds them.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            // Setup config service
            MEConfigServiceClient configMgr = GetConfigSericeClient();

            // setup the page state controller
            m_pageState = new PageStateControl();
            
            // Register handler and grab configuration
            configMgr.GetMEConfigItemsCompleted += new EventHandler<GetMEConfigItemsCompletedEventArgs>(configMgr_GetMEConfigItemsCompleted);
            // The completion handler is attached before the call starts, so its result is always
            // delivered to configMgr_GetMEConfigItemsCompleted.
            configMgr.GetMEConfigItemsAsync();
        }

        /// <summary>
        /// Builds a configuration service client whose address points at the service file inside a
        /// Services folder next to the ClientBin folder, whatever virtual folder the XAP was served
        /// from.
        /// </summary>
        public static MEConfigServiceClient GetConfigSericeClient()
        {
            MEConfigServiceClient configMgr = null;

            if (Application.Current.Host.Source.ToString().ToLower().Contains("https://"))
            {
                configMgr = new MEConfigServiceClient("BasicHttpsBinding_IMEConfigService", new Uri(Application.Current.Host.Source, "../MEConfigService.svc").AbsoluteUri);
            }
            else
            {
                configMgr = new MEConfigServiceClient("BasicHttpBinding_IMEConfigService", new Uri(Application.Current.Host.Source, @"../" + "MEConfigService.svc").AbsoluteUri);

            }

            // Cuts the XAP path at its last /ClientBin, so /app/ClientBin/Editor.xap gives /app
            // and then /app/Services/. A path without /ClientBin makes LastIndexOf return -1, and
            // Substring then throws.
            string epVPath = (Application.Current.Host.Source.AbsolutePath.Substring(0, Application.Current.Host.Source.AbsolutePath.LastIndexOf("/ClientBin")));
            epVPath += "/Services/";
            // Keeps the endpoint path from its last slash onward, which is the service file name
            // with its leading slash. This is then appended to the Services folder path built
            // above.
            string lastSvcName = configMgr.Endpoint.Address.Uri.AbsolutePath.Substring(configMgr.Endpoint.Address.Uri.AbsolutePath.LastIndexOf('/'));
            // Resolving the path against the host source keeps the page's scheme, host and port,
            // so only the path part of the address changes.
            var whyuri = new Uri(Application.Current.Host.Source, epVPath + lastSvcName);
            // Replaces the address given at construction. The binding chosen by scheme stays as it
            // was.
            configMgr.Endpoint.Address = new System.ServiceModel.EndpointAddress(whyuri);

            return configMgr;
        }

        /// <summary>
        /// Runs once the configuration call finishes and builds all UI that depends on the result,
        /// so no tree node exists before this point.
        /// </summary>
        private void configMgr_GetMEConfigItemsCompleted(object sender, GetMEConfigItemsCompletedEventArgs e)
        {
            MEConfig meConfigItems = null;

            if (e.Error == null)
            {
                // Grab config items
                meConfigItems = e.Result;
            }
            else
            {
                // We failed to connect and use the config service, use default configuration
                meConfigItems = new MEConfig();
                // Fallback configuration: both platforms are on, every Android feature is on, and
                // every iOS feature is on except MDM, with "/Services/" as the base address.
                meConfigItems.DisabledAndroidFeatures = new ObservableCollection<ANDROID_FEATURES>();
                meConfigItems.DisabledIosFeatures = new ObservableCollection<IOS_FEATURES>() { IOS_FEATURES.MDM };
                meConfigItems.EnableAndroid = true;
                meConfigItems.EnableIos = true;
                meConfigItems.EndpointBaseUriAddress = @"/" + "Services/";

                // The warning is only informational; the editor carries on with the defaults
                // above.
                this.AddErrorToStatusPanel("Unable to connect to Configuration Manager Service.  Default feature set enabled. ", ZENBEVIAErrorType.Warning );
            }

            // Set on both the success and fallback paths before any node is created.
            EndpointVitrualPath = meConfigItems.EndpointBaseUriAddress ;

            // The frame starts on the starting page, which NodeSelected later fills with a section
            // description when a root node is chosen.
            this.fMainFrame.Source = new Uri("/FrameStartingPage.xaml", UriKind.Relative);

            MasterEditor.TreeViewObjects.TreeViewNodeContext newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();

            #region Determine what features to show
            // Each enabled feature becomes a root node of its platform tree, in the order of these
            // blocks. The Name must begin with the three letters tvn, because the selection code
            // strips the first three characters to form both the icon and the page name. For
            // example, tvnPasscode leads to Icons/Passcode_orig.png and UI/iOs/Passcode.xaml. Each
            // node's Tag holds a context whose AssociatedNode points back at the node.
            if (meConfigItems.EnableIos == true)
            {
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Advanced) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    AdvancedTreeViewNode aTvNode = new AdvancedTreeViewNode();
                    aTvNode.Header = "Advanced";
                    aTvNode.Name = "tvnAdvanced";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to specify advanced settings, such as a carrier Access Point Name (APN).  These settings should be managed only by trained professionals.";
                    newContext.AssociatedNode = aTvNode;
                    newContext.AmountOfPossibleChildren = 1; // meant to be single instance
                    aTvNode.Tag = newContext;
                    this.tviOs.Items.Add(aTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.CalDAV) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    CalDAVTreeViewNode cDTvNode = new CalDAVTreeViewNode();
                    cDTvNode.Header = "CalDAV";
                    cDTvNode.Name = "tvnCalDav";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for configuration access to CalDAV servers.";
                    newContext.AssociatedNode = cDTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    cDTvNode.Tag = newContext;
                    this.tviOs.Items.Add(cDTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.CardDAV) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    CardDAVTreeViewNode caDTvNode = new CardDAVTreeViewNode();
                    caDTvNode.Header = "CardDAV";
                    caDTvNode.Name = "tvnCardDav";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for configuration access to CardDAV servers.";
                    newContext.AssociatedNode = caDTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    caDTvNode.Tag = newContext;
                    this.tviOs.Items.Add(caDTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Credentials) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    CredentialsTreeViewNode cTvNode = new CredentialsTreeViewNode();
                    cTvNode.Header = "Credentials";
                    cTvNode.Name = "tvnCredentials";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to specify the PKCS1 and PKCS12 certificates you want to install on the device.  Add your corporate certificate, and other certificates necessary to authenticate the device's access to your network.";
                    newContext.AssociatedNode = cTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    cTvNode.Tag = newContext;
                    this.tviOs.Items.Add(cTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.EAS) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    EASTreeViewNode TvNode = new EASTreeViewNode();
                    TvNode.Header = "EAS";
                    TvNode.Name = "tvnEAS";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for connecting to your Exchange server.";
                    newContext.AssociatedNode = TvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    TvNode.Tag = newContext;
                    this.tviOs.Items.Add(TvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Email) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    EmailTreeViewNode eTvNode = new EmailTreeViewNode();
                    eTvNode.Header = "Email";
                    eTvNode.Name = "tvnEmail";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for connecting to your POP or IMAP email accounts.";
                    newContext.AssociatedNode = eTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    eTvNode.Tag = newContext;
                    this.tviOs.Items.Add(eTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.LDAP) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    LDAPTreeViewNode lTvNode = new LDAPTreeViewNode();
                    lTvNode.Header = "LDAP";
                    lTvNode.Name = "tvnLDAP";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for configuration access to LDAP servers.";
                    newContext.AssociatedNode = lTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    lTvNode.Tag = newContext;
                    this.tviOs.Items.Add(lTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.MDM) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    MDMTreeViewNode mTvNode = new MDMTreeViewNode();
                    mTvNode.Header = "Mobile Device Management";
                    mTvNode.Name = "tvnMobileDevMan";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for connecting to your MDM server.";
                    newContext.AssociatedNode = mTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    mTvNode.Tag = newContext;
                    this.tviOs.Items.Add(mTvNode); 
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Passcode) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    PasscodeTreeViewNode pTvNode = new PasscodeTreeViewNode();
                    pTvNode.Header = "Passcode";
                    pTvNode.Name = "tvnPasscode";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to specify passcode policies.  (Users will not be able to modify these settings once the configuration profile is installed.)";
                    newContext.AssociatedNode = pTvNode;
                    newContext.AmountOfPossibleChildren = 1; // meant to be single instance
                    pTvNode.Tag = newContext;
                    this.tviOs.Items.Add(pTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Restrictions) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    RestrictionsTreeViewNode tTvNode = new RestrictionsTreeViewNode();
                    tTvNode.Header = "Restrictions";
                    tTvNode.Name = "tvnRestrictions";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to specify settings related to application and content restrictions.  (Users will not be able to modify these settings once the configuration profile is installed.)";
                    newContext.AssociatedNode = tTvNode;
                    newContext.AmountOfPossibleChildren = 1; // meant to be single instance
                    tTvNode.Tag = newContext;
                    this.tviOs.Items.Add(tTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.SCEP) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    SCEPTreeViewNode sTvNode = new SCEPTreeViewNode();
                    sTvNode.Header = "SCEP";
                    sTvNode.Name = "tvnSCEP";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for SCEP.";
                    newContext.AssociatedNode = sTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    sTvNode.Tag = newContext;
                    this.tviOs.Items.Add(sTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.SubscribedCalendars) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    SubscribedCalsTreeViewNode subbyTvNode = new SubscribedCalsTreeViewNode();
                    subbyTvNode.Header = "Subscribed Calendars";
                    subbyTvNode.Name = "tvnSubscribedCalendar";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to define settings for calendar subscriptions.";
                    newContext.AssociatedNode = subbyTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    subbyTvNode.Tag = newContext;
                    this.tviOs.Items.Add(subbyTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.VPN) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    VPNTreeViewNode vTvNode = new VPNTreeViewNode();
                    vTvNode.Header = "VPN";
                    vTvNode.Name = "tvnVPN";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to configure how the device connects to your wireless network via VPN, including the necessary authentication information.";
                    newContext.AssociatedNode = vTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    vTvNode.Tag = newContext;
                    this.tviOs.Items.Add(vTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.WebClips) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    WebClipsTreeViewNode wTvNode = new WebClipsTreeViewNode();
                    wTvNode.Header = "Web Clips";
                    wTvNode.Name = "tvnWebClips";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to configure Web Clips.";
                    newContext.AssociatedNode = wTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    wTvNode.Tag = newContext;
                    this.tviOs.Items.Add(wTvNode);
                }
                // After tvn is trimmed this gives Wi_Fi, which becomes the name of this section's
                // icon file and frame page.
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.Wifi) == false)
                {
                    WifiTreeViewNode wiTvNode = new WifiTreeViewNode();
                    wiTvNode.Header = "Wi-Fi";
                    wiTvNode.Name = "tvnWi_Fi";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to configure how the device connects to your wireless network, including the necessary authentication information.";
                    newContext.AssociatedNode = wiTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    wiTvNode.Tag = newContext;
                    this.tviOs.Items.Add(wiTvNode);
                }
                if (meConfigItems.DisabledIosFeatures.Contains(IOS_FEATURES.ProvisioningProfiles) == false)
                {
                    ProvisioningProfileTreeViewNode ppTvNode = new ProvisioningProfileTreeViewNode();
                    ppTvNode.Header = "Provisioning Profile";
                    ppTvNode.Name = "tvnProvisioningProfile";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to upload provisioning profiles to be distributed to devices.";
                    newContext.AssociatedNode = ppTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    ppTvNode.Tag = newContext;
                    this.tviOs.Items.Add(ppTvNode);
                }
                // The group header text is set only for an enabled platform. A disabled platform's
                // group is collapsed instead.
                navbariOs.Header = "iOS Configuration";
            }
            else
            {
                // Don't let the user configure iOS options
                navbariOs.Visibility = Visibility.Collapsed;
            }

            // Android sections follow the same naming rule. For example, tvnAndroidPasscode trims
            // to AndroidPasscode, giving UI/Android/AndroidPasscode.xaml.
            if (meConfigItems.EnableAndroid == true)
            {
                if (meConfigItems.DisabledAndroidFeatures.Contains(ANDROID_FEATURES.Passcode) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    MasterEditor.TreeViewObjects.Android.AndroidPasscodeTreeViewNode atPnTvNode = new MasterEditor.TreeViewObjects.Android.AndroidPasscodeTreeViewNode();
                    atPnTvNode.Header = "Passcode";
                    atPnTvNode.Name = "tvnAndroidPasscode";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to specify passcode policies.  (Users will not be able to modify these settings once the configuration profile is installed.)";
                    newContext.AssociatedNode = atPnTvNode;
                    newContext.AmountOfPossibleChildren = 1; // meant to be single instance
                    atPnTvNode.Tag = newContext;
                    this.tvAndroid.Items.Add(atPnTvNode); 
                }
                if (meConfigItems.DisabledAndroidFeatures.Contains(ANDROID_FEATURES.DeviceOptions) == false)
                {
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    MasterEditor.TreeViewObjects.Android.AndroidDeviceOptionsTreeViewNode atDevOpTvNode = new MasterEditor.TreeViewObjects.Android.AndroidDeviceOptionsTreeViewNode();
                    atDevOpTvNode.Header = "Device Options";
                    atDevOpTvNode.Name = "tvnAndroidDeviceOptions";
                    newContext = new MasterEditor.TreeViewObjects.TreeViewNodeContext();
                    newContext.PageDescriptor = "Use this section to adjust select device options.";
                    newContext.AssociatedNode = atDevOpTvNode;
                    newContext.AmountOfPossibleChildren = 999;
                    atDevOpTvNode.Tag = newContext;
                    this.tvAndroid.Items.Add(atDevOpTvNode);
                }
                navBarAndroid.Header = "Android Configuration";
            }
            else
            {
                // Don't let the user configure Android options
                navBarAndroid.Visibility = Visibility.Collapsed;
            }
#endregion
            // Neither toolbar action applies until a node is selected. NodeSelected enables New,
            // and enables Delete only for payload nodes.
            tbbDelete.IsEnabled = false;
            tbbNew.IsEnabled = false;

            tbbNew.ToolTipContent = "New payload";
            tbbDelete.ToolTipContent = "Delete payload";

            // Subscribed in code rather than in markup. Expanding a group resets both trees and
            // the frame.
            navBar1.GroupExpanded += new EventHandler<NavBarItemEventArgs>(navBar1_GroupExpanded);
        }

        /// <summary>
        /// Blocks switching platform groups while the page has unsaved changes: the switch is
        /// cancelled and the unsaved-changes window opens. Save is tagged with the current
        /// context's node, so after saving, that same node is selected again and the user stays in
        /// the current group.
        /// </summary>
        private void navBar1_BeforeItemSelect(object sender, NavBarItemCancelEventArgs e)
        {
            if (m_pageState.IsDirty == true)
            {
                // The window and buttons are looked up by name on each call. Each handler is
                // removed before it is added, so a single Save or Cancel click runs its handler
                // once, however often the window has opened.
                var dirtyWindow = (Window)FindName("DirtyNotificationWindow");
                dirtyWindow.IsOpen = true;

                var save = (Button)FindName("DirtySave");
                var cancel = (Button)FindName("DirtyCancel");

                // Cancelling keeps the current group in place while the user decides.
                e.Cancel = true;

                // Launch the save dialog
                save.Tag = null;
                save.Tag = m_currentContext.AssociatedNode;
                // Ensure we don't have multiple instances of the same event hanlder
                save.Click -= save_Click;
                save.Click += new RoutedEventHandler(save_Click);

                // Ensure we don't have multiple instances of the same event hanlder
                cancel.Click -= cancel_Click;
                cancel.Click += new RoutedEventHandler(cancel_Click);
            }
        }

        /// <summary>
        /// Clears the selection in both trees and drops the session's context, so nothing from the
        /// previous group stays selected. It then shows the starting page, refreshing it if it is
        /// already the current page.
        /// </summary>
        void navBar1_GroupExpanded(object sender, NavBarItemEventArgs e)
        {
            tviOs.SelectedNode = null;
            tvAndroid.SelectedNode = null;
            tbbDelete.IsEnabled = false;
            imgSmallPlatformLogo.Source = new BitmapImage(new Uri("", UriKind.Relative));

            // Removing the entry means a page that reads "context" finds none until a node is
            // selected again.
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                SessionManager.SessionObj.Remove("context");
            }

            var qqq = new StringBuilder("/FrameStartingPage");
            if (this.fMainFrame.CurrentSource.OriginalString.Contains(qqq.ToString()))
            {
                // Need to refresh from the same URI
                fMainFrame.Refresh();
            }
            else
            {
                fMainFrame.Source = new Uri("/" + qqq.ToString() + ".xaml", UriKind.Relative);
            }
        }

        /// <summary>
        /// Only closes the window. The selection stays cancelled and the page stays dirty, so the
        /// user remains on the edited payload.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Window dirtyWindow = (Window)FindName("DirtyNotificationWindow");
            dirtyWindow.IsOpen = false;
        }

        /// <summary>
        /// Closes the window, copies the payload's display name onto the selected iOS node's text,
        /// clears the dirty flag, and then moves to the node stored on the Save button's Tag.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            Window dirtyWindow = (Window)FindName("DirtyNotificationWindow");
            dirtyWindow.IsOpen = false;

            ((MasterEditorTreeViewNode) tviOs.SelectedNode).Text = ((dynamic)(((TreeViewNodeContext)((FrameworkElement)tviOs.SelectedNode).Tag).Payload)).PayloadDisplayName;

            // Save changes
            m_pageState.SetDirty(false);

            // Switch to what the user wants to view
            TreeViewNode saveForContinuance = (TreeViewNode)(sender as Button).Tag;
            (sender as Button).Tag = null;
            // The dirty flag is cleared before this selection because
            // MainPageTreeView_BeforeNodeSelect cancels any selection while the page is dirty. The
            // Tag was cleared first so a later dialog cannot reuse a stale target.
            tviOs.SelectedNode = saveForContinuance;
        }

        /// <summary>
        /// Tree-level counterpart of navBar1_BeforeItemSelect. A dirty page cancels the selection
        /// and opens the unsaved-changes window. Here Save is tagged with the node the user tried
        /// to select, so saving continues on to that node.
        /// </summary>
        private void MainPageTreeView_BeforeNodeSelect(object sender, TreeViewNodeMouseEventArgs e)
        {

            if (m_pageState.IsDirty == true)
            {
                var dirtyWindow = (Window)FindName("DirtyNotificationWindow");
                dirtyWindow.IsOpen = true;

                var save = (Button)FindName("DirtySave");
                var cancel = (Button)FindName("DirtyCancel");

                e.Cancel = true;

                // Launch the save dialog
                save.Tag = null;
                // The requested node, not the current one, is what save_Click selects after
                // clearing the dirty flag.
                save.Tag = e.Node;
                // Ensure we don't have multiple instances of the same event hanlder
                save.Click -= save_Click;
                save.Click += new RoutedEventHandler(save_Click);

                // Ensure we don't have multiple instances of the same event hanlder
                cancel.Click -= cancel_Click;
                cancel.Click += new RoutedEventHandler(cancel_Click);
            }
        }

        /// <summary>
        /// When the user selects a node using either platform these method will be called.  Prior to we check for IsDirty flag
        /// on the page which represent state.  If the page has been modified by the user we will prompt them before proceeding
        /// with the change, giving them the option to save the changes just made or ignore.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainPageTreeView_NodeSelected(object sender, TreeViewNodeMouseEventArgs e)
        {
            // Clear Status Panel
            RemoveAllErrorsFromStatusPanel();

            // The page editor page has a lag time between when it is shown the node before the payload data is populated.  It may be possible
            // that the user has made a selection but we haven't populated all the row data.  To prevent any bad data from being committed during
            // this interim period we use a modal loading indicator to prevent.
            wdwLoading.IsOpen = true;

            // The context comes from the node's Tag, which is set when root nodes are built or
            // when MainPage_NodeListGathered creates child nodes.
            m_currentContext = (TreeViewNodeContext)(((FrameworkElement)e.Node).Tag);

            // A new selection starts with a clean dirty flag, and Save and Cancel are disabled for
            // it.
            m_pageState.SetDirty(false);

            btnSave.IsEnabled = false;
            btnCancel.IsEnabled = false;

            // The session entry "context" is replaced with this node's context now, and
            // MainPage_NodePopoulated replaces it again once the payload has arrived.
            m_currentContext.StateController = m_pageState; // update the global page state
            SessionManager.SetSessionValue("context", m_currentContext);


            // Update parent platform indicator
            if (navBarAndroid.IsSelected == true)
            {
                // The small logo follows whichever navbar group is selected. If neither group
                // reports as selected, the previous image stays.
                imgSmallPlatformLogo.Source = new BitmapImage(new Uri("Icons/Android/android_logo.png", UriKind.Relative));
            }
            if (navbariOs.IsSelected == true)
            {
                imgSmallPlatformLogo.Source = new BitmapImage(new Uri("Icons/Apple/apple_logo.png", UriKind.Relative));
            }

            // Top level nodes shouldn't be payload enabled - also don't hit the service if we don't have to
            if (e.Node.ParentNode == null)
            {
                tbbDelete.IsEnabled = false;
                tbbNew.IsEnabled = true;

                // The starting page is recognised by its named text block. If the frame shows
                // another page, it is sent back to the starting page instead, and the description
                // is not written on this selection.
                if (((Page)fMainFrame.Content).FindName("txtblkStartFrameTextBlock") != null)
                {
                    var theBorder = (Border)((Page)fMainFrame.Content).FindName("bdrStartFrameBorder");
                    var text = (TextBlock)((Page)fMainFrame.Content).FindName("txtblkStartFrameTextBlock");
                    var specificIcon = (Image)((Page)fMainFrame.Content).FindName("imgStartFrameImage");
                    var platformLogo = (Image)((Page)fMainFrame.Content).FindName("imgPlatformLogo");
                    var sp1 = (StackPanel)((Page)fMainFrame.Content).FindName("sp1");
                    var sp2 = (StackPanel)((Page)fMainFrame.Content).FindName("sp2");

                    if (text != null && theBorder != null)
                    {
                        text.Width = 250;
                        text.Text = m_currentContext.PageDescriptor;
                        theBorder.BorderThickness = new Thickness(1, 1, 1, 1);

                        if (specificIcon != null)
                        {
                            // For tvnCalDav the path becomes Icons/CalDav_orig.png.
                            var uri =
                                // Trim off the "tvn" from the node name to use as icon name
                                "Icons/" + (e.Node.Name.Substring(3)) + "_orig.png";

                            specificIcon.Source = new BitmapImage(new Uri(uri, UriKind.Relative));
                        }

                        // sp1 and sp2 are collapsed only when both the description text block and
                        // its border were found.
                        sp1.Visibility = Visibility.Collapsed;
                        sp2.Visibility = Visibility.Collapsed;
                    }

                    if (platformLogo != null)
                    {
                        // The starting page's own platform logo is cleared while it shows a
                        // section description.
                        platformLogo.Source = null;
                    }
                }
                else
                {
                    var qqq = new StringBuilder("/FrameStartingPage");
                    if (this.fMainFrame.CurrentSource.OriginalString.Contains(qqq.ToString()))
                    {
                        // Need to refresh from the same URI
                        fMainFrame.Refresh();
                    }
                    else
                    {
                        fMainFrame.Source = new Uri("/" + qqq.ToString() + ".xaml", UriKind.Relative);
                    }
                }

                // This is just a root node, we can't edit this node so no need to fetch items
                ((MasterEditorTreeViewNode)e.Node).NodeListGathered -= MainPage_NodeListGathered;
                ((MasterEditorTreeViewNode)e.Node).NodeListGathered += new MasterEditorNodeListSentHandler(MainPage_NodeListGathered);
                ((MasterEditorTreeViewNode)e.Node).GetNodeList();
            }
            // Any other node can have change made to it
            else
            {
                // Payload nodes can be deleted, and New adds a sibling under the same section. The
                // update and populate handlers are removed before being added so repeated
                // selections leave one subscription each. MainPage_NodePopoulated closes the
                // loading window once PopulateNode completes.
                tbbDelete.IsEnabled = true;
                tbbNew.IsEnabled = true;

                ((MasterEditorTreeViewNode)e.Node).NodeUpdated -= MainPage_NodeUpdated;
                ((MasterEditorTreeViewNode)e.Node).NodeUpdated += new MasterEditorNodeUpdatedHandler(MainPage_NodeUpdated);

                // Setup call backs
                ((MasterEditorTreeViewNode)e.Node).NodePopoulated -= MainPage_NodePopoulated;
                ((MasterEditorTreeViewNode)e.Node).NodePopoulated += new MasterEditorNodePopulatedHandler(MainPage_NodePopoulated);

                // Obtain Node details
                ((MasterEditorTreeViewNode)e.Node).PopulateNode();
            }

            // Reset scrollbar position
            frameScrollViewer.ScrollToVerticalOffset(0);
        }


        /// <summary>
        /// Called when node is updated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainPage_NodeUpdated(object sender, MEUpdatePayloadCompletedEventArgs e)
        {
            // Only failures are reported; a successful update leaves the status panel unchanged.
            if (e.Error != null)
            {
                AddErrorToStatusPanel(e.Error.Message, ZENBEVIAErrorType.Error);
            }
        }

        /// <summary>
        /// Called when node has received the details of the payload
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainPage_NodePopoulated(object sender, MEGetPayloadCompletedEventArgs e)
        {
            // Each payload type must expose a PayloadUUID property. It is read here by reflection,
            // so no shared base type is needed; a type without it makes GetProperty return null
            // and the next line throw.
            if (e.Error == null)
            {
                PropertyInfo nnn = e.Result.GetType().GetProperty("PayloadUUID");

                string nodeToFind = nnn.GetValue(e.Result, null).ToString();

                // The payload node is found by name in the iOS tree. This works because
                // MainPage_NodeListGathered names each child after its list key, so that key and
                // the payload's PayloadUUID must match.
                var node = (TreeViewNode)tviOs.FindName(nodeToFind);

                // Modify the node context to reflect the source of the payload from server so that updates can occur, as well as be aware of the
                // callbacks we may expect.

                TreeViewNodeContext cont = (TreeViewNodeContext)node.Tag;
                // The context now carries the payload and both status panel delegates, and it is
                // republished under "context" for the page about to load.
                cont.Payload = e.Result;

                LogErrorToUser logger = new LogErrorToUser(this.AddErrorToStatusPanel);
                cont.SetErrorLoggingMethod(logger);

                RemoveAllErrors remover = new RemoveAllErrors(this.RemoveAllErrorsFromStatusPanel);
                cont.SetRemoveAllErrorsMethod(remover);
            
                SessionManager.SetSessionValue("context", cont);

                // The page name is the parent section's Name without tvn. For a payload under
                // tvnVPN it is VPN, and the frame goes to /UI/iOs/VPN.xaml, unless the current
                // address already contains VPN, in which case the current page is refreshed.
                var pageToShow = new StringBuilder(((FrameworkElement)node.ParentNode).Name.Substring(3));
                if (this.fMainFrame.CurrentSource.OriginalString.Contains(pageToShow.ToString()))
                {
                    // Need to refresh from the same URI
                    fMainFrame.Refresh();
                }
                else
                {
                    // The folder comes from the tree the sender belongs to. A node in neither tree
                    // gets no folder prefix.
                    if (((FrameworkElement)((MasterEditorTreeViewNode)sender).ParentTreeView).Name.Equals(((tviOs.Name)).ToString()))
                    {
                        pageToShow.Insert(0, "UI/iOs/");
                    }
                    else if (((FrameworkElement)((MasterEditorTreeViewNode)sender).ParentTreeView).Name.Equals(((tvAndroid.Name)).ToString()))
                    {
                        pageToShow.Insert(0, "UI/Android/");
                    }

                    fMainFrame.Source = new Uri("/" + pageToShow.ToString() + ".xaml", UriKind.Relative);
                }
            }
            else if (e.Error != null)
            {
                // Fetch errors are reported, and the loading window below is closed on both the
                // success and failure paths.
                AddErrorToStatusPanel(e.Error.Message, ZENBEVIAErrorType.Error);
            }

            // Node data is populated, lets stop blocking user input
            wdwLoading.IsOpen = false;
        }

        /// <summary>
        /// Called when node has received list of child nodes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainPage_NodeListGathered(object sender, MEGetPayloadListCompletedEventArgs e)
        {
            // Clear out existing nodes
            for (int i = ((MasterEditorTreeViewNode)sender).Items.Count - 1; i >= 0; i--)
            {
                ((MasterEditorTreeViewNode)sender).Items.RemoveAt(i);
            }

            // The children have already been removed above, from the last index down so each
            // RemoveAt leaves the lower indices valid. Because this happens before the error
            // check, a failed fetch leaves the section without children.
            if (e.Error == null)
            {
                // Each result entry is a key/value pair. The key becomes the node Name that
                // MainPage_NodePopoulated later looks up, and the value becomes the visible text.
                foreach (var node in e.Result)
                {
                    var nodeCont = new TreeViewNodeContext();
                    // The child is created through the parameterless constructor of the sender's
                    // own runtime type, so each payload node is of the same node class as its
                    // section.
                    MasterEditorTreeViewNode newPayloadNode = (MasterEditorTreeViewNode)(((MasterEditorTreeViewNode)sender).GetType().GetConstructor(new Type[] { })).Invoke(new object[] { });
                    newPayloadNode.Name = node.Key;
                    newPayloadNode.Text = node.Value;

                    nodeCont.PageDescriptor = "";
                    nodeCont.AssociatedNode = newPayloadNode;
                    nodeCont.AmountOfPossibleChildren = 0;
                    // HasBeenSaved is set because these entries were listed from the server.
                    nodeCont.HasBeenSaved = true;
                    newPayloadNode.Tag = nodeCont;

                    // Children are attached only when the sender is a root section; for any other
                    // sender the created nodes are discarded.
                    if (((MasterEditorTreeViewNode)sender).ParentNode == null)
                    {
                        ((MasterEditorTreeViewNode)sender).Items.Add(newPayloadNode);
                    }
                }

                ((MasterEditorTreeViewNode)sender).IsExpanded = true;
            }
            else
            {
                AddErrorToStatusPanel(e.Error.Message, ZENBEVIAErrorType.Error);
            }

            // Node data is populated, lets stop blocking user input
            wdwLoading.IsOpen = false;
        }

        /// <summary>
        /// Adds an unsaved payload node of the same class as the selected node: under the node when
        /// it is a root section, or beside it otherwise. With nothing selected, or with a node of
        /// another class, the click does nothing.
        /// </summary>
        private void tbbNew_Click(object sender, EventArgs e)
        {
            var treeView = (navBarAndroid.IsSelected == true) ? tvAndroid : tviOs;

            if (treeView.SelectedNode is MasterEditorTreeViewNode)
            {
                var constructor = ((MasterEditorTreeViewNode)treeView.SelectedNode).GetType().GetConstructor(new Type[] { });
                var newPayloadNode = (MasterEditorTreeViewNode)constructor.Invoke(new object[] { });

                // Add to node to parent payload node (when root) or to payload
                if (treeView.SelectedNode.ParentNode == null)
                {
                    treeView.SelectedNode.Items.Add(newPayloadNode);
                }
                else
                {
                    treeView.SelectedNode.ParentNode.Items.Add(newPayloadNode);
                }

                // Ensure that the parent node is expanded
                if (((MasterEditorTreeViewNode)newPayloadNode).Parent != null)
                {
                    ((MasterEditorTreeViewNode)((MasterEditorTreeViewNode)newPayloadNode).Parent).IsExpanded = true;
                }

                // We should now be able to save changes
                treeView.SelectedNode = newPayloadNode;
                // Set after the selection, because the selection handlers cancel moves while the
                // page is dirty, and NodeSelected resets the flag. Raising it earlier would either
                // block the move or be cleared, so it is raised last to leave the new unsaved node
                // marked dirty.
                m_pageState.SetDirty();
            }
        }

        #region UI Element Event handlers
        /// <summary>
        /// Deletes only payload nodes, after an OK/Cancel confirmation; root sections are ignored.
        /// RemoveNode starts the removal, and MainPage_NodeRemoved handles its completion.
        /// </summary>
        private void tbbDelete_Click(object sender, EventArgs e)
        {
            var treeView = (navBarAndroid.IsSelected == true) ? tvAndroid : tviOs;

            if (treeView.SelectedNode.ParentNode != null)
            {

                MessageBoxResult messageBoxResult = MessageBox.Show(
                   "Are you sure you want to delete the \"" + treeView.SelectedNode.Text + "\" payload?",
                   "Confirm Delete Request",
                   MessageBoxButton.OKCancel);

                if (messageBoxResult.Equals(MessageBoxResult.OK))
                {
                    // A node must be select in order to delete
                    ((MasterEditorTreeViewNode)treeView.SelectedNode).NodeRemoved -= MainPage_NodeRemoved;
                    ((MasterEditorTreeViewNode)treeView.SelectedNode).NodeRemoved += new MasterEditorNodeRemovedHandler(MainPage_NodeRemoved);
                    ((MasterEditorTreeViewNode)treeView.SelectedNode).RemoveNode();
                }
            }
        }

        #endregion

        
        /// <summary>
        /// Moves the selection back to the section whether or not the removal failed. When
        /// NodeSelected runs for that root, it fetches the section's child list again.
        /// </summary>
        void MainPage_NodeRemoved(object sender, MERemovePayloadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                AddErrorToStatusPanel("Node deletion encountered an error: " + e.Error.Message, ZENBEVIAErrorType.Error);
            }

            // Select the parent node
            ((MasterEditorTreeViewNode)sender).ParentTreeView.SelectedNode = ((MasterEditorTreeViewNode)sender).ParentNode;
            
        }

        /// <summary>
        /// Appends one entry to pnlStatus: a rounded border shaded from a severity colour to white,
        /// holding an icon, the wrapped message and a close button. Nothing happens if pnlStatus
        /// cannot be found.
        /// </summary>
        public void AddErrorToStatusPanel(String p, ZENBEVIAErrorType oSIErrorType)
        {
            StackPanel errorPanel = (StackPanel)FindName("pnlStatus");

            if (errorPanel != null)
            {
                Border newErrorBorder = new Border();
                newErrorBorder.BorderThickness = new Thickness(1.0);
                newErrorBorder.BorderBrush = new SolidColorBrush(Colors.Black);
                // too lazy for styles and themes
                newErrorBorder.CornerRadius = new CornerRadius(5.0);

                // Give gradient effect based off type
                GradientStopCollection gradientStops = new GradientStopCollection();
                GradientStop tGradStop1 = new GradientStop();
                // Debug is grey, Error is red, Warning is yellow, and any other value, including
                // Info, is blue.
                tGradStop1.Color = ((oSIErrorType == ZENBEVIAErrorType.Debug)
                    ? Colors.Gray
                    : ((oSIErrorType == ZENBEVIAErrorType.Error)
                        ? Colors.Red
                        : ((oSIErrorType == ZENBEVIAErrorType.Warning)
                            ? Colors.Yellow
                            : Colors.Blue)));
                tGradStop1.Offset = 0.0;

                GradientStop tGradStop2 = new GradientStop();
                tGradStop2.Color = Colors.White;
                tGradStop2.Offset = 1.0;

                gradientStops.Add(tGradStop1);
                gradientStops.Add(tGradStop2);
                // An angle of 0 runs the gradient horizontally, with the severity colour at the
                // left fading to white on the right.
                newErrorBorder.Background = new LinearGradientBrush(gradientStops, 0.0);

                // The severity stored on Tag is what RemoveAllErrorTypeFromStatusPanel matches on.
                newErrorBorder.Tag = oSIErrorType;

                StackPanel errorIconTextAndHideStackPanel = new StackPanel();
                errorIconTextAndHideStackPanel.Orientation = Orientation.Horizontal;
                errorIconTextAndHideStackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                newErrorBorder.Child = errorIconTextAndHideStackPanel;

                // Icons use a different mapping from the colours: Debug gets the black icon, Error
                // the red, Warning the blue, and Info the green.
                Image errIcon = new Image()
                {
                    Width = 20,
                    Height = 20,
                    Source = ((oSIErrorType == ZENBEVIAErrorType.Debug)
                        ? new BitmapImage(new Uri("icons/Symbol Black Error.png", UriKind.Relative))
                        : ((oSIErrorType == ZENBEVIAErrorType.Error)
                            ? new BitmapImage(new Uri("icons/Symbol Red Error.png", UriKind.Relative))
                            : ((oSIErrorType == ZENBEVIAErrorType.Warning)
                                ? new BitmapImage(new Uri("icons/Symbol Blue Error.png", UriKind.Relative))
                                : new BitmapImage(new Uri("icons/Symbol Green Error.png", UriKind.Relative))))),
                    Margin = new Thickness(0, 0, 5, 0)
                };

                // The text is 100 units narrower than the page so the icon and close button fit on
                // the same row. The width is fixed when the entry is created and does not follow
                // later resizes.
                TextBlock errMsg = new TextBlock()
                {
                    TextWrapping = TextWrapping.Wrap,
                    Text = p,
                    Width = this.ActualWidth - (100)
                };

                Button errorRowCloseButton = new Button()
                {
                    Content = new Image() { Source = new BitmapImage(new Uri("./Icons/Delete.png", UriKind.Relative)) },
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 16,
                    Height = 16
                };
                // The handler captures this entry's border, so each close button removes only its
                // own message.
                errorRowCloseButton.Click +=
                    new RoutedEventHandler( 
                        delegate(
                            object sender, 
                            RoutedEventArgs e)
                            {
                                errorPanel.Children.Remove(newErrorBorder);
                            });

                // Add content
                errorIconTextAndHideStackPanel.Children.Add(errIcon);
                errorIconTextAndHideStackPanel.Children.Add(errMsg);
                errorIconTextAndHideStackPanel.Children.Add(errorRowCloseButton);

                // finally, add the fully featured notification thing to the list or error fields
                errorPanel.Children.Add(newErrorBorder);
            }
        }

        /// <summary>
        /// Removes entries one at a time from the front of the panel. When the panel is empty,
        /// reading Children[0] throws and the empty catch ends the loop.
        /// </summary>
        public void RemoveAllErrorsFromStatusPanel()
        {
            StackPanel errorPanel = (StackPanel)FindName("pnlStatus");

            if (errorPanel != null)
            {
                try
                {
                    while (true)
                    {
                        errorPanel.Children.Remove(
                            (UIElement)(
                                (errorPanel)
                            .Children[0]));
                    }
                }
                catch
                {
                    //  yep, that's how we get out of the loop :|
                }
            }
        }

        /// <summary>
        /// Cleaa out all error messages of a certain type; used for clearing "blue messages"
        /// </summary>
        /// <param name="oSIErrorType"></param>
        public void RemoveAllErrorTypeFromStatusPanel(ZENBEVIAErrorType oSIErrorType)
        {
            StackPanel errorPanel = (StackPanel)FindName("pnlStatus");

            if (errorPanel != null)
            {
                // Iterates over a copied list so removing from Children does not disturb the
                // enumeration. Only Border entries whose Tag equals the given severity are
                // removed; other children are left alone.
                foreach (UIElement item in errorPanel.Children.ToList())
                {
                    if (item is Border)
                    {
                        if ((item as Border).Tag is ZENBEVIAErrorType)
                        {
                            // remove from itemsource backing list
                            if (((ZENBEVIAErrorType)(item as Border).Tag).Equals(oSIErrorType))
                            {
                                errorPanel.Children.Remove(item);
                            }
                        }
                    }
                }
            }
        }
    }
}
