/*
 * Represents one wireless-network payload in the editor tree and passes its create, load, save and
 * delete actions to a web service. The constructor builds a complete default payload with a new
 * UUID and stores it, inside a TreeViewNodeContext, in Tag. The UUID also becomes the node's Name,
 * which keys every service call and lets pages find the node by name. Each service method attaches
 * a completion handler and starts the async call. The handler then detaches itself, wraps the
 * outcome in the editor's own event-args type and raises the matching base-class event.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using System.ServiceModel;
using MasterEditor.WifiService;
using MasterPolicyEditorLib;
using System.Collections.ObjectModel;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class WifiTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// One client is shared by every Wifi node; the first constructor call creates it and later
        /// nodes reuse it.
        /// </summary>
        private static MEWifiServiceClient pes;

        public WifiTreeViewNode()
        {
            IconSource = new BitmapImage(new Uri("Icons/Wifi.png", UriKind.Relative));

            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetWifiServiceClient(Application.Current.Host.Source);
                // The endpoint address is rewritten for the iOS platform once, when the client is
                // created.
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            // setup node context
            TreeViewNodeContext cbContext = new TreeViewNodeContext();

            // A new node starts with a payload the server has not stored yet; every wrapper field
            // below is created, so no setting starts out null.
            WifiPayload payload = new WifiPayload();

            payload.PayloadDisplayName = "New Wifi";
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.wifi.managed";
            payload.PayloadVersion = 1;
            // For a UUID u this gives "com.apple.wifi.managed-u", so each payload gets a distinct
            // identifier.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;

            payload.EncryptionType = new MPEEnum<WifiPayload.Encryption>(WifiPayload.Encryption.None);
            payload.HiddenNetwork = new MPEBool();
            payload.SSID = new MPEString();
            payload.Password = new MPEString();
            payload.PayloadCertificateUUID = new MPEString();

            payload.EAPClientConfig = new WifiPayload.EAPClientConfiguration();
            payload.EAPClientConfig.AllowTrustExceptions = new MPEBool();
            payload.EAPClientConfig.EAPFAST = new MPEBool();
            payload.EAPClientConfig.EAPSIM = new MPEBool();
            payload.EAPClientConfig.InnerIdentity = new MPEEnum<WifiPayload.EAPClientConfiguration.InnerIdentities>();
            payload.EAPClientConfig.LEAP = new MPEBool();
            payload.EAPClientConfig.OuterIdentity = new MPEString();
            payload.EAPClientConfig.Password = new MPEString();
            payload.EAPClientConfig.PEAP = new MPEBool();
            payload.EAPClientConfig.ProvisionProtectedAccessCredential = new MPEBool();
            payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously = new MPEBool();
            payload.EAPClientConfig.RequestPasswordDuringConnection = new MPEBool();
            payload.EAPClientConfig.SupportedEAPTypes = new MPEBool();
            payload.EAPClientConfig.TLS = new MPEBool();
            payload.EAPClientConfig.TrustedCertificates = new ObservableCollection<string>();
            payload.EAPClientConfig.TrustedServerCertificateNames = new ObservableCollection<MPEString>();
            payload.EAPClientConfig.TTLS = new MPEBool();
            payload.EAPClientConfig.UseProtectedAccessCredential = new MPEBool();
            payload.EAPClientConfig.UserName = new MPEString();

            // Name carries the UUID; RemoveNode and PopulateNode send it to the service, and the
            // page's UpdateName finds the node by it.
            Name = payload.PayloadUUID;
            Text = payload.PayloadDisplayName;
            cbContext.PageDescriptor = "";
            cbContext.AssociatedNode = this;
            // No possible children, so the node stays a leaf.
            cbContext.AmountOfPossibleChildren = 0;
            cbContext.Payload = payload;

            Tag = cbContext;
        }

        /// <summary>
        /// If the selected node has no parent, the new node becomes its child; otherwise it is
        /// added beside the selected node under the same parent. OnNodeCreated is raised at once,
        /// before anything reaches the service.
        /// </summary>
        public override void CreateNewNode(TreeView tree)
        {
            // add the node immediately
            if (tree.SelectedNode.ParentNode == null)
            {
                tree.SelectedNode.Items.Add(this);
            }
            else
            {
                tree.SelectedNode.ParentNode.Items.Add(this);
            }

            OnNodeCreated(new EventArgs());
        }

        /// <summary>
        /// Without a Name no request is sent and no removal event is raised.
        /// </summary>
        public override void RemoveNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                pes.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(Name, this);
            }
        }

        /// <summary>
        /// Sends the payload held in the context; a node with no Tag sends nothing and raises no
        /// event.
        /// </summary>
        public override void UpdateNode()
        {
            if (Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((WifiPayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        /// <summary>
        /// Asks the service for every stored Wifi payload; the reply arrives through
        /// OnNodeListGathered.
        /// </summary>
        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        private void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            // Each handler detaches itself first, so a finished request does not run it again when
            // the shared client completes a later call.
            pes.GetPayloadListCompleted -= pes_GetPayloadListCompleted;

            MEGetPayloadListCompletedEventArgs args;
            if (e.Error == null)
            {
                args = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // On error the result slot holds null and the error is passed on for listeners to
                // inspect.
                args = new MEGetPayloadListCompletedEventArgs(new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(args);
        }
        private void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.RemovePayloadCompleted -= pes_RemovePayloadCompleted;

            MERemovePayloadCompletedEventArgs args;
            if (e.Error == null)
            {
                args = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                args = new MERemovePayloadCompletedEventArgs(new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(args);
        }

        private void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.UpdatePayloadCompleted -= pes_UpdatePayloadCompleted;

            MEUpdatePayloadCompletedEventArgs args;
            if (e.Error == null)
            {
                args = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                args = new MEUpdatePayloadCompletedEventArgs(new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(args);
        }

        private void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.GetPayloadCompleted -= pes_GetPayloadCompleted;

            // When the service returns nothing and reports no error, the node's own payload is
            // used instead; this is how a newly created node that was never saved still fills its
            // page.
            MEGetPayloadCompletedEventArgs args = null;
            // Reading e.Result throws when the call failed or was cancelled; the catch then builds
            // the same result as the branches below, the local payload or null.
            try
            {
                if (e.Result != null)
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    WifiPayload payload = (WifiPayload)((TreeViewNodeContext)Tag).Payload;

                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { null }, e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                if (e.Error == null)
                {
                    WifiPayload payload = (WifiPayload)((TreeViewNodeContext)Tag).Payload;

                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { null }, e.Error, e.Cancelled, e.UserState);
                }
            }

            // OnNodePopulated is always raised, carrying server data, the local payload or null.
            OnNodePopulated(args);
        }
    }
}
