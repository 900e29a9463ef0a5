/*
 * Ties toolbar and menu items to one designer action. Clicking any added item runs the action with
 * paramsIn and stores its output in paramsOut. Each status change raised by the designer sets
 * every item's Enabled from the action's status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DataDynamics.Reports.Design.User;
using DataDynamics.Reports.Design;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public abstract class Command
	{
		protected DesignerAction action;
		protected UserDesignerControl designer;
		protected List<ToolStripItem> tools;
		protected EventHandler toolEvent;
		protected System.Collections.ICollection paramsIn;
		protected System.Collections.ICollection paramsOut;

		protected Command(UserDesignerControl designer, DesignerAction action)
		{
			this.action = action;
			this.designer = designer;
			tools = new List<ToolStripItem>();
			toolEvent = new EventHandler(ToolEvent);
			// The handler is virtual, so a subclass override of UpdateStatus receives these
			// events.
			this.designer.CommandStatusChanged += new EventHandler(UpdateStatus);
		}

		public virtual void AddToolStripItem(ToolStripItem item)
		{
			item.Click += toolEvent;
			tools.Add(item);
		}

		protected virtual void ToolEvent(object sender, EventArgs e)
		{
			action.Execute(paramsIn, out paramsOut);
		}

		protected virtual void UpdateStatus(object sender, EventArgs e)
		{
			foreach (ToolStripItem item in tools)
			{
				item.Enabled = action.Status.IsEnabled;
			}
		}
	}
}
