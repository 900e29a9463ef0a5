/*
 * Creates an editor tree node for a subscribed-calendar account payload and fills that payload
 * with defaults. It also sends remove, load, save and list requests for the payload through one
 * web-service client that every node of this class shares. The constructor hangs the payload,
 * wrapped in a TreeViewNodeContext, on the node's Tag. The node's Name holds the payload UUID,
 * which the service calls use as their key. Each request method attaches a completion handler to
 * the shared client and starts an asynchronous call. The matching handler detaches itself, wraps
 * the outcome in an ME event-args object and raises the base-class notification for that
 * operation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.SubscribedCalsService;

namespace MasterEditor.TreeViewObjects.iOs
{
    /// <summary>
    /// Tree view node for the subscribed calendars payload
    /// </summary>
    public class SubscribedCalsTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Represents the subscribed calendars service object connection
        /// </summary>
        static MESubscribedCalendarsServiceClient pes;

        /// <summary>
        /// Name and Tag are both set from the same new payload, so every node starts with Name
        /// equal to PayloadUUID and with Tag holding that payload.
        /// </summary>
        public SubscribedCalsTreeViewNode()
        {
            //Set the icon
            this.IconSource = new BitmapImage(new Uri("Icons/SubsCals.png", UriKind.Relative));

            //Setup the service connection
            if (pes == null)
            {
                // The client is built from the host page's source URI, then its endpoint address
                // is swapped for the one ServiceClientNegotiator returns for
                // DevicePlatformType.iOs. Because the field is static and only this branch assigns
                // it, this runs for the first node of this class only.
                pes = ServiceClientNegotiator.GetSubscribedCalendarsServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            //Setup a context object for the 
            //node to carry/mutate around and upate
            TreeViewNodeContext nodeContext = new TreeViewNodeContext();

            //Setup the payload object referenced 
            //in the node context above
            SubscribedCalsPayload payload = new SubscribedCalsPayload();
            payload.PayloadDisplayName = "New Subscribed Calendars";
            // Guid.NewGuid().ToString() gives the 36-character hyphenated form, so each new node
            // gets a distinct storage key.
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.subscribedcalendar.account";
            payload.PayloadVersion = 1;
            // This must follow both assignments above. A 36-character type plus the hyphen plus a
            // 36-character UUID gives a 73-character identifier.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            // Each account field gets its own empty MPEString or MPEBool wrapper, so no field is
            // null when the payload is first shown or saved.
            payload.SubCalAccountDescription = new MasterPolicyEditorLib.MPEString();
            payload.SubCalAccountHostName = new MasterPolicyEditorLib.MPEString();
            payload.SubCalAccountPassword = new MasterPolicyEditorLib.MPEString();
            payload.SubCalAccountUsername = new MasterPolicyEditorLib.MPEString();
            payload.SubCalAccountUseSSL = new MasterPolicyEditorLib.MPEBool();


            //Set the outer node's name identifier
            //to the new payload's UUID, as well as
            //set the text displayed to the payload's
            //display name
            this.Name = payload.PayloadUUID;
            // Name is the key that RemoveNode and PopulateNode send. Text is a one-time copy of
            // the display name, used only as the label.
            this.Text = payload.PayloadDisplayName;

            //Stuff the context and payload into the
            //node context object, and stuff that 
            //into the node's Tag property
            nodeContext.PageDescriptor = "";
            // The context points back at this node and holds the very payload instance that
            // UpdateNode casts and sends, so edits made through the context are what gets saved.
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
            // The tree must have a selected node, or this dereference throws. A top-level
            // selection receives the new node as a child; a deeper selection gets it as a sibling
            // under the selection's parent.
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
            // An empty Name means there is no key to send, so no call is made and NodeRemoved is
            // never raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                // The handler is added for each call on the static client and removed in the
                // completion handler, so it does not stay attached between requests.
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
            // This is the same empty-Name guard as in RemoveNode; when it fails, no NodePopulated
            // event follows.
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
            // The casts throw InvalidCastException if Tag is not a TreeViewNodeContext whose
            // Payload is a SubscribedCalsPayload.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += 
                    new EventHandler<UpdatePayloadCompletedEventArgs>
                        (pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync
                    ((SubscribedCalsPayload)((TreeViewNodeContext)this.Tag).Payload, this);
            }
        }
        /// <summary>
        /// Invokes the get payload list storage service method to asynchronously
        /// get the list of all the SubscribedCalsPayload objects from
        /// the storage container
        /// </summary>
        public override void GetNodeList()
        {
            // No guard is needed because the list call takes no key; the result comes back through
            // this node's NodeListGathered event.
            pes.GetPayloadListCompleted +=
                new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        /// <summary>
        /// The service result travels as the single element of an object array. On error that
        /// element is null while the error, cancel flag and user state pass through unchanged, so
        /// listeners must check Error before reading the array.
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
        /// Remove results use the same wrapping as the list handler: a one-element array holding
        /// the result, or null plus the error, and then NodeRemoved is raised.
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
        /// Save results are wrapped the same way, ending in NodeUpdated.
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
        /// A load reports one of three things: the service copy when one came back, this node's own
        /// payload when the service returned nothing and no error (for example a node not yet
        /// saved), or null when an error came back.
        /// </summary>
        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this))
                return;

            pes.GetPayloadCompleted -= 
                new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            //Determine if there are any exceptions
            MEGetPayloadCompletedEventArgs eventToSend = null;
            // Reading e.Result on a generated WCF completion argument throws when the call failed
            // or was cancelled. The catch applies the same fallback, so a cancelled call that
            // carries no error still reports the local payload.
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
                        // The fallback is the payload instance already on the context, with any
                        // edits made to it, not a fresh default.
                        SubscribedCalsPayload t = (SubscribedCalsPayload)((TreeViewNodeContext)Tag).Payload;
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
                    SubscribedCalsPayload t = (SubscribedCalsPayload)((TreeViewNodeContext)Tag).Payload;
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
