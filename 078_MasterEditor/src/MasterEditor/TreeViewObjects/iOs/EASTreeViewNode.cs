/*
 * Models one Exchange ActiveSync account payload as a leaf tree node and forwards its lifecycle
 * operations to a remote service through one static client. Construction fills Tag with a
 * TreeViewNodeContext holding a fresh payload. That payload's UUID also becomes the node's Name,
 * the key used by load and remove. Each operation attaches a completion handler and fires the
 * asynchronous call. The handler detaches itself before converting the service result into the
 * editor's event-args and raising the corresponding base event, passing errors along inside those
 * arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MasterEditor.EASService;
using ComponentArt.Silverlight.UI.Navigation;
using MasterPolicyEditorLib;
using System.Windows.Media.Imaging;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class EASTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Static, so all EAS nodes share a single client; handlers are added per request and
        /// removed in their own completion method.
        /// </summary>
        private static MEEASServiceClient pes;

        public EASTreeViewNode()
            : base()
        {
            base.IconSource = new BitmapImage(new Uri("Icons/EAS.png", UriKind.Relative));

            // Created lazily by the first node; its endpoint address is rewritten once for the iOS
            // platform and reused by every later node.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetEASServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }
            
            TreeViewNodeContext tagContents = new TreeViewNodeContext();

            EASPayload payload = new EASPayload();

            // Setup MDM defaults
            payload.PayloadDisplayName = "New EAS";

            // The generated UUID serves as both the service key, through Name, and the suffix of
            // PayloadIdentifier.
            payload.PayloadUUID = Guid.NewGuid().ToString();

            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.eas.account";
            payload.PayloadVersion = 1;
            // For example, UUID string U yields the identifier com.apple.eas.account-U.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            payload.CertificateName = new MPEString();
            payload.CertificatePassword = new MPEString();
            // Certificate data starts as an empty array and the other settings as empty wrapper
            // objects, so no field of a new payload is null.
            payload.CertificateRawData = new byte[0];
            payload.EmailAddress = new MPEString();
            payload.Host = new MPEString();
            payload.MailNumberOfPastDaysToSync = new MPEEnum<EASPayload.SyncDays>();
            payload.Password = new MPEString();
            payload.SSL = new MPEBool();
            payload.UserName = new MPEString();
            payload.IncCredentialPassphrase = new MPEBool();

            // Setup node defaults
            this.Name = payload.PayloadUUID;
            this.Text = payload.PayloadDisplayName;

            tagContents.PageDescriptor = "";
            tagContents.AssociatedNode = this;
            tagContents.AmountOfPossibleChildren = 0;
            // The context links the payload back to this node; UpdateNode and the populate
            // fallback both read the payload from here.
            tagContents.Payload = payload;

            this.Tag = tagContents;
        }

        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            // SelectedNode must be set. With the root selected the node becomes its child;
            // otherwise it is added as a sibling of the selection.
            if (tree.SelectedNode.ParentNode == null) // Root node
            {
                tree.SelectedNode.Items.Add(this);
            }
            else
            {
                tree.SelectedNode.ParentNode.Items.Add(this); // Sibling
            }
            OnNodeCreated(new EventArgs());
        }

        public override void RemoveNode()
        {
            // Without a Name there is no key, so nothing is sent and NodeRemoved is never raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        public override void PopulateNode()
        {
            // An empty Name skips the load entirely, so NodePopulated is not raised for this node.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }

        public override void UpdateNode()
        {
            if (this.Tag != null)
            {
                // The handler is attached before the call starts so it is in place when the
                // completion is raised.
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                TreeViewNodeContext tag = (TreeViewNodeContext)this.Tag;
                EASPayload payload = (EASPayload)tag.Payload;
                pes.UpdatePayloadAsync(payload, this);
            }
        }

        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        private void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            // A new delegate for the same method and instance equals the one added, so this
            // detaches it and the next request starts with a single handler.
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            MEGetPayloadListCompletedEventArgs newEventArgs;

            if (e.Error == null)
            {
                newEventArgs = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // A failed call is reported with a single null slot and the error, matching the
                // array shape of a successful result.
                object[] empty = new object[1];
                newEventArgs = new MEGetPayloadListCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(newEventArgs);
        }

        private void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs newEventArgs;

            if (e.Error == null)
            {
                newEventArgs = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] empty = new object[1];
                newEventArgs = new MERemovePayloadCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(newEventArgs);
        }

        private void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs newEventArgs;

            if (e.Error == null)
            {
                newEventArgs = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] empty = new object[1];
                newEventArgs = new MEUpdatePayloadCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(newEventArgs);
        }

        private void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            MEGetPayloadCompletedEventArgs newEventArgs = null;

            try
            {
                // Accessing e.Result can throw when the call failed or was cancelled; that case
                // lands in the catch, which repeats the same fallback.
                if (e.Result != null)
                {
                    newEventArgs = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    // Pulling data from tag (since no node with that name existed)
                    if (e.Error == null)
                    {
                        // With no stored payload and no error, the unsaved local payload from Tag
                        // is reported instead of nothing.
                        TreeViewNodeContext tag = (TreeViewNodeContext)this.Tag;
                        EASPayload data = (EASPayload)tag.Payload;
                        newEventArgs = new MEGetPayloadCompletedEventArgs(new object[] { data }, e.Error, e.Cancelled, e.UserState);
                    }
                    else
                    {
                        object[] empty = new object[1];
                        newEventArgs = new MEGetPayloadCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
                    }
                }
            }
            catch (Exception)
            {
                // Pulling data from tag (since no node with that name existed)
                if (e.Error == null)
                {
                    TreeViewNodeContext tag = (TreeViewNodeContext)this.Tag;
                    EASPayload data = (EASPayload)tag.Payload;
                    newEventArgs = new MEGetPayloadCompletedEventArgs(new object[] { data }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] empty = new object[1];
                    newEventArgs = new MEGetPayloadCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
                }
            }

            // Listeners receive the server payload, the local default, or null alongside the
            // error.
            OnNodePopulated(newEventArgs);
        }
    }
}
