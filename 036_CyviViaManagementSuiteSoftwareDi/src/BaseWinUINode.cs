/*
 * Provides base tree nodes that read the main form's current core on every access. Group nodes can
 * also expand a collapsed node after it has been hovered long enough.
 */
using System;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
	#region Class BaseWinUINode
	public abstract class BaseWinUINode : CyviVia.ManagementSuite.WinConsole.TreeListNode
	{
		#region Constructor
		public BaseWinUINode(string name, int imageIndex) : base(name, imageIndex, imageIndex)
		{
			this.ShowOnExpand = true;
		}
		#endregion
		#region Properties
		public string Core
		{
			get { return CyviVia.ManagementSuite.WinConsole.Global.MainForm.CurrentCore; }
		}
		#endregion
	}
	#endregion
	#region Class BaseWinUIGroup
	public abstract class BaseWinUIGroup : BaseWinUINode
	{
		#region Variables
		private DateTime _dtHoverRestart = DateTime.Now;
		private DateTime _dtHoverExpand = DateTime.Now.AddDays(-1);
		#endregion
		#region Constructor
		public BaseWinUIGroup(string name, int imageIndex) : base(name, imageIndex)
		{
		}
		#endregion
		/// <summary>
		/// Each call while the node is collapsed either opens a timing window or tests the current
		/// one. A call at t opens a window ending at t+2750 ms; a call at t+500 does nothing, one
		/// at t+800 expands, and one at t+3000 opens a new window.
		/// </summary>
		protected void CheckAutoExpand()
		{
			if(!this.IsExpanded)
			{
				DateTime now = System.DateTime.Now;
				if(now.CompareTo(this._dtHoverRestart) >= 0)
				{
					this._dtHoverRestart = System.DateTime.Now.AddMilliseconds(2750);
					this._dtHoverExpand = System.DateTime.Now.AddMilliseconds(750);
				}
				else if(System.DateTime.Now.CompareTo(this._dtHoverExpand) >= 0)
				{
					this.Expand();
				}
			}
		}
	}
	#endregion
}
