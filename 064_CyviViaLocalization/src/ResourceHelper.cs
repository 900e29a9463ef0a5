/*
 * Looks up strings, icons and bitmaps in one resource bundle, and every lookup except
 * GetStringNoMessage shows a warning box with the constructor's title when a key is missing. The
 * language methods only pass through to LanguageHelper, which holds the setting.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace CyviVia.Localization
{
	public class ResourceHelper
	{
		protected ResourceManager resourceManager;
		private string _msgBoxTitle;
		
		public ResourceHelper(string baseName, string msgBoxTitle, Assembly yourAssembly)
		{
			// Each later lookup uses the thread's current UI culture at call time, not the culture
			// at construction.
			resourceManager = new ResourceManager(baseName, yourAssembly);
			_msgBoxTitle = msgBoxTitle;
		}

		public string GetString(string key)
		{			
			string value = resourceManager.GetString(key);
			if (value == null)
			{
				MessageBox.Show(string.Format("Unable to find resource key: {0}", key), _msgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// A fixed placeholder stands in for the missing text, so callers never receive
				// null.
				value = "String not found";
			}
			return value;
		}

		/// <summary>
		/// Does not show a message.  If the key is not found, the key is returned.
		/// </summary>
		public string GetStringNoMessage(string key)
		{			
			string value = resourceManager.GetString(key);
			if (value == null)
			{
                value = key;
			}
			return value;
		}
		public Icon GetIcon(string key)
		{			
			// A missing key gives null, which the cast passes through, so callers get null after
			// the warning. An entry of another type throws InvalidCastException instead.
			Icon value = (Icon)resourceManager.GetObject(key);
			if (value == null)
			{
				MessageBox.Show(string.Format("Unable to find resource key: {0}", key), _msgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return value;
		}
		
		public Bitmap GetBitmap(string key)
		{			
			Bitmap value = (Bitmap)resourceManager.GetObject(key);
			if (value == null)
			{
				MessageBox.Show(string.Format("Unable to find resource key: {0}", key), _msgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return value;
		}

		/// <summary>
		/// Returns the current language setting followed by the file name
		/// </summary>
		public string GetLocalizedFileName(string fileName)
		{
			// No separator is inserted between the setting and the name.
			return GetCurrentLanguageSetting() + fileName;
		}

		public static string GetCurrentLanguageSetting()
		{
			return ManagementSuite.Data.LanguageHelper.GetCurrentLanguageSetting();   
		}

		public static void SetCurrentLanguage()
		{
			ManagementSuite.Data.LanguageHelper.SetCurrentLanguage();
		}
	}
}
