/*
 * Defines the abstract base for editor tree nodes and the delegate types for their completion
 * events. A subclass implements create, remove, update, populate and list. When a service call
 * ends, it passes wrapped results to the protected On… methods, which raise NodeCreated,
 * NodeRemoved, NodeUpdated, NodePopoulated or NodeListGathered on the node itself. Callers should
 * subscribe before starting an operation, because results only come back through these events.
 */
using System;
using ComponentArt.Silverlight.UI.Navigation;
using System.Windows;

namespace MasterEditor.TreeViewObjects
{
    #region Event Handlers

    /// <summary>
    /// MasterEditor -Tree View Object Event Handlers
    /// </summary>
    public delegate void MasterEditorNodeCreatedHandler(object sender, EventArgs e);
    /// <summary>
    /// Each completion delegate carries the matching ME…CompletedEventArgs. In the MDM node, their
    /// results array holds the service result on success, or a single null entry on failure.
    /// </summary>
    public delegate void MasterEditorNodeRemovedHandler(object sender, MERemovePayloadCompletedEventArgs e);
    public delegate void MasterEditorNodeUpdatedHandler(object sender, MEUpdatePayloadCompletedEventArgs e);
    public delegate void MasterEditorNodePopulatedHandler(object sender, MEGetPayloadCompletedEventArgs e);
    public delegate void MasterEditorNodeListSentHandler(object sender, MEGetPayloadListCompletedEventArgs e);

    #endregion Event Handlers

    /// <summary>
    /// Master Editor Tree View node
    /// </summary>
    public abstract class MasterEditorTreeViewNode : TreeViewNode
    {
        #region Events

        public event MasterEditorNodeCreatedHandler NodeCreated;
        public event MasterEditorNodeRemovedHandler NodeRemoved;
        public event MasterEditorNodeUpdatedHandler NodeUpdated;
        public event MasterEditorNodePopulatedHandler NodePopoulated;
        public event MasterEditorNodeListSentHandler NodeListGathered;

        #endregion Events

        #region Constructors

        protected MasterEditorTreeViewNode()
        {
                    
        }

        #endregion Constructors

        #region Variables

        private TreeViewNodeContext m_context;

        #endregion Variables

        #region Enumerations

        /// <summary>
        /// The MDM node passes iOs to ServiceClientNegotiator.GetEndpointAddress to choose its
        /// service address.
        /// </summary>
        public enum DevicePlatformType
        {
            iOs=0,
            Android=1,
        }

        #endregion Enumerations
       
        #region Methods

        /// <summary>
        /// Adds the node to the given tree.
        /// </summary>
        public abstract void CreateNewNode(TreeView tree);
        /// <summary>
        /// These operations are asynchronous in the MDM node: they return before the service
        /// replies and report only through the events above.
        /// </summary>
        public abstract void RemoveNode();
        public abstract void UpdateNode();
        public abstract void PopulateNode();
        public abstract void GetNodeList();

        /// <summary>
        /// Refresh has no path of its own: it reloads through PopulateNode, so its result arrives
        /// on NodePopoulated.
        /// </summary>
        public void RefreshNode()
        {
            PopulateNode();
        }

        #region Event Handling Wrappers

        /// <summary>
        /// Each wrapper raises its event only when a handler is attached. Being protected virtual,
        /// a subclass can override it to act on results before raising, or instead of raising.
        /// </summary>
        protected virtual void OnNodeCreated(EventArgs e)
        {
            if (NodeCreated != null)
            {
                NodeCreated(this, e);
            }
        }

        protected virtual void OnNodeUpdated(MEUpdatePayloadCompletedEventArgs e)
        {
            if (NodeUpdated != null)
            {
                NodeUpdated(this, e);
            }
        }

        protected virtual void OnNodeRemoved(MERemovePayloadCompletedEventArgs e)
        {
            if (NodeRemoved != null)
            {
                NodeRemoved(this, e);
            }
        }

        protected virtual void OnNodePopulated(MEGetPayloadCompletedEventArgs e)
        {
            if (NodePopoulated != null)
            {
                NodePopoulated(this, e);
            }
        }

        protected virtual void OnNodeListGathered(MEGetPayloadListCompletedEventArgs e)
        {
            if (NodeListGathered != null)
            {
                NodeListGathered(this, e);
            }
        }

        #endregion Event Handling Wrappers

        #endregion Methods

        #region Properties

        private TreeViewNodeContext NodeContext
        {
            get
            {
                return this.m_context;
            }
            set
            {
                this.m_context = value;
            }
        }

        #endregion Properties
    }
}
