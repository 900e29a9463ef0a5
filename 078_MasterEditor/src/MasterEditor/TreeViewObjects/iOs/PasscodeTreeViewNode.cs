/*
 * Builds a tree node for a passcode-policy payload and sends its load, save, list and remove
 * requests through one passcode service client that every instance shares. The constructor fills a
 * new payload with defaults and stores it, together with the node, in a TreeViewNodeContext kept
 * in Tag. Each public request method attaches a completion handler just before it starts the
 * asynchronous call. The handler detaches itself, wraps the service result in the editor's own
 * event args and raises the matching base-class event. Errors travel inside those args and are not
 * thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace MasterEditor.TreeViewObjects.iOs
{
    public class PasscodeTreeViewNode : MasterEditorTreeViewNode
    {

        /// <summary>
        /// Static, so the first node constructed creates it and every later node of this class
        /// reuses it, completion events included.
        /// </summary>
        static MasterEditor.PasscodeService.MEPasscodeServiceClient pes;

        public PasscodeTreeViewNode()
            : base()
        {
            base.IconSource = new BitmapImage(new Uri("Icons/Passcode.png", UriKind.Relative));

            // The endpoint is rewritten only when the client is first created, pointing it at the
            // address returned for the iOs platform type.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetPasscodeServiceClient(Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            }

            TreeViewNodeContext tvnc = new TreeViewNodeContext();
            MasterEditor.PasscodeService.PasscodePayload newPayload = new MasterEditor.PasscodeService.PasscodePayload();

            newPayload.PayloadDisplayName = "New Passcode";
            // The new GUID string also becomes the node's Name below, and that Name is the key
            // that later get and remove calls send to the service.
            newPayload.PayloadUUID = System.Guid.NewGuid().ToString();
            newPayload.PayloadDescription = "";
            newPayload.PayloadOrganization = "";
            newPayload.PayloadType = "com.apple.passcode.managed";
            newPayload.PayloadVersion = 1;
            // The identifier is the type, a hyphen and the UUID, for example
            // "com.apple.passcode.managed-" followed by the GUID text, so each new payload gets
            // its own identifier.
            newPayload.PayloadIdentifier = newPayload.PayloadType + "-" + newPayload.PayloadUUID;

            //payload visible values
            newPayload.AllowSimple = new MasterPolicyEditorLib.MPEBool();

            newPayload.ForcePIN = new MasterPolicyEditorLib.MPEBool();

            newPayload.MaxFailedAttempts = new MasterPolicyEditorLib.MPEInt();

            // The grace period is the only setting given an explicit starting value: the enum's
            // None, cast to the wrapper type. The other settings start as freshly constructed
            // wrappers.
            newPayload.MaxGracePeriod = (MasterPolicyEditorLib.MPEEnum<PasscodeService.PasscodePayload.GracePeriod>)PasscodeService.PasscodePayload.GracePeriod.None;

            newPayload.MaxInactivity = new MasterPolicyEditorLib.MPEInt();

            newPayload.MaxPINAgeInDays = new MasterPolicyEditorLib.MPEInt();

            newPayload.MinComplexChars = new MasterPolicyEditorLib.MPEInt();

            newPayload.MinLength = new MasterPolicyEditorLib.MPEInt();

            newPayload.PINHistory = new MasterPolicyEditorLib.MPEInt();

            newPayload.RequireAlphanumeric = new MasterPolicyEditorLib.MPEBool();


            // The tree label starts as "New Passcode", while service lookups go by the UUID held
            // in Name.
            base.Name = newPayload.PayloadUUID;
            base.Text = newPayload.PayloadDisplayName;
            tvnc.PageDescriptor = "";
            tvnc.AssociatedNode = this;
            // Zero possible children marks this node as a leaf. The context stored in Tag is what
            // the update and populate paths cast back to reach the payload.
            tvnc.AmountOfPossibleChildren = 0;
            tvnc.Payload = newPayload;
            this.Tag = tvnc;
        }

        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            // When the selected node is top-level, the new node becomes its child. When the
            // selected node has a parent, the new node is added to that parent as the selected
            // node's sibling.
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

        public override void RemoveNode()
        {
            // Without a Name there is no key to send, so no request is made and NodeRemoved is not
            // raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<MasterEditor.PasscodeService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        public override void PopulateNode()
        {

            // The same guard as removal applies: an empty Name skips the fetch, and NodePopulated
            // is not raised.
            if (!string.IsNullOrEmpty(this.Name))
            {
                pes.GetPayloadCompleted += new EventHandler<MasterEditor.PasscodeService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }

        }

        public override void UpdateNode()
        {

            // Sends the whole payload object held in the context. The service's reply is forwarded
            // through NodeUpdated.
            if (this.Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<MasterEditor.PasscodeService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((MasterEditor.PasscodeService.PasscodePayload)((TreeViewNodeContext)Tag).Payload, this);
            }
        }

        public override void GetNodeList()
        {


            // Needs no Name, so any instance, including a freshly constructed one, can request the
            // listing.
            pes.GetPayloadListCompleted += new EventHandler<MasterEditor.PasscodeService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();

        }

        void pes_GetPayloadListCompleted(object sender, MasterEditor.PasscodeService.GetPayloadListCompletedEventArgs e)
        {
            // Removing a newly created delegate works because delegate equality compares target
            // and method. This detaches the handler added before the call, so repeated requests do
            // not pile up handlers.
            pes.GetPayloadListCompleted -= new EventHandler<MasterEditor.PasscodeService.GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            MEGetPayloadListCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // On error the result is a one-slot array holding null. It keeps the same
                // one-element shape as a success, while the exception is carried in the args'
                // Error.
                object[] result = new object[1];
                args = new MEGetPayloadListCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(args);
        }

        void pes_RemovePayloadCompleted(object sender, MasterEditor.PasscodeService.RemovePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.RemovePayloadCompleted -= new EventHandler<MasterEditor.PasscodeService.RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);

            MERemovePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // Same error shape as the list handler, so NodeRemoved listeners must check Error
                // before trusting the result.
                object[] result = new object[1];
                args = new MERemovePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(args);
        }

        void pes_UpdatePayloadCompleted(object sender, MasterEditor.PasscodeService.UpdatePayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.UpdatePayloadCompleted -= new EventHandler<MasterEditor.PasscodeService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            MEUpdatePayloadCompletedEventArgs args;

            if (e.Error == null)
            {
                args = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                // Same pattern again: a failed save still raises NodeUpdated, with a null result
                // and the exception attached.
                object[] result = new object[1];
                args = new MEUpdatePayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(args);
        }

        void pes_GetPayloadCompleted(object sender, MasterEditor.PasscodeService.GetPayloadCompletedEventArgs e)
        {
            if (!object.ReferenceEquals(e.UserState, this))
            {
                return;
            }

            pes.GetPayloadCompleted -= new EventHandler<MasterEditor.PasscodeService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            
            MEGetPayloadCompletedEventArgs args = null;

            try
            {
                // Reading e.Result runs the generated args' exception check, which throws when the
                // call failed or was cancelled. That throw lands in the catch below, which applies
                // the same Error test.
                if (e.Result != null)
                {
                    args = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    // A successful call that returns no payload, as for a node never saved, falls
                    // back to the defaults already held in this node's context.
                    var payload = ((MasterEditor.PasscodeService.PasscodePayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                // Example: a cancelled call with no Error makes e.Result throw. This branch then
                // hands back the local payload instead of an empty result.
                if (e.Error == null)
                {
                    var payload = ((MasterEditor.PasscodeService.PasscodePayload)((TreeViewNodeContext)Tag).Payload);
                    args = new MEGetPayloadCompletedEventArgs(new object[] { payload }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] result = new object[1];
                    args = new MEGetPayloadCompletedEventArgs(result, e.Error, e.Cancelled, e.UserState);
                }
            }

            // Every branch above assigns args, so listeners always receive either a payload or an
            // error.
            OnNodePopulated(args);
        }
    }
}
