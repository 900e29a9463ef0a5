/*
 * Supplies localized strings from this assembly's embedded resources, using a culture picked from
 * a language code kept under the local machine registry. The static constructor builds the
 * ResourceManager and reads the culture once, so later registry changes take effect only in a new
 * process. Lookups ignore key case. A missing key falls back either to a visible not-found message
 * or to the key itself.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for L10n.
	/// </summary>
	public class L10n
	{
		private static ResourceManager resourceManager;
		private static CultureInfo ci;
		
		static L10n()
		{
			resourceManager = new ResourceManager("CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n", Assembly.GetExecutingAssembly());
			ci = GetCurrentCulture();
		}

		public static string GetString(string key)
		{
			resourceManager.IgnoreCase = true;
			string value = resourceManager.GetString(key, ci);
			if(value == null)
				value = "String not found (" + key + ")";
			return value;
		}
		
		public static string GetString(bool stripHotKey, string key)
		{
			resourceManager.IgnoreCase = true;
			string value = resourceManager.GetString(key, ci);
			// Removing every & drops the hotkey marker, so "&Save" becomes "Save".
			if(stripHotKey && value != null)
				value = value.Replace("&", "");
			
			if(value == null)
				value = "String not found (" + key + ")";
			return value;
		}

		public static string GetStringNoMessage(string key)
		{
			resourceManager.IgnoreCase = true;
			// No culture is passed here, so the thread's current UI culture is used instead of ci,
			// and a missing key comes back unchanged.
			string value = resourceManager.GetString(key);
			if(value == null)
				value = key;
			return value;
		}

		public static string GetLocalizedFileName(string fileName)
		{
			// The language code is a plain prefix: ENU and help.chm give ENUhelp.chm. With no
			// setting, the name is returned as is.
			return GetCurrentLanguageSetting() + fileName;
		}

		public static string GetCurrentLanguageSetting()
		{
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Cyvivia\ManagementSuite");
			// A missing key or value gives an empty string, which GetCurrentCulture maps to en-us.
			if(null == regKey)
				return "";
			
			object currLang = regKey.GetValue("CurrentLanguage");
			regKey.Close();
			if(null == currLang)
				return "";

			return currLang.ToString();
		}

		public static System.Globalization.CultureInfo GetCurrentCulture()
		{
			string language = GetCurrentLanguageSetting();
			// Codes are compared in upper case, so enu also works; any code not listed falls back
			// to en-us.
			switch(language.ToUpper())
			{
				case "ENU":
					return new System.Globalization.CultureInfo("en-us");
				case "CHS":
					return new System.Globalization.CultureInfo("zh-CN");
				case "CHT":
					return new System.Globalization.CultureInfo("zh-TW");
				case "FRA":
					return new System.Globalization.CultureInfo("fr-FR");
				case "DEU":
					return new System.Globalization.CultureInfo("de-DE");
                case "ITA":
                    return new System.Globalization.CultureInfo("it-IT");
                case "JPN":
                    return new System.Globalization.CultureInfo("ja-JP");
                case "PTB":
                    return new System.Globalization.CultureInfo("pt-BR");
                case "ESP":
                    return new System.Globalization.CultureInfo("es-ES");
                case "RUS":
                    return new System.Globalization.CultureInfo("ru-RU");
                case "KOR":
                    return new System.Globalization.CultureInfo("ko-KR");
                default:
					return new System.Globalization.CultureInfo("en-us");
				}
		}
	}
}
