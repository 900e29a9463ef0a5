/*
 * Lets Enter reach the combo box as an input key instead of being handled as a dialog key.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
	public class AllowEnterComboBox : ComboBox
	{
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Return)
				return true;
			
			return base.IsInputKey (keyData);
		}
	}
}
