using System;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// The console's shared state: its main window, the core database it signed in to, and the
    /// licence flags, which come from 091's LicenseManager.
    /// </summary>
    public static class Global
    {
        private static LicenseManager _licenseManager;
        private static Bitmaps _bitmaps;

        public static FormMain MainForm;

        public static string ApplicationTitle = "CyviVia Management Suite";

        public static string ConnectionString
        {
            get { return CyviViaDatabase.Get().ConnectionString; }
        }

        /// <summary>The core server the console is connected to.</summary>
        public static string Core
        {
            get { return CyviViaDatabase.Get().CoreName; }
        }

        public static string CoreServerName
        {
            get { return Core; }
        }

        public static LicenseManager LicenseManager
        {
            get
            {
                if (_licenseManager == null)
                    _licenseManager = new LicenseManager(CoreServerName);
                return _licenseManager;
            }
        }

        public static bool InventoryOnly { get { return IsRestriction("INVENTORY_ONLY"); } }
        public static bool PatchOnly { get { return IsRestriction("PATCH_ONLY"); } }
        public static bool RemoteControlOnly { get { return IsRestriction("REMOTECONTROL_ONLY"); } }
        public static bool RcInvOnly { get { return IsRestriction("RC_INV_ONLY"); } }
        public static bool RcInvSwdOnly { get { return IsRestriction("RC_INV_SWD_ONLY"); } }
        public static bool PeregrineOnly { get { return IsRestriction("PEREGRINE_ONLY"); } }

        /// <summary>A reduced edition is named by the restrictions of the authorization record.</summary>
        private static bool IsRestriction(string restriction)
        {
            try
            {
                return LicenseManager.Restrictions == restriction;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Bitmaps Bitmaps
        {
            get
            {
                if (_bitmaps == null)
                    _bitmaps = new Bitmaps();
                return _bitmaps;
            }
        }
    }

    /// <summary>The console's shared small images (device, group, folder), blank placeholders here.</summary>
    public class Bitmaps
    {
        public ImageList _imageList = new ImageList();

        public Bitmaps()
        {
            for (int i = 0; i < 4; i++)
                _imageList.Images.Add(new Bitmap(16, 16));
        }
    }
}
