/*
 * Builds a tree node for a contacts-server (CardDAV) account payload and routes its remote load,
 * save, list and remove calls through a single static service client. The constructor seeds a
 * payload with account defaults and keeps it in a TreeViewNodeContext stored in Tag. Each request
 * method attaches its completion handler immediately before the asynchronous call. Every handler
 * detaches itself, then re-wraps the result or error into the editor's event args and raises the
 * base-class event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class CardDAVTreeViewNode : MasterEditorTreeViewNode
    {

        /// <summary>
        /// Created once, by the first instance, and shared by all CardDAV nodes afterwards.
        /// </summary>
        static MasterEditor.CardDAVService.MECardDavServiceClient pes;

        public CardDAVTreeViewNode()
            : base()
        {
            base.IconSource = new BitmapImage(new Uri("Icons/CardDav.png", UriKind.Relative));

            // Only the first construction negotiates the client and retargets its endpoint for the
            // iOs platform. Later nodes skip this step.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetCardDavServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }

            TreeViewNodeContext tvnc = new TreeViewNodeContext();
            MasterEditor.CardDAVService.CardDAVPayload newPayload = new MasterEditor.CardDAVService.CardDAVPayload();

            newPayload.PayloadDisplayName = "New CardDAV";
            // This GUID text is reused as the node's Name and so serves as the service key for
            // fetch and removal.
            newPayload.PayloadUUID = System.Guid.NewGuid().ToString();
            newPayload.PayloadDescription = "";
            newPayload.PayloadOrganization = "";
            newPayload.PayloadType = "com.apple.carddav.account";
            newPayload.PayloadVersion = 1;
            // Combines type and UUID with a hyphen, giving "com.apple.carddav.account-" followed
            // by the GUID text.
            newPayload.PayloadIdentifier = newPayload.PayloadType + "-" + newPayload.PayloadUUID;

            //payload visible values
            newPayload.CardDAVAccountDescription = new MasterPolicyEditorLib.MPEString();
            newPayload.CardDAVHostName = new MasterPolicyEditorLib.MPEString();
            newPayload.CardDAVPassword = new MasterPolicyEditorLib.MPEString();
            // Port 8443 and SSL switched on are the only non-empty account defaults. Host,
            // credentials, principal URL and description start as empty wrappers.
            newPayload.CardDAVPort = new MasterPolicyEditorLib.MPEInt(8443);
            newPayload.CardDAVPrincipalURL = new MasterPolicyEditorLib.MPEString();
            newPayload.CardDAVUsername = new MasterPolicyEditorLib.MPEString();
            newPayload.CardDAVUseSSL = new MasterPolicyEditorLib.MPEBool(true);


            // Name holds the UUID used for service calls. Text shows "New CardDAV" in the tree.
            base.Name = newPayload.PayloadUUID;
            base.Text = newPayload.PayloadDisplayName;
            tvnc.PageDescriptor = "";
            tvnc.AssociatedNode = this;
            // No children are allowed under this node. Tag holds the context from which UpdateNode
            // and the populate handler read the payload back.
            tvnc.AmountOfPossibleChildren = 0;
            tvnc.Payload = newPayload;
            this.Tag = tvnc;
        }

        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            // If the selection is a root node, the new node goes beneath it. Otherwise the new
            // node joins the selection's parent, next to the selection.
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

        public override void RemoveNode()
        {
            // An empty Name means there is no server key, so removal is skipped and no event
            // follows.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<MasterEditor.CardDAVService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        public override void PopulateNode()
        {

            // Population depends on Name in the same way. Without it, NodePopulated never fires.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<MasterEditor.CardDAVService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }

        }

        public override void UpdateNode()
        {

            // Sends the payload from the context, so edits made to that object before this call
            // are what get saved.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<MasterEditor.CardDAVService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((MasterEditor.CardDAVService.CardDAVPayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {


            // Works regardless of Name, so it can be used to list all stored CardDAV payloads.
            pes.GetPayloadListCompleted += new EventHandler<MasterEditor.CardDAVService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();

        }

        void pes_GetPayloadListCompleted(object sender, MasterEditor.CardDAVService.GetPayloadListCompletedEventArgs e)
        {
            // Detaching here pairs with the attach in GetNodeList. Delegate equality matches on
            // target and method, so each call leaves no extra handler behind.
            pes.GetPayloadListCompleted -= new EventHandler<MasterEditor.CardDAVService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            MEGetPayloadListCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // A failure yields a single null result alongside the error, preserving the
                // one-element layout used on success.
                object[] result = new object[1];
                args = new MEGetPayloadListCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(args);
        }

        void pes_RemovePayloadCompleted(object sender, MasterEditor.CardDAVService.RemovePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.RemovePayloadCompleted -= new EventHandler<MasterEditor.CardDAVService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] result = new object[1];
                args = new MERemovePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(args);
        }

        void pes_UpdatePayloadCompleted(object sender, MasterEditor.CardDAVService.UpdatePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.UpdatePayloadCompleted -= new EventHandler<MasterEditor.CardDAVService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] result = new object[1];
                args = new MEUpdatePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(args);
        }

        void pes_GetPayloadCompleted(object sender, MasterEditor.CardDAVService.GetPayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.GetPayloadCompleted -= new EventHandler<MasterEditor.CardDAVService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            
            MEGetPayloadCompletedEventArgs args = null;

            try
            {
                // Accessing e.Result throws if the call failed or was cancelled. The catch then
                // repeats the Error test to choose a result.
                if (e.Result != null)
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    // No payload came back and there was no error. This covers a node not yet
                    // stored, which is populated from its own defaults.
                    var payload = ((MasterEditor.CardDAVService.CardDAVPayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                // For instance, a cancellation without an Error reaches here and returns the local
                // payload.
                if (e.Error == null)
                {
                    var payload = ((MasterEditor.CardDAVService.CardDAVPayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }
            }

            // args is set on every path, so NodePopulated always carries either a payload or an
            // error.
            OnNodePopulated(args);
        }
    }
}
