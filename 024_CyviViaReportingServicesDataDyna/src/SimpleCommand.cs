/*
 * A command whose status refresh also copies the action's selected state into the checked state of
 * its items.
 */
using System;
using System.Windows.Forms;
using DataDynamics.Reports.Design.User;
using DataDynamics.Reports.Design;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public sealed class SimpleCommand : Command
	{
		/// <summary>
		/// When false, this class never changes the Checked value of menu items.
		/// </summary>
		private bool updateCheckedProperty;

		public SimpleCommand(UserDesignerControl designer, DesignerAction action)
			: this(designer, action, true)
		{
		}

		public SimpleCommand(UserDesignerControl designer, DesignerAction action, bool updateCheckedProperty)
			: base(designer, action)
		{
			this.updateCheckedProperty = updateCheckedProperty;
		}

		protected override void UpdateStatus(object sender, EventArgs e)
		{
			foreach (ToolStripItem item in tools)
			{
				item.Enabled = action.Status.IsEnabled;
				ToolStripButton button = item as ToolStripButton;
				if (button != null) button.Checked = action.Status.IsSelected;
				// Buttons always follow IsSelected; menu items do so only when the flag is set,
				// which the two-argument constructor sets to true.
				if (updateCheckedProperty)
				{
					ToolStripMenuItem menuItem = item as ToolStripMenuItem;
					if (menuItem != null) menuItem.Checked = action.Status.IsSelected;
				}
			}
		}
	}
}
