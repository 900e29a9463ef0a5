/*
 * Builds a tree node for an iOS restrictions (application access) payload and keeps it in step
 * with the restrictions web service. The constructor fills a payload with mostly permissive
 * defaults and keys it by a fresh UUID that also becomes the node Name. It stores the payload in
 * Tag through a TreeViewNodeContext. Remove, populate, update and list each attach a handler to
 * the shared static client and start an async call. The handler detaches itself, repackages the
 * outcome as ME event args with a one-element result array, and raises the matching node event.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.RestrictionsService;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    // This class is the custom created node representation for Restrictions that inherits from the base overridden node
    public class RestrictionsTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// One client serves all restrictions nodes, created lazily by the first constructor.
        /// </summary>
        static MERestrictionsServiceClient PES;

        public RestrictionsTreeViewNode()
        {
            // Set the icon for this node
            IconSource = new BitmapImage(new Uri("Icons/Restrictions.png", UriKind.Relative)) as System.Windows.Media.ImageSource;

            //Make sure that the service client is created and points at the iOS endpoint
            if (PES == null)
            {
                // Host.Source is the address the Silverlight application was loaded from, so the
                // client is derived from the hosting site.
                PES = ServiceClientNegotiator.GetRestrictionsServiceClient(System.Windows.Application.Current.Host.Source);
                PES.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(PES.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }
            

            // Create a generic node context object and set the payload of the object to the payload created below
            TreeViewNodeContext context = new TreeViewNodeContext();

            //Now create the concrete Payload object
            RestrictionsService.RestrictionsPayload Payload = new RestrictionsService.RestrictionsPayload();
            //Set the properties of the payload
            Payload.PayloadDisplayName = "New Restrictions";
            // Name is set from this value below, and it is the key passed to GetPayloadAsync and
            // RemovePayloadAsync.
            Payload.PayloadUUID = Guid.NewGuid().ToString();
            Payload.PayloadDescription = "";
            Payload.PayloadOrganization = "";
            Payload.PayloadType = "com.apple.applicationaccess";
            Payload.PayloadVersion = 1;
            // For example, a UUID of "abc" yields "com.apple.applicationaccess-abc".
            Payload.PayloadIdentifier = Payload.PayloadType + "-" + Payload.PayloadUUID;

            // Defaults allow every feature. ForceEncryptedBackup and SafariAllowPopups are the
            // only settings that start off.
            Payload.AllowAppInstallation = (MPEBool)true;
            Payload.AllowGlobalBackgroundFetchWhenRoaming = (MPEBool)true;
            Payload.AllowVideoConferencing = (MPEBool)true;
            Payload.AllowCamera = (MPEBool)true;
            Payload.AllowAddingGameCenterFriends = (MPEBool)true;
            Payload.AllowYouTube = (MPEBool)true;
            Payload.AllowiTunes = (MPEBool)true;
            Payload.AllowSafari = (MPEBool)true;
            Payload.AllowScreenShot = (MPEBool)true;
            Payload.AllowExplicitContent = (MPEBool)true;
            Payload.ForceEncryptedBackup = (MPEBool)false;
            Payload.AllowMultiplayerGaming = (MPEBool)true;
            Payload.AllowInAppPurchases = (MPEBool)true;
            Payload.AllowVoiceDialing = (MPEBool)true;
            // Ratings start at AllowAll under the US region, and Safari starts out accepting
            // cookies always.
            Payload.RatingApps = (MPEEnum<RestrictionsPayload.AppRestrictionRating>)RestrictionsPayload.AppRestrictionRating.AllowAll;
            Payload.RatingRegion = (MPEEnum<RestrictionsPayload.Region>)RestrictionsPayload.Region.US;
            Payload.RatingMovies = (MPEEnum<RestrictionsPayload.MovieRestrictionRating>)RestrictionsPayload.MovieRestrictionRating.AllowAll;
            Payload.RatingTVShows = (MPEEnum<RestrictionsPayload.TVRestrictionRating>)RestrictionsPayload.TVRestrictionRating.AllowAll;
            Payload.SafariAcceptCookies = (MPEEnum<RestrictionsPayload.AcceptCookies>)RestrictionsPayload.AcceptCookies.Always;
            Payload.SafariAllowAutoFill = (MPEBool)true;
            Payload.SafariAllowJavaScript = (MPEBool)true;
            Payload.SafariAllowPopups = (MPEBool)false;
            Payload.SafariForceFraudWarning = (MPEBool)true;

            // Required Settings
            Name = Payload.PayloadUUID;
            Text = Payload.PayloadDisplayName;
            context.PageDescriptor = "";
            context.AssociatedNode = this;
            context.AmountOfPossibleChildren = 0;
            // The payload is stored only here, and later reads of it go through Tag.
            context.Payload = Payload;

            //Set the tag of this node to the context for reference later
            Tag = context;
        }


        public override void CreateNewNode(TreeView tree)
        {

            // With a top-level node selected, the new node becomes its child. With one of that
            // node's children selected, the new node is added beside it under the same parent.
            // tree.SelectedNode must not be null.
            if (tree.SelectedNode.ParentNode == null)
            {
                ((TreeView)tree).SelectedNode.Items.Add(this);
            }
            else
            {
                ((TreeView)tree).SelectedNode.ParentNode.Items.Add(this);
            }

            // Listeners are told only after the node has been inserted into the tree.
            OnNodeCreated(new EventArgs());

        }

        public override void RemoveNode()
        {
            // An empty Name means there is no service key, so nothing is sent and OnNodeRemoved
            // never fires.
            if(!String.IsNullOrEmpty(Name))
            {
                PES.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                PES.RemovePayloadAsync(Name, this);
            }
        }

        public override void PopulateNode()
        {
            // As in RemoveNode, a node without a key starts no fetch and raises no populated
            // event.
            if (!String.IsNullOrEmpty(Name))
            {
                PES.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                PES.GetPayloadAsync(Name, this);
            }
        }

        public override void UpdateNode()
        {
            // Without a context in Tag there is no payload to send.
            if (Tag != null)
            {
                PES.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                PES.UpdatePayloadAsync((RestrictionsService.RestrictionsPayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {
            // The list call takes no key, so it runs for any node, even one that was never saved.
            PES.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            PES.GetPayloadListAsync();
        }




        #region Event Handling Code
        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            // The handler detaches first so the shared client does not call this node again on a
            // later list request.
            PES.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // The generated Result getter throws when Error is set, so an empty slot takes its
                // place and callers must check Error.
                Object[] result = new object[1];
                args = new MEGetPayloadListCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(args);
        }

        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!Object.ReferenceEquals(e.UserState, this)) return;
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
            if (!Object.ReferenceEquals(e.UserState, this)) return;
            PES.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
            MEUpdatePayloadCompletedEventArgs args;
            
            if (e.Error == null)
            {
                // On success, the int result from the service is boxed into the first slot.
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
            if (!Object.ReferenceEquals(e.UserState, this)) return;
            PES.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            MEGetPayloadCompletedEventArgs args = null;

            try
            {
                // Reading Result throws on error or cancellation, which moves control to the
                // catch. A null result with no error means the service returned nothing for this
                // UUID.
                if (e.Result != null)
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    // Falls back to the constructor defaults, or to whatever edits the payload in
                    // Tag now holds.
                    RestrictionsService.RestrictionsPayload payload = ((RestrictionsService.RestrictionsPayload)((TreeViewNodeContext)Tag).Payload);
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
                // A cancelled call arrives here with Error still null, so it also gets the local
                // payload rather than an empty slot.
                if (e.Error == null)
                {
                    RestrictionsService.RestrictionsPayload payload = ((RestrictionsService.RestrictionsPayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    Object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }

            }

            // Every branch assigns args, so populate listeners get an event whenever the handler
            // runs.
            OnNodePopulated(args);
        }
        #endregion
    }
}
