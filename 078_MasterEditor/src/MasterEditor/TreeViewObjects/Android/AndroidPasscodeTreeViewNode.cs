/*
 * Wraps one Android passcode rule as a tree node and keeps it in step with a remote service that
 * has create, read, update, delete and list calls. The constructor builds a default local payload,
 * keeps it in Tag and uses its UUID as the node Name, which is the key later sent to the service.
 * Each public operation subscribes a completion handler on the shared client and then starts the
 * async call. Each handler removes itself, repackages the reply into the editor's own event args
 * and raises the matching base-class event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.AndroidPasscodeService;

using MasterPolicyEditorLib;
namespace MasterEditor.TreeViewObjects.Android
{
    public class AndroidPasscodeTreeViewNode : MasterEditorTreeViewNode
    {
        /// <summary>
        /// One client serves every instance. The first constructor call creates it and points its
        /// endpoint at the Android address, and later nodes reuse it.
        /// </summary>
        private static ME_AndroidPasscodeServiceClient pes;

        public AndroidPasscodeTreeViewNode():base()
        {
            
            IconSource = new BitmapImage(new Uri("Icons/Passcode.png", UriKind.Relative));  
            
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetAndroidPasscodeServiceClient(System.Windows.Application.Current.Host.Source);
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.Android);
            }
            

            TreeViewNodeContext btvnc = new TreeViewNodeContext();
            AndroidPasscodePayload tmp = new AndroidPasscodePayload();
            tmp.PayloadDisplayName = "New Passcode";
            // A new GUID makes each new node's Name unique, so get and remove calls target only
            // this rule.
            tmp.PayloadUUID = Guid.NewGuid().ToString();            
            tmp.PayloadDescription = "";
            tmp.PayloadOrganization = "";
            tmp.PayloadType = "com.android.passcode.managed";
            tmp.PayloadVersion = 1;
            // Combines type and UUID, so a UUID of abc yields com.android.passcode.managed-abc.
            tmp.PayloadIdentifier = tmp.PayloadType + "-" + tmp.PayloadUUID;
            

            // Every numeric rule starts at zero, and the quality enum starts at its default, so a
            // new rule sets no limits until edited.
            tmp.MaxFailedAttempts = new MPEInt(0);
            tmp.MaxInactivity = new MPEInt(0);
            tmp.MinLength = new MPEInt(0);
            tmp.PINHistory = new MPEInt(0);
            tmp.MaxPINAgeInSeconds = new MPEInt(0);
            tmp.MinPswdQuality = new MPEEnum<AndroidPasscodePayload.AndroidPasswordQuality>();            
            tmp.MinPswdLetters = new MPEInt(0);
            tmp.MinPswdNums = new MPEInt(0);
            tmp.MinPswdSymbols = new MPEInt(0);
            tmp.MinPswdNonLetters = new MPEInt(0);
            tmp.MinPswdUpperChars = new MPEInt(0);
            tmp.MinPswdLowerChars = new MPEInt(0);

            Name = tmp.PayloadUUID;
            Text = tmp.PayloadDisplayName;
            btvnc.PageDescriptor = "";
            btvnc.AssociatedNode = this;
            // Zero possible children marks this node as a leaf.
            btvnc.AmountOfPossibleChildren = 0;
            btvnc.Payload = tmp;            
            Tag = btvnc;
        }

        /// <summary>
        /// Needs a selected node. If it is a root, the new node goes under it; otherwise the new
        /// node becomes a sibling of the selection.
        /// </summary>
        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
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

        public override void RemoveNode()
        {            
            // An empty Name means there is no key to send, so nothing is removed and no
            // NodeRemoved event is raised.
            if (!String.IsNullOrEmpty(Name))
            {
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                pes.RemovePayloadAsync(Name, this);
            }
        }

        public override void PopulateNode()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                
                pes.GetPayloadCompleted +=new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(Name, this);                                
            }
        }

        public override void UpdateNode()
        {
            // The cast assumes Tag holds a TreeViewNodeContext whose Payload is an
            // AndroidPasscodePayload, as the constructor sets it up.
            if(Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<MasterEditor.AndroidPasscodeService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync((AndroidPasscodePayload)((TreeViewNodeContext)Tag).Payload, this);
            }
            
        }

        public override void GetNodeList()
        {
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();            
        }


        private void pes_GetPayloadListCompleted(object sender, MasterEditor.AndroidPasscodeService.GetPayloadListCompletedEventArgs e)
        {
            // Removing the handler stops a later list call on the shared client from running this
            // instance's handler again.
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            MEGetPayloadListCompletedEventArgs e1;
            // Error is checked before Result, because Result throws when the call failed. On error
            // a one-slot array holding null is passed, so readers of the slot get null instead of
            // an index error.
            if (e.Error == null)
            {
                e1 = new MEGetPayloadListCompletedEventArgs(new object[1] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                e1 = new MEGetPayloadListCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            OnNodeListGathered(e1);
        }

        private void pes_RemovePayloadCompleted(object sender, MasterEditor.AndroidPasscodeService.RemovePayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
            {
                return;
            }
            pes.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
            MERemovePayloadCompletedEventArgs e1;
            if (e.Error == null)
            {
                e1 = new MERemovePayloadCompletedEventArgs(new object[1] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                e1 = new MERemovePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            OnNodeRemoved(e1);
        }

        private void pes_UpdatePayloadCompleted(object sender, MasterEditor.AndroidPasscodeService.UpdatePayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
            {
                return;
            }
            pes.UpdatePayloadCompleted -= new EventHandler<MasterEditor.AndroidPasscodeService.UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
            MEUpdatePayloadCompletedEventArgs e1;
            if (e.Error == null)
            {
                e1 = new MEUpdatePayloadCompletedEventArgs(new object[1] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                e1 = new MEUpdatePayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
            }

            OnNodeUpdated(e1);
        }

        /// <summary>
        /// Reads Result first. When the call failed or was cancelled that read throws, and the
        /// catch builds the args instead.
        /// </summary>
        private void pes_GetPayloadCompleted(object sender, MasterEditor.AndroidPasscodeService.GetPayloadCompletedEventArgs e)
        {
            if (e.UserState != this)
            {
                return;
            }
            pes.GetPayloadCompleted -= new EventHandler<MasterEditor.AndroidPasscodeService.GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            MEGetPayloadCompletedEventArgs e1 = null;
            try
            {
                if (e.Result != null)
                {
                    e1 = new MEGetPayloadCompletedEventArgs(new object[1] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }
                else if (e.Error == null)
                {
                    AndroidPasscodePayload p = (AndroidPasscodePayload)((TreeViewNodeContext)Tag).Payload;
                    e1 = new MEGetPayloadCompletedEventArgs(new object[1] { p }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    e1 = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }
            catch (Exception)
            {
                // Reached when reading Result threw. With no error, as on cancellation, the local
                // payload is used; with an error, the slot is left null.
                if (e.Error == null)
                {
                    AndroidPasscodePayload p = (AndroidPasscodePayload)((TreeViewNodeContext)Tag).Payload;
                    e1 = new MEGetPayloadCompletedEventArgs(new object[1] { p }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    e1 = new MEGetPayloadCompletedEventArgs(new object[1], e.Error, e.Cancelled, e.UserState);
                }
            }

            // Always raised with non-null args, because every branch, including the catch, assigns
            // e1.
            OnNodePopulated(e1);
        }
    }
}
