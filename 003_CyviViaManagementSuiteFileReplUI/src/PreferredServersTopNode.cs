/*
 * The root tree node for preferred server configuration. The first time it is shown, it creates
 * its preferred servers, sources and replicators children and two jobs nodes, one for each job
 * type. It keeps them in the order they were added because SortChildren is false.
 */
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;


using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
	/// <summary>
    /// Summary description for PreferredServerTopNode.
	/// </summary>
    public class PreferredServersTopNode : TreeListNode
	{

        public PreferredServersTopNode()
		{
            Text = CyviVia.ManagementSuite.FileReplBiz.Strings.TreeNode_PreferredServerConfiguration;
            // The same image index is used whether or not the node is selected.
            SelectedImageIndex = ImageIndex = 2;
		}

        public override bool SortChildren
        {
            get
            {
                return false;
            }
        }

		protected override void OnShowTreeNodes()
		{
			// The children are created only once; later showings keep the existing nodes.
			if ( Nodes.Count > 0 )
				return;

			Nodes.Add( new PreferredServersNode() );
			Nodes.Add( new SourcesNode() );
            Nodes.Add( new ReplicatorsNode() );

            Nodes.Add(new JobsNode(FileReplJobTypeEnum.Preferred_Servers));
            Nodes.Add(new JobsNode(FileReplJobTypeEnum.Standard));

            // Nodes[0] and Nodes[1] are the preferred servers and sources nodes only because of
            // the order they were added above.
            Expand();
            Nodes[0].Expand();

            Nodes[1].Expand();

        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			// The list view shares the tree's image list so that node image indexes show the same
			// icons; this is skipped when the node is not yet in a tree.
			if ( TreeView != null )
				listView.SmallImageList = TreeView.ImageList;

			base.OnInitializeColumns(listView);
		}

	}
}
