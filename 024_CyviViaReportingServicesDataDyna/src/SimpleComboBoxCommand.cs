/*
 * Connects toolbar combo boxes to a designer action. Choosing an item or pressing Enter sends the
 * combo's text as the action's input. UpdateStatus runs the action with no input to read its
 * state, then copies the enabled flag and the returned text onto every registered combo.
 */
using System;
using System.Windows.Forms;
using DataDynamics.Reports.Design.User;
using DataDynamics.Reports.Design;
using CyviVia.ReportingServices.DataDynamicsReports;
namespace CyviVia.ReportingServices.DataDynamicsReports
{
	// SimpleComboBox base class
	public class SimpleComboBoxCommand : Command
	{
		/// <summary>
		/// Blocks nested UpdateStatus calls while the action runs; it is cleared in finally so an
		/// exception cannot leave it set.
		/// </summary>
		bool executingAction = false;

		public SimpleComboBoxCommand(UserDesignerControl designer, DesignerAction action)
			: base(designer, action)
		{
		}

		public override void AddToolStripItem(ToolStripItem item)
		{
			ToolStripComboBox comboBox = item as ToolStripComboBox;
			if (comboBox == null) throw new ArgumentException("item");
			comboBox.SelectedIndexChanged += toolEvent;
			comboBox.KeyUp += new KeyEventHandler(comboBox_KeyUp);
			tools.Add(comboBox);
		}

		void comboBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Enter)
				ToolEvent(sender, null);
		}

		protected override void ToolEvent(object sender, EventArgs e)
		{
			ToolStripComboBox comboBox = sender as ToolStripComboBox;
			paramsIn = new string[] { comboBox.Text };

			base.ToolEvent(sender, e);
		}

		protected override void UpdateStatus(object sender, EventArgs e)
		{
			if (executingAction) return;
			executingAction = true;
			try
			{
				action.Execute(null, out paramsOut);

				foreach (ToolStripItem item in tools)
				{
					item.Enabled = action.Status.IsEnabled;

					//Special case: update status of tools with text property
					if (paramsOut != null)
					{
						foreach (string str in paramsOut)
							item.Text = str;
					}
				}
			}
			finally
			{
				executingAction = false;
			}
		}
	}

}
