/*
 * Shows a one-line summary of a list of expression panels, plus a button for clearing them.
 * Assigning ExpressionPanels rebuilds the text and the tooltip. The text is the first panel's
 * selected criteria name, with the panel count added in parentheses when there is more than one
 * panel. The tooltip joins every panel's tooltip text, one per line. The clear button only raises
 * OnClearCriteria, and the control itself changes nothing.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public partial class FilterSummary : UserControl
    {
        public FilterSummary()
        {
            InitializeComponent();
        }

        public delegate void ClearCriteria(FilterSummary sender);

        private List<ExpressionPanel> expressionPanels = new List<ExpressionPanel>();
        public List<ExpressionPanel> ExpressionPanels
        {
            get
            {
                return expressionPanels;
            }
            set
            {
                // Only assigning a new list refreshes the display; adding to the list returned by
                // the getter does not call SetText.
                expressionPanels = value;
                SetText();
            }
        }

        private void SetText()
        {
            // With no panels, the name text keeps whatever it showed before, but the tooltip below
            // is still reset to an empty string.
            if (expressionPanels.Count > 0)
            {
                Criteria criteria = expressionPanels[0].SelectedCriteria;

                if (expressionPanels.Count > 1)
                {
                    // For example, three panels whose first criteria is named Status show "Status
                    // (3)".
                    txtBlkFilterName.Text = string.Format("{0} ({1})", criteria.DisplayName, expressionPanels.Count.ToString());
                }
                else
                {
                    txtBlkFilterName.Text = criteria.DisplayName;
                }
            }

            StringBuilder tooltip = new StringBuilder();

            for (int i = 0; i < expressionPanels.Count; i++)
            {
                ExpressionPanel panel = expressionPanels[i];
                string toolTipText = panel.ExpressionToolTip;
                
                // The line break goes only between entries, so two panels give "A\r\nB" with no
                // break at the end.
                if (i < expressionPanels.Count - 1)
                {
                    tooltip.Append(toolTipText + "\r\n");
                }
                else
                {
                    tooltip.Append(toolTipText);
                }
            }

            brdCriteria.SetValue(ToolTipService.ToolTipProperty, tooltip.ToString());
        }

        public event ClearCriteria OnClearCriteria;


        private void btnClearCriteria_Click(object sender, RoutedEventArgs e)
        {
            ClearCriteria handler = OnClearCriteria;
            if (handler != null)
                handler(this);
        }
    }
}
