/*
 * Holds a background and a foreground colour for a scheduled-task tree node, exposed as plain
 * get/set properties with no checks on the values.
 */
using System.Drawing;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Summary description for TreeNodeBKColorHandler.
	/// </summary>
	public class TreeNodeBKColorHandler
	{
		Color _bgColor;
		Color _fgColor;

		/// <summary>
		/// Gets/Sets the Background color
		/// </summary>
		public Color BGColor
		{
			get { return _bgColor; }
			set { _bgColor = value; }
		}
		/// <summary>
		/// Gets/Sets the Foreground color
		/// </summary>
		public Color FGColor
		{
			get { return _fgColor; }
			set { _fgColor = value; }
		}

		/// <summary>
		/// Creates a new instance of <see cref="TreeNodeBKColorHandler"/>
		/// </summary>
		public TreeNodeBKColorHandler()
		{
			
		}
	}
}
