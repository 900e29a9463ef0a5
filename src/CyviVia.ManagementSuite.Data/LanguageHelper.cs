/*
 * The core's language (CurrentLanguage under HKLM\SOFTWARE\CyviVia\ManagementSuite, a
 * three-letter Windows code such as ENU; ENU when unset), and setting this thread's UI culture
 * to it.
 */
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.Data
{
	public static class LanguageHelper
	{
		public static string GetCurrentLanguageSetting()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite"))
			{
				object value = key == null ? null : key.GetValue("CurrentLanguage");
				return value == null || value.ToString().Length == 0 ? "ENU" : value.ToString();
			}
		}

		public static void SetCurrentLanguage()
		{
			string language = GetCurrentLanguageSetting();
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				if (string.Compare(culture.ThreeLetterWindowsLanguageName, language, true) == 0)
				{
					Thread.CurrentThread.CurrentUICulture = culture;
					return;
				}
			}
		}
	}
}
