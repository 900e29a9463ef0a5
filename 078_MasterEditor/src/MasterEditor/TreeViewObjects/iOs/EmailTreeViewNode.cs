/*
 * Builds an editor tree node for a managed email account payload, seeded with empty fields and the
 * usual IMAP and SMTP ports. A service client shared by every node of this class loads, saves,
 * lists or deletes that payload. The payload lives inside a TreeViewNodeContext on the node's Tag,
 * and the node's Name holds the payload UUID that identifies it to the service. Each public
 * operation attaches a one-shot completion handler and starts an asynchronous call. The handler
 * detaches itself and re-raises the outcome as an ME event-args object through the base-class
 * notification for that operation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.EmailService;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    /// <summary>
    /// Tree view node for the email payload
    /// </summary>
    public class EmailTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Represents the email service object connection
        /// </summary>
        static MEEmailServiceClient pes;

        /// <summary>
        /// Every instance gets its own payload and context, but all instances talk through the same
        /// static client.
        /// </summary>
        public EmailTreeViewNode()
        {
            //Set the icon
            this.IconSource = new BitmapImage(new Uri("Icons/Email.png", UriKind.Relative));

            //Setup the service connection
            if (pes == null)
            {
                // The client is created from the host page's source URI, and its endpoint address
                // is replaced by ServiceClientNegotiator's address for DevicePlatformType.iOs. The
                // null check limits this to the first node of this class.
                pes = ServiceClientNegotiator.GetEmailServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            //Setup a context object for the 
            //node to carry/mutate around and upate
            TreeViewNodeContext nodeContext = new TreeViewNodeContext();

            //Setup the payload object referenced 
            //in the node context above
            EmailPayload payload = new EmailPayload();
            payload.PayloadDisplayName = "New Email";
            // The UUID becomes both the node's Name and part of PayloadIdentifier, so a new GUID
            // keeps each node's key distinct.
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.mail.managed";
            payload.PayloadVersion = 1;
            // This depends on the two assignments above. The 22-character type, the hyphen and the
            // 36-character UUID make a 59-character identifier.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            payload.EmailAccountName = new MPEString();
            // Account type and both authentication settings start as empty MPEEnum wrappers over
            // nested EmailPayload enums, not as chosen values.
            payload.EmailAccountType = new MPEEnum<EmailPayload.AccountType>();
            payload.EmailAddress = new MPEString();
            payload.IncomingMailServerAuthentication = new MPEEnum<EmailPayload.AuthType>();
            payload.IncomingMailServerHostName = new MPEString();
            payload.IncomingMailServerIMAPPathPrefix = new MPEString();
            // Only the two port wrappers are built with an explicit value; every other field gets
            // a default-constructed wrapper.
            payload.IncomingMailServerPortNumber = new MPEInt(143); //Default IMAP port
            payload.IncomingMailServerUsername = new MPEString();
            payload.IncomingMailServerUseSSL = new MPEBool();
            payload.IncomingPassword = new MPEString();
            payload.OutgoingMailServerAuthentication = new MPEEnum<EmailPayload.AuthType>();
            payload.OutgoingMailServerHostName = new MPEString();
            payload.OutgoingMailServerPortNumber = new MPEInt(25); //Default SMTP port
            payload.OutgoingMailServerUsername = new MPEString();
            payload.OutgoingMailServerUseSSL = new MPEBool();
            payload.OutgoingPassword = new MPEString();
            // This flag wrapper sits alongside a separate OutgoingPassword wrapper, so both exist
            // on the payload whatever the flag is later set to.
            payload.OutgoingPasswordSameAsIncomingPassword = new MPEBool();

            //Set the outer node's name identifier
            //to the new payload's UUID, as well as
            //set the text displayed to the payload's
            //display name
            this.Name = payload.PayloadUUID;
            // Name becomes the service key for remove and load. Text only copies the display name
            // as it is at this moment.
            this.Text = payload.PayloadDisplayName;

            //Stuff the context and payload into the
            //node context object, and stuff that 
            //into the node's Tag property
            nodeContext.PageDescriptor = "";
            // AssociatedNode links back to this node, and Payload is the same object UpdateNode
            // later sends.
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
            // Throws if the tree has no selected node. A root selection takes the new node as a
            // child; otherwise the new node is added next to the selection under its parent.
            if (tree.SelectedNode.ParentNode == null)
                tree.SelectedNode.Items.Add(this);
            else
                tree.SelectedNode.ParentNode.Items.Add(this);

            //Invoke the NodeCreated object event handlers
            OnNodeCreated(new EventArgs());
            return;
        }
    
        /// <summary>
        /// Invokes the remove email service method to asynchronously
        /// remove the payload that this node represents
        /// </summary>
        public override void RemoveNode()
        {
            // Without a Name there is nothing to delete, so nothing is called and no NodeRemoved
            // event follows.
            if (!string.IsNullOrEmpty(this.Name))
            {
                // The handler is added per request on the shared client and removed in
                // pes_RemovePayloadCompleted, so it does not pile up across requests.
                pes.RemovePayloadCompleted += 
                    new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }
        /// <summary>
        /// Invokes the get payload email service method to asynchronously
        /// populate this node's payload with current data in
        /// in the actual storage container
        /// </summary>
        public override void PopulateNode()
        {
            // This guard mirrors RemoveNode; the stored copy is requested by UUID and handled in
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
            // The payload is taken from the Tag context and cast to EmailPayload; a Tag of any
            // other shape throws InvalidCastException.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += 
                    new EventHandler<UpdatePayloadCompletedEventArgs>
                        (pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync
                    ((EmailPayload)((TreeViewNodeContext)this.Tag).Payload, this);
            }
        }
        /// <summary>
        /// Invokes the get payload list storage service method to asynchronously
        /// get the list of all the EmailPayload objects from
        /// the storage container
        /// </summary>
        public override void GetNodeList()
        {
            // The list call needs no key, so there is no guard; the result is reported through
            // this node's NodeListGathered event.
            pes.GetPayloadListCompleted +=
                new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        /// <summary>
        /// On success the service result becomes element 0 of a one-element object array. On
        /// failure element 0 is null and e.Error is forwarded, so subscribers have to test Error
        /// first.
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
        /// Delete results use the same one-element wrapping, with null in place of the result on
        /// error, followed by NodeRemoved.
        /// </summary>
        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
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
        /// Save results are wrapped the same way and raised through NodeUpdated.
        /// </summary>
        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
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
        /// A returned payload is reported as is. A null result without an error falls back to this
        /// node's own payload, so an unsaved node still populates. With an error, null is reported.
        /// </summary>
        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
                return;

            pes.GetPayloadCompleted -= 
                new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            //Determine if there are any exceptions
            MEGetPayloadCompletedEventArgs eventToSend = null;
            // The generated e.Result getter throws when the call failed or was cancelled, so the
            // catch repeats the fallback: the local payload if Error is null, otherwise null.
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
                        // This is the existing payload object from the context, carrying any edits
                        // already made, not a new default one.
                        EmailPayload t = (EmailPayload)((TreeViewNodeContext)Tag).Payload;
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
                    EmailPayload t = (EmailPayload)((TreeViewNodeContext)Tag).Payload;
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
