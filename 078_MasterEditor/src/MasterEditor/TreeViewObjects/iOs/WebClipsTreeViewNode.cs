/*
 * Builds a tree node for a managed web-clip payload and keeps its server copy in step through one
 * shared service client. The constructor creates a fresh payload keyed by a new UUID and stores it
 * in Tag. Name holds that UUID and is the key for every later fetch and remove. Each public
 * operation subscribes a completion handler and starts an async call. The handler unsubscribes
 * itself, wraps the result in ME event args and raises the matching node event.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.WebClipsService;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    // This class is the custom created node representation for Web Clips that inherits from the base overridden node
    public class WebClipsTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Static, so every web-clip node shares one client, and only the first constructor call
        /// builds it; each call passes its node as userState, so a node handles only its own replies.
        /// </summary>
        static MEWebClipsServiceClient PES;

        public WebClipsTreeViewNode()
        {
            // Set the icon for this node
            IconSource = new BitmapImage(new Uri("Icons/WebClips.png", UriKind.Relative)) as System.Windows.Media.ImageSource;

            //Make sure that the service client is created and points at the iOS endpoint
            if (PES == null)
            {
                PES = ServiceClientNegotiator.GetWebClipsServiceClient(System.Windows.Application.Current.Host.Source);
                // The address is re-pointed at the iOS endpoint once, at the same time the client
                // is created.
                PES.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(PES.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }

            // Create a generic node context object and set the payload of the object to the payload created below
            TreeViewNodeContext context = new TreeViewNodeContext();

            //Now create the concrete Payload object
            WebClipsService.WebClipsPayload Payload = new WebClipsService.WebClipsPayload();
            //Set the properties of the payload
            Payload.PayloadDisplayName = "New Web Clip";
            // The UUID becomes the node Name below, so each new node gets its own service key.
            Payload.PayloadUUID = Guid.NewGuid().ToString();
            Payload.PayloadDescription = "";
            Payload.PayloadOrganization = "";
            Payload.PayloadType = "com.apple.webClip.managed";
            Payload.PayloadVersion = 1;
            // For example, a UUID of "abc" gives the identifier "com.apple.webClip.managed-abc".
            Payload.PayloadIdentifier = Payload.PayloadType + "-" + Payload.PayloadUUID;
            // Settings start as new empty wrappers and an empty icon array, not as null.
            Payload.FullScreen = new MPEBool();
            Payload.Icon = new byte[0];
            Payload.IsRemovable = new MPEBool();
            Payload.Label = new MPEString();
            Payload.Precomposed = new MPEBool();
            Payload.URL = new MPEString();

            // Required Settings
            Name = Payload.PayloadUUID;
            Text = Payload.PayloadDisplayName;
            context.PageDescriptor = "";
            context.AssociatedNode = this;
            context.AmountOfPossibleChildren = 0;
            // UpdateNode and the populate handler read this payload back by casting Tag to
            // TreeViewNodeContext.
            context.Payload = Payload;

            //Set the tag of this node to the context for reference later
            Tag = context;
        }


        /// <summary>
        /// A node must be selected in the tree. If the selection is top-level, the new node becomes
        /// its child; if it sits deeper, the new node becomes its sibling under the same parent.
        /// </summary>
        public override void CreateNewNode(TreeView tree)
        {

            if (tree.SelectedNode.ParentNode == null)
            {
                ((TreeView)tree).SelectedNode.Items.Add(this);
            }
            else
            {
                ((TreeView)tree).SelectedNode.ParentNode.Items.Add(this);
            }

            // Raised only after the node has been added to the tree.
            OnNodeCreated(new EventArgs());

        }

        public override void RemoveNode()
        {
            // Name is the payload UUID, so a node without one has nothing to remove, and no
            // removed event is raised.
            if (!String.IsNullOrEmpty(Name))
            {
                PES.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                PES.RemovePayloadAsync(Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                PES.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                PES.GetPayloadAsync(Name, this);
            }
        }

        public override void UpdateNode()
        {
            if (Tag != null)
            {
                PES.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                // Sends the payload held in Tag, including any edits made to it since it was
                // created or populated.
                PES.UpdatePayloadAsync((WebClipsService.WebClipsPayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {
            PES.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            PES.GetPayloadListAsync();
        }




        #region Event Handling Code
        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal. Without this step, the next list call would run this handler twice.
            PES.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // On error the Result property would throw, so a one-slot null array keeps the
                // args shape and the error is passed on in e.Error.
                Object[] result = new object[1];
                args = new MEGetPayloadListCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(args);
        }

        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            PES.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
            MERemovePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                Object[] result = new object[1];
                args = new MERemovePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(args);
        }

        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            PES.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
            MEUpdatePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                Object[] result = new object[1];
                args = new MEUpdatePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(args);
        }

        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            PES.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            MEGetPayloadCompletedEventArgs args = null;

            try
            {
                // Reading e.Result throws when the call failed or was cancelled, which sends
                // control to the catch block.
                if (e.Result != null)
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    // With no stored payload and no error, the node's own payload is used so the
                    // editor still has something to show.
                    WebClipsService.WebClipsPayload payload = ((WebClipsService.WebClipsPayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    Object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                // A cancelled call leaves Error null while Result throws, so it lands here and
                // also falls back to the local payload.
                if (e.Error == null)
                {
                    WebClipsService.WebClipsPayload payload = ((WebClipsService.WebClipsPayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    Object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }

            }

            // Every branch assigns args before the populated event is raised.
            OnNodePopulated(args);
        }
        #endregion
    }
}
