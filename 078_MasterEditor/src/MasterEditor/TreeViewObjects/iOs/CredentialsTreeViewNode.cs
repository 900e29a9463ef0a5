/*
 * Makes an editor tree node for a certificate-credential payload, starting with an empty
 * certificate and password, and drives its storage through a web-service client that all nodes of
 * this class share. The payload sits in a TreeViewNodeContext stored on Tag, and the node's Name
 * carries the payload UUID used as the storage key. Remove, populate, update and list each attach
 * a completion handler and fire an asynchronous call. Each handler unhooks itself, packs the
 * service outcome into an ME event-args object and raises the matching base-class event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.CredentialsService;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    /// <summary>
    /// Tree view node for the credentials payload
    /// </summary>
    public class CredentialsTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Represents the connection to the Credentials service
        /// </summary>
        static MECredentialsServiceClient pes;

        /// <summary>
        /// Name, Text and Tag all derive from the one payload built here, which fixes how the node
        /// and its payload are tied together for its lifetime.
        /// </summary>
        public CredentialsTreeViewNode()
        {
            //Set the icon
            this.IconSource = new BitmapImage(new Uri("Icons/Credentials.png", UriKind.Relative));

            //Setup the service connection
            if (pes == null)
            {
                // The shared client comes from the host page's source URI, with its endpoint
                // address swapped for ServiceClientNegotiator's DevicePlatformType.iOs address.
                // This happens only while the static field is still null.
                pes = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            //Setup a context object for the 
            //node to carry/mutate around and upate
            TreeViewNodeContext nodeContext = new TreeViewNodeContext();

            //Setup the payload object referenced 
            //in the node context above
            CredentialsPayload payload = new CredentialsPayload();
            payload.PayloadDisplayName = "New Credentials";
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.security.unknown";
            payload.PayloadVersion = 1;
            // This is built after PayloadType and PayloadUUID are set. The 26-character type, the
            // hyphen and the 36-character UUID give a 63-character identifier.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            // Certificate starts as a zero-length byte array rather than null, so code reading its
            // Length sees 0.
            payload.Certificate = (byte[])Array.CreateInstance(typeof(byte), 0);
            payload.Password = new MPEString();

            //Set the outer node's name identifier
            //to the new payload's UUID, as well as
            //set the text displayed to the payload's
            //display name
            this.Name = payload.PayloadUUID;
            // Name is the key for remove and load; Text just shows the display name copied at
            // construction.
            this.Text = payload.PayloadDisplayName;

            //Stuff the context and payload into the
            //node context object, and stuff that 
            //into the node's Tag property
            nodeContext.PageDescriptor = "";
            // The context refers back to this node and holds the payload object that UpdateNode
            // sends.
            nodeContext.AssociatedNode = this;
            nodeContext.AmountOfPossibleChildren = 0;
            nodeContext.Payload = payload;
            this.Tag = nodeContext;
        }

        /// <summary>
        /// Called when the node should be created
        /// </summary>
        /// <param name="tree">The tree to associate node with</param>
        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            // The tree must have a selection, or this throws. A parentless selection gets the node
            // as a child; any other selection gets it as a sibling.
            if (tree.SelectedNode.ParentNode == null)
                tree.SelectedNode.Items.Add(this);
            else
                tree.SelectedNode.ParentNode.Items.Add(this);

            //Invoke the NodeCreated object event handlers
            OnNodeCreated(new EventArgs());
            return;
        }
    
        /// <summary>
        /// Invokes the remove storage service method to asynchronously
        /// remove the payload that this node represents
        /// </summary>
        public override void RemoveNode()
        {
            // With an empty Name no delete is sent and NodeRemoved is never raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                // The handler is hooked onto the static client for this request only and unhooked
                // when the request completes.
                pes.RemovePayloadCompleted += 
                    new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }
        /// <summary>
        /// Invokes the get payload storage service method to asynchronously
        /// populate this node's payload with current data in
        /// in the actual storage container
        /// </summary>
        public override void PopulateNode()
        {
            // This is the same Name guard; the stored copy is fetched by UUID and comes back in
            // pes_GetPayloadCompleted.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new 
                    EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }
        /// <summary>
        /// Invokes the update storage service method to asynchronously
        /// update the payload in the actual storage container
        /// </summary>
        public override void UpdateNode()
        {
            // A Tag that is not a TreeViewNodeContext holding a CredentialsPayload makes these
            // casts throw InvalidCastException.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += 
                    new EventHandler<UpdatePayloadCompletedEventArgs>
                        (pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync
                    ((CredentialsPayload)((TreeViewNodeContext)this.Tag).Payload, this);
            }
        }
        /// <summary>
        /// Invokes the get payload list storage service method to asynchronously
        /// get the list of all the CredentialsPayload objects from
        /// the storage container
        /// </summary>
        public override void GetNodeList()
        {
            // There is no key and no guard, and the list arrives through this node's
            // NodeListGathered event.
            pes.GetPayloadListCompleted +=
                new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        /// <summary>
        /// The result, or null when Error is set, is placed as the only element of an object array.
        /// The error, cancel flag and user state are forwarded as received.
        /// </summary>
        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            pes.GetPayloadListCompleted -= 
                new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs eventToSend;

            //Determine if there are any exceptions
            if (e.Error == null)
            {
                eventToSend = new 
                    MEGetPayloadListCompletedEventArgs
                        (new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                eventToSend = new 
                    MEGetPayloadListCompletedEventArgs
                        (new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }
            
            //Invoke the NodeListGathered object event handlers
            OnNodeListGathered(eventToSend);
        }
        /// <summary>
        /// Delete completions are wrapped the same way, then NodeRemoved is raised.
        /// </summary>
        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this))
                return;

            //Remove the event handler once the operation is completed
            pes.RemovePayloadCompleted -= 
                new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            //Determine if there are any exceptions
            MERemovePayloadCompletedEventArgs eventToSend;
            if (e.Error == null)
            {
                eventToSend = new 
                    MERemovePayloadCompletedEventArgs
                        (new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                eventToSend = new 
                    MERemovePayloadCompletedEventArgs
                        (new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }
            
            //Invoke the NodeRemoved object event handlers
            OnNodeRemoved(eventToSend);
        }
        /// <summary>
        /// Save completions are wrapped the same way, then NodeUpdated is raised.
        /// </summary>
        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this))
                return;

            //Remove the event handler once the operation is completed
            pes.UpdatePayloadCompleted -= 
                new EventHandler<UpdatePayloadCompletedEventArgs>
                    (pes_UpdatePayloadCompleted);

            //Determine if there are any exceptions
            MEUpdatePayloadCompletedEventArgs eventToSend;
            if (e.Error == null)
            {
                eventToSend = new 
                    MEUpdatePayloadCompletedEventArgs
                        (new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                eventToSend = new 
                    MEUpdatePayloadCompletedEventArgs
                        (new object[] { null }, e.Error, e.Cancelled, e.UserState);
            }

            //Invoke the NodeUpdated object event handlers
            OnNodeUpdated(eventToSend);
        }
        /// <summary>
        /// A load reports the service copy when there is one, the node's own payload when the
        /// service sent back null without an error, and null when an error came back.
        /// </summary>
        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            // Replies to other nodes' requests on the shared client are left for those nodes.
            if (!ReferenceEquals(e.UserState, this))
                return;

            pes.GetPayloadCompleted -= 
                new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            //Determine if there are any exceptions
            MEGetPayloadCompletedEventArgs eventToSend = null;
            // Reading e.Result throws on a failed or cancelled call in generated WCF arguments.
            // The catch applies the same rule, falling back to the local payload when Error is
            // null.
            try
            {
                if (e.Result != null)
                {
                    eventToSend = new 
                        MEGetPayloadCompletedEventArgs
                            (new object[] { e.Result }, e.Error, 
                            e.Cancelled, e.UserState);
                }
                else
                {
                    if (e.Error == null)
                    {
                        // The fallback is the context's current payload object, so edits made
                        // before the load are what listeners receive.
                        CredentialsPayload t = (CredentialsPayload)((TreeViewNodeContext)Tag).Payload;
                        eventToSend = new 
                            MEGetPayloadCompletedEventArgs
                                (new object[] { t }, e.Error, e.Cancelled, e.UserState);
                    }
                    else
                    {
                        eventToSend = new 
                            MEGetPayloadCompletedEventArgs
                                (new object[] { null }, e.Error, e.Cancelled, e.UserState);
                    }
                }
            }
            catch (Exception)
            {
                if (e.Error == null)
                {
                    CredentialsPayload t = (CredentialsPayload)((TreeViewNodeContext)Tag).Payload;
                    eventToSend = new 
                        MEGetPayloadCompletedEventArgs
                            (new object[] { t }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    eventToSend = new 
                        MEGetPayloadCompletedEventArgs
                            (new object[] { null }, e.Error, e.Cancelled, e.UserState);
                }
            }
            
            //Invoke the NodePopulated object event handlers
            OnNodePopulated(eventToSend);
        }
    }
}
