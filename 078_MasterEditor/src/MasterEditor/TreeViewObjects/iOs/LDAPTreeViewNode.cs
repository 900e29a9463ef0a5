/*
 * Represents one LDAP account payload as a tree node and relays its create, load, save, delete and
 * list operations to a remote service. The constructor builds a default payload and stores it in
 * Tag, wrapped in a TreeViewNodeContext. The node's Name holds the payload UUID and is the key
 * sent to the service. Each public operation subscribes a private completion handler on the shared
 * static client and starts an asynchronous call. That handler unsubscribes itself, wraps the
 * result in the editor's own event-args type and raises the matching base-class event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.LDAPService;
using System.Windows.Media.Imaging;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class LDAPTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Static, so every LDAP node shares one client and one endpoint; each operation adds its
        /// handler just before the call and the handler removes itself when the completion fires.
        /// </summary>
        private static MELDAPServiceClient pes;

        public LDAPTreeViewNode()
            : base()
        {
            base.IconSource = new BitmapImage(new Uri("Icons/LDAP.png", UriKind.Relative));

            // Only the first constructed node creates the client; later nodes reuse it with the
            // endpoint already adjusted for the iOS platform.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetLDAPServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }
            
            TreeViewNodeContext tagContents = new TreeViewNodeContext();

            LDAPPayload payload = new LDAPPayload();

            // Setup MDM defaults
            payload.PayloadDisplayName = "New LDAP";

            // The UUID doubles as the node's Name below, so it is both the key the service uses
            // for load and remove and the suffix of the identifier.
            payload.PayloadUUID = Guid.NewGuid().ToString();

            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.ldap.account";
            payload.PayloadVersion = 1;
            // For example, type com.apple.ldap.account and UUID string G give the identifier
            // com.apple.ldap.account-G.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            // Each account field starts as an empty wrapper object rather than null, and the
            // search settings start as an empty collection.
            payload.LDAPAccountDescription = new MPEString();
            payload.LDAPAccountHostName = new MPEString();
            payload.LDAPAccountPassword = new MPEString();
            payload.LDAPAccountUsername = new MPEString();
            payload.LDAPAccountUseSSL = new MPEBool();
            payload.LDAPSearchSettings = new ObservableCollection<LDAPPayload.LDAPSearchSetting>();

            // Setup node defaults
            this.Name = payload.PayloadUUID;
            this.Text = payload.PayloadDisplayName;

            tagContents.PageDescriptor = "";
            tagContents.AssociatedNode = this;
            // Zero marks this node as a leaf that allows no child entries.
            tagContents.AmountOfPossibleChildren = 0;
            tagContents.Payload = payload;

            this.Tag = tagContents;
        }

        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            // Requires a selected node. Selecting the root adds the new node beneath it; selecting
            // any other node adds it next to that node under the same parent.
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
            // A node with no Name has no key to remove, so no call is made and no NodeRemoved
            // event is raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }

        public override void UpdateNode()
        {
            // Sends the whole payload held in Tag, including any edits made to it since
            // construction or loading.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                TreeViewNodeContext tag = (TreeViewNodeContext)this.Tag;
                LDAPPayload payload = (LDAPPayload)tag.Payload;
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
            // Removing a freshly created delegate works because delegates to the same method on
            // the same instance compare equal.
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            MEGetPayloadListCompletedEventArgs newEventArgs;

            if (e.Error == null)
            {
                newEventArgs = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // On failure the handler still passes a one-element array holding null alongside
                // the error, so the wrapped arguments keep the same shape as a success.
                object[] empty = new object[1];
                newEventArgs = new MEGetPayloadListCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(newEventArgs);
        }

        private void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this))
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
            if (!ReferenceEquals(e.UserState, this))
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
            if (!ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            MEGetPayloadCompletedEventArgs newEventArgs = null;

            try
            {
                // Reading e.Result may throw, for example when the call failed; the catch below
                // then applies the same fallback as a null result.
                if (e.Result != null)
                {
                    newEventArgs = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    // Pulling data from tag (since no node with that name existed)
                    if (e.Error == null)
                    {
                        // A node created in the editor but never saved still gets its locally
                        // built default payload, so populating it shows those defaults.
                        TreeViewNodeContext tag = (TreeViewNodeContext)this.Tag;
                        LDAPPayload data = (LDAPPayload)tag.Payload;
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
                    LDAPPayload data = (LDAPPayload)tag.Payload;
                    newEventArgs = new MEGetPayloadCompletedEventArgs(new object[] { data }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] empty = new object[1];
                    newEventArgs = new MEGetPayloadCompletedEventArgs(empty, e.Error, e.Cancelled, e.UserState);
                }
            }

            // Listeners receive the server payload, the local payload, or a null entry together
            // with the error.
            OnNodePopulated(newEventArgs);
        }
    }
}
