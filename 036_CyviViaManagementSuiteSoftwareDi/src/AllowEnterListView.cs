/*
 * Lets Enter reach the list view as an input key instead of being handled as a dialog key.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
	public class AllowEnterListView : ListView
	{
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Return)
				return true;
			
			return base.IsInputKey (keyData);
		}
	}
}
