/*
 * Represents one Android device-options policy as a tree node and relays its load, save, remove
 * and list requests to a WCF service client shared by every instance. The constructor builds a
 * default payload, names the node by that payload's UUID and keeps both in a TreeViewNodeContext
 * stored in Tag. Each request subscribes a completion handler just before its asynchronous call.
 * The handler detaches itself, wraps the service result in the editor's own event-args type and
 * raises the matching base-class notification.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.AndroidDeviceOptionsService;
using MasterPolicyEditorLib;


namespace MasterEditor.TreeViewObjects.Android
{
    public class AndroidDeviceOptionsTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Static, so one client and one set of completion events serve all nodes; the first
        /// constructor creates it and later nodes reuse it.
        /// </summary>
        static ME_AndroidDeviceOptionsServiceClient pes;

        public AndroidDeviceOptionsTreeViewNode()
            : base()
        {

            IconSource = new BitmapImage(new Uri("Icons/AndroidDeviceOptions.png", UriKind.Relative));

            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetAndroidDeviceOptionsServiceClient(Application.Current.Host.Source);
                // The endpoint address is rewritten for the Android platform once, when the client
                // is first made.
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.Android);
            }

            TreeViewNodeContext context = new TreeViewNodeContext();
            AndroidDeviceOptionsPayload pl = new AndroidDeviceOptionsPayload();

            pl.PayloadDisplayName = "New Device Options"; // REMEMBER - THIS MUST HAVE A NAME I USE THIS TO SAVE IN ATS
            // A new GUID for each node keeps payloads distinct. It is also the node's Name, the
            // server key for get and remove, and the key the editor page uses to find and rename
            // the node.
            pl.PayloadUUID = Guid.NewGuid().ToString();
            pl.PayloadDescription = "";
            pl.PayloadOrganization = "";
            pl.PayloadType = "com.android.deviceoptions";
            pl.PayloadVersion = 1;
            // For example, the identifier becomes "com.android.deviceoptions-" followed by the
            // GUID text.
            pl.PayloadIdentifier = pl.PayloadType + "-" + pl.PayloadUUID;

            // New policies start with both device settings at zero.
            pl.EncryptionLevel = new MPEInt(0);
            pl.DisableCamera = new MPEInt(0);

            Name = pl.PayloadUUID;
            Text = pl.PayloadDisplayName;
            context.PageDescriptor = "";
            context.AssociatedNode = this;
            context.AmountOfPossibleChildren = 0;

            context.Payload = pl;

            Tag = context; // This is what we use for actual Node Context
        }

        public override void CreateNewNode(TreeView tree)
        {
            // When the selected node is a root, the new node becomes its child; otherwise it is
            // added beside the selection, under the same parent.
            if (tree.SelectedNode.ParentNode == null)
            {
                tree.SelectedNode.Items.Add(this);
            }
            else
            {
                tree.SelectedNode.ParentNode.Items.Add(this);
            }
            // The notification is raised only after the node is in the tree.
            OnNodeCreated(new EventArgs());
        }

        public override void RemoveNode()
        {
            // A node with no Name has no server key, so nothing is sent and OnNodeRemoved is never
            // raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                // Subscribing for each call and detaching in the handler means one subscription
                // serves exactly one completion.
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
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                // Sends the payload held in the Tag context; without a Tag nothing is sent and
                // OnNodeUpdated is not raised.
                pes.UpdatePayloadAsync((AndroidDeviceOptionsPayload)((TreeViewNodeContext)this.Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {
            // Unlike the other requests, this one has no guard, so it can run on a node that was
            // never loaded.
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }


        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs mpec; // Wrapped to be converted into the generic type
            if (e.Error == null)
            {
                // On success the single result slot holds the service's list. On failure it is a
                // one-element array holding null, with Error passed along so listeners can tell
                // the cases apart.
                mpec = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                mpec = new MEGetPayloadListCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }
            OnNodeListGathered(mpec); // Invoke the AfterTreeViewNodeListGathered Method in TreeViewObjectManager
        }

        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs mpec;
            if (e.Error == null)
            {
                // The same wrapping is used for remove and update: the result on success,
                // otherwise a null slot plus the error.
                mpec = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                mpec = new MERemovePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }
            OnNodeRemoved(mpec);
        }

        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs mpec;
            if (e.Error == null)
            {
                mpec = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                mpec = new MEUpdatePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }
            OnNodeUpdated(mpec);
        }

        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            // Replies for other nodes sharing the client are ignored; this node waits for its own.
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }
            pes.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            // Wrapped to be converted into the generic type
            MEGetPayloadCompletedEventArgs mpec = null;

            // Reading Result on generated async event args throws when the call failed or was
            // cancelled, so that read sits inside the try.
            try
            {
                if (e.Result != null)
                {
                    mpec = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    // A successful call that returned nothing falls back to the node's own
                    // payload, so a node that was never saved still opens with its default values.
                    AndroidDeviceOptionsPayload epc = (AndroidDeviceOptionsPayload)((TreeViewNodeContext)Tag).Payload;
                    mpec = new MEGetPayloadCompletedEventArgs(new object[] { epc }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    mpec = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception) // Used to throw an exception if there is no data to gather. Should reference the saved object the UI is referencing.
            {
                // Nothing came back so we should at that point assume that there is no data to gather and we use the Tag context from the node
                if (e.Error == null)
                {
                    // Reached mainly when Result threw. A cancelled call without an error also
                    // falls back to the local payload, while a real error gives a null slot.
                    AndroidDeviceOptionsPayload epc = (AndroidDeviceOptionsPayload)((TreeViewNodeContext)Tag).Payload;
                    mpec = new MEGetPayloadCompletedEventArgs(new object[] { epc }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    mpec = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }
            // Raised on every path, so listeners are told of the outcome even after a failure.
            OnNodePopulated(mpec); // Invoke the AfterTreeViewNodePopulated Method in TreeViewObjectManager
        }

    }
}
