/*
 * Looks up localized strings, icons and bitmaps from the PatchBiz resource set and reports the
 * current language, calling LanguageHelper's SetCurrentLanguage before each lookup. Missing
 * resources are handled differently by each method: GetString writes a trace line and returns a
 * placeholder, GetStringNoMessage returns the key, and the icon and bitmap getters show an error
 * dialog and return null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using Thread = System.Threading.Thread;

namespace CyviVia.ManagementSuite.PatchBiz
{

    #region PatchResources
    /// <summary>
    /// Provides access to all resourced string and graphics.
    /// </summary>
    public class PatchResources
    {
        /// <summary>
        /// Returns the localized menu string (adds the "@" symbol).
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetMenuString(string key)
        {
            // The "@" is added to whatever GetString returns, including its "String not found"
            // placeholder.
            return "@" + GetString(key);
        }

        /// <summary>
        /// One static manager for the whole process, reading the embedded resource set of the
        /// assembly that contains this class.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("CyviVia.ManagementSuite.PatchBiz.PatchResources",
            System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Returns the localized title.
        /// </summary>
        public static string Title
        {
            get
            {
                return GetString("Patch.PatchManager");
            }
        }

        /// <summary>
        /// Returns the localized resource string corresponding to the key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>The resource string</returns>
        public static string GetString(string key)
        {
            SetCurrentLanguage();

            string output = null;
            // Exceptions from the lookup are swallowed, so a missing or broken resource set falls
            // through to the placeholder below instead of throwing.
            try
            {
                output = resourceManager.GetString(key);
            }
            catch(Exception )
            {
            }
            if (output == null)
            {
                Trace.WriteLine(string.Format("Security and Compliance: Unable to find resource key: {0}", key));
                // Example: a missing key "Patch.Foo" yields "String not found: Patch.Foo", along
                // with a trace line naming the key.
                output = "String not found: " + key;
            }
            return output;
        }
        /// <summary>
        /// Returns the localized resource string corresponding to the key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>The resource string</returns>
        public static string GetStringNoMessage(string key)
        {
            SetCurrentLanguage();

            // Unlike GetString, this lookup is not wrapped in a try block, so an exception from
            // the resource manager reaches the caller.
            string output = resourceManager.GetString(key);
            if (output == null)
            {
                // Falls back to the key itself, so a missing key "X.Y" is shown as "X.Y", with no
                // trace output.
                output = key;
            }
            return output;
        }
        /// <summary>
        /// Retrieves the icon corresponding to the key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Icon GetIcon(string key)
        {
            SetCurrentLanguage();

            // The cast throws InvalidCastException if the key names a resource of another type. A
            // missing key gives null, which triggers the dialog and is returned to the caller.
            Icon icon = (Icon)resourceManager.GetObject(key);
            if (icon == null)
            {
                MessageBox.Show(String.Format("Unable to find resource key: {0}", key), GetString("Security.ToolGroup"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return icon;
        }
        /// <summary>
        /// Retrieves the bitmap corresponding to the key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Bitmap GetBitmap(string key)
        {
            SetCurrentLanguage();

            // Same rules as GetIcon: a wrong resource type throws, and a missing key shows the
            // dialog and returns null.
            Bitmap bitmap = (Bitmap)resourceManager.GetObject(key);
            if (bitmap == null)
            {
                MessageBox.Show(String.Format("Unable to find resource key: {0}", key), GetString("Security.ToolGroup"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return bitmap;
        }		
        /// <summary>
        /// Returns the resource filename in the current language.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetLocalizedFileName(string fileName)
        {
            SetCurrentLanguage();

            // Plain concatenation with no separator: a setting of "ESN" and the name "help.htm"
            // give "ESNhelp.htm".
            return GetCurrentLanguageSetting() + fileName;
        }
        /// <summary>
        /// Returns the current language.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentLanguageSetting()
        {
            return LanguageHelper.GetCurrentLanguageSetting();
        }
        /// <summary>
        /// Returns the three letter MSO iso code for the current language.
        /// </summary>
        /// <returns></returns>
        public static string GetThreeLetterLanguage()
        {
            SetCurrentLanguage();

            string culture = GetCurrentLanguageSetting();

            // When no language is set, the Windows three-letter name of the current culture is
            // used instead.
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;
            }
            // The match ignores case. "ESN" becomes "ESP"; any other value is returned unchanged,
            // in its original case.
            if (culture.ToUpper() == "ESN")
            {
                culture = "ESP";
            }
            return culture;
        }

        public static void SetCurrentLanguage()
        {
            LanguageHelper.SetCurrentLanguage();
        }

        public static CultureInfo GetCurrentCulture()
        {
            SetCurrentLanguage();
            // Returns the thread's formatting culture, not CurrentUICulture, after the language
            // refresh.
            return Thread.CurrentThread.CurrentCulture;
        }
    }
    #endregion
}
