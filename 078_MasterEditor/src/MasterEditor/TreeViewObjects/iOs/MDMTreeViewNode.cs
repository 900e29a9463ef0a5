/*
 * Represents an iOS MDM payload node. A new instance builds a default MDMPayload with a fresh
 * UUID, names the node by that UUID and keeps the payload in a TreeViewNodeContext stored in Tag.
 * All instances share one static service client, created by the first constructor. Remove,
 * populate, update and list each attach a completion handler to that client and start the async
 * call; the handler detaches itself, wraps the result in the matching ME… event args and raises
 * the base class event. CreateNewNode only inserts the node into the tree and makes no service
 * call.
 */
using System;
using ComponentArt.Silverlight.UI.Navigation;
using System.Windows.Media.Imaging;
using System.Windows;
using MasterEditor.MDMService;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class MDMTreeViewNode : MasterEditorTreeViewNode
    {
        #region Variables

        /// <summary>
        /// Shared by every MDMTreeViewNode, so all nodes send through one client and receive its
        /// completion events.
        /// </summary>
        private static MEMDMServiceClient pes;

        #endregion Variables

        #region Constructors

        public MDMTreeViewNode()
            :base()
        {
            this.IconSource = new BitmapImage(new Uri("Icons/MDM.png", UriKind.Relative));

            // Only the first node builds the client. It takes the service location from the
            // Silverlight application's host source, then switches the endpoint to the iOS
            // address.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetMDMServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            #region Default Tree View Node Settings

            TreeViewNodeContext tnc = new TreeViewNodeContext();

            MDMPayload pay = new MDMPayload();
            pay.PayloadDisplayName = "New MDM";
            pay.PayloadUUID = Guid.NewGuid().ToString();
            pay.PayloadDescription = "";
            pay.PayloadOrganization = "";
            pay.PayloadType = "com.apple.mdm";
            pay.PayloadVersion = 1;
            // The identifier is the type joined to the UUID with a hyphen, so a UUID of abc gives
            // com.apple.mdm-abc.
            pay.PayloadIdentifier = pay.PayloadType + "-" + pay.PayloadUUID;

            // Every setting field starts as an empty MPEBool or MPEString object instead of null.
            pay.AddRemoveConfigurationProfiles = new MasterPolicyEditorLib.MPEBool();
            pay.AddRemoveProvisioningProfiles = new MasterPolicyEditorLib.MPEBool();
            pay.Applications = new MasterPolicyEditorLib.MPEBool();
            pay.ChangePassword = new MasterPolicyEditorLib.MPEBool();
            pay.CheckInURL = new MasterPolicyEditorLib.MPEString();
            pay.General = new MasterPolicyEditorLib.MPEBool();
            pay.IdentityCertificateUUID = new MasterPolicyEditorLib.MPEString();
            pay.Network = new MasterPolicyEditorLib.MPEBool();
            pay.QueryConfigurationProfiles = new MasterPolicyEditorLib.MPEBool();
            pay.QueryProvisioningProfiles = new MasterPolicyEditorLib.MPEBool();
            pay.RemoteWipe = new MasterPolicyEditorLib.MPEBool();
            pay.Restriction = new MasterPolicyEditorLib.MPEBool();
            pay.Security = new MasterPolicyEditorLib.MPEBool();
            pay.ServerURL = new MasterPolicyEditorLib.MPEString();
            pay.SignMessage = new MasterPolicyEditorLib.MPEBool();
            pay.Topic = new MasterPolicyEditorLib.MPEString();
            pay.UseDevelopmentAPNS = new MasterPolicyEditorLib.MPEBool();

            // Name holds the UUID, which is the key RemoveNode and PopulateNode send to the
            // service; Text is what the tree displays.
            this.Name = pay.PayloadUUID;
            this.Text = pay.PayloadDisplayName;

            tnc.PageDescriptor = "";
            tnc.AssociatedNode = this;
            tnc.AmountOfPossibleChildren = 0;
            tnc.Payload = pay;

            // UpdateNode and the populate fallback read the payload back from Tag, so Tag must
            // stay a TreeViewNodeContext holding an MDMPayload.
            this.Tag = tnc;

            #endregion Default Tree View Node Settings
        }

        #endregion Constructors

        #region Methods

        public override void CreateNewNode(TreeView tree)
        {
            // With a root selected, the node becomes its child; with any deeper node selected, it
            // becomes that node's sibling. The tree must have a selection, because SelectedNode is
            // dereferenced.
            if (tree.SelectedNode.ParentNode == null)
            {
                tree.SelectedNode.Items.Add(this);
            }
            else
            {
                tree.SelectedNode.ParentNode.Items.Add(this);
            }

            this.OnNodeCreated(new EventArgs());
        }

        public override void RemoveNode()
        {
            // An empty Name means there is no payload key, so nothing is sent and NodeRemoved is
            // never raised.
            if (!String.IsNullOrEmpty(this.Name))
            {
                // The handler is attached per call and detached in pes_RemovePayloadCompleted, so
                // repeated calls on this node don't pile up subscriptions that would raise the
                // event more than once.
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }

        public override void UpdateNode()
        {
            // Sends the payload object taken from Tag; a Tag of any other type throws at the
            // casts.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((MDMPayload)((TreeViewNodeContext)this.Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            MEGetPayloadListCompletedEventArgs re;
            // On success the result is passed through. On failure the args get a one-element array
            // holding null, and the error is carried along for the subscriber to check.
            if (e.Error == null)
            {
                re = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                re = new MEGetPayloadListCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            this.OnNodeListGathered(re);
        }

        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs re;
            if (e.Error == null)
            {
                re = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                re = new MERemovePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            this.OnNodeRemoved(re);
        }

        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs re;
            if (e.Error == null)
            {
                re = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                re = new MEUpdatePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            this.OnNodeUpdated(re);
        }

        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            MEGetPayloadCompletedEventArgs re = null;
            // There are three outcomes. A payload from the service is passed on. A null result
            // with no error falls back to this node's own payload from Tag, so a UUID the service
            // returns nothing for still populates with its defaults. An error gives a null entry.
            try
            {
                if (e.Result != null)
                {
                    re = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    MDMPayload pay = (MDMPayload)((TreeViewNodeContext)this.Tag).Payload;

                    re = new MEGetPayloadCompletedEventArgs(new object[] { pay }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    re = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                // Reading e.Result throws when the call failed or was cancelled, so this path
                // repeats the same fallback: the local payload when there is no error, or a null
                // entry when there is one.
                if (e.Error == null)
                {
                    MDMPayload pay = (MDMPayload)((TreeViewNodeContext)this.Tag).Payload;

                    re = new MEGetPayloadCompletedEventArgs(new object[] { pay }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    re = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }

            // NodePopoulated is raised once per completion, whichever branch built the args.
            this.OnNodePopulated(re);
        }

        #endregion Methods
    }
}
