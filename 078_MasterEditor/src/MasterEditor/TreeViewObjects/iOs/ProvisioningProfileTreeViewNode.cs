/*
 * Tree node for an iOS provisioning profile. Each new node builds a default payload with a fresh
 * UUID, stores it in a TreeViewNodeContext in its Tag, and uses the UUID as its Name, which later
 * calls use as the service key. Remove, get, update and list calls all go through one static
 * service client shared by every instance. Each call subscribes a completion handler that removes
 * itself, wraps the service result in the matching ME event args, and raises the base class event.
 */
using System;
using ComponentArt.Silverlight.UI.Navigation;
using System.Windows.Media.Imaging;
using System.ServiceModel;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class ProvisioningProfileTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Created by the first constructor call with the iOS endpoint and shared by all instances
        /// afterwards.
        /// </summary>
        private static MasterEditor.ProvisioningProfileService.MEProvisioningProfileServiceClient pes;

        public ProvisioningProfileTreeViewNode()
            : base()
        {
            this.IconSource = new BitmapImage(new Uri("Icons/ProvisioningProfile.png", UriKind.Relative));
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetProvisioningProfileServiceClient(System.Windows.Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }

            TreeViewNodeContext context = new TreeViewNodeContext();
            ProvisioningProfileService.ProvisioningProfilePayload payload = new ProvisioningProfileService.ProvisioningProfilePayload();

            payload.PayloadDisplayName = "New Provisioning";
            // The same UUID becomes the node Name, which RemoveNode and PopulateNode send as the
            // key.
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.profile.provision";
            payload.PayloadVersion = 1;
            // For example "com.apple.profile.provision-" followed by the UUID.
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;
            payload.ApplicationId = String.Empty;
            payload.CreationDate = String.Empty;
            payload.ExpirationDate = String.Empty;
            payload.FileContents = new byte[0];
            payload.Name = String.Empty;
            payload.ProfileUUID = String.Empty;
            payload.ProvisionedDevices = new System.Collections.ObjectModel.ObservableCollection<MasterPolicyEditorLib.MPEString>();                    
            payload.TimeToLive = 0;
            payload.Version = String.Empty;

            this.Name = payload.PayloadUUID;
            this.Text = payload.PayloadDisplayName;
            context.PageDescriptor = "";
            context.AssociatedNode = this;
            // Provisioning profile nodes take no child nodes.
            context.AmountOfPossibleChildren = 0;
            context.Payload = payload;

            //Set context for node
            this.Tag = context;
        }
        
        /// <summary>
        /// When the selected node has no parent the new node is added under it; otherwise it is
        /// added beside the selected node, under that node's parent.
        /// </summary>
        public override void CreateNewNode(TreeView tree)
        {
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

        /// <summary>
        /// With an empty Name no request is sent and NodeRemoved is never raised.
        /// </summary>
        public override void RemoveNode()
        {
            if (!String.IsNullOrEmpty(this.Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<MasterEditor.ProvisioningProfileService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        private void pes_RemovePayloadCompleted(object sender, MasterEditor.ProvisioningProfileService.RemovePayloadCompletedEventArgs e)
        {
            // Since the client is shared, each handler removes itself so a later call by another
            // node does not run it again.
            if (e.UserState != this)
                return;
            pes.RemovePayloadCompleted -= new EventHandler<MasterEditor.ProvisioningProfileService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs args;
            // On an error the result slot stays null, because reading Result on failed completion
            // args throws.
            if (e.Error == null)
            {
                object[] args1 = new object[1];
                args1[0] = e.Result;
                args = new MERemovePayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] args1 = new object[1];
                args = new MERemovePayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(args);
        }

        /// <summary>
        /// Asks the service for the payload stored under this node's Name; an empty Name sends
        /// nothing.
        /// </summary>
        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<MasterEditor.ProvisioningProfileService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }

        /// <summary>
        /// Sends the payload from the node's context; a node with no Tag sends nothing and raises
        /// no event.
        /// </summary>
        public override void UpdateNode()
        {
            if (Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<MasterEditor.ProvisioningProfileService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((ProvisioningProfileService.ProvisioningProfilePayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        /// <summary>
        /// Lists all stored provisioning profiles; the result is passed on through
        /// OnNodeListGathered.
        /// </summary>
        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += new EventHandler<MasterEditor.ProvisioningProfileService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        private void pes_GetPayloadListCompleted(object sender, MasterEditor.ProvisioningProfileService.GetPayloadListCompletedEventArgs e)
        {
            pes.GetPayloadListCompleted -= new EventHandler<MasterEditor.ProvisioningProfileService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs args;
            if (e.Error == null)
            {
                object[] args1 = new object[1];
                args1[0] = e.Result;
                args = new MEGetPayloadListCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] args1 = new object[1];
                args = new MEGetPayloadListCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }
            OnNodeListGathered(args);
        }

        private void pes_UpdatePayloadCompleted(object sender, MasterEditor.ProvisioningProfileService.UpdatePayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
                return;
            pes.UpdatePayloadCompleted -= new EventHandler<MasterEditor.ProvisioningProfileService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs args;
            if (e.Error == null)
            {
                object[] args1 = new object[1];
                args1[0] = e.Result;
                args = new MEUpdatePayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                object[] args1 = new object[1];
                args = new MEUpdatePayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(args);
        }

        /// <summary>
        /// A non-null result is passed on. A null result with no error falls back to the payload
        /// already held in the node's context. An error passes a null payload.
        /// </summary>
        private void pes_GetPayloadCompleted(object sender, MasterEditor.ProvisioningProfileService.GetPayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
                return;
            pes.GetPayloadCompleted -= new EventHandler<MasterEditor.ProvisioningProfileService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);

            MEGetPayloadCompletedEventArgs args = null;
            try
            {
                // Reading Result throws when the call failed, so failures usually reach the catch
                // block, which picks the same fallback by e.Error.
                if (e.Result != null)
                {
                    object[] args1 = new object[1];
                    args1[0] = e.Result;
                    args = new MEGetPayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    if (e.Error == null)
                    {
                        ProvisioningProfileService.ProvisioningProfilePayload tmpPayload = 
                            (ProvisioningProfileService.ProvisioningProfilePayload)((TreeViewNodeContext)this.Tag).Payload;
                        object[] args1 = new object[1];
                        args1[0] = tmpPayload;
                        args = new MEGetPayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
                    }
                    else
                    {
                        object[] args1 = new object[1];
                        args = new MEGetPayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
                    }
                }
            }
            catch (Exception)
            {
                if (e.Error == null)
                {
                    ProvisioningProfileService.ProvisioningProfilePayload tmpPayload = 
                        (ProvisioningProfileService.ProvisioningProfilePayload)((TreeViewNodeContext)this.Tag).Payload;
                    object[] args1 = new object[1];
                    args1[0] = tmpPayload;
                    args = new MEGetPayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] args1 = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(args1, e.Error, e.Cancelled, e.UserState);
                }
            }
            // Every branch above sets args, so NodePopulated always gets an argument.
            OnNodePopulated(args);
        }
    }
}
