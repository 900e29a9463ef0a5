/*
 * Looks up strings, icons and bitmaps in the assembly's embedded string table and sets a thread's
 * culture from a three-letter language code stored in the registry. ResourceManager picks the
 * resource set by the thread's current UI culture, so SetCurrentLanguage has to run on a thread
 * before that thread reads resources if localized results are wanted. For a missing key,
 * GetString, GetIcon and GetBitmap show a modal warning; GetStringNoMessage quietly returns the
 * key.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace _DiscDll
{

	public class Resources
	{

        /// <summary>
        /// Created once and shared by every call; it reads the resources embedded in this assembly
        /// under this base name.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("_DiscDll.stringtable", Assembly.GetExecutingAssembly());


        /// <summary>
        /// Returns string even if not found.
        /// <summary>
        public static string GetString(string key)
        {
            // A missing key blocks on a modal warning box and then yields a fixed placeholder, so
            // callers never receive null.
            string s = resourceManager.GetString(key);

            if (s == null)
            {
                MessageBox.Show(string.Format("Unable to find resource key: {0}", key),
                    "CyviVia.ManagementSuite.WinConsole",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                s = "String not found";
            }

            return s;
        }


        /// <summary>
        /// Returns string.  
        /// If not found, then give back the key as opposed to "String not found"
        /// <summary>
        public static string GetStringNoMessage(string key)
        {
            string s = resourceManager.GetString(key);

            if (s == null)
            {
                // The key itself stands in for the missing text, and no message is shown.
                s = key;
            }

            return s;
        }

        /// <summary>
        /// Returns icon object.
        /// <summary>
        public static Icon GetIcon(string key)
        {
            // The cast throws if the key holds a non-icon object; a missing key shows the warning
            // and still returns null.
            Icon i = (Icon)resourceManager.GetObject(key);

            if (i == null)
            {
                MessageBox.Show(string.Format("Unable to find resource key: {0}", key),
                "CyviVia.ManagementSuite.WinConsole",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            };

            return i;
        }

        /// <summary>
        /// Returns image object.
        /// <summary>
        public static Bitmap GetBitmap(string key)
        {
            // As with GetIcon, a missing key returns null after the warning, so callers have to
            // check the result.
            Bitmap b = (Bitmap)resourceManager.GetObject(key);

            if (b == null)
            {
                MessageBox.Show(string.Format("Unable to find resource key: {0}", key),
                    "CyviVia.ManagementSuite.WinConsole", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return b;
        }

        /// <summary>
        /// Returns the current language setting string
        /// <summary>
        public static string GetCurrentLanguageSetting()
        {
            // Returns null when the key or the CurrentLanguage value is absent; otherwise the
            // value's string form is returned unchanged, leaving case to the caller.
            Microsoft.Win32.RegistryKey rkey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                "Software\\Cyvivia\\ManagementSuite");
            if (rkey == null)
                return null;
            object languageSetting = rkey.GetValue("CurrentLanguage");
            rkey.Close();
            if(languageSetting==null)
                return null;
            return languageSetting.ToString();
        }

        /// <summary>
        /// Set current console language
        /// </summary>
        public static void SetCurrentLanguage(Thread thread)
        {
            // With no registry setting, the thread's cultures are left untouched.
            string languageString = GetCurrentLanguageSetting();
            if (languageString != null)
            {
                // Upper-casing first makes the match case-insensitive, so "chs" selects zh-CN.
                languageString = languageString.ToUpper();
                if (languageString.Equals("ENU"))
                {
                    thread.CurrentCulture = new CultureInfo("en-us");
                }
                else if (languageString.Equals("CHS"))
                {
                    thread.CurrentCulture = new CultureInfo("zh-CN");
                }
                else if (languageString.Equals("CHT"))
                {
                    thread.CurrentCulture = new CultureInfo("zh-TW");
                }
                else if (languageString.Equals("FRA"))
                {
                    thread.CurrentCulture = new CultureInfo("fr-FR");
                }
                else if (languageString.Equals("DEU"))
                {
                    thread.CurrentCulture = new CultureInfo("de-DE");
                }
                else if (languageString.Equals("ITA"))
                {
                    thread.CurrentCulture = new CultureInfo("it-IT");
                }
                else if (languageString.Equals("JPN"))
                {
                    thread.CurrentCulture = new CultureInfo("ja-JP");
                }
                else if (languageString.Equals("PTB"))
                {
                    thread.CurrentCulture = new CultureInfo("pt-BR");
                }
                else if (languageString.Equals("ESP"))
                {
                    thread.CurrentCulture = new CultureInfo("es-ES");
                }
                else if (languageString.Equals("RUS"))
                {
                    thread.CurrentCulture = new CultureInfo("ru-RU");
                }
                else if (languageString.Equals("KOR"))
                {
                    thread.CurrentCulture = new CultureInfo("ko-KR");
                }
                // Also runs for an unrecognised code, where CurrentCulture is unchanged, so the UI
                // culture is then copied from the existing culture.
                thread.CurrentUICulture = thread.CurrentCulture;
            }
        }
	}
    
}
