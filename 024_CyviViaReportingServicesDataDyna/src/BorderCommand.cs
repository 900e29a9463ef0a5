/*
 * A designer toolbar command that applies the border style, width and colour held in three toolbar
 * items to the designer in one step, in that order. It also keeps those three items enabled or
 * disabled together, following the state of the command's action.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using DataDynamics.Reports.ReportObjectModel;
using DataDynamics.Reports.Expressions;
using DataDynamics.Reports.Extensibility.Definition.Components;

using System.Collections;
using DataDynamics.Reports.Design;
using DataDynamics.Reports;


namespace CyviVia.ReportingServices.DataDynamicsReports
{
   /// <summary>
    /// Applies the border style, width and color from the toolbar to the designer selection.
    /// </summary>
    public  class BorderCommand : Command
    {
        /// <summary>
        /// These items are read for their Text when the command runs, and their Enabled flag is set
        /// each time the status is refreshed.
        /// </summary>
        private ToolStripItem borderStyleTool;
        private ToolStripItem borderWidthTool;
        private ToolStripItem borderColorTool;

        public BorderCommand(DataDynamics.Reports.Design.User.UserDesignerControl designer,DataDynamics.Reports.Design.DesignerAction action, ToolStripItem borderStyleTool, ToolStripItem borderWidthTool, ToolStripItem borderColorTool )
            : base( designer, action )
        {
            this.borderStyleTool = borderStyleTool;
            this.borderWidthTool = borderWidthTool;
            this.borderColorTool = borderColorTool;
        }

        protected override void ToolEvent(object sender, EventArgs e)
        {
            ICollection result;
            // Each designer action receives the current text of its tool as its only argument, and
            // the result is overwritten on each call, so it is never read.
            designer.Actions.BorderStyle.Execute(new string[] { this.borderStyleTool.Text }, out result);
            designer.Actions.BorderWidth.Execute(new string[] { this.borderWidthTool.Text }, out result);
            designer.Actions.BorderColor.Execute(new string[] { this.borderColorTool.Text }, out result);
            base.ToolEvent(sender, e);
        }

        protected override void UpdateStatus(object sender, EventArgs e)
        {
            // Whenever the status is refreshed, focus is moved to the designer if it does not
            // already have it.
            if (! this.designer.Focused)
                    this.designer.Focus();
            
            // All three tools share the enabled state of one action, so they turn on and off
            // together.
            this.borderStyleTool.Enabled = action.Status.IsEnabled;
            this.borderWidthTool.Enabled = action.Status.IsEnabled;
            this.borderColorTool.Enabled = action.Status.IsEnabled;
            base.UpdateStatus(sender, e);
        }
    }
}
