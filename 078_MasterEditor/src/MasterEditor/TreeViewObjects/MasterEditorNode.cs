using System;

namespace MasterEditor.TreeViewObjects
{
    /// <summary>
    /// A delegate to handle our custom event.
    /// </summary>
    public delegate void MasterEditorNodeCreatedHandler(object sender, EventArgs e);

    /// <summary> 
    /// A delegate to handle our custom event for when this node has been populated
    /// </summary>
    public delegate void MasterEditorNodePopulatedHandler(object sender, MEGetPayloadCompletedEventArgs e);

    /// <summary> 
    /// A delegate to handle our custom event for when this node has been updated (added, edited in some way)
    /// </summary>
    public delegate void MasterEditorNodeUpdatedHandler(object sender, MEUpdatePayloadCompletedEventArgs e);

    /// <summary> 
    /// A delegate to handle our custom event for when this node has been removed
    /// </summary>
    public delegate void MasterEditorNodeRemovedHandler(object sender, MERemovePayloadCompletedEventArgs e);

    /// <summary>
    /// A delegate to handle our custom event for when a list of payloads has been retrieved from the server.
    /// </summary>
    public delegate void MasterEditorNodeListSentHandler(object sender, MEGetPayloadListCompletedEventArgs e);
}
