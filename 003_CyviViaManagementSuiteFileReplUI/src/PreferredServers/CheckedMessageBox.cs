/*
 * Shows a modal message box with a "don't show again" check box, keeps the choice as a database
 * setting, and returns DialogResult.None without showing anything once that setting is 1. Failures
 * reading or writing the setting are ignored, so the box still shows.
 */
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using L = CyviVia.ManagementSuite.FileReplBiz.Strings;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	internal class CheckedMessageBox
	{

		//messageBox single param
		public static DialogResult Show(string message)
		{
			return Show(message, L.Caption_PreferredServerProperties);
		}


		public static DialogResult Show(string message, string caption)
		{
			CyviVia.ManagementSuite.KeyValue.KeyValue kv = 
				new CyviVia.ManagementSuite.KeyValue.KeyValue();
			
			try 
			{
				if(kv.GetIntValue(DB.db.ConnectionString, "CheckedMessageBox", 
					"DontShowMessageBox") == 1)
				{
					// no show
					return DialogResult.None;
				}
			}
			catch{;}

			InternalCheckedMessageBox ipbox = InternalCheckedMessageBox.GetInstance(
				message, caption);

			DialogResult ret = ipbox.ShowDialog();

			int dontShow;

			try
			{
				// Stores 1 only when the dialog closes with OK and the box ticked; any other
				// ending stores 0.
				dontShow = (ret == DialogResult.OK && ipbox.IsChecked )? 1 : 0;
				kv.SetIntValue(DB.db.ConnectionString, "CheckedMessageBox", 
					"DontShowMessageBox", dontShow );
			}
			catch{;}
			return ret;
		}
	}
}
