/*
 * Shows the name of the package (or group) under the mouse in a package tree as a tooltip,
 * changing it only when the mouse moves onto another node.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public class PackageTooltipHandler
	{
		private readonly TreeView _tree;
		private readonly ToolTip _toolTip;
		private TreeNode _current;

		public static PackageTooltipHandler GetInstance(TreeView tree, Control owner)
		{
			return new PackageTooltipHandler(tree, owner);
		}

		private PackageTooltipHandler(TreeView tree, Control owner)
		{
			_tree = tree;
			_toolTip = new ToolTip();
			owner.Disposed += delegate { _toolTip.Dispose(); };
		}

		public void HandleToolTip(int x, int y)
		{
			TreeNode node = _tree.GetNodeAt(x, y);
			if (node == _current)
				return;
			_current = node;
			_toolTip.SetToolTip(_tree, node == null ? null : node.Text);
		}
	}
}
