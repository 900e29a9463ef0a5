/*
 * Represents one advanced (carrier access point) payload in the editor tree and passes its load, save, delete and list
 * actions to the advanced settings service, like the other payload nodes: the constructor builds a default
 * payload with a new UUID (also the node's Name) and keeps it, inside a TreeViewNodeContext, in
 * Tag; each completion handler detaches itself, wraps the outcome in the editor's event args and
 * raises the base-class event.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.AdvancedService;
using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class AdvancedTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// Shared by every node of this kind; the first constructor call creates it.
        /// </summary>
        private static MEAdvancedServiceClient pes;

        public AdvancedTreeViewNode()
        {
            IconSource = new BitmapImage(new Uri("Icons/Advanced.png", UriKind.Relative));

            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetAdvancedServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
            }

            AdvancedPayload payload = new AdvancedPayload();
            payload.PayloadDisplayName = "New Advanced";
            payload.PayloadUUID = Guid.NewGuid().ToString();
            payload.PayloadDescription = "";
            payload.PayloadOrganization = "";
            payload.PayloadType = "com.apple.apn.managed";
            payload.PayloadVersion = 1;
            payload.PayloadIdentifier = payload.PayloadType + "-" + payload.PayloadUUID;

            payload.AccessPointName = new MPEString();
            payload.AccessPointUserName = new MPEString();
            payload.AccessPointPassword = new MPEString();
            payload.ProxyServerURL = new MPEString();
            payload.ProxyServerPort = new MPEInt();

            Name = payload.PayloadUUID;
            Text = payload.PayloadDisplayName;

            TreeViewNodeContext context = new TreeViewNodeContext();
            context.PageDescriptor = "";
            context.AssociatedNode = this;
            context.AmountOfPossibleChildren = 0;
            context.Payload = payload;
            Tag = context;
        }

        /// <summary>
        /// Added under the selected node when it is a root section, else beside it.
        /// </summary>
        public override void CreateNewNode(TreeView tree)
        {
            (tree.SelectedNode.ParentNode ?? tree.SelectedNode).Items.Add(this);
            OnNodeCreated(new EventArgs());
        }

        public override void RemoveNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                pes.RemovePayloadCompleted += pes_RemovePayloadCompleted;
                pes.RemovePayloadAsync(Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                pes.GetPayloadCompleted += pes_GetPayloadCompleted;
                pes.GetPayloadAsync(Name, this);
            }
        }

        public override void UpdateNode()
        {
            if (Tag != null)
            {
                pes.UpdatePayloadCompleted += pes_UpdatePayloadCompleted;
                pes.UpdatePayloadAsync((AdvancedPayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += pes_GetPayloadListCompleted;
            pes.GetPayloadListAsync();
        }

        private void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            pes.GetPayloadListCompleted -= pes_GetPayloadListCompleted;
            OnNodeListGathered(new MEGetPayloadListCompletedEventArgs(new object[] { e.Error == null ? e.Result : null }, e.Error, e.Cancelled, e.UserState));
        }

        private void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this)) return;
            pes.RemovePayloadCompleted -= pes_RemovePayloadCompleted;
            OnNodeRemoved(new MERemovePayloadCompletedEventArgs(new object[] { e.Error == null ? (object)e.Result : null }, e.Error, e.Cancelled, e.UserState));
        }

        private void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this)) return;
            pes.UpdatePayloadCompleted -= pes_UpdatePayloadCompleted;
            OnNodeUpdated(new MEUpdatePayloadCompletedEventArgs(new object[] { e.Error == null ? (object)e.Result : null }, e.Error, e.Cancelled, e.UserState));
        }

        /// <summary>
        /// Without an error, a node the service returns nothing for (one never saved) is shown
        /// from its own payload.
        /// </summary>
        private void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            if (!ReferenceEquals(e.UserState, this)) return;
            pes.GetPayloadCompleted -= pes_GetPayloadCompleted;
            object payload = null;
            if (e.Error == null)
            {
                payload = (!e.Cancelled ? e.Result : null) ?? ((TreeViewNodeContext)Tag).Payload;
            }
            OnNodePopulated(new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState));
        }
    }
}
