/*
 * Represents one iOS VPN payload in the policy tree and sends it to the VPN web service through a
 * single client shared by every instance. The constructor builds a VPNPayload with defaults and
 * every nested settings object. It wraps the payload in a TreeViewNodeContext stored in Tag and
 * uses the payload UUID as Name. PopulateNode, UpdateNode, RemoveNode and GetNodeList each attach
 * a handler to the shared client and start an async call. Each handler detaches itself, wraps the
 * outcome in an ME...CompletedEventArgs and raises the matching node event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Xml.Serialization;
using System.Collections.ObjectModel;

using ComponentArt.Silverlight.UI.Navigation;

using System.ServiceModel;
using MasterEditor.VPNService;

using MasterPolicyEditorLib;

namespace MasterEditor.TreeViewObjects.iOs
{
    /// <summary>
    /// Node for VPN
    /// </summary>
    public class VPNTreeViewNode : MasterEditorTreeViewNode
    {
        //The web service client
        static MEVPNServiceClient pes;

        /// <summary>
        /// Default constructor
        /// </summary>
        public VPNTreeViewNode()
        {
            IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("Icons/VPN.png", UriKind.Relative));

            // The client is static, so only the first node constructed creates it, and every later
            // node reuses that instance and its endpoint.
            if (pes == null)
            {
                pes = ServiceClientNegotiator.GetVPNServiceClient(Application.Current.Host.Source);
                // The address built from the host source is moved under the iOs platform folder;
                // the binding chosen from the host scheme is kept.
                pes.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(pes.Endpoint.Address, DevicePlatformType.iOs);
                
            }

            TreeViewNodeContext tvnc = new TreeViewNodeContext();
            // Each node gets its own payload; the steps below set a complete L2TP VPN so that no
            // nested settings object is left null.
            VPNPayload e = new VPNPayload();

            #region Setting Default Values

            //set up generic payload items for all
            e.PayloadDisplayName = "New VPN";
            // A new Guid per node keeps UUIDs unique; the UUID also becomes Name, which
            // PopulateNode and RemoveNode send to the service.
            e.PayloadUUID = Guid.NewGuid().ToString();
            e.PayloadDescription = "";
            e.PayloadOrganization = "";
            e.PayloadType = "com.apple.vpn.managed";
            e.PayloadVersion = 1;
            // The identifier joins the type and the UUID with a hyphen, giving
            // com.apple.vpn.managed-<uuid>.
            e.PayloadIdentifier = e.PayloadType + "-" + e.PayloadUUID;

            //Set up all the other properties

            e.UserDefinedName = (MPEString)e.PayloadDisplayName;
            // The three type fields start out consistent with each other: L2TP overall, no
            // subtype, and an L2TP base type.
            e.VPNAllType = VPNPayload.VPNAllTypes.L2TP;
            e.VPNSubType = VPNPayload.VPNSubTypes.None;
            e.VPNType = VPNPayload.VPNTypes.L2TP;

            // IPSec, IPv4, PPP, Proxies, VendorConfig and EVPN sections are all created whatever
            // the chosen type, each filled with empty wrapper values.
            e.IPSec = new VPNPayload.IPSecPayload();
            e.IPSec.AuthenticationMethod = new MPEEnum<VPNPayload.IPSecPayload.AuthenticationMethods>();
            e.IPSec.HybridAuthentication = new MPEBool();
            e.IPSec.LocalIdentifier = new MPEString();
            e.IPSec.LocalIdentifierType = new MPEBool();
            e.IPSec.OnDemandEnabled = new MPEBool();
            e.IPSec.PayloadCertificateUUID = new MPEString();
            e.IPSec.PromptForVPNPIN = new MPEBool();
            e.IPSec.RemoteAddress = new MPEString();
            e.IPSec.SharedSecret = new MPEString();
            e.IPSec.XAuthEnabled = new MPEBool();
            e.IPSec.XAuthName = new MPEString();
            e.IPSec.XAuthPasswordEncryption = new MPEBool();
            // The on-demand entry list starts as an empty collection rather than null.
            e.IPSec.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.IPSecPayload.OnDemandVPNEntry>();

            e.IPv4 = new VPNPayload.IPv4Payload();
            e.IPv4.OverridePrimary = new MPEBool();

            e.PPP = new VPNPayload.PPPPayload();
            e.PPP.AuthEAPPlugins = new MPEBool();
            e.PPP.AuthName = new MPEString();
            e.PPP.AuthPassword = new MPEString();
            e.PPP.AuthProtocol = new MPEBool();
            e.PPP.CCPEnabled = new MPEBool();
            e.PPP.CCPMPPE128Enabled = new MPEBool();
            e.PPP.CCPMPPE40Enabled = new MPEBool();
            e.PPP.CommRemoteAddress = new MPEString();
            e.PPP.TokenCard = new MPEBool();

            e.Proxies = new VPNPayload.ProxiesPayload();
            e.Proxies.HTTPEnable = new MPEBool();
            e.Proxies.HTTPPort = new MPEInt();
            e.Proxies.HTTPProxy = new MPEString();
            e.Proxies.HTTPProxyPassword = new MPEString();
            e.Proxies.HTTPProxyUsername = new MPEString();
            e.Proxies.HTTPSEnable = new MPEBool();
            e.Proxies.HTTPSPort = new MPEInt();
            e.Proxies.HTTPSProxy = new MPEString();
            e.Proxies.ProxyAutoConfigEnable = new MPEBool();
            e.Proxies.ProxyAutoConfigURLString = new MPEString();
            e.Proxies.ProxyAutoDiscoveryEnable = new MPEBool();
            e.Proxies.ProxyConfigType = new MPEEnum<VPNPayload.ProxiesPayload.ProxyConfigTypes>();

            e.VendorConfig = new VPNPayload.VendorConfigPayload();
            e.VendorConfig.Group = new MPEString();
            e.VendorConfig.Realm = new MPEString();
            e.VendorConfig.Role = new MPEString();
            e.VendorConfig.Identifier = new MPEString();
            e.VendorConfig.CustomDataDict = new ObservableCollection<VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem>();

            e.EVPN = new VPNPayload.EVPNPayload();
            e.EVPN.AuthenticationMethod = new MPEEnum<VPNPayload.EVPNPayload.AuthenticationMethods>();
            e.EVPN.AuthName = new MPEString();
            e.EVPN.AuthPassword = new MPEString();
            e.EVPN.OnDemandEnabled = new MPEBool();
            e.EVPN.PayloadCertificateUUID = new MPEString();
            e.EVPN.OnDemandVPNEntryList = new ObservableCollection<VPNPayload.EVPNPayload.OnDemandVPNEntry>();

            //now the generic stuff that all nodes have
            Name = e.PayloadUUID;
            // The tree shows the display name "New VPN", while Name holds the UUID that is used as
            // the key in service calls.
            Text = e.PayloadDisplayName;
            tvnc.PageDescriptor = "";

            // The back reference lets code that holds only the Tag reach the node.
            tvnc.AssociatedNode = this; //give it to the context
            // The context reports zero possible children for a VPN node.
            tvnc.AmountOfPossibleChildren = 0;

            tvnc.Payload = e;

            // UpdateNode and the GetPayload handler cast Tag to TreeViewNodeContext, so Tag must
            // keep this type.
            Tag = tvnc;
            #endregion
        }


        /// <summary>
        /// Method to create a totally new node
        /// </summary>
        /// <param name="tree">The TreeView that the are nodes suspended from in the Policy</param>
        public override void CreateNewNode(ComponentArt.Silverlight.UI.Navigation.TreeView tree)
        {
            //treatment changes according to whether or not we're at the root
            if (tree.SelectedNode.ParentNode == null)
            {
                // At the root the new node becomes a child of the selected node; otherwise it
                // becomes a sibling under the selected node's parent. tree.SelectedNode must be
                // set.
                tree.SelectedNode.Items.Add(this);
            }
            else
            {
                tree.SelectedNode.ParentNode.Items.Add(this);
            }


            // The event is raised only after the node is in the tree.
            OnNodeCreated(new EventArgs()); //call the event handler
        }
        
        /// <summary>
        /// Method that removes the node
        /// </summary>
        public override void RemoveNode()
        {
            // A node with an empty Name sends nothing, and in that case no removal event is raised
            // either.
            if((Name != null) && (Name != ""))
            {
                //remove our current entry in the database (if there is one)
                pes.RemovePayloadCompleted += new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);
                // The handler is attached before the call starts, so the completion cannot arrive
                // unhandled.
                pes.RemovePayloadAsync(this.Name, this);
            }
        }

        /// <summary>
        /// Method to Populate our Node
        /// </summary>
        public override void PopulateNode()
        {     
            // The service lookup is keyed by Name; an empty Name skips the call and raises no
            // populated event.
            if(!string.IsNullOrEmpty(Name))
            {
                //do the async call to get it all
                pes.GetPayloadCompleted += new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
                pes.GetPayloadAsync(this.Name, this);
            }
        }
        /// <summary>
        /// Method to update node
        /// </summary>
        public override void UpdateNode()
        {
            // Without a Tag nothing is sent. The "as" cast sends null if the context payload is
            // not a VPNPayload.
            if (Tag != null)
            {
                pes.UpdatePayloadCompleted += new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);
                pes.UpdatePayloadAsync(((TreeViewNodeContext)this.Tag).Payload as VPNPayload, this);
            }
        }

        /// <summary>
        /// Method to Get a node list
        /// </summary>
        public override void GetNodeList()
        {
            // The list call needs no key, so it runs for any node, even one with an empty Name.
            pes.GetPayloadListCompleted += new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);
            pes.GetPayloadListAsync();
        }

        //method to handle completion of payload list
        void pes_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            //unregister event
            pes.GetPayloadListCompleted -= new EventHandler<GetPayloadListCompletedEventArgs>(pes_GetPayloadListCompleted);

            //declare new event args
                MEGetPayloadListCompletedEventArgs ncea;

                // On error, a one-element array holding null is passed, because reading e.Result
                // on a failed call throws.
                if (e.Error != null)
                {
                    object[] res = new object[1];
                    ncea = new MEGetPayloadListCompletedEventArgs(res, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    ncea = new MEGetPayloadListCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                }

                // The event is raised in both cases, so listeners must check Error themselves.
                OnNodeListGathered(ncea);
        }

        

        //method to handle result of node removal
        void pes_RemovePayloadCompleted(object sender, RemovePayloadCompletedEventArgs e)
        {
            //unregister event
            if (e.UserState != this)
                return;
            pes.RemovePayloadCompleted -= new EventHandler<RemovePayloadCompletedEventArgs>(pes_RemovePayloadCompleted);


            //declare new event args
            MERemovePayloadCompletedEventArgs ncea;

            // On error, a null slot replaces e.Result, which would throw on a failed call.
            if (e.Error != null)
            {
                object[] res = new object[1];
                ncea = new MERemovePayloadCompletedEventArgs(res, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                ncea = new MERemovePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }

            // Removal is reported whether or not the service call succeeded.
            OnNodeRemoved(ncea);
        }

        //method to handle result of node update
        void pes_UpdatePayloadCompleted(object sender, UpdatePayloadCompletedEventArgs e)
        {
            //unregister event
            if (e.UserState != this)
                return;
            pes.UpdatePayloadCompleted -= new EventHandler<UpdatePayloadCompletedEventArgs>(pes_UpdatePayloadCompleted);

            //Declare new event args
            MEUpdatePayloadCompletedEventArgs ncea;

            // On error, the same null-slot substitution is used, because e.Result would throw.
            if (e.Error != null)
            {
                object[] res = new object[1];
                ncea = new MEUpdatePayloadCompletedEventArgs(res, e.Error, e.Cancelled, e.UserState);
            }
            else
            {
                ncea = new MEUpdatePayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
            }

            // The update outcome goes out through OnNodeUpdated with the original Error, Cancelled
            // and UserState.
            OnNodeUpdated(ncea);
        }

        //method to handle result of node population
        void pes_GetPayloadCompleted(object sender, GetPayloadCompletedEventArgs e)
        {
            //unregister event
            if (e.UserState != this)
                return;
            pes.GetPayloadCompleted -= new EventHandler<GetPayloadCompletedEventArgs>(pes_GetPayloadCompleted);
            MEGetPayloadCompletedEventArgs pcea = null;

            //Declare new event args
            try //we need to try, because if we grab from cache, it thros exceptions on the e.Result
            {
                // Reading e.Result throws when the call failed or was cancelled, so control then
                // moves to the catch block, which repeats the two fallbacks below.
                if(e.Result != null)
                    pcea = new MEGetPayloadCompletedEventArgs(new object[] { e.Result }, e.Error, e.Cancelled, e.UserState);
                else if (e.Error == null)
                {
                    // A successful call that returns null falls back to the payload already held
                    // in this node's context.
                    VPNPayload iep = ((TreeViewNodeContext)this.Tag).Payload as VPNPayload;
                    pcea = new MEGetPayloadCompletedEventArgs(new object[] { iep }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    object[] res = new object[1];
                    pcea = new MEGetPayloadCompletedEventArgs(res, e.Error, e.Cancelled, e.UserState);
                }
            }
            catch(Exception)
            {
                // A cancelled call without an error also ends up here and is answered with the
                // local payload.
                if (e.Error == null)
                {
                    VPNPayload iep = ((TreeViewNodeContext)this.Tag).Payload as VPNPayload;
                    pcea = new MEGetPayloadCompletedEventArgs(new object[] { iep }, e.Error, e.Cancelled, e.UserState);
                }
                else
                {
                    // With an error, listeners get a single null result together with the error.
                    object[] res = new object[1];
                    pcea = new MEGetPayloadCompletedEventArgs(res, e.Error, e.Cancelled, e.UserState);
                }
            }
            

            // Every branch above assigns pcea, so the event always carries event arguments.
            OnNodePopulated(pcea);
        }
    }
}
